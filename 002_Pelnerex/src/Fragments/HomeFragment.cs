using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using AppsCydeLia.Db;
using Pelnerex.Activities;
using Pelnerex.Adapters;
using Pelnerex.Models;

namespace Pelnerex.Fragments
{
    //Accueil: une tuile par rubrique du menu (sauf l'accueil), avec le nombre d'éléments non lus
    public class HomeFragment : Android.Support.V4.App.Fragment
    {
        private HomeAdapter adapter;

        public static HomeFragment newInstance()
        {
            return new HomeFragment();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_recycler, container, false);

            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerList);
            recyclerView.SetLayoutManager(new GridLayoutManager(Activity, 2));

            int black = ContextCompat.GetColor(Activity, Resource.Color.black);
            // Alpha 85 of 255, about one third opaque, is applied to the black resource color for
            // every tile.
            Color color = Color.Argb(85, Color.GetRedComponent(black), Color.GetGreenComponent(black), Color.GetBlueComponent(black));

            var mainActivity = Activity as MainActivity;
            var items = new List<DashboardItem>();
            // Starts at 1 to skip the home entry, so tile i-1 matches drawer item i.
            for (int i = 1; i < mainActivity.navDrawerItems.Count; i++)
            {
                // The last drawer item gets no counter. OnResume fills counts only for tiles 0 to
                // 2.
                items.Add(new DashboardItem()
                {
                    Title = mainActivity.navDrawerItems[i].Title,
                    DrawableId = mainActivity.navDrawerItems[i].Icon,
                    Color = color,
                    IsCounterVisible = i < mainActivity.navDrawerItems.Count - 1
                });
            }

            adapter = new HomeAdapter(Activity, items);
            // Adding 1 to the position gives back the drawer index, because drawer item 0 has no
            // tile.
            adapter.ItemClick += (sender, position) => mainActivity.DisplayView(position + 1);
            recyclerView.SetAdapter(adapter);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            var db = DBSqlite.GetInstance();
            var offerTypes = new List<DBSqlite.TypeArticle>() { DBSqlite.TypeArticle.Vente, DBSqlite.TypeArticle.HebergementLocation };
            var newsTypes = new List<DBSqlite.TypeArticle>() { DBSqlite.TypeArticle.Neutre };

            // Runs on every resume so the unread counts follow what was read in other screens.
            // Tiles 0, 1 and 2 take the offer, store and news counts, so this order has to follow
            // drawer items 1 to 3.
            adapter.SetCount(0, db.GetListeOfferViewModel(offerTypes, null, null, null).lstOfferViewModel.Count(o => o.bToRead).ToString());
            adapter.SetCount(1, db.GetListeStoreViewModel(false, offerTypes, null, null, null, null).lstStoreViewModel.Count(s => s.bToRead).ToString());
            adapter.SetCount(2, db.GetListeOfferViewModel(newsTypes, null, null, null).lstOfferViewModel.Count(o => o.bToRead).ToString());
        }
    }
}
