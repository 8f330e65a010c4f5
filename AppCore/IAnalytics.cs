/*
 * Records usage events by category and action, and backend type changes.
 */
using System;

namespace AppCore
{
	public interface IAnalytics
	{
		void TrackEvent(string category, string action);
		void TrackEvent(string category, string action, string name);
		void BackendChanged(Type backend);
	}
}
