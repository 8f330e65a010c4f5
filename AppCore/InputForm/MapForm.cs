/*
 * Wraps a map in a form. The form's show and hide events drive the map's, and the map's plugin
 * toggle actions are listed as form actions. The map's view is built once inside the hosting
 * fragment's child fragment manager and cached until the activity is destroyed.
 */
using Android.Views;
using AppCore.Map;

namespace AppCore.InputForm {
    public class MapForm : Form {
        public Map.Map Map;
        View InnerFragment;

        public MapForm(string title, Map.Map map) : base(title) {
            Map = map;
            map.OnOpen += form => Open(form);
            Show += () => {
                map.Show.Invoke();
            };
            Hide += () => {
                map.Hide.Invoke(); 
            };

            foreach (ToggleActionItem item in map.PluginManager.ActionItems) {
                FormActionItems.Add(item);
            }
        }

        public View CreateView(LayoutInflater inflater, ViewGroup container) {
            // Returns the cached view, so the map view and the fragment resume and pause
            // subscriptions are created only once per view; OnActivityDestroyed clears the cache
            // and resets the map.
            if (InnerFragment != null) {
                return InnerFragment;
            }
            Map.FragmentManager = Fragment.ChildFragmentManager;
            InnerFragment = Map.CreateView(inflater, container);
            Map.Form = this;
            Fragment.Resume += Map.ResumeAsync;
            Fragment.Pause += Map.Pause;

            return InnerFragment;
        }

        /// <summary>
        /// After this call, the next CreateView builds a new map view and subscribes the fragment
        /// events again.
        /// </summary>
        public void OnActivityDestroyed() {
            InnerFragment = null;
            Map.Reset();
        }
    }
}
