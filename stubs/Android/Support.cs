// Stand-in for the Xamarin Android support libraries: V4 (fragments, ViewPager, pager adapters, DrawerLayout, SwipeRefreshLayout), V7 (AppCompatActivity, ActionBar, drawer toggle, RecyclerView, Toolbar, SearchView) and Design (TabLayout, Snackbar, TextInputLayout, FloatingActionButton).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
    /// <summary>
    /// Imitates the support-library fragment, pager, drawer, list, search, tab and snackbar classes
    /// in memory. Pages, list rows and drawers change state at once on direct calls and fire their
    /// listeners synchronously, with no drawing, scrolling or animation.
    /// </summary>
    public class Fragment : Android.App.Fragment
    {
        public new FragmentActivity Activity => (FragmentActivity)base.Activity;
        public Fragment ParentFragment => Manager?.Parent as Fragment;
        public new FragmentManager FragmentManager => (FragmentManager)Manager;
        public new FragmentManager ChildFragmentManager => (FragmentManager)base.ChildFragmentManager;
        internal override Android.App.FragmentManager NewManager() { return new FragmentManager(Activity, this); }
    }

    public class FragmentManager : Android.App.FragmentManager
    {
        internal FragmentManager(Android.App.Activity host, Android.App.Fragment parent) : base(host, parent) { }
        internal override Android.App.FragmentTransaction NewTransaction() { return new FragmentTransaction(this); }
        public new FragmentTransaction BeginTransaction() { return (FragmentTransaction)NewTransaction(); }
        public new Fragment FindFragmentById(int id) { return base.FindFragmentById(id) as Fragment; }
        internal new Fragment FindFragmentByTag(string tag) { return base.FindFragmentByTag(tag) as Fragment; }
    }

    public class FragmentTransaction : Android.App.FragmentTransaction
    {
        internal FragmentTransaction(FragmentManager fm) : base(fm) { }
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) { base.Replace(containerViewId, fragment); return this; }
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { base.Replace(containerViewId, fragment, tag); return this; }
        public FragmentTransaction Add(int containerViewId, Fragment fragment) { base.Add(containerViewId, fragment); return this; }
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { base.Add(containerViewId, fragment, tag); return this; }
        public FragmentTransaction Remove(Fragment fragment) { base.Remove(fragment); return this; }
        public new FragmentTransaction AddToBackStack(string name) { base.AddToBackStack(name); return this; }
    }

    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity() { SupportFragmentManager = new FragmentManager(this, null); }
        public FragmentManager SupportFragmentManager { get; }
        internal override IEnumerable<Android.App.FragmentManager> Managers { get { yield return FragmentManager; yield return SupportFragmentManager; } }
    }

    public abstract class FragmentPagerAdapter : V4.View.PagerAdapter
    {
        readonly FragmentManager fm;
        FragmentTransaction cur;
        Fragment primary;
        public FragmentPagerAdapter(FragmentManager fm) { this.fm = fm; }
        public abstract Fragment GetItem(int position);
        public virtual long GetItemId(int position) { return position; }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            cur = cur ?? fm.BeginTransaction();
            var name = "android:switcher:" + container.Id + ":" + GetItemId(position);
            var f = fm.FindFragmentByTag(name);
            if (f != null) cur.Attach(f, container);
            else { f = GetItem(position); cur.Add(container, f, name); }
            if (f != primary) f.SetMenuVisibility(false);
            return f;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            cur = cur ?? fm.BeginTransaction();
            cur.Detach((Fragment)objectValue);
        }

        internal override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            var f = objectValue as Fragment;
            if (f == primary) return;
            primary?.SetMenuVisibility(false);
            f?.SetMenuVisibility(true);
            primary = f;
        }

        internal override void FinishUpdate(ViewGroup container)
        {
            var t = cur;
            cur = null;
            t?.CommitNow();
        }

        public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object objectValue) { return ((Fragment)objectValue).View == view; }
    }
}

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionNone = -2;
        internal const int PositionUnchanged = -1;
        internal readonly List<ViewPager> Observers = new List<ViewPager>();
        public abstract int Count { get; }
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) { throw new NotSupportedException(); }
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue) { }
        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object objectValue);
        public virtual int GetItemPosition(Java.Lang.Object objectValue) { return PositionUnchanged; }
        internal virtual void StartUpdate(ViewGroup container) { }
        internal virtual void FinishUpdate(ViewGroup container) { }
        internal virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object objectValue) { }
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) { return null; }
        public void NotifyDataSetChanged() { foreach (var p in Observers.ToList()) p.DataSetChanged(); }
    }

    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        int current;
        bool populated;
        internal readonly List<(int pos, Java.Lang.Object obj)> Items = new List<(int, Java.Lang.Object)>();
        internal readonly List<Action> AdapterObservers = new List<Action>();
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// Any value is kept as it is set, while the real ViewPager raises a limit below 1 to 1.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = 1;
        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                {
                    adapter.StartUpdate(this);
                    foreach (var i in Items) adapter.DestroyItem(this, i.pos, i.obj);
                    adapter.FinishUpdate(this);
                    adapter.Observers.Remove(this);
                }
                Items.Clear();
                adapter = value;
                current = 0;
                populated = false;
                if (adapter == null) return;
                adapter.Observers.Add(this);
                Looper.Post(() => { if (!populated && adapter == value) Populate(); });
                foreach (var a in AdapterObservers.ToList()) a();
            }
        }

        public int CurrentItem { get => current; set => SetCurrentItem(value, true); }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count == 0) return;
            item = Math.Max(0, Math.Min(item, adapter.Count - 1));
            if (item == current) return;
            current = item;
            if (populated) Populate();
            // Only OnPageSelected is ever delivered here, while the real ViewPager also calls
            // OnPageScrolled and OnPageScrollStateChanged as pages move.
            foreach (var l in listeners.ToList()) l.OnPageSelected(item);
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) { listeners.Add(listener); }
        public void SetOnPageChangeListener(IOnPageChangeListener listener) { listeners.Clear(); if (listener != null) listeners.Add(listener); }

        internal Java.Lang.Object CurrentObject => Items.FirstOrDefault(i => i.pos == current).obj;

        internal void Populate()
        {
            populated = true;
            adapter.StartUpdate(this);
            int lo = current - OffscreenPageLimit, hi = Math.Min(adapter.Count - 1, current + OffscreenPageLimit);
            foreach (var i in Items.Where(i => i.pos < lo || i.pos > hi).ToList()) { Items.Remove(i); adapter.DestroyItem(this, i.pos, i.obj); }
            foreach (var p in new[] { current }.Concat(Enumerable.Range(Math.Max(0, lo), Math.Max(0, hi - Math.Max(0, lo) + 1))).Distinct())
                if (p <= hi && !Items.Any(i => i.pos == p)) Items.Add((p, adapter.InstantiateItem(this, p)));
            if (CurrentObject != null) adapter.SetPrimaryItem(this, current, CurrentObject);
            adapter.FinishUpdate(this);
        }

        internal void DataSetChanged()
        {
            bool need = false, updating = false;
            var newCur = current;
            for (var k = 0; k < Items.Count; k++)
            {
                var ii = Items[k];
                var np = adapter.GetItemPosition(ii.obj);
                if (np == PagerAdapter.PositionUnchanged) continue;
                if (np == PagerAdapter.PositionNone)
                {
                    Items.RemoveAt(k--);
                    if (!updating) { adapter.StartUpdate(this); updating = true; }
                    adapter.DestroyItem(this, ii.pos, ii.obj);
                    need = true;
                    if (ii.pos == current) newCur = Math.Max(0, Math.Min(current, adapter.Count - 1));
                }
                else if (ii.pos != np) { if (ii.pos == current) newCur = np; Items[k] = (np, ii.obj); need = true; }
            }
            if (updating) adapter.FinishUpdate(this);
            if (Items.Count < adapter.Count) need = true;
            current = newCur;
            if (need && populated) Populate();
            foreach (var a in AdapterObservers.ToList()) a();
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }
}

namespace Android.Support.V4.Widget
{
    public class DrawerLayout : ViewGroup
    {
        readonly List<IDrawerListener> listeners = new List<IDrawerListener>();
        internal readonly HashSet<Android.Views.View> Open = new HashSet<Android.Views.View>();

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        internal IEnumerable<Android.Views.View> Drawers => Children.Where(c => c.Gravity != null);
        public void AddDrawerListener(IDrawerListener listener) { listeners.Add(listener); }
        public bool IsDrawerVisible(Android.Views.View drawer) { return Open.Contains(drawer); }

        internal void OpenDrawer(Android.Views.View drawer)
        {
            if (!Open.Add(drawer)) return;
            foreach (var l in listeners.ToList()) l.OnDrawerOpened(drawer);
        }

        public void CloseDrawer(Android.Views.View drawer)
        {
            if (!Open.Remove(drawer)) return;
            foreach (var l in listeners.ToList()) l.OnDrawerClosed(drawer);
        }

        internal void OpenDrawers() { foreach (var d in Drawers.ToList()) OpenDrawer(d); }
        internal void CloseDrawers() { foreach (var d in Open.ToList()) CloseDrawer(d); }

        public interface IDrawerListener
        {
            void OnDrawerClosed(Android.Views.View drawerView);
            void OnDrawerOpened(Android.Views.View drawerView);
        }
    }

    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public bool Refreshing { get; set; }
        public void SetColorSchemeResources(params int[] colorResIds) { }
        public event EventHandler Refresh;
        // A tap on the layout stands for the pull-to-refresh gesture.
        internal override void OnClick() { Refreshing = true; Refresh?.Invoke(this, EventArgs.Empty); }
    }
}

namespace Android.Support.V7.App
{
    public class ActionBar : Java.Lang.Object
    {
        internal bool HomeAsUp;
        public string Title { get; set; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { HomeAsUp = showHomeAsUp; }
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) { }
    }

    public class AppCompatActivity : V4.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }
        /// <summary>
        /// The toolbar argument is ignored and the title is copied once, while in the real library
        /// the toolbar itself becomes the action bar.
        /// </summary>
        public void SetSupportActionBar(V7.Widget.Toolbar toolbar) { SupportActionBar = new ActionBar { Title = Title }; }
        public void SupportInvalidateOptionsMenu() { InvalidateOptionsMenu(); }
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, V4.Widget.DrawerLayout.IDrawerListener
    {
        readonly V4.Widget.DrawerLayout drawer;
        public ActionBarDrawerToggle(Android.App.Activity activity, V4.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes) { drawer = drawerLayout; }

        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item == null || item.ItemId != Android.Resource.Id.Home) return false;
            // Opens every child that has a layout_gravity, or closes every open drawer, while the
            // real toggle acts only on the start-gravity drawer.
            if (drawer.Open.Count > 0) drawer.CloseDrawers(); else drawer.OpenDrawers();
            return true;
        }

        public virtual void OnDrawerClosed(Android.Views.View drawerView) { }
        public virtual void OnDrawerOpened(Android.Views.View drawerView) { }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }

    public class SearchView : LinearLayout
    {
        public SearchView(Context context) : base(context) { }
        public SearchView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public string Query { get; private set; } = "";
        public string QueryHint { get; set; }
        public void SetSearchableInfo(Android.App.SearchableInfo searchable) { }
        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

        public void SetQuery(string query, bool submit)
        {
            Query = query ?? "";
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(Query));
            // Submits even when the query is empty, unlike the real SearchView, which submits only
            // a non-empty query.
            if (submit) Submit();
        }

        internal void Submit() { QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(Query)); }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(string newText) { NewText = newText; }
            public string NewText { get; }
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(string query) { Query = query; }
            public string Query { get; }
        }
    }

    public class RecyclerView : ViewGroup
    {
        Adapter adapter;
        internal readonly List<ViewHolder> Holders = new List<ViewHolder>();

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public bool HasFixedSize { get; set; }
        public void SetLayoutManager(LayoutManager layout) { }

        public void SetAdapter(Adapter a)
        {
            adapter?.Observers.Remove(this);
            foreach (var h in Holders.ToList()) Recycle(h);
            adapter = a;
            adapter?.Observers.Add(this);
            Rebuild();
        }

        void Recycle(ViewHolder h) { Holders.Remove(h); RemoveView(h.ItemView); adapter.OnViewRecycled(h); }

        /// <summary>
        /// Creates and binds a holder for every item at once and keeps it, while the real
        /// RecyclerView binds only the items its layout manager places on screen and reuses their
        /// views.
        /// </summary>
        internal void Rebuild()
        {
            var n = adapter?.ItemCount ?? 0;
            while (Holders.Count > n) Recycle(Holders[Holders.Count - 1]);
            for (var i = 0; i < n; i++)
            {
                if (i >= Holders.Count)
                {
                    // The view type is always 0 here, while the real RecyclerView passes
                    // GetItemViewType(position).
                    var h = adapter.OnCreateViewHolder(this, 0);
                    Holders.Add(h);
                    AddView(h.ItemView);
                }
                Bind(i);
            }
        }

        internal void Bind(int i)
        {
            if (i < 0 || i >= Holders.Count) return;
            Holders[i].AdapterPosition = i;
            adapter.OnBindViewHolder(Holders[i], i);
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Observers = new List<RecyclerView>();
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual void OnViewRecycled(Java.Lang.Object holder) { }
            public void NotifyDataSetChanged() { foreach (var r in Observers.ToList()) r.Rebuild(); }
            /// <summary>
            /// Rebinds at once, while the real adapter leaves the rebind to the next layout pass.
            /// </summary>
            public void NotifyItemChanged(int position) { foreach (var r in Observers.ToList()) r.Bind(position); }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(Android.Views.View itemView) { ItemView = itemView; }
            public Android.Views.View ItemView { get; }
            public int AdapterPosition { get; internal set; } = -1;
        }

        public abstract class LayoutManager : Java.Lang.Object { }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { }
    }
}

namespace Android.Support.Design.Widget
{
    public class TabLayout : ViewGroup
    {
        internal readonly List<Tab> Tabs = new List<Tab>();
        internal V4.View.ViewPager Pager;

        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public Tab GetTabAt(int index) { return index >= 0 && index < Tabs.Count ? Tabs[index] : null; }
        public int SelectedTabPosition => Pager?.CurrentItem ?? 0;

        /// <summary>
        /// Only builds tabs from the page titles, while the real TabLayout also moves the selected
        /// tab when the page changes and switches pages when a tab is tapped.
        /// </summary>
        public void SetupWithViewPager(V4.View.ViewPager viewPager)
        {
            Pager = viewPager;
            viewPager.AdapterObservers.Add(Populate);
            Populate();
        }

        void Populate()
        {
            Tabs.Clear();
            var a = Pager.Adapter;
            for (var i = 0; a != null && i < a.Count; i++) Tabs.Add(new Tab { Text = a.GetPageTitleFormatted(i)?.ToString() });
        }

        public sealed class Tab : Java.Lang.Object
        {
            public string Text { get; set; }
            public Tab SetText(string text) { Text = text; return this; }
        }
    }

    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2, LengthShort = -1, LengthLong = 0;
        internal static Snackbar Current;
        internal string Text, ActionText;
        internal Android.Views.View View;
        Action<Android.Views.View> action;

        /// <summary>
        /// The duration is ignored, so a shown snackbar stays Current until Dismiss, a click on its
        /// action, or another Show. The real one hides itself after LengthShort or LengthLong.
        /// </summary>
        public static Snackbar Make(Android.Views.View view, string text, int duration) { return new Snackbar { View = view, Text = text }; }
        public Snackbar SetAction(string text, Action<Android.Views.View> listener) { ActionText = text; action = listener; return this; }
        public Snackbar SetText(string message) { Text = message; return this; }
        public void Show() { Current = this; }
        public void Dismiss() { if (Current == this) Current = null; }
        internal void Click() { action?.Invoke(View); Dismiss(); }
    }

    public class TextInputLayout : LinearLayout
    {
        string error;
        bool errorEnabled;
        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public string Hint { get; set; }
        public bool HintAnimationEnabled { get; set; } = true;
        public bool ErrorEnabled { get => errorEnabled; set { errorEnabled = value; if (!value) error = null; } }
        public string Error { get => error; set { if (!string.IsNullOrEmpty(value)) errorEnabled = true; error = value; } }
    }

    public class FloatingActionButton : ImageView
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }
}
