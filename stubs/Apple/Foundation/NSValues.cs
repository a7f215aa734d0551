// Stands in for Foundation's value classes (NSString, NSNumber, NSArray, NSDictionary,
// NSMutableDictionary, NSRange, NSIndexSet, NSIndexPath, NSAttributedString, number formatting)
// as Xamarin.Mac binds them, holding managed values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using ObjCRuntime;

namespace Foundation
{
    public partial class NSString : NSObject, IComparable<NSString>
    {
        readonly string _value;
        public NSString(string str) { _value = str ?? throw new ArgumentNullException(nameof(str)); }
        public nint Length => _value.Length;
        public static explicit operator NSString(string str) => str == null ? null : new NSString(str);
        public static implicit operator string(NSString str) => str?._value;
        public override string ToString() => _value;
        public override bool Equals(object obj) => obj is NSString other && other._value == _value;
        public override int GetHashCode() => _value.GetHashCode();
        public int CompareTo(NSString other) => string.CompareOrdinal(_value, other?._value);

        /// <summary>A native string for a native call: here a NUL-terminated UTF-8 copy, freed with ReleaseNative.</summary>
        public static nint CreateNative(string str) => str == null ? 0 : Marshal.StringToCoTaskMemUTF8(str);
        public static void ReleaseNative(nint handle) { if (handle != 0) Marshal.FreeCoTaskMem(handle); }
    }

    public partial class NSNumber : NSObject, IComparable<NSNumber>
    {
        readonly object _value;
        public NSNumber(float value) { _value = value; }
        public NSNumber(double value) { _value = value; }
        public NSNumber(int value) { _value = value; }
        public NSNumber(long value) { _value = value; }
        public NSNumber(uint value) { _value = value; }
        public NSNumber(bool value) { _value = value; }
        public double DoubleValue => Convert.ToDouble(_value, CultureInfo.InvariantCulture);
        public float FloatValue => Convert.ToSingle(_value, CultureInfo.InvariantCulture);
        public static implicit operator NSNumber(double value) => new NSNumber(value);
        public static implicit operator NSNumber(float value) => new NSNumber(value);
        public static implicit operator NSNumber(int value) => new NSNumber(value);
        public static implicit operator NSNumber(bool value) => new NSNumber(value);
        /// <summary>
        /// A boolean prints as "True" or "False" here, whereas Foundation's NSNumber describes a
        /// boolean as "1" or "0".
        /// </summary>
        public override string ToString() => Convert.ToString(_value, CultureInfo.InvariantCulture);
        /// <summary>
        /// Equality and ordering compare DoubleValue, so two longs beyond 2^53 that differ can
        /// compare equal here, whereas Foundation compares integer values exactly.
        /// </summary>
        public override bool Equals(object obj) => obj is NSNumber other && other.DoubleValue.Equals(DoubleValue);
        public override int GetHashCode() => DoubleValue.GetHashCode();
        public int CompareTo(NSNumber other) => DoubleValue.CompareTo(other.DoubleValue);
    }

    public partial class NSArray : NSObject, IEnumerable<NSObject>
    {
        protected readonly List<NSObject> Items = new List<NSObject>();
        public NSArray() { }
        public static NSArray FromObjects(params NSObject[] items) { var array = new NSArray(); array.Items.AddRange(items); return array; }
        public nuint Count => (nuint)Items.Count;
        public T GetItem<T>(nuint index) where T : class, INativeObject => Items[(int)index] as T;
        public IEnumerator<NSObject> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class NSDictionary : NSObject, IEnumerable<KeyValuePair<NSObject, NSObject>>
    {
        protected readonly Dictionary<NSObject, NSObject> Items = new Dictionary<NSObject, NSObject>();
        public NSDictionary() { }
        public static NSDictionary FromObjectAndKey(NSObject obj, NSObject key) { var d = new NSDictionary(); d.Items[key] = obj; return d; }
        public nuint Count => (nuint)Items.Count;
        public NSObject[] Keys => Items.Keys.ToArray();
        public NSObject[] Values => Items.Values.ToArray();
        public virtual NSObject this[NSObject key] { get => ObjectForKey(key); set => throw new NotSupportedException("NSDictionary is immutable."); }
        public virtual NSObject this[string key] { get => ObjectForKey(new NSString(key)); set => throw new NotSupportedException("NSDictionary is immutable."); }
        public NSObject ObjectForKey(NSObject key) => key != null && Items.TryGetValue(key, out var value) ? value : null;
        public bool ContainsKey(NSObject key) => key != null && Items.ContainsKey(key);
        public IEnumerator<KeyValuePair<NSObject, NSObject>> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class NSMutableDictionary : NSDictionary
    {
        public NSMutableDictionary() { }
        public override NSObject this[NSObject key] { get => ObjectForKey(key); set => SetValueForKey(value, key); }
        public override NSObject this[string key] { get => ObjectForKey(new NSString(key)); set => SetValueForKey(value, new NSString(key)); }
        public void SetValueForKey(NSObject value, NSObject key) { if (value == null) Items.Remove(key); else Items[key] = value; }
        public void Add(NSObject key, NSObject value) => Items[key] = value;
        public void Remove(NSObject key) => Items.Remove(key);
        public void Clear() => Items.Clear();
    }

    public partial struct NSRange
    {
        public NSRange(nint start, nint len) { Location = start; Length = len; }
        public nint Location;
        public nint Length;
    }

    public partial class NSIndexSet : NSObject
    {
        public NSIndexSet(IEnumerable<nuint> indexes) { Indexes = indexes.Distinct().OrderBy(x => x).ToArray(); }
        public nuint[] Indexes { get; }
        public nuint Count => (nuint)Indexes.Length;
        public nuint FirstIndex => Indexes.Length > 0 ? Indexes[0] : (nuint)nint.MaxValue;
        public static NSIndexSet FromNSRange(NSRange indexRange) => new NSIndexSet(Enumerable.Range((int)indexRange.Location, (int)indexRange.Length).Select(x => (nuint)x));
    }

    public partial class NSIndexPath : NSObject
    {
        public NSIndexPath(nint section, nint item) { Section = section; Item = item; }
        public nint Section { get; }
        public nint Item { get; }
    }

    public partial class NSAttributedString : NSObject
    {
        public NSAttributedString(string str) { Value = str; }
        /// <summary>
        /// The CoreText attributes are dropped in this stub, whereas Foundation keeps them on the
        /// string.
        /// </summary>
        public NSAttributedString(string str, CoreText.CTStringAttributes attributes) { Value = str; }
        /// <summary>
        /// Only the foreground colour is kept here; the font is ignored, unlike Foundation, which
        /// stores it as an attribute.
        /// </summary>
        public NSAttributedString(string str, AppKit.NSFont font = null, AppKit.NSColor foregroundColor = null) { Value = str; ForegroundColor = foregroundColor; }
        public string Value { get; protected set; }
        public AppKit.NSColor ForegroundColor { get; }
        public nint Length => Value.Length;
        public override string ToString() => Value;
    }

    public partial class NSFormatter : NSObject { }

    public partial class NSNumberFormatter : NSFormatter
    {
        public bool AllowsFloats { get; set; } = true;
        public nint MaximumFractionDigits { get; set; }
        public nint MinimumIntegerDigits { get; set; }
        public NSNumber Maximum { get; set; }
        public NSNumber Minimum { get; set; }
    }
}
