/*
 * Shows one filter tab listing universes with their check states, for the offer or the store
 * filter screen as chosen by the type argument. The type picks which shared Globals key list is
 * read and edited. OnCreateView marks each universe selected when its id is in that list.
 * RebuildListCategories takes a check change, edits the list and makes the hosting activity's
 * pager adapter refresh its tabs.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using AppsCydeLia.Db;
using AppsCydeLia.ModelsExternes;
using Pelnerex.Activities;
using Pelnerex.Adapters;
using Pelnerex.Models;

namespace Pelnerex.Fragments
{
    //Onglet des univers d'un filtre (type "offer" ou "store")
    public class UniverseFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Only set by newInstance; when the system recreates the fragment it is null, and
        /// OnCreateView reloads every universe from the database.
        /// </summary>
        private List<UniverseViewModel> listUniverses;
        // Dans les arguments: le système recrée le fragment avec eux (changement de configuration)
        private string type => Arguments.GetString("type");

        public FilterOfferActivity Foa { get; set; }
        public FilterStoreActivity Fsa { get; set; }

        public static UniverseFragment newInstance(List<UniverseViewModel> list, string type)
        {
            var fragment = new UniverseFragment();
            fragment.listUniverses = list;
            fragment.Arguments = new Bundle();
            fragment.Arguments.PutString("type", type);
            return fragment;
        }

        /// <summary>
        /// Any type other than "offer" selects the store list.
        /// </summary>
        private List<int> UniverseKeys => type == "offer" ? Globals.OfferUniverseKeys : Globals.StoreUniverseKeys;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_recycler, container, false);

            // Each is null when the activity isn't of that type; RebuildListCategories uses the
            // one matching type.
            Foa = Activity as FilterOfferActivity;
            Fsa = Activity as FilterStoreActivity;
            listUniverses = listUniverses ?? DBSqlite.GetInstance().GetListeUniverseViewModel();

            foreach (var universe in listUniverses)
                universe.IsSelected = UniverseKeys.Contains(universe.Id);

            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerList);
            recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            recyclerView.SetAdapter(new UniverseListAdapter(Activity, listUniverses, this, type));

            return view;
        }

        /// <summary>
        /// Met à jour les univers choisis puis l'onglet des catégories (liste et titres)
        /// </summary>
        public void RebuildListCategories(int universeId, bool isChecked)
        {
            // Adds only when missing, so a repeated check keeps a single id; unchecking removes
            // the first occurrence.
            if (isChecked && !UniverseKeys.Contains(universeId))
                UniverseKeys.Add(universeId);
            else if (!isChecked)
                UniverseKeys.Remove(universeId);

            (type == "offer" ? Foa.ViewPager : Fsa.ViewPager).Adapter.NotifyDataSetChanged();
        }
    }
}
