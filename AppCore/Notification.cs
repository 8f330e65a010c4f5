/*
 * Shows local notifications and clears them by message text. Schedule builds a notification with
 * the message as its text and big text, picks a channel or defaults by API level, and on API 23
 * and later reuses the id of an active notification with the same text so it is updated, or skips
 * it when replaceExisting is false. New ids come from a static counter. An optional deep link
 * becomes a pending intent that reopens the current activity type with an "Open" extra. Init
 * creates the "standard" channel that Schedule uses from API 26.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.Core.Content;
using AppCore.Droid;
using PerpetualEngine;
using Resource = AppCore.Droid.Resource;
using AndroidNotification = Android.App.Notification;

namespace AppCore {
	public static class Notification {
		/// <summary>
		/// nextId is pre-incremented, so the first new notification gets id 1.
		/// </summary>
		static int nextId = 0;
		public static void Schedule(string msg, bool replaceExisting = true, string deepLink = null) {
			var context = SharedApp.Context;
			var appInfo = context.PackageManager.GetApplicationInfo(context.PackageName, PackageInfoFlags.MetaData);

			var notification = new AndroidNotification.Builder(context);
			notification.SetContentText(msg);
			notification.SetSmallIcon(Resource.Drawable.crop_notification);

			var style = new AndroidNotification.BigTextStyle();
			style.BigText(msg);
			notification.SetStyle(style);

			notification.SetColor(ContextCompat.GetColor(context, Resource.Color.maincolor));
			notification.SetCategory(AndroidNotification.CategoryEvent);

			// Below API 24 the app name is set as the title explicitly; newer versions show it in
			// the header. The label is read through the package manager, as a label from a string
			// resource leaves NonLocalizedLabel null.
			if (Build.VERSION.SdkInt < BuildVersionCodes.N) {
				notification.SetContentTitle(context.PackageManager.GetApplicationLabel(appInfo));
			}
			if (Build.VERSION.SdkInt >= BuildVersionCodes.O) {
				notification.SetChannelId("standard");
			} else if (Build.VERSION.SdkInt >= BuildVersionCodes.M) {
				notification.SetDefaults(NotificationDefaults.All);
			} else {
				notification.SetDefaults(NotificationDefaults.Lights);
			}
			notification.SetOnlyAlertOnce(true);
			var id = 0;
			// A toast is shown alongside the notification except for a new notification on API 26
			// and later; below API 23, where active notifications cannot be read, it is always
			// shown.
			var showToast = true;

			if (Build.VERSION.SdkInt >= BuildVersionCodes.M) {
				var previousNotifications = NotificationManager.FromContext(SharedApp.Context).GetActiveNotifications();

				// Matching is on exact text: scheduling the same message twice with
				// replaceExisting true reuses the first id, so Notify updates that notification
				// instead of adding a second one.
				var alreadyPresent = previousNotifications.FirstOrDefault(n => n.Notification.Extras.GetString(AndroidNotification.ExtraText) == msg) != null;

				if (alreadyPresent) {
					if (!replaceExisting) {
						return;
					}

					id = previousNotifications.FirstOrDefault(n => n.Notification.Extras.GetString(AndroidNotification.ExtraText) == msg).Id;
				} else {
					id = ++nextId;
					if (Build.VERSION.SdkInt >= BuildVersionCodes.O) {
						showToast = false;
					}
				}
			} else {
				id = ++nextId;
			}

			if (deepLink != null) {
				AddDeepLinkToPlannedDocumentation(notification, deepLink, id);
			}

			if (showToast) {
				Toast.MakeText(SharedApp.Context, msg, ToastLength.Short).Show();
			}


			NotificationManager.FromContext(SharedApp.Context).Notify(id, notification.Build());
		}

		public static void Init() {
			if (Build.VERSION.SdkInt >= BuildVersionCodes.O) {
				var standardChannel = new NotificationChannel("standard", Translate.Notification, NotificationImportance.High);
				NotificationManager.FromContext(SharedApp.Context).CreateNotificationChannel(standardChannel);
			}
		}

		public static void ClearAll() {
			NotificationManager.FromContext(SharedApp.Context).CancelAll();
		}

		public static void Clear(string msg) {
			// Cancels every active notification whose text equals msg; below API 23 it does
			// nothing.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.M) {
				var manager = NotificationManager.FromContext(SharedApp.Context);
				var previousNotifications = manager.GetActiveNotifications();

				var notificationsToDelete = previousNotifications.Where(n => n.Notification.Extras.GetString(AndroidNotification.ExtraText) == msg);

				notificationsToDelete.ForEach(n => manager.Cancel(n.Id));
			}
		}

		static void AddDeepLinkToPlannedDocumentation(AndroidNotification.Builder notification, string deepLink, int id) {
			// Without a current activity there is no target for the intent, so the notification
			// gets no content intent.
			if (SharedApp.CurrentActivity == null) {
				return;
			}

			// API 31+ requires an explicit mutability flag on pending intents. UpdateCurrent puts the
			// new link into a pending intent that already exists for this notification's id.
			var flags = (Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntentFlags.Immutable | PendingIntentFlags.OneShot : PendingIntentFlags.OneShot) | PendingIntentFlags.UpdateCurrent;

			var intent = new Intent(SharedApp.Context, SharedApp.CurrentActivity.GetType());
			intent.PutExtra("Open", deepLink);
			// The notification's id is the request code, so each notification keeps its own deep
			// link.
			notification.SetContentIntent(PendingIntent.GetActivity(SharedApp.Context, id, intent, flags));
		}
	}
}
