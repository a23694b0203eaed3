// Stand-in for the phone: starts the app's launcher activity, runs its main loop and takes typed commands; prints the screen as text.
using System;
using System.Collections.Generic;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Res = Android.Content.Res.Resources;

public class Device
{
    // The network indicator: HTTP requests in flight keep the main loop from being idle.
    sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        public void OnNext(DiagnosticListener l) { if (l.Name == "HttpHandlerDiagnosticListener") l.Subscribe(this, (name, a, b) => true); }
        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key.EndsWith("HttpRequestOut.Start")) Looper.BeginWork();
            else if (e.Key.EndsWith("HttpRequestOut.Stop")) Looper.EndWork();
        }
        public void OnError(Exception error) { }
        public void OnCompleted() { }
    }

    static Device() { DiagnosticListener.AllListeners.Subscribe(new HttpWatch()); }

    // Starts the app; storageDir stands for the app's private folder (Application.Context.FilesDir, and HOME for SpecialFolder.Personal).
    // The last screen of each activity the app left, oldest first (e.g. the splash, which passes by on its own).
    public List<string> Frames { get; } = new List<string>();

    public string Start(string storageDir, bool online = true)
    {
        ActivityThread.Leaving = a => Frames.Add(Render(a));
        Directory.CreateDirectory(storageDir);
        Application.Files = new Java.IO.File(storageDir);
        Environment.SetEnvironmentVariable("HOME", Application.Files.AbsolutePath);
        // Only changes what ConnectivityManager reports through ActiveNetworkInfo; nothing here
        // blocks HTTP requests.
        Android.Net.ConnectivityManager.Online = online;
        ActivityThread.Stack.Clear();
        ActivityThread.Dialogs.Clear();
        ActivityThread.External.Clear();
        Snackbar.Current = null;
        var app = Assembly.Load("Pelnerex");
        Res.Instance.App = app;
        var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        ActivityThread.Start(new Intent(Application.Context, launcher));
        return Idle("");
    }

    string Idle(string output)
    {
        // Unlike a phone's main loop, which never ends, this returns once the app is idle or after
        // two minutes, and crashes come back as text lines instead of ending the app.
        Looper.RunUntilIdle();
        var sb = new StringBuilder(output);
        foreach (var e in Looper.Errors) sb.Append("crash: " + e.GetBaseException() + "\n");
        Looper.Errors.Clear();
        return sb.ToString();
    }

    public string Run(string command)
    {
        var parts = command.Trim().Split(' ', 2);
        var verb = parts[0];
        var rest = parts.Length > 1 ? parts[1].Trim() : "";
        string result;
        try { result = Looper.OnLoopRun(() => Do(verb, rest)); }
        catch (Exception e) { result = "crash: " + e.GetBaseException() + "\n"; }
        return Idle(result);
    }

    public string Screen() { return Run("screen"); }

    string Do(string verb, string rest)
    {
        var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int? n = args.Length > 1 && int.TryParse(args[1], out var k) ? k : (int?)null;
        var top = ActivityThread.Top;
        if (verb == "network") { Android.Net.ConnectivityManager.Online = rest == "on"; return ""; }
        if (verb == "screen")
        {
            var sent = string.Concat(ActivityThread.External.Select(i => "sent: " + i + "\n"));
            ActivityThread.External.Clear();
            return Render(ActivityThread.Top) + sent;
        }
        if (top == null) return "no activity\n";
        switch (verb)
        {
            case "tap":
                {
                    var vs = Find(args[0]);
                    if (vs.Count == 0) return "no view " + args[0] + "\n";
                    if (vs[0] is RecyclerView rv && n != null) { rv.Holders[n.Value].ItemView.PerformClick(); return ""; }
                    if (vs[0] is AdapterView av && n != null) { av.Click(n.Value); return ""; }
                    if (vs[0] is TabLayout tl && n != null) { tl.Pager.CurrentItem = n.Value; return ""; }
                    // The click is called directly on the matching view, with no touch events or
                    // hit testing as on a device screen.
                    vs[n ?? 0].PerformClick();
                    return "";
                }
            case "check":
                {
                    var vs = Find(args[0]).OfType<CompoundButton>().ToList();
                    if (vs.Count == 0) return "no check box " + args[0] + "\n";
                    vs[n ?? 0].PerformClick();
                    return "";
                }
            case "type":
                {
                    var id = args[0];
                    var tv = (id == "dialog" ? Walk((ActivityThread.Dialogs.LastOrDefault() as AlertDialog)?.CustomView) : Find(id)).OfType<EditText>().FirstOrDefault()
                        ?? Find(id).OfType<TextView>().FirstOrDefault();
                    if (tv == null) return "no text field " + id + "\n";
                    tv.RequestFocus();
                    tv.Text = rest.Substring(id.Length).Trim();
                    return "";
                }
            case "ime":
                {
                    var tv = Find(args[0]).OfType<TextView>().FirstOrDefault();
                    if (tv == null) return "no text field " + args[0] + "\n";
                    tv.Ime(args.Length > 1 && args[1] == "next" ? Android.Views.InputMethods.ImeAction.Next : Android.Views.InputMethods.ImeAction.Done);
                    return "";
                }
            case "menu":
                {
                    if (rest == "home") { ActivityThread.SelectMenuItem(top, new Android.Views.MenuItem { ItemId = Android.Resource.Id.Home }); return ""; }
                    var item = top.Menu?.Items.FirstOrDefault(i => i.IsVisible && (i.Name == rest || string.Equals(i.TitleFormatted, rest, StringComparison.OrdinalIgnoreCase)));
                    if (item == null) return "no menu item " + rest + "\n";
                    if (item.ActionView != null) { item.ActionView.RequestFocus(); return ""; }
                    ActivityThread.SelectMenuItem(top, item);
                    return "";
                }
            case "query":
            case "submit":
                {
                    var sv = top.Menu?.Items.Where(i => i.IsVisible).Select(i => i.ActionView).OfType<SearchView>().FirstOrDefault()
                        ?? Walk(top.ContentRoot).OfType<SearchView>().FirstOrDefault();
                    if (sv == null) return "no search view\n";
                    sv.RequestFocus();
                    if (verb == "query") sv.SetQuery(rest, false); else sv.Submit();
                    return "";
                }
            case "page":
                {
                    var vp = (args.Length > 1 ? Find(args[1]) : Walk(top.ContentRoot)).OfType<ViewPager>().FirstOrDefault();
                    if (vp == null) return "no pager\n";
                    vp.CurrentItem = int.Parse(args[0]);
                    return "";
                }
            case "drawer":
                {
                    var dl = Walk(top.ContentRoot).OfType<DrawerLayout>().FirstOrDefault();
                    if (dl == null) return "no drawer\n";
                    if (rest == "open") dl.OpenDrawers(); else dl.CloseDrawers();
                    return "";
                }
            case "dialog":
                {
                    if (!(ActivityThread.Dialogs.LastOrDefault() is AlertDialog d)) return "no dialog\n";
                    d.Click(rest == "negative" ? -2 : -1);
                    return "";
                }
            case "date":
                {
                    if (!(ActivityThread.Dialogs.LastOrDefault() is DatePickerDialog d)) return "no date picker\n";
                    var p = rest.Split('/').Select(int.Parse).ToArray();
                    d.DatePicker.UpdateDate(p[2], p[1] - 1, p[0]);
                    d.Click(-1);
                    return "";
                }
            case "snack":
                if (Snackbar.Current == null) return "no snackbar\n";
                Snackbar.Current.Click();
                return "";
            case "back":
                {
                    var d = ActivityThread.Dialogs.LastOrDefault();
                    if (d != null) { if (d.Cancelable) d.Dismiss(); return ""; }
                    var dl = Walk(top.ContentRoot).OfType<DrawerLayout>().FirstOrDefault(x => x.Open.Count > 0);
                    if (dl != null) { dl.CloseDrawers(); return ""; }
                    top.OnBackPressed();
                    return "";
                }
        }
        return "unknown command " + verb + "\n";
    }

    // Visible views of the screen (the top activity, then the dialogs), list items included.
    IEnumerable<View> Walk(View v)
    {
        if (v == null || v.Visibility != ViewStates.Visible) yield break;
        yield return v;
        foreach (var c in Children(v)) foreach (var x in Walk(c)) yield return x;
    }

    static IEnumerable<View> Children(View v)
    {
        if (!(v is ViewGroup g)) return Enumerable.Empty<View>();
        if (v is ViewPager vp) return vp.Adapter == null || vp.CurrentObject == null ? Enumerable.Empty<View>() : g.Children.Where(c => vp.Adapter.IsViewFromObject(c, vp.CurrentObject));
        if (v is DrawerLayout dl) return g.Children.Where(c => c.Gravity == null || dl.Open.Contains(c));
        return g.Children;
    }

    List<View> Find(string idName)
    {
        var roots = new List<View> { ActivityThread.Top?.ContentRoot };
        roots.AddRange(ActivityThread.Dialogs.OfType<AlertDialog>().Select(d => d.CustomView));
        return roots.SelectMany(Walk).Where(v => Name(v) == idName).ToList();
    }

    static string Name(View v)
    {
        return v.IdName ?? (v.Id != View.NoId ? Res.Instance.NameOf(v.Id, "id") : null);
    }

    static string Q(string s) { return "\"" + (s ?? "").Replace("\n", "\\n") + "\""; }

    // One view's state: text, hint, error, checked, image, etc.
    static string State(View v)
    {
        var s = new List<string>();
        switch (v)
        {
            case SearchView sv: s.Add("query=" + Q(sv.Query)); if (sv.QueryHint != null) s.Add("hint=" + Q(sv.QueryHint)); break;
            case TextView tv:
                if (tv is CompoundButton cb) s.Add(cb.Checked ? "[x]" : "[ ]");
                if (tv.Text != "" || tv is EditText) s.Add(Q(Bold(tv)));
                if (tv.Hint != null) s.Add("hint=" + Q(tv.Hint));
                if (tv.Error != null) s.Add("error=" + Q(tv.Error));
                break;
            case TextInputLayout til:
                if (til.Hint != null) s.Add("hint=" + Q(til.Hint));
                if (til.Error != null) s.Add("error=" + Q(til.Error));
                break;
            case ImageView iv: if (iv.Image != null) s.Add("image=" + iv.Image); break;
            case ProgressBar _: s.Add("(progress)"); break;
            case WebView wv: if (wv.Data != null) s.Add(Q(Android.Text.Html.FromHtml(Regex.Replace(wv.Data, "<style>.*?</style>", "", RegexOptions.Singleline)).ToString())); break;
            case SwipeRefreshLayout sr: if (sr.Refreshing) s.Add("(refreshing)"); break;
            case TabLayout tl: s.Add(string.Join(" | ", tl.Tabs.Select((t, i) => (i == tl.SelectedTabPosition ? "[" + t.Text + "]" : t.Text)?.Replace("\n", " ")))); break;
            case ViewPager vp: if (vp.Adapter != null) s.Add("page " + vp.CurrentItem + "/" + vp.Adapter.Count); break;
            case RecyclerView rv: s.Add(rv.Holders.Count + " items"); break;
            case AdapterView av: s.Add(av.Children.Count + " items"); break;
            case MapSurface ms:
                s.Add(ms.Map.Markers.Count + " markers" + (ms.Map.Camera != null ? ", camera " + ms.Map.Camera : "")
                    + string.Concat(ms.Map.Markers.Select(m => "\n    marker " + Q(m.Title) + " " + m.Position.Latitude + "," + m.Position.Longitude)));
                break;
        }
        if (v.GetType().Assembly != typeof(View).Assembly)
            foreach (var p in v.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                if (p.PropertyType == typeof(int) || p.PropertyType == typeof(string) || p.PropertyType == typeof(bool)) s.Add(p.Name + "=" + p.GetValue(v));
        if (v.Layer != LayerType.None && v.LayerPaint?.Filter is Android.Graphics.ColorMatrixColorFilter f && f.Matrix.Saturation == 0) s.Add("(grey)");
        if (!v.Enabled) s.Add("(disabled)");
        return string.Join(" ", s);
    }

    static string Bold(TextView tv)
    {
        if (!(tv.Formatted is Android.Text.SpannableStringBuilder sb)) return tv.Text;
        var t = sb.ToString();
        foreach (var sp in sb.Spans.Where(x => x.what is Android.Text.Style.StyleSpan st && st.Style == Android.Graphics.TypefaceStyle.Bold).OrderByDescending(x => x.start))
            t = t.Substring(0, sp.start) + "**" + t.Substring(sp.start, sp.end - sp.start) + "**" + t.Substring(sp.end);
        return t;
    }

    void Lines(View v, string indent, StringBuilder sb)
    {
        if (v == null || v.Visibility != ViewStates.Visible) return;
        var name = Name(v);
        var st = State(v);
        var shown = name != null || st != "";
        if (shown) sb.Append(indent + (name ?? "-") + " (" + v.GetType().Name + ")" + (st != "" ? " " + st : "") + "\n");
        var inner = shown ? indent + "  " : indent;
        if (v is RecyclerView || v is AdapterView)
        {
            var items = Children(v).ToList();
            for (var i = 0; i < items.Count; i++)
                sb.Append(inner + "[" + i + "] " + string.Join(" ", Walk(items[i]).Select(x => (Name(x) is string nm ? nm + "=" : "") + Regex.Replace(State(x), "^image=", "")).Where(x => x != "" && !x.EndsWith("="))) + "\n");
            return;
        }
        foreach (var c in Children(v)) Lines(c, inner, sb);
    }

    string Render(Activity a)
    {
        var sb = new StringBuilder();
        if (a == null) return "(app closed)\n";
        sb.Append("activity: " + a.GetType().Name + "\n");
        var bar = (a as AppCompatActivity)?.SupportActionBar;
        sb.Append("title: " + (bar?.Title ?? a.Title) + (bar?.HomeAsUp == true ? " [up]" : "") + "\n");
        var items = a.Menu?.Items.Where(i => i.IsVisible).Select(i => i.Name + (i.TitleFormatted != null ? "(" + i.TitleFormatted + ")" : "")).ToList();
        if (items?.Count > 0) sb.Append("menu: " + string.Join(" ", items) + "\n");
        Lines(a.ContentRoot, "", sb);
        foreach (var d in ActivityThread.Dialogs)
        {
            if (d is AlertDialog ad)
            {
                sb.Append("dialog" + (d is ProgressDialog ? " (progress)" : d is DatePickerDialog dp ? " (date " + dp.DatePicker.DateTime.ToString("dd/MM/yyyy") + ")" : "") + ": " + Q(ad.TitleText) + " " + Q(ad.MessageText) + "\n");
                if (ad.CustomView != null) Lines(ad.CustomView, "  ", sb);
                foreach (var b in ad.Buttons) sb.Append("  " + (b.Key == -1 ? "positive" : "negative") + ": " + Q(b.Value.text) + "\n");
            }
        }
        if (Snackbar.Current != null && (Snackbar.Current.View?.Context as Activity) == a)
            sb.Append("snackbar: " + Q(Snackbar.Current.Text) + (Snackbar.Current.ActionText != null ? " [" + Snackbar.Current.ActionText + "]" : "") + "\n");
        return sb.ToString();
    }

    public static int Main(string[] args)
    {
        var storage = Path.Combine(Directory.GetCurrentDirectory(), "device-storage");
        var online = true;
        for (var i = 0; i < args.Length; i++)
        {
            if (args[i] == "--storage" && i + 1 < args.Length) storage = args[++i];
            else if (args[i] == "--offline") online = false;
        }
        var d = new Device();
        Console.Write(d.Start(storage, online));
        for (var line = Console.ReadLine(); line != null && line.Trim() != "quit"; line = Console.ReadLine())
            if (line.Trim() != "") Console.Write(d.Run(line));
        return 0;
    }
}
