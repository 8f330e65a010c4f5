/*
 * Holds two static events that EnterForeground and EnterBackground raise; ClearEventDelegates
 * drops every subscriber.
 */
using System;

namespace AppCore
{
	/// <summary>
	/// App-wide events; the app's MessageBus adds its own.
	/// </summary>
	public class MessageBusBase
	{
		public static event Action OnEnterForeground = delegate { };
		public static event Action OnEnterBackground = delegate { };

		public static void EnterForeground()
		{
			OnEnterForeground();
		}

		public static void EnterBackground()
		{
			OnEnterBackground();
		}

		public static void ClearEventDelegates()
		{
			// Resetting to empty delegates instead of null keeps later raises from throwing.
			OnEnterForeground = delegate { };
			OnEnterBackground = delegate { };
		}
	}
}
