/*
 * Lists small-ad offers (TypeArticle.PETIT_ANNONCE) read through DBSqlite, newest first, filtered
 * by the global universe and category keys and an optional search text. An AsyncHttpTask loads the
 * list off the UI thread after the view is created and then builds the adapter. RebuildList, the
 * search box and the swipe-to-refresh RefreshTask later reload the list and refill the adapter's
 * contents in place. The fragment lives inside OfferFragment's pager: OnResume reads the shared
 * Globals filter flags and drives the parent's snackbar, while refresh and item clicks also reach
 * sibling tabs through the parent adapter's registered fragments.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.OS;
using Android.Views;
using Android.Widget;

using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;

using AppsCydeLia.Db;
using AppsCydeLia.ModelsExternes;

using Pelnerex.Activities;
using Pelnerex.Adapters;
using Pelnerex.Models;
using I18NPortable;
using System.Runtime.Serialization.Json;
using System.IO;
using Android.Content;

namespace Pelnerex.Fragments {
	public class PitchOfferFragment : Android.Support.V4.App.Fragment {
		public SwipeRefreshLayout SwipeRefreshLayout { get; set; }
		private RecyclerView recyclerView;

		public List<OfferViewModel> listPitches;
		private DBSqlite db;
		private List<DBSqlite.TypeArticle> lstTypesArticles;

		public OfferListAdapter adapter;
		private ProgressBar progressBar;
		private OfferFragment offerFrag;
		private Android.Support.V7.Widget.SearchView searchView;

		public PitchOfferFragment() {
			
		}
		/// <summary>
		/// lstTypesArticles and db are set only here and loadViewModel reads both, so instances are
		/// created through this method. db stays null if GetInstance throws.
		/// </summary>
		public static PitchOfferFragment newInstance() {
			PitchOfferFragment frag = new PitchOfferFragment();
			frag.lstTypesArticles = new List<DBSqlite.TypeArticle>();
			frag.lstTypesArticles.Clear();
			frag.lstTypesArticles.Add(DBSqlite.TypeArticle.PETIT_ANNONCE);

			try {
				frag.db = DBSqlite.GetInstance();
			}
			catch(Exception) {

			}
			return frag;
		}

		/// <summary>
		/// An empty key list is passed as null rather than as an empty list, and results are sorted
		/// by date, descending.
		/// </summary>
		public List<OfferViewModel> loadViewModel(string search = null) {
			return db.GetListeOfferViewModel(lstTypesArticles,
						(Globals.OfferUniverseKeys.Count > 0) ? Globals.OfferUniverseKeys : null,
						(Globals.OfferCategoryKeys.Count > 0) ? Globals.OfferCategoryKeys : null,
						search,
						null,
						DBSqlite.SortFlags.Date | DBSqlite.SortFlags.Desc,
						true).lstOfferViewModel;
		}

		/// <summary>
		/// Every loaded item gets the same pictogram. This must follow each load because areEquals
		/// compares Picto, and a freshly loaded item without it would always differ from what the
		/// adapter shows.
		/// </summary>
		void populateListOffers() {
			int c = listPitches.Count;
			for(int i = 0; i < c; i++) {
				listPitches[i].Picto = Resource.Drawable.ic2_pet_annonce;
			}
		}

		/// <summary>
		/// Skipped when the fragment is no longer attached. Invalidating the options menu makes
		/// OnPrepareOptionsMenu run again, and the menu items only become visible once adapter is
		/// set.
		/// </summary>
		void SetAdapter() {
			if(Activity != null) {
				adapter = new OfferListAdapter(Activity, listPitches, false);
				adapter.ItemClick += OnItemClick;
				recyclerView.SetAdapter(adapter);
				Activity.InvalidateOptionsMenu();
			}
		}

		public override void OnCreate(Bundle savedInstanceState) {
			base.OnCreate(savedInstanceState);
			// Needed for the fragment to receive the options-menu callbacks below.
			HasOptionsMenu = true;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
			View v = inflater.Inflate(Resource.Layout.fragment_data, container, false);

			SwipeRefreshLayout = v.FindViewById<SwipeRefreshLayout>(Resource.Id.refresh);
			recyclerView = v.FindViewById<RecyclerView>(Resource.Id.recyclerView);

			SwipeRefreshLayout.SetColorSchemeResources(
				Android.Resource.Color.HoloRedDark,
				Android.Resource.Color.HoloOrangeDark,
				Android.Resource.Color.HoloGreenDark,
				Android.Resource.Color.HoloBlueDark
			);

			// The gesture already shows this tab's spinner; RefreshTask turns on the spinners of
			// the sibling tabs.
			SwipeRefreshLayout.Refresh += (sender, e) => {
				new RefreshTask(this).Execute();
			};

			recyclerView.HasFixedSize = true;

			RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(Activity);
			recyclerView.SetLayoutManager(layoutManager);

			progressBar = v.FindViewById<ProgressBar>(Resource.Id.progresssBar);
			// Stays visible until AsyncHttpTask's OnPostExecute hides it.
			progressBar.Visibility = ViewStates.Visible;

			new AsyncHttpTask(this).Execute();
			return v;
		}

		public override void OnResume() {
			base.OnResume();

			offerFrag = ParentFragment as OfferFragment;

			// Runs only when both On and Offers are set. For example, On|Offers triggers a
			// rebuild, and clearing Offers leaves On, which is then reset to Aucun. If another
			// flag is also set, On stays, so that flag remains pending.
			if((Globals.RebuildOffers & (Globals.FilterFlags.On | Globals.FilterFlags.Offers)) == (Globals.FilterFlags.On | Globals.FilterFlags.Offers)) {
				RebuildList();
				Globals.RebuildOffers &= ~Globals.FilterFlags.Offers;
				if(Globals.RebuildOffers == Globals.FilterFlags.On) {
					Globals.RebuildOffers = Globals.FilterFlags.Aucun;
				}
			}

			// The snackbar follows the filter state each time this tab resumes, such as after
			// returning from FilterOfferActivity.
			if(Globals.OfferUniverseKeys.Count > 0 || Globals.OfferCategoryKeys.Count > 0) {
				offerFrag.ShowSnackBar();
			}
			else {
				offerFrag.HideSnackBar();
			}
		}

		public void RebuildList() {
			// A query shorter than three characters is ignored, matching the submit rule: with
			// "ab" typed, the unfiltered list is loaded.
			bool bSearchViewCanBeUsed = (searchView != null && searchView.Query.Length >= 3);

			listPitches = loadViewModel((bSearchViewCanBeUsed) ? searchView.Query : null);
			populateListOffers();

			// Before the initial load finishes, adapter is null and only listPitches is replaced.
			// Otherwise the adapter's own list is refilled in place and notified only when its
			// contents differ.
			if(adapter != null && !areEquals(adapter.GetListOffers(), listPitches)) {
				adapter.GetListOffers().Clear();
				adapter.GetListOffers().AddRange(listPitches);
				adapter.NotifyDataSetChanged();
			}
		}

		/// <summary>
		/// Lists are equal only when they have the same length and the same eight fields position
		/// by position. Reordered items compare unequal, and bToRead is not compared.
		/// </summary>
		private bool areEquals(List<OfferViewModel> list1, List<OfferViewModel> list2) {
			if(list1.Count == list2.Count) {
				int iSize = list1.Count;
				for(int i = 0; i < iSize; i++) {
					if(list1[i].Id != list2[i].Id) return false;
					if(list1[i].Picto != list2[i].Picto) return false;
					if(list1[i].Store != list2[i].Store) return false;
					if(list1[i].Summary != list2[i].Summary) return false;
					if(list1[i].Text != list2[i].Text) return false;
					if(list1[i].Title != list2[i].Title) return false;
					if(list1[i].Type != list2[i].Type) return false;
					if(list1[i].UriMedia != list2[i].UriMedia) return false;
				}
			}
			else {
				return false;
			}
			return true;
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) {
			inflater.Inflate(Resource.Menu.menu_searchview, menu);
			base.OnCreateOptionsMenu(menu, inflater);

			menu.FindItem(Resource.Id.action_search).SetTitle(I18N.Current["Menu.Search"]);
			menu.FindItem(Resource.Id.action_maps).SetTitle(I18N.Current["Menu.Localization"]);
			menu.FindItem(Resource.Id.action_filters).SetTitle(I18N.Current["Menu.Filter"]);

			searchView = menu.FindItem(Resource.Id.action_search).ActionView as Android.Support.V7.Widget.SearchView;

			var manager = (Android.App.SearchManager)Activity.GetSystemService(Context.SearchService);
			searchView.SetSearchableInfo(manager.GetSearchableInfo(Activity.ComponentName));
			searchView.QueryHint = I18N.Current["Offers.SearchViewHint"];

			// Shared by both handlers below, it holds the last accepted query. Clearing the box
			// reloads only after a search was submitted; clearing text that was never submitted
			// changes nothing.
			string currentSearch = string.Empty;

			searchView.QueryTextChange += (s, e) => {
				if(string.IsNullOrEmpty(e.NewText) && !string.IsNullOrEmpty(currentSearch)) {
					currentSearch = string.Empty;

					listPitches = loadViewModel();
					populateListOffers();

					if(!areEquals(adapter.GetListOffers(), listPitches)) {
						adapter.GetListOffers().Clear();
						adapter.GetListOffers().AddRange(listPitches);
						adapter.NotifyDataSetChanged();
					}
				}
			};

			searchView.QueryTextSubmit += (s, e) => {
				// Three characters or more reload the list and close the keyboard. Shorter queries
				// only show a dialog whose button just closes it.
				if(e.Query.Length >= 3) {
					currentSearch = e.Query.ToString();

					listPitches = loadViewModel(currentSearch);
					populateListOffers();

					if(!areEquals(adapter.GetListOffers(), listPitches)) {
						adapter.GetListOffers().Clear();
						adapter.GetListOffers().AddRange(listPitches);
						adapter.NotifyDataSetChanged();
					}

					var imm = (Android.Views.InputMethods.InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
					imm.HideSoftInputFromWindow(Activity.CurrentFocus.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None); //fermer clavier
				}
				else {
					var builder = new Android.App.AlertDialog.Builder(Activity, Resource.Style.AlertDialogTheme);
					builder.SetIcon(Resource.Drawable.ic_dialog_alert);
					builder.SetTitle(I18N.Current["Offers.SearchViewMinCharTitle"]);
					builder.SetMessage(I18N.Current["Offers.SearchViewMincharText"]);
					builder.SetPositiveButton(I18N.Current["Offers.SearchViewMincharButton"], (se, ev) => {
					});
					builder.Show();
				}
			};
		}

		public override void OnPrepareOptionsMenu(IMenu menu) {
			// All items are hidden while the drawer is open or before the first load has created
			// adapter. Activity must be a MainActivity.
			bool visible = false;

			MainActivity act = Activity as MainActivity;
			visible = !act.drawerLayout.IsDrawerVisible(act.drawerListView) && adapter != null;

			for(int i = 0; i < menu.Size(); i++) {
				menu.GetItem(i).SetVisible(visible);
			}
		}

		public override bool OnOptionsItemSelected(IMenuItem item) {
			switch(item.ItemId) {
				case Resource.Id.action_maps:

					var intent = new Intent(Activity, typeof(MapActivity));
					// The type list travels to MapActivity as JSON text, converted from bytes with
					// Encoding.Default. It goes together with the offer type and the search text,
					// which is null under three characters.
					DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(List<DBSqlite.TypeArticle>));

					using(MemoryStream stream = new MemoryStream()) {
						bool bSearchViewCanBeUsed = (searchView != null && searchView.Query.Length >= 3);

						ser.WriteObject(stream, lstTypesArticles);
						intent.PutExtra("ListeTypeArticle", System.Text.Encoding.Default.GetString(stream.ToArray()));
						intent.PutExtra("Type", "Offer");
						intent.PutExtra("Search", (bSearchViewCanBeUsed) ? searchView.Query : null);
					}
					StartActivity(intent);
					break;
				case Resource.Id.action_filters:
					// Filters are edited in that activity; on return, OnResume rebuilds the list
					// when the Globals flags ask for it.
					StartActivity(new Intent(Activity, typeof(FilterOfferActivity)));
					break;
			}

			return base.OnOptionsItemSelected(item);
		}

		public void OnItemClick(object sender, int position) {
			// Opens the offer and marks it read here. It then clears the read flag of each entry
			// with the same Id in the tab at index 0 of the parent pager.
			Intent intent = new Intent(Activity, typeof(OfferActivity));
			intent.PutExtra("ArticleCydeLiaCle", listPitches[position].Id);
			intent.PutExtra("Prev", "Offer");
			StartActivity(intent);

			adapter.GetListOffers()[position].bToRead = false;
			adapter.NotifyItemChanged(position);

			//pour que tous les fragments de ce type présenté soit impacté...
			AllOfferFragment frag = offerFrag.Adapter.RegisteredFragments[0] as AllOfferFragment;
			for(int i = 0; i < frag.listOffers.Count; i++) {
				if(frag.listOffers[i].Id == adapter.GetListOffers()[position].Id) {
					frag.adapter.GetListOffers()[i].bToRead = false;
					frag.adapter.NotifyItemChanged(i);
				}
			}
		}

		/// <summary>
		/// Swipe-to-refresh job for all three tabs. It fetches the siblings at pager indexes 0 and
		/// 2 from the parent's adapter, waits three seconds in the background and returns 1.
		/// OnPostExecute shows a sync error dialog for a negative result and rebuilds all three
		/// lists for a positive one. It stops every spinner in all cases.
		/// </summary>
		class RefreshTask : Android.OS.AsyncTask {
			OfferFragment offerFragment;
			AllOfferFragment allOfferFragment;
			PitchOfferFragment pitchOfferFragment;
			RentalStayOfferFragment rentalStayOfferFragment;

			public RefreshTask(PitchOfferFragment pitchOfferFragment) {
				this.pitchOfferFragment = pitchOfferFragment;
			}

			/// <summary>
			/// Runs on the UI thread before the background step, so touching the sibling views is
			/// allowed here.
			/// </summary>
			protected override void OnPreExecute() {
				offerFragment = pitchOfferFragment.ParentFragment as OfferFragment;
				allOfferFragment = offerFragment.Adapter.RegisteredFragments[0] as AllOfferFragment;

				rentalStayOfferFragment = offerFragment.Adapter.RegisteredFragments[2] as RentalStayOfferFragment;

				allOfferFragment.SwipeRefreshLayout.Refreshing = true;
				rentalStayOfferFragment.SwipeRefreshLayout.Refreshing = true;

				base.OnPreExecute();
			}

			protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params) {
				System.Threading.Thread.Sleep(3000);

				return 1;
			}

			protected override void OnPostExecute(Java.Lang.Object result) {
				base.OnPostExecute(result);

				if((int)result < 0) { // Erreur
					var builder = new Android.App.AlertDialog.Builder(pitchOfferFragment.Activity, Resource.Style.AlertDialogTheme);
					builder.SetTitle(I18N.Current["Error.SynchroTitle"]);
					builder.SetMessage(I18N.Current["Error.SynchroText"]);
					builder.SetPositiveButton(I18N.Current["Error.SynchroButton"], (s, v) => {
					});
					builder.Show();
				}
				else if((int)result > 0) { //OK
					allOfferFragment.RebuildList();
					rentalStayOfferFragment.RebuildList();
					pitchOfferFragment.RebuildList();
				}

				allOfferFragment.SwipeRefreshLayout.Refreshing = false;
				rentalStayOfferFragment.SwipeRefreshLayout.Refreshing = false;
				pitchOfferFragment.SwipeRefreshLayout.Refreshing = false;
			}
		}

		/// <summary>
		/// Initial loader: DoInBackground reads the database off the UI thread. OnPostExecute then
		/// runs on the UI thread, hides the progress bar and creates the adapter, since views may
		/// only be changed there.
		/// </summary>
		class AsyncHttpTask : Android.OS.AsyncTask {
			PitchOfferFragment pitchOfferFrag;

			public AsyncHttpTask(PitchOfferFragment pitchOfferFrag) {
				this.pitchOfferFrag = pitchOfferFrag;
			}

			protected override void OnPreExecute() {
				base.OnPreExecute();
			}

			protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params) {
				pitchOfferFrag.listPitches?.Clear();

				pitchOfferFrag.listPitches = pitchOfferFrag.loadViewModel();
				pitchOfferFrag.populateListOffers();

				return null;
			}

			protected override void OnPostExecute(Java.Lang.Object result) {
				base.OnPostExecute(result);

				pitchOfferFrag.progressBar.Visibility = ViewStates.Gone;

				pitchOfferFrag.SetAdapter();
			}
		}
	}
}
