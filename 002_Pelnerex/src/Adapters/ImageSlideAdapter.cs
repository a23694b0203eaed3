/*
 * Supplies ViewPager pages that each show one image, loaded by Glide from a list of URIs. When a
 * URI is empty or its load fails, a fallback drawable is shown. That drawable is chosen from the
 * current profile's domain key and looked up by name in the app's drawable resources. Each page's
 * view is its own pager key object, so IsViewFromObject compares by reference, and DestroyItem
 * clears the Glide load before removing the view.
 */
using System;
using System.Collections.Generic;
using AppsCydeLia.Db;
using Android.Content;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Pelnerex.Models;
using Glide = Com.Bumptech.Glide.Glide;

namespace Pelnerex.Adapters
{
    public class ImageSlideAdapter : PagerAdapter
    {
        private List<String> listUri;
        private Context context;
        private int screenWidth;

        public ImageSlideAdapter(Context context, List<String> listUri, int screenWidth)
        {
            this.context = context;
            this.listUri = listUri;
            this.screenWidth = screenWidth;
        }

        public override int Count
        {
            get
            {
                if (listUri == null)
                {
                    return 0;
                }
                return listUri.Count;
            }
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            LayoutInflater inflater = context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            View view = inflater.Inflate(Resource.Layout.image_slide_item, container, false);
            ImageView ivImage = view.FindViewById<ImageView>(Resource.Id.image_slide_item_image);

            String DefaultDrawable = "";
            // The profile id comes from the parameters row read with 0, and it indexes
            // Globals.listProfils to give the domain key.
            int domainKey = Globals.listProfils[DBSqlite.GetInstance().GetParametres(0).parametres.idProfil.Value].domainKey;
            if (domainKey != 0)
            {
                // A domain key of 12 gives logo_12. The name is lowercased before lookup, and a
                // GetIdentifier result of 0 means no such drawable exists, so the generic name is
                // used; it is looked up as defaultdrawable.
                DefaultDrawable = "logo_" + domainKey;
                if (context.Resources.GetIdentifier(DefaultDrawable.ToLower(), "drawable", context.PackageName) == 0)
                {
                    DefaultDrawable = "defaultDrawable";
                }

            }
            else
            {
                DefaultDrawable = "defaultDrawable";
            }

            if (listUri[position] != null && !String.IsNullOrEmpty(listUri[position]))
            {
                // The loading drawable is shown while the image is fetched, and the fallback
                // drawable id is shown if the load fails.
                Glide.With(context).Load(listUri[position]).Placeholder(Resource.Drawable.placeholder_loading).Error(context.Resources.GetIdentifier(DefaultDrawable.ToLower(), "drawable", context.PackageName)).Into(ivImage);
            }
            else
            {
                // With no URI, the fallback resource's name string is handed to Glide as the
                // source, and the same fallback id is set as the error image.
                Glide.With(context).Load(context.Resources.GetResourceName(context.Resources.GetIdentifier(DefaultDrawable.ToLower(), "drawable", context.PackageName))).Placeholder(Resource.Drawable.placeholder_loading).Error(context.Resources.GetIdentifier(DefaultDrawable.ToLower(), "drawable", context.PackageName)).Into(ivImage);
            }

            container.AddView(view);

            return view;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            View view = objectValue as View;
            ImageView ivImage = view.FindViewById<ImageView>(Resource.Id.image_slide_item_image);
            // Cancels any pending Glide request on this ImageView before the view leaves the
            // pager.
            Glide.Clear(ivImage);
            container.RemoveView(view);
            view = null;
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object objectValue)
        {
            // InstantiateItem returns the inflated view itself, so identity is the right match.
            return view == objectValue;
        }
    }
}
