using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;

using AppsCydeLia.Db;

using Pelnerex.Adapters;
using Pelnerex.Helpers;
using Pelnerex.Models;
using AppsCydeLia.Models;
using AppsCydeLia.ModelsExternes;


using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Pelnerex.Activities
{
    [Activity(Label = "@string/app_name", Theme = "@style/MyTheme.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class OfferOfStoreActivity : AppCompatActivity
    {
		DBSqlite db;

		Toolbar toolbar;

		RecyclerView recyclerView;

		OfferListAdapter adapter;

        List<OfferViewModel> listOffers;


		public OfferOfStoreActivity()
		{
			listOffers = new List<OfferViewModel>();
			db = DBSqlite.GetInstance();
		}


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.OfferOfStoreLayout);

			try
			{
				toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
                SetSupportActionBar(toolbar);
				SupportActionBar.Title = I18NPortable.I18N.Current["OfferOfStore.Title"];
				SupportActionBar.SetDisplayHomeAsUpEnabled(true);

				// Offers
				using (MemoryStream mStream = new MemoryStream(Encoding.Unicode.GetBytes(Intent.Extras.GetString("Offres"))))
				{
					// The "Offres" extra holds the offers as a JSON list, passed to the serializer
					// as UTF-16 bytes, an encoding it detects by itself. A missing extra or
					// malformed JSON throws and ends in the catch below.
					DataContractJsonSerializer serial = new DataContractJsonSerializer(typeof(List<OfferViewModel>));
					listOffers = serial.ReadObject(mStream) as List<OfferViewModel>;
				}

				ImageView logo = FindViewById<ImageView>(Resource.Id.logo);

				logo.SetImageResource(Resource.Drawable.corporateologoactivity);

				ImageView logoClient = FindViewById<ImageView>(Resource.Id.logoClient);

				ImageView colorHeaderProfile = FindViewById<ImageView>(Resource.Id.color_header_profile);

				// idProfil is used as an index into Globals.listProfils. The drawable name is
				// lowercased to match resource naming, e.g. domainKey "Gold" gives "carte_gold".
				// Without a profile the header strip is hidden.
				if (db != null && db.GetParametres(0).parametres.idProfil != null)
				{
					string name = "carte_" + Globals.listProfils[(int)db.GetParametres(0).parametres.idProfil].domainKey;

					colorHeaderProfile.SetImageResource(Resources.GetIdentifier(name.ToLower(), "drawable", PackageName));
				}
				else
				{
					colorHeaderProfile.Visibility = ViewStates.Gone;
				}

				recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
				// The RecyclerView's own size does not depend on how many rows it holds, so layout
				// passes can be skipped.
				recyclerView.HasFixedSize = true;
				RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(this);
				recyclerView.SetLayoutManager(layoutManager);

				adapter = new OfferListAdapter(this, listOffers);
				adapter.ItemClick += OnItemClick;
				recyclerView.SetAdapter(adapter);
			}
			catch (Exception)
			{
                // Any failure while building the screen leaves it with an empty offer list instead
                // of crashing.
                CleanLists();
			}
        }


        void CleanLists()
		{
			if (listOffers != null)
				listOffers.Clear();
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
		{
			int id = item.ItemId;

			switch (id)
			{
				case Android.Resource.Id.Home:
					// The offers held by this screen are dropped before it closes.
					CleanLists();
					Finish();
					break;
			}
			return base.OnOptionsItemSelected(item);
		}


        protected override void OnDestroy()
        {
            base.OnDestroy();
        }


        public void OnItemClick(object sender, int position)
        {
            // Open Offer Activity
			Intent intent = new Intent(this, typeof(OfferActivity));
			intent.PutExtra("ArticleCydeLiaCle", listOffers[position].Id);
            intent.PutExtra("Prev", "Store");
			StartActivity(intent);

			// Uptate ToRead
			adapter.GetListOffers()[position].bToRead = false;
			// The offer is marked read only after the detail screen has been started, and only
			// that row is rebound.
			adapter.NotifyItemChanged(position);
        }
    }


    /// <summary>
    /// NoHistory keeps the slideshow off the back stack once another screen opens.
    /// </summary>
    [Activity(Label = "@string/app_name", NoHistory = true, Theme = "@style/MyTheme.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SlideshowActivity : AppCompatActivity
    {
        SlideshowAdapter adapter;
		ViewPager viewPager;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            DisplayMetrics displayMetrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(displayMetrics);

            SetContentView(Resource.Layout.Slideshow);

			DBSqlite db = DBSqlite.GetInstance();

            viewPager = FindViewById<ViewPager>(Resource.Id.widget_slideshow);
            // Three pages on each side of the current one stay alive while swiping.
            viewPager.OffscreenPageLimit = 3;
            adapter = new SlideshowAdapter(SupportFragmentManager);
            viewPager.Adapter = adapter;

			CirclePageIndicator indicator = FindViewById<CirclePageIndicator>(Resource.Id.widget_expire);
			indicator.SetViewPager(viewPager);
			// Sizes are given in dp and scaled by density, e.g. 4 dp at density 2.0 gives an 8 px
			// radius.
			indicator.SetRadius(4 * Resources.DisplayMetrics.Density);
			// Color.ParseColor throws unless the string is in a format it accepts, such as
			// "#RRGGBB".
			indicator.SetPageColor(Color.ParseColor(Resources.GetString(Resource.String.slideshow_paging_indicator_color_page)));
			indicator.SetStrokeColor(Color.ParseColor(Resources.GetString(Resource.String.slideshow_paging_indicator_color_border)));
			indicator.SetStrokeWidth(1 * Resources.DisplayMetrics.Density);
			indicator.SetFillColor(Color.ParseColor(Resources.GetString(Resource.String.slideshow_paging_indicator_color_fill)));

            CheckBox hide = FindViewById<CheckBox>(Resource.Id.hide);
			hide.Text = I18NPortable.I18N.Current["Slideshow.Hide"];

			Button button = FindViewById<Button>(Resource.Id.button);
			button.Text = I18NPortable.I18N.Current["Slideshow.Button"];

			button.Click += (object sender, System.EventArgs e) => {
				
                // The hide choice is saved before the network check, so it persists whichever
                // screen follows.
                Parametres parameters = db.GetParametres(0).parametres;

                // Hide Slideshow
                parameters.hideSlide = hide.Checked;

				db.SetParametres(parameters);

				//Check Network Availability
				ConnectivityManager conManager = (ConnectivityManager)GetSystemService(ConnectivityService);
				NetworkInfo info = conManager.ActiveNetworkInfo;

				// Only a connected network leads to SplashActivity. Otherwise the dialog's button
				// opens MainActivity.
				if (info != null && info.IsConnected)
                {
	                StartActivity(new Intent(this, typeof(SplashActivity)));

	                Finish();
                }
                else
                {
					Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this, Resource.Style.DialogTheme);
					
					alert.SetTitle(I18NPortable.I18N.Current["SlideshowNoNetwork.Title"]);
                    alert.SetMessage(I18NPortable.I18N.Current["SlideshowNoNetwork.Text"]);
                    alert.SetPositiveButton(I18NPortable.I18N.Current["SlideshowNoNetwork.Button"], (s, v) => {

                        StartActivity(new Intent(this, typeof(MainActivity)));

                        Finish();
                    });

                    alert.Show();
                }
            };
        }
    }
}
