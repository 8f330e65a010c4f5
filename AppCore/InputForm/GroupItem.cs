using System;
using System.Collections.ObjectModel;

namespace AppCore.InputForm
{
	/// <summary>
	/// A section of a form's list: a headline with the name and the group actions, an optional
	/// header note (red while HeaderShowsError), the visible entries and an optional footer note.
	/// </summary>
	[Serializable]
	public class GroupItem : CompositeItem
	{
		internal readonly HeadlineItem Headline;
		internal readonly MarginalItem HeaderItem = new MarginalItem(""), FooterItem = new MarginalItem("");

		public GroupItem(string name) : base(name)
		{
			Headline = new HeadlineItem(name);
			NameChanged += n => Headline.Name = n;
		}

		public ObservableCollection<ActionItem> GroupActionItems => Headline.HeadlineActionItems;

		public string Header
		{
			get { return HeaderItem.Name; }
			set { HeaderItem.Name = value ?? ""; ParentForm?.HierarchyChanged(); }
		}

		/// <summary>
		/// The header row is rendered again, because MarginalItem reads the flag only when bound.
		/// </summary>
		public bool HeaderShowsError
		{
			get { return HeaderItem.ShowsError; }
			set { HeaderItem.ShowsError = value; ParentForm?.HierarchyChanged(); }
		}

		public string Footer
		{
			get { return FooterItem.Name; }
			set { FooterItem.Name = value ?? ""; ParentForm?.HierarchyChanged(); }
		}
	}
}
