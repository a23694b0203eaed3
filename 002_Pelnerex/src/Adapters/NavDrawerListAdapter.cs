/*
 * Binds a list of NavDrawerItem models to rows of a list view, filling each row's icon, title and
 * optional counter. GetView reuses recycled rows through a ViewHolder kept in each row's Tag, so
 * the view lookups run once per inflated row and every call overwrites all three fields.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Pelnerex.Models;
using XamSvg;

namespace Pelnerex.Adapters
{
    public class NavDrawerListAdapter : BaseAdapter<NavDrawerItem>
    {
        private Context context;
        /// <summary>
        /// Holds the caller's list by reference, so Count and the indexer always read its current
        /// contents.
        /// </summary>
        private List<NavDrawerItem> navDrawerItems;

        public NavDrawerListAdapter(Context context, List<NavDrawerItem> navDrawerItems)
        {
            this.context = context;
            this.navDrawerItems = navDrawerItems;
        }

        public override NavDrawerItem this[int index]
        {
            get { return navDrawerItems[index]; }
        }

        /// <summary>
        /// Ids are simply row positions, so an item's id changes when items are inserted or removed
        /// before it.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Extends Java.Lang.Object so an instance can be stored in View.Tag, which takes a Java
        /// object.
        /// </summary>
        private class ViewHolder : Java.Lang.Object
        {
            public SvgImageView Icon { get; set; }
            public TextView Title { get; set; }
            public TextView Count { get; set; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            if (view == null)
            {
                var viewHolder = new ViewHolder();
                view = ((LayoutInflater)context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.drawer_list_item, null);
                // Minimum height is set only when a row is first inflated; recycled rows keep the
                // height applied here.
                view.FindViewById<TextView>(Resource.Id.title).SetMinimumHeight((int)context.Resources.GetDimension(Resource.Dimension.nav_drawer_item_height));
                viewHolder.Icon = view.FindViewById<SvgImageView>(Resource.Id.icon);
                viewHolder.Title = view.FindViewById<TextView>(Resource.Id.title);
                viewHolder.Count = view.FindViewById<TextView>(Resource.Id.counter);
                view.Tag = viewHolder;
            }

            var holder = view.Tag as ViewHolder;

            // The icon is set on every call because a recycled row still shows the icon of the
            // item it displayed before.
            holder.Icon.SetSvg(
                context,
                this.navDrawerItems.ElementAt(position).Icon,
                context.Resources.GetString(Resource.String.color_main_title),
                null,
                true);

            holder.Title.Text = this.navDrawerItems.ElementAt(position).Title;

            // displaying count
            // check whether it set visible or not
            if (this.navDrawerItems.ElementAt(position).IsCounterVisible)
            {
                holder.Count.Text = this.navDrawerItems.ElementAt(position).Count;
                holder.Count.Visibility = ViewStates.Visible;
            }
            else
            {
                // Both branches set Visibility, since a recycled row may arrive with the counter
                // shown for another item; Gone also removes the counter's space from the layout.
                holder.Count.Visibility = ViewStates.Gone;
            }
            return view;
        }

        public override int Count
        {
            get { return navDrawerItems == null ? 0 : navDrawerItems.Count; }
        }
    }
}
