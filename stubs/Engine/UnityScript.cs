// Stand-in for the UnityScript and Boo runtime pieces that the decompiled scripts call:
// UnityScript.Lang.Array, UnityBuiltins, Extensions and Boo.Lang.Runtime.RuntimeServices.
using System;
using System.Collections;
using System.Globalization;

namespace UnityScript.Lang
{
    /// UnityScript's growable untyped array.
    public class Array : ArrayList
    {
        public Array() { }
        public Array(int capacity) : base(capacity) { }
        public Array(System.Array items) : base(items) { }
        public Array(params object[] items) : base(items) { }
        public int length { get { return Count; } set { while (Count > value) RemoveAt(Count - 1); while (Count < value) Add(null); } }
        public void Add(params object[] items) { AddRange(items); }
        public void Push(object o) { Add(o); }
        public object Pop() { object o = this[Count - 1]; RemoveAt(Count - 1); return o; }
        public Array Concat(ICollection more) { Array a = new Array(ToArray()); a.AddRange(more); return a; }
        public string Join(string separator) { return string.Join(separator, (object[])ToArray()); }
        public System.Array ToBuiltin(Type type) { return ToArray(type); }
    }

    public static class UnityBuiltins
    {
        /// Reads the leading number of a string, as UnityScript's parseInt does: 0 when there is none.
        public static int parseInt(string s)
        {
            s = (s ?? "").Trim();
            int end = 0;
            if (end < s.Length && (s[end] == '-' || s[end] == '+')) end++;
            while (end < s.Length && char.IsDigit(s[end])) end++;
            int v;
            return int.TryParse(s.Substring(0, end), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
        }
        public static int parseInt(float f) { return (int)f; }
        public static int parseInt(double d) { return (int)d; }
        public static int parseInt(int i) { return i; }

        /// Reads the leading decimal number of a string: 0 when there is none.
        public static float parseFloat(string s)
        {
            s = (s ?? "").Trim();
            for (int end = s.Length; end > 0; end--)
            {
                float v;
                if (float.TryParse(s.Substring(0, end), NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return v;
            }
            return 0f;
        }
        public static float parseFloat(float f) { return f; }
    }

    public static class Extensions
    {
        public static int get_length(System.Array a) { return a.Length; }
        public static int get_length(string s) { return s.Length; }
    }
}

namespace Boo.Lang.Runtime
{
    /// The helpers that compiled UnityScript calls for its dynamic operators.
    public static class RuntimeServices
    {
        public static string op_Addition(string a, object b) { return a + b; }
        public static string op_Addition(object a, string b) { return a + b; }
        public static string op_Addition(string a, string b) { return a + b; }

        public static bool op_Equality(object a, object b) { return EqualityOperator(a, b); }

        /// Dynamic ==: numbers compare by value whatever their type, Unity objects by Unity's rule.
        public static bool EqualityOperator(object a, object b)
        {
            if (a is UnityEngine.Object || b is UnityEngine.Object) return (a as UnityEngine.Object) == (b as UnityEngine.Object) && (a == null || b == null || ReferenceEquals(a, b) || a.Equals(b));
            if (a == null || b == null) return a == null && b == null;
            if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a) == Convert.ToDouble(b);
            return a.Equals(b);
        }
        static bool IsNumber(object o) { return o is int || o is long || o is float || o is double || o is short || o is byte || o is decimal || o is uint || o is ulong; }

        public static bool ToBool(object o)
        {
            if (o == null) return false;
            if (o is bool) return (bool)o;
            if (o is string) return ((string)o).Length > 0;
            if (IsNumber(o)) return Convert.ToDouble(o) != 0;
            if (o is UnityEngine.Object) return (UnityEngine.Object)o;
            return true;
        }
        public static object Coerce(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type == typeof(string)) return value.ToString();
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
        public static long UnboxInt64(object o) { return Convert.ToInt64(o, CultureInfo.InvariantCulture); }
        public static float UnboxSingle(object o) { return Convert.ToSingle(o, CultureInfo.InvariantCulture); }
    }
}
