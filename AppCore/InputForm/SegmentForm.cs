/*
 * Android-side form pieces: a form that shows one TightGroup child at a time behind a row of
 * segment buttons, a date row that also accumulates a running duration with a one-second timer, a
 * large icon button, and the menu entry Screen uses, which changes its background when marked
 * active. Each item supplies a ViewType index from FormItem.ViewTypes and a ViewConnector that
 * binds an inflated layout on Attach and unhooks its handlers on Detach.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using AndroidX.Fragment.App;
using PerpetualEngine;

using AppCore.Droid;
using Android.Graphics;

namespace AppCore.InputForm
{
	/// <summary>
	/// When its fragment resumes, one button per TightGroup is built into the segment placeholder
	/// and the active group's button, or else the first, is clicked; that goes through SwitchGroup
	/// to set ActiveGroup.
	/// </summary>
	public class SegmentForm: Form
	{
		TightGroup activeGroup = null;
		/// <summary>
		/// A new group hides every other TightGroup, has the list rebuilt through HierarchyChanged,
		/// notifies listeners and then shows the group; setting the same group again does nothing.
		/// </summary>
		public TightGroup ActiveGroup { 
			get { return activeGroup; } 
			set {
				if(activeGroup==value)
					return;
				activeGroup = value;
					UpdateVisibility ();
				HierarchyChanged ();
				ActiveGroupChanged (activeGroup);
				activeGroup.Show ();
			}
		}
		public event Action<TightGroup> ActiveGroupChanged = delegate{};
		public SegmentForm (string name):base(name)
		{
			
		}

		/// <summary>
		/// Maps each segment button to its group; rebuilt on every fragment resume.
		/// </summary>
		Dictionary< Button, TightGroup> buttons = new Dictionary<Button, TightGroup> ();
		public void UpdateVisibility ()
		{
			foreach (var group in this.OfType<TightGroup> ()) {
				group.Visible = group == this.ActiveGroup;
			}
		}

		public override string ToString ()
		{
			// Inserts a segment bar right after the name line. Example: groups Day (active) and
			// Week give |> Day <| Week |.
			var txt = base.ToString ().Split ('\n').ToList ();
			txt.Insert (1, "|" + string.Join ("|", this.OfType<GroupItem> ().Select (RenderName)) + "|");
			return string.Join ("\n", txt);
		}

		string RenderName (GroupItem g)
		{
			if (this.ActiveGroup != g)
				return " " + g.Name + " ";
			return "> " + g.Name + " <";
		}

		/// <summary>
		/// Moves the Resume handler from the old fragment to the new one, so only the current
		/// fragment rebuilds the buttons.
		/// </summary>
		public override FormFragment Fragment {
			set {
				if (this.Fragment != null)
					this.Fragment.Resume -= OnResumeFragment;
				base.Fragment = value;
				if (this.Fragment == null)
					return;
				this.Fragment.Resume += OnResumeFragment;
			}
		}


		void OnResumeFragment ()
		{
			// Without a view there is no placeholder to fill, so nothing is built.
			if (Fragment?.View == null)
				return;
			var segmentControlPlaceHolder = Fragment.View.FindViewById<LinearLayout> (Resource.Id.segmentControlPlaceHolder);
			segmentControlPlaceHolder.Visibility = ViewStates.Visible;
			AddMissingGroupsAsFragment (segmentControlPlaceHolder);
			SelectActiveGroup ();
		}

		void AddMissingGroupsAsFragment (LinearLayout segmentControlPlaceHolder)
		{
			// Old buttons are removed and unhooked first, so repeated resumes do not stack
			// duplicate buttons or handlers.
			ClearButtons (segmentControlPlaceHolder);
			foreach (TightGroup g in this.OfType<TightGroup>().ToList()) {
				var button = LayoutInflater.From (Fragment.Activity).Inflate (Resource.Layout.SegmentControlButton, segmentControlPlaceHolder, false) as Button;
				button.Text = g.Name;
				button.Click += SwitchGroup;
				buttons [button] = g;
				segmentControlPlaceHolder.AddView (button);
			}
		}
		void ClearButtons (LinearLayout segmentControlPlaceHolder)
		{
			buttons.ForEach (b => segmentControlPlaceHolder.RemoveView (b.Key));
			buttons.ForEach (b => b.Key.Click -= SwitchGroup);
			buttons.Clear ();
		}

		/// <summary>
		/// Only the clicked button ends up selected, and its group becomes active.
		/// </summary>
		void SwitchGroup (object sender, EventArgs  e)
		{
			foreach (var pair in buttons) {
				if (pair.Key == sender) {
					pair.Key.Selected = true;
					this.ActiveGroup = pair.Value;
				} else {
					pair.Key.Selected = false;
				}
			}
		}

		void SelectActiveGroup ()
		{
			// Falls back to the first button when no button belongs to ActiveGroup, e.g. while
			// ActiveGroup is still null; PerformClick runs SwitchGroup just like a tap.
			var button = buttons.FirstOrDefault (pair => pair.Value == this.ActiveGroup).Key ?? buttons.First().Key;
			button.PerformClick ();
		}
			
	}

	/// <summary>
	/// Date row that also holds a duration. While running, LastTick holds the time of the last
	/// update and each tick adds the time since then to DurationValue; Stop adds the last part and
	/// clears LastTick, so a non-null LastTick is what marks the timer as running.
	/// </summary>
	public class DatumDauerItem:DateItem, IDurationItem
	{
		SimpleTimer timer;
		public event Action<TimeSpan> DurationValueChanged = delegate {};

		TimeSpan durationValue = TimeSpan.FromSeconds (0);

		public event Action Started = delegate{};
		public event Action Stopped = delegate{};
		public DatumDauerItem (string name) : base (name)
		{
			timer = SimpleTimer.Create ();
		}

		public TimeSpan DurationValue {
			get {
				return durationValue;
			}
			set {
				durationValue = value;
				this.DurationValueChanged (value);
			}
		}
		public DateTime? LastTick {
			get;
			private set;
		}

		public bool IsTimerRunning { get{return this.LastTick.HasValue;} }

		/// <summary>
		/// Days appear only when at least one, with the singular or plural word, then hours and
		/// minutes, plus seconds while running. Example: 1 day 2 h 5 min, stopped, gives "1 " + Tag
		/// + ", 02:05".
		/// </summary>
		public string LocalizedDurationValue {
			get {
				var ts = this.DurationValue;
				string days = "";
				if (ts.Days == 1)
					days = ts.Days + " " + Translate.Tag + ", ";
				if (ts.Days > 1)
					days = ts.Days + " " + Translate.Tage + ", ";
				return days + ts.ToString (this.LastTick.HasValue ? @"hh\:mm\:ss" : @"hh\:mm");
			}
		}

		public string WeekDay {
			get {
				switch (Value.DayOfWeek) {
				case DayOfWeek.Monday:
					return Translate.Monday;
				case DayOfWeek.Tuesday:
					return Translate.Tuesday;
				case DayOfWeek.Wednesday:
					return Translate.Wednesday;
				case DayOfWeek.Thursday:
					return Translate.Thursday;
				case DayOfWeek.Friday:
					return Translate.Friday;
				case DayOfWeek.Saturday:
					return Translate.Saturday;
				case DayOfWeek.Sunday:
					return Translate.Sunday;
				default:
					return "?";
				}
			}
		}

		public bool ShowTimer { get; set; }

		/// <summary>
		/// Counts from now and completes at once with true; while already running, LastTick is left
		/// unchanged.
		/// </summary>
		public virtual async System.Threading.Tasks.Task<bool> Start ()
		{
			this.Resume (DateTime.Now);
			return await System.Threading.Tasks.Task.FromResult<bool> (true);
		}

		/// <summary>
		/// The time since the last tick is added before LastTick is cleared. When not running, only
		/// the timer is cleared and Stopped is not raised.
		/// </summary>
		public virtual void Stop ()
		{
			this.StopTicking ();
			if (this.LastTick.HasValue) {
				var ts = this.DurationValue + (DateTime.Now - (DateTime)this.LastTick);
				this.LastTick = null;
				this.DurationValue = ts;
				this.Stopped ();
			}
		}

		/// <summary>
		/// Schedules OnTick about once a second only while running and not yet scheduled, so a
		/// second call does not start a second timer.
		/// </summary>
		public void StartTicking ()
		{
			if (this.LastTick.HasValue && !timer.IsRunning ()) {
				timer.Repeat (TimeSpan.FromSeconds (1.0001), OnTick, false);
			}
		}

		public void StopTicking ()
		{
			timer.Clear ();
		}

		/// <summary>
		/// fromTime may lie in the past, since the first OnTick adds the gap at once. Example:
		/// resuming from 10:00 at 10:05 adds five minutes right away.
		/// </summary>
		public void Resume (DateTime fromTime)
		{
			if (IsTimerRunning) {
				return;
			}
			this.LastTick = fromTime;
			Report.BusinessLogic (this, "resuming timer from " + fromTime.ToString ());
			OnTick (); 
            StartTicking ();
			this.Started ();
		}

		/// <summary>
		/// Moving LastTick to now after adding makes each interval count exactly once.
		/// </summary>
		private void OnTick ()
		{
			this.DurationValue += DateTime.Now - (DateTime)this.LastTick;
			this.LastTick = DateTime.Now;
		}

		#region implemented abstract members of FormItem
		public override int ViewType {
			get { return FormItem.ViewTypes.IndexOf (typeof (DatumDauerItem).ToString ()); }
		}

		public override FormItem.ViewConnector CreateViewConnector (Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container)
		{
			return new ViewConnector(inflater.Inflate(Resource.Layout.DatumDauerItem, container, false) as Android.Widget.LinearLayout);
		}

		protected class ViewConnector:FormItem.ViewConnector
		{
			protected LinearLayout view;
			protected DatumDauerItem item;
			protected LinearLayout timeLayout, durationLayout;
			public ViewConnector(LinearLayout view)
			{
				this.view = view;
			}
			/// <summary>
			/// Refreshes the texts on date or duration changes, and makes the two halves open the
			/// date picker or the duration dialog.
			/// </summary>
			protected override void Attach (FormItem target)
			{
				item = target as DatumDauerItem;

				var color = SharedApp.GetColor (Resource.Color.lighterdarkgray);
				var typeface = Typeface.CreateFromAsset (this.View.Context.Assets, LabelItem.IconFont + ".ttf");

				var icon = view.FindViewById<TextView> (Resource.Id.item_icon1);
				view.SetBackgroundColor (color);
				icon.Typeface = typeface;
				icon.Text = AppIcon.pflanzenbau_datum_L.ToString();
				icon = view.FindViewById<TextView> (Resource.Id.item_icon2);
				icon.Typeface = typeface;
				icon.Text = AppIcon.pflanzenbau_time_L.ToString();

				item.ValueChanged += UpdateContentDateTimeItem;
				item.DurationValueChanged += UpdateContentDateTimeItem;

				var text = view.FindViewById<TextView> (Resource.Id.item_duration_text1);
				text.Text = Translate.Dauer;

				timeLayout = view.FindViewById<LinearLayout> (Resource.Id.item_layout_date);
				timeLayout.SetBackgroundColor (color);
				durationLayout = view.FindViewById<LinearLayout> (Resource.Id.item_layout_duration);
				durationLayout.SetBackgroundColor (color);

				var center = view.FindViewById (Resource.Id.item_layout_center);
				center.SetBackgroundColor (Color.White);


				timeLayout.Click += DateClicked;
				durationLayout.Click += DurationClicked;

				UpdateContent ();
			}

			private void UpdateContentDateTimeItem (DateTimeItem item)
			{
				UpdateContent ();
			}
			private void UpdateContentDateTimeItem (TimeSpan ts)
			{
				UpdateContent ();
			}

			void DateClicked (object sender, EventArgs e)
			{
				// The pick may arrive after the view was detached; item is then null and the pick
				// is dropped.
				var picker = new DatePickerFragment (this.item.ParentForm.Fragment.Activity, this.item.Value);
				picker.Show (this.item.ParentForm.Fragment.ChildFragmentManager, null);
				picker.PickedDateChanged += () => {
					if (this.item == null)
						return;
					this.item.Value = picker.PickedDate;
				};
			}

			void DurationClicked (object sender, EventArgs e)
			{
				// The duration dialog only opens while the timer is stopped.
				if (this.item.IsTimerRunning == false) {
					var dialog = new DurationDialogFragment (this.item);
					dialog.Show (this.item.ParentForm.Fragment.ChildFragmentManager, "duration_dialog");
				}
			}

			protected void UpdateContent ()
			{
				TextView text = view.FindViewById<TextView> (Resource.Id.item_date_text1);
				text.Text = item.WeekDay;

				text = view.FindViewById<TextView> (Resource.Id.item_date_text2);
				text.Text = item.LocalizedValue;

				text = view.FindViewById<TextView> (Resource.Id.item_duration_text2);
				text.Text = item.LocalizedDurationValue;
			}

			/// <summary>
			/// Unhooks everything Attach added, so a recycled view no longer updates this item.
			/// </summary>
			protected override void Detach ()
			{
				item.ValueChanged -= UpdateContentDateTimeItem;
				item.DurationValueChanged -= UpdateContentDateTimeItem;
				timeLayout.Click -= DateClicked;
				durationLayout.Click -= DurationClicked;
				timeLayout = null;
				durationLayout = null;
				item = null;
			}

			public override Android.Views.View View {
				get { return view; }
			}
		}

		#endregion
	}

	/// <summary>
	/// Icon-only button row whose Tapped runs on each click; with no arguments it shows the
	/// question-mark icon and an empty name.
	/// </summary>
	public class IconButtonItem:IconItem
	{
		public IconButtonItem ():this (AppIcon.question_mark)
		{
			
		}
		public IconButtonItem (char icon):this ("",icon)
		{
			
		}


		public Action Tapped = delegate {};

		public IconButtonItem (string name, char icon):base(name)
		{
			Icon = icon;
		}



		public static IconButtonItem CreateButton (string name, char icon)
		{
			return new IconButtonItem (name, icon);
		}
		#region implemented abstract members of FormItem

		public override int ViewType {
			get { return FormItem.ViewTypes.IndexOf (typeof (IconButtonItem).ToString ()); }
		}

		public override FormItem.ViewConnector CreateViewConnector (Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container)
		{
			return new IconButtonViewConnector (inflater.Inflate(Resource.Layout.IconButtonItem, container, false) as LinearLayout);
		}
		public class IconButtonViewConnector:FormItem.ViewConnector
		{
			IconButtonItem item;
			Button button;
			LinearLayout view;
			public IconButtonViewConnector(LinearLayout view)
			{
				this.view = view;
				button = view.GetChildAt (0) as Button;
			}
			protected override void Attach (FormItem target)
			{
				this.item = target as IconButtonItem;
				// An unset icon gives an empty text.
				button.Text = this.item.Icon.ToString();
				button.Typeface = Typeface.CreateFromAsset(this.View.Context.Assets, LabelItem.IconFont + ".ttf");
				button.TextSize = 200;
				button.Click += OnClicked;
			}

			void OnClicked (object sender, EventArgs e)
			{
				item.Tapped ();
			}

			protected override void Detach ()
			{
				button.Click -= OnClicked;
				item = null;
			}

			public override Android.Views.View View {
				get { return view; }
			}
		}
		#endregion
	}
	/// <summary>
	/// Entry in Screen's Menu; Screen sets IsActive on the entry of the active root, and the entry
	/// swaps its background to match.
	/// </summary>
	public class MenuItem:ActionItem
	{
		bool isActive = false;

		Android.Widget.RelativeLayout view;
		public bool IsActive {
			get { 
				return isActive;
			}
			set {
				if (isActive != value) {
					isActive = value;
					ActiveChanged ();
				}
			}
		}

		public Action ActiveChanged = delegate {};
		public MenuItem (string name, Action onTapped):base(name, onTapped, false)
		{
		}

		public override int ViewType {
			get { return FormItem.ViewTypes.IndexOf (typeof (MenuItem).ToString ()); }
		}

		/// <summary>
		/// Setting a background resource can replace the view's padding with the drawable's, so the
		/// padding is read first and restored afterwards.
		/// </summary>
		void OnActiveChanged ()
		{
			if (view == null)
				return;
			var b = view.PaddingBottom;
			var t = view.PaddingTop;
			var r = view.PaddingRight;
			var l = view.PaddingLeft;
			view.SetBackgroundResource (IsActive ? Resource.Drawable.menu_item_background_active : Resource.Drawable.label_item_background);
			view.SetPadding (l, t, r, b);

		}

		public override FormItem.ViewConnector CreateViewConnector (LayoutInflater inflater, ViewGroup container)
		{
			// The entry keeps only the most recently created view; the handler is removed first, so
			// it is added once however often this is called.
			view = inflater.Inflate(Resource.Layout.LabelItem, container, false) as Android.Widget.RelativeLayout;
			this.ActiveChanged -= OnActiveChanged;
			this.ActiveChanged += OnActiveChanged;
			OnActiveChanged ();
			return new ActionItem.ViewConnector(view);
		}

	}

}
