// Stand-in for Android.Views (+InputMethods, Animations) and Android.Util: views and view groups, XML layout and menu inflation, options menus, window.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;

namespace Android.Util
{
    /// <summary>
    /// Imitates Android views in memory. Layouts and menus are read from resource XML into plain
    /// view trees and menu items, with fixed display values and no drawing, focus rules or input
    /// method.
    /// </summary>
    public interface IAttributeSet { }

    internal sealed class AttributeSet : Java.Lang.Object, IAttributeSet
    {
        internal readonly XElement Element;
        internal AttributeSet(XElement e) { Element = e; }
        internal string this[string name] => Element.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Always 2, whatever the device, while the real metrics come from the display.
        /// </summary>
        public float Density => 2f;
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum LayerType { None = 0, Hardware = 2 }
    public enum WindowFeatures { IndeterminateProgress = 5 }

    public class View : Java.Lang.Object
    {
        internal string IdName, Gravity;
        public View(Context context) { Context = context; }
        public View(Context context, Android.Util.IAttributeSet attrs) : this(context) { }
        public View(Context context, Android.Util.IAttributeSet attrs, int defStyle) : this(context) { }

        public const int NoId = -1;
        public Context Context { get; }
        public int Id { get; set; } = NoId;
        public ViewStates Visibility { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public ViewGroup Parent { get; internal set; }
        public bool Enabled { get; set; } = true;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public IBinder WindowToken => null;
        internal LayerType Layer;
        internal Paint LayerPaint;

        public event EventHandler Click;
        public bool PerformClick() { OnClick(); Click?.Invoke(this, EventArgs.Empty); return Click != null; }
        internal virtual void OnClick() { }

        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public void SetLayerType(LayerType layerType, Paint paint) { Layer = layerType; LayerPaint = paint; }
        public void SetMinimumHeight(int minHeight) { }
        public void SetBackgroundColor(Color color) { }
        public void Invalidate() { }
        public void RefreshDrawableState() { }
        public void StartAnimation(Animations.Animation animation) { }
        public bool RequestFocus()
        {
            // Always succeeds and only records the view as the activity's focus, while the real
            // call returns false for views that cannot take focus.
            for (var v = this; v != null; v = v.Parent) if (v.Parent == null && v.Context is Activity a) a.CurrentFocus = this;
            return true;
        }

        public virtual View FindViewById(int id) { return Id == id ? this : null; }
        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public virtual void AddView(View child) { AddView(child, -1); }
        public virtual void AddView(View child, int index)
        {
            child.Parent?.RemoveView(child);
            if (index < 0) Children.Add(child); else Children.Insert(index, child);
            child.Parent = this;
        }
        public virtual void RemoveView(View view) { if (Children.Remove(view)) view.Parent = null; }
        internal void RemoveAllViews() { foreach (var c in Children.ToList()) RemoveView(c); }

        public override View FindViewById(int id)
        {
            if (Id == id) return this;
            foreach (var c in Children) { var v = c.FindViewById(id); if (v != null) return v; }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height) { }
        }
    }

    // Builds views from Resources/layout XML; element names are Android class names (TextView, android.support.v7.widget.RecyclerView) or full custom class names.
    public class LayoutInflater : Java.Lang.Object
    {
        public LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }
        public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

        public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var e = XElement.Load(Resources.Instance.File("layout", resource));
            // The real inflater throws for a merge element unless a root is given and attachToRoot
            // is true, and no such check is made here.
            if (e.Name.LocalName == "merge")
            {
                foreach (var c in e.Elements()) Build(c, root);
                return root;
            }
            var v = Build(e, null);
            if (root != null && attachToRoot) { root.AddView(v); return root; }
            return v;
        }

        static readonly string[] Packages = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

        internal static Type Find(string name)
        {
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            if (!name.Contains('.')) return Packages.Select(p => typeof(View).Assembly.GetType(p + name)).FirstOrDefault(t => t != null);
            if (name.StartsWith("com.google.")) name = name.Substring(11);
            var parts = name.Split('.');
            if (name.StartsWith("android.")) name = string.Join(".", parts.Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1)));
            foreach (var a in asms) { var t = a.GetType(name); if (t != null) return t; }
            foreach (var a in asms)
                foreach (var t in a.GetTypes())
                    if (string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase)) return t;
            return null;
        }

        internal static object Create(Type t, Context c, XElement e)
        {
            if (typeof(Fragment).IsAssignableFrom(t)) return Activator.CreateInstance(t);
            var withAttrs = t.GetConstructor(new[] { typeof(Context), typeof(Android.Util.IAttributeSet) });
            return withAttrs != null ? withAttrs.Invoke(new object[] { c, new Android.Util.AttributeSet(e ?? new XElement("view")) }) : Activator.CreateInstance(t, c);
        }

        View Build(XElement e, ViewGroup parent)
        {
            var a = new Android.Util.AttributeSet(e);
            var name = e.Name.LocalName;
            View v;
            if (name == "include")
            {
                var file = Resources.Instance.Dir + "/Resources/layout/" + a["layout"].Substring(8) + ".xml";
                v = Build(XElement.Load(file), null);
            }
            else if (name == "fragment")
            {
                var f = (Fragment)Create(Find(a["name"] ?? a["class"]), Context, e);
                var holder = new Android.Widget.FrameLayout(Context);
                v = holder;
                SetId(v, a["id"]);
                var fm = f is Android.Support.V4.App.Fragment ? ((Android.Support.V4.App.FragmentActivity)Context).SupportFragmentManager : ((Activity)Context).FragmentManager;
                fm.BeginTransaction().Add(holder, f, a["tag"]).CommitNow();
            }
            else
            {
                // Unknown element names fall back to a plain ViewGroup or View, while the real
                // inflater throws an InflateException.
                var t = Find(name == "view" ? a["class"] : name) ?? (e.HasElements ? typeof(ViewGroup) : typeof(View));
                v = (View)Create(t, Context, e);
            }
            SetId(v, a["id"]);
            var res = Resources.Instance;
            if (a["visibility"] != null) v.Visibility = a["visibility"] == "gone" ? ViewStates.Gone : a["visibility"] == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            if (a["enabled"] == "false") v.Enabled = false;
            v.Gravity = a["layout_gravity"];
            if (v is Android.Widget.TextView tv)
            {
                if (a["text"] != null) tv.Text = res.Value(a["text"]);
                if (a["hint"] != null) tv.Hint = res.Value(a["hint"]);
            }
            if (v is Android.Widget.CompoundButton cb && a["checked"] == "true") cb.Checked = true;
            if (v is Android.Widget.ImageView iv && (a["src"] ?? a["srcCompat"]) is string src) iv.Image = src.TrimStart('@');
            if (v is ViewGroup g)
                foreach (var c in e.Elements()) g.AddView(Build(c, g));
            return v;
        }

        static void SetId(View v, string id)
        {
            if (id == null) return;
            v.IdName = id.Substring(id.IndexOf('/') + 1);
            var n = Resources.Instance.IdOf("id", v.IdName);
            if (n != 0) v.Id = n;
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        View ActionView { get; }
        bool IsVisible { get; }
        string TitleFormatted { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetVisible(bool visible);
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal string Name;
        public int ItemId { get; internal set; }
        public View ActionView { get; internal set; }
        public bool IsVisible { get; private set; } = true;
        public string TitleFormatted { get; private set; }
        public IMenuItem SetTitle(string title) { TitleFormatted = title; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        internal readonly Context Context;
        internal Menu(Context context) { Context = context; }
        public IMenuItem FindItem(int id) { return Items.FirstOrDefault(i => i.ItemId == id); }
        public IMenuItem GetItem(int index) { return Items[index]; }
        public int Size() { return Items.Count; }
    }

    public class MenuInflater : Java.Lang.Object
    {
        readonly Context context;
        public MenuInflater(Context context) { this.context = context; }

        public void Inflate(int menuRes, IMenu menu)
        {
            var res = Resources.Instance;
            // Items inside submenus also land in the top-level menu, while the real inflater puts
            // them in their submenu.
            foreach (var e in XElement.Load(res.File("menu", menuRes)).Descendants().Where(x => x.Name.LocalName == "item"))
            {
                var a = new Android.Util.AttributeSet(e);
                var name = a["id"]?.Substring(a["id"].IndexOf('/') + 1);
                var item = new MenuItem { Name = name, ItemId = res.IdOf("id", name) };
                item.SetTitle(res.Value(a["title"]));
                if (a["visible"] == "false") item.SetVisible(false);
                if (a["actionViewClass"] != null) item.ActionView = (View)LayoutInflater.Create(LayoutInflater.Find(a["actionViewClass"]), context, null);
                ((Menu)menu).Items.Add(item);
            }
        }
    }

    public class Window : Java.Lang.Object
    {
        public bool RequestFeature(WindowFeatures featureId) { return true; }
    }

    public class Display : Java.Lang.Object
    {
        /// <summary>
        /// Gives the same size to every device, and GetMetrics leaves its argument unchanged.
        /// </summary>
        public void GetSize(Point outSize) { outSize.X = 720; outSize.Y = 1280; }
        public void GetMetrics(Android.Util.DisplayMetrics outMetrics) { }
    }

    public interface IWindowManager { Display DefaultDisplay { get; } }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { Next = 5, Done = 6 }
    public enum ShowFlags { Implicit = 1 }
    public enum HideSoftInputFlags { None = 0 }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) { return true; }
        public bool ShowSoftInput(View view, ShowFlags flags) { return true; }
    }
}

namespace Android.Views.Animations
{
    public enum Dimension { RelativeToSelf = 1 }
    public interface IInterpolator { }
    public class OvershootInterpolator : Java.Lang.Object, IInterpolator { }

    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public IInterpolator Interpolator { get; set; }
    }

    public class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }
}
