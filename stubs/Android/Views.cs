// Stand-in for the Android platform (Mono.Android): Android.Views (views keep their state, nothing is drawn),
// the XML inflaters, menus, the window, and Android.Views.InputMethods.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Util;

namespace Android.Views {
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	[Flags]
	public enum GravityFlags { NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 0x10, Center = 0x11, Top = 0x30, Bottom = 0x50, Start = 0x800003, End = 0x800005 }

	[Flags]
	public enum WindowManagerFlags { KeepScreenOn = 0x80, Fullscreen = 0x400 }

	public interface IViewParent { }

	public class MotionEvent : Java.Lang.Object { }
	public class KeyEvent : Java.Lang.Object { }

	public class View : Java.Lang.Object {
		/// <summary>
		/// There is one focused view for the whole process here, where Android keeps one per
		/// window.
		/// </summary>
		static View focused;
		static readonly IBinder token = new Binder();

		public View(Context context) { Context = context; }
		public View(Context context, IAttributeSet attrs) : this(context) { }
		public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
		protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public Context Context { get; }
		public Resources Resources => Context.Resources;
		/// <summary>
		/// Starts at 0 here, while Android starts at View.NO_ID (-1); because FindViewById(0) gives
		/// null, views with no id set never match a lookup.
		/// </summary>
		public int Id { get; set; }
		public virtual ViewStates Visibility { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public bool Clickable { get; set; }
		public bool Focusable { get; set; }
		public bool FocusableInTouchMode { get; set; }
		public virtual bool Selected { get; set; }
		public Java.Lang.Object Tag { get; set; }
		public IViewParent Parent { get; internal set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public string ContentDescription { get; set; }
		/// <summary>
		/// Always 0, because no measure or layout pass runs in this stub; on Android these hold the
		/// laid-out position and size.
		/// </summary>
		public int Left => 0;
		public int Top => 0;
		public int Width => 0;
		public int Height => 0;
		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }
		/// <summary>
		/// Every view shares one token here, even a detached one, while Android gives null until
		/// the view is attached to a window.
		/// </summary>
		public IBinder WindowToken => token;
		public IOnFocusChangeListener OnFocusChangeListener { get; set; }
		public int BackgroundColor { get; private set; }
		public int BackgroundResource { get; private set; }
		public View RootView => Parent is View p ? p.RootView : this;
		/// <summary>
		/// A visible view with no parent counts as shown here, while Android's IsShown is false for
		/// a view that is not attached to a window.
		/// </summary>
		public bool IsShown => Visibility == ViewStates.Visible && (Parent == null || ((View)Parent).IsShown);

		public event EventHandler Click;
		public event EventHandler<FocusChangeEventArgs> FocusChange;

		public void SetBackgroundColor(Color color) => BackgroundColor = color;
		public void SetBackgroundResource(int resid) => BackgroundResource = resid;
		public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
		public void DestroyDrawingCache() { }
		public void ClearAnimation() { }
		public bool Post(Action action) { Emulator.Post(action); return true; }

		public virtual bool PerformClick() {
			var handler = Click;
			handler?.Invoke(this, EventArgs.Empty);
			return handler != null;
		}

		public bool RequestFocus() {
			if (!Focusable || Visibility != ViewStates.Visible)
				return false;
			if (focused != this) {
				var old = focused;
				focused = this;
				old?.FocusChanged(false);
				FocusChanged(true);
			}
			return true;
		}

		public void ClearFocus() {
			if (focused != this)
				return;
			focused = null;
			FocusChanged(false);
		}

		void FocusChanged(bool hasFocus) {
			OnFocusChangeListener?.OnFocusChange(this, hasFocus);
			FocusChange?.Invoke(this, new FocusChangeEventArgs(hasFocus));
		}

		public View FindFocus() {
			for (var v = focused; v != null; v = v.Parent as View)
				if (v == this)
					return focused;
			return null;
		}

		public View FindViewById(int id) => id == 0 ? null : Find(id);
		public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
		internal virtual View Find(int id) => Id == id ? this : null;

		public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

		public interface IOnFocusChangeListener {
			void OnFocusChange(View v, bool hasFocus);
		}

		public class FocusChangeEventArgs : EventArgs {
			public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }
			public bool HasFocus { get; }
		}
	}

	public class ViewGroup : View, IViewParent {
		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
		protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public int ChildCount => children.Count;
		public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
		public void AddView(View child) => AddView(child, -1, child.LayoutParameters ?? GenerateDefaultLayoutParams());
		public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());
		public void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

		public virtual void AddView(View child, int index, LayoutParams @params) {
			if (child.Parent != null)
				throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			child.Parent = this;
			child.LayoutParameters = @params;
			children.Insert(index < 0 ? children.Count : index, child);
		}

		public void RemoveView(View view) {
			if (children.Remove(view))
				view.Parent = null;
		}


		public void RemoveAllViews() {
			foreach (var child in children)
				child.Parent = null;
			children.Clear();
		}

		public void RemoveAllViewsInLayout() => RemoveAllViews();
		public void ClearDisappearingChildren() { }
		public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
		internal virtual LayoutParams NewLayoutParams(int width, int height) => new LayoutParams(width, height);
		internal virtual LayoutParams GenerateDefaultLayoutParams() => NewLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

		internal override View Find(int id) {
			if (Id == id)
				return this;
			foreach (var child in children) {
				var found = child.Find(id);
				if (found != null)
					return found;
			}
			return null;
		}

		public class LayoutParams : Java.Lang.Object {
			public const int MatchParent = -1;
			public const int FillParent = -1;
			public const int WrapContent = -2;
			public LayoutParams(int width, int height) { Width = width; Height = height; }
			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams {
			public MarginLayoutParams(int width, int height) : base(width, height) { }
			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }
		}
	}

	/// Builds views from res/layout/<name>.xml of the base folder (see Android.StandIn.LayoutXml).
	public class LayoutInflater : Java.Lang.Object {
		LayoutInflater(Context context) { Context = context; }
		public static LayoutInflater From(Context context) => new LayoutInflater(context);
		public Context Context { get; }
		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
		public View Inflate(int resource, ViewGroup root, bool attachToRoot) => LayoutXml.Inflate(Context, resource, root, attachToRoot);
	}

	/// Builds menus from res/menu/<name>.xml: items with android:id, android:title and app:actionLayout.
	public class MenuInflater : Java.Lang.Object {
		readonly Context context;
		public MenuInflater(Context context) { this.context = context; }
		public void Inflate(int menuRes, IMenu menu) => LayoutXml.InflateMenu(context, menuRes, (Menu)menu);
	}

	public interface IMenu {
		void Clear();
		IMenuItem FindItem(int id);
		IMenuItem Add(int groupId, int itemId, int order, string title);
		int Size();
		IMenuItem GetItem(int index);
	}

	public interface IMenuItem {
		int ItemId { get; }
		Java.Lang.ICharSequence TitleFormatted { get; }
		View ActionView { get; }
		bool IsVisible { get; }
		IMenuItem SetVisible(bool visible);
		IMenuItem SetActionView(View view);
	}

	class Menu : Java.Lang.Object, IMenu {
		internal readonly List<MenuItem> Items = new List<MenuItem>();
		internal readonly Context Context;
		internal Menu(Context context) { Context = context; }
		public void Clear() => Items.Clear();
		public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
		/// <summary>
		/// groupId and order are ignored and items stay in the order they were added, while
		/// Android's menu sorts items by their order value.
		/// </summary>
		public IMenuItem Add(int groupId, int itemId, int order, string title) { var item = new MenuItem(itemId, title); Items.Add(item); return item; }
		public int Size() => Items.Count;
		public IMenuItem GetItem(int index) => Items[index];
		internal View FindActionView(int id) => Items.Select(i => i.ActionView?.FindViewById(id)).FirstOrDefault(v => v != null);
	}

	class MenuItem : Java.Lang.Object, IMenuItem {
		internal MenuItem(int id, string title) { ItemId = id; TitleFormatted = title == null ? null : new CharSequence(title); }
		public int ItemId { get; }
		public Java.Lang.ICharSequence TitleFormatted { get; }
		public View ActionView { get; private set; }
		public bool IsVisible { get; private set; } = true;
		public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
		public IMenuItem SetActionView(View view) { ActionView = view; return this; }
	}

	public class Window : Java.Lang.Object {
		public WindowManagerFlags Flags { get; private set; }
		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
		public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
		public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;
	}

	public interface IWindowManager {
		Display DefaultDisplay { get; }
	}

	class WindowManagerImpl : Java.Lang.Object, IWindowManager {
		public Display DefaultDisplay { get; } = new Display();
	}

	public class Display : Java.Lang.Object {
		public void GetMetrics(DisplayMetrics outMetrics) {
			var m = Resources.Instance.DisplayMetrics;
			outMetrics.WidthPixels = m.WidthPixels; outMetrics.HeightPixels = m.HeightPixels;
			outMetrics.Density = m.Density; outMetrics.ScaledDensity = m.ScaledDensity;
			outMetrics.Xdpi = m.Xdpi; outMetrics.Ydpi = m.Ydpi; outMetrics.DensityDpi = m.DensityDpi;
		}
	}
}

namespace Android.Views.InputMethods {
	public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7 }
	[Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

	public class InputMethodManager : Java.Lang.Object {
		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
	}
}
