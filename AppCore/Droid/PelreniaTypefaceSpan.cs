using Android.Graphics;
using Android.Text;
using Android.Text.Style;

namespace AppCore.Droid
{
	/// <summary>
	/// Draws the spanned text in the given typeface, e.g. an icon glyph in the icon font.
	/// </summary>
	public class PelreniaTypefaceSpan : MetricAffectingSpan
	{
		readonly Typeface typeface;

		public PelreniaTypefaceSpan(Typeface typeface)
		{
			this.typeface = typeface;
		}

		public override void UpdateMeasureState(TextPaint p)
		{
			p.SetTypeface(typeface);
		}

		public override void UpdateDrawState(TextPaint p)
		{
			p.SetTypeface(typeface);
		}
	}
}
