// Stand-in for PerpetualEngine.SimpleTimer: repeats an action until cleared, on the SynchronizationContext current at Repeat.
using System;
using System.Threading;

namespace PerpetualEngine
{
	public class SimpleTimer
	{
		readonly object sync = new object();
		Timer timer;
		int generation;

		public static SimpleTimer Create() => new SimpleTimer();

		/// <summary>Replaces a running repeat; immediately fires the first tick at once (posted).</summary>
		public void Repeat(TimeSpan interval, Action action, bool immediately)
		{
			var context = SynchronizationContext.Current;
			lock (sync) {
				Stop();
				var current = generation;
				void Tick()
				{
					if (current == generation)
						action();
				}
				timer = new Timer(_ => {
					if (current != generation)
						return;
					if (context != null)
						context.Post(__ => Tick(), null);
					else
						Tick();
				}, null, immediately ? TimeSpan.Zero : interval, interval);
			}
		}

		public void Clear()
		{
			lock (sync)
				Stop();
		}

		void Stop()
		{
			generation++;
			timer?.Dispose();
			timer = null;
		}

		public bool IsRunning()
		{
			lock (sync)
				return timer != null;
		}
	}
}
