/*
 * Hosts the store filters as tabs. A FilterAdapter built with type "store" supplies the ViewPager
 * pages, and the TabLayout creates one tab per page. OnCreate sets Globals.RebuildStores to All
 * and shows the profile logo as the offer filter screen does. Pages relabel tabs through
 * UpdateTitle once OnCreate has set up tabLayout. The floating button and the home button both
 * just finish the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V4.View;
using Android.Support.Design.Widget;
using Android.Views;
using Pelnerex.Adapters;
using Android.Content;
using Pelnerex.Models;
using Android.Widget;
using AppsCydeLia.Db;
using I18NPortable;
using System;

namespace Pelnerex.Activities
{
    /// <summary>
    /// Locked to portrait, so rotation does not recreate the filter screen.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/MyTheme.Base",
	ScreenOrientation = ScreenOrientation.Portrait)]
    public class FilterStoreActivity : AppCompatActivity
    {
        //----------------------------------------------------------------------------//
        //--------------------------> PROPERTIES <------------------------------------//
        //----------------------------------------------------------------------------//

        Android.Support.V7.Widget.Toolbar toolbar;

        /// <summary>
        /// Assigned in OnCreate and used by UpdateTitle; before OnCreate it is null.
        /// </summary>
        TabLayout tabLayout;
        Android.Support.Design.Widget.FloatingActionButton fab;

        /// <summary>
        /// Gets or sets the view pager.
        /// </summary>
        /// <value>The view pager.</value>
        public ViewPager ViewPager { get; set; }

        //-------------------------------> END <--------------------------------------//

        //----------------------------------------------------------------------------//
        //--------------------------> METHODES <------------------------------------//
        //----------------------------------------------------------------------------//
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FilterActivity);

            // Sets the store rebuild flags to All each time this screen is created.
            Globals.RebuildStores = Globals.FilterFlags.All;

            toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

            SetSupportActionBar(toolbar);
            SupportActionBar.Title = I18N.Current["Filters.Title"];
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            var db = DBSqlite.GetInstance();

            FindViewById<ImageView>(Resource.Id.ImageLocation).SetImageResource(Resource.Drawable.icoloc);
            FindViewById<ImageView>(Resource.Id.iconNotification);

            var logo = FindViewById<ImageView>(Resource.Id.iconLogo);

            if (db != null && db.GetParametres(0).parametres.idProfil != null)
            {
                // The profile id indexes Globals.listProfils, and "carte_" plus its domainKey,
                // lowercased, names the drawable.
                var recId = Resources.GetIdentifier(("carte_" + Globals.listProfils[db.GetParametres(0).parametres.idProfil.Value].domainKey).ToLower(), "drawable", PackageName);
                logo.SetImageResource(recId);
            }
            else
            {
                // Without a database or a profile id the logo is hidden.
                logo.Visibility = Android.Views.ViewStates.Gone;
            }


            ViewPager = FindViewById<ViewPager>(Resource.Id.viewPager);

            // The "store" type is what makes the shared FilterAdapter and its pages work on store
            // filters.
            var filter = new FilterAdapter(SupportFragmentManager, "store", this);
            ViewPager.Adapter = filter;

            tabLayout = FindViewById<TabLayout>(Resource.Id.tabs);
            // The tabs are created here from the adapter's pages, which UpdateTitle depends on.
            tabLayout.SetupWithViewPager(ViewPager);

            fab = FindViewById<Android.Support.Design.Widget.FloatingActionButton>(Resource.Id.fab);

            fab.Click += (sender, e) =>
            {
                Finish();
            };
        }



        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            {
                Finish();
            }
            return base.OnOptionsItemSelected(item);
        }

        public void UpdateTitle(int position, string title)
        {
            // GetTabAt returns null for a position with no tab, so callers must pass a valid
            // index, such as 0 for the universe tab.
            tabLayout.GetTabAt(position).SetText(title);
        }

        //-------------------------------> END <--------------------------------------//
    }
}
