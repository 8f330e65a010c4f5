// Stand-in for the Android platform (Mono.Android): Android.Graphics (nothing is drawn), Android.Text and
// Android.Text.Style (text with recorded spans).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content.Res;
using Android.StandIn;
using Android.Text;

namespace Android.Graphics {
	public struct Color {
		readonly int argb;
		public Color(int argb) { this.argb = argb; }
		public Color(int r, int g, int b) : this(r, g, b, 255) { }
		public Color(int r, int g, int b, int a) { argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff); }
		public static Color Black => new Color(0, 0, 0);
		public static Color White => new Color(255, 255, 255);
		public static Color Gray => new Color(0x88, 0x88, 0x88);
		public static Color Transparent => new Color(0);
		public byte A => (byte)(argb >> 24);
		public byte R => (byte)(argb >> 16);
		public byte G => (byte)(argb >> 8);
		public byte B => (byte)argb;
		public static implicit operator int(Color c) => c.argb;
		public override string ToString() => "#" + ((uint)argb).ToString("X8");
	}

	public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

	/// A typeface is only a name and a style; font files are never read.
	public class Typeface : Java.Lang.Object {
		Typeface(string name, TypefaceStyle style) { Name = name; Style = style; }
		public string Name { get; }
		public TypefaceStyle Style { get; }
		public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
		public static Typeface CreateFromAsset(AssetManager mgr, string path) => new Typeface(path, TypefaceStyle.Normal);
		public static Typeface Create(Typeface family, TypefaceStyle style) => new Typeface((family ?? Default).Name, style);
		public override string ToString() => Name + (Style == TypefaceStyle.Normal ? "" : " " + Style);
	}

	[Flags]
	public enum PaintFlags { AntiAlias = 0x1, FilterBitmap = 0x2, Dither = 0x4, SubpixelText = 0x80, LinearText = 0x40 }

	/// Text measures are estimates: each character is 0.55 x TextSize wide, a line 0.95 x TextSize high.
	public class Paint : Java.Lang.Object {
		public Paint() { }
		public Paint(PaintFlags flags) { Flags = flags; }
		public float TextSize { get; set; } = 12f;
		public Color Color { get; set; } = Color.Black;
		public PaintFlags Flags { get; set; }
		public Align TextAlign { get; set; }
		public bool LinearText { get; set; }
		public bool AntiAlias { get; set; }
		public Typeface Typeface { get; private set; }
		public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;
		/// <summary>
		/// The shadow is dropped in this stub, unlike Android, which stores it on the paint for
		/// drawing.
		/// </summary>
		public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor) { }
		public float MeasureText(string text) => MeasureText(text, 0, text.Length);
		public float MeasureText(string text, int start, int end) => (end - start) * TextSize * 0.55f;
		public float MeasureText(char[] text, int index, int count) => count * TextSize * 0.55f;

		public void GetTextBounds(string text, int start, int end, Rect bounds) {
			bounds.Left = 0; bounds.Top = 0; bounds.Right = 0; bounds.Bottom = 0;
			if (end <= start)
				return;
			bounds.Right = (int)Math.Ceiling(MeasureText(text, start, end));
			bounds.Top = -(int)Math.Ceiling(TextSize * 0.75f);
			bounds.Bottom = (int)Math.Ceiling(TextSize * 0.2f);
		}

		public enum Align { Left = 0, Center = 1, Right = 2 }
	}

	public class Rect : Java.Lang.Object {
		public Rect() { }
		public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
		public int Width() => Right - Left;
		public int Height() => Bottom - Top;
	}

	public class PointF : Java.Lang.Object {
		public PointF(float x, float y) { X = x; Y = y; }
		public float X { get; set; }
		public float Y { get; set; }
	}

	/// No pixels are allocated; Compress writes a blank 1x1 PNG.
	public class Bitmap : Java.Lang.Object {
		static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGP4//8/AwAI/AL+p5qgoAAAAABJRU5ErkJggg==");
		Bitmap(int width, int height) { Width = width; Height = height; }
		public int Width { get; }
		public int Height { get; }
		public bool IsRecycled { get; private set; }

		/// <summary>
		/// The config is ignored and no pixel memory exists, whereas Android allocates width x
		/// height pixels in that format.
		/// </summary>
		public static Bitmap CreateBitmap(int width, int height, Config config) {
			if (width <= 0 || height <= 0)
				throw new ArgumentException("width and height must be > 0");
			return new Bitmap(width, height);
		}

		/// <summary>
		/// Writes the same blank PNG whatever format or quality is asked for and always reports
		/// success, where Android encodes the bitmap's pixels.
		/// </summary>
		public bool Compress(CompressFormat format, int quality, Stream stream) {
			stream.Write(blankPng, 0, blankPng.Length);
			return true;
		}

		public void Recycle() => IsRecycled = true;

		public enum Config { Alpha8 = 1, Rgb565 = 3, Argb8888 = 5 }
		public enum CompressFormat { Jpeg = 0, Png = 1, Webp = 2 }
	}

	public class Canvas : Java.Lang.Object {
		int saves;
		public Canvas() { }
		public Canvas(Bitmap bitmap) { }
		/// <summary>
		/// Draws nothing, like the other drawing calls of this stub; Android paints onto the canvas
		/// or its bitmap.
		/// </summary>
		public void DrawText(string text, float x, float y, Paint paint) { }
		public void DrawColor(Color color) { }
		public int Save() => ++saves;
		public void Restore() => saves--;
	}
}

namespace Android.Text {
	public interface ISpanned : Java.Lang.ICharSequence { }
	public interface ISpannable : ISpanned { }
	public interface IEditable : Java.Lang.ICharSequence { }

	[Flags]
	public enum SpanTypes { InclusiveExclusive = 0x11, InclusiveInclusive = 0x12, ExclusiveExclusive = 0x21, ExclusiveInclusive = 0x22 }

	[Flags]
	public enum InputTypes {
		Null = 0, ClassText = 0x1, ClassNumber = 0x2, ClassPhone = 0x3, ClassDatetime = 0x4,
		TextVariationPassword = 0x80, NumberFlagSigned = 0x1000, NumberFlagDecimal = 0x2000,
		TextFlagCapSentences = 0x4000, TextFlagMultiLine = 0x20000, TextFlagNoSuggestions = 0x80000
	}

	/// Text with the spans set on it (kept, never rendered).
	public class SpannableString : Java.Lang.Object, ISpannable {
		readonly string text;
		internal readonly List<(Java.Lang.Object what, int start, int end, SpanTypes flags)> Spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();
		public SpannableString(string source) { text = source ?? ""; }
		public SpannableString(Java.Lang.ICharSequence source) {
			text = source?.ToString() ?? "";
			if (source is SpannableString s)
				Spans.AddRange(s.Spans);
		}
		/// <summary>
		/// Bad bounds throw the .NET IndexOutOfRangeException here, where Android throws an
		/// IndexOutOfBoundsException.
		/// </summary>
		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) {
			if (start < 0 || end > text.Length || start > end)
				throw new IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + text.Length);
			Spans.Add((what, start, end, flags));
		}
		public int Length() => text.Length;
		public char CharAt(int index) => text[index];
		public override string ToString() => text;
	}

	public static class TextUtils {
		public static Java.Lang.ICharSequence ConcatFormatted(params Java.Lang.ICharSequence[] text) {
			var result = new SpannableString(string.Concat(text.Select(t => t?.ToString())));
			var offset = 0;
			foreach (var t in text) {
				if (t is SpannableString s)
					result.Spans.AddRange(s.Spans.Select(x => (x.what, x.start + offset, x.end + offset, x.flags)));
				offset += t?.Length() ?? 0;
			}
			return result;
		}

		public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);

		public enum TruncateAt { Start = 0, Middle = 1, End = 2, Marquee = 3 }
	}

	public class TextPaint : Android.Graphics.Paint { }

	public class AfterTextChangedEventArgs : EventArgs {
		public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
		public IEditable Editable { get; }
	}

	public class TextChangedEventArgs : EventArgs {
		public TextChangedEventArgs(IEnumerable<char> text) { Text = text; }
		public IEnumerable<char> Text { get; }
	}
}

namespace Android.Text.Style {
	public abstract class CharacterStyle : Java.Lang.Object {
		public abstract void UpdateDrawState(TextPaint tp);
	}

	public abstract class MetricAffectingSpan : CharacterStyle {
		public abstract void UpdateMeasureState(TextPaint textPaint);
	}

	public class RelativeSizeSpan : MetricAffectingSpan {
		public RelativeSizeSpan(float proportion) { SizeChange = proportion; }
		public float SizeChange { get; }
		public override void UpdateDrawState(TextPaint ds) => ds.TextSize *= SizeChange;
		public override void UpdateMeasureState(TextPaint ds) => ds.TextSize *= SizeChange;
	}
}

namespace Android.StandIn {
	/// Plain text as a Java CharSequence (what a String is on Android).
	class CharSequence : Java.Lang.Object, IEditable {
		readonly string text;
		public CharSequence(string text) { this.text = text ?? ""; }
		public int Length() => text.Length;
		public char CharAt(int index) => text[index];
		public override string ToString() => text;
	}
}
