/*
 * Lists the categories for an offer or store filter screen, with a row ticked when its id is
 * already in the matching global category keys. The type argument picks the offer or the store key
 * lists. The categories come from DBSqlite for the selected universes, or all of them when none is
 * selected. CategoryListAdapter gets this fragment and the type, and handles the rows.
 */
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using AppsCydeLia.Db;
using Pelnerex.Activities;
using Pelnerex.Adapters;
using Pelnerex.Models;

namespace Pelnerex.Fragments
{
    //Onglet des catégories d'un filtre (type "offer" ou "store"): celles des univers choisis, toutes sinon
    public class CategoryFragment : Android.Support.V4.App.Fragment
    {
        // Dans les arguments: le système recrée le fragment avec eux (changement de configuration)
        private string type => Arguments.GetString("type");

        /// <summary>
        /// Set from the host in OnCreateView: the one matching the host activity's type holds it,
        /// and the other is null.
        /// </summary>
        public FilterOfferActivity Foa { get; set; }
        public FilterStoreActivity Fsa { get; set; }

        public static CategoryFragment newInstance(Context context, string type)
        {
            var fragment = new CategoryFragment();
            fragment.Arguments = new Bundle();
            fragment.Arguments.PutString("type", type);
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_recycler, container, false);

            Foa = Activity as FilterOfferActivity;
            Fsa = Activity as FilterStoreActivity;

            // Only the exact string "offer" selects the offer lists; any other value uses the
            // store lists.
            var universeKeys = type == "offer" ? Globals.OfferUniverseKeys : Globals.StoreUniverseKeys;
            var categoryKeys = type == "offer" ? Globals.OfferCategoryKeys : Globals.StoreCategoryKeys;

            // An empty universe selection is passed as null, so every category is listed.
            var listCategories = DBSqlite.GetInstance().GetListeCategoryViewModel(universeKeys.Count > 0 ? universeKeys : null);
            foreach (var category in listCategories)
                category.IsSelected = categoryKeys.Contains(category.Id);

            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerList);
            recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            recyclerView.SetAdapter(new CategoryListAdapter(Activity, listCategories, this, type));

            return view;
        }
    }
}
