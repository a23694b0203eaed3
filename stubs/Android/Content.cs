// Stand-in for Android.Content (+PM, Res): Context, Intent and extras, resources read from the app's Resources folder and Pelnerex.Resource ids, package info from the manifest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.OS;
using Android.Views;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string SearchService = "search";

        public virtual Res.Resources Resources => Res.Resources.Instance;
        public string PackageName => Res.Resources.Instance.PackageName;
        public PM.PackageManager PackageManager { get; } = new PM.PackageManager();
        public Java.IO.File FilesDir => Application.Files;
        public string GetString(int resId) { return Resources.GetString(resId); }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case InputMethodService: return new Views.InputMethods.InputMethodManager();
                case LayoutInflaterService: return new LayoutInflater(this);
                case SearchService: return new SearchManager();
            }
            return null;
        }

        public virtual void StartActivity(Intent intent) { ActivityThread.Start(intent); }
    }

    public class ComponentName : Java.Lang.Object { }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraEmail = "android.intent.extra.EMAIL";

        readonly Bundle extras = new Bundle();
        public Type Component { get; }
        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent(Context context, Type type) { Component = type; }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public Bundle Extras => extras.Map.Count == 0 ? null : extras;
        Intent Put(string k, object v) { extras.Map[k] = v; return this; }
        public Intent PutExtra(string name, string value) { return Put(name, value); }
        public Intent PutExtra(string name, int value) { return Put(name, value); }
        public Intent PutExtra(string name, bool value) { return Put(name, value); }
        public Intent PutExtra(string name, string[] value) { return Put(name, value); }
        public int GetIntExtra(string name, int def) { return extras.GetInt(name, def); }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent SetType(string type) { Type = type; return this; }

        public override string ToString()
        {
            return (Component?.Name ?? Action) + (Data != null ? " " + Data : "") + (Type != null ? " type=" + Type : "")
                + string.Concat(extras.Map.Select(e => " " + e.Key + "=" + (e.Value is string[] a ? string.Join(",", a) : e.Value)));
        }
    }

    public class DialogClickEventArgs : EventArgs { }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { Portrait = 1 }
    public enum PackageInfoFlags { None = 0 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
        public string PackageName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var m = Res.Resources.Instance.Manifest;
            XNamespace a = "http://schemas.android.com/apk/res/android";
            // The package name is not checked in this stub, so any name gets the app's own
            // version, while Android throws NameNotFoundException for a package that is not
            // installed.
            return new PackageInfo { PackageName = packageName, VersionName = (string)m.Attribute(a + "versionName") };
        }
    }
}

namespace Android.Content.Res
{
    // Resources of the app: ids by reflection over its nested Resource classes, values from Resources/values/*.xml.
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();
        internal Assembly App;
        Type resource;
        string dir;
        Dictionary<string, string> values;
        XElement manifest;

        public class NotFoundException : Exception { public NotFoundException(string m) : base(m) { } }

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        internal string Dir
        {
            get
            {
                if (dir != null) return dir;
                var d = Path.GetDirectoryName(App.Location);
                if (Directory.Exists(Path.Combine(d, "Resources"))) return dir = d;
                for (var p = new DirectoryInfo(AppContext.BaseDirectory); p != null; p = p.Parent)
                {
                    var s = Path.Combine(p.FullName, "002_Pelnerex", "src");
                    if (Directory.Exists(s)) return dir = s;
                }
                throw new DirectoryNotFoundException("app resources");
            }
        }

        internal Type Resource => resource ?? (resource = App.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Id") != null));

        internal XElement Manifest => manifest ?? (manifest = XElement.Load(Path.Combine(Dir, "Properties", "AndroidManifest.xml")));
        internal string PackageName => (string)Manifest.Attribute("package");

        internal IEnumerable<(Type cls, FieldInfo f)> Fields(string kind = null)
        {
            foreach (var t in Resource.GetNestedTypes())
                if (kind == null || string.Equals(t.Name, kind, StringComparison.OrdinalIgnoreCase)
                    || (kind == "dimen" && t.Name == "Dimension") || (kind == "string" && t.Name == "String"))
                    foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
                        if (f.FieldType == typeof(int)) yield return (t, f);
        }

        internal int IdOf(string kind, string name)
        {
            var fs = Fields(kind).Select(x => x.f).ToList();
            var m = fs.FirstOrDefault(f => f.Name == name) ?? fs.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            return m == null ? 0 : (int)m.GetValue(null);
        }

        internal string NameOf(int id, string kind = null)
        {
            foreach (var (_, f) in Fields(kind))
                if ((int)f.GetValue(null) == id) return f.Name;
            return null;
        }

        // "@string/x" style reference or a literal.
        internal string Value(string s)
        {
            if (s == null || !s.StartsWith("@") || !s.Contains("/")) return s;
            return Values.TryGetValue(s.Substring(1), out var v) ? v : s;
        }

        Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                var d = Path.Combine(Dir, "Resources", "values");
                if (Directory.Exists(d))
                    foreach (var file in Directory.GetFiles(d, "*.xml"))
                        foreach (var e in XElement.Load(file).Elements())
                            if (e.Attribute("name") != null && e.Name != "style")
                                values[e.Name.LocalName + "/" + (string)e.Attribute("name")] = e.Value.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n");
                return values;
            }
        }

        internal string File(string folder, int id)
        {
            var name = NameOf(id, folder);
            var d = Path.Combine(Dir, "Resources", folder);
            var f = name == null || !Directory.Exists(d) ? null : Directory.GetFiles(d).FirstOrDefault(x => string.Equals(Path.GetFileNameWithoutExtension(x), name, StringComparison.OrdinalIgnoreCase));
            return f ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x") + " (" + folder + ")");
        }

        // The value of a string, colour or dimension resource, as text.
        public string GetString(int id)
        {
            foreach (var (t, f) in Fields())
                if ((int)f.GetValue(null) == id && Values.TryGetValue((t.Name == "Dimension" ? "dimen" : t.Name.ToLowerInvariant()) + "/" + f.Name, out var v)) return Value(v);
            throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
        }

        public int GetColor(int id) { return Android.Graphics.Color.ParseColor(GetString(id)); }

        public float GetDimension(int id)
        {
            var v = GetString(id);
            // Every unit other than px is scaled by Density here, while Android scales sp by the
            // font scale and converts pt, in and mm from the screen's physical dpi.
            var num = float.Parse(new string(v.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray()), System.Globalization.CultureInfo.InvariantCulture);
            return v.EndsWith("px") ? num : num * DisplayMetrics.Density;
        }

        // As on Android, the resources made from files (drawable, mipmap, raw, layout, menu) are named in lower case.
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var fromFile = defType == "drawable" || defType == "mipmap" || defType == "raw" || defType == "layout" || defType == "menu";
            // The defPackage argument is ignored, and a qualified name such as
            // "package:type/name", which Android accepts, is looked up as it stands.
            return fromFile && name != name.ToLowerInvariant() ? 0 : IdOf(defType, name);
        }

        public string GetResourceName(int id)
        {
            foreach (var (t, f) in Fields())
                if ((int)f.GetValue(null) == id) return PackageName + ":" + t.Name.ToLowerInvariant() + "/" + f.Name.ToLowerInvariant();
            throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));
        }
    }
}
