/*
 * Supplies a view pager with three offer pages, each built by a fragment factory and titled from
 * localized strings. As the pager calls InstantiateItem and DestroyItem, RegisteredFragments is
 * kept mapping each live position to its fragment, so other code can reach a page the pager holds.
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
    public class OfferAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// Looked up once, when the class is first used, so titles reflect the language current
        /// then; the array length also sets Count.
        /// </summary>
        private static readonly string[] titles = { I18NPortable.I18N.Current["Offers.All"], I18NPortable.I18N.Current["Offers.Pitch"], I18NPortable.I18N.Current["Offers.RentalStay"] };

        public SortedList<int, Fragment> RegisteredFragments { get; set; }

        public OfferAdapter(FragmentManager fm) : base(fm) {RegisteredFragments = new SortedList<int, Fragment>(); }


        public override int Count
        {
            get
            {
                return titles.Length;
            }
        }

        /// <summary>
        /// The base InstantiateItem calls this only when the fragment manager holds no fragment for
        /// the position; any index past 2 gets the all-offers page.
        /// </summary>
        public override Fragment GetItem(int index)
        {
            switch (index)
            {
                case 0:
                    return AllOfferFragment.newInstance();
                case 1:
                    return PitchOfferFragment.newInstance();
                case 2:
                    return RentalStayOfferFragment.newInstance();
                default:
                    return AllOfferFragment.newInstance();
            }
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            Fragment fragment = base.InstantiateItem(container, position) as Fragment;
            // SortedList.Add throws on a key already present, so a position must pass through
            // DestroyItem before it is instantiated again.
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
            return new Java.Lang.String(titles[position]);
        }
    }
}
