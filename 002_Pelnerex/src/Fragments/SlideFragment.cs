/*
 * Builds the first-launch slideshow pages. Each concrete subclass passes one drawable id to the
 * abstract base, which inflates the shared slide layout and shows that image in its ImageView. The
 * public parameterless constructors let the system recreate a page without arguments.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Pelnerex.Fragments
{
    //Page du diaporama de premier lancement: une image
    public abstract class SlideFragment : Android.Support.V4.App.Fragment
    {
        private readonly int drawableId;

        protected SlideFragment(int drawableId)
        {
            this.drawableId = drawableId;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with attachToRoot false so the fragment manager, not the inflater, adds the
            // view to the container.
            var view = inflater.Inflate(Resource.Layout.fragment_slide, container, false);
            view.FindViewById<ImageView>(Resource.Id.slide_image).SetImageResource(drawableId);
            return view;
        }
    }

    public class SlideFragment1 : SlideFragment
    {
        public SlideFragment1() : base(Resource.Drawable.slide1) { }

        /// <summary>
        /// Same as the constructor; this page shows slide1.
        /// </summary>
        public static SlideFragment1 newInstance() { return new SlideFragment1(); }
    }

    public class SlideFragment2 : SlideFragment
    {
        public SlideFragment2() : base(Resource.Drawable.slide2) { }

        public static SlideFragment2 newInstance() { return new SlideFragment2(); }
    }

    public class SlideFragment3 : SlideFragment
    {
        public SlideFragment3() : base(Resource.Drawable.slide3) { }

        public static SlideFragment3 newInstance() { return new SlideFragment3(); }
    }

    public class SlideFragment4 : SlideFragment
    {
        public SlideFragment4() : base(Resource.Drawable.slide4) { }

        public static SlideFragment4 newInstance() { return new SlideFragment4(); }
    }
}
