/*
 * Two-tab pager for the card screen. Position 0 builds an identity fragment and position 1 an
 * information fragment, and any other index falls back to the identity fragment. Tab titles are
 * translated once into a static array when the class is first used, and Count follows that array's
 * length.
 */
using System;
using Pelnerex.Fragments;
using Android.Support.V4.App;
using I18NPortable;
using static Android.Support.Design.Widget.TabLayout;

namespace Pelnerex.Adapters
{
    public class MyCardAdapter : Android.Support.V4.App.FragmentPagerAdapter
    {

        private static readonly string[] titles = { I18N.Current["MyCard.MyId"], I18N.Current["Mycard.MyInfo"] };

        public MyCardAdapter(FragmentManager manager) : base(manager) { }

        public override int Count
        {
            get
            {
                return titles.Length;
            }
        }

        public override Android.Support.V4.App.Fragment GetItem(int index)
        {
            switch (index)
            {
                case 0:
                    return IdFragment.newInstance();
                case 1:
                    return InformationsFragment.newInstance();
                default:
                    return IdFragment.newInstance();
            }
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(titles[position]);
        }
    }
}
