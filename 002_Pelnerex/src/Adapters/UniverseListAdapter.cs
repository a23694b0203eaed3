/*
 * Shows universes as checkbox rows in a RecyclerView for either the offer filter or the store
 * filter, depending on the type string. Each bind stores the row position in the checkbox Tag and
 * swaps the checkbox's change handler, so a recycled row never runs the handler of the row it
 * showed before. A checkbox change updates IsSelected, asks the owning UniverseFragment to rebuild
 * its categories, then relabels tab 0 with the number of selected universe keys. Tapping a row
 * raises ItemClick with its adapter position.
 */
using Android.Support.V7.Widget;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using System;
using Android.Widget;
using AppsCydeLia.ModelsExternes;
using I18NPortable;
using Pelnerex.Fragments;
using Pelnerex.Models;

namespace Pelnerex.Adapters
{
    public class UniverseListAdapter : RecyclerView.Adapter
    {

        //----------------------------------------------------------------------------//
        //--------------------------> IMPLEMENT EVENTS <----------------------------//
        //----------------------------------------------------------------------------//

        public event EventHandler<int> ItemClick;

        //-------------------------------> END <--------------------------------------//

        //----------------------------------------------------------------------------//
        //--------------------------> DEFINING MY VIEWHOLDER <----------------------------------//
        //----------------------------------------------------------------------------//

        public class ViewHolder : RecyclerView.ViewHolder
        {
            public CheckBox Check { get; private set; }
            public TextView FilterName { get; private set; }
            /// <summary>
            /// Keeps the handler currently attached to Check so the next bind can detach exactly
            /// that delegate.
            /// </summary>
            public EventHandler<CompoundButton.CheckedChangeEventArgs> CheckedChange { get; set; }

            public ViewHolder(View view, Action<int> listener) : base(view)
            {
                Check = view.FindViewById<CheckBox>(Resource.Id.Check);
                FilterName = view.FindViewById<TextView>(Resource.Id.AdapterFilter);
                // AdapterPosition is read when the click happens, not when the holder is built, so
                // it follows the row as it moves; it is -1 while the row has no position.
                view.Click += (sender, e) => listener(base.AdapterPosition);
            }
        }

        //-------------------------------> END <--------------------------------------//

        //----------------------------------------------------------------------------//
        //--------------------------> PROPERTIES <------------------------------------//
        //----------------------------------------------------------------------------//

        private List<UniverseViewModel> listUniverses;
        private Context context;
        /// <summary>
        /// "offer" sends tab updates through the fragment's Foa, and any other value sends them
        /// through Fsa.
        /// </summary>
        private string type;
        private UniverseFragment universeFragment;

        //-------------------------------> END <--------------------------------------//

        //----------------------------------------------------------------------------//
        //--------------------------> CONSTRUCTOR <------------------------------------//
        //----------------------------------------------------------------------------//

        public UniverseListAdapter(Context context, List<UniverseViewModel> listUniverses, UniverseFragment universeFragment, string type)
        {
            this.context = context;
            this.listUniverses = listUniverses;
            this.universeFragment = universeFragment;
            this.type = type;
        }

        //-------------------------------> END <--------------------------------------//

        //----------------------------------------------------------------------------//
        //--------------------------> OVERRIDE METHODS <-------------------------------------//
        //----------------------------------------------------------------------------//

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The parent is passed so the row gets its layout parameters, but attachToRoot is
            // false because RecyclerView adds the view itself.
            View itemView = LayoutInflater.From(parent.Context).
                Inflate(Resource.Layout.filteradapter, parent, false);

            // Every holder reports clicks through OnClick, which forwards them to ItemClick
            // subscribers.
            UniverseListAdapter.ViewHolder vh = new UniverseListAdapter.ViewHolder(itemView, OnClick);

            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            UniverseListAdapter.ViewHolder vh = holder as UniverseListAdapter.ViewHolder;
            // Get element from your dataset at this position and replace the contents of the view with that element
            vh.Check.Tag = position;
            vh.FilterName.Text = listUniverses[position].Name;
            // The old handler must be removed before Checked is set. Otherwise, when a recycled
            // row that showed universe 2 is bound to universe 5, setting Checked would fire the
            // old handler and change universe 2's selection and categories.
            vh.Check.CheckedChange -= vh.CheckedChange;
            vh.Check.Checked = listUniverses[position].IsSelected;

            // The new handler is attached and stored in one step. It reads the position from Tag
            // when it runs, so it targets the row as it is currently bound.
            vh.Check.CheckedChange += vh.CheckedChange = (sender, e) =>
            {
                listUniverses[(int)vh.Check.Tag].IsSelected = e.IsChecked;
                // Rebuilds categories with the universe's Id and the new state; the key counts
                // used for the title below are read after this call.
                universeFragment.RebuildListCategories(listUniverses[(int)vh.Check.Tag].Id, e.IsChecked);
                
                if (type == "offer")
                    universeFragment.Foa.UpdateTitle(0, I18N.Current.Translate("Filters.UniversesSelected", Globals.OfferUniverseKeys.Count));
                else
                    universeFragment.Fsa.UpdateTitle(0, I18N.Current.Translate("Filters.UniversesSelected", Globals.StoreUniverseKeys.Count));
            };
        }

        /// <summary>
        /// A null list counts as zero rows instead of throwing.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (listUniverses == null)
                {
                    return 0;
                }
                else
                {
                    return listUniverses.Count;
                }
            }
        }

        //-------------------------------> END <--------------------------------------//

        //----------------------------------------------------------------------------//
        //--------------------------> METHODS <-------------------------------------//
        //----------------------------------------------------------------------------//

        public void OnClick(int position)
        {
            // With no subscribers ItemClick is null, so raising it without this check would throw.
            if (ItemClick != null)
                ItemClick(this, position);
        }

        /// <summary>
        /// Returns the adapter's own list, whose IsSelected flags follow the checkboxes as they
        /// change.
        /// </summary>
        public List<UniverseViewModel> getListFilters()
        {
            return listUniverses;
        }

        //-------------------------------> END <--------------------------------------//
    }
}
