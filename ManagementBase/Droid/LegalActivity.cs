/*
 * Form activity that shows its form under an action bar titled with the form name; back and the
 * home button both just close it.
 */
using AppCore.Droid;
using Android.App;
using Android.Views;
using AppCore;
using Android.OS;
using Android.Content.PM;

namespace ManagementBase.Droid
{
    [Activity(MainLauncher = false, Theme = "@style/Theme.Pelrenia_theme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class LegalActivity : FormActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate (bundle);
            if (ActionBar != null)
                ActionBar.Title = Form.Name;
        }

        public override void OnBackPressed()
        {
            Finish();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
                Finish();

            // Returns true for every item, so no menu selection is passed on to other handlers.
            return true;
        }
    }
}
