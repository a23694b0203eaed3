/*
 * Switches the main screen between five sections (home, offers, stores, news, account) chosen from
 * a navigation drawer, all shown in one content frame. OnCreate builds the toolbar, the drawer
 * list and its toggle, then opens the section named by the "Position" extra. DisplayView is the
 * single entry point, used by the drawer, by startup and by Back. It keeps home out of the back
 * stack and stacks at most one other section. Fragments read the public drawer fields to hide
 * their menus while the drawer is open.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using I18NPortable;
using Pelnerex.Adapters;
using Pelnerex.Fragments;
using Pelnerex.Helpers;
using Pelnerex.Models;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Pelnerex.Activities
{
    [Activity(Label = "@string/app_name", Theme = "@style/MyTheme.Base", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : AppCompatActivity
    {
        /// <summary>
        /// Public so hosted fragments can read them: their OnPrepareOptionsMenu hides every menu
        /// item while drawerListView is visible in drawerLayout.
        /// </summary>
        public DrawerLayout drawerLayout;
        public ListView drawerListView;
        /// <summary>
        /// Indexed by drawer position. DisplayView uses the same index for the checked row and the
        /// action bar title, so the order here must match its switch cases.
        /// </summary>
        public List<NavDrawerItem> navDrawerItems;
        private MyActionBarDrawerToggle drawerToggle;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_main);

            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            drawerListView = FindViewById<ListView>(Resource.Id.left_drawer);

            // Rubriques: accueil, offres, magasins, actualités, mon compte (l'extra "Position" reprend cet ordre)
            navDrawerItems = new List<NavDrawerItem>();
            navDrawerItems.Add(new NavDrawerItem() { Title = I18N.Current["NavDrawer.Home"], Icon = Resource.Raw.icomoon_home });
            navDrawerItems.Add(new NavDrawerItem() { Title = I18N.Current["NavDrawer.Offers"], Icon = Resource.Raw.icomoon_offers });
            navDrawerItems.Add(new NavDrawerItem() { Title = I18N.Current["NavDrawer.Stores"], Icon = Resource.Raw.icomoon_stores });
            navDrawerItems.Add(new NavDrawerItem() { Title = I18N.Current["NavDrawer.News"], Icon = Resource.Raw.icomoon_news });
            navDrawerItems.Add(new NavDrawerItem() { Title = I18N.Current["NavDrawer.MyAccount"], Icon = Resource.Raw.icomoon_account });

            drawerListView.Adapter = new NavDrawerListAdapter(this, navDrawerItems);
            // The tapped row's position goes straight to DisplayView, so row order is the section
            // number.
            drawerListView.ItemClick += (sender, e) => DisplayView(e.Position);

            drawerToggle = new MyActionBarDrawerToggle(this, drawerLayout, Resource.String.drawer_open, Resource.String.drawer_close);
            // Invalidating on open and close reruns the fragments' OnPrepareOptionsMenu, which is
            // what hides or shows their items along with the drawer.
            drawerToggle.DrawerOpened += (sender, e) => InvalidateOptionsMenu();
            drawerToggle.DrawerClosed += (sender, e) => InvalidateOptionsMenu();
            drawerLayout.AddDrawerListener(drawerToggle);

            // With no "Position" extra the default 0 opens home. Any value outside 1 to 4 also
            // falls to home through the switch default.
            DisplayView(Intent.GetIntExtra("Position", 0));
        }

        public Android.Support.V4.App.Fragment getCurrentFragment()
        {
            return SupportFragmentManager.FindFragmentById(Resource.Id.content_frame);
        }

        // Affiche la rubrique choisie; l'accueil reste seul sous les autres rubriques dans la pile
        public void DisplayView(int position)
        {
            Android.Support.V4.App.Fragment fragment;
            // Out-of-range positions are rewritten to 0 in the default case, so
            // navDrawerItems[position] below stays within the five entries. For example, position
            // 9 shows home with home's title and checked row.
            switch (position)
            {
                case 1:
                    fragment = OfferFragment.newInstance();
                    break;
                case 2:
                    fragment = StoreFragment.newInstance();
                    break;
                case 3:
                    fragment = NewsFragment.newInstance();
                    break;
                case 4:
                    fragment = new LoginFragment();
                    break;
                default:
                    position = 0;
                    fragment = HomeFragment.newInstance();
                    break;
            }

            var trans = SupportFragmentManager.BeginTransaction();
            // Popping first keeps at most one entry on the stack, because a section replaces the
            // previous one instead of piling on. Back from any section therefore returns straight
            // to home.
            if (SupportFragmentManager.BackStackEntryCount > 0)
            {
                SupportFragmentManager.PopBackStackImmediate();
            }
            trans.Replace(Resource.Id.content_frame, fragment);
            // Only non-home sections are pushed, so after home is shown BackStackEntryCount is 0
            // and the next Back leaves the activity.
            if (position > 0)
            {
                trans.AddToBackStack(null);
            }
            trans.Commit();

            drawerListView.SetItemChecked(position, true);
            SupportActionBar.Title = navDrawerItems[position].Title;
            drawerLayout.CloseDrawer(drawerListView);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The drawer toggle gets first claim on the item; only items it reports as unhandled
            // reach the base class.
            if (drawerToggle.OnOptionsItemSelected(item))
            {
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            // Back is handled in this order: an open drawer is closed; otherwise a stacked section
            // gives way to home; otherwise the default behaviour runs.
            if (drawerLayout.IsDrawerVisible(drawerListView))
            {
                drawerLayout.CloseDrawer(drawerListView);
            }
            else if (SupportFragmentManager.BackStackEntryCount > 0)
            {
                DisplayView(0);
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
