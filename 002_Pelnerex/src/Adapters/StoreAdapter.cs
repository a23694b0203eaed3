/*
 * Drives a view pager with three store pages (all, pitch and rental stay), titled from localized
 * strings. Pages come from fragment factories in GetItem, while InstantiateItem and DestroyItem
 * keep RegisteredFragments mapping each position the pager currently holds to its fragment.
 */
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Pelnerex.Fragments;
using Java.Lang;
using System;
using System.Collections.Generic;

namespace Pelnerex.Adapters
{
    public class StoreAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// Evaluated once at type initialization, so changing the I18N language later leaves these
        /// titles unchanged; Count comes from this array's length.
        /// </summary>
        private static readonly string[] titles = { I18NPortable.I18N.Current["Stores.All"], I18NPortable.I18N.Current["Stores.Pitch"], I18NPortable.I18N.Current["Stores.RentalStay"] };

        public SortedList<int, Fragment> RegisteredFragments { get; set; }

        public StoreAdapter(FragmentManager fm) : base(fm) { RegisteredFragments = new SortedList<int, Fragment>(); }


        public override int Count
        {
            get
            {
                return titles.Length;
            }
        }

        public override Fragment GetItem(int index)
        {
            switch (index)
            {
                case 0:
                    return AllStoreFragment.newInstance();
                case 1:
                    return PitchStoreFragment.newInstance();
                case 2:
                    return RentalStayStoreFragment.newInstance();
                default:
                    return AllStoreFragment.newInstance();
            }
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            Fragment fragment = base.InstantiateItem(container, position) as Fragment;
            // SortedList keys are unique, so registering a position twice throws; a position has
            // to be destroyed before it is instantiated again.
            RegisteredFragments.Add(position, fragment);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            RegisteredFragments.Remove(position);
            base.DestroyItem(container, position, objectValue);
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            // Indexes the array directly, so any position outside 0 to 2 throws.
            return new Java.Lang.String(titles[position]);
        }
    }
}
