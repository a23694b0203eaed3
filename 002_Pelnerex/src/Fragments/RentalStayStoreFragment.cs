/*
 * Lists stores with rental/stay articles only, narrowed by the global store universe and category
 * keys and by a search of at least three characters. It is the third tab of a parent StoreFragment
 * and works like AllStoreFragment, with which it shares the RebuildStores flags. AsyncHttpTask
 * loads the list in the background, and a spinner shows meanwhile. Pull-to-refresh also drives the
 * all-stores tab (index 0) and the pitch tab (index 1) through the parent's RegisteredFragments.
 * Read marks set here are copied to those tabs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Pelnerex.Activities;
using Pelnerex.Adapters;
using Pelnerex.Models;
using AppsCydeLia.Db;
using AppsCydeLia.ModelsExternes;
using I18NPortable;
using static Android.Support.V4.Widget.SwipeRefreshLayout;
using static Pelnerex.Models.Globals;
using static AppsCydeLia.Db.DBSqlite;
using SearchView = Android.Support.V7.Widget.SearchView;


//Fragment de consultation de la liste des magasins correspondant à la sélection de façon complète:
//  - type de vente: All, Pitch, Rental, Stay
//  - Univers: si des univers sont sélectionnés
//  - Categorie: si des catégories sont sélectionnés
namespace Pelnerex.Fragments
{
    public class RentalStayStoreFragment : Android.Support.V4.App.Fragment
    {
		//Composants de résolution
        private RecyclerView recyclerView;
        /// <summary>
        /// Public so the other tabs' RefreshTask can switch this spinner on and off.
        /// </summary>
        public SwipeRefreshLayout SwipeRefreshLayout { get; set; }
        /// <summary>
        /// The stores behind the rows. OnItemClick indexes it by row position, so its order must
        /// match the adapter's list.
        /// </summary>
        public List<StoreViewModel> listStores;
        private DBSqlite db;
        /// <summary>
        /// The single article type used in the query and sent as JSON to MapActivity.
        /// </summary>
        private List<TypeArticle> lstTypesArticles;

        /// <summary>
        /// Stays null until AsyncHttpTask finishes. The menu is hidden while it is null, and the
        /// other tabs reach through it to mark rows read.
        /// </summary>
        public StoreListAdapter adapter;
        private ProgressBar progressBar;

        private StoreFragment storeFrag;
        private SearchView searchView;

        public RentalStayStoreFragment() { listStores = new List<StoreViewModel>(); }

        public static RentalStayStoreFragment newInstance() //On renvoie une instance de ce fragment avec les types d'article de location et les informations de la base de données
        {
            // The type list is set only here, so the fragment must come from newInstance; the bare
            // constructor leaves lstTypesArticles null.
            var fragment = new RentalStayStoreFragment();
            fragment.lstTypesArticles = new List<TypeArticle>();
            fragment.lstTypesArticles.Clear();
            fragment.lstTypesArticles.Add(TypeArticle.HebergementLocation);

            // An exception from GetInstance is dropped, leaving db null.
            try
            {
                fragment.db = DBSqlite.GetInstance();
			}
			catch (Exception) { }

			return fragment;
        }

		/// <summary>
		/// Chargement des informations pour la résolution graphique sous forme de modèle pour RecyclerView
		/// </summary>
		/// <param name="search"></param>
		/// <returns></returns>
        public List<StoreViewModel> loadViewModel(string search = null)
        {
            // The same query as the all-stores tab, but only rental/stay types. Empty key lists
            // become null.
            return db.GetListeStoreViewModel(false, lstTypesArticles, null, StoreUniverseKeys.Count > 0 ? StoreUniverseKeys : null, StoreCategoryKeys.Count > 0 ? StoreCategoryKeys : null, search).lstStoreViewModel;
        }


        private void SetAdapter()
        {
            // With no Activity, because the load ended after detachment, no adapter is built.
            if (Activity != null)
            {
                adapter = new StoreListAdapter(Activity, listStores);
                adapter.ItemClick += OnItemClick;
                recyclerView.SetAdapter(adapter);

                // Reruns OnPrepareOptionsMenu so the items hidden while adapter was null are
                // shown.
                Activity.InvalidateOptionsMenu();
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Required for this fragment's menu callbacks to be called.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_recycle_refresh, container, false);

			//Résolutions des vues de type SwipeRefreshLayout et Recycler
            SwipeRefreshLayout = view.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);

			//Définition du composant de raffraichissement
			SwipeRefreshLayout.SetColorSchemeResources(Android.Resource.Color.HoloRedDark, Android.Resource.Color.HoloOrangeDark, Android.Resource.Color.HoloGreenDark, Android.Resource.Color.HoloBlueDark);
			// A pull here starts this tab's RefreshTask, which refreshes all three tabs.
			SwipeRefreshLayout.Refresh += delegate { new RefreshTask(this).Execute(); };

			recyclerView.HasFixedSize = true;

            var layoutManager = new LinearLayoutManager(Activity);
            recyclerView.SetLayoutManager(layoutManager);

			progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBarSpinner);
			// Hidden again in AsyncHttpTask.OnPostExecute.
			progressBar.Visibility = ViewStates.Visible;

            // Each view creation reloads from the database.
            new AsyncHttpTask(this).Execute();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

			// Re-read on each resume for OnItemClick and the snackbar calls.
			storeFrag = ParentFragment as StoreFragment;

            // This tab consumes the OnOff bit, while the all-stores tab consumes Rebuild. Taking
            // the flags as separate bits, On|OnOff alone rebuilds here, clears OnOff, finds On
            // left and resets to Aucun. On|Rebuild|OnOff resumed here first leaves On|Rebuild for
            // the other tab.
            if ((RebuildStores & (FilterFlags.On | FilterFlags.OnOff)) == (FilterFlags.On | FilterFlags.OnOff)) //Si l'on a besoin de mettre à jour la liste des magasins (selon une recherche ou un choix de filtre)
            {
                RebuildList();
                RebuildStores &= ~FilterFlags.OnOff; //On retire l'indicateur approprié

                if (RebuildStores == FilterFlags.On) //Si l'on avait que l'indicateur général de mise à jour,
                    RebuildStores = FilterFlags.Aucun; //désactivation de l'indicateur général également
            }

            // Any active store universe or category filter keeps the parent's snackbar visible.
            if (StoreUniverseKeys.Count > 0 || StoreCategoryKeys.Count > 0)
                storeFrag.ShowSnackBar();
            else
				storeFrag.HideSnackBar();
        }

		/// <summary>
		/// Reconstruit la liste des magasins selon la sélection
		/// </summary>
        public void RebuildList()
        {
			// Queries of fewer than three characters are ignored, so a two-letter query lists
			// every rental store that passes the filters.
			var searchBool = !(searchView == null || searchView.Query.Length < 3);
            listStores = loadViewModel(searchBool ? searchView.Query : null);

            // The adapter's list is refilled in place only when the content changed. Before the
            // first load, only the field is replaced.
            if (adapter != null && !areEquals(adapter.GetListStores(), listStores))
            {
                adapter.GetListStores().Clear();
                adapter.GetListStores().AddRange(listStores);
                adapter.NotifyDataSetChanged();
            }
        }

		/// <summary>
		/// Comparaison entre deux listes de magasins
		/// </summary>
		/// <param name="list1"></param>
		/// <param name="list2"></param>
		/// <returns></returns>
        private bool areEquals(List<StoreViewModel> list1, List<StoreViewModel> list2)
        {
            // Lists are equal only with the same length and, at each index, the same ten display
            // fields; bToRead is ignored. For example, lists of 3 and 4 stores differ at once
            // without comparing fields.
            if (list1.Count == list2.Count)
            {
                int size = list1.Count;

                for (int i = 0; i < size; i++)
                {
                    if (list1[i].Address1 != list2[i].Address1)
                        return false;
                    if (list1[i].Address2 != list2[i].Address2)
                        return false;
                    if (list1[i].Address3 != list2[i].Address3)
                        return false;
                    if (list1[i].City != list2[i].City)
                        return false;
                    if (list1[i].Id != list2[i].Id)
                        return false;
                    if (list1[i].Picto != list2[i].Picto)
                        return false;
                    if (list1[i].PostalCode != list2[i].PostalCode)
                        return false;
                    if (list1[i].Text != list2[i].Text)
                        return false;
                    if (list1[i].Title != list2[i].Title)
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
            // Shares the menu resource of the other store tabs, retitled from I18N.
            inflater.Inflate(Resource.Menu.filter_search_position, menu);
            base.OnCreateOptionsMenu(menu, inflater);

            menu.FindItem(Resource.Id.searchData).SetTitle(I18N.Current["Menu.Search"]);
            menu.FindItem(Resource.Id.buttonMap).SetTitle(I18N.Current["Menu.Localization"]);
			menu.FindItem(Resource.Id.selectItems).SetTitle(I18N.Current["Menu.Filter"]);

			searchView = menu.FindItem(Resource.Id.searchData).ActionView as SearchView;
            SearchManager searchManager = (SearchManager)Activity.GetSystemService(Context.SearchService);
            // Connects the SearchView to the host activity's searchable configuration.
            searchView.SetSearchableInfo(searchManager.GetSearchableInfo(Activity.ComponentName));

            searchView.QueryHint = I18N.Current["Stores.SearchViewHint"];

            // Shared by both handlers below, so it remembers the last accepted query while this
            // menu exists.
            string currentSearch = string.Empty;
            searchView.QueryTextChange += (s, e) =>
            {
                // Clearing the box reloads only if a search had been submitted; mere typing never
                // queries.
                if (string.IsNullOrEmpty(e.NewText) && !string.IsNullOrEmpty(currentSearch))
                {
					currentSearch = string.Empty;
					listStores = loadViewModel(null);

					if (!areEquals(adapter.GetListStores(), listStores))
                    {
						adapter.GetListStores().Clear();
						adapter.GetListStores().AddRange(listStores);
						adapter.NotifyDataSetChanged();
                    }
                }
            };

            searchView.QueryTextSubmit += (s, e) =>
            {
                // Three or more characters search and hide the keyboard. For example, "abc" is
                // searched, while "ab" shows the minimum-length dialog and keeps the current rows.
                if (e.Query.Length >= 3)
                {
                    currentSearch = e.Query.ToString();
                    listStores = loadViewModel(currentSearch);

					if (!areEquals(adapter.GetListStores(), listStores))
                    {
						adapter.GetListStores().Clear();
						adapter.GetListStores().AddRange(listStores);
						adapter.NotifyDataSetChanged();
                    }

                    InputMethodManager lInputMethodManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                    lInputMethodManager.HideSoftInputFromWindow(Activity.CurrentFocus.WindowToken, HideSoftInputFlags.None);
                }
                else
                {
                    AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(Activity, Resource.Style.AlertDialogTheme);
                    alertDialogBuilder.SetIcon(Resource.Drawable.icon_allin);
                    alertDialogBuilder.SetTitle(I18N.Current["Stores.SearchViewMinCharTitle"]);
                    alertDialogBuilder.SetMessage(I18N.Current["Stores.SearchViewMincharText"]);
                    alertDialogBuilder.SetPositiveButton(I18N.Current["Stores.SearchViewMincharButton"], (se, ev) => { });
                    alertDialogBuilder.Show();
                }
            };
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            // Relies on MainActivity hosting the fragment for its drawer fields.
            var activity = Activity as MainActivity;

            // Every item stays hidden while the drawer is open or until the first load has built
            // the adapter.
            bool visible = !activity.drawerLayout.IsDrawerVisible(activity.drawerListView) && adapter != null;

            for (int i = 0; i < menu.Size(); i++)
                menu.GetItem(i).SetVisible(visible);
                
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.buttonMap:
                    var intent = new Intent(Activity, typeof(MapActivity));
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(List<TypeArticle>));

                    using (System.IO.MemoryStream stream = new MemoryStream())
                    {
                        // The map receives the rental type only, the "Store" filter set and the
                        // search under the same three-character rule, so it marks the same stores
                        // this tab lists.
                        var searchBool = !(searchView == null || searchView.Query.Length < 3);
						serializer.WriteObject(stream, lstTypesArticles);
                        // Encoded with Encoding.Default to match MapActivity's decoding.
                        intent.PutExtra("ListeTypeArticle", Encoding.Default.GetString(stream.ToArray()));
						intent.PutExtra("Type", "Store");
                        intent.PutExtra("Search", searchBool ? searchView.Query : null);
                    }

                    StartActivity(intent);
                    break;

				case Resource.Id.selectItems:
					// Closing the filter screen leads to OnResume, where the flags decide whether
					// to rebuild.
					StartActivity(new Intent(Activity, typeof(FilterStoreActivity)));
					break;
            }

            return base.OnOptionsItemSelected(item);
        }

		public void OnItemClick(object sender, int position)
        {
            // Opens the tapped store by its id with "Prev" set to "Store", then marks it read in
            // this tab.
            var prevIntent = new Intent(Activity, typeof(Pelnerex.Activities.StoreActivity));
            prevIntent.PutExtra("SocieteCydeLiaCle", listStores[position].Id);
            prevIntent.PutExtra("Prev", "Store");
			StartActivity(prevIntent);

			adapter.GetListStores()[position].bToRead = false;
			adapter.NotifyItemChanged(position);

			// Index 0 of the parent's registered tabs is the all-stores tab and index 1 the pitch
			// tab. Rows there with the same Id are marked read too.
			AllStoreFragment allFrag = storeFrag.Adapter.RegisteredFragments[0] as AllStoreFragment;
            for (int i = 0; i < allFrag.listStores.Count; i++)
            {
                if (allFrag.listStores[i].Id == adapter.GetListStores()[position].Id)
                {
                    allFrag.adapter.GetListStores()[i].bToRead = false;
                    allFrag.adapter.NotifyItemChanged(i);
                }
            }

			PitchStoreFragment pitchFrag = storeFrag.Adapter.RegisteredFragments[1] as PitchStoreFragment;
            for (int i = 0; i < pitchFrag.listStores.Count; i++)
            {
                if (pitchFrag.listStores[i].Id == adapter.GetListStores()[position].Id)
                {
                    pitchFrag.adapter.GetListStores()[i].bToRead = false;
                    pitchFrag.adapter.NotifyItemChanged(i);
                }
            }
        }

        public override void OnDestroyView() => base.OnDestroyView();

		/// <summary>
		/// Permet de faire un rafraîchissement au temps et rafraîchit les fragments sous-jacents.
		/// </summary>
        private class RefreshTask : AsyncTask
        {
            private StoreFragment storeFragment;
            private AllStoreFragment allStoreFragment;
            private PitchStoreFragment pitchStoreFragment;
            private RentalStayStoreFragment rentalStayStoreFragment;

            /// <summary>
            /// Only this tab is stored here; the parent and the siblings are looked up in
            /// OnPreExecute.
            /// </summary>
            public RefreshTask(RentalStayStoreFragment rentalStayStoreFragment) => this.rentalStayStoreFragment = rentalStayStoreFragment;

            protected override void OnPreExecute()
            {
                // On the UI thread before the pause. This tab's spinner is already on from the
                // pull, so only tabs 0 and 1 are switched on.
                storeFragment = rentalStayStoreFragment.ParentFragment as StoreFragment;
                allStoreFragment = storeFragment.Adapter.RegisteredFragments[0] as AllStoreFragment;
                pitchStoreFragment = storeFragment.Adapter.RegisteredFragments[1] as PitchStoreFragment;

                allStoreFragment.SwipeRefreshLayout.Refreshing = true;
                pitchStoreFragment.SwipeRefreshLayout.Refreshing = true;

                base.OnPreExecute();
            }

            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
				// Just a three-second wait; returning 1 always selects the rebuild branch below.
				Thread.Sleep(3000);

                return 1;
			}

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);

                // Below zero shows the sync error dialog, above zero rebuilds all three tabs, and
                // zero changes nothing. The spinners are then turned off in all three tabs.
                if ((int)result < 0) //Erreur synchronisation
                {
                    AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(rentalStayStoreFragment.Activity, Resource.Style.AlertDialogTheme);
                    alertDialogBuilder.SetTitle(I18N.Current["Error.SynchroTitle"]);
                    alertDialogBuilder.SetMessage(I18N.Current["Error.SynchroText"]);
                    alertDialogBuilder.SetPositiveButton(I18N.Current["Error.SynchroButton"], (s, v) => { });
                    alertDialogBuilder.Show();
                }
                else if ((int)result > 0) //Rafraichissement des adapters
                {
                    allStoreFragment.RebuildList();
                    pitchStoreFragment.RebuildList();
					rentalStayStoreFragment.RebuildList();
                }

                allStoreFragment.SwipeRefreshLayout.Refreshing = false;
                pitchStoreFragment.SwipeRefreshLayout.Refreshing = false;
				rentalStayStoreFragment.SwipeRefreshLayout.Refreshing = false;
            }
        }

		/// <summary>
		/// Tâche asynchrone principale: charge les informations depuis la base de données
		/// </summary>
        private class AsyncHttpTask : AsyncTask
        {
            private RentalStayStoreFragment rentalStayStoreFragment;

            public AsyncHttpTask(RentalStayStoreFragment rentalStayStoreFragment) => this.rentalStayStoreFragment = rentalStayStoreFragment;

            protected override void OnPreExecute() => base.OnPreExecute();

            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                // Background thread: only the query and the field assignment happen here, never
                // view changes.
                if (rentalStayStoreFragment.listStores != null)
                {
                    // The old list is emptied before the field takes the new one.
                    rentalStayStoreFragment.listStores.Clear();
                }

                rentalStayStoreFragment.listStores = rentalStayStoreFragment.loadViewModel();

                return null;
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);

                // On the UI thread: the spinner is hidden before the adapter is built on the
                // loaded stores.
                rentalStayStoreFragment.progressBar.Visibility = ViewStates.Gone;
                rentalStayStoreFragment.SetAdapter();
            }
        }
    }
}
