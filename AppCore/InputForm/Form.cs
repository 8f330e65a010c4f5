using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using AppCore.Droid;

namespace AppCore.InputForm
{
	/// <summary>
	/// A screen of rows. Screen invokes Enter when the form is pushed, Exit when it is popped, and
	/// Show and Hide when it becomes or stops being the visible top form. As a row inside another
	/// form it shows its name and summary and opens itself when tapped.
	/// </summary>
	[Serializable]
	public class Form : CompositeItem
	{
		[NonSerialized]
		public Action Enter, Exit, Show, Hide;
		/// <summary>
		/// Raised by subclasses when visibility or grouping changed, so the list is rebuilt.
		/// </summary>
		[NonSerialized]
		public Action HierarchyChanged;
		/// <summary>
		/// Null means no pull to refresh; a returned message is shown as a toast.
		/// </summary>
		[NonSerialized]
		public Func<Task<string>> OnRefresh;
		[NonSerialized]
		FormFragment fragment;

		public bool IsShown { get; private set; }

		public ObservableCollection<ActionItem> FormActionItems { get; set; } = new ObservableCollection<ActionItem>();

		public Form() : this("")
		{
		}

		public Form(string name) : base(name)
		{
			InitDelegates();
			PlatformSpecificConstructor();
		}

		void InitDelegates()
		{
			Enter = Exit = HierarchyChanged = delegate { };
			Show = () => IsShown = true;
			Hide = () => IsShown = false;
		}

		protected virtual void PlatformSpecificConstructor()
		{
		}

		public virtual FormFragment Fragment
		{
			get { return fragment; }
			set { fragment = value; }
		}

		public virtual string BackButtonText => Translate.Zurück;

		public virtual int? GetLogoResourceId()
		{
			return null;
		}

		public void Open(Form child)
		{
			SharedApp.Screen.Open(this, child);
		}

		/// <summary>
		/// A form in no history is hosted by a FormActivity, which is finished instead.
		/// </summary>
		public void Close()
		{
			if (SharedApp.Screen?.GetHistory(this) != null)
				SharedApp.Screen.Close(this);
			else if (Fragment?.Activity is FormActivity activity)
				activity.Finish();
		}

		public void TryClose()
		{
			if (SharedApp.Screen?.GetHistory(this) != null)
				SharedApp.Screen.Close(this);
		}

		public virtual void OnBackPressed()
		{
			Close();
		}

		protected void AddHeadline(string text)
		{
			Add(new HeadlineItem(text));
		}

		/// <summary>
		/// An empty headline collapses to a small gap.
		/// </summary>
		protected void AddSpacing()
		{
			Add(new HeadlineItem(""));
		}

		public override void OnDeserialization(object sender)
		{
			base.OnDeserialization(sender);
			InitDelegates();
		}

		/// <summary>
		/// The name line, then one line per visible row; groups are listed with their rows.
		/// </summary>
		public override string ToString()
		{
			return base.ToString() + Dump(this, "\n  ");
		}

		static string Dump(CompositeItem composite, string indent)
		{
			return string.Concat(composite.VisibleItems.Select(i => indent + (i is GroupItem g ? g.Name + Dump(g, indent + "  ") : i is Form f ? (f.Name + "  " + f.Summary).TrimEnd() : i.ToString())));
		}

		public override int ViewType => ViewTypes.IndexOf(typeof(Form).ToString());

		public override FormItem.ViewConnector CreateViewConnector(LayoutInflater inflater, ViewGroup container)
		{
			return new ViewConnector(inflater.Inflate(Resource.Layout.LabelItem, container, false) as RelativeLayout);
		}

		protected new class ViewConnector : LabelItem.ViewConnector
		{
			Form form;

			public ViewConnector(RelativeLayout view) : base(view)
			{
			}

			protected override void Attach(FormItem target)
			{
				base.Attach(target);
				form = target as Form;
				view.Click += OnClick;
				UpdateEnabled();
			}

			protected override void Detach()
			{
				view.Click -= OnClick;
				form = null;
				base.Detach();
			}

			void OnClick(object sender, EventArgs e)
			{
				if (form.Enabled)
					form.ParentForm.Open(form);
			}
		}
	}
}
