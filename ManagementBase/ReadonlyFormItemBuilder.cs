/*
 * Turns editable form items into read-only items and a text summary. Callers can plug in optional
 * delegates that supply custom items or summaries, or that skip items. Button items are never
 * carried into the read-only list. The summary joins one line per kept item, each shortened by
 * Ellipsis(35).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppCore;
using AppCore.Diagnostics;
using AppCore.InputForm;
using PerpetualEngine;
using PerpetualEngine.Storage;

namespace ManagementBase
{
	public partial class ReadonlyFormItemBuilder
	{
		public Func<FormItem, FormItem> BuildCustomItem;

		public Func<FormItem, string> BuildCustomSummary;

		public Func<FormItem, bool> IgnoreItem;

		public Func<FormItem, bool> IgnoreItemForSummary;

		public List<FormItem> BuildReadonlyItems(List<FormItem> items)
		{
			var builtItems = new List<FormItem>();
			foreach (var child in items)
			{
				if (ShouldIgnoreItem(child))
				{
					continue;
				}
				builtItems.Add(BuildReadonlyItem(child));
			}
			return builtItems;
		}

		public string BuildSummary(List<FormItem> items)
		{
			var summaryElements = new List<string>();
			foreach (var child in items)
			{
				if (ShouldIgnoreItemForSummary(child))
				{
					continue;
				}
				summaryElements.Add(BuildSummary(child));
			}
			return string.Join("\n", (from s in summaryElements select s.Ellipsis(35)));
		}

		/// <summary>
		/// A non-null custom summary wins. Otherwise the type checks run in order and the first
		/// match decides. For example, a TextItem named Ort with value Bonn gives "Ort: Bonn", and
		/// an unmatched type gives just its name.
		/// </summary>
		public string BuildSummary(FormItem item) 
		{
			var summary = CustomSummary(item);
			if (summary != null)
			{
				return summary;
			}

			if (item is TextItem)
			{
				return item.Name + ": " + (item as TextItem).Value;
			}

			if (item is SingleSelectionItem)
			{
				return item.Name + ": " + (item as SingleSelectionItem).CurrentSelection.Name;
			}

			if (item is SelectionDependingGroup)
			{
				var selection = (item as SelectionDependingGroup).FindSelectedItems().Select(s => s.Name);
				return item.Name + ": " + string.Join(", ", selection);
			}

			if (item is DoubleEntryItem)
			{
				return item.Name + ": " + (item as DoubleEntryItem).ValueFormatted;
			}

			if (item is SelectableItem)
			{
				return item.Name + ": " + ValueAsString(item as SelectableItem);
			}
			return item.Name;
		}

		/// <summary>
		/// Null means no custom builder is set or it declined the item.
		/// </summary>
		FormItem CustomItem(FormItem item)
		{
			if (BuildCustomItem == null)
			{
				return null;
			}
			return BuildCustomItem(item);
		}

		string CustomSummary(FormItem item)
		{
			if (BuildCustomSummary != null)
			{
				return BuildCustomSummary(item);
			}
			return null;
		}

		bool ShouldIgnoreItem(FormItem item)
		{
			if (item is ButtonItem)
			{
				return true;
			}
			return IgnoreItem != null && IgnoreItem(item);
		}

		bool ShouldIgnoreItemForSummary(FormItem item)
		{
			return IgnoreItemForSummary != null && IgnoreItemForSummary(item);
		}

		/// <summary>
		/// Selected reads as "Ja", anything else as "Nein".
		/// </summary>
		string ValueAsString(SelectableItem item)
		{
			if (!item.Selected)
			{
				return "Nein";
			}
			return "Ja";
		}
	}
}
