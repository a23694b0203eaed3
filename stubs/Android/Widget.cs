// Stand-in for Android.Widget: text views, buttons, check boxes, images, progress bars, layouts, list views with adapters, date picker, toast.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public class TextView : View
    {
        string text = "";
        internal Java.Lang.ICharSequence Formatted;
        public TextView(Context context) : base(context) { }
        public TextView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public string Text
        {
            get => text;
            set { text = value ?? ""; Formatted = null; }
        }
        public Java.Lang.ICharSequence TextFormatted { get => Formatted ?? new Java.Lang.String(text); set { Text = value?.ToString(); Formatted = value; } }
        public string Hint { get; set; }
        public string Error { get; set; }
        public InputTypes InputType { get; set; }
        /// <summary>
        /// SetTextColor ignores its color in this stub, whereas Android changes the color the text
        /// is drawn in.
        /// </summary>
        public void SetTextColor(Color color) { }

        public event EventHandler<EditorActionEventArgs> EditorAction;
        internal void Ime(ImeAction action) { EditorAction?.Invoke(this, new EditorActionEventArgs(action)); }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(ImeAction actionId) { ActionId = actionId; }
            public ImeAction ActionId { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CompoundButton : Button
    {
        bool isChecked;
        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                if (value && this is RadioButton && Parent is RadioGroup g)
                    foreach (var r in g.Children.OfType<RadioButton>().Where(r => r != this)) r.Checked = false;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }
        internal override void OnClick() { Checked = this is RadioButton || !Checked; }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        internal string Image;
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public void SetImageResource(int resId) { Image = "drawable/" + Android.Content.Res.Resources.Instance.NameOf(resId, "drawable"); }
        public void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable) { Image = drawable?.ToString(); }
        public void SetImageBitmap(Bitmap bm) { Bitmap = bm; Image = bm == null ? null : "bitmap " + bm.Width + "x" + bm.Height; }
        public Bitmap Bitmap { get; private set; }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }
        public RadioGroup(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal readonly List<AdapterView> Observers = new List<AdapterView>();
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() { foreach (var o in Observers.ToList()) o.Rebuild(); }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public abstract class AdapterView : ViewGroup
    {
        BaseAdapter adapter;
        protected AdapterView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public BaseAdapter Adapter
        {
            get => adapter;
            set { adapter?.Observers.Remove(this); adapter = value; adapter?.Observers.Add(this); Rebuild(); }
        }

        internal void Rebuild()
        {
            var old = Children.ToList();
            RemoveAllViews();
            // Every item's view is built at once, and the reused view offered is the previous
            // child at the same position; Android's ListView builds only visible rows and recycles
            // views that scroll out of sight.
            for (var i = 0; adapter != null && i < adapter.Count; i++) AddView(adapter.GetView(i, i < old.Count ? old[i] : null, this));
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        internal void Click(int position) { ItemClick?.Invoke(this, new ItemClickEventArgs(position)); }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context, null) { }
        public ListView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// SetItemChecked does nothing in this stub, while Android records the checked state of the
        /// row according to the list's choice mode.
        /// </summary>
        public void SetItemChecked(int position, bool value) { }
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context) : base(context, null) { }
        public Spinner(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
        /// <summary>
        /// Year, Month and DayOfMonth stay zero until UpdateDate is called, so reading DateTime
        /// before then throws here; Android's picker starts at the current date.
        /// </summary>
        public int Year { get; private set; }
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }
        public DateTime DateTime => new DateTime(Year, Month + 1, DayOfMonth);
        public void UpdateDate(int year, int month, int dayOfMonth) { Year = year; Month = month; DayOfMonth = dayOfMonth; }
    }
}
