/*
 * Binds a list of OfferViewModel items into RecyclerView rows inflated from news_list_item, and
 * raises ItemClick with the position of the tapped row. OnCreateViewHolder inflates a row and
 * wires its tap to OnClick. OnBindViewHolder fills the row with text, an SVG picto and a
 * Glide-loaded image whose fallback drawable depends on the current profile. OnViewRecycled
 * cancels that image load when the row is reused. The list is held by reference, so a caller that
 * changes it must notify the adapter.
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
using Com.Bumptech.Glide;

namespace Pelnerex.Adapters
{
    public class NewsListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Raised with the adapter position of the tapped row, which is RecyclerView.NoPosition
        /// (-1) if the item was removed before the next layout.
        /// </summary>
        public event EventHandler<int> ItemClick;

        List<OfferViewModel> listNews;
        Context context;
        /// <summary>
        /// When false, rows hide the Text view and change the picto padding. It is read on every
        /// bind, so a change only affects rows bound afterwards.
        /// </summary>
        public bool isVisible = true;

        public NewsListAdapter(Context context, List<OfferViewModel> listNews)
        {
            this.context = context;
            this.listNews = listNews;
        }

        public NewsListAdapter(Context context, List<OfferViewModel> listNews, bool isVisible)
        {
            this.context = context;
            this.listNews = listNews;
            this.isVisible = isVisible;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            ViewHolder vh = new ViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.news_list_item, parent, false), OnClick);
            // Starts each new row with no image, so nothing stale shows before Glide delivers the
            // placeholder.
            vh.Media.SetImageDrawable(null);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolder viewHolder = holder as ViewHolder;

            OfferViewModel newsViewModel = this.listNews[position];

            // Background image
            string nameIcon = "";
            // The profile is looked up again on every bind: the profile id from parameters row 0
            // indexes Globals.listProfils, and Value throws if that id is null. A domain key of 0
            // goes straight to the default thumbnail.
            int keyIcon = Globals.listProfils[DBSqlite.GetInstance().GetParametres(0).parametres.idProfil.Value].domainKey;
            if (keyIcon != 0)
            {
                // Key 12 gives logo_12. GetIdentifier returns 0 when no drawable of that
                // lowercased name exists, and that selects the default instead.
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

            if (newsViewModel.UriMedia != null && !string.IsNullOrEmpty(newsViewModel.UriMedia))
            {
                // The placeholder shows while the remote media loads. If the load fails, Glide
                // shows the profile logo or default thumbnail chosen above.
                Glide.With(context).Load(newsViewModel.UriMedia)
                       .Placeholder(Resource.Drawable.logoThumbnail)
                                    .Error(context.Resources.GetIdentifier(nameIcon.ToLower(), "drawable", context.PackageName))
                                    .Into(viewHolder.Media);
            }
            else
            {
                // With no media URI, Glide is handed the drawable's full resource name as a
                // string, with the same drawable as error image, so the logo is shown if that
                // string cannot be loaded. GetResourceName throws for id 0, so the
                // defaultthumbnail drawable must exist.
                Glide
                     .With(context)
                     .Load(context.Resources.GetResourceName(context.Resources.GetIdentifier(nameIcon.ToLower(), "drawable", context.PackageName)))
                    .Placeholder(Resource.Drawable.logoThumbnail)
                    .Error(context.Resources.GetIdentifier(nameIcon.ToLower(), "drawable", context.PackageName))
                 .Into(viewHolder.Media);
            }

            // Backslashes are stripped from the text fields. Store, Title and Text must be
            // non-null, or Replace throws.
            viewHolder.Store.Text = newsViewModel.Store.Replace("\\", "");
            viewHolder.Title.Text = newsViewModel.Title.Replace("\\", "");
            viewHolder.Picto.SetSvg(context, newsViewModel.Picto, null, null, true);
            viewHolder.Text.Text = newsViewModel.Text.Replace("\\", "");
            if (string.IsNullOrEmpty(newsViewModel.Summary))
                viewHolder.Summary.Text = string.Empty;
            else
            {
                // The one-argument FromHtml is deprecated from API 24, so newer devices use
                // compact mode. ToString drops the spans and keeps only plain text.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                    viewHolder.Summary.Text = Html.FromHtml(newsViewModel.Summary, FromHtmlOptions.ModeCompact).ToString().Replace("\\", "");
                else
                    viewHolder.Summary.Text = Html.FromHtml(newsViewModel.Summary).ToString().Replace("\\", "");
            }
            if (!isVisible)
            {
                viewHolder.Text.Visibility = ViewStates.Gone;
                // Sets the right padding equal to the left padding and keeps top and bottom as
                // they were.
                viewHolder.Picto.SetPadding(viewHolder.Picto.PaddingLeft, viewHolder.Picto.PaddingTop, viewHolder.Picto.PaddingLeft, viewHolder.Picto.PaddingBottom);
            }
            else
            {
                viewHolder.Text.Visibility = ViewStates.Visible;
            }

            ColorMatrix matrix = new ColorMatrix();
            matrix.SetSaturation(0);

            ColorMatrixColorFilter filter = new ColorMatrixColorFilter(matrix);
            Paint paint = new Paint();
            paint.SetColorFilter(filter);
            // The layer is reset first because holders are reused: a row grayed for an earlier
            // item would otherwise stay gray.
            viewHolder.ItemView.SetLayerType(LayerType.None, paint);

            // Only items with bToRead false are drawn through a hardware layer with the
            // zero-saturation paint.
            if (!newsViewModel.bToRead)
                viewHolder.ItemView.SetLayerType(LayerType.Hardware, paint);
        }

        public override int ItemCount
        {
            get { return listNews == null ? 0 : listNews.Count; }
        }

        /// <summary>
        /// Receives taps from every holder and forwards the position to subscribers. With no
        /// subscribers the tap is ignored.
        /// </summary>
        public void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        /// <summary>
        /// Returns the same list instance the adapter binds from, not a copy.
        /// </summary>
        public List<OfferViewModel> GetListNews()
        {
            return listNews;
        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            ViewHolder viewHolder = holder as ViewHolder;

            // Cancels any pending load into this ImageView, so a late result cannot appear after
            // the row shows another item.
            Glide.Clear(viewHolder.Media);
            base.OnViewRecycled(viewHolder);
        }

        public class ViewHolder : RecyclerView.ViewHolder
        {
            public SvgImageView Picto { get; private set; }
            public ImageView Media { get; private set; }
            public TextView Text { get; private set; }
            public TextView Title { get; private set; }
            public TextView Summary { get; private set; }
            public TextView Store { get; private set; }
            public ProgressBar ProgressBar { get; private set; }

            public ViewHolder(View view, Action<int> listener) : base(view)
            {
                Picto = view.FindViewById<SvgImageView>(Resource.Id.picto);
                Media = view.FindViewById<ImageView>(Resource.Id.media);
                Summary = view.FindViewById<TextView>(Resource.Id.summary);
                Title = view.FindViewById<TextView>(Resource.Id.title);
                Text = view.FindViewById<TextView>(Resource.Id.text);
                Store = view.FindViewById<TextView>(Resource.Id.store);
                // AdapterPosition is read at tap time rather than captured at creation, so it
                // stays correct after the holder is rebound.
                view.Click += (sender, e) => listener(base.AdapterPosition);
            }
        }
    }
}
