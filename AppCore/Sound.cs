using AppCore;
using Android.Media;

namespace AppCore
{
	public class Sound
	{
		static ToneGenerator tg;

		private static void PlatformBeep()
		{
			// Plays on the alarm stream at volume 100, the ToneGenerator maximum, so the beep is
			// heard even when media volume is low. One generator serves every beep, so repeated
			// beeps take no further native tone generators.
			tg = tg ?? new ToneGenerator(Stream.Alarm, 100); // 100 is Volume Here
			tg.StartTone(Tone.CdmaAbbrAlert);
		}

		public static void Beep()
		{
			PlatformBeep();
		}
	}
}
