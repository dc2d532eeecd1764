// Stand-in (see Android.cs): the app's resources. Android compiles them into the APK; here they are read from
// the app's Resources folder beside the program (strings, layouts, drawables, raw files), with the ids of the
// app's generated designer class (_Microsoft.Android.Resource.Designer.ResourceConstant or .Resource).
namespace Android.Content.Res
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Xml.Linq;
	using Android.Views;

	public class ColorStateList : Java.Lang.Object
	{
		public ColorStateList(int[][] states, int[] colors) { States = states; Colors = colors; }
		public int[][] States { get; }
		public int[] Colors { get; }
		/// <summary>
		/// The stub always takes the last color, whereas Android's ColorStateList takes the color
		/// of the first entry with an empty state list, and the first color when no entry has one.
		/// </summary>
		public int DefaultColor => Colors.Length > 0 ? Colors[Colors.Length - 1] : 0;
		public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(new[] { new int[0] }, new[] { color.ToArgb() });
	}

	public static class ResourceFiles
	{
		static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
		static Dictionary<int, string> names;
		static Dictionary<string, int> ids;
		static Dictionary<string, string> strings;

		/// <summary>Folder of the program: where the app's assemblies and this stand-in lie (not shadow copies).</summary>
		static string ProgramFolder => Path.GetDirectoryName(new Uri(typeof(ResourceFiles).Assembly.CodeBase).LocalPath);

		/// <summary>Folder of the app's resources (layout/, values/, drawable/, raw/).</summary>
		public static string Folder { get; set; } = Path.Combine(ProgramFolder, "Resources");

		static void Load()
		{
			if (names != null) return;
			var n = new Dictionary<int, string>();
			var i = new Dictionary<string, int>();
			foreach (var designer in Designers())
			{

				foreach (var kind in designer.GetNestedTypes())
					foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
					{
						var type = char.ToLowerInvariant(kind.Name[0]) + kind.Name.Substring(1);
						var value = (int)f.GetValue(null);
						n[value] = type + "/" + f.Name;
						i[type + "/" + f.Name] = value;
					}
			}
			var s = new Dictionary<string, string>();
			var values = Path.Combine(Folder, "values", "strings.xml");
			if (File.Exists(values))
				foreach (var e in XDocument.Load(values).Root.Elements("string"))
					s[(string)e.Attribute("name")] = e.Value.Replace("\\'", "'").Replace("\\n", "\n");
			strings = s;
			ids = i;
			names = n;
		}

		static IEnumerable<Type> Designers()
		{
			var found = new List<Type>();
			void Look(Assembly asm)
			{
				try
				{
					var t = asm.GetType("_Microsoft.Android.Resource.Designer.ResourceConstant") ?? asm.GetType("_Microsoft.Android.Resource.Designer.Resource");
					if (t != null && !found.Contains(t)) found.Add(t);
				}
				catch { }
			}
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies()) Look(asm);
			// The designer's ids are constants, so the app's assembly may not be loaded yet: look beside the program.
			if (found.Count == 0)
				foreach (var dll in Directory.GetFiles(ProgramFolder, "*.dll"))
				{
					try { Look(Assembly.LoadFrom(dll)); } catch { }
				}
			return found;
		}

		public static string Name(int id) { Load(); return names.TryGetValue(id, out var v) ? v : null; }
		public static int Id(string type, string name) { Load(); return ids.TryGetValue(type + "/" + name, out var v) ? v : 0; }

		public static string String(int id)
		{
			var name = Name(id);
			if (name == null || !name.StartsWith("string/")) return null;
			return strings.TryGetValue(name.Substring(7), out var v) ? v : null;
		}

		static string FindFile(string type, string name)
		{
			var dir = Path.Combine(Folder, type);
			if (!Directory.Exists(dir)) return null;
			return Directory.GetFiles(dir, name + ".*").FirstOrDefault();
		}

		public static Android.Graphics.Bitmap Bitmap(int id)
		{
			var name = Name(id);
			if (name == null) return null;
			var parts = name.Split('/');
			var file = FindFile(parts[0], parts[1]);
			return file == null ? null : Android.Graphics.BitmapFactory.DecodeFile(file);
		}

		public static Stream Open(int id)
		{
			var name = Name(id) ?? throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
			var parts = name.Split('/');
			var file = FindFile(parts[0], parts[1]) ?? throw new Resources.NotFoundException(name);
			return File.OpenRead(file);
		}

		/// <summary>Makes the views of a layout file; views with an android:id get the id of the designer class.</summary>
		public static View Inflate(Context context, int layoutId, ViewGroup root, bool attachToRoot)
		{
			var name = Name(layoutId);
			if (name == null || !name.StartsWith("layout/")) throw new Resources.NotFoundException("Resource ID #0x" + layoutId.ToString("x"));
			var file = FindFile("layout", name.Substring(7)) ?? throw new Resources.NotFoundException(name);
			var xml = XDocument.Load(file).Root;
			if (xml.Name.LocalName == "merge")
			{
				if (root == null || !attachToRoot) throw new Android.Views.InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
				foreach (var child in xml.Elements()) root.AddView(Create(context, child));
				return root;
			}
			var view = Create(context, xml);
			// The android:layout_* attributes are never read, and with a root but attachToRoot
			// false the view comes back without layout parameters, whereas Android's
			// LayoutInflater builds them from those attributes through the root and sets them on
			// the view.
			if (root != null && attachToRoot) { root.AddView(view); return root; }
			return view;
		}

		static View Create(Context context, XElement e)
		{
			var type = ViewType(e.Name.LocalName) ?? throw new Android.Views.InflateException("Binary XML file: Error inflating class " + e.Name.LocalName);
			var ctor = type.GetConstructor(new[] { typeof(Context), typeof(Android.Util.IAttributeSet) });
			// Views without a (Context, IAttributeSet) constructor are made here with a Context
			// alone; Android's LayoutInflater only uses the two-argument constructor and throws an
			// InflateException when it is missing.
			var view = ctor != null
				? (View)ctor.Invoke(new object[] { context, new AttributeSet(e) })
				: (View)Activator.CreateInstance(type, context);
			var id = (string)e.Attribute(A + "id");
			if (id != null) view.Id = Id("id", id.Substring(id.IndexOf('/') + 1));
			if (view is Android.Widget.TextView tv && e.Attribute(A + "text") is XAttribute text)
			{
				var t = text.Value;
				tv.Text = t.StartsWith("@string/") ? (strings.TryGetValue(t.Substring(8), out var sv) ? sv : "") : t;
			}
			if (view is Android.Widget.LinearLayout ll && (string)e.Attribute(A + "orientation") == "vertical")
				ll.Orientation = Android.Widget.Orientation.Vertical;
			if ((string)e.Attribute(A + "visibility") is string vis)
				view.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			if (view is ViewGroup g)
				foreach (var child in e.Elements()) g.AddView(Create(context, child));
			return view;
		}

		static readonly Dictionary<string, Type> known = new Dictionary<string, Type>
		{
			["androidx.drawerlayout.widget.DrawerLayout"] = typeof(AndroidX.DrawerLayout.Widget.DrawerLayout),
			["WebView"] = typeof(Android.Webkit.WebView),
			["View"] = typeof(View),
		};

		static Type ViewType(string name)
		{
			if (known.TryGetValue(name, out var t)) return t;
			if (!name.Contains("."))
				return typeof(Android.Widget.TextView).Assembly.GetType("Android.Widget." + name);
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				try { t = asm.GetType(name); } catch { continue; }
				if (t != null) return t;
			}
			return null;
		}

		sealed class AttributeSet : Java.Lang.Object, Android.Util.IAttributeSet
		{
			readonly XElement e;
			public AttributeSet(XElement e) { this.e = e; }
			public int AttributeCount => e.Attributes().Count();
			public string GetAttributeValue(string ns, string name) => (string)e.Attribute(XName.Get(name, ns ?? ""));
		}
	}
}

namespace Android.Views
{
	public class InflateException : Java.Lang.RuntimeException
	{
		public InflateException(string message) : base(message) { }
	}
}

namespace Android
{
	/// <summary>The platform's own resource ids.</summary>
	public static class Resource
	{
		public static class Id
		{
			public const int Home = 16908332;
			public const int Message = 16908299;
			public const int Content = 16908290;
			public const int Title = 16908310;
			public const int Text1 = 16908308;
		}

		public static class Attribute
		{
			public const int StateChecked = 16842912;
			public const int StateFocused = 16842908;
			public const int StatePressed = 16842919;
			public const int StateEnabled = 16842910;
			public const int StateSelected = 16842913;
		}

		public static class Drawable
		{
			public const int CheckboxOffBackground = 17301519;
			public const int CheckboxOnBackground = 17301520;
			public const int IcDialogAlert = 17301543;
			public const int IcDialogInfo = 17301659;
		}

		public static class Layout
		{
			public const int SimpleListItem1 = 17367043;
		}

		public static class Style
		{
			public const int ThemeDeviceDefaultLight = 16974123;
		}
	}
}
