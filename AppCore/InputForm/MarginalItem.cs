/*
 * A form item that shows its name as one text line, red when ShowsError is set and gray otherwise.
 * The connector follows NameChanged while it is attached.
 */
using System;

using Android.Views;
using Android.Widget;

using AppCore.InputForm;
using BraroNia.Droid.InputForm;

namespace AppCore.InputForm
{
	[Serializable]
	public class MarginalItem : FormItem
	{
		public bool ShowsError;

		public override int ViewType
		{
			get { return ViewTypes.IndexOf(typeof(MarginalItem).ToString()); }
		}

		public MarginalItem(string name) : base(name)
		{
		}

		public override FormItem.ViewConnector CreateViewConnector(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container)
		{
			return new ViewConnector(inflater.Inflate(AppCore.Droid.Resource.Layout.MarginalItem, container, false) as TextView);
		}

		private class ViewConnector : FormItem.ViewConnector
		{
			MarginalItem item;
			TextView view;

			Action<String> UpdateName;

			public ViewConnector(TextView view)
			{
				this.view = view;
			}

			protected override void Attach(FormItem target)
			{
				item = target as MarginalItem;

				// The handler is stored in a field so that Detach can remove the same delegate
				// instance. It reads item each time it is called.
				item.NameChanged += UpdateName = (String name) =>
				{
					view.Text = name;
					// ShowsError is only read here, so changing it alone does not recolour the
					// text until the next name change or Attach.
					view.SetTextColor(SharedApp.GetColor(item.ShowsError ? AppCore.Droid.Resource.Color.red : AppCore.Droid.Resource.Color.gray));
				};
				UpdateName(item.Name); // call it once
			}

			protected override void Detach()
			{
				item.NameChanged -= UpdateName;
				UpdateName = null;
				item = null;
			}

			public override View View => view;
		}
	}
}
