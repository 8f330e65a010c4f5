/*
 * Shows a list of colour legend entries as an auto-fitting grid inside an info area. CreateContent
 * builds the grid and adapter. Until then, assigning LegendEntries only stores the list;
 * afterwards it also resizes the columns and refreshes the adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables.Shapes;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AppCore.InputForm;
using AppCore.Droid;

namespace AppCore.Map
{
	public class ColoredLegendInfoArea : InfoArea
	{
		private List<ColoredLegendEntry> legendEntries;
		private ColorLegendAdapter adapter;
		private GridView grid;
		public List<ColoredLegendEntry> LegendEntries
		{
			get
			{
				// A null list, including one assigned through the setter, is replaced by an empty
				// one on first read.
				if (legendEntries == null)
				{
					legendEntries = new List<ColoredLegendEntry>();
				}

				return legendEntries;
			}
			set
			{
				legendEntries = value;
				EntryChanged();
			}
		}

		public ColoredLegendInfoArea(List<ColoredLegendEntry> legendEntries)
		{
			LegendEntries = legendEntries;
		}

		protected override void CreateContent()
		{
			base.CreateContent();
			var desiredColumnWidth = CalculateWidth();

			grid = new GridView(content.Context);
			grid.NumColumns = GridView.AutoFit;
			grid.SetColumnWidth(desiredColumnWidth);
			
			adapter = new ColorLegendAdapter(content.Context, LegendEntries);
			adapter.Width = desiredColumnWidth;

			grid.Adapter = adapter;

			content.AddView(grid);
		}

		void EntryChanged()
		{
			if(adapter != null)
			{
				var desiredColumnWidth = CalculateWidth();
				grid.SetColumnWidth(desiredColumnWidth);
				adapter.Width = desiredColumnWidth;

				adapter.SetLegendEntries(LegendEntries);
				adapter.NotifyDataSetChanged();
			}
		}

		int CalculateWidth()
		{
			if (!LegendEntries.Any())
			{
				return 0;
			}

			var paint = new TextPaint();
			paint.SetTypeface(Typeface.CreateFromAsset(content.Context.Assets, LabelItem.IconFont + ".ttf"));
			paint.TextSize = 20;
			// The column width is the widest name at text size 20 plus twice the glyph width at
			// size 22, converted by DpToPixels; an empty list gives 0.
			var max = (int)LegendEntries.Max(e => { return paint.MeasureText(e.Name.ToArray(), 0, e.Name.Count()); });

			paint.TextSize = 22;
			max += (int)paint.MeasureText(AppIcon.checkbox_box_checked.ToString(), 0, 1) * 2;

			max = PelreniaTheme.DpToPixels(max);

			return max;
		}
	}
}
