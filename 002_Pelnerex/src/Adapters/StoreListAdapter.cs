/*
 * Shows StoreViewModel items as RecyclerView rows from store_list_item, each with a title, a
 * postal address and a Glide-loaded image, and raises ItemClick with the tapped position. Binding
 * picks the image fallback from the current profile's domain key and sizes remote images to 125 by
 * 85 dp. It also grays out items whose bToRead is false. Recycling a row cancels its pending image
 * load. The second address line is hidden when empty, and the first line's top padding changes to
 * match.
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
    public class StoreListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Handlers get the adapter position of the tapped store, or -1 if the item was removed
        /// before layout.
        /// </summary>
        public event EventHandler<int> ItemClick;

        List<StoreViewModel> listStores;
        Context context;
        public bool isVisible = true;

        public StoreListAdapter(Context context, List<StoreViewModel> listStores)
        {
            this.context = context;
            this.listStores = listStores;
        }

        public StoreListAdapter(Context context, List<StoreViewModel> listStores, bool isVisible)
        {
            this.context = context;
            this.listStores = listStores;
            this.isVisible = isVisible;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The row layout is inflated without attaching it to parent, because RecyclerView adds
            // it itself. OnClick becomes the holder's tap listener.
            ViewHolder vh = new ViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.store_list_item, parent, false), OnClick);
            // Clears the media view so a new holder shows no stale image.
            vh.Media.SetImageDrawable(null);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolder viewHolder = holder as ViewHolder;

            StoreViewModel storeViewModel = this.listStores[position];

            // Background image
            string nameIcon = "";
            // Re-read on each bind: the profile id in parameters row 0 selects an entry of
            // Globals.listProfils, and that entry's domainKey names the logo. A null id throws
            // from Value, and a key of 0 goes straight to the default.
            int keyIcon = Globals.listProfils[DBSqlite.GetInstance().GetParametres(0).parametres.idProfil.Value].domainKey;
            if(keyIcon != 0)
            {
                nameIcon = "logo_" + keyIcon;
                // GetIdentifier returns 0 for a missing drawable (for example, no logo_42 for key
                // 42), so the default thumbnail is used.
                if (this.context.Resources.GetIdentifier(nameIcon.ToLower(), "drawable", this.context.PackageName) == 0)
                {
                    nameIcon = "defaultThumbnail";
                }
            }
            else
            {
                nameIcon = "defaultThumbnail";
            }

            if (storeViewModel.UriMedia != null && !string.IsNullOrEmpty(storeViewModel.UriMedia))
            {
                Glide.With(context).Load(storeViewModel.UriMedia)
                   .Placeholder(Resource.Drawable.logoThumbnail)
                   .Override((int)System.Math.Ceiling(125f * context.Resources.DisplayMetrics.Density), (int)System.Math.Ceiling(85f * context.Resources.DisplayMetrics.Density))
                   .Error(context.Resources.GetIdentifier(nameIcon.ToLower(), "drawable", context.PackageName))
                   .Into(viewHolder.Media);
            }
            else
            {
                // With no media URI, Glide loads the fallback drawable by its resource name
                // string, with the same drawable as error image. The defaultthumbnail drawable
                // must exist, because GetResourceName throws for id 0.
                Glide.With(context).Load(context.Resources.GetResourceName(context.Resources.GetIdentifier(nameIcon.ToLower(), "drawable", context.PackageName)))
                .Placeholder(Resource.Drawable.logoThumbnail)
                .Error(context.Resources.GetIdentifier(nameIcon.ToLower(), "drawable", context.PackageName))
                .Into(viewHolder.Media);
            }

            // Backslashes are removed from every address field. Title, Address1, PostalCode, City
            // and Country must not be null.
            viewHolder.Title.Text = storeViewModel.Title.Replace("\\", "");
            viewHolder.Address1.Text = storeViewModel.Address1.Replace("\\", "");
            viewHolder.PostalCode.Text = storeViewModel.PostalCode.Replace("\\", "");
            viewHolder.City.Text = storeViewModel.City.Replace("\\", "");
            viewHolder.Country.Text = storeViewModel.Country.Replace("\\", "");
            // Each bind sets both the visibility and the padding, because a recycled holder may
            // carry the state of an item from the opposite case.
            if (string.IsNullOrEmpty(storeViewModel.Address2))
            {
                viewHolder.Address2.Visibility = ViewStates.Gone;
                // With no second line, the first line gets a top padding of 10 pixels (SetPadding
                // takes pixels, not dp); otherwise the top padding is 0.
                viewHolder.Address1.SetPadding(viewHolder.Address1.PaddingLeft, 10, viewHolder.Address1.PaddingRight, viewHolder.Address1.PaddingBottom);
            }
            else
            {
                viewHolder.Address2.Visibility = ViewStates.Visible;
                viewHolder.Address2.Text = storeViewModel.Address2.Replace("\\", "");
                viewHolder.Address1.SetPadding(viewHolder.Address1.PaddingLeft, 0, viewHolder.Address1.PaddingRight, viewHolder.Address1.PaddingBottom);
            }

            ColorMatrix matrix = new ColorMatrix();
            matrix.SetSaturation(0);

            ColorMatrixColorFilter filter = new ColorMatrixColorFilter(matrix);
            Paint paint = new Paint();
            paint.SetColorFilter(filter);
            // Removes the grayscale layer left by any earlier item bound to this holder before
            // deciding again.
            viewHolder.ItemView.SetLayerType(LayerType.None, paint);

            // Stores with bToRead false are drawn through a hardware layer whose paint has zero
            // saturation, which makes the whole row gray.
            if (!storeViewModel.bToRead)
                viewHolder.ItemView.SetLayerType(LayerType.Hardware, paint);
        }

        public override int ItemCount
        {
            // A null list counts as empty, so the adapter can exist before its data does.
            get { return listStores == null ? 0 : listStores.Count; }
        }

        public void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }

        /// <summary>
        /// Returns the adapter's own list, not a copy, so a change to it needs a matching notify
        /// call on the adapter.
        /// </summary>
        public List<StoreViewModel> GetListStores()
        {
            return listStores;
        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            ViewHolder viewHolder = holder as ViewHolder;

            // Cancels the Glide request tied to this ImageView before the holder is reused.
            Glide.Clear(viewHolder.Media);
            base.OnViewRecycled(viewHolder);
        }

        public class ViewHolder : RecyclerView.ViewHolder
        {
            public ImageView Picto { get; private set; }
            public ImageView Media { get; private set; }
            public TextView Text { get; private set; }
            public TextView Title { get; private set; }
            public TextView Address1 { get; private set; }
            public TextView Address2 { get; private set; }
            public TextView PostalCode { get; private set; }
            public TextView City { get; private set; }
            public TextView Country { get; private set; }
            public ProgressBar ProgressBar { get; private set; }

            public ViewHolder(View view, Action<int> listener) : base(view)
            {
                Picto = view.FindViewById<ImageView>(Resource.Id.picto);
                Media = view.FindViewById<ImageView>(Resource.Id.media);
                Text = view.FindViewById<TextView>(Resource.Id.text);
                Title = view.FindViewById<TextView>(Resource.Id.title);
                Address1 = view.FindViewById<TextView>(Resource.Id.address1);
                Address2 = view.FindViewById<TextView>(Resource.Id.address2);
                PostalCode = view.FindViewById<TextView>(Resource.Id.postalcode);
                City = view.FindViewById<TextView>(Resource.Id.city);
                Country = view.FindViewById<TextView>(Resource.Id.country);
                // The position is read when the row is tapped, not when the holder is built, so it
                // follows rebinding.
                view.Click += (sender, e) => listener(base.AdapterPosition);
            }
        }
    }
}
