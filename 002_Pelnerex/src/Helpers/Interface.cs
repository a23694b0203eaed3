/*
 * Contract for indicators bound to a ViewPager, with an optional start page, page selection,
 * listener forwarding and refresh.
 */
using Android.Support.V4.View;

namespace Pelnerex.Helpers
{
    public interface PageIndicator : ViewPager.IOnPageChangeListener
    {
        void SetViewPager(ViewPager view);

        void SetViewPager(ViewPager view, int initialPosition);

        void SetCurrentItem(int item);

        void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener);

        void NotifyDataSetChanged();
    }
}
