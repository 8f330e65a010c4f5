/*
 * A form row that chooses one string from a list with a seek bar. The bar works on a scale 1000
 * times finer than the item indexes and snaps to the nearest index only when the user lets go.
 * That index picks the string stored as CurrentSelection. Setting Items resets the selection to
 * the last entry and raises ValueChanged and then ItemsChanged; an attached connector then
 * rescales the bar.
 */
using System;
using AndroidX.Core.Util;
using System.Linq;
using PerpetualEngine.Storage;
using Android.Views;
using Android.Widget;
using AppCore.Droid;

namespace AppCore.InputForm
{
    public class PickerItem : FormItem
    {
        private string[] items;
        public string[] Items
        {
            get => items;
            set
            {
                this.items = value;
                // An empty array gives a null selection; otherwise the last entry is chosen, so
                // {"low","mid","high"} selects "high".
                this.CurrentSelection = items.Count() == 0 ? null : items.Last();
                ItemsChanged(items);
            }
        }

        private string currentSelection;

        public event Action<string> ValueChanged = (string a) => { };
        public event Action<string[]> ItemsChanged = (string[] a) => { };

        public PickerItem(string name, string[] items) : base(name)
        {
            this.Items = items;
        }

        public string CurrentSelection
        {
            get => currentSelection;
            set
            {
                // ValueChanged fires on every assignment, even when the value is the same, and the
                // value does not have to be in Items.
                currentSelection = value;
                ValueChanged(this.CurrentSelection);
            }
        }

        public override int ViewType { get { return ViewTypes.IndexOf(typeof(PickerItem).ToString()); } }

        public override FormItem.ViewConnector CreateViewConnector(LayoutInflater inflater, ViewGroup container)
        {
            var view = inflater.Inflate(Resource.Layout.PickerItem, container, false) as LinearLayout;
            return new ViewConnector(view);
        }

        protected class ViewConnector : FormItem.ViewConnector
        {

            public ViewConnector(LinearLayout view)
            {
                this.view = view;
                var title = view.FindViewById<TextView>(Resource.Id.title);
                PelreniaTheme.ApplyClickableLook(title);
            }

            private PickerItem item;
            private LinearLayout view;
            Action<string[]> UpdateSeekbar;
            EventHandler<SeekBar.StopTrackingTouchEventArgs> ChangeCurrentSelection;
            SeekBar seekBar;

            protected override void Attach(FormItem target)
            {
                item = target as PickerItem;
                var title = view.FindViewById<TextView>(Resource.Id.title);
                title.Text = item.Name;

                var value = view.FindViewById<TextView>(Resource.Id.value);
                value.Text = item.CurrentSelection;


                seekBar = view.FindViewById<SeekBar>(Resource.Id.seekBar);

                // With 3 items, Max is 2000. Releasing at 1400 gives 1.4, which rounds to index 1;
                // 1600 rounds to 2. A midpoint such as 500 rounds to the even number, so it gives
                // index 0.
                int smoothFactor = 1000;
                seekBar.Max = (item.Items.Count() - 1)*smoothFactor;

                seekBar.IncrementProgressBy(1);

                seekBar.StopTrackingTouch += ChangeCurrentSelection = (a, b) =>
                {
                    var newPosition = (int)Math.Round((double)seekBar.Progress / smoothFactor);
                    // An index outside the list is ignored and leaves the selection as it was.
                    if (newPosition < 0 || newPosition >= item.Items.Count())  return;
                    var newItem = item.Items[newPosition];

                    item.CurrentSelection = newItem;
                    value.Text = item.CurrentSelection;
                };

                item.ItemsChanged += UpdateSeekbar = (string[] items) =>
                {
                    // Only the range is rescaled; the progress and the value label keep their old
                    // state.
                    seekBar.Max = (item.Items.Count()-1) * smoothFactor;
                };

                // A selection that is not in Items gives IndexOf -1, so progress is -1000, which
                // the SeekBar clamps to its minimum.
                seekBar.Progress = item.Items.ToList().IndexOf(this.item.CurrentSelection) * smoothFactor;
            }

            protected override void Detach()
            {
                item.ItemsChanged -= UpdateSeekbar;
                // Removes the stored delegates, so a view reused for another item keeps no
                // handlers of this one.
                seekBar.StopTrackingTouch -= ChangeCurrentSelection;
                seekBar = null;
                item = null;
            }
            public override View View
            {
                get { return view; }
            }
        }
    }
}
