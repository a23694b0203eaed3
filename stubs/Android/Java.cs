// Stand-in for Java.Lang / Java.IO of Mono.Android (the Java object base, boxed values, char sequences, files) and Android.Runtime.
using System;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Device")]

namespace Java.Lang
{
    public class Object
    {
        internal object Value;
        public static implicit operator Object(int v) { return new Object { Value = v }; }
        public static implicit operator Object(bool v) { return new Object { Value = v }; }
        public static implicit operator Object(string v) { return v == null ? null : new String(v); }
        public static explicit operator int(Object o) { return Convert.ToInt32(o.Value); }
        public static explicit operator bool(Object o) { return (bool)o.Value; }
        public static explicit operator string(Object o) { return o?.ToString(); }
        public override string ToString() { return Value != null ? Value.ToString() : base.ToString(); }
    }

    public interface ICharSequence
    {
        int Length();
    }

    public sealed class String : Object, ICharSequence
    {
        public String(string s) { Value = s ?? ""; }
        public int Length() { return ((string)Value).Length; }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        /// <summary>
        /// Unlike Java's getAbsolutePath, which keeps '.' and '..', GetFullPath here normalizes the
        /// path and resolves it once, when the File is made.
        /// </summary>
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef }
}
