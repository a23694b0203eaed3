/*
 * Shows the detail screen for one offer. OnCreate prepares the window and toolbar, then starts an
 * AsyncHttpTask. The task's background step, LoadData, reads both the article and its store from
 * the SQLite helper. Its UI-thread step hides the progress bar and runs LoadViewModel. That method
 * attaches the slider before filling its URI list, then notifies the adapter, counts a read and
 * loads the description under a fixed stylesheet. The options menu opens map and store screens
 * using the store key from the loaded data.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Android.Webkit;

using AppsCydeLia.Db;
using AppsCydeLia.Models;
using AppsCydeLia.ModelsExternes;

using Pelnerex.Adapters;
using Pelnerex.Helpers;
using Pelnerex.Models;

using Toolbar = Android.Support.V7.Widget.Toolbar;


namespace Pelnerex.Activities
{
    [Activity(Label = "@string/app_name", Theme = "@style/MyTheme.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class OfferActivity : AppCompatActivity
    {
		// UI
		Toolbar toolbar;
		static int screenHeight;
		static int screenWidth;
		ScrollView scrollView;

        // Images Slider
        static int uriNumber;

		// DB
		DBSqlite db;

		// Web Request
		public ProgressBar progressBar;

        // Layout
        Bundle bundleIntent;
        List<String> listUri;
        ArticleCydeliaRMobileV1 articleCydeliaRMobile;
        /// <summary>
        /// Set by LoadData in the background, then read by LoadViewModel and by the menu handlers.
        /// </summary>
        SocieteCydeliaRMobileV1 societeCydeliaRMobile;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
       
            listUri = new List<String>();
            // Static, so it is reset for each new instance; a leftover count would block the
            // uriNumber == 0 fallback.
            uriNumber = 0;

            Point pointSize = new Point();
            WindowManager.DefaultDisplay.GetSize(pointSize);
            screenHeight = pointSize.Y;
            screenWidth = pointSize.X;

            Window.RequestFeature(WindowFeatures.IndeterminateProgress);
            SetContentView(Resource.Layout.OfferLayout);

            toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            progressBar = FindViewById<ProgressBar>(Resource.Id.toolbar_progress_bar);

            SetSupportActionBar(toolbar);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.SetHomeButtonEnabled(true);
			SupportActionBar.SetDisplayShowTitleEnabled(true);
			SupportActionBar.Title = I18NPortable.I18N.Current["OfferDetail.Title"];

            scrollView = FindViewById<ScrollView>(Resource.Id.scrollView);

			// Any exception from GetInstance is discarded, and db keeps its default value.
			try
			{
				db = DBSqlite.GetInstance();
			}
			catch (Exception) { }

            // Intent
			bundleIntent = Intent.Extras;

			// Async Task
			new AsyncHttpTask(this).Execute();
        }


        /// <summary>
        /// Queries the article key twice, keeping the article half of the first result and the
        /// store half of the second.
        /// </summary>
        public void LoadData()
        {
			// Article
			articleCydeliaRMobile = (db.GetArticleAvecSociete(bundleIntent.GetInt("ArticleCydeLiaCle"), true)).articleAisRM;

			// Company
			societeCydeliaRMobile = (db.GetArticleAvecSociete(bundleIntent.GetInt("ArticleCydeLiaCle"), true)).societeAisRM;
        }


        public void LoadViewModel()
        {
			// Images Header
			ViewPager widgetImagesHeaderTop = FindViewById<ViewPager>(Resource.Id.widget_images_header_top);
			widgetImagesHeaderTop.LayoutParameters = new FrameLayout.LayoutParams(screenWidth, screenWidth * 2 / 3);
			// Keeps one page on each side of the visible one in memory and starts the slider on
			// the first page.
			widgetImagesHeaderTop.OffscreenPageLimit = 1;
			// The adapter receives listUri while it is still empty; the loop below fills that same
			// list, and NotifyDataSetChanged then refreshes the slider.
			ImageSlideAdapter imageSlideAdapter = new ImageSlideAdapter(this, listUri, screenWidth);
			widgetImagesHeaderTop.Adapter = imageSlideAdapter;
			widgetImagesHeaderTop.CurrentItem = 0;
			CirclePageIndicator imagesIndicator = FindViewById<CirclePageIndicator>(Resource.Id.widget_expire);
			imagesIndicator.SetViewPager(widgetImagesHeaderTop);
			imagesIndicator.SetRadius(4 * Resources.DisplayMetrics.Density);
			imagesIndicator.SetPageColor(Color.ParseColor(Resources.GetString(Resource.String.offer_detail_header_indicator_paging_color)));
			imagesIndicator.SetStrokeColor(Color.ParseColor(Resources.GetString(Resource.String.offer_detail_header_indicator_stroke_color)));
			imagesIndicator.SetStrokeWidth(1 * Resources.DisplayMetrics.Density);
			imagesIndicator.SetFillColor(Color.ParseColor(Resources.GetString(Resource.String.offer_detail_header_indicator_fill_color)));

            db.Statistiques_IncNbLectures(articleCydeliaRMobile.articleCydeliaStats);

            ArticleCydelia article = articleCydeliaRMobile.articleCydelia;
			List<Media> medias = articleCydeliaRMobile.media;

			List<Media> store_medias = societeCydeliaRMobile.media;

			// Data
			int count = medias.Count;
			int count_store = store_medias.Count;

            // Only the article's photos feed the header. With no media, or with media but no
            // photos (caught by the uriNumber check), one empty URI is added so the slider has one
            // page.
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    if (medias[i].type == (int)DBSqlite.TypeMedia.Photo)
                    {
                        listUri.Add(medias[i].uri);
                        uriNumber++;
                    }
                }
            }
            else
            {
                listUri.Add(String.Empty);
                uriNumber++;
            }
			if (uriNumber == 0)
			{
				listUri.Add(String.Empty);
				uriNumber++;
			}

			// Needed because the adapter was attached before the list was filled.
			imageSlideAdapter.NotifyDataSetChanged();
			widgetImagesHeaderTop.Invalidate();

            // Description
            Android.Webkit.WebView description = FindViewById<Android.Webkit.WebView>(Resource.Id.description);

			// A stylesheet is put in front of the raw description. Article type 14 gets a
			// different h3 colour from every other type, and the description itself is neither
			// wrapped nor encoded.
			string source = "";
			source += "<style>";
			if (article.type == 14)
				source += "h3 { color: #A0C522; text-align: center; margin: 0.5em 0 0.2em }";
			else
				source += "h3 { color: #E95312; text-align: center; margin: 0.5em 0 0.2em }";
			source += "hr { height: 1px; color: #A0C522; background-color: #A0C522; width: 100%; border: none; }";
			source += ".subtitle { color: #E95312; margin: 0.5em 0 }";
			source += "#description { text-align: center; }";
			source += "p { color: #545454; margin: 0.5em 0 }";
			source += "#after-title { text-align: center; margin: 0}";
			source += "</style>";
			source += article.description;

			description.LoadDataWithBaseURL(null, source, "text/html", "utf-8", null);
        }


		public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflates the offer/store menu and replaces the two item titles with translated
            // strings.
            MenuInflater.Inflate(Resource.Menu.nav_offer_or_store, menu);
			menu.FindItem(Resource.Id.action_localization).SetTitle(I18NPortable.I18N.Current["Menu.Localization"]);
			menu.FindItem(Resource.Id.action_store).SetTitle(I18NPortable.I18N.Current["Menu.SeeStore"]);
            return base.OnCreateOptionsMenu(menu);
        }


		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				// Unless Prev equals Offer, Home first opens MainActivity at position 1. ClearTop
				// removes the activities above an existing MainActivity. In every case this screen
				// then finishes.
				case Android.Resource.Id.Home:
					CleanLists();
					if (!bundleIntent.GetString("Prev").Equals("Offer"))
					{
						Intent mainIntent = new Intent(this, typeof(MainActivity));
						mainIntent.PutExtra("Position", 1);
						mainIntent.SetFlags(ActivityFlags.ClearTop);
						StartActivity(mainIntent);
					}
					Finish();
					break;

				case Resource.Id.action_localization:
					// The map and store screens both receive the store key; the store screen also
					// gets Prev set to Offer.
					Intent intentActionLocalization = new Intent(this, typeof(MapActivity));
                    intentActionLocalization.PutExtra("SocieteCydeLiaCle", societeCydeliaRMobile.societeCydelia.societeCydelia_cle);
                    intentActionLocalization.PutExtra("Type", "Store");
					StartActivity(intentActionLocalization);
                    break;

                case Resource.Id.action_store:
					Intent intentActionStore = new Intent(this, typeof(StoreActivity));
                    intentActionStore.PutExtra("SocieteCydeLiaCle", societeCydeliaRMobile.societeCydelia.societeCydelia_cle);
					intentActionStore.PutExtra("Prev", "Offer");
					StartActivity(intentActionStore);
                    break;
			}
			return base.OnOptionsItemSelected(item);
		}

		void CleanLists()
		{
			if (listUri != null)
				listUri.Clear();
		}


		/// <summary>
		/// DoInBackground runs LoadData off the UI thread; OnPostExecute then hides the progress
		/// bar and runs LoadViewModel on the UI thread.
		/// </summary>
		private class AsyncHttpTask : AsyncTask
		{

			OfferActivity offerActivity;


			public AsyncHttpTask(OfferActivity offerActivity)
			{
				this.offerActivity = offerActivity;
			}


			protected override void OnPreExecute()
			{
				base.OnPreExecute();
			}


			protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
			{
				offerActivity.LoadData();
				// Returns null because results travel through the activity's fields.
				return null;
			}


			protected override void OnPostExecute(Java.Lang.Object result)
			{
				base.OnPostExecute(result);

				offerActivity.progressBar.Visibility = ViewStates.Gone;

				offerActivity.LoadViewModel();
			}
		}
	}
}
