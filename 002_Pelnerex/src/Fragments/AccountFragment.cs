/*
 * Shows the signed-in account's tiles in a two-column grid built by AccountAdapter, and opens an
 * activity for the tapped tile.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Pelnerex.Activities;
using Pelnerex.Adapters;

namespace Pelnerex.Fragments
{
    //Compte du porteur connecté: tuiles Avantages et Ma carte
    public class AccountFragment : Android.Support.V4.App.Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_recycler, container, false);

            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerList);
            recyclerView.SetLayoutManager(new GridLayoutManager(Activity, 2));

            var adapter = new AccountAdapter(Activity);
            adapter.ItemClick += OnItemClick;
            recyclerView.SetAdapter(adapter);

            return view;
        }

        public void OnItemClick(object sender, int position)
        {
            // Position 0 opens BenefitActivity; every other position, for example tile 1, opens
            // MyCardActivity.
            Type activityType = position == 0 ? typeof(BenefitActivity) : typeof(MyCardActivity);
            StartActivity(new Intent(Activity, activityType));
        }
    }
}
