/*
 * A form entry that can be toggled between selected and unselected. It is drawn in one of three
 * styles: a highlighted row, a row with a switch, or a row with a checkbox drawn from font glyphs.
 * Setting Selected raises SelectionChanged only on a real change. Each style's view connector
 * subscribes to that event and to EnabledChanged when attached, redraws from the item's state, and
 * sends clicks back to the item while it is enabled. Taps normally go through the replaceable
 * Tapped action, which by default flips Selected; the checkbox style flips Selected itself.
 */
using System;
using Android.Views;
using Android.Widget;
using AppCore.Droid;

namespace AppCore.InputForm {
    public class SelectableItem : LabelItem {
        /// <summary>
        /// The extra names are aliases of the three real values: Check and Checkmark equal
        /// Checkbox, and Default, List and Single equal Selection. Code that switches on Style
        /// therefore needs only three cases.
        /// </summary>
        public enum SelectionStyle {Selection, Switch, Checkbox,
            Check = Checkbox,
            Checkmark = Checkbox,
            Default = Selection,
            List = Selection,
            Single = Selection};

        public SelectionStyle Style {get; private set;}

        private bool selected;
        public bool Selected {
            get { return selected; }
            set {
                // Assigning the value the item already has does nothing. For example, setting true
                // on an already selected item raises no SelectionChanged.
                if (selected != value) {
                    selected = value;
                    SelectionChanged(this);
                }
            }
        }

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check.
        /// </summary>
        public event Action<SelectableItem> SelectionChanged = a => {};

        /// <summary>
        /// Because this is a public delegate field, other code can replace or extend it;
        /// SingleSelectionItem adds a handler that closes its form. A handler added with += runs
        /// after this default toggle.
        /// </summary>
        public Action<SelectableItem> Tapped = s => s.Selected = !s.Selected;

        public SelectableItem(string name, SelectionStyle style = SelectionStyle.Selection) : base(name, true) {
            Style = style;
        }
        public SelectableItem(string name, object data, SelectionStyle style = SelectionStyle.Selection) : this(name, style) {
            Data = data;
        }
        
        public override int ViewType {
            get {
                // The key is the full type name plus a style suffix, for example
                // "AppCore.InputForm.SelectableItemSwitch". Selection and its aliases add no
                // suffix. The key's position in ViewTypes becomes the view type.
                string key = typeof(SelectableItem) + "";
                switch (Style) {
                    case SelectionStyle.Switch: key += "Switch"; break;
                    case SelectionStyle.Checkbox: key += "Checkbox"; break;
                }
                return ViewTypes.IndexOf(key);
            }
        }

        public override FormItem.ViewConnector CreateViewConnector(LayoutInflater inflater, ViewGroup container) {
            // Each style inflates its own layout without attaching it to the container and pairs
            // it with the matching connector. The default branch is reached only by a value
            // outside the three defined ones, such as a cast integer.
            switch (Style) {
                case SelectionStyle.Selection: {
                    RelativeLayout entry = inflater.Inflate(Resource.Layout.SelectableItem, container, false) as RelativeLayout;
                    return new ViewConnector(entry);
                }
                case SelectionStyle.Switch: {
                    RelativeLayout entry = inflater.Inflate(Resource.Layout.SelectableSwitchItem, container, false) as RelativeLayout;
                    return new SwitchViewConnector(entry);
                }
                case SelectionStyle.Checkbox: {
                    RelativeLayout entry = inflater.Inflate(Resource.Layout.SelectableCheckboxItem, container, false) as RelativeLayout;
                    return new CheckboxViewConnector(entry);
                }
                default: throw new ArgumentOutOfRangeException(nameof(Style));
            }
        }

        protected class ViewConnector : LabelItem.ViewConnector {
            private SelectableItem selectableItem => sm as SelectableItem;
            public ViewConnector(RelativeLayout view) : base(view) {
            }
            /// <summary>
            /// Subscribing and then calling UpdateSelected and UpdateEnabled once makes the view
            /// show the item's current state straight away, without waiting for its first change.
            /// </summary>
            protected override void Attach(FormItem target) {
                base.Attach(target);
                sm = target as SelectableItem;
                selectableItem.SelectionChanged += UpdateSelected;
                UpdateSelected(selectableItem);
                selectableItem.EnabledChanged += UpdateEnabled;
                UpdateEnabled();
            }

            /// <summary>
            /// Removes every handler that Attach and UpdateEnabled added, so after detaching the
            /// view neither follows nor changes this item.
            /// </summary>
            protected override void Detach() {
                selectableItem.SelectionChanged -= UpdateSelected;
                selectableItem.EnabledChanged -= UpdateEnabled;
                view.Click -= TriggerTapped;
                base.Detach();
            }

            private void UpdateSelected(SelectableItem dummyItem) {
                // Setting a background resource on an Android view can replace its padding with
                // the drawable's padding. The padding is saved first and restored afterwards so
                // the row keeps its spacing.
                int bottom = view.PaddingBottom;
                int top = view.PaddingTop;
                int right = view.PaddingRight;
                int left = view.PaddingLeft;
                
                view.SetBackgroundResource(selectableItem.Selected ? Resource.Drawable.label_item_background_selected : Resource.Drawable.label_item_background);
                view.SetPadding(left, top, right, bottom);
            }

            protected override void UpdateEnabled() {
                base.UpdateEnabled();
                // Removing the handler before adding it again keeps at most one click
                // subscription, however often EnabledChanged fires; a disabled item ends with
                // none.
                view.Click -= TriggerTapped;
                if (selectableItem.Enabled) view.Click += TriggerTapped;
            }

            private void TriggerTapped(object sender, EventArgs args) {
                selectableItem.Tapped(selectableItem);
            }
        }

        private class SwitchViewConnector : LabelItem.ViewConnector {
            private SelectableItem selectableItem => sm as SelectableItem;
            private Switch _switch;
            public SwitchViewConnector(RelativeLayout view) : base(view) {
            }
            protected override void Attach(FormItem target) {
                base.Attach(target);
                // The switch is looked up on each attach and cleared on detach. The null checks in
                // the update methods skip work while no switch is bound.
                _switch = view.FindViewById<Switch>(Resource.Id.item_switch);
                sm = target as SelectableItem;
                selectableItem.SelectionChanged += UpdateSelected;
                UpdateSelected(selectableItem);
                selectableItem.EnabledChanged += UpdateEnabled;
                UpdateEnabled();
            }

            protected override void Detach() {
                selectableItem.SelectionChanged -= UpdateSelected;
                selectableItem.EnabledChanged -= UpdateEnabled;
                // The click handler is removed before the reference is cleared, because it cannot
                // be reached afterwards.
                _switch.Click -= TriggerTapped;
                _switch = null;
                base.Detach();
            }

            private void UpdateSelected(SelectableItem dummyItem) {
                if (_switch != null)
                    _switch.Checked = selectableItem.Selected;
            }

            protected override void UpdateEnabled() {
                base.UpdateEnabled();
                if (_switch != null) {
                    _switch.Click -= TriggerTapped;
                    // Here the switch widget, not the whole row, receives the click. Disabling the
                    // item also disables the switch itself.
                    if (selectableItem.Enabled) _switch.Click += TriggerTapped;
                    _switch.Enabled = selectableItem.Enabled;
                }
            }

            private void TriggerTapped(object sender, EventArgs args) {
                selectableItem.Tapped(selectableItem);
            }
        }
        private class CheckboxViewConnector : LabelItem.ViewConnector {
            private SelectableItem selectableItem => sm as SelectableItem;
            private TextView check, box;
            public CheckboxViewConnector(RelativeLayout view) : base(view) {
            }
            protected override void Attach(FormItem target) {
                base.Attach(target);

                // The glyph font is loaded from the asset named by LabelItem.IconFont plus ".ttf"
                // on every attach. The check and box views then show glyphs from that font.
                Android.Graphics.Typeface typeface = Android.Graphics.Typeface.CreateFromAsset(View.Context.Assets, LabelItem.IconFont + ".ttf");

                check = view.FindViewById<TextView>(Resource.Id.item_check);
                check.Typeface = typeface;
                check.TextSize = 40;
                check.Text = AppIcon.checkbox_checked.ToString();

                box = view.FindViewById<TextView>(Resource.Id.item_box);
                box.Typeface = typeface;
                box.TextSize = 40;
                box.Text = AppIcon.checkbox_box.ToString();

                sm = target as SelectableItem;
                selectableItem.SelectionChanged += UpdateSelected;
                UpdateSelected(selectableItem);
                selectableItem.EnabledChanged += UpdateEnabled;
                UpdateEnabled();
            }

            protected override void Detach() {
                selectableItem.SelectionChanged -= UpdateSelected;
                selectableItem.EnabledChanged -= UpdateEnabled;
                view.Click -= TriggerTapped;
                box.Click -= TriggerTapped;
                check = null;
                box = null;
                base.Detach();
            }

            private void UpdateSelected(SelectableItem dummyItem) {
                if (check != null) {
                    // The box glyph switches between its checked and empty forms. The check glyph
                    // is made Invisible rather than Gone, so it keeps its space in the layout.
                    box.Text = (selectableItem.Selected ? AppIcon.checkbox_box_checked : AppIcon.checkbox_box).ToString();
                    check.Visibility = selectableItem.Selected ? ViewStates.Visible : ViewStates.Invisible;
                }
            }

            protected override void UpdateEnabled() {
                base.UpdateEnabled();
                if (box != null) {
                    view.Click -= TriggerTapped;
                    box.Click -= TriggerTapped;
                    // When the item is enabled, both the row and the box glyph trigger a tap, so a
                    // click on either one toggles the selection.
                    if (selectableItem.Enabled) {
                        view.Click += TriggerTapped;
                        box.Click += TriggerTapped;
                    } else {
                        view.Click -= TriggerTapped;
                        box.Click -= TriggerTapped;
                    }
                }
            }

            /// <summary>
            /// This connector flips Selected directly instead of calling Tapped, so handlers added
            /// to Tapped do not run for checkbox clicks.
            /// </summary>
            private void TriggerTapped(object sender, EventArgs args) {
                selectableItem.Selected = !selectableItem.Selected;
            }
        }
    }
}
