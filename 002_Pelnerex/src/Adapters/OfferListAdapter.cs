/*
 * Binds OfferViewModel items into RecyclerView rows inflated from offer_list_item, and raises
 * ItemClick with the tapped position. OnBindViewHolder gives each row its store, title, picto and
 * media image. Glide downloads the image at a fixed 125 by 85 dp size, with a fallback drawable
 * picked from the current profile's domain key. The load is cleared in OnViewRecycled. Items whose
 * bToRead is false are drawn in grayscale.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AppsCydeLia.Db;
using AppsCydeLia.ModelsExternes;
using Android.Support.V7.Widget;
using Pelnerex.Models;
using XamSvg;
using Android.Content.Res;
using Com.Bumptech.Glide;

namespace Pelnerex.Adapters
{
    public class OfferListAdapter : RecyclerView.Adapter
    {
          /// <summary>
          /// Subscribers receive the adapter position of the tapped row.
          /// </summary>
          public event EventHandler<int> ItemClick;

        List<OfferViewModel> listOffers;
        Context context;
        
        /// <summary>
        /// Plays a 300 ms scale-in from zero to full size about the view's centre, overshooting
        /// slightly before it settles. Only the ImageView argument is read.
        /// </summary>
        public void OnLoaded(ImageView imageView, Drawable loadedBitmap, string url, bool loadedFromCache)
        {
            ScaleAnimation animation = new ScaleAnimation(0, 1, 0, 1, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f);
            animation.Duration = 300;
            animation.Interpolator = new OvershootInterpolator();
            imageView.StartAnimation(animation);
        }

        public bool isVisible = true;

        public OfferListAdapter(Context context, List<OfferViewModel> listOffers)
        {
            this.context = context;
            this.listOffers = listOffers;
        }

        public OfferListAdapter(Context context, List<OfferViewModel> listOffers, bool isVisible)
        {
            this.context = context;
            this.listOffers = listOffers;
            this.isVisible = isVisible;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The holder gets OnClick as its listener, so all row taps go through this adapter's
            // ItemClick event.
            ViewHolder vh = new ViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.offer_list_item, parent, false), OnClick);
            vh.Media.SetImageDrawable(null);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolder viewHolder = holder as ViewHolder;

            OfferViewModel offerViewModel = this.listOffers[position];

            // Background image
            string nameIcon = "";
            // The profile lookup runs for every bound row: parameters row 0 yields the profile id,
            // which indexes Globals.listProfils. A null id makes Value throw.
            int keyIcon = Globals.listProfils[DBSqlite.GetInstance().GetParametres(0).parametres.idProfil.Value].domainKey;
            if (keyIcon != 0)
            {
                // Key 7 gives logo_7. If no drawable of that name exists, GetIdentifier returns 0
                // and the default thumbnail is used.
                nameIcon = "logo_" + keyIcon;
                if (this.context.Resources.GetIdentifier(nameIcon.ToLower(), "drawable", this.context.PackageName) == 0)
                {
                    nameIcon = "defaultThumbnail";
                }
            }
            else
            {
                nameIcon = "defaultThumbnail";
            }

            if (offerViewModel.UriMedia != null && !string.IsNullOrEmpty(offerViewModel.UriMedia))
            {
                Glide.With(context).Load(offerViewModel.UriMedia)
                   .Placeholder(Resource.Drawable.logoThumbnail)
                   .Override((int)System.Math.Ceiling(125f * context.Resources.DisplayMetrics.Density), (int)System.Math.Ceiling(85f * context.Resources.DisplayMetrics.Density))
                   .Error(context.Resources.GetIdentifier(nameIcon.ToLower(), "drawable", context.PackageName))
                   .Into(viewHolder.Media);
            }
            else
            {
                // With no media URI, the fallback drawable is loaded by its resource name string,
                // with the same drawable as error image. GetResourceName throws on id 0, so
                // defaultthumbnail must exist as a drawable.
                Glide.With(context).Load(context.Resources.GetResourceName(context.Resources.GetIdentifier(nameIcon.ToLower(), "drawable", context.PackageName)))
                .Placeholder(Resource.Drawable.logoThumbnail)
                .Error(context.Resources.GetIdentifier(nameIcon.ToLower(), "drawable", context.PackageName))
                .Into(viewHolder.Media);
            }

            viewHolder.Store.Text = offerViewModel.Store.Replace("\\", "");
            viewHolder.Title.Text = offerViewModel.Title.Replace("\\", "");
            viewHolder.Picto.SetSvg(
                context,
                offerViewModel.Picto,
                null,
                null,
                true);
            if (string.IsNullOrEmpty(offerViewModel.Summary))
                viewHolder.Summary.Text = string.Empty;
            else
            {
                // API 24 and later use the non-deprecated overload in compact mode. Both paths
                // keep only the plain text and drop backslashes.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                    viewHolder.Summary.Text = Html.FromHtml(offerViewModel.Summary, FromHtmlOptions.ModeCompact).ToString().Replace("\\", "");
                else
                    viewHolder.Summary.Text = Html.FromHtml(offerViewModel.Summary).ToString().Replace("\\", "");
            }
            // The summary view is hidden on every bind, even though its text was set just above.
            viewHolder.Summary.Visibility = ViewStates.Gone;
            // When isVisible is false, the picto's right padding is made equal to its left
            // padding.
            if (!isVisible)
                viewHolder.Picto.SetPadding(viewHolder.Picto.PaddingLeft, viewHolder.Picto.PaddingTop, viewHolder.Picto.PaddingLeft, viewHolder.Picto.PaddingBottom);

            ColorMatrix matrix = new ColorMatrix();
            matrix.SetSaturation(0);

            ColorMatrixColorFilter filter = new ColorMatrixColorFilter(matrix);
            Paint paint = new Paint();
            paint.SetColorFilter(filter);
            // The layer type is cleared on each bind because a recycled holder keeps the grayscale
            // layer from its previous item.
            viewHolder.ItemView.SetLayerType(LayerType.None, paint);

            // Rows whose item has bToRead false are drawn through a hardware layer using the
            // desaturating paint.
            if (!offerViewModel.bToRead)
                viewHolder.ItemView.SetLayerType(LayerType.Hardware, paint);
        }

        public override int ItemCount
        {
            get { return listOffers == null ? 0 : listOffers.Count; }
        }

        /// <summary>
        /// Forwards the position only when ItemClick has subscribers.
        /// </summary>
        public void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        public List<OfferViewModel> GetListOffers()
        {
            return listOffers;
        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            ViewHolder viewHolder = holder as ViewHolder;

            // Stops the image request bound to this view, so a slow download cannot overwrite the
            // image of the next item shown here.
            Glide.Clear(viewHolder.Media);
            base.OnViewRecycled(viewHolder);
        }

        public class ViewHolder : RecyclerView.ViewHolder
        {
            public SvgImageView Picto { get; private set; }
            public ImageView Media { get; private set; }
            public TextView Title { get; private set; }
            public TextView Summary { get; private set; }
            public TextView Store { get; private set; }
            public ProgressBar ProgressBar { get; private set; }
            /// <summary>
            /// Keeps the inflated row view itself, the same view as ItemView.
            /// </summary>
            public View Layout { get; set; }

            public ViewHolder(View view, Action<int> listener) : base(view)
            {
                this.Layout = view;
                this.Picto = view.FindViewById<SvgImageView>(Resource.Id.picto);
                this.Media = view.FindViewById<ImageView>(Resource.Id.media);
                this.Summary = view.FindViewById<TextView>(Resource.Id.summary);
                this.Title = view.FindViewById<TextView>(Resource.Id.title);
                this.Store = view.FindViewById<TextView>(Resource.Id.store);
                // The position is looked up when the tap happens, so a holder rebound to another
                // item reports the new position. It is -1 if the item is gone.
                view.Click += (sender, e) => listener(base.AdapterPosition);
            }
        }
    }
}
