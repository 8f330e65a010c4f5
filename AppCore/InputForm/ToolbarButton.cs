using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AppCore.InputForm
{
	/// <summary>
	/// A toolbar button for an action item: its icon glyph (or its name), grey while the item is
	/// disabled. A tap runs Tapped, or TappedWhileDisabled while the item is disabled.
	/// </summary>
	public class ToolbarButton : Button
	{
		ActionItem item;
		Action<string> onNameChanged;

		public ToolbarButton(Context context) : base(context)
		{
		}

		public ToolbarButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public bool IsInitialized => item != null;

		public void Init(ActionItem item)
		{
			Deregister();
			this.item = item;
			item.IconChanged += Update;
			item.NameChanged += onNameChanged = name => Update();
			item.EnabledChanged += Update;
			Click += OnClick;
			Visibility = ViewStates.Visible;
			Update();
		}

		public void Deregister()
		{
			if (item == null)
				return;
			item.IconChanged -= Update;
			item.NameChanged -= onNameChanged;
			item.EnabledChanged -= Update;
			Click -= OnClick;
			item = null;
		}

		void Update()
		{
			ContentDescription = item.Name;
			if (item.Icon != null)
			{
				Typeface = Typeface.CreateFromAsset(Context.Assets, LabelItem.IconFont + ".ttf");
				Text = item.Icon.ToString();
			}
			else
			{
				Typeface = Typeface.Default;
				Text = item.Name;
			}
			SetTextColor(item.Enabled ? Color.White : Color.Gray);
		}

		void OnClick(object sender, EventArgs e)
		{
			if (item.Enabled)
				item.Tapped();
			else
				item.TappedWhileDisabled();
		}
	}
}
