/*
 * Binds ItemViewModel rows in a RecyclerView. Each row shows a Glide-loaded media image with a
 * profile-based fallback, a store name, a title, a pictogram, a text line and a summary converted
 * from HTML to plain text. Row taps raise ItemClick with the holder's adapter position.
 * OnViewRecycled clears the image request so that a reused row does not receive an earlier load.
 * The isVisible flag, which can be set through the three-argument constructor, hides the text line
 * in bound rows.
 */
using System;
using System.Collections.Generic;
using AppsCydeLia.Db;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Pelnerex.Models;
using I18NPortable;
using Glide = Com.Bumptech.Glide.Glide;
using Interpolator = Android.Views.Animations.IInterpolator;

namespace Pelnerex.Adapters
{
    public class ItemListAdapter : RecyclerView.Adapter
    {
        private List<ItemViewModel> listItems;
        private Android.Content.Context context;

        public event EventHandler<int> ItemClick;

        public void OnLoaded(ImageView imageView, Drawable loadedBitmap, string url, bool loadedFromCache)
        {
            // Scales the view from 0 to full size on both axes around its centre (pivot at 0.5 of
            // its own size) over 300 ms, with an overshoot that briefly grows it past full size.
            var animation = new ScaleAnimation(0.0f, 1.0f, 0.0f, 1.0f, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f);
            animation.Duration = 300;
            animation.Interpolator = new OvershootInterpolator();
            imageView.StartAnimation(animation);
        }

        /// <summary>
        /// Public and true by default; when it is false, bound rows lose their text line and the
        /// pictogram's right padding is made equal to its left padding.
        /// </summary>
        public bool isVisible = true;

        public ItemListAdapter(Context context, List<ItemViewModel> listItems)
        {
            this.context = context;
            this.listItems = listItems;
        }

        public ItemListAdapter(Context context, List<ItemViewModel> listItems, bool isVisible)
        {
            this.context = context;
            this.listItems = listItems;
            this.isVisible = isVisible;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.itemlist_item, parent, false), OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as ViewHolder;
            ItemViewModel item = listItems[position];

            String DefaultDrawable = "";
            // Looked up on every bind: parameters row 0 gives the profile id, which indexes
            // Globals.listProfils for the domain key used to name the fallback image.
            int domainKey = Globals.listProfils[DBSqlite.GetInstance().GetParametres(0).parametres.idProfil.Value].domainKey;
            if (domainKey != 0)
            {
                // For example, domain key 7 gives logo_7, lowercased before lookup. When no
                // drawable has that name, GetIdentifier returns 0 and defaultThumbnail is used,
                // looked up as defaultthumbnail.
                DefaultDrawable = "logo_" + domainKey;
                if (context.Resources.GetIdentifier(DefaultDrawable.ToLower(), "drawable", context.PackageName) == 0)
                {
                    DefaultDrawable = "defaultThumbnail";
                }

            }
            else
            {
                DefaultDrawable = "defaultThumbnail";
            }

            if (item.UriMedia != null && !String.IsNullOrEmpty(item.UriMedia))
            {
                // The loading drawable shows during the fetch; on failure, the fallback resource
                // resolved above is shown.
                Glide.With(context).Load(item.UriMedia).Placeholder(Resource.Drawable.placeholder_loading).Error(context.Resources.GetIdentifier(DefaultDrawable.ToLower(), "drawable", context.PackageName)).Into(viewHolder.Media);
            }
            else
            {
                // With no media URI, the fallback resource's name is given to Glide as its source,
                // with the same resource as the error image.
                Glide.With(context).Load(context.Resources.GetResourceName(context.Resources.GetIdentifier(DefaultDrawable.ToLower(), "drawable", context.PackageName))).Placeholder(Resource.Drawable.placeholder_loading).Error(context.Resources.GetIdentifier(DefaultDrawable.ToLower(), "drawable", context.PackageName)).Into(viewHolder.Media);
            }

            viewHolder.Store.Text = item.Store;
            viewHolder.Title.Text = item.Title;
            viewHolder.Picto.SetImageResource(item.Picto);
            viewHolder.Text.Text = item.Text;

            // A null or empty summary clears the text, so a recycled row does not keep an earlier
            // summary.
            if (System.String.IsNullOrEmpty(item.Summary))
            {
                viewHolder.Summary.Text = String.Empty;
            }
            else
            {
                // From API 24 (N) the FromHtml overload that takes flags is used in compact mode,
                // and older versions use the single-argument form. ToString drops any styling,
                // leaving plain text.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    viewHolder.Summary.Text = Html.FromHtml(item.Summary, FromHtmlOptions.ModeCompact).ToString();
                }
                else
                {
                    viewHolder.Summary.Text = Html.FromHtml(item.Summary).ToString();
                }
            }

            if (!isVisible)
            {
                viewHolder.Text.Visibility = ViewStates.Gone;
                // Right padding is set to the left padding value, and top and bottom are kept, so
                // the pictogram is padded evenly on both sides.
                viewHolder.Picto.SetPadding(viewHolder.Picto.PaddingLeft, viewHolder.Picto.PaddingTop, viewHolder.Picto.PaddingLeft, viewHolder.Picto.PaddingBottom);
            }
        }

        public override int ItemCount
        {
            get
            {
                if (listItems == null)
                {
                    return 0;
                }
                return listItems.Count;
            }
        }

        public void OnClick(int position)
        {
            if (ItemClick != null)
            {
                ItemClick(this, position);
            }
        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            ViewHolder viewHolder = holder as ViewHolder;
            // Clearing the request before the holder is reused stops a slow load for the previous
            // item from landing in the reused ImageView.
            Glide.Clear(viewHolder.Media);
            base.OnViewRecycled(viewHolder);
        }

        public class ViewHolder : RecyclerView.ViewHolder
        {
            public ImageView Picto { get; private set; }
            public ImageView Media { get; private set; }
            public TextView Text { get; private set; }
            public TextView Title { get; private set; }
            public TextView Summary { get; private set; }
            public TextView Store { get; private set; }
            public ProgressBar ProgressBar { get; private set; }

            public ViewHolder(View view, Action<int> listener) : base(view)
            {
                Picto = view.FindViewById<ImageView>(Resource.Id.picto);
                Media = view.FindViewById<ImageView>(Resource.Id.media);
                Summary = view.FindViewById<TextView>(Resource.Id.media_summary);
                Title = view.FindViewById<TextView>(Resource.Id.title);
                Text = view.FindViewById<TextView>(Resource.Id.text);
                Store = view.FindViewById<TextView>(Resource.Id.store);

                view.Click += (sender, e) => listener(AdapterPosition);
            }
        }
    }
}
