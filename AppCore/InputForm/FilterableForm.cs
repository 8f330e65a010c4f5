using System;

namespace AppCore.InputForm
{
	/// <summary>
	/// A form with a search bar: Filter hides the rows whose name and summary do not contain the
	/// text, ignoring case; groups are searched row by row.
	/// </summary>
	public class FilterableForm : Form
	{
		string filter = "";

		public FilterableForm(string name) : base(name)
		{
		}

		public virtual bool ShouldEnableFilter => true;

		public string Filter
		{
			get { return filter; }
			set
			{
				filter = value ?? "";
				ApplyFilter(this);
				HierarchyChanged();
			}
		}

		void ApplyFilter(CompositeItem composite)
		{
			foreach (var item in composite)
			{
				if (item is GroupItem group)
					ApplyFilter(group);
				else
					item.Visible = (item.Name + " " + (item as LabelItem)?.Summary).Contains(filter, StringComparison.OrdinalIgnoreCase);
			}
		}
	}
}
