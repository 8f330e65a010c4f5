using AppCore;
using Android.Media;

namespace AppCore
{
	public class Sound
	{
		private static void PlatformBeep()
		{
			// Plays on the alarm stream at volume 100, the ToneGenerator maximum, so the beep is
			// heard even when media volume is low.
			var tg = new ToneGenerator(Stream.Alarm, 100); // 100 is Volume Here
			tg.StartTone(Tone.CdmaAbbrAlert);
		}

		public static void Beep()
		{
			PlatformBeep();
		}
	}
}
