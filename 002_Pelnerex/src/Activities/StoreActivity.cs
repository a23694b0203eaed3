/*
 * Shows the detail screen of one store, chosen by the "SocieteCydeLiaCle" intent extra. OnCreate
 * sets up the toolbar and views and starts an AsyncTask whose worker step loads the store and its
 * deal and event articles from the database. Its UI step then hides the progress bar and builds
 * offer view models, the photo slideshow and an HTML description. The options menu is refreshed at
 * the end of that step, so the location, offers, call and mail items are shown or hidden according
 * to the loaded data; before loading they are hidden. Menu actions open the map, the offers, the
 * dialer or a mail app, or go back to MainActivity.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

using Pelnerex.Adapters;
using Pelnerex.Helpers;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Webkit;
using Android.Graphics;
using Android.OS;


using AppsCydeLia.Models;
using AppsCydeLia.Db;
using Android.Support.V4.View;
using AppsCydeLia.ModelsExternes;
using I18NPortable;

namespace Pelnerex.Activities
{
    [Activity(Label = "@string/app_name", Theme = "@style/MyTheme.Base", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class StoreActivity : AppCompatActivity
    {
        /// <summary>
        /// The worker step calls LoadData off the UI thread, and only after it returns does
        /// OnPostExecute call LoadViewModel, which reads the fields LoadData sets and touches
        /// views, so it must stay on the UI thread.
        /// </summary>
        private class AsyncHttpTask : AsyncTask
        {
            private StoreActivity storeActivity;

            public AsyncHttpTask(StoreActivity storeActivity)
            {
                this.storeActivity = storeActivity;
            }
            protected override void OnPreExecute()
            {
                base.OnPreExecute();
            }

            protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
            {
                storeActivity.LoadData();
                return null;
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);

                storeActivity.progressBar.Visibility = ViewStates.Gone;

                storeActivity.LoadViewModel();
            }
        }

        Android.Support.V7.Widget.Toolbar toolbar;
        /// <summary>
        /// Static fields are shared by every instance of this activity and are overwritten in each
        /// OnCreate.
        /// </summary>
        static int screenHeight, screenWidth;

        ScrollView scrollView;
        /// <summary>
        /// Counts the entries added to listUri; it is reset in OnCreate and used in LoadViewModel
        /// to detect a store with no photo.
        /// </summary>
        static int uriNumber;
        DBSqlite db;
        public ProgressBar progressBar;

        Bundle bundleIntent;

        List<OfferViewModel> listOffers;

        // Book values récupérés en base de données
        SocieteCydeliaRMobileV1 societeCydeliaRMobile;
        List<ArticleCydeliaRMobileV1> listArticles;

        // Business values
        Societe societe;
        SocieteCydelia societeCydelia;

        List<string> listUri;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Reset here because the field is static and would otherwise carry a count over from
            // an earlier instance.
            uriNumber = 0;
            listUri = new List<string>();

            Point displaySize = new Point();
            // Display size in pixels; the width later sizes the slideshow and is passed to its
            // adapter.
            WindowManager.DefaultDisplay.GetSize(displaySize);
            screenHeight = displaySize.Y;
            screenWidth = displaySize.X;

            // A window feature has to be requested before SetContentView, otherwise Android
            // throws.
            Window.RequestFeature(WindowFeatures.IndeterminateProgress);

            SetContentView(Resource.Layout.StoreDetail);

            // Thèmes action bar
            toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progress_bar);

            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
            SupportActionBar.Title = I18N.Current["StoreDetail.Title"];

            scrollView = FindViewById<ScrollView>(Resource.Id.layoutStoreScrollView);

            // Load data
            try
            {
                db = DBSqlite.GetInstance();
            }
            catch (System.Exception) { }
            // The extras are read later by LoadData for the store key and by the Home action for
            // "Prev".
            bundleIntent = Intent.Extras;

            // Utilisation de la tâche async HTTP
            new AsyncHttpTask(this).Execute();
        }

        public void LoadData()
        {
            // Only deal and event articles are requested for this store.
            List<DBSqlite.TypeArticle> list = new List<DBSqlite.TypeArticle>();
            list.Add(DBSqlite.TypeArticle.Bons_plans);
            list.Add(DBSqlite.TypeArticle.Evenement);
            // Récupération en base de la société ciblée + la liste des articles rattachés
            var model = db.GetSocieteAvecListeArticles(bundleIntent.GetInt("SocieteCydeLiaCle"), list, sort: DBSqlite.SortFlags.ArticleTypeEtRangPuisDateDebutDesc, includeMedias: true);
            // The result is unpacked into fields that LoadViewModel and the options menu read
            // afterwards.
            societeCydeliaRMobile = model.societeAisRM;
            listArticles = model.lstArticlesAisRM;
        }

        public void LoadViewModel()
        {
            // On capte dans les statistiques le fait qu'on veille l'article
            db.Statistiques_IncNbLectures(societeCydeliaRMobile.societeCydeliaStats);

            // Dépaquetage de la societe
            societeCydelia = societeCydeliaRMobile.societeCydelia;
            var geolocalisation = societeCydeliaRMobile.geolocalisation;
            List<Media> medias = societeCydeliaRMobile.media;
            var metier = societeCydeliaRMobile.metier;
            // Dépaquetage de la société
            societe = societeCydeliaRMobile.societe;

            // Construction de la liste d'offres associées à ce store
            listOffers = new List<OfferViewModel>();
            // Each article becomes one OfferViewModel; entries whose articleCydelia is null are
            // skipped and produce no offer.
            foreach (ArticleCydeliaRMobileV1 articleCydeLiaRmobile in listArticles)
            {
                // Dépaquetage des articles
                var articleCydelia = articleCydeLiaRmobile.articleCydelia;
                if (articleCydelia == null)
                {
                    continue;
                }

                // Dépaquetage des articles / Utilité
                var mediaArticle = articleCydeLiaRmobile.media;

                // Dépaquetage des articles / Stats
                var articleCydeliaStat = articleCydeLiaRmobile.articleCydeliaStats;

                // On remplit le modèle d'offre
                OfferViewModel offer = new OfferViewModel();
                offer.Id = articleCydelia.articleCydelia_cle;

                // Any other article type leaves Picto at its default value.
                switch (articleCydelia.type)
                {
                    case (int)DBSqlite.TypeArticle.Bons_plans:
                        offer.Picto = Resource.Drawable.picto_dispo_offers;
                        break;
                    case (int)DBSqlite.TypeArticle.Evenement:
                        offer.Picto = Resource.Drawable.picto_dispo_events;
                        break;
                    default:
                        break;
                }
                offer.Title = articleCydelia.titre;
                offer.Summary = articleCydelia.resume;
                // The store name is an empty string when the company is missing or has no
                // enseigne.
                if (societe != null)
                {
                    if (string.IsNullOrEmpty(societe.enseigne))
                    {
                        offer.Store = string.Empty;
                    }
                    else
                    {
                        offer.Store = societe.enseigne;
                    }
                }
                else
                {
                    offer.Store = string.Empty;
                }
                // UriMedia takes the uri of the first photo among the article's media and stays
                // unset when there is none.
                if (mediaArticle.Count > 0)
                {
                    foreach (Media media in mediaArticle)
                    {
                        if (media.type == (int)DBSqlite.TypeMedia.Photo)
                        {
                            offer.UriMedia = media.uri;
                            break;
                        }
                    }
                }
                // Without stats the offer is neither a favourite nor marked to read.
                if (articleCydeliaStat != null)
                {
                    offer.bFavorite = articleCydeliaStat.bFavori;
                    offer.bToRead = articleCydeliaStat.bALire;
                }
                else
                {
                    offer.bFavorite = false;
                    offer.bToRead = false;
                }

                listOffers.Add(offer);
            }

            // ===========================
            // Diaporama
            // ===========================

            if (medias.Count > 0)
            {
                // Only photo media are added to the slideshow; other media types are ignored.
                foreach (Media media in medias)
                {
                    // Photos diaporama
                    if (media.type == (int)DBSqlite.TypeMedia.Photo)
                    {
                        listUri.Add(media.uri);
                        uriNumber++;
                    }
                }
            }
            else
            {
                // Image vide en l'absence de média
                listUri.Add(string.Empty);
                // With no media at all, a single empty entry gives the pager one page.
                uriNumber++;
            }

            // Image vide en l'absence de photo
            if (uriNumber == 0)
            {
                // Covers media that contain no photo, e.g. two media of other types leave
                // uriNumber at 0, so one empty entry is added here.
                listUri.Add(string.Empty);
                uriNumber++;
            }

            Android.Support.V4.View.ViewPager viewPagerImages = FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.viewpagerImages);
            // Height is two thirds of the screen width using integer division, e.g. a width of
            // 1080 px gives 720 px.
            viewPagerImages.LayoutParameters = new FrameLayout.LayoutParams(screenWidth, (screenWidth * 2 / 3));
            ImageSlideAdapter imageSlideAdapter = new ImageSlideAdapter(this, listUri, screenWidth);
            viewPagerImages.Adapter = imageSlideAdapter;
            CirclePageIndicator ciViewPagerImagesIndicator = FindViewById<CirclePageIndicator>(Resource.Id.circleimage);

            ciViewPagerImagesIndicator.SetViewPager(viewPagerImages);
            float density = Resources.DisplayMetrics.Density;
            // Sizes are given in dp and converted with the display density, e.g. density 2 gives a
            // radius of 8 px and a stroke of 2 px.
            ciViewPagerImagesIndicator.SetRadius(4 * density);
            // Colour resources are read as strings and parsed into Color values.
            ciViewPagerImagesIndicator.SetPageColor(Color.ParseColor(Resources.GetString(Resource.Color.white)));
            ciViewPagerImagesIndicator.SetStrokeColor(Color.ParseColor(Resources.GetString(Resource.Color.rich_carmine)));
            ciViewPagerImagesIndicator.SetStrokeWidth(1 * density);
            ciViewPagerImagesIndicator.SetFillColor(Color.ParseColor(Resources.GetString(Resource.Color.indicator_fill)));

            // ===========================
            // Description
            // ===========================

            // Intégration d'un fragment (WebView)
            WebView webViewInfo = FindViewById<WebView>(Resource.Id.webviewStoreDescription);
            // A style block is built first and the company's commentaire HTML is appended after
            // it, so the rules apply to that content.
            string css = "";
            css += "<style>";
            css += "hr { height: 1px; color: #A0C522; background-color: #A0C522; width: 100%; border: none; }";
            css += "h3 { color: #A0C522; text-align: center; margin: 0.5em 0 0.2em }";
            css += ".title { color: #E95312; margin: 0.5em 0 }";
            css += "#description { text-align: center; }";
            css += "p { color: #545454; margin: 0.5em 0 }";
            css += "a { color: #545454; }";
            css += "sup { font-size: 0.5em }";
            css += "</style>";
            css += societeCydelia.commentaire;
            // The page is loaded from an in-memory string with no base URL, as UTF-8 HTML.
            webViewInfo.LoadDataWithBaseURL(null, css, "text/html", "utf-8", null);

            // Triggers OnPrepareOptionsMenu again now that listOffers, listArticles and societe
            // are filled.
            SupportInvalidateOptionsMenu();
        }

        /// <summary>
        /// Pads a header with trailing spaces until its drawn width reaches the widest localized
        /// weekday name, e.g. with a widest day of 120 px and a header of 80 px, spaces are added
        /// until the header measures at least 120 px. A header already that wide is returned
        /// unchanged.
        /// </summary>
        private string FormatHeader(string header)
        {
            Android.Graphics.Paint paint = new Android.Graphics.Paint();
            Android.Graphics.Rect bounds = new Android.Graphics.Rect();

            paint.SetTypeface(Android.Graphics.Typeface.Default);
            // The text size is 14 multiplied by the display density, giving pixels for a 14-unit
            // font.
            paint.TextSize = 14 * this.Resources.DisplayMetrics.Density; //Valeur en pixel convertis en sp

            // dimension du texte
            float lundi = paint.MeasureText(I18N.Current["StoreDetail.Monday"].Replace("\r\n", ""));
            // Line breaks are removed from each name before measuring so that only the visible
            // text counts.
            float mardi = paint.MeasureText(I18N.Current["StoreDetail.Tuesday"].Replace("\r\n", ""));
            float mercredi = paint.MeasureText(I18N.Current["StoreDetail.Wednesday"].Replace("\r\n", ""));
            float jeudi = paint.MeasureText(I18N.Current["StoreDetail.Thursday"].Replace("\r\n", ""));
            float vendredi = paint.MeasureText(I18N.Current["StoreDetail.Friday"].Replace("\r\n", ""));
            float samedi = paint.MeasureText(I18N.Current["StoreDetail.Saturday"].Replace("\r\n", ""));
            float dimanche = paint.MeasureText(I18N.Current["StoreDetail.Sunday"].Replace("\r\n", ""));

            // Nested Max calls keep the largest of the seven widths.
            float larg = Max(dimanche, Max(samedi, Max(vendredi, Max(jeudi, Max(mercredi, Max(mardi, lundi))))));

            // The loop stops as soon as the measured width reaches larg.
            for (int i = 0; paint.MeasureText(header) < larg; i++)
            {
                header += " ";
            }

            return header;
        }

        private float Max(float a, float b)
        {
            // When both values are equal, b is returned.
            if (a > b)
            {
                return a;
            }
            return b;
        }

        /// <summary>
        /// Both call items get the same generic title here; OnPrepareOptionsMenu replaces it with
        /// the actual number.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.store_detail_menu, menu);
            menu.FindItem(Resource.Id.storeDetailMenu_Map).SetTitle(I18N.Current["Menu.Localization"]);
            menu.FindItem(Resource.Id.storeDetailMenu_Offers).SetTitle(I18N.Current["Menu.SeeOffers"]);
            menu.FindItem(Resource.Id.storeDetailMenu_Call1).SetTitle(I18N.Current["Menu.Call"]);
            menu.FindItem(Resource.Id.storeDetailMenu_Call2).SetTitle(I18N.Current["Menu.Call"]);
            menu.FindItem(Resource.Id.storeDetailMenu_Mail).SetTitle(I18N.Current["Menu.Mail"]);

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// This also runs before data has loaded, when listOffers and societe are still null, so
        /// offers, location, call and mail items start hidden.
        /// </summary>
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            var mapMenu = menu.FindItem(Resource.Id.storeDetailMenu_Map);
            var offerMenu = menu.FindItem(Resource.Id.storeDetailMenu_Offers);
            var call1Menu = menu.FindItem(Resource.Id.storeDetailMenu_Call1);
            var call2Menu = menu.FindItem(Resource.Id.storeDetailMenu_Call2);
            var mailMenu = menu.FindItem(Resource.Id.storeDetailMenu_Mail);

            if (listOffers == null)
            {
                // The offers item is hidden when there is no list or the list is empty.
                offerMenu.SetVisible(false);
            }
            else if (listOffers.Count < 1)
            {
                offerMenu.SetVisible(false);
            }
            else if (listArticles.Count == 1)
            {
                // When listArticles holds exactly one article the title switches to the singular
                // wording.
                offerMenu.SetTitle(I18N.Current["StoreDetail.SeeOffer"]);
            }

            if (societe != null)
            {
                // Bouton QRCode
                bool qrAffichable = false;
                // The location item stays visible only if at least one article has a type that is
                // neither Qrcode nor Inconnu.
                foreach (var article in listArticles)
                {
                    if (article.articleCydelia.type != (int)DBSqlite.TypeArticle.Qrcode && article.articleCydelia.type != (int)DBSqlite.TypeArticle.Inconnu)
                    {
                        qrAffichable = true;
                    }
                }
                if (!qrAffichable)
                {
                    mapMenu.SetVisible(false);
                }

                // Téléphone pro
                if (string.IsNullOrWhiteSpace(societe.coord.tel))
                {
                    call1Menu.SetVisible(false);
                }
                else
                {
                    // The phone number is inserted into the localized title.
                    call1Menu.SetTitle(I18N.Current.Translate("StoreDetail.Call", societe.coord.tel));
                }

                // Téléphone pro 2
                if (string.IsNullOrWhiteSpace(societe.coord.mobile))
                {
                    // The second call item is hidden when the mobile number is blank or equals the
                    // first number.
                    call2Menu.SetVisible(false);
                }
                else
                {
                    // On n'affiche pas le second numéro si les deux numéros sont identiques
                    if (!string.IsNullOrWhiteSpace(societe.coord.tel) && societe.coord.tel.Equals(societe.coord.mobile))
                    {
                        call2Menu.SetVisible(false);
                    }
                    else
                    {
                        call2Menu.SetTitle(I18N.Current.Translate("StoreDetail.Call", societe.coord.mobile));
                    }
                }

                // Email
                if (string.IsNullOrWhiteSpace(societe.coord.email))
                {
                    // The mail item is hidden when no email address is set.
                    mailMenu.SetVisible(false);
                }
            }
            else
            {
                // Société pas encore chargée ou absente
                mapMenu.SetVisible(false);
                call1Menu.SetVisible(false);
                call2Menu.SetVisible(false);
                mailMenu.SetVisible(false);
            }

            return base.OnPrepareOptionsMenu(menu);
        }

        /// <summary>
        /// Empties listArticles only; listOffers is left as it is.
        /// </summary>
        private void CleanLists()
        {
            if (listArticles != null)
            {
                listArticles.Clear();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    {
                        CleanLists();

                        // On prépare l'appel MainActivity avec le bon onglet => on appelle l'activité que si la précédente n'était pas un onglet ou que l'onglet n'était pas le bon
                        if (!string.IsNullOrEmpty(bundleIntent.GetString("Prev")) && !bundleIntent.GetString("Prev").Equals("Store"))
                        {
                            // Reached only when a non-empty "Prev" other than "Store" was passed;
                            // MainActivity opens at position 2 and ClearTop removes activities
                            // above an existing instance of it in the task.
                            Intent mainIntent = new Intent(this, typeof(MainActivity));
                            mainIntent.PutExtra("Position", 2);
                            mainIntent.SetFlags(ActivityFlags.ClearTop);
                            StartActivity(mainIntent);
                        }
                        // This activity finishes in both cases, going back to whatever lies below
                        // it when MainActivity is not started.
                        Finish();
                        break;
                    }
                case Resource.Id.storeDetailMenu_Map:
                    {
                        Intent intent = new Intent(this, typeof(MapActivity));
                        // The map screen receives the store key and "Store" as its type.
                        intent.PutExtra("SocieteCydeLiaCle", societeCydelia.societeCydelia_cle);
                        intent.PutExtra("Type", "Store");
                        StartActivity(intent);
                        break;
                    }
                case Resource.Id.storeDetailMenu_Offers:
                    {
                        // Nothing happens when there are no offers.
                        if (listOffers != null && listOffers.Count > 0)
                        {
                            Intent intent;
                            // Affichage de l'offre unique
                            if (listOffers.Count == 1)
                            {
                                intent = new Intent(this, typeof(OfferActivity));
                                // A single offer opens OfferActivity directly with its id.
                                intent.PutExtra("ArticleCydeLiaCle", listOffers[0].Id);
                            }
                            // Affichage liste d'offres
                            else
                            {
                                intent = new Intent(this, typeof(OfferOfStoreActivity));

                                // Several offers are serialized to JSON and passed as the "Offres"
                                // string extra, with the bytes turned into text through
                                // Encoding.Default.
                                DataContractJsonSerializer ser = new DataContractJsonSerializer(listOffers.GetType());
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    ser.WriteObject(ms, listOffers);
                                    intent.PutExtra("Offres", Encoding.Default.GetString(ms.ToArray()));
                                }
                            }
                            // "Prev" set to "Store" tells the next screen which activity opened
                            // it.
                            intent.PutExtra("Prev", "Store");
                            StartActivity(intent);
                        }
                        break;
                    }
                case Resource.Id.storeDetailMenu_Call1:
                    {
                        var uri = Android.Net.Uri.Parse("tel:" + societe.coord.tel);
                        // ActionDial opens the dialer with the number filled in; the user still
                        // has to place the call.
                        var intent = new Intent(Intent.ActionDial, uri);
                        StartActivity(intent);
                        break;
                    }
                case Resource.Id.storeDetailMenu_Call2:
                    {
                        var uri = Android.Net.Uri.Parse("tel:" + societe.coord.mobile);
                        var intent = new Intent(Intent.ActionDial, uri);
                        StartActivity(intent);
                        break;
                    }
                case Resource.Id.storeDetailMenu_Mail:
                    {
                        var email = new Intent(Intent.ActionSend);
                        email.PutExtra(Intent.ExtraEmail, new string[] { societe.coord.email });
                        // The message/rfc822 type points the chooser at email apps, and the
                        // recipient is given as a one-element array.
                        email.SetType("message/rfc822");
                        StartActivity(email);
                        break;
                    }
            }
            // The base result is returned for every item, whether it was handled above or not.
            return base.OnOptionsItemSelected(item);
        }
    }
}
