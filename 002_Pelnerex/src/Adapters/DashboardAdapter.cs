/*
 * Abstract base for dashboard menus. Subclasses put DashboardItem entries into the protected items
 * list, and this class inflates and binds one tile per entry. Each tile shows a coloured square,
 * an SVG icon drawn in black, a title and an optional counter. A tap raises ItemClick with the
 * tile's adapter position at the time of the tap.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Pelnerex.Models;

namespace Pelnerex.Adapters
{
    abstract public class DashboardAdapter : RecyclerView.Adapter
    {
        private Context context;
        /// <summary>
        /// Filled or replaced by subclasses; ItemCount and OnBindViewHolder read it directly.
        /// </summary>
        protected List<DashboardItem> items;
        private LayoutInflater inflater;

        public event EventHandler<int> ItemClick;

        public DashboardAdapter(Context context)
        {
            this.context = context;
            inflater = LayoutInflater.From(context);
            items = new List<DashboardItem>();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.dashboard_item, parent, false), OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as ViewHolder;
            DashboardItem item = items[position];

            viewHolder.Square.SetBackgroundColor(item.Color);
            viewHolder.Icon.SetSvg(context, item.DrawableId, context.Resources.GetString(Resource.String.black), null, true);

            viewHolder.Title.Text = item.Title;
            // Visibility is set in both branches because holders are recycled. A tile whose
            // counter was hidden must be shown again when it is rebound to an item that has a
            // counter.
            if (item.IsCounterVisible)
            {
                viewHolder.Count.Text = item.Count;
                viewHolder.Count.Visibility = ViewStates.Visible;
            } else
            {
                viewHolder.Count.Visibility = ViewStates.Gone;
            }
        }

        public override int ItemCount
        {
            get
            {
                if (items == null)
                {
                    return 0;
                }
                return items.Count;
            }
        }

        /// <summary>
        /// Called by each holder's click handler; does nothing when ItemClick has no subscriber.
        /// </summary>
        public void OnClick(int position)
        {
            if (ItemClick != null)
            {
                ItemClick(this, position);
            }
        }

        class ViewHolder : RecyclerView.ViewHolder
        {
            public ImageView Square { get; set; }
            public XamSvg.SvgImageView Icon { get; set; }
            public TextView Title { get; set; }
            public TextView Count { get; set; }

            public ViewHolder(View view, Action<int> listener) : base(view)
            {
                Square = view.FindViewById<ImageView>(Resource.Id.square);
                Icon = view.FindViewById<XamSvg.SvgImageView>(Resource.Id.icon);
                Title = view.FindViewById<TextView>(Resource.Id.title);
                Count = view.FindViewById<TextView>(Resource.Id.count);

                // The position is read at tap time so that it matches the row the recycled holder
                // currently shows.
                view.Click += (sender, e) => listener(AdapterPosition);
            }
        }
    }
}
