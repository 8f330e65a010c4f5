/*
 * Supplies the rows of a legend grid: each row shows a checkbox glyph from the icon font tinted
 * with the entry's colour, followed by the entry's name in white. Rows are built once and later
 * recycled through convertView. The list given to the constructor or SetLegendEntries is used
 * directly, and the grid redraws only after NotifyDataSetChanged.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using AppCore.InputForm;
using AppCore.Droid;
using Android.Animation;
using Android.Hardware;
using Android.OS;

namespace AppCore.Map
{
	public class ColorLegendAdapter : BaseAdapter
	{
		Context mContext;
        List<ColoredLegendEntry> legendEntries;
		public int Width;

		public void SetLegendEntries(List<ColoredLegendEntry> legend)
		{
			legendEntries = legend;
		}

		public ColorLegendAdapter(Context c, List<ColoredLegendEntry> infos)
		{
			mContext = c;
			legendEntries = infos;
		}

		public override int Count 
        {
            get
            {
                return legendEntries.Count();
            }
        }

		/// <summary>
		/// Every row reports id 0 and a null item; rows are built from legendEntries by position
		/// alone.
		/// </summary>
		public override long GetItemId(int position)
		{
			return 0;
		}

		public override Java.Lang.Object GetItem(int position)
		{
			return null;
		}
			
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			int dp = PelreniaTheme.DpToPixels(5);

			//Lade die Schriftart die die Iconschrift enthält
			var typeface = Typeface.CreateFromAsset(parent.Context.Assets, LabelItem.IconFont + ".ttf");
			LinearLayout root;
			TextView iconText;
			TextView titleText;
			// A recycled view is taken to be a row made here, with the icon at child 0 and the
			// title at child 1.
			if (convertView == null)
			{
				//Erzeuge den Aufbau für das Gitterelement
				root = new LinearLayout(parent.Context);
				root.Orientation = Orientation.Horizontal;
			
				iconText = new TextView(parent.Context);
				iconText.Typeface = typeface;
				iconText.Text = AppIcon.checkbox_box_checked.ToString();
				iconText.TextSize = 22;

				titleText = new TextView(mContext);
				titleText.TextSize = 20;
				titleText.SetPadding(dp, 0, 0, 0);

				root.AddView(iconText, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
				root.AddView(titleText, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));
			}
			else
			{
				root = (LinearLayout)convertView;
				iconText = (TextView)root.GetChildAt(0);
				titleText = (TextView)root.GetChildAt(1);
			}

			var entry = legendEntries[position];

			iconText.SetTextColor(Plugin.ColorFromRGB(entry.Color, 255));
			titleText.SetTextColor(Color.White);
			titleText.Text = entry.Name;

			return root;
		}
	}
}
