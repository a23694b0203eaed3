/*
 * Shows pitch and rental-stay offers in a RecyclerView, loaded from the local database and
 * narrowed by the global universe and category keys and an optional search text. When the view is
 * created, a background task loads the view models and sets a pictogram for each type. Back on the
 * UI thread, that task hides the progress bar and attaches the adapter, which also makes the
 * options menu visible. Pull-to-refresh, search submit or clear, and resuming with the rebuild
 * flag set all reload through loadViewModel and populateListOffers, then copy the result into the
 * adapter's own list. Sibling fragments are reached through the parent OfferFragment's adapter at
 * fixed positions 1 (pitches) and 2 (rental stays).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Pelnerex.Activities;
using Pelnerex.Adapters;
using Pelnerex.Models;
using AppsCydeLia.Db;
using AppsCydeLia.ModelsExternes;
using Com.Bumptech.Glide;
using static Android.Support.V7.Widget.SearchView;
using AlertDialog = Android.App.AlertDialog;
using SearchView = Android.Support.V7.Widget.SearchView;
namespace Pelnerex.Fragments
{
    public class AllOfferFragment : Android.Support.V4.App.Fragment
    {
        private RecyclerView                                                    recyclerView;
        /// <summary>
        /// Replaced as a whole on every reload; OnItemClick indexes it by adapter position, so it
        /// has to hold the same items, in the same order, as the adapter's list.
        /// </summary>
        public  List<OfferViewModel>                                            listOffers;
        private DBSqlite                                                        db;
        /// <summary>
        /// Filled only by newInstance, so a fragment built with the plain constructor has this as
        /// null.
        /// </summary>
        private List<AppsCydeLia.Db.DBSqlite.TypeArticle>                    lstTypesArticles;
        public Pelnerex.Adapters.OfferListAdapter                             adapter;
        private ProgressBar                                                     progressBar;
        private IMenu                                                           menu;
        private OfferFragment                                                   offerFrag;

        private SearchView                                                      searchView;

        public SwipeRefreshLayout SwipeRefreshLayout { get; set; }

        public AllOfferFragment() : base() { }

        /// <summary>
        /// Sets the article types to PITCH then RENTAL_STAY and takes the shared database instance;
        /// if GetInstance throws, db stays null and the fragment is returned anyway.
        /// </summary>
        public static AllOfferFragment newInstance()
        {
            var fragment = new AllOfferFragment();
            fragment.lstTypesArticles = new List<DBSqlite.TypeArticle>();
            fragment.lstTypesArticles.Clear();
            fragment.lstTypesArticles.Add(DBSqlite.TypeArticle.PITCH);
            fragment.lstTypesArticles.Add(DBSqlite.TypeArticle.RENTAL_STAY);
            try
            {
                fragment.db = AppsCydeLia.Db.DBSqlite.GetInstance();
            }
            catch (Exception)
            {
            }
            return fragment;
        }

        /// <summary>
        /// Empty global key lists are passed as null. For example, with no universe selected and
        /// two categories chosen, universes go as null and categories as the two keys. Callers pass
        /// a search only when it has at least three characters.
        /// </summary>
        public List<OfferViewModel> loadViewModel(string search = null)
        {
            return db.GetListeOfferViewModel(lstTypesArticles, Globals.OfferUniverseKeys.Count > 0 ? Globals.OfferUniverseKeys : null,
                                             Globals.OfferCategoryKeys.Count > 0 ? Globals.OfferCategoryKeys : null, search).lstOfferViewModel;
        }

        /// <summary>
        /// The count is read once before the loop. Types other than the two handled here keep
        /// whatever Picto they already had.
        /// </summary>
        private void populateListOffers()
        {
            for (int count = listOffers.Count, i = 0; i < count; ++i)
                switch (listOffers[i].Type)
                {
                    case (int) DBSqlite.TypeArticle.PITCH:      listOffers[i].Picto = Resource.Drawable.campsite_offer;         break;
                    case (int) DBSqlite.TypeArticle.RENTAL_STAY:listOffers[i].Picto = Resource.Drawable.meuble_offer;           break;
                }
        }

        /// <summary>
        /// Does nothing once the fragment is detached, for example when the load finishes after the
        /// user has left. InvalidateOptionsMenu re-runs OnPrepareOptionsMenu, which shows the menu
        /// items only once adapter is non-null.
        /// </summary>
        private void SetAdapter()
        {
            if (this.Activity != null)
            {
                this.adapter = new Pelnerex.Adapters.OfferListAdapter(this.Activity, listOffers);
                this.adapter.ItemClick += this.OnItemClick;
                this.recyclerView.SetAdapter(adapter);
                Activity.InvalidateOptionsMenu();
            }
        }

        /// <summary>
        /// Pull-to-refresh task that drives the spinners of this fragment and of both sibling tabs
        /// together, then rebuilds all three lists.
        /// </summary>
        private class RefreshTask : AsyncTask
        {
            private OfferFragment                   offerFragment;
            private AllOfferFragment                allOfferFragment;
            private PitchOfferFragment              pitchOfferFragment;
            private RentalStayOfferFragment         rentalStayOfferFragment;

            public RefreshTask(AllOfferFragment allOfferFragment)
            {
                this.allOfferFragment = allOfferFragment;
            }

            protected override void OnPreExecute()
            {
                base.OnPreExecute();

                // Expects the parent to be OfferFragment and its pager to have registered the
                // pitch and rental-stay fragments at indexes 1 and 2.
                offerFragment = allOfferFragment.ParentFragment as OfferFragment;
                pitchOfferFragment = offerFragment.Adapter.RegisteredFragments[1] as PitchOfferFragment;
                rentalStayOfferFragment = offerFragment.Adapter.RegisteredFragments[2] as RentalStayOfferFragment;
                pitchOfferFragment.SwipeRefreshLayout.Refreshing = true;
                rentalStayOfferFragment.SwipeRefreshLayout.Refreshing = true;
            }

            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                // Waits three seconds off the UI thread and returns 1, which sends OnPostExecute
                // into the rebuild branch.
                System.Threading.Thread.Sleep(3000);
                return 1;
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);
                // A negative result shows the sync error dialog, a positive one rebuilds the three
                // lists, and zero only stops the spinners.
                if ((int)result < 0)
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(allOfferFragment.Activity, Resource.Style.AlertDialogStyleConnexion);
                    builder.SetTitle(I18NPortable.I18N.Current["Error.SynchroTitle"]);
                    builder.SetMessage(I18NPortable.I18N.Current["Error.SynchroText"]);
                    builder.SetPositiveButton(I18NPortable.I18N.Current["Error.SynchroButton"], delegate (object s, DialogClickEventArgs v)
                    {
                    });
                    builder.Show();
                }
                else if ((int)result > 0)
                {
                    pitchOfferFragment.RebuildList();
                    rentalStayOfferFragment.RebuildList();
                    allOfferFragment.RebuildList();
                }

                // Runs whatever the result was, so no tab keeps spinning.
                pitchOfferFragment.SwipeRefreshLayout.Refreshing = false;
                rentalStayOfferFragment.SwipeRefreshLayout.Refreshing = false;
                allOfferFragment.SwipeRefreshLayout.Refreshing = false;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Needed for Android to call OnCreateOptionsMenu and OnPrepareOptionsMenu on this
            // fragment.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container
                                        , Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.FragmentListOffer, container, false);

            SwipeRefreshLayout          = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayoutOffer);
            recyclerView                = view.FindViewById<RecyclerView>      (Resource.Id.recyclerOfferView);

            SwipeRefreshLayout.SetColorSchemeResources(
                            Android.Resource.Color.HoloBlueBright, Android.Resource.Color.HoloGreenLight, 
                            Android.Resource.Color.HoloOrangeLight, Android.Resource.Color.HoloRedLight);

            // A new task is created for each pull because an AsyncTask instance can be executed
            // only once.
            SwipeRefreshLayout.Refresh += (sender, args) => { new RefreshTask(this).Execute(); };

            recyclerView.HasFixedSize = true;
            RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(Activity);
            recyclerView.SetLayoutManager(layoutManager);

            progressBar     = view.FindViewById<ProgressBar>(Resource.Id.progressOfferListBar);
            // Stays visible until AsyncHttpTask.OnPostExecute hides it.
            progressBar.Visibility = ViewStates.Visible;

            new AsyncHttpTask(this).Execute();
            return view;
        }

        /// <summary>
        /// Initial load: the query and pictogram assignment run in the background, and the progress
        /// bar and adapter are handled afterwards on the UI thread.
        /// </summary>
        private class AsyncHttpTask : AsyncTask
        {
            private AllOfferFragment allOfferFrag;
            public AsyncHttpTask(AllOfferFragment allOfferFrag)
            {
                this.allOfferFrag = allOfferFrag;
            }          

            protected override void OnPreExecute()
            {
                base.OnPreExecute();
            }

            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                if (allOfferFrag != null)
                {
                    // Runs on a worker thread and only writes fields on the fragment; no view is
                    // touched until OnPostExecute.
                    allOfferFrag.listOffers = allOfferFrag.loadViewModel();
                    allOfferFrag.populateListOffers();
                }
                return null;
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);
                if (allOfferFrag != null)
                {
                    allOfferFrag.progressBar.Visibility = ViewStates.Gone;
                    allOfferFrag.SetAdapter();
                }
            }
        }

        /// <summary>
        /// The parent is looked up here rather than at creation because OnItemClick and the
        /// snackbar calls below need it once the fragment is attached.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            offerFrag = ParentFragment as OfferFragment;
            // Rebuilds only when both the On and Rebuild bits are set. Rebuild is then cleared,
            // and if On alone remains the flags go back to Aucun. For example, On|Rebuild leads to
            // a rebuild and ends as Aucun, while any other bits set alongside them are kept.
            if ((Globals.RebuildOffers & (Globals.FilterFlags.On | Globals.FilterFlags.Rebuild)) == (Globals.FilterFlags.On | Globals.FilterFlags.Rebuild))
            {
                RebuildList();
                Globals.RebuildOffers &= ~Globals.FilterFlags.Rebuild;
                if (Globals.RebuildOffers == Globals.FilterFlags.On)
                    Globals.RebuildOffers = Globals.FilterFlags.Aucun;
            }
            // The snackbar stays shown while any universe or category key is active.
            if (Globals.OfferUniverseKeys.Count > 0 || Globals.OfferCategoryKeys.Count > 0)
                offerFrag.ShowSnackBar();
            else
                offerFrag.HideSnackBar();
        }

        /// <summary>
        /// Reapplies the current search only if the box holds three or more characters, the same
        /// minimum the submit handler enforces. Before the adapter exists, only listOffers is
        /// replaced.
        /// </summary>
        public void RebuildList()
        {
            var bSearchView = this.searchView != null && this.searchView.Query.Length >= 3;
            listOffers = loadViewModel(bSearchView ? this.searchView.Query : null);
            populateListOffers();
            if (adapter != null)
            {
                // The adapter's list is refilled in place rather than swapped, so the adapter
                // keeps its reference and NotifyDataSetChanged redraws from it.
                adapter.GetListOffers().Clear();
                adapter.GetListOffers().AddRange(listOffers);
                adapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Field-by-field comparison; string fields use C# value equality with !=, and the first
        /// mismatch returns false.
        /// </summary>
        private bool areEquals(OfferViewModel offer1, OfferViewModel offer2)
        {
            if (offer1.Id        != offer2.Id      )   return false;
            if (offer1.Picto     != offer2.Picto   )   return false;
            if (offer1.Store     != offer2.Store   )   return false;
            if (offer1.Summary   != offer2.Summary )   return false;
            if (offer1.Text      != offer2.Text    )   return false;
            if (offer1.Title     != offer2.Title   )   return false;
            if (offer1.Type      != offer2.Type    )   return false;
            if (offer1.UriMedia  != offer2.UriMedia)   return false;
            if (offer1.bToRead   != offer2.bToRead)    return false;
            return true;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            // Keeps the menu; the search view found below is later read by RebuildList and the map
            // action.
            this.menu = menu;
            inflater.Inflate(Resource.Menu.search_menu, menu);
            menu.FindItem(Resource.Id.action_search)        .SetTitle(I18NPortable.I18N.Current["Menu.Search"]);
            menu.FindItem(Resource.Id.action_localisation)  .SetTitle(I18NPortable.I18N.Current["Menu.Localization"]);
            menu.FindItem(Resource.Id.action_filter)        .SetTitle(I18NPortable.I18N.Current["Menu.Filter"]);

            // Associate searchable configuration with the SearchView
            SearchManager searchMng = (SearchManager)this.Activity.GetSystemService(Context.SearchService);

            searchView = menu.FindItem(Resource.Id.action_search).ActionView as SearchView;
            searchView.SetSearchableInfo(searchMng.GetSearchableInfo(Activity.ComponentName));
            searchView.QueryHint = I18NPortable.I18N.Current["Offers.SearchViewHint"];
            // Captured by both handlers: it holds the last submitted query, so clearing the box
            // reloads the full list only when a search had been applied.
            string currentSearch = string.Empty;
            searchView.QueryTextChange += (s, e) =>
            {
                // Typing does not search; only an emptied box triggers a reload, and only after a
                // submitted search.
                if (string.IsNullOrEmpty(e.NewText))
                {
                    if (!string.IsNullOrEmpty(currentSearch))
                    {
                        currentSearch = string.Empty;
                        listOffers = loadViewModel();
                        populateListOffers();
                        adapter.GetListOffers().Clear();
                        adapter.GetListOffers().AddRange(listOffers);
                        adapter.NotifyDataSetChanged();
                    }
                }
            };
            searchView.QueryTextSubmit += (s, e) =>
            {
                // Queries shorter than three characters leave the list unchanged and show a dialog
                // instead. For example, "ab" gets the dialog, while "abc" is searched.
                if (e.Query.Length >= 3)
                {
                    currentSearch = e.Query.ToString();
                    listOffers = loadViewModel(e.Query);
                    populateListOffers();
                    adapter.GetListOffers().Clear();
                    adapter.GetListOffers().AddRange(listOffers);
                    adapter.NotifyDataSetChanged();

                    InputMethodManager imm = (InputMethodManager)this.Activity.GetSystemService(Context.InputMethodService);
                    // Closes the soft keyboard using the window token of the view that currently
                    // has focus.
                    imm.HideSoftInputFromWindow(this.Activity.CurrentFocus.WindowToken, HideSoftInputFlags.None);
                }
                else
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(this.Activity, Resource.Style.AlertDialogStyleConnexion);
                    builder.SetIcon(Resource.Drawable.main_logo_35dp);
                    builder.SetTitle(I18NPortable.I18N.Current["Offers.SearchViewMinCharTitle"]);
                    builder.SetMessage(I18NPortable.I18N.Current["Offers.SearchViewMincharText"]);
                    builder.SetPositiveButton(I18NPortable.I18N.Current["Offers.SearchViewMincharButton"], delegate (object se, DialogClickEventArgs ev)
                    {
                    });
                    builder.Show();
                }
            };
        }




        /// <summary>
        /// Hides every item while the drawer is open or before the adapter is set. This expects the
        /// host to be MainActivity.
        /// </summary>
        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            var mainActivity = this.Activity as Pelnerex.Activities.MainActivity;
            bool visible = !mainActivity.drawerLayout.IsDrawerVisible(mainActivity.drawerListView) && this.adapter != null;
            for (int i = 0; i < menu.Size(); ++i)
                menu.GetItem(i).SetVisible(visible);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Passes the map screen the article types as a JSON string, the "Offer" marker,
                // and the current search if it has three or more characters, otherwise null.
                case Resource.Id.action_localisation     : { 
                                                                Intent intent = new Intent(Activity, typeof(MapActivity));
                                                                System.Runtime.Serialization.Json.DataContractJsonSerializer js = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(List<DBSqlite.TypeArticle>));
                                                                using (MemoryStream ms = new MemoryStream())
                                                                {
                                                                    var bSearchView = this.searchView != null && this.searchView.Query.Length >= 3;
                                                                    js.WriteObject(ms, this.lstTypesArticles);
                                                                    intent.PutExtra("ListeTypeArticle", Encoding.Default.GetString(ms.ToArray()));
                                                                    intent.PutExtra("Type", "Offer");
                                                                    intent.PutExtra("Search", bSearchView ? this.searchView.Query : null);
                                                                }
                                                                StartActivity(intent);
                                                            } break;
                case Resource.Id.action_filter          :   StartActivity(new Intent(Activity, typeof(FilterOfferActivity))); break;
            }
            // The base handler is called for every item, including the two handled above.
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Opens the offer's detail by Id, then marks it read both here and in the sibling tab that
        /// lists the same offer, so the two views agree.
        /// </summary>
        public void OnItemClick(object sender, int position)
        {
            Intent intent = new Intent(Activity, typeof(OfferActivity));
            intent.PutExtra("ArticleCydeLiaCle", this.listOffers[position].Id);
            intent.PutExtra("Prev", "Offer");
            StartActivity(intent);
            // The read flag is set on the adapter's item and only that row is redrawn.
            adapter.GetListOffers()[position].bToRead = false;
            adapter.NotifyItemChanged(position);

            if (adapter.GetListOffers()[position].Type == (int)DBSqlite.TypeArticle.RENTAL_STAY)
            {
                var rentalStayOfferFragment = offerFrag.Adapter.RegisteredFragments[2] as RentalStayOfferFragment;
                // Scans the whole sibling list, so every entry with the same Id is marked read,
                // not just the first.
                for (int i = 0; i < rentalStayOfferFragment.listStays.Count; ++i)
                    if (rentalStayOfferFragment.listStays[i].Id == adapter.GetListOffers()[position].Id)
                    {
                        rentalStayOfferFragment.adapter.GetListOffers()[i].bToRead = false;
                        rentalStayOfferFragment.adapter.NotifyItemChanged(i);
                    }
            }
            else if (adapter.GetListOffers()[position].Type == (int)DBSqlite.TypeArticle.PITCH)
            {
                // Pitch offers are synced in the fragment registered at index 1, matching the
                // position used by RefreshTask.
                var pitchOfferFragment = offerFrag.Adapter.RegisteredFragments[1] as PitchOfferFragment;
                for (int i = 0; i < pitchOfferFragment.listPitches.Count; ++i)
                    if (pitchOfferFragment.listPitches[i].Id == adapter.GetListOffers()[position].Id)
                    {
                        pitchOfferFragment.adapter.GetListOffers()[i].bToRead = false;
                        pitchOfferFragment.adapter.NotifyItemChanged(i);
                    }
            }
        }
    }
}
