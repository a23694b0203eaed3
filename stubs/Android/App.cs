// Stand-in for Android.App: Application, the activity stack and its life cycle (ActivityThread), Activity, dialogs, fragments and their manager, SearchManager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Context
    {
        internal static Java.IO.File Files;
        public static Context Context { get; } = new Application();
    }

    // The activity stack, the open dialogs and the intents sent outside the app.
    internal static class ActivityThread
    {
        internal static readonly List<Activity> Stack = new List<Activity>();
        internal static readonly List<Dialog> Dialogs = new List<Dialog>();
        internal static readonly List<Intent> External = new List<Intent>();
        internal static Activity Top => Stack.LastOrDefault();
        internal static Action<Activity> Leaving;

        internal static void Start(Intent intent)
        {
            // An intent without a component is only queued in External here; Android resolves it
            // to a matching activity of an installed app and throws ActivityNotFoundException when
            // none matches.
            if (intent.Component == null) Looper.Post(() => External.Add(intent));
            else Looper.Post(() => Launch(intent));
        }

        internal static void Launch(Intent intent)
        {
            if ((intent.Flags & ActivityFlags.ClearTop) != 0)
            {
                var i = Stack.FindLastIndex(x => x.GetType() == intent.Component);
                for (var k = Stack.Count - 1; i >= 0 && k >= i; k--) Destroy(Stack[k]);
            }
            var top = Top;
            if (top != null)
            {
                // The covered activity is only paused and gets OnStop only when it is destroyed,
                // whereas Android also stops an activity once a new full-screen one covers it.
                Pause(top);
                if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) Destroy(top);
            }
            var a = (Activity)Activator.CreateInstance(intent.Component);
            a.Intent = intent;
            a.Title = Content.Res.Resources.Instance.Value(intent.Component.GetCustomAttribute<ActivityAttribute>()?.Label);
            Stack.Add(a);
            // The saved state is always null, since this stub never recreates an activity the way
            // Android does after a configuration change or process death.
            a.OnCreate(null);
            a.SetState(2);
            Resume(a);
        }

        internal static void Resume(Activity a)
        {
            if (a.State == 3) return;
            a.OnResume();
            a.SetState(3);
            a.InvalidateOptionsMenu();
        }

        static void Pause(Activity a)
        {
            if (a.State != 3) return;
            Leaving?.Invoke(a);
            a.SetState(2);
            a.OnPause();
        }

        internal static void Finish(Activity a)
        {
            Looper.Post(() =>
            {
                if (!Stack.Contains(a)) return;
                Destroy(a);
                if (Top != null) Resume(Top);
            });
        }

        static void Destroy(Activity a)
        {
            Pause(a);
            a.OnStop();
            a.SetState(0);
            a.OnDestroy();
            Stack.Remove(a);
            Dialogs.RemoveAll(d => d.Context == a);
        }

        internal static void BuildMenu(Activity a)
        {
            var m = new Menu(a);
            a.OnCreateOptionsMenu(m);
            foreach (var fm in a.Managers) fm.DispatchMenu(f => f.OnCreateOptionsMenu(m, a.MenuInflater));
            a.OnPrepareOptionsMenu(m);
            foreach (var fm in a.Managers) fm.DispatchMenu(f => f.OnPrepareOptionsMenu(m));
            a.Menu = m;
        }

        internal static void SelectMenuItem(Activity a, IMenuItem item)
        {
            if (a.OnOptionsItemSelected(item)) return;
            foreach (var fm in a.Managers)
            {
                var done = false;
                fm.DispatchMenu(f => { if (!done) done = f.OnOptionsItemSelected(item); });
                if (done) return;
            }
        }
    }

    public class Activity : Context
    {
        internal int State;
        internal Menu Menu;
        bool menuPending;
        internal readonly FrameLayout ContentRoot;
        View focus;

        public Activity()
        {
            ContentRoot = new FrameLayout(this);
            FragmentManager = new FragmentManager(this, null);
        }

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public FragmentManager FragmentManager { get; }
        internal virtual IEnumerable<FragmentManager> Managers { get { yield return FragmentManager; } }
        public Window Window { get; } = new Window();
        public IWindowManager WindowManager { get; } = new WindowManagerImpl();
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public MenuInflater MenuInflater => new MenuInflater(this);
        public ComponentName ComponentName { get; } = new ComponentName();
        public View CurrentFocus { get => focus ?? ContentRoot; internal set => focus = value; }

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
        public virtual bool OnPrepareOptionsMenu(IMenu menu) { return true; }
        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }

        internal void SetState(int s)
        {
            State = s;
            foreach (var fm in Managers) fm.MoveTo(s);
        }

        public virtual void OnBackPressed()
        {
            if (!Managers.Any(fm => fm.PopBackStackImmediate())) Finish();
        }

        public void SetContentView(int layoutResID) { ContentRoot.RemoveAllViews(); LayoutInflater.Inflate(layoutResID, ContentRoot, true); }
        public void SetContentView(View view) { ContentRoot.RemoveAllViews(); ContentRoot.AddView(view); }
        public View FindViewById(int id) { return ContentRoot.FindViewById(id); }
        public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }

        public bool IsFinishing { get; private set; }
        public void Finish() { IsFinishing = true; ActivityThread.Finish(this); }
        public override void StartActivity(Intent intent) { ActivityThread.Start(intent); }

        public void InvalidateOptionsMenu()
        {
            if (menuPending) return;
            menuPending = true;
            Looper.Post(() => { menuPending = false; if (State > 0) ActivityThread.BuildMenu(this); });
        }
    }

    public class Dialog : Java.Lang.Object
    {
        internal bool Cancelable = true;
        public Dialog(Context context) { Context = context; }
        /// <summary>
        /// The theme argument is ignored in this stub, while Android styles the dialog with it.
        /// </summary>
        public Dialog(Context context, int theme) : this(context) { }
        public Context Context { get; }
        public void SetCancelable(bool flag) { Cancelable = flag; }
        public void Show() { if (!ActivityThread.Dialogs.Contains(this)) ActivityThread.Dialogs.Add(this); }
        public void Dismiss() { ActivityThread.Dialogs.Remove(this); Dismissed?.Invoke(); }
        internal Action Dismissed;
    }

    public class AlertDialog : Dialog
    {
        internal string TitleText, MessageText;
        internal View CustomView;
        internal readonly Dictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> Buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        public AlertDialog(Context context, int theme) : base(context) { }
        public void SetTitle(string title) { TitleText = title; }
        public void SetMessage(string message) { MessageText = message; }
        internal virtual void Click(int which)
        {
            Buttons.TryGetValue(which, out var b);
            b.handler?.Invoke(this, new DialogClickEventArgs());
            Dismiss();
        }

        public class Builder
        {
            readonly AlertDialog d;
            public Builder(Context context) : this(context, 0) { }
            public Builder(Context context, int theme) { d = new AlertDialog(context, theme); }
            public Builder SetTitle(string title) { d.TitleText = title; return this; }
            public Builder SetMessage(string message) { d.MessageText = message; return this; }
            /// <summary>
            /// The icon is ignored in this stub, while Android shows it beside the title.
            /// </summary>
            public Builder SetIcon(int iconId) { return this; }
            public Builder SetView(View view) { d.CustomView = view; return this; }
            public Builder SetCancelable(bool cancelable) { d.Cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { d.Buttons[-1] = (text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { d.Buttons[-2] = (text, handler); return this; }
            public AlertDialog Create() { return d; }
            /// <summary>
            /// Create and Show hand back the one dialog the builder holds, so later setter calls
            /// change a dialog already returned; Android's Create builds a new dialog on each call.
            /// </summary>
            public AlertDialog Show() { d.Show(); return d; }
        }
    }

    public enum ProgressDialogStyle { Spinner, Horizontal }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context, int theme) : base(context, theme) { }
        public bool Indeterminate { get; set; }
        /// <summary>
        /// The style is ignored in this stub, while Android switches between a spinner and a
        /// horizontal bar.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style) { }
    }

    public class DatePickerDialog : AlertDialog
    {
        readonly IOnDateSetListener listener;
        public DatePicker DatePicker { get; } = new DatePicker(Application.Context);

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context, 0)
        {
            this.listener = listener;
            DatePicker.UpdateDate(year, month, dayOfMonth);
            Buttons[-1] = ("OK", null);
            Buttons[-2] = ("Cancel", null);
        }

        internal override void Click(int which)
        {
            if (which == -1) listener?.OnDateSet(DatePicker, DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth);
            base.Click(which);
        }

        public interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }
    }

    public class SearchableInfo : Java.Lang.Object { }

    public class SearchManager : Java.Lang.Object
    {
        /// <summary>
        /// Any component gets a new SearchableInfo in this stub, while Android returns null for an
        /// activity that declares no searchable configuration.
        /// </summary>
        public SearchableInfo GetSearchableInfo(ComponentName componentName) { return new SearchableInfo(); }
    }

    public class Fragment : Java.Lang.Object
    {
        internal FragmentManager Manager, Child;
        internal int State, ContainerId;
        internal bool Detached, MenuVisible = true, hasMenu;
        internal ViewGroup Container;
        internal string TagName;

        public Activity Activity => Manager?.Host;
        public Context Context => Activity;
        public FragmentManager FragmentManager => Manager;
        public FragmentManager ChildFragmentManager => Child ?? (Child = NewManager());
        internal virtual FragmentManager NewManager() { return new FragmentManager(Activity, this); }
        public View View { get; private set; }
        public Android.OS.Bundle Arguments { get; set; }
        internal bool IsAdded => Manager != null && Manager.Added.Contains(this);
        public Android.Content.Res.Resources Resources => Android.Content.Res.Resources.Instance;

        public bool HasOptionsMenu
        {
            get => hasMenu;
            set { if (hasMenu != value) { hasMenu = value; if (IsAdded) Activity?.InvalidateOptionsMenu(); } }
        }

        internal void SetMenuVisibility(bool menuVisible)
        {
            if (MenuVisible == menuVisible) return;
            MenuVisible = menuVisible;
            if (hasMenu && IsAdded) Activity?.InvalidateOptionsMenu();
        }

        public void StartActivity(Intent intent) { ActivityThread.Start(intent); }

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }

        // Brings the fragment to a state: 0 none, 1 created, 2 view created and started, 3 resumed.
        internal void MoveTo(int target)
        {
            if (Detached && target > 1) target = 1;
            while (State < target)
            {
                if (State == 0) { OnCreate(null); State = 1; }
                else if (State == 1)
                {
                    Container = Container ?? Manager.FindContainer(ContainerId);
                    View = OnCreateView(new LayoutInflater(Activity), Container, null);
                    if (View != null && View.Parent == null) Container?.AddView(View);
                    State = 2;
                }
                else { OnResume(); State = 3; }
                Child?.MoveTo(State);
            }
            while (State > target)
            {
                Child?.MoveTo(State - 1, true);
                if (State == 3) OnPause();
                else if (State == 2)
                {
                    OnDestroyView();
                    View?.Parent?.RemoveView(View);
                    View = null;
                    Container = null;
                }
                else OnDestroy();
                State--;
            }
        }
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) { return new Dialog(Activity); }

        public void Show(FragmentManager manager, string tag)
        {
            // The transaction runs at once through CommitNow, while Android's DialogFragment.Show
            // uses an ordinary commit that runs later on the main thread.
            var t = manager.BeginTransaction();
            t.Add(0, this, tag);
            t.CommitNow();
            // The dialog is built right after the commit and shown directly, while Android creates
            // it during the fragment's own life cycle.
            Dialog = OnCreateDialog(null);
            Dialog.Dismissed += () => { if (IsAdded) { var r = manager.BeginTransaction(); r.Remove(this); r.CommitNow(); } };
            Dialog.Show();
        }

    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly Activity Host;
        internal readonly Fragment Parent;
        internal readonly List<Fragment> Added = new List<Fragment>();
        internal readonly List<FragmentTransaction> BackStack = new List<FragmentTransaction>();

        internal FragmentManager(Activity host, Fragment parent) { Host = host; Parent = parent; }

        internal int HostState => Parent?.State ?? Host.State;
        internal View Root => Parent != null ? Parent.View : Host.ContentRoot;
        internal ViewGroup FindContainer(int id) { return id == 0 ? null : Root?.FindViewById(id) as ViewGroup; }
        internal virtual FragmentTransaction NewTransaction() { return new FragmentTransaction(this); }

        public FragmentTransaction BeginTransaction() { return NewTransaction(); }
        public Fragment FindFragmentById(int id) { return Added.LastOrDefault(f => f.ContainerId == id); }
        internal Fragment FindFragmentByTag(string tag) { return Added.LastOrDefault(f => f.TagName == tag); }
        public int BackStackEntryCount => BackStack.Count;

        public bool PopBackStackImmediate()
        {
            // Commits still posted by Commit are not run first in this stub, while Android
            // executes pending transactions before popping.
            if (BackStack.Count == 0) return false;
            var t = BackStack[BackStack.Count - 1];
            BackStack.RemoveAt(BackStack.Count - 1);
            t.Revert();
            return true;
        }

        internal void MoveTo(int state, bool downOnly = false)
        {
            foreach (var f in Added.ToList()) f.MoveTo(downOnly ? Math.Min(f.State, state) : state);
        }

        internal void DispatchMenu(Action<Fragment> action)
        {
            foreach (var f in Added.ToList())
            {
                if (f.Detached || f.State < 1) continue;
                if (f.hasMenu && f.MenuVisible) action(f);
                if (f.MenuVisible) f.Child?.DispatchMenu(action);
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        enum Op { Add, Remove, Attach, Detach }
        readonly List<(Op op, Fragment f, int id, ViewGroup container, string tag)> ops = new List<(Op, Fragment, int, ViewGroup, string)>();
        readonly FragmentManager fm;
        bool back;

        internal FragmentTransaction(FragmentManager fm) { this.fm = fm; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { ops.Add((Op.Add, fragment, containerViewId, null, tag)); return this; }
        public FragmentTransaction Add(int containerViewId, Fragment fragment) { return Add(containerViewId, fragment, null); }
        internal FragmentTransaction Add(ViewGroup container, Fragment fragment, string tag) { ops.Add((Op.Add, fragment, container.Id, container, tag)); return this; }
        public FragmentTransaction Remove(Fragment fragment) { ops.Add((Op.Remove, fragment, 0, null, null)); return this; }
        internal FragmentTransaction Detach(Fragment fragment) { ops.Add((Op.Detach, fragment, 0, null, null)); return this; }
        internal FragmentTransaction Attach(Fragment fragment, ViewGroup container) { ops.Add((Op.Attach, fragment, 0, container, null)); return this; }
        /// <summary>
        /// The name is ignored in this stub, so entries cannot be popped by name as on Android.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) { back = true; return this; }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            ops.Add((Op.Remove, null, containerViewId, null, null));
            return Add(containerViewId, fragment, tag);
        }
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) { return Replace(containerViewId, fragment, null); }

        /// <summary>
        /// This stub always returns 0, while Android returns the back stack entry's identifier
        /// after AddToBackStack and a negative number otherwise.
        /// </summary>
        public int Commit() { Looper.Post(CommitNow); return 0; }

        internal void CommitNow()
        {
            for (var i = 0; i < ops.Count; i++)
            {
                var o = ops[i];
                if (o.op == Op.Remove && o.f == null)
                {
                    ops.RemoveAt(i);
                    foreach (var g in fm.Added.Where(x => x.ContainerId == o.id).ToList()) { ops.Insert(i, (Op.Remove, g, o.id, null, null)); Run(ops[i]); i++; }
                    i--;
                }
                else Run(o);
            }
            if (back) fm.BackStack.Add(this);
            if (ops.Any(o => HasMenu(o.f))) fm.Host.InvalidateOptionsMenu();
        }

        static bool HasMenu(Fragment f) { return f != null && (f.hasMenu || f.Child != null && f.Child.Added.Any(HasMenu)); }

        void Run((Op op, Fragment f, int id, ViewGroup container, string tag) o)
        {
            var f = o.f;
            switch (o.op)
            {
                case Op.Add:
                    f.Manager = fm; f.ContainerId = o.id; f.Container = o.container; f.TagName = o.tag ?? f.TagName; f.Detached = false;
                    if (!fm.Added.Contains(f)) fm.Added.Add(f);
                    f.MoveTo(fm.HostState);
                    break;
                case Op.Remove:
                    fm.Added.Remove(f);
                    f.MoveTo(back ? Math.Min(f.State, 1) : 0);
                    break;
                case Op.Detach:
                    f.Detached = true; f.MoveTo(1);
                    break;
                case Op.Attach:
                    f.Detached = false; if (o.container != null) f.Container = o.container;
                    f.MoveTo(fm.HostState);
                    break;
            }
        }

        internal void Revert()
        {
            for (var i = ops.Count - 1; i >= 0; i--)
            {
                var o = ops[i];
                if (o.op == Op.Add) { fm.Added.Remove(o.f); o.f.MoveTo(0); }
                else if (o.op == Op.Remove) Run((Op.Add, o.f, o.f.ContainerId, null, null));
                else Run((o.op == Op.Attach ? Op.Detach : Op.Attach, o.f, 0, null, null));
            }
            if (ops.Any(o => HasMenu(o.f))) fm.Host.InvalidateOptionsMenu();
        }
    }
}
