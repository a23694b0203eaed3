// Stand-in for the third-party Xamarin packages: Glide (records what an ImageView would show), XamSvg (SvgImageView), ZXing.Net.Mobile (BarcodeWriter over the real ZXing.Net), I18NPortable and Google Maps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace Com.Bumptech.Glide
{
    public sealed class Glide
    {
        public static RequestManager With(Context context) { return new RequestManager(); }
        public static void Clear(ImageView view) { view.Image = null; }
    }

    public sealed class RequestManager : Java.Lang.Object
    {
        public DrawableTypeRequest Load(string uri) { return new DrawableTypeRequest(uri); }
    }

    // Nothing is downloaded: a web or file URI is recorded as shown, anything else shows the error drawable.
    public sealed class DrawableTypeRequest : Java.Lang.Object
    {
        readonly string uri;
        int placeholder, error;
        internal DrawableTypeRequest(string uri) { this.uri = uri; }
        public DrawableTypeRequest Placeholder(int resourceId) { placeholder = resourceId; return this; }
        public DrawableTypeRequest Error(int resourceId) { error = resourceId; return this; }
        /// <summary>
        /// Width and height are ignored in this stub, unlike Glide, where override sets the size
        /// the image is loaded at.
        /// </summary>
        public DrawableTypeRequest Override(int width, int height) { return this; }

        public void Into(ImageView view)
        {
            if (uri != null && (uri.StartsWith("http") || uri.StartsWith("file:"))) { view.Image = uri; return; }
            var id = error != 0 ? error : placeholder;
            view.Image = id == 0 ? null : "drawable/" + Android.Content.Res.Resources.Instance.NameOf(id, "drawable");
        }
    }
}

namespace XamSvg
{
    public class SvgImageView : ImageView
    {
        public SvgImageView(Context context) : base(context) { }
        public SvgImageView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public void SetSvg(Context context, int svgResourceId, string colorMapping, string colorMappingSelected, bool traverse)
        {
            var res = Android.Content.Res.Resources.Instance;
            // The colour mappings and traverse are ignored in this stub and only the resource name
            // is recorded, whereas XamSvg draws the SVG with those colour replacements applied.
            Image = "svg/" + (res.NameOf(svgResourceId, "raw") ?? res.NameOf(svgResourceId));
        }
    }
}

namespace ZXing.Mobile
{
    public class BarcodeWriter
    {
        public BarcodeFormat Format { get; set; }
        public ZXing.Common.EncodingOptions Options { get; set; }

        // The bitmap keeps the encoded pixels (BGRA32) so that a test can decode them back.
        public Bitmap Write(string contents)
        {
            var data = new BarcodeWriterPixelData { Format = Format, Options = Options }.Write(contents);
            return new Bitmap(data.Width, data.Height) { Pixels = data.Pixels };
        }
    }
}

namespace I18NPortable
{
    public sealed class I18N
    {
        public static I18N Current { get; } = new I18N();
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        string fallback;

        public I18N SetFallbackLocale(string locale) { fallback = locale; return this; }

        // Reads the embedded Locales/<lang>.txt (lines "key = value") of the device's language, else the fallback, else the first.
        public I18N Init(Assembly hostAssembly)
        {
            var names = hostAssembly.GetManifestResourceNames().Where(n => n.Contains("Locales.") && n.EndsWith(".txt")).ToList();
            string Of(string lang) { return lang == null ? null : names.FirstOrDefault(n => n.EndsWith("Locales." + lang + ".txt")); }
            var name = Of(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) ?? Of(fallback) ?? names.FirstOrDefault();
            texts.Clear();
            if (name == null) return this;
            using (var r = new StreamReader(hostAssembly.GetManifestResourceStream(name)))
                for (var line = r.ReadLine(); line != null; line = r.ReadLine())
                {
                    var i = line.IndexOf('=');
                    if (i > 0 && !line.TrimStart().StartsWith("#")) texts[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim().Replace("\\n", "\n");
                }
            return this;
        }

        public string this[string key] => texts.TryGetValue(key, out var v) ? v : "?" + key + "?";
        public string Translate(string key, params object[] args) { return string.Format(this[key], args); }
    }
}

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class LatLngBounds : Java.Lang.Object
    {
        internal List<LatLng> Points;
        public sealed class Builder : Java.Lang.Object
        {
            readonly List<LatLng> points = new List<LatLng>();
            public Builder Include(LatLng point) { points.Add(point); return this; }
            /// <summary>
            /// With no points included this stub returns empty bounds, unlike Google Maps, whose
            /// builder throws when no point was included.
            /// </summary>
            public LatLngBounds Build() { return new LatLngBounds { Points = points.ToList() }; }
        }
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
    }

    public class Marker : Java.Lang.Object
    {
        internal Marker(MarkerOptions o) { Position = o.Position; Title = o.Title; }
        public LatLng Position { get; }
        public string Title { get; }
    }
}

namespace Android.Gms.Maps
{
    using Android.Gms.Maps.Model;

    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class CameraUpdate : Java.Lang.Object
    {
        internal string Description;
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding)
        {
            var p = bounds.Points;
            // Padding is ignored in this stub and only the corners are recorded as text, whereas
            // Google Maps fits the camera to the bounds inset by padding pixels.
            return new CameraUpdate { Description = p.Count == 0 ? "empty" : p.Min(x => x.Latitude) + "," + p.Min(x => x.Longitude) + " - " + p.Max(x => x.Latitude) + "," + p.Max(x => x.Longitude) };
        }
    }

    // The map records its markers and camera; the device's screen lists them.
    public class GoogleMap : Java.Lang.Object
    {
        internal readonly List<Marker> Markers = new List<Marker>();
        internal string Camera;
        public Marker AddMarker(MarkerOptions options) { var m = new Marker(options); Markers.Add(m); return m; }
        public void MoveCamera(CameraUpdate update) { Camera = update.Description; }
    }

    internal sealed class MapSurface : Android.Views.View
    {
        internal readonly GoogleMap Map = new GoogleMap();
        public MapSurface(Context context) : base(context) { }
    }

    public class SupportMapFragment : Android.Support.V4.App.Fragment
    {
        MapSurface surface;
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            return surface = surface ?? new MapSurface(inflater.Context);
        }

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            Android.OS.Looper.Post(() => { if (surface != null) callback.OnMapReady(surface.Map); else if (IsAdded) GetMapAsync(callback); });
        }
    }
}
