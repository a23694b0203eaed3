/*
 * Holds two filter-screen adapters: a RecyclerView adapter of category checkboxes, and a two-page
 * FragmentPagerAdapter with universe and category tabs. Ticking a category writes IsSelected back
 * into its view model and adds or removes its Id in the global offer or store category key list,
 * then refreshes the category tab title with the new count. The pager builds its tab titles from
 * those same global key lists, so the counts in the tabs follow what the checkboxes change. The
 * value "offer" in the type string selects the offer lists, and any other value selects the store
 * lists.
 */
using System;
using System.Collections.Generic;
using AppsCydeLia.ModelsExternes;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using I18NPortable;
using Pelnerex.Fragments;
using Pelnerex.Models;

namespace Pelnerex.Adapters
{
    public class CategoryListAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;

        private List<CategoryViewModel> listCategories;
        private Context context;
        /// <summary>
        /// Compared with "offer" to choose the offer key list and offer tab adapter; any other
        /// value uses the store ones.
        /// </summary>
        private string type;

        private CategoryFragment categoryFragment;

        public CategoryListAdapter(Context context, List<CategoryViewModel> listCategories, CategoryFragment categoryFragment, string type)
        {
            this.context = context;
            this.listCategories = listCategories;
            this.categoryFragment = categoryFragment;
            this.type = type;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.filter_list_item, parent, false), OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as ViewHolder;
            // The bound position is stored on the checkbox, so the handler below reads the row the
            // holder shows at event time rather than a captured position.
            viewHolder.Check.Tag = position;
            viewHolder.FilterName.Text = listCategories[position].Name;
            // The previous handler is detached before Checked is set; otherwise, setting it on a
            // recycled holder would fire the old handler and write this row's state into the model
            // and global keys through a stale binding.
            viewHolder.Check.CheckedChange -= viewHolder.CheckedChange;
            viewHolder.Check.Checked = listCategories[position].IsSelected;

            // The new delegate is also kept on the holder, so the next bind can detach exactly
            // this handler.
            viewHolder.Check.CheckedChange += viewHolder.CheckedChange = (sender, e) =>
            {
                listCategories[(int)viewHolder.Check.Tag].IsSelected = e.IsChecked;

                if (type == "offer")
                {
                    // Removes only when the Id is present and the box is unticked, and adds only
                    // when it is absent and ticked. This keeps each Id in the list at most once
                    // even if the event fires again with the same state.
                    if (Globals.OfferCategoryKeys.Contains(listCategories[(int)viewHolder.Check.Tag].Id) && !e.IsChecked)
                    {
                        // Remove
                        Globals.OfferCategoryKeys.Remove(listCategories[(int)viewHolder.Check.Tag].Id);
                    }

                    if (!Globals.OfferCategoryKeys.Contains(listCategories[(int)viewHolder.Check.Tag].Id) && e.IsChecked)
                    {
                        // Add
                        Globals.OfferCategoryKeys.Add(listCategories[(int)viewHolder.Check.Tag].Id);
                    }

                    // On met à jour le titre de l'onglet
                    categoryFragment.Foa.UpdateTitle(1, I18N.Current.Translate("Filters.CategoriesSelected", Globals.OfferCategoryKeys.Count));
                }
                else
                {
                    // The same add/remove rule, applied to the store category key list; the title
                    // update below goes to the store tab adapter.
                    if (Globals.StoreCategoryKeys.Contains(listCategories[(int)viewHolder.Check.Tag].Id) && !e.IsChecked)
                    {
                        // Remove
                        Globals.StoreCategoryKeys.Remove(listCategories[(int)viewHolder.Check.Tag].Id);
                    }

                    if (!Globals.StoreCategoryKeys.Contains(listCategories[(int)viewHolder.Check.Tag].Id) && e.IsChecked)
                    {
                        // Add
                        Globals.StoreCategoryKeys.Add(listCategories[(int)viewHolder.Check.Tag].Id);
                    }

                    // On met à jour le titre de l'onglet
                    categoryFragment.Fsa.UpdateTitle(1, I18N.Current.Translate("Filters.CategoriesSelected", Globals.StoreCategoryKeys.Count));
                }
            };
        }

        public override int ItemCount
        {
            get
            {
                if (listCategories == null)
                {
                    return 0;
                }
                return listCategories.Count;
            }
        }

        /// <summary>
        /// Raises ItemClick with the tapped row's position when a handler is attached.
        /// </summary>
        public void OnClick(int position)
        {
            if (ItemClick != null)
            {
                ItemClick(this, position);
            }
        }

        /// <summary>
        /// Returns the displayed list itself, whose IsSelected flags are updated by the checkbox
        /// handlers.
        /// </summary>
        public List<CategoryViewModel> getListFilters()
        {
            return this.listCategories;
        }

        public class ViewHolder : RecyclerView.ViewHolder
        {
            public CheckBox Check { get; private set; }
            public TextView FilterName { get; private set; }
            /// <summary>
            /// Holds the delegate attached during the latest bind, so the next bind can unsubscribe
            /// it.
            /// </summary>
            public EventHandler<CompoundButton.CheckedChangeEventArgs> CheckedChange { get; set; }

            public ViewHolder(View view, Action<int> listener) : base(view)
            {
                Check = view.FindViewById<CheckBox>(Resource.Id.filter_check);
                FilterName = view.FindViewById<TextView>(Resource.Id.filter_name);

                view.Click += (sender, e) => listener(AdapterPosition);
            }
        }
    }

    /// <summary>
    /// Pager with a universe tab at index 0 and a category tab at index 1, both built for the same
    /// filter type.
    /// </summary>
    public class FilterAdapter : Android.Support.V4.App.FragmentPagerAdapter
    {
        /// <summary>
        /// Static, so the titles are translated once, when the class is first used, and keep that
        /// text afterwards.
        /// </summary>
        private static readonly string[] titles = { I18N.Current["Filters.Universes"], I18N.Current["Filters.Categories"] };
        private AppsCydeLia.Db.DBSqlite db;
        private string objectToFilter;
        private Android.Content.Context context;
        /// <summary>
        /// Fragments the pager currently has instantiated, keyed by position; InstantiateItem and
        /// DestroyItem keep it in step.
        /// </summary>
        public System.Collections.Generic.SortedList<int, Android.Support.V4.App.Fragment> RegisteredFragments { get; set; }

        public FilterAdapter(Android.Support.V4.App.FragmentManager manager, string type, Android.Content.Context context) : base(manager)
        {
            RegisteredFragments = new System.Collections.Generic.SortedList<int, Android.Support.V4.App.Fragment>();
            this.objectToFilter = type;
            this.context = context;

            try
            {
                this.db = AppsCydeLia.Db.DBSqlite.GetInstance();
            }
            catch (Exception) { }
        }

        public override int Count
        {
            get
            {
                return titles.Length;
            }
        }

        public override int GetItemPosition(Java.Lang.Object objectValue)
        {
            // Returning PositionNone makes the ViewPager treat every page as changed on
            // NotifyDataSetChanged, so the pages are destroyed and recreated.
            return PositionNone;
        }

        public override Android.Support.V4.App.Fragment GetItem(int index)
        {
            // Index 1 gives the category fragment; index 0 and any other index give a universe
            // fragment fed with universe view models from the database.
            switch (index)
            {
                case 0:
                    return UniverseFragment.newInstance(this.db.GetListeUniverseViewModel(), this.objectToFilter);
                case 1:
                    return Fragments.CategoryFragment.newInstance(context, this.objectToFilter);
                default:
                    return UniverseFragment.newInstance(this.db.GetListeUniverseViewModel(), this.objectToFilter);
            }
        }

        public override Java.Lang.Object InstantiateItem(Android.Views.ViewGroup container, int position)
        {
            // The base call either returns a fragment the FragmentManager already holds or creates
            // one through GetItem; either way, it is recorded under its position.
            Android.Support.V4.App.Fragment fragment = base.InstantiateItem(container, position) as Android.Support.V4.App.Fragment;
            RegisteredFragments.Add(position, fragment);
            return fragment;
        }

        public override void DestroyItem(Android.Views.ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            // Removed before the base call detaches the fragment, so the map holds only live
            // pages.
            RegisteredFragments.Remove(position);
            base.DestroyItem(container, position, objectValue);
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            String nb = string.Empty;

            // Builds a two-line title: the translated tab name, a line break, then a translated
            // count from the matching global list. For example, tab 1 with three offer categories
            // selected formats Filters.CategoriesCount with 3.
            if (objectToFilter == "offer")
            {
                if (position == 0)
                {
                    nb = I18N.Current.Translate("Filters.UniversesCount", Globals.OfferUniverseKeys.Count);
                }
                else
                {
                    nb = I18N.Current.Translate("Filters.CategoriesCount", Globals.OfferCategoryKeys.Count);
                }
            }
            else
            {
                if (position == 0)
                {
                    nb = I18N.Current.Translate("Filters.UniversesCount", Globals.StoreUniverseKeys.Count);
                }
                else
                {
                    nb = I18N.Current.Translate("Filters.CategoriesCount", Globals.StoreCategoryKeys.Count);
                }
            }

            return new Java.Lang.String(titles[position] + "\n" + nb);
        }
    }
}
