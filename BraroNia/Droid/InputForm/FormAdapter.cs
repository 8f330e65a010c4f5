/*
 * Flattens the form tree into the rows list and subscribes to the range events of every composite
 * it walks. Any range change or HierarchyChanged drops all those subscriptions, rebuilds the rows
 * from scratch and notifies the list. Each row view is mapped to its connector, so a recycled view
 * is rebound to a new item rather than inflated again. Cleanup detaches the adapter from the form
 * and the items and unbinds every view.
 */
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using AppCore.InputForm;

namespace BraroNia.Droid.InputForm
{
	/// <summary>
	/// Shows a form as list rows: its visible items, and for each group its headline, header,
	/// visible entries and footer; a TightGroup (a tab of a SegmentForm) has no headline.
	/// Inserts, removes and HierarchyChanged rebuild the rows.
	/// </summary>
	public class FormAdapter : BaseAdapter
	{
		Form form;
		LayoutInflater inflater;
		List<FormItem> rows = new List<FormItem>();
		/// <summary>
		/// The composites subscribed to in the last Collect, so that Unwatch can detach exactly
		/// those.
		/// </summary>
		List<CompositeItem> watched = new List<CompositeItem>();
		/// <summary>
		/// Keyed by the row view, so a recycled convertView finds the connector created for it.
		/// </summary>
		Dictionary<View, FormItem.ViewConnector> connectors = new Dictionary<View, FormItem.ViewConnector>();

		public FormAdapter(Form form, LayoutInflater inflater)
		{
			this.form = form;
			this.inflater = inflater;
			form.HierarchyChanged += Update;
			Collect();
		}

		void Collect()
		{
			rows.Clear();
			watched.Clear();
			AddRows(form);
		}

		void AddRows(CompositeItem composite)
		{
			watched.Add(composite);
			composite.RangeInserted += OnRangeChanged;
			composite.RangeRemoved += OnRangeChanged;
			foreach (var item in composite.VisibleItems)
			{
				if (item is GroupItem group)
				{
					// Header and footer rows are added only when their text is not empty.
					if (!(group is TightGroup))
						rows.Add(group.Headline);
					if (group.Header != "")
						rows.Add(group.HeaderItem);
					AddRows(group);
					if (group.Footer != "")
						rows.Add(group.FooterItem);
				}
				else
					rows.Add(item);
			}
		}

		void Unwatch()
		{
			foreach (var composite in watched)
			{
				composite.RangeInserted -= OnRangeChanged;
				composite.RangeRemoved -= OnRangeChanged;
			}
		}

		void OnRangeChanged(int index, int count)
		{
			Update();
		}

		void Update()
		{
			// Collect subscribes again, so the old handlers must go first. Without this, each
			// rebuild would add another handler per composite.
			Unwatch();
			Collect();
			NotifyDataSetChanged();
		}

		public override int Count => rows.Count;

		public override Java.Lang.Object GetItem(int position)
		{
			// Rows are read from rows by position, so no Java object is handed out.
			return null;
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		/// <summary>
		/// One view type per ViewTypes key, so the list only offers a recycled view to a row of the
		/// same layout.
		/// </summary>
		public override int ViewTypeCount => FormItem.ViewTypes.Count;

		public override int GetItemViewType(int position)
		{
			return rows[position].ViewType;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var item = rows[position];
			// A null convertView, or one this adapter did not create, gets a new connector from
			// the row's item.
			if (convertView == null || !connectors.TryGetValue(convertView, out var connector))
			{
				connector = item.CreateViewConnector(inflater, parent);
				connectors[connector.View] = connector;
			}
			connector.Bind(item);
			return connector.View;
		}

		public void Cleanup()
		{
			form.HierarchyChanged -= Update;
			Unwatch();
			foreach (var connector in connectors.Values)
				connector.Unbind();
			connectors.Clear();
		}
	}
}
