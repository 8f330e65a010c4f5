// Stand-in for the Android platform (Mono.Android): the resource system. Ids are resolved by reflection over the
// loaded classes named Resource (nested Layout, Id, Menu, Drawable, Color, Style); the XML comes from res/ of
// Emulator.BaseDirectory, the manifest from its AndroidManifest.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.StandIn {
	static class ResourceIds {
		static readonly object gate = new object();
		static int scanned = -1;
		static Dictionary<int, string> names;
		static Dictionary<string, int> ids;

		static void Ensure() {
			lock (gate) {
				var assemblies = AppDomain.CurrentDomain.GetAssemblies();
				if (assemblies.Length == scanned)
					return;
				names = new Dictionary<int, string>();
				ids = new Dictionary<string, int>();
				foreach (var type in Emulator.Types(assemblies).Where(t => t.Name == "Resource" && t.IsClass))
					foreach (var kind in type.GetNestedTypes())
						foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int))) {
							var value = (int)f.GetRawConstantValue();
							names.TryAdd(value, f.Name);
							ids.TryAdd(kind.Name + "/" + f.Name, value);
						}
				scanned = assemblies.Length;
			}
		}

		/// The resource name behind an id ("Form" for Resource.Layout.Form), or null.
		public static string Name(int id) { Ensure(); return names.TryGetValue(id, out var n) ? n : null; }

		/// The value of Resource.<kind>.<name> (kind: Id, Layout, Drawable, ...), or 0.
		public static int Id(string kind, string name) { Ensure(); return ids.TryGetValue(kind + "/" + name, out var v) ? v : 0; }

		/// "@+id/x", "@id/x", "@layout/x", "@android:id/home" to the id value.
		public static int Parse(string reference) {
			var parts = reference.TrimStart('@', '+').Split('/');
			var kind = parts[0].Replace("android:", "");
			var name = parts[1];
			var id = parts[0].StartsWith("android:")
				? (int)(typeof(Android.Resource).GetNestedTypes().FirstOrDefault(t => t.Name.Equals(kind, StringComparison.OrdinalIgnoreCase))
					?.GetFields().FirstOrDefault(f => f.Name.Equals(name, StringComparison.OrdinalIgnoreCase))?.GetRawConstantValue() ?? 0)
				: Id(char.ToUpper(kind[0]) + kind.Substring(1), name);
			if (id == 0)
				throw new InvalidOperationException("No Resource field for " + reference);
			return id;
		}
	}

	static class ResourceFiles {
		static readonly object gate = new object();
		static string loadedFor;
		static Dictionary<string, string> values;
		static XElement manifest;

		static void Ensure() {
			lock (gate) {
				if (loadedFor == Emulator.BaseDirectory)
					return;
				values = new Dictionary<string, string>();
				var folder = Path.Combine(Emulator.BaseDirectory, "res", "values");
				if (Directory.Exists(folder))
					foreach (var file in Directory.GetFiles(folder, "*.xml"))
						foreach (var e in XDocument.Load(file).Root.Elements().Where(e => e.Name.LocalName == "color" || e.Name.LocalName == "string"))
							values[e.Name.LocalName + "/" + (string)e.Attribute("name")] = e.Value.Trim();
				var manifestFile = Path.Combine(Emulator.BaseDirectory, "AndroidManifest.xml");
				manifest = File.Exists(manifestFile) ? XDocument.Load(manifestFile).Root : new XElement("manifest");
				loadedFor = Emulator.BaseDirectory;
			}
		}

		static string Value(string kind, string name) {
			Ensure();
			if (!values.TryGetValue(kind + "/" + name, out var value))
				throw new Android.Content.Res.Resources.NotFoundException("No " + kind + " resource '" + name + "' in res/values");
			return value;
		}

		public static string String(string name) => Resolve(Value("string", name));

		/// A colour as ARGB: #RGB, #ARGB, #RRGGBB, #AARRGGBB or a reference to another colour.
		public static int Color(string name) {
			var value = Value("color", name);
			if (value.StartsWith("@color/"))
				return Color(value.Substring(7));
			var hex = value.TrimStart('#');
			if (hex.Length <= 4)
				hex = string.Concat(hex.Select(c => new string(c, 2)));
			if (hex.Length == 6)
				hex = "FF" + hex;
			return (int)Convert.ToUInt32(hex, 16);
		}

		public static string Resolve(string value) => value != null && value.StartsWith("@string/") ? String(value.Substring(8)) : value;

		/// "package" of <manifest>, or android:versionName of <manifest>, or android:label of <application>.
		public static string Manifest(string attribute) {
			Ensure();
			var android = XNamespace.Get(LayoutXml.AndroidNs);
			return attribute == "package" ? (string)manifest.Attribute("package")
				: attribute == "label" ? Resolve((string)manifest.Element("application")?.Attribute(android + "label"))
				: (string)manifest.Attribute(android + attribute);
		}

		public static XElement Xml(string folder, int id) {
			var name = ResourceIds.Name(id) ?? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
			var file = Path.Combine(Emulator.BaseDirectory, "res", folder, name + ".xml");
			if (!File.Exists(file))
				throw new Android.Content.Res.Resources.NotFoundException("No resource file " + file);
			// Only res/<folder>/<name>.xml is tried, while Android picks among qualified folders
			// such as layout-land by the current configuration.
			return XDocument.Load(file).Root;
		}
	}

	class XmlAttributes : Java.Lang.Object, IAttributeSet {
		readonly XElement element;
		public XmlAttributes(XElement element) { this.element = element; }
		public int AttributeCount => element.Attributes().Count(a => !a.IsNamespaceDeclaration);
		public string GetAttributeValue(string namespaceUri, string name) => (string)element.Attribute(XName.Get(name, namespaceUri ?? ""));
	}

	/// Builds views and menus from the app's XML: framework views by short name, AndroidX views by Java name,
	/// project views by full .NET name, each through its (Context, IAttributeSet) constructor.
	static class LayoutXml {
		public const string AndroidNs = "http://schemas.android.com/apk/res/android";
		static readonly Dictionary<string, Type> viewTypes = new Dictionary<string, Type>();

		static string Attr(XElement e, string name) => e.Attributes().FirstOrDefault(a => a.Name.LocalName == name && (a.Name.NamespaceName == AndroidNs || name == "actionLayout"))?.Value;

		public static View Inflate(Context context, int resource, ViewGroup root, bool attachToRoot) {
			var xml = ResourceFiles.Xml("layout", resource);
			var view = Create(context, xml);
			Children(context, xml, view);
			if (root == null)
				return view;
			var lp = Params(root, xml);
			if (!attachToRoot) {
				view.LayoutParameters = lp;
				return view;
			}
			root.AddView(view, lp);
			return root;
		}

		public static void InflateMenu(Context context, int menuRes, Menu menu) {
			foreach (var item in ResourceFiles.Xml("menu", menuRes).Elements().Where(e => e.Name.LocalName == "item")) {
				// Only direct item elements are read, and only their id, title and actionLayout;
				// groups, submenus, showAsAction, icon, order and visibility are ignored, unlike
				// Android's MenuInflater.
				var menuItem = menu.Add(0, ResourceIds.Parse(Attr(item, "id")), 0, ResourceFiles.Resolve(Attr(item, "title")));
				var actionLayout = Attr(item, "actionLayout");
				if (actionLayout != null)
					menuItem.SetActionView(Inflate(context, ResourceIds.Parse(actionLayout), null, false));
			}
		}

		static void Children(Context context, XElement xml, View parent) {
			foreach (var child in xml.Elements()) {
				var view = Create(context, child);
				Children(context, child, view);
				((ViewGroup)parent).AddView(view, Params((ViewGroup)parent, child));
			}
		}

		static ViewGroup.LayoutParams Params(ViewGroup parent, XElement xml) => parent.NewLayoutParams(Size(Attr(xml, "layout_width")), Size(Attr(xml, "layout_height")));

		static int Size(string value) {
			// A missing layout_width or layout_height gives WrapContent here, while Android's
			// inflater throws when either is missing.
			if (value == null || value == "wrap_content")
				return ViewGroup.LayoutParams.WrapContent;
			if (value == "match_parent" || value == "fill_parent")
				return ViewGroup.LayoutParams.MatchParent;
			// Every unit but px is scaled by Density, so sp ignores the font scale and pt, in and
			// mm are not converted as Android does; for example 16dp at Density 2 gives 32, and
			// 16px gives 16.
			return float.TryParse(new string(value.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray()), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var n)
				? (int)(n * (value.EndsWith("px") ? 1 : Android.Content.Res.Resources.Instance.DisplayMetrics.Density)) : 0;
		}

		static View Create(Context context, XElement xml) {
			var type = ViewType(xml.Name.LocalName);
			var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) })
				?? throw new InvalidOperationException("Error inflating class " + xml.Name.LocalName + ": no (Context, IAttributeSet) constructor");
			View view;
			try {
				view = (View)ctor.Invoke(new object[] { context, new XmlAttributes(xml) });
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
			var id = Attr(xml, "id");
			if (id != null)
				view.Id = ResourceIds.Parse(id);
			var text = Attr(xml, "text");
			if (text != null && view is TextView textView)
				textView.Text = ResourceFiles.Resolve(text);
			var visibility = Attr(xml, "visibility");
			if (visibility != null)
				view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			if (Attr(xml, "orientation") is string orientation && view is LinearLayout linear)
				linear.Orientation = orientation == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
			return view;
		}

		static Type ViewType(string name) {
			lock (viewTypes) {
				if (viewTypes.TryGetValue(name, out var known))
					return known;
				var type = name.Contains('.')
					? Emulator.Types(AppDomain.CurrentDomain.GetAssemblies()).FirstOrDefault(t => t.FullName == name)
						?? Emulator.Types(AppDomain.CurrentDomain.GetAssemblies()).FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
					: typeof(View).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && (t.Namespace == "Android.Widget" || t.Namespace == "Android.Views" || t.Namespace == "Android.Webkit"));
				if (type == null || !typeof(View).IsAssignableFrom(type))
					throw new InvalidOperationException("Error inflating class " + name + ": no such view class");
				return viewTypes[name] = type;
			}
		}
	}
}
