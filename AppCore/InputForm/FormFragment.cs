/*
 * An Android fragment that hosts one Form. A MapForm supplies its own view. Every other form gets
 * a list layout with a FormAdapter, an optional search bar bound to FilterableForm.Filter, and
 * pull-to-refresh driven by Form.OnRefresh. The first entry of FormActionItems becomes the
 * toolbar's main action and the rest become bottom-toolbar buttons. These are rebuilt when the
 * collection changes, and the bottom toolbar is also rebuilt on resume. OnDestroyView removes the
 * collection subscription and the button registrations. Create(form) gives the fragment its form,
 * while the parameterless constructor leaves Form null until SetForm runs.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.SwipeRefreshLayout.Widget;

namespace AppCore.InputForm
{
	public class FormFragment : AndroidX.Fragment.App.Fragment
	{
		Form theForm;
		public string FragmentStackId { get; set; }

		public Form Form
		{
			get { return theForm; }
			// Assigning null throws here, so Form is only ever null before the first SetForm.
			private set { if (value == null)  throw new NullReferenceException("Null is not valid for a 'Form'"); theForm = value; }
		}

		private void SetDefaultForm()
		{
			// Installs an empty placeholder form named "defaultForm" and gives it a new
			// FragmentStackId.
			SetForm(new Form("defaultForm"));
		}

		public event Action Pause = () => { };
		public event Action Resume = () => { };

		public FormFragment()
		{
		}

		/// <summary>
		/// The runtime calls this constructor when it wraps an existing Java object, and the
		/// fragment then gets the placeholder form.
		/// </summary>
		protected FormFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			SetDefaultForm();
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// FormFragment must be initialized in some way to avoid Unhandled Exception in OnCreateView for "Object reference Null or something"
			if (savedInstanceState != null)
				SetDefaultForm();
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			// This must contain something, otherwise deeper-than-first-level fragments are restored with a different ID '17'.
			outState.PutInt("dummy", 0);

			// The documentation states that the method SHOULD... be called, so we call it in the end although it makes no difference in practice.
			base.OnSaveInstanceState(outState);
		}

		public static FormFragment Create(Form form)
		{
			var fragment = new FormFragment();
			// SetForm also sets the back-reference Form.Fragment, turns on the options menu and
			// generates a new FragmentStackId on every call.
			fragment.SetForm(form);
			return fragment;
		}

		void SetForm(Form form)
		{
			this.Form = form;
			this.Form.Fragment = this;

			HasOptionsMenu = true;
			FragmentStackId = Guid.NewGuid().ToString();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The colour is set on the parent container, not on the fragment's own view.
			container.SetBackgroundColor(Android.Graphics.Color.White);
			// A MapForm returns early, so it gets no search bar, pull-to-refresh, adapter or
			// FormActionItems subscription.
			if (this.Form is MapForm)
				return (this.Form as MapForm).CreateView(inflater, container);

			
			var view = inflater.Inflate(AppCore.Droid.Resource.Layout.Form, container, false);
			ViewConfigurator.Apply(this, view);
			EnableSearchUi(view);
			EnablePullToRefresh(view);

			var layout = view.FindViewById<ListView>(AppCore.Droid.Resource.Id.formListContent);
			layout.Visibility = ViewStates.Visible;

			FillWithListOfItems(inflater, layout);

			if (this.Form.OnRefresh != null)
			{
				var refresher = view.FindViewById<SwipeRefreshLayout>(AppCore.Droid.Resource.Id.refreshContainer);
				// Pull-to-refresh is allowed only when the list is at its very top. If item 0 is
				// visible but scrolled up by 20 pixels, Top is -20 and refresh is disabled.
				layout.Scroll += (sender, e) =>
				{
					//Try to find the refreshlayout's child items and check for null
					var topRowVerticalPosition =
						(layout == null || layout.ChildCount == 0) ? 0 : layout.GetChildAt(0).Top;
					// Enable or disable the pull-to-refresh when the user is on the top of the ListView
					refresher.Enabled = (e.FirstVisibleItem == 0 && topRowVerticalPosition >= 0);
				};
			}
				

			Form.FormActionItems.CollectionChanged += OnFormActionItemsChanged;

			return view;
		}

		private void EnableSearchUi(View view)
		{
			// The method returns unless the form is a FilterableForm with ShouldEnableFilter set.
			if (Form is not FilterableForm form || !form.ShouldEnableFilter)
				return;

			var searchbar = view.FindViewById<SearchView>(AppCore.Droid.Resource.Id.searchbar);
			searchbar.Visibility = ViewStates.Visible;
			searchbar.SetBackgroundColor(Android.Graphics.Color.White);
			searchbar.Clickable = true;
			searchbar.Click += (_, _) => searchbar.Iconified = false;
			// The stored filter is shown without being submitted. A non-empty filter opens the
			// search field, and every later edit is written back to form.Filter.
			searchbar.SetQuery(form.Filter, false);
			if (!String.IsNullOrEmpty(form.Filter))
				searchbar.Iconified = false;
			searchbar.QueryTextChange += (sender, e) => form.Filter = e.NewText;
		}

		private void EnablePullToRefresh(View view)
		{
			var refresher = view.FindViewById<SwipeRefreshLayout>(AppCore.Droid.Resource.Id.refreshContainer);
			// Without OnRefresh, the swipe gesture is turned off completely.
			if (Form.OnRefresh is null) {
				refresher.Enabled = false;
				refresher.Refreshing = false;
				return;
			}

			refresher.SetSize(SwipeRefreshLayout.Large);
			refresher.SetColorSchemeResources(AppCore.Droid.Resource.Color.maincolor);
			refresher.SetProgressBackgroundColorSchemeResource(AppCore.Droid.Resource.Color.darkgray);
			refresher.Refresh += async (_, _) =>
			{
				// Only a non-null message is shown. The delay keeps the spinner up for a moment
				// after the toast, and the spinner always stops at the end, also when the refresh
				// fails.
				try {
					if (await Form.OnRefresh() is { } message) {
						// A failing toast is ignored, so the delay and the stop of the spinner
						// still happen.
						try {
							Toast.MakeText(Activity, message, ToastLength.Short).Show();
						}
						catch (Exception) {}
						await Task.Delay(1000);
					}
				}
				catch (Exception e) {
					Report.Warning("FormFragment.Refresh", e);
				}
				refresher.Refreshing = false;
			};
		}

		private void FillWithListOfItems(LayoutInflater inflater, ListView list)
		{
			list.Adapter = new BraroNia.Droid.InputForm.FormAdapter(Form, inflater);
		}

		public override void OnDestroyView()
		{
			(View?.FindViewById<ListView>(AppCore.Droid.Resource.Id.formListContent)?.Adapter as BraroNia.Droid.InputForm.FormAdapter)?.Cleanup();
			Form.FormActionItems.CollectionChanged -= OnFormActionItemsChanged;
			DeregisterMainAction();
			DeregisterToolbarButtons();
			base.OnDestroyView();
		}

		public override void OnPause()
		{
			// The keyboard is hidden before subscribers receive the Pause event.
			HideSoftKeyboard();
			Pause();
			base.OnPause();

			if (this.Form.OnRefresh != null)
			{
				var view = View.FindViewById<SwipeRefreshLayout>(AppCore.Droid.Resource.Id.refreshContainer);
				if (view != null)
				{
					// The cache and the animations are only cleared when a refresh spinner is
					// still running.
					if (view.Refreshing)
					{
						view.DestroyDrawingCache();
						view.ClearAnimation();
						view.ClearDisappearingChildren();
					}

				}
			}
		}

		public override void OnResume()
		{
			base.OnResume();
			Resume();

			// Skip(1) leaves out the main action, which OnCreateOptionsMenu places in the toolbar.
			SetToolbarActions(Form.FormActionItems.Skip(1).ToList());

			if (this.Form.OnRefresh != null)
			{
				var view = View.FindViewById<SwipeRefreshLayout>(AppCore.Droid.Resource.Id.refreshContainer);
				if (view != null)
				{
					view.DestroyDrawingCache();
					view.ClearAnimation();
					view.ClearDisappearingChildren();
				}
			}
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);

			// After a restore, every view is removed from the current activity's menu_frame.
			if (savedInstanceState != null)
				SharedApp.CurrentActivity?.FindViewById<ViewGroup>(AppCore.Droid.Resource.Id.menu_frame).RemoveAllViewsInLayout();
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			base.OnCreateOptionsMenu(menu, inflater);

			// The menu is rebuilt from scratch each time, and the main action button is the
			// ActionView of the main_action item.
			menu.Clear();
			inflater.Inflate(AppCore.Droid.Resource.Menu.main, menu);

			SetMainAction(Form?.FormActionItems?.FirstOrDefault(), (menu.FindItem(AppCore.Droid.Resource.Id.main_action).ActionView as ToolbarButton));
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			return base.OnOptionsItemSelected(item);
		}

		public void OnFormActionItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			RefreshFormActionItems();
		}

		/// <summary>
		/// Sets the main action in the toolbar to the first form action
		/// and puts all other actions (if any) into the bottom toolbar.
		/// </summary>
		public void RefreshFormActionItems()
		{
			// Set main action
			SetMainAction(Form?.FormActionItems?.FirstOrDefault());

			// Set buttons in bottom toolbar
			SetToolbarActions(Form.FormActionItems.Skip(1).ToList());
		}

		private void SetMainAction(ActionItem formAction, ToolbarButton mainAction = null)
		{
			DeregisterMainAction();

			// Without a button passed in, the method falls back to the activity's mainFormAction
			// view. If that is missing too, it returns without any change.
			if (mainAction == null)
				mainAction = Activity.FindViewById<ToolbarButton>(AppCore.Droid.Resource.Id.mainFormAction);
			if (mainAction == null)
				return;

			if (formAction == null)
			{
				// Invisible keeps the button's space in the toolbar and Gone would not.
				mainAction.Visibility = ViewStates.Invisible;
				mainAction.Text = "";
				mainAction.Clickable = false;
			}
			else
			{
				mainAction.Init(formAction);
				mainAction.Clickable = true;
			}
		}

		private void SetToolbarActions(System.Collections.Generic.List<ActionItem> actionItems)
		{
			// Old buttons are deregistered before they are removed from the layout.
			DeregisterToolbarButtons();

			var toolbarLayout = View.FindViewById<LinearLayout>(AppCore.Droid.Resource.Id.bottomToolbar);
			if (toolbarLayout == null)
				return;

			toolbarLayout.RemoveAllViews();

			foreach (var item in actionItems)
			{
				var button = LayoutInflater.From(SharedApp.Context).Inflate(AppCore.Droid.Resource.Layout.ToolbarButton, toolbarLayout, false) as ToolbarButton;
				button.Init(item);

				toolbarLayout.AddView(button);

				// Add a toolbar spacing for all non-last buttons, to make the toolbar items fill the whole width.
				if (item != actionItems.Last() || actionItems.Count() == 1)
					LayoutInflater.From(SharedApp.Context).Inflate(AppCore.Droid.Resource.Layout.ToolbarSpacing, toolbarLayout, true);
			}

			// An empty list hides the bottom toolbar entirely.
			toolbarLayout.Visibility = actionItems.Any() ? ViewStates.Visible : ViewStates.Gone;
		}

		private void DeregisterMainAction()
		{
			var mainAction = Activity.FindViewById<ToolbarButton>(AppCore.Droid.Resource.Id.mainFormAction);
			// Only an initialized button is deregistered.
			if (mainAction != null && mainAction.IsInitialized)
				mainAction.Deregister();
		}

		private void DeregisterToolbarButtons()
		{
			var toolbarLayout = View.FindViewById<LinearLayout>(AppCore.Droid.Resource.Id.bottomToolbar);
			if (toolbarLayout == null)
				return;

			for (int i = 0; i < toolbarLayout.ChildCount; i++)
			{
				var child = toolbarLayout.GetChildAt(i);
				// The type check skips the spacing views between the buttons.
				if (child is ToolbarButton)
					(child as ToolbarButton).Deregister();
			}
		}

		public void HideSoftKeyboard()
		{
			View vFocusedView = View?.FindFocus();
			if (vFocusedView != null)
			{
				(vFocusedView as KeyboardHideListener)?.OnKeyboardHide();
				vFocusedView.ClearFocus();

				InputMethodManager manager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
				manager.HideSoftInputFromWindow(vFocusedView.WindowToken, HideSoftInputFlags.NotAlways);
			}
		}
	}
}
