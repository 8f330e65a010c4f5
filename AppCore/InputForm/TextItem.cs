/*
 * A serializable text field item whose string Value raises ValueChanged on every assignment. Its
 * view connector binds a caption and an edit box in a single-line or multi-line layout. Typing
 * writes into Value, and changes to Value rewrite the box. Each direction briefly unsubscribes the
 * other so that an update does not echo back.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AppCore.Droid;
using PerpetualEngine;

namespace AppCore.InputForm {
    [Serializable]
    public class TextItem : IconItem {
        /// <summary>
        /// The event's backing field is not serialized, so handlers are lost. OnDeserialization
        /// puts back an empty handler so that raising the event never hits null.
        /// </summary>
        [field: NonSerialized]
        public event Action ValueChanged = () => {};

        private string value;
        public string Value {
            get => value;
            set {
                // The event is raised even when the new value equals the old one.
                this.value = value;
                ValueChanged();
            }
        }

        public string Explanation { get; set; }
        public readonly bool Multiline;
        public readonly int NumberOfVisibleLines;

        public bool Editable = true;
        public bool Autocapitalize = true;
        public bool Autocorrect = true;
        
        public TextItem(string name, bool multiline) : base(name) {
            Multiline = multiline;
            // Three visible lines is the default; the three-argument constructor overwrites it.
            NumberOfVisibleLines = 3;
            Enabled = true;
        }

        public TextItem(string name, bool multiline, int visibleNumberOfLines) : this(name, multiline) {
            NumberOfVisibleLines = visibleNumberOfLines;
            Enabled = true;
        }

        public override void OnDeserialization(object sender) {
            base.OnDeserialization(sender);
            ValueChanged = () => {};
        }

        public override string ToString() {
            return Name + ": '" + Value + "'";
        }

        public override int ViewType {
            // The key is the full type name plus "Multi" or "Single", so the two layouts get
            // separate view types.
            get { return ViewTypes.IndexOf(typeof(TextItem) + "" + (Multiline ? "Multi" : "Single")); }
        }

        public override FormItem.ViewConnector CreateViewConnector(LayoutInflater inflater, ViewGroup container) {
            LinearLayout entry = Multiline ? inflater.Inflate(Resource.Layout.TextItemMulti, container, false) as LinearLayout :
                inflater.Inflate(Resource.Layout.TextItemSingle, container, false) as LinearLayout;
            // The item's KeyboardType becomes the edit box's InputType in the connector's
            // constructor.
            return new ViewConnector(entry, KeyboardType);
        }

        protected class ViewConnector : FormItem.ViewConnector {
            private TextItem item;
            private LinearLayout view;
            TextView label;
            ExtendedEditText edit;
            public ViewConnector(LinearLayout view, KeyboardTypes keyboardType) {
                this.view = view;
                // Relies on the layout having the caption as its first child and the edit box as
                // its second.
                label = view.GetChildAt(0) as TextView;
                edit = view.GetChildAt(1) as ExtendedEditText;
                edit.InputType = keyboardType;
            }

            protected override void Attach(FormItem target) {
                item = target as TextItem;

                if (!item.Editable) {
                    edit.Focusable = false;
                } else {
                    edit.Focusable = true;
                }

                // The handler is kept in a field so that Detach and UpdateUIFromItem can remove
                // it. While the typed text is written into Value, the item-to-box handler is off,
                // so each keystroke is not written back into the box.
                edit.AfterTextChanged += afterTextChanged = (a, b) => {
                    item.ValueChanged -= UpdateUIFromItem;
                    UpdateItemFromUI(edit);
                    item.ValueChanged += UpdateUIFromItem;
                };
                item.NameChanged += UpdateCaption;
                item.ValueChanged += UpdateUIFromItem;
                UpdateUIFromItem();
                UpdateCaption(item.Name);
            }

            protected override void Detach() {
                item.NameChanged -= UpdateCaption;
                item.ValueChanged -= UpdateUIFromItem;
                edit.AfterTextChanged -= afterTextChanged;
                item = null;
            }

            public override View View => view;
            
            void UpdateCaption(string name) {
                label.Text = name;
                
                // Only the multi-line layout hides an empty caption, using Gone so the space
                // collapses; the single-line caption stays visible.
                if (item.Multiline) {
                    if (string.IsNullOrEmpty(name)) {
                        label.Visibility = ViewStates.Gone;
                    } else {
                        label.Visibility = ViewStates.Visible;
                    }
                }
            }

            private EventHandler<Android.Text.AfterTextChangedEventArgs> afterTextChanged;
            void UpdateUIFromItem() {
                // Turning off the text listener while Text is set keeps this programmatic change
                // from being written back into Value as if it had been typed.
                edit.AfterTextChanged -= afterTextChanged;
                string value = item.Value;
                edit.Text = value;
                if (!string.IsNullOrEmpty(value)) {
                    // Puts the cursor after the last character; for "abc" the cursor goes to
                    // position 3.
                    edit.SetSelection(value.Length);
                }

                edit.AfterTextChanged += afterTextChanged;
            }

            void UpdateItemFromUI(EditText entry) {
                item.Value = entry.Text;
            }
        }
    }
}
