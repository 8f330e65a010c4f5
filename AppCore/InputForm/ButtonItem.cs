/*
 * Defines a serializable form item shown as a button whose caption follows the item's name and
 * whose clicks invoke the Tapped delegate. The connector takes the button as the first child of
 * the inflated layout. Every handler it subscribes is stored in a field so Detach can remove
 * exactly those instances.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using AppCore.Droid;

namespace AppCore.InputForm
{
	[Serializable]
	public class ButtonItem : IconItem
	{
		[NonSerialized]
		public Action Tapped = delegate { };

		public ButtonItem(string name)
			: base(name)
		{
			Enabled = true;
		}

		public ButtonItem(string name, Action onTapped)
			: base(name)
		{
			// The callback is combined with the empty default delegate, so a tap runs both; the
			// default does nothing.
			this.Tapped += onTapped;
			Enabled = true;
		}

		public override void OnDeserialization(object sender)
		{
			// Tapped is excluded from serialization and would otherwise be null here, so it is
			// reset to an empty action to keep the click handler from throwing.
			Tapped = () => { };
		}

		public override int ViewType {
			get { return ViewTypes.IndexOf(typeof(ButtonItem).ToString()); }
		}

		public override FormItem.ViewConnector CreateViewConnector(LayoutInflater inflater, ViewGroup container)
		{
			var layout = inflater.Inflate(Resource.Layout.ButtonItem, container, false) as LinearLayout;
			return new ViewConnector(layout);
		}

		class ViewConnector : FormItem.ViewConnector
		{
			ButtonItem item;
			Button button;
			LinearLayout view;
			EventHandler OnClicked;
			Action<string> OnNameChanged;

			public ViewConnector(LinearLayout view)
			{
				this.view = view;
				button = view.GetChildAt(0) as Button;
			}

			protected override void Attach(FormItem target)
			{
				item = target as ButtonItem;
				button.Text = item.Name;
				// The handler is assigned to the field and subscribed in one expression, which
				// keeps the instance available for Detach.
				button.Click += OnClicked = (sender, e) => item.Tapped();
				item.NameChanged += OnNameChanged = name => button.Text = name;
			}

			protected override void Detach()
			{
				button.Click -= OnClicked;
				item.NameChanged -= OnNameChanged;
				item = null;
			}

			public override View View {
				get { return view; }
			}
		}
	}
}
