/*
 * Static hub of app events. Each event starts with an empty delegate, so raising it needs no null
 * check, and each static method raises its event. Operation state changes also go to a list of
 * registered configs, each invoked only when its type, state and id filters all match.
 * ClearEventDelegates resets every event here and in the base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppCore;
using AppCore.Geo;
using PerpetualEngine.Storage;

namespace ManagementBase
{
	public class MessageBus : MessageBusBase
	{
		public static event Action<Box> OnShowGeoLocation = delegate { };

		public static void ShowGeoLocation(Box box)
		{
			OnShowGeoLocation(box);
		}

		public static event Action OnRestartApp = delegate { };

		public static void RestartApp()
		{
			OnRestartApp();
		}

		public static List<OperationStateChangedConfig> Receiver = new List<OperationStateChangedConfig>();

		public static event Action OnResetKopplung = delegate { };

		public static void ResetKopplung()
		{
			Console.WriteLine("Receiver Count BEFORE removing: " + Receiver.Count);
			// Only configs marked UnregisterOnReset are removed; the rest stay registered across
			// the reset.
			Receiver.RemoveAll(r => r.UnregisterOnReset);
			Console.WriteLine("Receiver Count AFTER removing: " + Receiver.Count);
			OnResetKopplung();
		}

		public static event Action<Kartei> OnNewKartei = delegate { };

		public static void NewKartei(Kartei kartei)
		{
			OnNewKartei(kartei);
		}

		public static event Action<Data.ManagementDataBase> OnNewStammdaten = delegate { };


		public static void NewStammdaten(Data.ManagementDataBase managementdataBase)
		{
			OnNewStammdaten(managementdataBase);
		}

		public static event Action<Operation> OnOperationStateChanged = delegate { };

		public static void OperationStateChanged(Operation o)
		{
			try
			{
				OnOperationStateChanged(o);
				// Iterates a copy, so a receiver's action can register or unregister configs
				// without breaking the loop.
				foreach (var receiver in Receiver.ToList())
				{
					if (receiver.HasTypeOf(o) && receiver.HasStateOf(o) && receiver.HasIdOf(o))
					{
						receiver.Action(o);
					}
				}
			}
			catch (Exception ex)
			{
				// Adds a detail entry to the exception and rethrows it with its original stack
				// trace.
				ex.Data["Details"] = "MessageBus.OperationStateChanged failed.";
				throw;
			}
		}

		public static void Register(OperationStateChangedConfig config)
		{
			Receiver.Add(config);
		}

		public static void UnRegister(object receiver)
		{
			Console.WriteLine("Receiver Count BEFORE removing: " + Receiver.Count);
			// Removes every config whose Receiver equals the given object, not just the first one.
			Receiver.Where(r => r.Receiver == receiver).ToList().ForEach(toRemove => Receiver.Remove(toRemove));
			Console.WriteLine("Receiver Count AFTER removing: " + Receiver.Count);
		}

		public static new void ClearEventDelegates()
		{
			MessageBusBase.ClearEventDelegates();
			OnNewKartei = delegate { };
			OnNewStammdaten = delegate { };
			OnOperationStateChanged = delegate { };
			OnResetKopplung = delegate { };
			OnRestartApp = delegate { };
			OnShowGeoLocation = delegate { };
		}
	}
}
