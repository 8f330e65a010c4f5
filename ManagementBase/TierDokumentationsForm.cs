/*
 * Base for animal documentation forms. Subclasses supply the documentation object and its summary,
 * and add single-selection items that always start with a neutral "keine Auswahl" choice.
 * Publishing creates the documentation, copies the form's items into a read-only PublishableForm
 * through ReadonlyFormItemBuilder wired to overridable hooks, and then lets subclasses adjust the
 * result. Empty values and neutral selections are left out of the published form, and headlines
 * and date items are also left out of its summary.
 */
using System;
using System.Collections.Generic;
using AppCore;
using AppCore.InputForm;
using AppCore.Diagnostics;
using BraroNia;
using ManagementBase.Backends;
using PerpetualEngine.Storage;
using AppCore.Geo;

namespace ManagementBase
{
	public abstract class TierDokumentationsForm : DokumentationsForm
	{
		public const string neutralChoiceString = "keine Auswahl";

		protected TierDokumentationsForm(string title)
			: base(title)
		{
		}

		protected abstract string GetSummary(Data.TierDokumentationBase dokumentation);

		protected abstract Data.TierDokumentationBase CreateDokumentation();

		protected static SingleSelectionItem CreateSingleSelectionItem(string name, IEnumerable<FormItem> items)
		{
			var newItems = new List<FormItem>() {
				new SelectableItem(neutralChoiceString)
			};
			newItems.AddRange(items);
			return new SingleSelectionItem(name, newItems)
			{
				CustomSummary = item => IsNeutralChoice(item) ? "" : item.Name
			};
		}

		protected static bool IsNeutralChoice(SelectableItem item)
		{
			// Both conditions are needed, so a real option whose name matches but which carries
			// Data is not treated as neutral.
			return item.Data == null && item.Name == neutralChoiceString;
		}

		protected SingleSelectionItem AddSingleSelectionItem(string name, IEnumerable<FormItem> items)
		{
			SingleSelectionItem single = CreateSingleSelectionItem(name, items);
			this.Add(single);
			return single;
		}

		protected override bool ValidateForSending()
		{
			return true;
		}

		protected override PublishableForm CreateFormToPublish()
		{
			// Dokumentation erstellen
			var dokumentation = CreateDokumentation();

			// The third argument is the current day and abbreviated month, formatted with the
			// current culture.
			var form = new PublishableForm(this.Name, dokumentation, DateTime.Now.ToString("d MMM"));
			var reader = new ReadonlyFormItemBuilder();
			reader.BuildCustomItem = BuildCustomReadonlyItem;
			reader.BuildCustomSummary = BuildCustomSummary;
			reader.IgnoreItem = IgnoreItemForPublish;
			reader.IgnoreItemForSummary = IgnoreItemForPublishSummary;
			// Items come from the builder, but the summary comes from GetSummary, so the builder's
			// summary hooks do not set form.Summary here.
			form.AddAll(reader.BuildReadonlyItems(this.Items));
			form.Summary = GetSummary(dokumentation);

			UpdatePublishedForm(form);

			return form;
		}

		/// <summary>
		/// Throws unless a subclass overrides it; publishing uses CreateDokumentation instead.
		/// </summary>
		protected virtual Data.TierDokumentationBase GetDokumentation()
		{
			throw new NotSupportedException();
		}

		protected virtual void UpdatePublishedForm(PublishableForm form)
		{
		}

		protected virtual FormItem BuildCustomReadonlyItem(FormItem item)
		{
			return null;
		}

		protected virtual string BuildCustomSummary(FormItem item)
		{
			return null;
		}

		protected virtual bool IgnoreItemForPublishSummary(FormItem item)
		{
			if (IgnoreItemForPublish(item))
			{
				return true;
			}
			if (item is HeadlineItem)
			{
				return true;
			}
			if (item is DateTimeItem)
			{
				return true;
			}
			return false;
		}

		protected virtual bool IgnoreItemForPublish(FormItem item)
		{
			// Drops a DoubleEntryItem without a value, a selection on the neutral choice, or a
			// text item with null or empty text. A selection with no current choice is kept.
			if (item is DoubleEntryItem && !(item as DoubleEntryItem).HasValue)
			{
				return true;
			}

			if (item is SingleSelectionItem)
			{
				var selection = item as SingleSelectionItem;
				if (selection.CurrentSelection != null)
				{
					if (IsNeutralChoice(selection.CurrentSelection))
					{
						return true;
					}
				}
			}

			if (item is TextItem && string.IsNullOrEmpty((item as TextItem).Value))
			{
				return true;
			}

			return false;
		}
	}
}
