/*
 * Styling helpers for Android views: a span that draws text in the theme's normal typeface, a
 * traverser that runs a list of actions on a view and all of its descendants, and a theme class
 * with colors, dp-to-pixel conversion, text appearances for form items and action bar setup.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;

namespace AppCore.Droid {
	using Android.Text;


	public class TypefaceSpan : MetricAffectingSpan {
		/// <summary>
		/// Measuring and drawing set the same typeface, so the measured width matches the drawn
		/// text; the subpixel flag allows fractional glyph positions.
		/// </summary>
		public override void UpdateMeasureState(TextPaint p) {
			p.SetTypeface(PelreniaTheme.NormalTypeface);
			p.Flags |= PaintFlags.SubpixelText;
		}

		public override void UpdateDrawState(TextPaint p) {
			p.SetTypeface(PelreniaTheme.NormalTypeface);
			p.Flags |= PaintFlags.SubpixelText;
		}
	}

	public class ViewHierarchyTraverser {
		public List<Action<View>> Actions = new List<Action<View>>();

		/// <summary>
		/// Depth-first and pre-order: the actions run on a view in list order before any of its
		/// children, and the walk recurses into every ViewGroup.
		/// </summary>
		public void Apply(View view) {
			Actions.ForEach(a => a(view));

			if (view is ViewGroup) {
				ViewGroup viewGroup = view as ViewGroup;
				for (int i = 0; i < viewGroup.ChildCount; i++) {
					Apply(viewGroup.GetChildAt(i));
				}
			}
		}
	}

	public class PelreniaTheme {
		public class Color {
			public static Android.Graphics.Color Black = Android.Graphics.Color.Black;
			/// <summary>
			/// These static fields are filled once, on first use of Color, through
			/// SharedApp.GetColor.
			/// </summary>
			public static Android.Graphics.Color DarkGray = SharedApp.GetColor(Resource.Color.darkgray);
			public static Android.Graphics.Color White = Android.Graphics.Color.White;
			public static Android.Graphics.Color MainColor = SharedApp.GetColor(Resource.Color.maincolor);
			public static Android.Graphics.Color ItemBackgroundPressed = SharedApp.GetColor(Resource.Color.item_background_pressed);
			public static Android.Graphics.Color Gray = SharedApp.GetColor(Resource.Color.gray);
			public static Android.Graphics.Color LightGray = SharedApp.GetColor(Resource.Color.lightgray);
			public static Android.Graphics.Color Button = SharedApp.GetColor(Resource.Color.button);
		}

		public static Context Context { get; set; }
		/// <summary>
		/// Requires Context to be set first, which ZaldetorApp.OnCreate does. Example: 8 dp at density
		/// 2.0 gives 16 px.
		/// </summary>
		public static int DpToPixels(int dp) => (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, Context.Resources.DisplayMetrics);
		/// <summary>
		/// Neither typeface is assigned here; TypefaceSpan reads NormalTypeface whenever it
		/// measures or draws.
		/// </summary>
		public static Typeface NormalTypeface;
		public static Typeface BoldTypeface;

		public static void ApplyClickableLook(TextView textView) {
			// The summary view gets its own style, and any other text view gets the touchable
			// style; the disabled variant below follows the same split.
			if (textView.Id == Resource.Id.item_summary) {
				TextViewCompat.SetTextAppearance(textView, Resource.Style.FormItem_Summary);
			} else {
				TextViewCompat.SetTextAppearance(textView, Resource.Style.FormItem_Touchable);
			}
		}

		public static void ApplyNotClickableLook(TextView textView) {
			TextViewCompat.SetTextAppearance(textView, Resource.Style.FormItem_Title);
		}

		public static void ApplyClickableDisabledLook(TextView textView) {
			if (textView.Id == Resource.Id.item_summary) {
				TextViewCompat.SetTextAppearance(textView, Resource.Style.FormItem_SummaryDisabled);
			} else {
				TextViewCompat.SetTextAppearance(textView, Resource.Style.FormItem_TouchableDisabled);
			}
		}

		/// <summary>
		/// Without an action bar nothing changes. Otherwise it enables title and home-as-up, sets
		/// an empty logo, moves the home view 8 dp right and clears the title.
		/// </summary>
		public static void Apply(Activity activity) {
			var bar = activity.ActionBar;
			if (bar == null) {
				return;
			}

			bar.SetDisplayShowTitleEnabled(true);
			bar.SetDisplayShowHomeEnabled(true);
			bar.SetHomeButtonEnabled(true);
			bar.SetDisplayHomeAsUpEnabled(true);
			bar.SetLogo(Resource.Drawable.actionbar_empty_logo);
			var titleView = activity.FindViewById(Android.Resource.Id.Home);
			var _params = titleView.LayoutParameters as FrameLayout.LayoutParams;
			_params.LeftMargin = PelreniaTheme.DpToPixels(8);
			titleView.LayoutParameters = _params;
			bar.Title = "";
		}
	}
}
