/*
 * Feeds a view pager four slide pages, each created through its fragment's factory, and tracks
 * live pages in RegisteredFragments. InstantiateItem adds the fragment under its position and
 * DestroyItem removes it, so the list holds only positions the pager currently keeps.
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
    public class SlideshowAdapter : FragmentPagerAdapter
    {
        public SortedList<int, Fragment> RegisteredFragments { get; set; }
        /// <summary>
        /// Must match the cases in GetItem; a larger value would make the extra positions repeat
        /// the first slide through the default branch.
        /// </summary>
        const int pageCount = 4;
        public SlideshowAdapter(FragmentManager fm) : base(fm) { RegisteredFragments = new SortedList<int, Fragment>(); }
        

        public override int Count
        {
            get
            {
                return pageCount;
            }
        }

        public override Fragment GetItem(int index)
        {
            switch (index)
            {
                case 0:
                    return SlideFragment1.newInstance();
                case 1:
                    return SlideFragment2.newInstance();
                case 2:
                    return SlideFragment3.newInstance();
                case 3:
                    return SlideFragment4.newInstance();
                default:
                    return SlideFragment1.newInstance();
            }
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            Fragment fragment = base.InstantiateItem(container, position) as Fragment;
            RegisteredFragments.Add(position, fragment);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            // Remove on a position not present returns false without throwing, so no check is
            // needed first.
            RegisteredFragments.Remove(position);
            base.DestroyItem(container, position, objectValue);
        }

    }
}
