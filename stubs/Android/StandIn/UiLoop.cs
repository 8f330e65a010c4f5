// Stand-in for the Android platform (Mono.Android): the main (UI) thread with its message queue and a
// SynchronizationContext that posts to it.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.OS;

namespace Android.StandIn {
	sealed class UiLoop : SynchronizationContext {
		readonly object gate = new object();
		readonly Queue<Action> queue = new Queue<Action>();
		bool stopped, busy;
		public readonly Thread Thread;

		public UiLoop() {
			var started = new ManualResetEventSlim();
			Thread = new Thread(() => {
				SetSynchronizationContext(this);
				Looper.Main = new Looper(Java.Lang.Thread.CurrentThread());
				started.Set();
				Loop();
			}) { IsBackground = true, Name = "Android main" };
			Thread.Start();
			started.Wait();
		}

		public void Enqueue(Action action) {
			lock (gate) {
				if (stopped)
					return;
				queue.Enqueue(action);
				Monitor.Pulse(gate);
			}
		}

		void Loop() {
			while (true) {
				Action action;
				lock (gate) {
					while (queue.Count == 0 && !stopped)
						Monitor.Wait(gate);
					if (stopped)
						return;
					action = queue.Dequeue();
					busy = true;
				}
				try {
					action();
				} catch (Exception e) {
					// A failing action is recorded and the loop goes on whatever the
					// UnhandledExceptionRaiser handlers set Handled to; on Android an unhandled
					// main-thread exception ends the process unless a handler marks it Handled.
					Emulator.Unhandled(e);
				} finally {
					lock (gate)
						busy = false;
				}
			}
		}

		public bool Idle { get { lock (gate) return queue.Count == 0 && !busy; } }

		public void Stop() {
			lock (gate) {
				stopped = true;
				queue.Clear();
				Monitor.PulseAll(gate);
			}
			if (Thread != Thread.CurrentThread)
				Thread.Join(TimeSpan.FromSeconds(5));
		}

		public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));
		public override void Send(SendOrPostCallback d, object state) => Emulator.Run(() => d(state));
		public override SynchronizationContext CreateCopy() => this;
	}
}
