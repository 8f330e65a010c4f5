/*
 * Keeps the application in a static Context that must be set before creating the account store or
 * reading AppID.
 */
using Android.App;
using Android.Content;
using Xamarin.Auth;

namespace ManagementBase
{
    public class PasswordStoreBase
    {
        public static Application Context { get; set; }

        protected static AccountStore CreateStore()
        {
            return AccountStore.Create(Context);
        }

        public static string AppID => Context.ApplicationContext.PackageName;
    }
}
