using AppCore.InputForm;

namespace ManagementBase
{
	public partial class ReadonlyFormItemBuilder
	{
		/// <summary>
		/// A non-null custom item wins. Headlines stay headlines; every other item becomes a label
		/// with its name and its value as the summary.
		/// </summary>
		public FormItem BuildReadonlyItem(FormItem item)
		{
			var custom = CustomItem(item);
			if (custom != null)
			{
				return custom;
			}
			if (item is HeadlineItem)
			{
				return new HeadlineItem(item.Name);
			}
			if (item is DateTimeItem)
			{
				return new LabelItem(item.Name, (item as DateTimeItem).LocalizedValue);
			}
			if (item is SingleSelectionItem)
			{
				return new LabelItem(item.Name, (item as SingleSelectionItem).CurrentSelection?.Name);
			}
			var summary = BuildSummary(item);
			return new LabelItem(item.Name, summary.StartsWith(item.Name + ": ") ? summary.Substring(item.Name.Length + 2) : (item as LabelItem)?.Summary);
		}
	}
}
