// Stand-in for the device's screen and touch: prints the views of the resumed activity as text lines and finds the
// view that a person would tap or type into.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.StandIn;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;

namespace Host
{
    static class Screen
    {
        static int seenToasts, seenIntents, seenErrors, seenPermissions;

        public static void Forget() => seenToasts = seenIntents = seenErrors = seenPermissions = 0;

        /// <summary>The icon font's glyphs by name, so that an icon shows as {name}.</summary>
        static readonly Dictionary<char, string> glyphs = typeof(AppCore.AppIcon).GetFields()
            .Where(f => f.FieldType == typeof(char)).GroupBy(f => (char)f.GetValue(null)).ToDictionary(g => g.Key, g => g.First().Name);

        /// <summary>Drawable names by id, from the parts' Resource classes.</summary>
        static readonly Dictionary<int, string> drawables = new[] { typeof(AppCore.Droid.Resource.Drawable), typeof(ManagementBase.Droid.Resource.Drawable), typeof(Brilavia.Droid.Resource.Drawable) }
            .SelectMany(t => t.GetFields()).GroupBy(f => (int)f.GetValue(null)).ToDictionary(g => g.Key, g => g.First().Name);

        static string Readable(string text) => string.Concat(text.Select(c => c >= 0x100 && glyphs.TryGetValue(c, out var name) ? "{" + name + "}" : c.ToString()));

        public static string Look() => Emulator.Run(() =>
        {
            var sb = new StringBuilder();
            var errors = Emulator.Errors;
            foreach (var error in errors.Skip(seenErrors))
                sb.AppendLine("[error] " + error);
            seenErrors = errors.Count;
            var activity = Emulator.CurrentActivity;
            if (activity == null)
                return sb + "(no activity)";
            sb.AppendLine("== " + activity.GetType().Name + (activity.ActionBar.IsShowing ? ": " + activity.ActionBar.Title : ""));
            var actions = MenuViews().Select(Text).Where(t => t != "").ToList();
            if (actions.Any())
                sb.AppendLine("[menu] " + string.Join("  ", actions.Select(t => "[" + t + "]")));
            Print(Content, sb, "");
            foreach (var dialog in Emulator.Dialogs)
            {
                sb.AppendLine("[dialog] " + dialog.Title + (dialog is AlertDialog a && a.Message != null ? " – " + a.Message : "") + (dialog is DatePickerDialog d ? " " + d.Date.ToString("dd.MM.yyyy") : ""));
                if (dialog.ContentView != null)
                    Print(dialog.ContentView, sb, "  ");
                sb.AppendLine("  " + string.Join("  ", DialogButtons(dialog).Select(b => "[" + b.Text + "]")));
            }
            var toasts = Emulator.Toasts;
            foreach (var toast in toasts.Skip(seenToasts))
                sb.AppendLine("[toast] " + toast);
            seenToasts = toasts.Count;
            foreach (var n in Emulator.ActiveNotifications)
                sb.AppendLine("[notification " + n.Key + "] " + n.Value.Extras.GetString(Notification.ExtraTitle) + ": " + n.Value.Extras.GetString(Notification.ExtraText));
            var intents = Emulator.Intents;
            foreach (var intent in intents.Skip(seenIntents))
                sb.AppendLine("[intent] " + Describe(intent) + (intent.GetParcelableExtra(Intent.ExtraIntent) is Intent inner ? " → " + Describe(inner) : ""));
            seenIntents = intents.Count;
            var requests = Emulator.PermissionRequests;
            foreach (var request in requests.Skip(seenPermissions))
                sb.AppendLine("[permission request] " + string.Join(", ", request.Permissions.Select(p => p + (Emulator.GrantedPermissions.Contains(p) ? " (granted)" : " (denied)"))));
            seenPermissions = requests.Count;
            return sb.ToString().TrimEnd();
        });

        static string Describe(Intent intent) =>
            string.Join(" ", new object[] { intent.Action, intent.ComponentType?.Name, intent.Type, intent.Data, intent.GetParcelableExtra(Intent.ExtraStream) }.Where(o => o != null));

        static void Print(View view, StringBuilder sb, string indent)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                return;
            if (view is AdapterView list)
            {
                foreach (var row in Children(list))
                {
                    var text = Row(row);
                    if (text != "")
                        sb.AppendLine(indent + "- " + text);
                }
            }
            else if (view.Id == AppCore.Droid.Resource.Id.mapWithOverlay)
            {
                foreach (var map in Emulator.GoogleMaps)
                    sb.AppendLine(indent + "[map " + (map.MapType == Android.Gms.Maps.GoogleMap.MapTypeSatellite ? "satellite" : "normal") + " " + map.CameraPosition.Target.Latitude.ToString("0.####", CultureInfo.InvariantCulture) + "," + map.CameraPosition.Target.Longitude.ToString("0.####", CultureInfo.InvariantCulture) + " zoom " + (int)map.CameraPosition.Zoom + "] polygons: " + map.Polygons.Count + ", markers: " + string.Join(", ", map.Markers.Select(m => m.Title ?? "pin")));
            }
            else if (view is ViewGroup group)
            {
                foreach (var child in Children(group))
                    Print(child, sb, indent);
            }
            else if (Text(view) != "")
                sb.AppendLine(indent + Text(view));
        }

        /// <summary>One line for a row of a list: its visible texts, fields and switches.</summary>
        static string Row(View row)
        {
            var texts = Visible(row).Select(Text).Where(t => t != "").ToList();
            var disabled = Visible(row).OfType<TextView>().Any(t => t.TextAppearance == AppCore.Droid.Resource.Style.FormItem_TouchableDisabled);
            var selected = drawables.TryGetValue(row.BackgroundResource, out var background) && (background.EndsWith("selected") || background.EndsWith("active"));
            return (selected ? "* " : "") + string.Join(" | ", texts) + (disabled && texts.Any() ? " (disabled)" : "");
        }

        static string Text(View view)
        {
            switch (view)
            {
                case EditText edit: return "[_" + edit.Text + "_]";
                case CompoundButton check: return (check.Checked ? "[x] " : "[ ] ") + check.Text;
                case Button button:
                    var label = Readable((button.Text + " " + button.ContentDescription).Trim());
                    return label == "" ? "" : "[" + (button.Selected ? "*" : "") + label + "]" + (button.Enabled ? "" : " (disabled)");
                case TextView text: return Readable(text.Text.Trim());
                case ImageView image: return image.ImageResource == 0 ? "" : "[image " + (drawables.TryGetValue(image.ImageResource, out var name) ? name : "?") + "]";
                case SeekBar bar: return "[slider " + bar.Progress + "/" + bar.Max + "]";
                case WebView web:
                    var html = web.Data ?? "";
                    var images = string.Concat(Regex.Matches(html, "<img[^>]*src=\"([^\"]+)\"").Select(m => " [img " + m.Groups[1].Value + "]"));
                    // Scripts show by name; one that the asset base URL does not find is marked missing.
                    var scripts = string.Concat(Regex.Matches(html, "<script[^>]*src=\"([^\"]+)\"").Select(m => " [script " + m.Groups[1].Value +
                        (web.BaseUrl == "file:///android_asset/" && !System.IO.File.Exists(System.IO.Path.Combine(Emulator.BaseDirectory, "assets", m.Groups[1].Value)) ? " (missing)" : "") + "]"));
                    var plain = System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, "<script.*?</script>|<style.*?</style>", "", RegexOptions.Singleline), "<[^>]+>|\\s+", " ")).Trim();
                    return ("[web" + (string.IsNullOrEmpty(web.Url) ? "" : " " + web.Url) + "]" + images + scripts + " " + (plain.Length > 300 ? plain.Substring(0, 300) + " …" : plain)).Trim();
                default: return "";
            }
        }

        /// <summary>The resumed activity's content view.</summary>
        static View Content => Emulator.CurrentActivity?.FindViewById(Android.Resource.Id.Content);

        static IEnumerable<View> Children(ViewGroup group) => Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt);

        /// <summary>The view and its visible descendants, in screen order.</summary>
        static IEnumerable<View> Visible(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                yield break;
            yield return view;
            if (view is ViewGroup group && !(view is SearchView))
                foreach (var child in Children(group))
                    foreach (var v in Visible(child))
                        yield return v;
        }

        static IEnumerable<View> MenuViews()
        {
            var menu = Emulator.OptionsMenu;
            if (menu == null)
                return Enumerable.Empty<View>();
            return Enumerable.Range(0, menu.Size()).Select(i => menu.GetItem(i)).Where(i => i.IsVisible && i.ActionView != null).SelectMany(i => Visible(i.ActionView));
        }

        static IEnumerable<Button> DialogButtons(Dialog dialog) =>
            new[] { -1, -3, -2 }.Select(w => (dialog as AlertDialog)?.GetButton(w)).Where(b => b != null);

        /// <summary>Everything a person can touch now: the top dialog, or else the menu actions and the activity's views.</summary>
        static IEnumerable<View> Touchable()
        {
            var dialog = Emulator.Dialogs.LastOrDefault();
            if (dialog != null)
                return DialogButtons(dialog).Concat(Visible(dialog.ContentView));
            return MenuViews().Concat(Visible(Content));
        }

        static View Find(IEnumerable<View> views, string text)
        {
            var list = views.ToList();
            string Plain(View v) => v is CompoundButton c ? Text(c).Trim() : v is TextView t ? Readable((t.Text + " " + t.ContentDescription).Trim()) : "";
            return list.FirstOrDefault(v => string.Equals(Plain(v), text, StringComparison.OrdinalIgnoreCase))
                ?? list.FirstOrDefault(v => Plain(v).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                ?? throw new InvalidOperationException("nothing on the screen shows \"" + text + "\"");
        }

        /// <summary>
        /// Unlike a real touchscreen, which hits the view under the finger's position, a tap here
        /// picks the view by the text it shows. Find takes the first touchable view whose text
        /// equals it, ignoring case, and otherwise the first whose text contains it; it throws when
        /// none does. While a dialog is open, only that top dialog's buttons and views can be
        /// tapped.
        /// </summary>
        public static void Tap(string text)
        {
            // The tap goes to the view showing the text, or else to the nearest parent that takes taps.
            for (var view = Find(Touchable(), text); view != null; view = view.Parent as View)
                if (view.PerformClick())
                    return;
            throw new InvalidOperationException("\"" + text + "\" does not react to taps");
        }

        /// <summary>
        /// The text is not typed key by key: the whole text is set at once on the first field that
        /// comes after the view showing the caption. A field that listens for the keyboard hiding
        /// is told right away, as if the keyboard closed after typing. "search" only sets the query
        /// of the first search view and does not submit it.
        /// </summary>
        public static void Enter(string caption, string text)
        {
            var views = Touchable().ToList();
            if (caption == "search")
            {
                views.OfType<SearchView>().First().SetQuery(text, false);
                return;
            }
            var label = Find(views.Where(v => !(v is EditText)), caption);
            var field = views.Skip(views.IndexOf(label)).OfType<EditText>().FirstOrDefault()
                ?? throw new InvalidOperationException("no field after \"" + caption + "\"");
            field.RequestFocus();
            field.Text = text;
            (field as AppCore.InputForm.KeyboardHideListener)?.OnKeyboardHide();
        }

        public static void PickDate(DateTime date)
        {
            var dialog = Emulator.Dialogs.OfType<DatePickerDialog>().LastOrDefault() ?? throw new InvalidOperationException("no date dialog is open");
            dialog.UpdateDate(date.Year, date.Month - 1, date.Day);
            dialog.GetButton(-1).PerformClick();
        }

        /// <summary>
        /// A real pull is a drag gesture. Here the first enabled pull-to-refresh layout on the
        /// screen is triggered directly, and a screen without one throws.
        /// </summary>
        public static void Refresh()
        {
            var layout = Visible(Content).OfType<SwipeRefreshLayout>().FirstOrDefault(l => l.Enabled)
                ?? throw new InvalidOperationException("this screen has no pull-to-refresh");
            Emulator.PullToRefresh(layout);
        }
    }
}
