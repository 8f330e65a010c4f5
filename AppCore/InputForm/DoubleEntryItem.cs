/*
 * Defines a serializable numeric form item with an optional value and the text-entry connector
 * that keeps it in sync with an edit field. The item stores a nullable double: Value reads a
 * missing value as 0, and its setter clips to the optional bounds and raises ValueChanged. Text
 * flows into the item on every text change, on keyboard hide and when an editor action finishes
 * entry; the item flows back to the field through ValueFormatted. While one direction runs, it
 * unsubscribes the other direction's handler so a write does not echo back.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using AppCore.Droid;
using Math = System.Math;
using String = System.String;

namespace AppCore.InputForm
{
	[Serializable]
	public class DoubleEntryItem : FormItem
	{
		[field: NonSerialized]
		public event Action ValueChanged = delegate { };

		/// <summary>
		/// Sets the maximum number of digits after the decimal point in ValueFormatted; trailing
		/// zeros are dropped.
		/// </summary>
		public int NumberOfDisplayedDecimals = 2;

		double? value;


		public DoubleEntryItem(string name)
			: base(name)
		{
			KeyboardType = KeyboardTypes.DecimalPad;
			Enabled = true;
		}

		public DoubleEntryItem(string name, double value)
			: this(name)
		{
			// This writes the field directly, so there is no clipping and no ValueChanged at
			// construction.
			this.value = value;
		}

		public double Value {
			get { return value ?? 0; }
			set {
				// For example, with LowerBound 0 and UpperBound 10, assigning 12.5 stores 10.
				this.value = ClippedValue(value);
				ValueChanged();
			}
		}

		public string Explanation { get; set; }

		/// <summary>
		/// Math.Round uses banker's rounding by default, so 2.5 gives 2 and 3.5 gives 4.
		/// </summary>
		public int RoundedValue => (int)Math.Round(Value);

		public bool HasValue {
			get { return value.HasValue; }
			set {
				// Setting true replaces any current value with 0; setting false clears it.
				if (value) {
					this.value = 0;
				} else {
					this.value = null;
				}
				ValueChanged();
			}
		}

		public string ValueFormatted {
			get {
				if (!HasValue) {
					return "";
				}

				// With 2 decimals the format is {0:0.##}, so 3.14159 gives "3.14" and 2.0 gives
				// "2". The current culture is used, so the separator may be a comma.
				string format = "{0:0." + new String('#', NumberOfDisplayedDecimals) + "}";
				return String.Format(format, Value);
			}
		}

		public void SetValueFromString(string value)
		{
			try {
				// Empty text clears the value instead of setting 0.
				if (String.IsNullOrEmpty(value)) {
					HasValue = false;
				} else {
					// Commas become dots, so "1,5" and "1.5" both parse to 1.5 under the invariant
					// culture, while "1,000.5" becomes "1.000.5" and fails.
					Value = double.Parse(value.Replace(",", "."), CultureInfo.InvariantCulture);
				}
			} catch {
				HasValue = false;
			}
		}

		public double? LowerBound;
		public double? UpperBound;

		public override string ToString()
		{
			return Name + "    " + Value.ToString();
		}

		double ClippedValue(double value)
		{
			if (LowerBound.HasValue && value < LowerBound.Value) {
				return LowerBound.Value;
			}
			if (UpperBound.HasValue && value > UpperBound.Value) {
				return UpperBound.Value;
			}
			return value;
		}

		public override void OnDeserialization(object sender)
		{
			base.OnDeserialization(sender);

			// The event field is not serialized, so it is reset to a no-op handler.
			ValueChanged = delegate { };
		}

		public override int ViewType => ViewTypes.IndexOf(typeof(DoubleEntryItem).ToString());

		public override FormItem.ViewConnector CreateViewConnector(LayoutInflater inflater, ViewGroup container)
		{
			var layout = inflater.Inflate(Resource.Layout.DoubleEntryItem, container, false) as LinearLayout;
			return new ViewConnector(layout, KeyboardType);
		}

		protected class ViewConnector : FormItem.ViewConnector
		{
			DoubleEntryItem item;
			LinearLayout view;
			ExtendedEditText entry;
			TextView summary;
			EventHandler<Android.Text.AfterTextChangedEventArgs> afterTextChanged;
			private KeyboardTypes keyboardType;

			public ViewConnector(LinearLayout view, KeyboardTypes keyboardType)
			{
				this.view = view;
				this.keyboardType = keyboardType;
				summary = view.GetChildAt(0) as TextView;
				entry = view.GetChildAt(1) as ExtendedEditText;
			}

			protected override void Attach(FormItem target)
			{
				item = target as DoubleEntryItem;

				entry.InputType = keyboardType;
				var listener = new Listener(this);
				entry.SetOnEditorActionListener(listener);
				entry.KeyboardHide += UpdateItemFromUI;

				// The handler is kept in a field so that Detach can remove it and UpdateUIFromItem
				// can suspend it.
				entry.AfterTextChanged += afterTextChanged = (a, b) => {
					// UI refresh is suspended while text sets the item; otherwise typing "1."
					// would parse to 1 and be reformatted back to "1" mid-typing.
					item.ValueChanged -= UpdateUIFromItem;
					UpdateItemFromUI(entry);
					item.ValueChanged += UpdateUIFromItem;
				};

				item.ValueChanged += UpdateUIFromItem;
				item.NameChanged += UpdateCaption;
				UpdateUIFromItem();
				UpdateCaption(item.Name);
			}

			protected override void Detach()
			{
				item.ValueChanged -= UpdateUIFromItem;
				item.NameChanged -= UpdateCaption;
				entry.KeyboardHide -= UpdateItemFromUI;
				entry.AfterTextChanged -= afterTextChanged;
				entry.OnFocusChangeListener = null;
				entry.SetOnEditorActionListener(null);

				item = null;
			}

			public override View View {
				get { return view; }
			}

			void UpdateItemFromUI(EditText entry)
			{
				Report.UIFlow(this, item.Name + ": ui -> item (" + entry.Text + ")");
				item.SetValueFromString(entry.Text);
			}

			void UpdateUIFromItem()
			{
				// The text listener is detached so that writing the formatted text is not parsed
				// back into the item.
				entry.AfterTextChanged -= afterTextChanged;
				var text = item.ValueFormatted;
				Report.UIFlow(this, item.Name + ": item -> ui (" + text + ")");
				entry.Text = text;
				// Places the caret at the end of the new text.
				entry.SetSelection(text.Length);
				entry.AfterTextChanged += afterTextChanged;
			}

			void UpdateCaption(string name)
			{
				summary.Text = name;
				summary.SetSingleLine();
				summary.Ellipsize = TextUtils.TruncateAt.End;
			}

			/// <summary>
			/// Derives from Java.Lang.Object so it can be passed to Android as a native listener.
			/// </summary>
			class Listener : Java.Lang.Object, TextView.IOnEditorActionListener, View.IOnFocusChangeListener
			{
				ViewConnector owner;

				public Listener(ViewConnector owner)
				{
					this.owner = owner;
				}

				public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
				{
					if (IsEntryFinished(actionId)) {
						owner.UpdateItemFromUI(v as EditText);
					}

					// Returning false lets the default handling of the action, such as moving
					// focus, still run.
					return false;
				}

				public void OnFocusChange(View v, bool hasFocus)
				{
					if (!hasFocus) {
						owner.UpdateItemFromUI(v as EditText);
					}
				}

				/// <summary>
				/// Done, Next and Previous count as finishing entry; any other action leaves the
				/// item unchanged.
				/// </summary>
				bool IsEntryFinished(ImeAction actionId)
				{
					switch (actionId) {
					case ImeAction.Done:
					case ImeAction.Next:
					case ImeAction.Previous:
						return true;
					default:
						return false;
					}
				}
			}
		}
	}
}
