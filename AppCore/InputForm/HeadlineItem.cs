/*
 * Shows a heading row in an input form, with up to three icon buttons for actions beside it. The
 * item keeps its actions in an observable collection. That collection is not serialized and is
 * created again, empty, when first read. The private connector binds one inflated layout to one
 * item at a time. On Attach it subscribes to name and collection changes, fills the action slots
 * and sets the heading height. Detach removes those subscriptions and clears the slots, so the
 * same view can be bound to another item. Any change to the collection clears all three slots and
 * fills them again from the current list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Android.Views;
using Android.Widget;
using AppCore.Droid;
using PerpetualEngine;
using PerpetualEngine.Storage;

namespace AppCore.InputForm
{
    [Serializable]
    public class HeadlineItem : FormItem
    {
        public HeadlineItem(string name) : base(name)
        {
            // A heading starts disabled; callers that want it enabled must set Enabled after
            // construction.
            Enabled = false;
        }

        /// <summary>
        /// The view type is the index of this class's full name in ViewTypes, so every HeadlineItem
        /// shares one type.
        /// </summary>
        public override int ViewType { get { return ViewTypes.IndexOf(typeof(HeadlineItem).ToString()); } }

        public override FormItem.ViewConnector CreateViewConnector(LayoutInflater inflater, ViewGroup container)
        {
            // The view is inflated without being attached to the container. The cast gives null if
            // the layout root is not a RelativeLayout.
            var view = inflater.Inflate(Resource.Layout.HeadlineItem, container, false) as RelativeLayout;
            return new ViewConnector(view);
        }

        /// <summary>
        /// Not serialized, so after deserialization the field is null, the getter creates an empty
        /// collection, and the actions are gone.
        /// </summary>
        [NonSerialized]
        private ObservableCollection<ActionItem> headlineActionItems;
        public ObservableCollection<ActionItem> HeadlineActionItems
        {
            get
            {
                if (headlineActionItems == null)
                {
                    headlineActionItems = new ObservableCollection<ActionItem>();
                }
                return (headlineActionItems);
            }
            // A null value is ignored. Otherwise the existing collection instance is kept and
            // refilled, so a connector subscribed to its CollectionChanged stays subscribed and
            // rebuilds its slots.
            set
            {
                if (value == null)
                {
                    return;
                }
                HeadlineActionItems.Clear();
                HeadlineActionItems.AddRange(value);
            }
        }

        private class ViewConnector : FormItem.ViewConnector
        {
            public ViewConnector(RelativeLayout view)
            {
                this.layout = view;
                this.headline = view.FindViewById<TextView>(Resource.Id.name);
                this.mainAction1 = view.FindViewById<TextView>(Resource.Id.main_action1);
                this.mainAction2 = view.FindViewById<TextView>(Resource.Id.main_action2);
                this.mainAction3 = view.FindViewById<TextView>(Resource.Id.main_action3);
            }
            private HeadlineItem item;
            private RelativeLayout layout;
            private TextView headline;
            /// <summary>
            /// The handler fields hold the exact delegates that were subscribed, so Detach and
            /// clearMainActions can remove those same instances.
            /// </summary>
            private Action<string> UpdateName;
            private TextView mainAction1;
            private EventHandler MainActionClicked1;
            private TextView mainAction2;
            private EventHandler MainActionClicked2;
            private TextView mainAction3;
            private EventHandler MainActionClicked3;

            /// <summary>
            /// UpdateName is assigned inside the subscription expression before it is called for
            /// the first text. The collection handler is added before the first fill.
            /// </summary>
            protected override void Attach(FormItem target)
            {
                this.item = target as HeadlineItem;

                this.item.NameChanged += this.UpdateName = (name) =>
                {
                    this.headline.Text = name;
                };

                this.item.HeadlineActionItems.CollectionChanged += this.UpdateMainActions;
                this.AttachMainAction();
               
                // Sets the current name at once instead of waiting for a NameChanged event.
                this.UpdateName(this.item.Name);
                // An empty headline collapses to at most 20 dp. For example, a density of 2.0
                // gives 40 px. A named one gets the full height and no background back, in case
                // the view served an empty one before.
                if (string.IsNullOrEmpty(item.Name))
                {
                    headline.SetMaxHeight((int)(20*headline.Resources.DisplayMetrics.Density));
                    headline.SetBackgroundResource(Resource.Drawable.label_item_background_nopressed);
                }
                else
                {
                    headline.SetMaxHeight(int.MaxValue);
                    headline.SetBackgroundResource(0);
                }
            }

            /// <summary>
            /// Clearing the slots removes click handlers that refer to the item, so a view bound to
            /// another item cannot fire the old item's actions.
            /// </summary>
            protected override void Detach()
            {
                this.item.NameChanged -= this.UpdateName;
                this.clearMainActions();
                this.item.HeadlineActionItems.CollectionChanged -= UpdateMainActions;
                this.item = null;
            }

            public override View View
            {
                get { return layout; }
            }
            
            /// <summary>
            /// Every kind of collection change rebuilds all slots. For example, removing the second
            /// of three actions leaves slots one and two filled and slot three blank.
            /// </summary>
            private void UpdateMainActions(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                this.clearMainActions();
                this.AttachMainAction();
            }

            private void clearMainActions()
            {
                this.mainAction1.Text = "";
                this.mainAction1.Click -= MainActionClicked1;
                this.mainAction2.Text = "";
                this.mainAction2.Click -= MainActionClicked2;
                this.mainAction3.Text = "";
                this.mainAction3.Click -= MainActionClicked3;
            }

            /// <summary>
            /// Fills the slots in list order: entry 0 into the first slot, entry 1 into the second
            /// and entry 2 into the third. An empty list leaves all slots blank, as
            /// clearMainActions left them.
            /// </summary>
            private void AttachMainAction()
            {
                if (this.item.HeadlineActionItems == null || this.item.HeadlineActionItems.Count == 0) {
                    return;
                }

                var ic = this.item.HeadlineActionItems[0].Icon;

                // The icon becomes one character, and its first char gets the icon font span, so
                // it shows as a glyph and not as a letter.
                var text = new Android.Text.SpannableString(ic.ToString());
                var typeface = Android.Graphics.Typeface.CreateFromAsset(View.Context.Assets, LabelItem.IconFont + ".ttf");
                text.SetSpan(new PelreniaTypefaceSpan(typeface), 0, 1, Android.Text.SpanTypes.ExclusiveExclusive);
                this.mainAction1.TextFormatted = text;

                // The first slot reads index 0 again on each tap, so it runs whichever action is
                // first at that moment. Slots two and three capture their action item when they
                // are wired.
                this.mainAction1.Click += MainActionClicked1 = (a, b) => this.item.HeadlineActionItems[0].Tapped();

                if (this.item.HeadlineActionItems.Count > 1)
                {
                    var actionItem = this.item.HeadlineActionItems[1];

                    ic = actionItem.Icon;

                    text = new Android.Text.SpannableString(ic.ToString());
                    typeface = Android.Graphics.Typeface.CreateFromAsset(View.Context.Assets, LabelItem.IconFont + ".ttf");
                    text.SetSpan(new PelreniaTypefaceSpan(typeface), 0, 1, Android.Text.SpanTypes.ExclusiveExclusive);
                    this.mainAction2.TextFormatted = text;

                    this.mainAction2.Click += MainActionClicked2 = (a, b) => actionItem.Tapped();
                }

                if (this.item.HeadlineActionItems.Count > 2)
                {
                    var actionItem = this.item.HeadlineActionItems[2];

                    ic = actionItem.Icon;

                    text = new Android.Text.SpannableString(ic.ToString());
                    typeface = Android.Graphics.Typeface.CreateFromAsset(View.Context.Assets, LabelItem.IconFont + ".ttf");
                    text.SetSpan(new PelreniaTypefaceSpan(typeface), 0, 1, Android.Text.SpanTypes.ExclusiveExclusive);
                    this.mainAction3.TextFormatted = text;

                    this.mainAction3.Click += MainActionClicked3 = (a, b) => actionItem.Tapped();
                }

                // More than three entries throws NotImplementedException, and this happens after
                // the first three slots are already wired.
                if (this.item.HeadlineActionItems.Count > 3)
                {
                    throw new NotImplementedException("More than three actions for a HeadlineItem are not implemented yet");
                }
            }
        }
    }
}
