// Stand-in for Android.Graphics (+Drawables), Android.Text (+Style), Android.Net (network state set by the device), Android.Webkit and Android.Resource.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Views;

namespace Android.Graphics
{
    public struct Color
    {
        internal int Value;
        public Color(int argb) { Value = argb; }
        public static Color Argb(int alpha, int red, int green, int blue) { return new Color(alpha << 24 | red << 16 | green << 8 | blue); }
        public static Color ParseColor(string colorString)
        {
            var h = colorString.TrimStart('#');
            var v = Convert.ToUInt32(h, 16);
            // Android requires the '#' and also accepts color names; here the '#' is optional, and
            // a name makes Convert.ToUInt32 throw a FormatException.
            return new Color((int)(h.Length == 6 ? 0xFF000000 | v : v));
        }
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static implicit operator int(Color c) { return c.Value; }
        public static int GetRedComponent(int color) { return (color >> 16) & 0xFF; }
        public static int GetGreenComponent(int color) { return (color >> 8) & 0xFF; }
        public static int GetBlueComponent(int color) { return color & 0xFF; }
    }

    public class Point : Java.Lang.Object
    {
        public int X, Y;
    }

    public class Bitmap : Java.Lang.Object
    {
        public Bitmap(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
        public byte[] Pixels { get; internal set; }
    }

    public enum TypefaceStyle { Bold = 1 }

    public class ColorFilter : Java.Lang.Object { }

    public class ColorMatrix : Java.Lang.Object
    {
        internal float Saturation = 1;
        public void SetSaturation(float sat) { Saturation = sat; }
    }

    public class ColorMatrixColorFilter : ColorFilter
    {
        internal readonly ColorMatrix Matrix;
        public ColorMatrixColorFilter(ColorMatrix matrix) { Matrix = matrix; }
    }

    public class Rect : Java.Lang.Object { }

    public sealed class Typeface : Java.Lang.Object
    {
        public static Typeface Default { get; } = new Typeface();
    }

    public class Paint : Java.Lang.Object
    {
        public float TextSize { get; set; } = 12;
        /// <summary>
        /// The typeface is only returned, not set on the paint as in Android.
        /// </summary>
        public Typeface SetTypeface(Typeface typeface) { return typeface; }
        // Width of a text: half the text size per character.
        public float MeasureText(string text) { return text.Length * TextSize / 2; }
        internal ColorFilter Filter;
        public ColorFilter SetColorFilter(ColorFilter filter) { Filter = filter; return filter; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { ClassText = 1, TextVariationEmailAddress = 0x20 }
    public enum FromHtmlOptions { ModeCompact = 63 }
    public enum SpanTypes { ExclusiveExclusive = 33 }

    public class SpannableStringBuilder : Java.Lang.Object, Java.Lang.ICharSequence
    {
        readonly System.Text.StringBuilder sb = new System.Text.StringBuilder();
        internal readonly List<(Java.Lang.Object what, int start, int end)> Spans = new List<(Java.Lang.Object, int, int)>();
        public SpannableStringBuilder() { }
        public SpannableStringBuilder(string text) { sb.Append(text); }
        public SpannableStringBuilder Append(string text) { sb.Append(text); return this; }
        /// <summary>
        /// The flags are ignored, and no bounds are checked, unlike Android, which throws for a
        /// span that ends past the text.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { Spans.Add((what, start, end)); }
        public int Length() { return sb.Length; }
        public override string ToString() { return sb.ToString(); }
    }

    public static class Html
    {
        public static Java.Lang.ICharSequence FromHtml(string source) { return FromHtml(source, 0); }
        public static Java.Lang.ICharSequence FromHtml(string source, FromHtmlOptions flags)
        {
            var s = Regex.Replace(source ?? "", @"<br\s*/?>|</(p|div|h\d)>", "\n", RegexOptions.IgnoreCase);
            // Android turns tags such as <b> into style spans; here tags are stripped, so the
            // result holds plain text and no spans.
            return new SpannableStringBuilder(System.Net.WebUtility.HtmlDecode(Regex.Replace(s, "<[^>]*>", "")).Trim());
        }
    }

}

namespace Android.Text.Style
{
    public class StyleSpan : Java.Lang.Object
    {
        public StyleSpan(Android.Graphics.TypefaceStyle style) { Style = style; }
        public Android.Graphics.TypefaceStyle Style { get; }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string s;
        Uri(string s) { this.s = s; }
        public static Uri Parse(string uriString) { return new Uri(uriString); }
        public override string ToString() { return s; }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => true;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        internal static bool Online = true;
        public NetworkInfo ActiveNetworkInfo => Online ? new NetworkInfo() : null;
    }
}

namespace Android.Webkit
{
    public class WebView : Android.Views.ViewGroup
    {
        internal string Data;
        public WebView(Context context) : base(context) { }
        public WebView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        // As on Android, data not in base64 is read as a percent-encoded data URI: a '#' starts its fragment.
        public void LoadData(string data, string mimeType, string encoding) { Data = System.Uri.UnescapeDataString(data.Split('#')[0]); }
        /// <summary>
        /// Only the raw text is kept; the base URL, MIME type, encoding and history URL are
        /// ignored, and nothing is loaded or rendered.
        /// </summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) { Data = data; }
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
        }

        public static class Color
        {
            public const int HoloBlueBright = 17170459, HoloBlueDark = 17170451, HoloGreenDark = 17170453, HoloGreenLight = 17170452,
                HoloOrangeDark = 17170457, HoloOrangeLight = 17170456, HoloRedDark = 17170455, HoloRedLight = 17170454;
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) { return Android.Content.Res.Resources.Instance.GetColor(id); }
    }
}
