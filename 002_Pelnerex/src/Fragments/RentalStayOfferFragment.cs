/*
 * Shows the rental-stay offers as one tab inside a parent OfferFragment, reading them from the
 * local SQLite store through DBSqlite. OnCreateView starts AsyncHttpTask, which loads the list and
 * then creates the adapter, and it wires pull-to-refresh to RefreshTask, which rebuilds this tab
 * and its two sibling tabs. RebuildList, the search box events and OnResume all reload through
 * loadViewModel and populateListOffers, and they push changes into the adapter's own list only
 * when areEquals finds a difference. Global filter keys and the RebuildOffers flags in Globals
 * decide what is loaded and when a reload is forced.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Pelnerex.Activities;
using Pelnerex.Adapters;
using Pelnerex.Models;
using AppsCydeLia.Db;
using AppsCydeLia.ModelsExternes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using I18NPortable;

namespace Pelnerex.Fragments
{
    /// <summary>
    /// A fragment tab that lists offers of the rental-stay article type, with search, map and
    /// filter menu actions.
    /// </summary>
    public class RentalStayOfferFragment : Android.Support.V4.App.Fragment
    {
        // MEMBERS
        private RecyclerView recyclerView;

        public Android.Support.V4.Widget.SwipeRefreshLayout SwipeRefreshLayout { get; set; }

        /// <summary>
        /// Replaced by every load, so after the first load it may not be the same list instance the
        /// adapter holds.
        /// </summary>
        public List<OfferViewModel> listStays;

        private DBSqlite db;

        /// <summary>
        /// Filled only by newInstance, with the single HebergementLocation type; it is passed to
        /// every query and serialized for the map screen.
        /// </summary>
        private List<DBSqlite.TypeArticle> lstTypesArticles;

        /// <summary>
        /// Stays null until AsyncHttpTask finishes, and OnPrepareOptionsMenu keeps the menu hidden
        /// while it is null.
        /// </summary>
        public OfferListAdapter adapter;

        private ProgressBar progressBar;

        /// <summary>
        /// Set in OnResume; OnItemClick reaches the sibling AllOfferFragment through it.
        /// </summary>
        private OfferFragment offerFrag;

        /// <summary>
        /// Assigned in OnCreateOptionsMenu; until then RebuildList and the map action treat the
        /// search as absent.
        /// </summary>
        private Android.Support.V7.Widget.SearchView searchView;
        
        public RentalStayOfferFragment() { }

        /// <summary>
        /// Creates the fragment and sets its article-type list and database handle, which the
        /// parameterless constructor leaves unset.
        /// </summary>
        public static RentalStayOfferFragment newInstance()
        {
            var fragment = new RentalStayOfferFragment();
            fragment.lstTypesArticles = new List<DBSqlite.TypeArticle>();
            fragment.lstTypesArticles.Clear();
            fragment.lstTypesArticles.Add(DBSqlite.TypeArticle.HebergementLocation);
            try
            {
                fragment.db = DBSqlite.GetInstance();
            }
            catch (Exception e) { }
            return fragment;
        }

        /// <summary>
        /// Queries offers of this tab's article types; an empty global universe or category key
        /// collection is passed as null. For example, with no filter set, both key arguments are
        /// null and only the type and search narrow the result.
        /// </summary>
        public List<OfferViewModel> loadViewModel(string search = null)
        {
            return db.GetListeOfferViewModel(
                lstTypesArticles,
                Globals.OfferUniverseKeys.Count > 0 ? Globals.OfferUniverseKeys : null,
                Globals.OfferCategoryKeys.Count > 0 ? Globals.OfferCategoryKeys : null,
                search,
                null
            ).lstOfferViewModel;
        }

        /// <summary>
        /// Sets the home icon on every loaded item; it must follow each load because areEquals also
        /// compares Picto.
        /// </summary>
        void populateListOffers()
        {
            var count = listStays.Count;
            for (var i = 0; i < count; i++)
            {
                listStays[i].Picto = Resource.Mipmap.Icon_Home;
            }
        }

        // Create adpter
        void SetAdapter()
        {
            if (Activity != null)
            {
                // Builds the adapter from the current listStays. Invalidating the menu afterwards
                // lets OnPrepareOptionsMenu show the items now that an adapter exists.
                adapter = new OfferListAdapter(Activity, listStays, false);
                adapter.ItemClick += OnItemClick;
                recyclerView.SetAdapter(adapter);
                Activity.InvalidateOptionsMenu();
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Required so this fragment's OnCreateOptionsMenu and OnPrepareOptionsMenu are called.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // retour de la création de la vue
            var view = inflater.Inflate(Resource.Layout.RefreshLayout, container, false);

            //Get parts of layout for use down the code
            SwipeRefreshLayout = view.FindViewById<Android.Support.V4.Widget.SwipeRefreshLayout>(Resource.Id.SwipeRefreshLayout);
            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.vRecyclerView);

            SwipeRefreshLayout.SetColorSchemeResources(
                Android.Resource.Color.HoloBlueBright,
                Android.Resource.Color.HoloGreenLight,
                Android.Resource.Color.HoloOrangeDark,
                Android.Resource.Color.HoloRedLight);

            SwipeRefreshLayout.Refresh += delegate (object sender, EventArgs args)
            {
                // A new task per swipe, since each AsyncTask instance can run only once.
                new RefreshTask(this).Execute();
            };

            recyclerView.HasFixedSize = true;
            
            var layoutManager = new LinearLayoutManager(Activity);
            recyclerView.SetLayoutManager(layoutManager);

            progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
            // Stays visible until AsyncHttpTask.OnPostExecute hides it and installs the adapter.
            progressBar.Visibility = ViewStates.Visible;
            new AsyncHttpTask(this).Execute();

            return view;
        }

        /// <summary>
        /// Async task for refresh list 
        /// </summary>
        class RefreshTask : AsyncTask
        {
            private OfferFragment offerFragment;

            private AllOfferFragment allOfferFragment;

            private PitchOfferFragment pitchOfferFragment;

            private RentalStayOfferFragment rentalStayOfferFragment;

            public RefreshTask(RentalStayOfferFragment rentalStayOfferFragment)
            {
                this.rentalStayOfferFragment = rentalStayOfferFragment;
            }

            protected override void OnPreExecute()
            {
                offerFragment = rentalStayOfferFragment.ParentFragment as OfferFragment;
                // Assumes the parent's registered fragments hold the all-offers tab at index 0 and
                // the pitch tab at index 1.
                allOfferFragment = offerFragment.Adapter.RegisteredFragments[0] as AllOfferFragment;
                pitchOfferFragment = offerFragment.Adapter.RegisteredFragments[1] as PitchOfferFragment;
                // Only the sibling spinners are set here; the swipe gesture has already started
                // this tab's own spinner.
                allOfferFragment.SwipeRefreshLayout.Refreshing = true;
                pitchOfferFragment.SwipeRefreshLayout.Refreshing = true;
                base.OnPreExecute();
            }

            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                Thread.Sleep(3000);
                // The positive result sends OnPostExecute down the rebuild branch.
                return 1;
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);

                // A negative result shows the synchronisation error dialog, a positive one
                // rebuilds the lists, and zero does neither; the spinners on all three tabs stop
                // in every case.
                if (((int)result) < 0)
                {
                    var dialog = new Android.App.AlertDialog.Builder(rentalStayOfferFragment.Activity, Resource.Style.CustomAlertDialog);
                    dialog.SetTitle(I18N.Current["Error.SynchroTitle"]);
                    dialog.SetMessage(I18N.Current["Error.SynchroText"]);
                    dialog.SetPositiveButton(I18N.Current["Error.SynchroButton"], delegate (object s, DialogClickEventArgs v) { });
                    dialog.Show();
                }
                else if (((int)result) > 0)
                {
                    allOfferFragment.RebuildList();
                    pitchOfferFragment.RebuildList();
                    rentalStayOfferFragment.RebuildList();
                }

                allOfferFragment.SwipeRefreshLayout.Refreshing = false;
                pitchOfferFragment.SwipeRefreshLayout.Refreshing = false;
                rentalStayOfferFragment.SwipeRefreshLayout.Refreshing = false;
            }
        }

        /// <summary>
        /// Performs the first load of the offers off the UI thread and then, on the UI thread,
        /// hides the progress bar and attaches the adapter.
        /// </summary>
        class AsyncHttpTask : AsyncTask
        {
            private RentalStayOfferFragment rentalStayOfferFragment;

            public AsyncHttpTask(RentalStayOfferFragment rentalStayOfferFragment)
            {
                this.rentalStayOfferFragment = rentalStayOfferFragment;
            }

            protected override void OnPreExecute()
            {
                base.OnPreExecute();
            }

            // récupération de la liste des offers
            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                if (rentalStayOfferFragment.listStays != null)
                {
                    rentalStayOfferFragment.listStays.Clear();
                }
                // Loads with no search text, since the search view does not exist yet on the first
                // load.
                rentalStayOfferFragment.listStays = rentalStayOfferFragment.loadViewModel();
                rentalStayOfferFragment.populateListOffers();
                return null;
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);

                rentalStayOfferFragment.progressBar.Visibility = ViewStates.Gone;
                rentalStayOfferFragment.SetAdapter();
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Refreshed on each resume so that OnItemClick and the snack bar calls use the current
            // parent.
            offerFrag = ParentFragment as OfferFragment;
            //Reload when Filter

            if ((Globals.RebuildOffers & (Globals.FilterFlags.On | Globals.FilterFlags.OnOff))
                                       == (Globals.FilterFlags.On | Globals.FilterFlags.OnOff))
            {
                RebuildList();
                Globals.RebuildOffers &= ~Globals.FilterFlags.OnOff;
                if (Globals.RebuildOffers == Globals.FilterFlags.On)
                    Globals.RebuildOffers = Globals.FilterFlags.Aucun;
            }
            // The snack bar is shown whenever any universe or category filter key is active, and
            // hidden otherwise.
            if (Globals.OfferUniverseKeys.Count > 0 || Globals.OfferCategoryKeys.Count > 0)
                offerFrag.ShowSnackBar();
            else
                offerFrag.HideSnackBar();
        }

        /// <summary>
        /// Reloads the list using the current search text when it has at least three characters,
        /// and no search text otherwise. It updates the adapter in place, or does nothing to it
        /// when there is no adapter yet.
        /// </summary>
        public void RebuildList()
        {
            var bSearchViewCanBeUsed = false;
            if (searchView != null && searchView.Query.Length >= 3)
                bSearchViewCanBeUsed = true;

            listStays = loadViewModel(bSearchViewCanBeUsed ? searchView.Query : null);
            populateListOffers();

            if (adapter != null && !areEquals(adapter.GetListOffers(), listStays))
            {
                // The adapter's own list is cleared and refilled, rather than replaced, before the
                // change is reported.
                adapter.GetListOffers().Clear();
                adapter.GetListOffers().AddRange(listStays);
                adapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Two lists are equal when they have the same length and, at each index, the same values
        /// for all eight displayed fields, so the same items in another order count as different.
        /// Two empty lists are equal.
        /// </summary>
        private bool areEquals(List<OfferViewModel> list1, List<OfferViewModel> list2)
        {
            if (list1.Count == list2.Count)
            {
                var count = list1.Count;
                for (var i = 0; i < count; i++)
                {
                    if (list1[i].Id != list2[i].Id)
                        return false;
                    if (list1[i].Picto != list2[i].Picto)
                        return false;
                    if (list1[i].Store != list2[i].Store)
                        return false;
                    if (list1[i].Summary != list2[i].Summary)
                        return false;
                    if (list1[i].Text != list2[i].Text)
                        return false;
                    if (list1[i].Title != list2[i].Title)
                        return false;
                    if (list1[i].Type != list2[i].Type)
                        return false;
                    if (list1[i].UriMedia != list2[i].UriMedia)
                        return false;
                }
            }
            else return false;
            return true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.menu_filter_map_search, menu);
            base.OnCreateOptionsMenu(menu, inflater);

            menu.FindItem(Resource.Id.action_search)
                .SetTitle(I18N.Current["Menu.Search"]);

            menu.FindItem(Resource.Id.action_map)
                .SetTitle(I18N.Current["Menu.Localization"]);

            menu.FindItem(Resource.Id.action_filter)
                .SetTitle(I18N.Current["Menu.Filter"]);

            // The search view comes from the menu item's action view, so it is only available
            // after the menu has been inflated.
            searchView = menu.FindItem(Resource.Id.action_search).ActionView as Android.Support.V7.Widget.SearchView;
            SearchManager searchManager = (SearchManager)Activity.GetSystemService(Context.SearchService);
            searchView.SetSearchableInfo(searchManager.GetSearchableInfo(Activity.ComponentName));
            searchView.QueryHint = I18N.Current["Offers.SearchViewHint"];

            // Captured by both handlers below; it holds the last submitted query, so clearing the
            // box triggers a reload only when a search had been applied.
            string currentSearch = string.Empty;
            searchView.QueryTextChange += (s, e) =>
            {
                // Ignores text that is still being typed; only emptying the box restores the
                // unsearched list.
                if (string.IsNullOrEmpty(e.NewText))
                {
                    if (!string.IsNullOrEmpty(currentSearch))
                    {
                        currentSearch = string.Empty;
                        listStays = loadViewModel();
                        populateListOffers();

                        if (!areEquals(adapter.GetListOffers(), listStays))
                        {
                            adapter.GetListOffers().Clear();
                            adapter.GetListOffers().AddRange(listStays);
                            adapter.NotifyDataSetChanged();
                        }
                    }
                }
            };

            // Event : list filter
            searchView.QueryTextSubmit += (s, e) =>
            {
                // Queries shorter than three characters are rejected with a dialog, which matches
                // the three-character rule in RebuildList and the map action. For example, "ab"
                // shows the dialog and "abc" runs the search.
                if (e.Query.Length >= 3)
                {
                    currentSearch = e.Query.ToString();
                    listStays = loadViewModel(currentSearch);
                    populateListOffers();

                    if (!areEquals(adapter.GetListOffers(), listStays))
                    {
                        adapter.GetListOffers().Clear();
                        adapter.GetListOffers().AddRange(listStays);
                        adapter.NotifyDataSetChanged();
                    }

                    var imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                    // Hides the keyboard after a search has been applied.
                    imm.HideSoftInputFromWindow(Activity.CurrentFocus.WindowToken, HideSoftInputFlags.None);
                }
                else
                {
                    Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(Activity, Resource.Style.CustomAlertDialog);
                    dialog.SetIcon(Resource.Drawable.iconDefault);
                    dialog.SetTitle(I18N.Current["Offers.SearchViewMinCharTitle"]);
                    dialog.SetMessage(I18N.Current["Offers.SearchViewMincharText"]);
                    dialog.SetPositiveButton(I18N.Current["Offers.SearchViewMincharButton"], delegate (object se, Android.Content.DialogClickEventArgs ev) { });
                    dialog.Show();
                }
            };
        }

        /// <summary>
        /// Hides every menu item while the navigation drawer is open or before the adapter exists,
        /// and shows them all otherwise.
        /// </summary>
        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            MainActivity mainActivity = Activity as MainActivity;

            var bIsMenuOpen = mainActivity.drawerLayout.IsDrawerVisible(mainActivity.drawerListView);
            var bAreOffersVisible = adapter != null;
            var bVisible = !bIsMenuOpen && bAreOffersVisible;

            for (int i = 0; i < menu.Size(); i++)
            {
                menu.GetItem(i).SetVisible(bVisible);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_map:
                    var intent = new Intent(Activity, typeof(MapActivity));
                    // The map screen receives the article types as a JSON string, the "Offer"
                    // context, and the search text only when it has at least three characters.
                    DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(List<DBSqlite.TypeArticle>));
                    using (var ms = new MemoryStream())
                    {
                        var bSearchViewCanBeUsed = false;
                        if (searchView != null && searchView.Query.Length >= 3)
                            bSearchViewCanBeUsed = true;

                        js.WriteObject(ms, lstTypesArticles);
                        intent.PutExtra("ListeTypeArticle", Encoding.Default.GetString(ms.ToArray()));
                        intent.PutExtra("Type", "Offer");
                        intent.PutExtra("Search", bSearchViewCanBeUsed ? searchView.Query : null);
                    }
                    StartActivity(intent);
                    break;
                case Resource.Id.action_filter:
                    StartActivity(new Intent(Activity, typeof(FilterOfferActivity)));
                    break;
            }
            // Both handled actions, and any other item, still fall through to the base
            // implementation.
            return base.OnOptionsItemSelected(item);
        }

        public void OnItemClick(object sender, int position)
        {
            // On affiche l'article
            var intent = new Intent(Activity, typeof(OfferActivity));
            // The Id is read from listStays, while the read flag below is cleared in the adapter's
            // list at the same position.
            intent.PutExtra("ArticleCydeLiaCle", listStays[position].Id);
            intent.PutExtra("Prev", "Offer");
            StartActivity(intent);
            // Sélectionner l'item cliqué
            adapter.GetListOffers()[position].bToRead = false;
            adapter.NotifyItemChanged(position);

            // Mirrors the read state in the all-offers tab by matching on Id, since the same offer
            // can sit at a different position in that list.
            var frag = offerFrag.Adapter.RegisteredFragments[0] as AllOfferFragment;
            for (int i = 0; i < frag.listOffers.Count; i++)
            {
                if (frag.listOffers[i].Id == adapter.GetListOffers()[position].Id)
                {
                    frag.adapter.GetListOffers()[i].bToRead = false;
                    frag.adapter.NotifyItemChanged(i);
                }
            }
        }
    }
}
