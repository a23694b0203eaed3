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
        private Context context;
        private string type;

        public FilterOfferActivity Foa { get; set; }
        public FilterStoreActivity Fsa { get; set; }

        public static CategoryFragment newInstance(Context context, string type)
        {
            var fragment = new CategoryFragment();
            fragment.context = context;
            fragment.type = type;
            fragment.Foa = context as FilterOfferActivity;
            fragment.Fsa = context as FilterStoreActivity;
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_recycler, container, false);

            var universeKeys = type == "offer" ? Globals.OfferUniverseKeys : Globals.StoreUniverseKeys;
            var categoryKeys = type == "offer" ? Globals.OfferCategoryKeys : Globals.StoreCategoryKeys;

            var listCategories = DBSqlite.GetInstance().GetListeCategoryViewModel(universeKeys.Count > 0 ? universeKeys : null);
            foreach (var category in listCategories)
                category.IsSelected = categoryKeys.Contains(category.Id);

            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerList);
            recyclerView.SetLayoutManager(new LinearLayoutManager(context));
            recyclerView.SetAdapter(new CategoryListAdapter(context, listCategories, this, type));

            return view;
        }
    }
}
