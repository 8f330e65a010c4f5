// Stand-in for the Android platform (Mono.Android): Android.Widget and Android.Database (widgets keep their state;
// adapter views build their rows from their adapter; toasts are recorded).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Runtime;
using Android.StandIn;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Database {
	/// <summary>
	/// Widgets keep only the values set on them and raise their .NET events from those setters.
	/// Nothing is measured, drawn or touched, unlike Android, where these classes lay out, render
	/// and take input.
	/// </summary>
	public abstract class DataSetObserver : Java.Lang.Object {
		public virtual void OnChanged() { }
		public virtual void OnInvalidated() { }
	}
}

namespace Android.Widget {
	public enum Orientation { Horizontal = 0, Vertical = 1 }
	public enum ToastLength { Short = 0, Long = 1 }

	public class TextView : View {
		Java.Lang.ICharSequence text = new CharSequence("");

		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public string Text { get => text.ToString(); set => TextFormatted = new CharSequence(value ?? ""); }
		public Java.Lang.ICharSequence TextFormatted {
			get => text;
			set {
				text = value ?? new CharSequence("");
				TextChanged?.Invoke(this, new TextChangedEventArgs(text.ToString()));
				AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new CharSequence(text.ToString())));
			}
		}
		/// <summary>
		/// These properties and the setters below only store the value and change no layout, unlike
		/// Android, where they change how the text is measured and drawn.
		/// </summary>
		public Typeface Typeface { get; set; }
		public float TextSize { get; set; } = 14f;
		public TextUtils.TruncateAt Ellipsize { get; set; }
		public InputTypes InputType { get; set; }
		public GravityFlags Gravity { get; set; }
		public int CurrentTextColor { get; private set; } = Color.Black;
		public bool SingleLine { get; private set; }
		public int MaxHeight { get; private set; }
		/// The style last applied with TextViewCompat.SetTextAppearance.
		public int TextAppearance { get; internal set; }
		internal IOnEditorActionListener EditorActionListener;

		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

		public void SetTypeface(Typeface tf) => Typeface = tf;
		public void SetTextColor(Color color) => CurrentTextColor = color;
		public void SetMaxHeight(int maxPixels) => MaxHeight = maxPixels;
		public void SetSingleLine() => SingleLine = true;
		public void SetSingleLine(bool singleLine) => SingleLine = singleLine;
		public void SetOnEditorActionListener(IOnEditorActionListener l) => EditorActionListener = l;
		/// The keyboard's action key (Done, Next, ...).
		public void OnEditorAction(ImeAction actionCode) => EditorActionListener?.OnEditorAction(this, actionCode, null);

		public interface IOnEditorActionListener {
			bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e);
		}
	}

	public class EditText : TextView {
		public EditText(Context context) : base(context) { Focusable = FocusableInTouchMode = true; }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = FocusableInTouchMode = true; }
		public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Focusable = FocusableInTouchMode = true; }
		protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { Focusable = FocusableInTouchMode = true; }
		public int SelectionStart { get; private set; }
		/// <summary>
		/// Any index is stored as given, unlike Android, which throws IndexOutOfBoundsException for
		/// an index outside the text.
		/// </summary>
		public void SetSelection(int index) => SelectionStart = index;
	}

	public class Button : TextView {
		public Button(Context context) : base(context) { }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public abstract class CompoundButton : Button {
		bool isChecked;
		protected CompoundButton(Context context) : base(context) { }
		protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public bool Checked {
			get => isChecked;
			set { if (isChecked == value) return; isChecked = value; CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value)); }
		}
		public event EventHandler<CheckedChangeEventArgs> CheckedChange;
		public void Toggle() => Checked = !Checked;
		public override bool PerformClick() { Toggle(); return base.PerformClick(); }

		public class CheckedChangeEventArgs : EventArgs {
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; }
		}
	}

	public class Switch : CompoundButton {
		public Switch(Context context) : base(context) { }
		public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ImageView : View {
		public ImageView(Context context) : base(context) { }
		public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public int ImageResource { get; private set; }
		public void SetImageResource(int resId) => ImageResource = resId;
	}

	public class LinearLayout : ViewGroup {
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public Orientation Orientation { get; set; }
		internal override ViewGroup.LayoutParams NewLayoutParams(int width, int height) => new LayoutParams(width, height);

		public new class LayoutParams : MarginLayoutParams {
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
			public float Weight { get; set; }
		}
	}

	public class RelativeLayout : ViewGroup {
		public RelativeLayout(Context context) : base(context) { }
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		internal override ViewGroup.LayoutParams NewLayoutParams(int width, int height) => new LayoutParams(width, height);

		public new class LayoutParams : MarginLayoutParams {
			public LayoutParams(int width, int height) : base(width, height) { }
		}
	}

	public class FrameLayout : ViewGroup {
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		internal override ViewGroup.LayoutParams NewLayoutParams(int width, int height) => new LayoutParams(width, height);
		internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => NewLayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

		public new class LayoutParams : MarginLayoutParams {
			public LayoutParams(int width, int height) : base(width, height) { }
			public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
			public GravityFlags Gravity { get; set; }
		}
	}

	public interface IListAdapter {
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		long GetItemId(int position);
		int GetItemViewType(int position);
		View GetView(int position, View convertView, ViewGroup parent);
		int ViewTypeCount { get; }
		bool IsEnabled(int position);
		void RegisterDataSetObserver(DataSetObserver observer);
		void UnregisterDataSetObserver(DataSetObserver observer);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter {
		readonly List<DataSetObserver> observers = new List<DataSetObserver>();
		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual int GetItemViewType(int position) => 0;
		public virtual int ViewTypeCount => 1;
		public virtual bool IsEnabled(int position) => true;
		public virtual bool IsEmpty => Count == 0;
		public virtual void RegisterDataSetObserver(DataSetObserver observer) => observers.Add(observer);
		public virtual void UnregisterDataSetObserver(DataSetObserver observer) => observers.Remove(observer);
		/// <summary>
		/// Observers are called in registration order, and one registered twice is called twice,
		/// unlike Android's DataSetObservable, which calls them from last to first and throws
		/// IllegalStateException on a second registration.
		/// </summary>
		public void NotifyDataSetChanged() { foreach (var o in observers.ToList()) o.OnChanged(); }
	}

	public abstract class AdapterView : ViewGroup {
		View emptyView;
		protected AdapterView(Context context) : base(context) { }
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public View EmptyView { get => emptyView; set { emptyView = value; UpdateEmptyStatus(); } }
		internal abstract bool IsAdapterEmpty { get; }

		internal void UpdateEmptyStatus() {
			if (emptyView == null)
				return;
			emptyView.Visibility = IsAdapterEmpty ? ViewStates.Visible : ViewStates.Gone;
			Visibility = IsAdapterEmpty ? ViewStates.Gone : ViewStates.Visible;
		}
	}

	/// Builds one child per adapter position (all rows), handing the old child of the same view type to GetView
	/// as convertView, and builds them again when the adapter reports a change.
	public abstract class AbsListView : AdapterView {
		IListAdapter adapter;
		readonly Observer observer;
		List<(View view, int type)> rows = new List<(View, int)>();
		bool building, again;

		protected AbsListView(Context context) : base(context) { observer = new Observer(this); }
		protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { observer = new Observer(this); }

		public event EventHandler<ScrollEventArgs> Scroll;

		public IListAdapter Adapter {
			get => adapter;
			set {
				adapter?.UnregisterDataSetObserver(observer);
				adapter = value;
				adapter?.RegisterDataSetObserver(observer);
				rows.Clear();
				Build();
			}
		}

		internal override bool IsAdapterEmpty => adapter == null || adapter.Count == 0;

		void Build() {
			if (building) {
				again = true;
				return;
			}
			building = true;
			try {
				do {
					again = false;
					var pool = rows;
					rows = new List<(View, int)>();
					RemoveAllViews();
					for (int i = 0; adapter != null && i < adapter.Count; i++) {
						var type = adapter.GetItemViewType(i);
						var old = pool.FindIndex(r => r.type == type);
						View convertView = null;
						if (old >= 0) {
							convertView = pool[old].view;
							pool.RemoveAt(old);
						}
						var view = adapter.GetView(i, convertView, this);
						AddView(view);
						rows.Add((view, type));
					}
					UpdateEmptyStatus();
				} while (again);
			} finally {
				building = false;
			}
			// The visible count always equals the total and the first item is always 0, because
			// every row is a child here; Android reports only the rows on screen.
			Scroll?.Invoke(this, new ScrollEventArgs(this, 0, rows.Count, rows.Count));
		}

		class Observer : DataSetObserver {
			readonly AbsListView list;
			public Observer(AbsListView list) { this.list = list; }
			public override void OnChanged() => list.Build();
			public override void OnInvalidated() => list.Build();
		}

		public class ScrollEventArgs : EventArgs {
			public ScrollEventArgs(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount) {
				View = view; FirstVisibleItem = firstVisibleItem; VisibleItemCount = visibleItemCount; TotalItemCount = totalItemCount;
			}
			public AbsListView View { get; }
			public int FirstVisibleItem { get; }
			public int VisibleItemCount { get; }
			public int TotalItemCount { get; }
		}
	}

	public class ListView : AbsListView {
		public ListView(Context context) : base(context) { }
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class GridView : AbsListView {
		public const int AutoFit = -1;
		public GridView(Context context) : base(context) { }
		public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public int NumColumns { get; set; } = 1;
		public int ColumnWidth { get; private set; }
		public void SetColumnWidth(int columnWidth) => ColumnWidth = columnWidth;
	}

	public class SearchView : LinearLayout {
		public SearchView(Context context) : base(context) { }
		public SearchView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public bool Iconified { get; set; } = true;
		public string Query { get; private set; } = "";
		public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
		public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

		/// <summary>
		/// QueryTextChange fires even when the query is unchanged, and submit fires even for an
		/// empty query. Android's SearchView skips the listener for unchanged text and does not
		/// submit an empty query.
		/// </summary>
		public void SetQuery(string query, bool submit) {
			Query = query ?? "";
			QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(false, Query));
			if (submit)
				QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(false, Query));
		}

		public class QueryTextChangeEventArgs : EventArgs {
			public QueryTextChangeEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; }
			public bool Handled { get; set; }
			public string NewText { get; }
		}

		public class QueryTextSubmitEventArgs : EventArgs {
			public QueryTextSubmitEventArgs(bool handled, string query) { Handled = handled; Query = query; }
			public bool Handled { get; set; }
			public string Query { get; }
		}
	}

	public class ProgressBar : View {
		int max = 100, progress;
		public ProgressBar(Context context) : base(context) { }
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public int Max { get => max; set { max = Math.Max(0, value); if (progress > max) SetProgress(max, false); } }
		public int Progress { get => progress; set => SetProgress(value, false); }
		public void IncrementProgressBy(int diff) => Progress += diff;

		internal void SetProgress(int value, bool fromUser) {
			value = Math.Clamp(value, 0, max);
			if (value == progress)
				return;
			progress = value;
			OnProgressChanged(fromUser);
		}

		internal virtual void OnProgressChanged(bool fromUser) { }
	}

	public abstract class AbsSeekBar : ProgressBar {
		protected AbsSeekBar(Context context) : base(context) { }
		protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class SeekBar : AbsSeekBar {
		public SeekBar(Context context) : base(context) { }
		public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
		/// <summary>
		/// Nothing in this stub raises StartTrackingTouch or StopTrackingTouch, unlike Android,
		/// where dragging the thumb raises them around the progress changes.
		/// </summary>
		public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;
		public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

		internal override void OnProgressChanged(bool fromUser) => ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));

		public class ProgressChangedEventArgs : EventArgs {
			public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
			public SeekBar SeekBar { get; }
			public int Progress { get; }
			public bool FromUser { get; }
		}

		public class StartTrackingTouchEventArgs : EventArgs {
			public StartTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }
			public SeekBar SeekBar { get; }
		}

		public class StopTrackingTouchEventArgs : EventArgs {
			public StopTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }
			public SeekBar SeekBar { get; }
		}
	}

	/// Show() records the text in Emulator.Toasts.
	public class Toast : Java.Lang.Object {
		Toast(string text) { Text = text; }
		public string Text { get; }
		/// <summary>
		/// The context and duration are ignored here, while Android uses the duration for how long
		/// the toast stays.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
		public void Show() => Emulator.ToastShown(Text);
	}
}
