/*
 * Tracks the current page of a ViewPager for a circle indicator. SetViewPager registers this view
 * as the pager's page-change listener and copies its current item, after which OnPageSelected
 * keeps CurrentPage in step. Each size or color setter stores its value and calls Invalidate to
 * request a redraw. Page events are also passed on to an optional outside listener.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;

namespace Pelnerex.Helpers
{
    // Indicateur de page (cercles) qui suit la page courante de son ViewPager
    public class CirclePageIndicator : View, PageIndicator
    {
        private ViewPager viewPager;
        /// <summary>
        /// Optional second listener; while null, page events stop here.
        /// </summary>
        private ViewPager.IOnPageChangeListener listener;

        public int CurrentPage { get; private set; }
        public float Radius { get; private set; }
        public float StrokeWidth { get; private set; }
        public Color PageColor { get; private set; }
        public Color StrokeColor { get; private set; }
        public Color FillColor { get; private set; }

        public CirclePageIndicator(Context context) : base(context)
        {
        }

        public CirclePageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetRadius(float radius)
        {
            Radius = radius;
            Invalidate();
        }

        public void SetStrokeWidth(float strokeWidth)
        {
            StrokeWidth = strokeWidth;
            Invalidate();
        }

        public void SetPageColor(Color pageColor)
        {
            PageColor = pageColor;
            Invalidate();
        }

        public void SetStrokeColor(Color strokeColor)
        {
            StrokeColor = strokeColor;
            Invalidate();
        }

        public void SetFillColor(Color fillColor)
        {
            FillColor = fillColor;
            Invalidate();
        }

        public void SetViewPager(ViewPager view)
        {
            viewPager = view;
            viewPager.AddOnPageChangeListener(this);
            CurrentPage = viewPager.CurrentItem;
            Invalidate();
        }

        public void SetViewPager(ViewPager view, int initialPosition)
        {
            // Registers first so the pager is known before the initial position is applied.
            SetViewPager(view);
            SetCurrentItem(initialPosition);
        }

        /// <summary>
        /// Needs SetViewPager first, since it writes to viewPager; CurrentPage is set at once
        /// rather than waiting for OnPageSelected.
        /// </summary>
        public void SetCurrentItem(int item)
        {
            viewPager.CurrentItem = item;
            CurrentPage = item;
            Invalidate();
        }

        public void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// Only requests a redraw; no state is recomputed.
        /// </summary>
        public void NotifyDataSetChanged()
        {
            Invalidate();
        }

        public void OnPageScrollStateChanged(int state)
        {
            if (listener != null)
                listener.OnPageScrollStateChanged(state);
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            if (listener != null)
                listener.OnPageScrolled(position, positionOffset, positionOffsetPixels);
        }

        public void OnPageSelected(int position)
        {
            // Called by the pager after a page change, so swipes update the indicator too.
            CurrentPage = position;
            Invalidate();
            if (listener != null)
                listener.OnPageSelected(position);
        }
    }
}
