// Stand-in for the AndroidX libraries (Xamarin.AndroidX.*): fragments and their transactions, drawer layout and
// toggle, swipe-to-refresh, and the Core helpers the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.StandIn;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Fragment.App {
	public class FragmentActivity : Activity {
		FragmentManager fragments;
		public FragmentManager SupportFragmentManager => fragments ??= new FragmentManager(this, null);
		internal override void FragmentsCreate() => SupportFragmentManager.ExecPending();
		internal override void FragmentsResume() => SupportFragmentManager.DispatchResume();
		internal override void FragmentsPause() => SupportFragmentManager.DispatchPause();
		internal override void FragmentsDestroy() => SupportFragmentManager.DispatchDestroy();
		internal override void FragmentsCreateMenu(IMenu menu) => SupportFragmentManager.CreateMenus(menu, MenuInflater);
		internal override bool FragmentsItemSelected(IMenuItem item) => SupportFragmentManager.ItemSelected(item);
	}

	public class Fragment : Java.Lang.Object {
		internal int FragState;
		internal int ContainerId;
		internal FragmentManager Manager;
		internal FragmentManager Child;
		bool hasOptionsMenu;

		public Fragment() { }
		protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }
		public virtual void OnSaveInstanceState(Bundle outState) { }
		public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

		public bool HasOptionsMenu {
			get => hasOptionsMenu;
			set { hasOptionsMenu = value; if (FragState > 0) Activity?.InvalidateOptionsMenu(); }
		}
		public FragmentActivity Activity { get; internal set; }
		public Context Context => Activity;
		public Resources Resources => Activity.Resources;
		public View View { get; internal set; }
		public string Tag { get; internal set; }
		public int Id => ContainerId;
		public FragmentManager FragmentManager => Manager;
		public FragmentManager ChildFragmentManager => Child ??= new FragmentManager(null, this);
	}

	public class DialogFragment : Fragment {
		public Dialog Dialog { get; private set; }
		public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
		public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();
		public void Dismiss() {
			Dialog?.Dismiss();
			Manager?.BeginTransaction().Remove(this).Commit();
		}

		internal void CreateDialog() {
			Dialog = OnCreateDialog(null);
			Dialog.Dismissed += () => Manager?.BeginTransaction().Remove(this).Commit();
		}
	}

	/// Transactions run on the UI queue after Commit (and when the host activity is created); fragments follow
	/// their host: OnCreate, OnCreateView into the container view (which must exist), OnViewCreated, OnResume;
	/// OnPause; OnDestroyView, OnDestroy.
	public class FragmentManager : Java.Lang.Object {
		readonly FragmentActivity activity;
		readonly Fragment parent;
		internal readonly List<Fragment> Added = new List<Fragment>();
		readonly List<List<Action>> pending = new List<List<Action>>();

		internal FragmentManager(FragmentActivity activity, Fragment parent) { this.activity = activity; this.parent = parent; }

		FragmentActivity Host => activity ?? parent.Activity;
		bool HostCreated => parent != null ? parent.FragState >= 1 : activity.State >= LifeState.Created && activity.State < LifeState.Destroyed;
		bool HostResumed => parent != null ? parent.FragState == 2 : activity.State == LifeState.Resumed;

		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

		internal void Enqueue(List<Action> ops) {
			lock (pending)
				pending.Add(ops);
			Emulator.Post(ExecPending);
		}

		internal void ExecPending() {
			if (!HostCreated)
				return;
			var ran = false;
			while (true) {
				List<Action> ops;
				lock (pending) {
					if (pending.Count == 0)
						break;
					ops = pending[0];
					pending.RemoveAt(0);
				}
				ops.ForEach(op => op());
				ran = true;
			}
			if (ran && Host.State == LifeState.Resumed)
				Emulator.BuildMenu(Host);
		}

		internal void DoAdd(int containerId, Fragment f, string tag) {
			f.Manager = this;
			f.Activity = Host;
			f.ContainerId = containerId;
			f.Tag = tag;
			Added.Add(f);
			MoveUp(f);
		}

		internal void DoRemove(Fragment f) {
			if (!Added.Remove(f))
				return;
			MoveDown(f);
			f.Manager = null;
		}

		internal void DoReplace(int containerId, Fragment f, string tag) {
			foreach (var old in Added.Where(a => a.ContainerId == containerId).ToList())
				DoRemove(old);
			DoAdd(containerId, f, tag);
		}

		void MoveUp(Fragment f) {
			if (f.FragState == 0) {
				f.OnCreate(null);
				ViewGroup container = null;
				if (f.ContainerId != 0) {
					container = (parent != null ? parent.View?.FindViewById(f.ContainerId) : Host.FindViewById(f.ContainerId)) as ViewGroup;
					if (container == null)
						throw new InvalidOperationException("No view found for id 0x" + f.ContainerId.ToString("x") + " (" + ResourceIds.Name(f.ContainerId) + ") for fragment " + f.GetType().Name);
				}
				var dialogFragment = f as DialogFragment;
				dialogFragment?.CreateDialog();
				var view = f.OnCreateView(LayoutInflater.From(Host), container, null);
				f.View = view;
				if (view != null) {
					if (container != null)
						container.AddView(view);
					else
						dialogFragment?.Dialog.SetContentView(view);
					f.OnViewCreated(view, null);
				}
				f.FragState = 1;
				f.Child?.ExecPending();
				dialogFragment?.Dialog.Show();
			}
			if (f.FragState == 1 && HostResumed) {
				f.FragState = 2;
				f.OnResume();
				f.Child?.DispatchResume();
			}
		}

		void MoveDown(Fragment f) {
			if (f.FragState == 2) {
				f.Child?.DispatchPause();
				f.FragState = 1;
				f.OnPause();
			}
			if (f.FragState == 1) {
				f.Child?.DispatchDestroy();
				f.OnDestroyView();
				(f.View?.Parent as ViewGroup)?.RemoveView(f.View);
				f.View = null;
				f.FragState = 0;
				f.OnDestroy();
				(f as DialogFragment)?.Dialog?.Dismiss();
			}
		}

		internal void DispatchResume() { foreach (var f in Added.ToList()) if (f.FragState == 1) MoveUp(f); }
		internal void DispatchPause() {
			foreach (var f in Added.ToList().Where(f => f.FragState == 2)) {
				f.Child?.DispatchPause();
				f.FragState = 1;
				f.OnPause();
			}
		}
		internal void DispatchDestroy() {
			foreach (var f in Added.ToList())
				MoveDown(f);
			Added.Clear();
		}

		internal void CreateMenus(IMenu menu, MenuInflater inflater) {
			foreach (var f in Added.ToList().Where(f => f.FragState > 0)) {
				if (f.HasOptionsMenu)
					f.OnCreateOptionsMenu(menu, inflater);
				f.Child?.CreateMenus(menu, inflater);
			}
		}

		internal bool ItemSelected(IMenuItem item) =>
			Added.ToList().Where(f => f.FragState > 0).Any(f => f.HasOptionsMenu && f.OnOptionsItemSelected(item) || f.Child != null && f.Child.ItemSelected(item));
	}

	public class FragmentTransaction : Java.Lang.Object {
		readonly FragmentManager manager;
		readonly List<Action> ops = new List<Action>();
		internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

		public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { ops.Add(() => manager.DoAdd(containerViewId, fragment, tag)); return this; }
		public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { ops.Add(() => manager.DoReplace(containerViewId, fragment, tag)); return this; }
		public FragmentTransaction Remove(Fragment fragment) { ops.Add(() => manager.DoRemove(fragment)); return this; }
		/// <summary>
		/// Always returns 0 here. AndroidX returns the back stack entry id, or a negative number
		/// when the transaction was not added to the back stack.
		/// </summary>
		public int Commit() { manager.Enqueue(ops); return 0; }
	}
}

namespace AndroidX.DrawerLayout.Widget {
	/// The drawer is the second child (the first is the content); it opens and closes at once.
	public class DrawerLayout : ViewGroup {
		public const int LockModeUnlocked = 0;
		public const int LockModeLockedClosed = 1;
		public const int LockModeLockedOpen = 2;
		readonly List<IDrawerListener> listeners = new List<IDrawerListener>();
		bool open;

		public DrawerLayout(Context context) : base(context) { }
		public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public DrawerLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
		protected DrawerLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public int DrawerLockMode { get; private set; }
		public int ScrimColor { get; private set; }
		public event EventHandler<DrawerOpenedEventArgs> DrawerOpened;
		public event EventHandler<DrawerClosedEventArgs> DrawerClosed;

		public void AddDrawerListener(IDrawerListener listener) => listeners.Add(listener);
		public void SetScrimColor(int color) => ScrimColor = color;
		/// <summary>
		/// The gravity is ignored in this stub: a single open flag is read. DrawerLayout instead
		/// checks the drawer that has that gravity.
		/// </summary>
		public bool IsDrawerOpen(int drawerGravity) => open;

		public void SetDrawerLockMode(int lockMode) {
			DrawerLockMode = lockMode;
			if (lockMode == LockModeLockedOpen)
				OpenDrawer((int)GravityFlags.Start);
			else if (lockMode == LockModeLockedClosed)
				CloseDrawers();
		}

		public void OpenDrawer(int gravity) {
			if (open)
				return;
			open = true;
			var drawer = GetChildAt(1);
			// Only OnDrawerOpened reaches the listeners here. The real layout also reports slide
			// offsets and state changes through OnDrawerSlide and OnDrawerStateChanged.
			listeners.ToList().ForEach(l => l.OnDrawerOpened(drawer));
			DrawerOpened?.Invoke(this, new DrawerOpenedEventArgs(drawer));
		}

		public void CloseDrawer(int gravity) => CloseDrawers();

		public void CloseDrawers() {
			if (!open)
				return;
			open = false;
			var drawer = GetChildAt(1);
			listeners.ToList().ForEach(l => l.OnDrawerClosed(drawer));
			DrawerClosed?.Invoke(this, new DrawerClosedEventArgs(drawer));
		}

		public interface IDrawerListener {
			void OnDrawerClosed(View drawerView);
			void OnDrawerOpened(View drawerView);
			void OnDrawerSlide(View drawerView, float slideOffset);
			void OnDrawerStateChanged(int newState);
		}

		public class DrawerOpenedEventArgs : EventArgs {
			public DrawerOpenedEventArgs(View drawerView) { DrawerView = drawerView; }
			public View DrawerView { get; }
		}

		public class DrawerClosedEventArgs : EventArgs {
			public DrawerClosedEventArgs(View drawerView) { DrawerView = drawerView; }
			public View DrawerView { get; }
		}
	}
}

namespace AndroidX.AppCompat.App {
	using AndroidX.DrawerLayout.Widget;

	/// Home toggles the drawer while the drawer indicator is enabled.
	public class ActionBarDrawerToggle : Java.Lang.Object, DrawerLayout.IDrawerListener {
		readonly DrawerLayout drawer;
		/// <summary>
		/// The activity and the two content description resources are ignored in this stub. The
		/// real toggle uses them for the home button and its accessibility text.
		/// </summary>
		public ActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes) { drawer = drawerLayout; }
		public bool DrawerIndicatorEnabled { get; set; } = true;
		/// <summary>
		/// Does nothing in this stub. The real toggle updates its indicator to match whether the
		/// drawer is open.
		/// </summary>
		public void SyncState() { }

		public bool OnOptionsItemSelected(IMenuItem item) {
			if (item == null || item.ItemId != Android.Resource.Id.Home || !DrawerIndicatorEnabled)
				return false;
			if (drawer.IsDrawerOpen((int)GravityFlags.Start)) {
				if (drawer.DrawerLockMode != DrawerLayout.LockModeLockedOpen)
					drawer.CloseDrawers();
			} else if (drawer.DrawerLockMode != DrawerLayout.LockModeLockedClosed)
				drawer.OpenDrawer((int)GravityFlags.Start);
			return true;
		}

		public virtual void OnDrawerClosed(View drawerView) { }
		public virtual void OnDrawerOpened(View drawerView) { }
		public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
		public virtual void OnDrawerStateChanged(int newState) { }
	}
}

namespace AndroidX.SwipeRefreshLayout.Widget {
	/// Emulator.PullToRefresh pulls it: Refreshing becomes true and Refresh is raised (when Enabled).
	public class SwipeRefreshLayout : ViewGroup {
		public const int Large = 0;
		public const int Default = 1;
		public SwipeRefreshLayout(Context context) : base(context) { }
		public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public bool Refreshing { get; set; }
		public event EventHandler Refresh;
		/// <summary>
		/// This setter and the two color setters below do nothing in this stub. In AndroidX they
		/// change the size and colors of the refresh spinner.
		/// </summary>
		public void SetSize(int size) { }
		public void SetColorSchemeResources(params int[] colorResIds) { }
		public void SetProgressBackgroundColorSchemeResource(int colorRes) { }

		internal void Pull() {
			if (!Enabled || Refreshing)
				return;
			Refreshing = true;
			Refresh?.Invoke(this, EventArgs.Empty);
		}
	}
}

namespace AndroidX.Core.Content {
	public static class ContextCompat {
		public static int GetColor(Context context, int id) => ResourceFiles.Color(ResourceIds.Name(id));
		public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
	}

	public class FileProvider : Java.Lang.Object {
		public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
			Android.Net.Uri.Parse("content://" + authority + "/external/" + System.IO.Path.GetFileName(file.AbsolutePath));
	}
}

namespace AndroidX.Core.Text {
	/// The HTML becomes plain text: tags dropped, <br> and paragraphs as line breaks, entities decoded.
	public static class HtmlCompat {
		public const int FromHtmlModeLegacy = 0;

		/// <summary>
		/// The flags are ignored in this stub. HtmlCompat uses them to choose how block elements
		/// are separated.
		/// </summary>
		public static Android.Text.ISpanned FromHtml(string source, int flags) {
			var text = Regex.Replace(source ?? "", @"\s+", " ");
			text = Regex.Replace(text, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, @"</(p|div|h\d|li)>", "\n\n", RegexOptions.IgnoreCase);
			text = Regex.Replace(text, "<[^>]*>", "");
			return new Android.Text.SpannableString(WebUtility.HtmlDecode(text).Trim('\n', ' '));
		}
	}
}

namespace AndroidX.Core.Widget {
	public static class TextViewCompat {
		public static void SetTextAppearance(TextView textView, int resId) => textView.TextAppearance = resId;
	}
}
