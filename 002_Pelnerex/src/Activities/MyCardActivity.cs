/*
 * Shows the card screen: a toolbar titled from I18N with an up arrow, and a ViewPager whose pages
 * come from MyCardAdapter. The TabLayout is bound to the pager so tabs and swipes stay in step.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V4.View;
using Android.Support.Design.Widget;
using Android.Views;
using Pelnerex.Adapters;
using I18NPortable;

namespace Pelnerex.Activities
{
    //Ma carte: onglets "mon identifiant" (IdFragment) et "mes informations" (InformationsFragment)
    [Activity(Label = "@string/app_name", Theme = "@style/MyTheme.Base",
	ScreenOrientation = ScreenOrientation.Portrait)]
    public class MyCardActivity : AppCompatActivity
    {
        Android.Support.V7.Widget.Toolbar toolbar;

        TabLayout tabLayout;

        ViewPager viewPager;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_my_card);

            toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

            SetSupportActionBar(toolbar);
            SupportActionBar.Title = I18N.Current["MyAccount.MyCard"];
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            viewPager = FindViewById<ViewPager>(Resource.Id.viewPager);
            viewPager.Adapter = new MyCardAdapter(SupportFragmentManager);

            tabLayout = FindViewById<TabLayout>(Resource.Id.tabs);
            // SetupWithViewPager takes the tab titles from the pager's adapter and keeps the
            // selected tab and the page in sync both ways.
            tabLayout.SetupWithViewPager(viewPager);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The up arrow closes this activity and returns to whatever started it; the item is
            // still passed on to the base class.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
