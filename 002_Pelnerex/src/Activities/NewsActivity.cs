/*
 * Shows the detail screen for one news article, picked by the integer extra ArticleCydeLiaCle in
 * the starting intent. OnCreate measures the screen, sets up the toolbar and starts an
 * AsyncHttpTask. The task's background step calls LoadData, which reads the article record from
 * the SQLite helper. Its UI-thread step then hides the progress bar and calls LoadViewModel. That
 * method counts a read and fills the image slider, the store address, the validity period and the
 * HTML description. LoadData must finish before LoadViewModel runs, and the task's step order
 * ensures this.
 */
using System;
using System.Collections.Generic;
using System.Net;

using Android.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Webkit;

using AppsCydeLia.Db;
using AppsCydeLia.Models;
using AppsCydeLia.ModelsExternes;

using Pelnerex.Helpers;
using Pelnerex.Models;
using Pelnerex.Adapters;

using Toolbar = Android.Support.V7.Widget.Toolbar;


namespace Pelnerex.Activities
{
    [Activity(Label = "@string/app_name", Theme = "@style/MyTheme.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NewsActivity : AppCompatActivity
    {
		// UI
		Toolbar toolbar;
		/// <summary>
		/// Static, so every instance of this activity shares these; each OnCreate overwrites them
		/// with the current display size in pixels.
		/// </summary>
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
        /// <summary>
        /// Image URIs handed to the header slider; filled once by LoadViewModel and emptied by
        /// CleanLists when leaving through Home.
        /// </summary>
        List<String> listUri;
        /// <summary>
        /// Set on the background thread by LoadData and read on the UI thread by LoadViewModel.
        /// </summary>
        ArticleCydeliaRMobileV1 articleCydeliaRMobile;
        

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            
            listUri = new List<String>();
            // uriNumber is static, so it must be reset here; a count left by an earlier instance
            // would stop the later uriNumber == 0 fallback from adding an empty page.
            uriNumber = 0;

            Point pointSize = new Point();
            WindowManager.DefaultDisplay.GetSize(pointSize);
            screenHeight = pointSize.Y;
            screenWidth = pointSize.X;

            // Android requires window features to be requested before SetContentView adds content,
            // and throws if the order is reversed.
            Window.RequestFeature(WindowFeatures.IndeterminateProgress);
            SetContentView(Resource.Layout.NewsLayout);

            toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            progressBar = FindViewById<ProgressBar>(Resource.Id.toolbar_progress_bar);

            SetSupportActionBar(toolbar);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.SetHomeButtonEnabled(true);
			SupportActionBar.SetDisplayShowTitleEnabled(true);
			SupportActionBar.Title = I18NPortable.I18N.Current["NewsDetail.Title"];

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
        /// Runs on the AsyncTask's background thread, so it only reads the database and touches no
        /// views.
        /// </summary>
        public void LoadData()
        {
            // Article
            articleCydeliaRMobile = (db.GetArticleAvecSociete(bundleIntent.GetInt("ArticleCydeLiaCle"), true)).articleAisRM;
        }


        public void LoadViewModel()
        {
            // Counts this opening as one read in the article's statistics before the view is
            // built.
            db.Statistiques_IncNbLectures(articleCydeliaRMobile.articleCydeliaStats);

            ArticleCydelia article = articleCydeliaRMobile.articleCydelia;
            CategorieCydeLia categorie = articleCydeliaRMobile.categorieCydeLia;
            List<Media> medias = articleCydeliaRMobile.media;
            UniversCydeLia univers = articleCydeliaRMobile.universCydeLia;


            // Queries the same article key again to take the store half of the result; LoadData
            // keeps only the article half.
            SocieteCydeliaRMobileV1 societeCydeliaRMobile = (db.GetArticleAvecSociete(bundleIntent.GetInt("ArticleCydeLiaCle"), true)).societeAisRM;

            Geolocalisation geolocation = societeCydeliaRMobile.geolocalisation;
            List<Media> store_medias = societeCydeliaRMobile.media;
            Metier metier = societeCydeliaRMobile.metier;
            Societe store = societeCydeliaRMobile.societe;
            SocieteCydelia societeCydeLia = societeCydeliaRMobile.societeCydelia;


            // Image Header
            int count = medias.Count;
            int count_store = store_medias.Count;

            // The header uses the article's photos when the article has any media. Otherwise it
            // uses the store's photos, and failing that a single empty URI. Only media of type
            // Photo are kept, so an article whose two media are both non-photos adds nothing and
            // leaves uriNumber at 0.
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
            else if (count_store > 0)
            {
                for (int i = 0; i < count_store; i++)
                {
                    if (store_medias[i].type == (int)DBSqlite.TypeMedia.Photo)
                    {
                        listUri.Add(store_medias[i].uri);
                        uriNumber++;
                    }
                }
            }
            else
            {
				listUri.Add(String.Empty);
				uriNumber++;
            }
            // Catches the case above where media existed but none were photos, so the slider
            // always gets at least one page; the empty string goes to the adapter as is.
            if (uriNumber == 0)
            {
				listUri.Add(String.Empty);
				uriNumber++;
            }

            ViewPager widgetImagesHeaderTop = FindViewById<ViewPager>(Resource.Id.widget_images_header_top);
            // Fixes the slider at full screen width with a 3:2 shape; the multiplication runs
            // first, so a 1080 px wide screen gives 1080 * 2 / 3 = 720 px.
            widgetImagesHeaderTop.LayoutParameters = new FrameLayout.LayoutParams(screenWidth, screenWidth * 2 / 3);
            ImageSlideAdapter imageSlideAdapter = new ImageSlideAdapter(this, listUri, screenWidth);
            widgetImagesHeaderTop.Adapter = imageSlideAdapter;
            CirclePageIndicator imagesIndicator = FindViewById<CirclePageIndicator>(Resource.Id.widget_expire);
            imagesIndicator.SetViewPager(widgetImagesHeaderTop);
            // Radius and stroke are given in dp and scaled to pixels by display density: at
            // density 2.0 the radius is 8 px and the stroke 2 px.
            imagesIndicator.SetRadius(4 * Resources.DisplayMetrics.Density);
            imagesIndicator.SetPageColor(Color.ParseColor(Resources.GetString(Resource.String.offer_detail_header_indicator_paging_color)));
            imagesIndicator.SetStrokeColor(Color.ParseColor(Resources.GetString(Resource.String.offer_detail_header_indicator_stroke_color)));
            imagesIndicator.SetStrokeWidth(1 * Resources.DisplayMetrics.Density);
            imagesIndicator.SetFillColor(Color.ParseColor(Resources.GetString(Resource.String.offer_detail_header_indicator_fill_color)));


            // Details
            TextView title = FindViewById<TextView>(Resource.Id.widget_title);
            TextView nameShop = FindViewById<TextView>(Resource.Id.widget_name_store);
            TextView street = FindViewById<TextView>(Resource.Id.widget_street);
            TextView complementStreet = FindViewById<TextView>(Resource.Id.widget_complement_street);
            TextView addStreet = FindViewById<TextView>(Resource.Id.widget_add_street);
            TextView zipCode = FindViewById<TextView>(Resource.Id.widget_zip_code);
            TextView city = FindViewById<TextView>(Resource.Id.widget_city);
            TextView validity = FindViewById<TextView>(Resource.Id.widget_validity);

            Android.Webkit.WebView description = FindViewById<Android.Webkit.WebView>(Resource.Id.webview_news_description);

            View boxValidity = FindViewById<View>(Resource.Id.box_title_news_validity);
            View separator = FindViewById<View>(Resource.Id.box_validity_separator);
            View boxDescription = FindViewById<View>(Resource.Id.box_description);
            TextView titleValidity = FindViewById<TextView>(Resource.Id.validity_title);
            titleValidity.Text = I18NPortable.I18N.Current["NewsDetail.ValidityTitle"];
            TextView titleDescription = FindViewById<TextView>(Resource.Id.description_title);
            titleDescription.Text = I18NPortable.I18N.Current["NewsDetail.DescriptionTitle"];

            // Every section is made visible first; the checks below hide only the parts that have
            // no data.
            boxValidity.Visibility = ViewStates.Visible;
            separator.Visibility = ViewStates.Visible;
            boxDescription.Visibility = ViewStates.Visible;
            titleValidity.Visibility = ViewStates.Visible;
            titleDescription.Visibility = ViewStates.Visible;

            // Title
            title.Text = article.titre;
            nameShop.Text = store.enseigne;
            // Each address line is shown trimmed, or set to Gone when null, empty or whitespace,
            // so blank lines take no space in the layout.
            if (!String.IsNullOrWhiteSpace(geolocation.adresse1))
				street.Text = geolocation.adresse1.Trim();
            else
                street.Visibility = ViewStates.Gone;
            if (!String.IsNullOrWhiteSpace(geolocation.adresse2))
                addStreet.Text = geolocation.adresse2.Trim();
            else
                addStreet.Visibility = ViewStates.Gone;
            if (!String.IsNullOrWhiteSpace(geolocation.complementAdresse))
                complementStreet.Text = geolocation.complementAdresse.Trim();
            else
                complementStreet.Visibility = ViewStates.Gone;
            if (!String.IsNullOrWhiteSpace(geolocation.codePostal))
                zipCode.Text = geolocation.codePostal.Trim();
            else
                zipCode.Visibility = ViewStates.Gone;
            if (!String.IsNullOrWhiteSpace(geolocation.ville))
                city.Text = geolocation.ville.Trim();
            else
                city.Visibility = ViewStates.Gone;

            // Validity
            string beginDay = article.dateDebutOffre.Substring(8, 2);
            // The dates are cut by fixed position, so dateDebutOffre and dateFinOffre must hold
            // the year at 0-3, the month at 5-6 and the day at 8-9, as in yyyy-MM-dd. They are
            // shown as dd/MM/yyyy, and a shorter string makes Substring throw.
            string beginMonth = article.dateDebutOffre.Substring(5, 2);
            string beginYear = article.dateDebutOffre.Substring(0, 4);
            string endDay = article.dateFinOffre.Substring(8, 2);
            string endMonth = article.dateFinOffre.Substring(5, 2);
            string endYear = article.dateFinOffre.Substring(0, 4);

			// The translated template receives the two formatted dates as its arguments.
			validity.Text = I18NPortable.I18N.Current.Translate("NewsDetail.ValidityText", $"{beginDay}/{beginMonth}/{beginYear}", $"{endDay}/{endMonth}/{endYear}");

            var sb = new SpannableStringBuilder();
            int length = validity.Text.Length;
            // Each formatted date is exactly 10 characters long, which sets both span widths. The
            // begin date is found by search. The second span always covers the last 10 characters,
            // which match the end date only when the translated text ends with it.
            int index = validity.Text.IndexOf($"{beginDay}/{beginMonth}/{beginYear}");
            sb.Append(validity.Text);
            sb.SetSpan(new StyleSpan(TypefaceStyle.Bold), index, index + 10, SpanTypes.ExclusiveExclusive);
            sb.SetSpan(new StyleSpan(TypefaceStyle.Bold), length - 10, length, SpanTypes.ExclusiveExclusive);
            validity.TextFormatted = sb;

            // For articles of type 8, the validity text, its title and the separator are hidden,
            // while the surrounding box stays visible.
            if (article.type == 8)
            {
				separator.Visibility = ViewStates.Gone;
				titleValidity.Visibility = ViewStates.Gone;
				validity.Visibility = ViewStates.Gone;
            }

            // News Description
            if (!String.IsNullOrWhiteSpace(article.description))
            {
                // A description without a <body> tag is wrapped in one whose text attribute takes
                // the colour string from resources; one that already contains the tag loads
                // unchanged.
                if (article.description.IndexOf("<body>") == -1)
                {
                    article.description = "<body text=\"" + Resources.GetString(Resource.String.offer_detail_description_color) + "\">" + article.description + "</body>";
                }

                // A null base URL and a null history URL load the HTML string as given, decoded as
                // UTF-8.
                description.LoadDataWithBaseURL(null, article.description, "text/html", "utf-8", null);
            }
            else
            {
                string descriptionText = I18NPortable.I18N.Current["NewsDetail.NoDescription"];
                // The localized fallback is HTML-encoded so characters such as < or & show as text
                // inside the paragraph.
                descriptionText = WebUtility.HtmlEncode(descriptionText);
                description.LoadDataWithBaseURL(null, "<p style=\"color: " + Resources.GetString(Resource.String.offer_detail_description_color) + "\">" + descriptionText + "</p>", "text/html", "utf-8", null);
            }
        }


		/// <summary>
		/// Empties the slider's URI list before the activity finishes.
		/// </summary>
		void CleanLists()
		{
			if (listUri != null)
                listUri.Clear();
		}


        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return base.OnCreateOptionsMenu(menu);
        }


		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				// The toolbar's up arrow, enabled in OnCreate, clears the list and closes this
				// screen.
				case Android.Resource.Id.Home:
					CleanLists();
					Finish();
					break;
                
                // These ids are matched but do nothing here; every item, handled or not, still
                // goes to the base implementation.
                case Resource.Id.action_localization:
                    break;

                case Resource.Id.action_meetings:
					break;

                case Resource.Id.action_store:
					break;
			}
			return base.OnOptionsItemSelected(item);
		}


		/// <summary>
		/// Performs the two loading steps in order: DoInBackground runs LoadData off the UI thread,
		/// and OnPostExecute then runs on the UI thread. That order makes sure the article fields
		/// are set before LoadViewModel reads them.
		/// </summary>
		private class AsyncHttpTask : AsyncTask
		{

			/// <summary>
			/// Keeps a strong reference to the activity for as long as the task lives.
			/// </summary>
			NewsActivity newsActivity;


			public AsyncHttpTask(NewsActivity newsActivity)
			{
				this.newsActivity = newsActivity;
			}


			protected override void OnPreExecute()
			{
				base.OnPreExecute();
			}


			protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
			{
				newsActivity.LoadData();
				// Returns null because the loaded data travels through the activity's fields, not
				// through the result.
				return null;
			}


			protected override void OnPostExecute(Java.Lang.Object result)
			{
				base.OnPostExecute(result);

				newsActivity.progressBar.Visibility = ViewStates.Gone;

				newsActivity.LoadViewModel();
			}
		}
	}
}
