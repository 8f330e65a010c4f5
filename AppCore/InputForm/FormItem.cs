using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Android.Text;
using Android.Views;

namespace AppCore.InputForm
{
	/// <summary>
	/// Base of every row. The adapter binds a row view to an item through a ViewConnector, which
	/// it creates once per view and binds to another item when the view is recycled.
	/// </summary>
	[Serializable]
	public abstract class FormItem : IDeserializationCallback
	{
		/// <summary>
		/// Row view types; ViewType is the index of an item's key. Keys are full type names, plus
		/// the style suffix where one class has several layouts.
		/// </summary>
		public static List<string> ViewTypes = new List<string> {
			typeof(ActionItem).ToString(), typeof(ActionItemWithDate).ToString(), typeof(ButtonItem).ToString(),
			typeof(DateTimeItem).ToString(), typeof(DatumDauerItem).ToString(), typeof(DoubleDateItem).ToString(),
			typeof(DoubleEntryItem).ToString(), typeof(HeadlineItem).ToString(), typeof(HtmlItem).ToString(),
			typeof(IconButtonItem).ToString(), typeof(LabelItem).ToString(), typeof(MarginalItem).ToString(),
			typeof(MarkableActionItem).ToString(), typeof(MarkableSelectableItem).ToString(), typeof(MenuItem).ToString(),
			typeof(NumberEntryItem).ToString(), typeof(PickerItem).ToString(), typeof(SelectableItem).ToString(),
			typeof(SelectableItem) + "Switch", typeof(SelectableItem) + "Checkbox", typeof(TextItem) + "Multi",
			typeof(TextItem) + "Single", typeof(UrlItem).ToString(), typeof(Form).ToString(),
		};

		[Serializable]
		public struct KeyboardTypes
		{
			readonly InputTypes inputType;

			KeyboardTypes(InputTypes inputType)
			{
				this.inputType = inputType;
			}

			public static readonly KeyboardTypes Text = new KeyboardTypes(InputTypes.ClassText);
			public static readonly KeyboardTypes NumberPad = new KeyboardTypes(InputTypes.ClassNumber);
			public static readonly KeyboardTypes DecimalPad = new KeyboardTypes(InputTypes.ClassNumber | InputTypes.NumberFlagDecimal);
			public static readonly KeyboardTypes Decimal = DecimalPad;

			public static implicit operator InputTypes(KeyboardTypes keyboardType) => keyboardType.inputType;
		}

		string name;
		bool enabled = true;

		[field: NonSerialized]
		public event Action<string> NameChanged = delegate { };
		[field: NonSerialized]
		public event Action EnabledChanged = delegate { };

		protected FormItem(string name)
		{
			this.name = name ?? "";
		}

		public string Name
		{
			get { return name; }
			set
			{
				if (name == value)
					return;
				name = value;
				NameChanged(value);
			}
		}

		public object Data { get; set; }

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				if (enabled == value)
					return;
				enabled = value;
				EnabledChanged();
			}
		}

		public bool Visible { get; set; } = true;

		public KeyboardTypes KeyboardType { get; set; } = KeyboardTypes.Text;

		[NonSerialized]
		CompositeItem parent;
		public CompositeItem Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		/// <summary>
		/// The nearest form up the parent chain.
		/// </summary>
		public Form ParentForm => Parent as Form ?? Parent?.ParentForm;

		[NonSerialized]
		ViewConnector currentConnector;
		public ViewConnector CurrentConnector => currentConnector;

		public abstract int ViewType { get; }

		public abstract ViewConnector CreateViewConnector(LayoutInflater inflater, ViewGroup container);

		public virtual void OnDeserialization(object sender)
		{
			NameChanged = delegate { };
			EnabledChanged = delegate { };
		}

		public override string ToString()
		{
			return Name;
		}

		public abstract class ViewConnector
		{
			FormItem item;

			protected abstract void Attach(FormItem target);

			protected abstract void Detach();

			public abstract View View { get; }

			/// <summary>
			/// Unbinds the previous item of this view and the previous view of the item first.
			/// </summary>
			public void Bind(FormItem target)
			{
				Unbind();
				target.CurrentConnector?.Unbind();
				item = target;
				target.currentConnector = this;
				Attach(target);
			}

			public void Unbind()
			{
				if (item == null)
					return;
				Detach();
				item.currentConnector = null;
				item = null;
			}
		}
	}
}
