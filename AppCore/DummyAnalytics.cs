/*
 * An IAnalytics that discards every event; SharedApp uses it until another implementation is
 * assigned.
 */
using System;

namespace AppCore
{
	public class DummyAnalytics : IAnalytics
	{
		public void TrackEvent(string category, string action)
		{
			TrackEvent(category, action, null);
		}

		public void TrackEvent(string category, string action, string name)
		{
		}

		public void BackendChanged(Type backend)
		{
		}
	}
}
