/*
 * Shows a list of news items in a RecyclerView, loaded from the local database and refreshed on
 * resume, on pull-to-refresh and through a search box in the options menu. newInstance must be
 * used to create the fragment, because only it sets the database and the article-type filter that
 * loadViewModel needs. Every load goes through loadViewModel and then populateListNews, which
 * stamps the same title and unread picture onto every item before the list reaches the adapter.
 * Once an adapter exists, later reloads copy new content into its list only when areEquals finds a
 * difference. The search item stays hidden until the adapter exists, so the search handlers can
 * use it directly.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Pelnerex.Activities;
using Pelnerex.Adapters;

using AppsCydeLia.Db;
using AppsCydeLia.ModelsExternes;

using Android.Content;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Graphics;
using Android.Views.InputMethods;

namespace Pelnerex.Fragments
{
    public class NewsFragment : Android.Support.V4.App.Fragment
    {
        private SwipeRefreshLayout swipeRefreshLayout;
        private RecyclerView recyclerView;
        private NewsListAdapter adapter;
        ProgressBar progressBar;

        private List<DBSqlite.TypeArticle> lstTypesArticles;
        private DBSqlite db;
        List<OfferViewModel> listNews;
        private Android.Support.V7.Widget.SearchView searchView;

        public static NewsFragment newInstance()
        {
            NewsFragment fragment = new NewsFragment();
            // The filter holds only the Neutre article type, so loadViewModel returns only
            // articles of that type.
            fragment.lstTypesArticles = new List<DBSqlite.TypeArticle>();

            fragment.lstTypesArticles.Clear();
            fragment.lstTypesArticles.Add(DBSqlite.TypeArticle.Neutre);

            try
            {
                // If GetInstance throws, the exception is discarded and db stays null.
                fragment.db = DBSqlite.GetInstance();
            }
            catch (Exception)
            {
            }
            return fragment;
        }

        public NewsFragment()
        {
            listNews = new List<OfferViewModel>();
        }

        public List<OfferViewModel> loadViewModel(string search = null)
        {
            // Queries offers of the chosen types, filtered by the optional search text and sorted
            // by FechePeremptionDesc; a null search returns all matching articles.
            return db.GetListeOfferViewModel(lstTypesArticles, null, null, search, null, DBSqlite.SortFlags.FechePeremptionDesc, false).lstOfferViewModel;
        }
		
        /// <summary>
        /// Sets every item's Text to the translated news title and its Picto to the unread picture.
        /// Items loaded from the database therefore differ from earlier ones only in the fields
        /// this leaves alone.
        /// </summary>
        private void populateListNews()
        {
            var count = listNews.Count;
            for (int i = 0; i < count; i++)
            {
                listNews[i].Text = I18NPortable.I18N.Current["News.Title"];
                listNews[i].Picto = Resource.Drawable.PictoNewsUnread;
            }
        }

        private void SetAdapter()
        {
            var mainActivity = Activity as MainActivity;

            if (mainActivity != null)
            {
				// An empty list creates no adapter. The alert appears only while this fragment is
				// the one shown, so a load that finishes after the user has moved elsewhere does
				// not interrupt them.
				if (listNews.Count == 0)
				{
					if (mainActivity.getCurrentFragment().GetType() == typeof(NewsFragment))
					{
						ShowAlert(I18NPortable.I18N.Current["News.NoDataTitle"], I18NPortable.I18N.Current["News.NoDataText"], I18NPortable.I18N.Current["News.NoDataButton"]);
					}
				}
				else
				{
					adapter = new NewsListAdapter(Activity, listNews, false);
					adapter.ItemClick += OnItemClick;

					recyclerView.SetAdapter(adapter);
				}
				// Invalidating the menu makes OnPrepareOptionsMenu run again, which shows the
				// search item once an adapter exists.
				mainActivity.InvalidateOptionsMenu();
			}
		}

		private void ShowAlert(string title, string message, string button)
		{
            AlertDialog.Builder builder;
            builder = new AlertDialog.Builder(this.Activity, Resource.Style.AppCompatAlertDialogStyle);
            builder.SetTitle(title);
			builder.SetMessage(message);
			builder.SetPositiveButton(button, (s, v) =>
			{

			});
			builder.Show();
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Without this flag the fragment's menu callbacks would not be called, and the search
			// view would never be set up.
			HasOptionsMenu = true;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var v = inflater.Inflate(Pelnerex.Resource.Layout.MyNews, container, false);

			swipeRefreshLayout = v.FindViewById<SwipeRefreshLayout>(Resource.Id.NewsFragment_SwipeRefreshLayout);
			recyclerView = v.FindViewById<RecyclerView>(Resource.Id.recyclerView);

			// Configure the refreshing colors
			swipeRefreshLayout.SetColorSchemeResources(Android.Resource.Color.HoloRedDark, Android.Resource.Color.HoloOrangeDark,
				Android.Resource.Color.HoloGreenDark, Android.Resource.Color.HoloBlueDark);

			swipeRefreshLayout.Refresh += delegate
			{
				// Each pull starts a new RefreshTask, which stops the spinner when it finishes.
				new RefreshTask(this).Execute();
            };

			recyclerView.HasFixedSize = true;
			RecyclerView.LayoutManager mLayoutManager = new LinearLayoutManager(this.Activity);
			recyclerView.SetLayoutManager(mLayoutManager);

			progressBar = v.FindViewById<ProgressBar>(Resource.Id.progressBar);
			// The progress bar stays visible until the first background load ends in
			// AsyncHttpTask.OnPostExecute.
			progressBar.Visibility = ViewStates.Visible;

			new AsyncHttpTask(this).Execute();

			return v;
		}

		public override void OnDestroyView()
		{
            base.OnDestroyView();
		}

        public override void OnResume()
        {
            base.OnResume();

            RebuildList();
		}

		public void RebuildList()
		{
			// An existing query is used only from three characters up, the same minimum as a
			// submitted search; a query of "ab" reloads the full list.
			var bSearch = searchView != null && !(searchView.Query.Length < 3);
			listNews = loadViewModel(bSearch ? searchView.Query : null);
			populateListNews();

			// With no adapter, a non-empty result creates one. With an adapter, its own list is
			// cleared and refilled in place, and NotifyDataSetChanged runs only when areEquals
			// finds a difference, so an unchanged reload does not redraw the list.
			if (adapter == null && listNews.Count > 0)
				SetAdapter();
			else if (adapter != null && !areEquals(adapter.GetListNews(), listNews))
			{
				adapter.GetListNews().Clear();
				adapter.GetListNews().AddRange(listNews);
				adapter.NotifyDataSetChanged();
			}
		}

		/// <summary>
		/// Compares the two lists position by position over eight fields. Different counts give
		/// false, two empty lists give true, and the same items in another order count as
		/// different.
		/// </summary>
		private bool areEquals(List<OfferViewModel> list1, List<OfferViewModel> list2)
		{
			if (list1.Count == list2.Count)
			{
				var count = list1.Count;
				for (int i = 0; i < count; i++)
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
			else
				return false;
			return true;
		}

		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Pelnerex.Resource.Menu.Menu_News, menu);
			base.OnCreateOptionsMenu(menu, inflater);

			menu.FindItem(Resource.Id.itemSearch).SetTitle(I18NPortable.I18N.Current["Menu.Search"]);
			// searchView is kept in a field so RebuildList can reapply the current query on resume
			// and refresh.
			searchView = menu.FindItem(Resource.Id.itemSearch).ActionView as Android.Support.V7.Widget.SearchView;

			//First we need a instance of SearchManager
			SearchManager searchManager = (SearchManager)Activity.GetSystemService(Context.SearchService);

			//Once we get the instance we do this setting
			searchView.SetSearchableInfo(searchManager.GetSearchableInfo(Activity.ComponentName));
			searchView.QueryHint = I18NPortable.I18N.Current["News.SearchViewHint"];

			// currentSearch is shared by both handlers below and records the last submitted query,
			// so clearing the box reloads only when a search was active.
			string currentSearch = string.Empty;
			searchView.QueryTextChange += (s, e) =>
			{
				if (string.IsNullOrEmpty(e.NewText))
				{
					if (!string.IsNullOrEmpty(currentSearch))
					{
						// On remet visibles tous les item de la liste
						currentSearch = string.Empty;
						listNews = loadViewModel();
						populateListNews();
						// The adapter is used without a null check; the search item is shown only
						// when an adapter exists.
						if (!areEquals(adapter.GetListNews(), listNews))
						{
							adapter.GetListNews().Clear();
							adapter.GetListNews().AddRange(listNews);
							adapter.NotifyDataSetChanged();
						}
					}
				}
			};
			searchView.QueryTextSubmit += (s, e) =>
			{
				// Queries shorter than three characters change nothing and show an explanatory
				// alert.
				if (e.Query.Length >= 3)
				{
					currentSearch = e.Query.ToString();
					listNews = loadViewModel(currentSearch);
					populateListNews();
					if (!areEquals(adapter.GetListNews(), listNews))
					{
						adapter.GetListNews().Clear();
						adapter.GetListNews().AddRange(listNews);
						adapter.NotifyDataSetChanged();
					}
					
					InputMethodManager inputMethodManager = (InputMethodManager)this.Activity.GetSystemService(Context.InputMethodService);
					// The keyboard is hidden through the window token of the view that currently
					// has focus.
					inputMethodManager.HideSoftInputFromWindow(this.Activity.CurrentFocus.WindowToken, HideSoftInputFlags.None);
				}
				else
				{
                    AlertDialog.Builder builder;
                    builder = new AlertDialog.Builder(this.Activity, Resource.Style.AppCompatAlertDialogStyle);
                    builder.SetIcon(Resource.Drawable.ModalPicto);
                    builder.SetTitle(I18NPortable.I18N.Current["News.SearchViewMinCharTitle"]);
					builder.SetMessage(I18NPortable.I18N.Current["News.SearchViewMincharText"]);
					builder.SetPositiveButton(I18NPortable.I18N.Current["News.SearchViewMincharButton"], (se, ev) =>
					{

					});
					builder.Show();
				}
			};
		}

		public override void OnPrepareOptionsMenu(IMenu menu)
		{
			var mainActivity = Activity as MainActivity;

			// The search item is shown only when the navigation drawer is closed and an adapter
			// exists; both filter items are always hidden.
			bool visible = !mainActivity.drawerLayout.IsDrawerVisible(mainActivity.drawerListView) && adapter != null;

			menu.FindItem(Resource.Id.itemComponentCbxFilters).SetVisible(false);
			menu.FindItem(Resource.Id.itemComponentSwitchFilters).SetVisible(false);
			menu.FindItem(Resource.Id.itemSearch).SetVisible(visible);
		}

		public void OnItemClick(object sender, int position)
		{
			Intent i = new Intent(Activity, typeof(NewsActivity));
			// The item's Id is passed as an extra to NewsActivity.
			i.PutExtra("ArticleCydeLiaCle", listNews[position].Id);
			StartActivity(i);
			// The tapped item is marked as read in the adapter's own list, and only that row is
			// redrawn.
			adapter.GetListNews()[position].bToRead = false;
			adapter.NotifyItemChanged(position);
		}

		/// <summary>
		/// Performs the first load: the database query runs in the background and its result is
		/// stored in the task. OnPostExecute then hands it to the fragment on the UI thread, hides
		/// the progress bar and builds the adapter.
		/// </summary>
		private class AsyncHttpTask : AsyncTask
		{
			private NewsFragment newsFrag;
			private List<OfferViewModel> listNews;

			public AsyncHttpTask(NewsFragment newsFrag)
			{
				this.newsFrag = newsFrag;
			}

			protected override void OnPreExecute()
			{
				base.OnPreExecute();
			}

			protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
			{
				listNews = newsFrag.loadViewModel();
				return null;
			}

			protected override void OnPostExecute(Java.Lang.Object result)
			{
				base.OnPostExecute(result);
				newsFrag.listNews = listNews;
				newsFrag.populateListNews();
				newsFrag.progressBar.Visibility = ViewStates.Gone;
				newsFrag.SetAdapter();
			}
		}

		/// <summary>
		/// Waits three seconds in the background and returns 1. In OnPostExecute a negative value
		/// shows a sync error alert, a positive one rebuilds the list and zero does neither. With
		/// the value 1 the list is always rebuilt, and the refresh spinner is stopped in every
		/// case.
		/// </summary>
		private class RefreshTask : AsyncTask
		{
			private NewsFragment newsFragment;

			public RefreshTask(NewsFragment newsFragment)
			{
				this.newsFragment = newsFragment;
			}

			protected override void OnPreExecute()
			{
				base.OnPreExecute();
			}

			protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
			{
				Thread.Sleep(3000);
				return 1;
			}

			protected override void OnPostExecute(Java.Lang.Object result)
			{
				base.OnPostExecute(result);
				if ((int)result < 0)
				{
                    AlertDialog.Builder builder;
                    builder = new AlertDialog.Builder(newsFragment.Activity, Resource.Style.AppCompatAlertDialogStyle);
                    builder.SetTitle(I18NPortable.I18N.Current["Error.SynchroTitle"]);
                    builder.SetMessage(I18NPortable.I18N.Current["Error.SynchroText"]);
                    builder.SetPositiveButton(I18NPortable.I18N.Current["Error.SynchroButton"], (s, v) =>
                    {
                        
                    });
                    builder.Show();
                }
				else if ((int)result > 0)
				{
					newsFragment.RebuildList();
				}
				newsFragment.swipeRefreshLayout.Refreshing = false;
			}
		}
	}
}
