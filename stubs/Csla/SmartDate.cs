// Replacement for CSLA written for this project: a date that can be empty, shown as text.
using System;

namespace Csla
{
    /// <summary>
    /// A date that may be empty. An empty date holds DateTime.MinValue (or MaxValue when empty is
    /// meant as the largest date) and shows as an empty text.
    /// </summary>
    [Serializable]
    public struct SmartDate : IComparable, IComparable<SmartDate>, IEquatable<SmartDate>
    {
        private DateTime _date;
        private bool _emptyIsMax;
        private string _format;

        public SmartDate(bool emptyIsMin)
        {
            _emptyIsMax = !emptyIsMin;
            _date = emptyIsMin ? DateTime.MinValue : DateTime.MaxValue;
            _format = null;
        }

        public SmartDate(DateTime value) : this(value, true) { }

        public SmartDate(DateTime value, bool emptyIsMin) : this(emptyIsMin)
        {
            _date = value;
        }

        public SmartDate(DateTime? value) : this(value ?? DateTime.MinValue, true) { }

        public SmartDate(string value) : this(value, true) { }

        public SmartDate(string value, bool emptyIsMin) : this(emptyIsMin)
        {
            Text = value;
        }

        public bool EmptyIsMin => !_emptyIsMax;

        public bool IsEmpty => _date == (_emptyIsMax ? DateTime.MaxValue : DateTime.MinValue);

        public DateTime Date
        {
            get => _date;
            set => _date = value;
        }

        public string FormatString
        {
            get => _format ?? "d";
            set => _format = value;
        }

        /// <summary>The date as text; an empty date is an empty string, and empty text gives an empty date.</summary>
        public string Text
        {
            get => IsEmpty ? string.Empty : _date.ToString(FormatString);
            set => _date = string.IsNullOrWhiteSpace(value) ? (_emptyIsMax ? DateTime.MaxValue : DateTime.MinValue) : DateTime.Parse(value);
        }

        /// <summary>DBNull for an empty date, else the date.</summary>
        public object DBValue => IsEmpty ? (object)DBNull.Value : _date;

        public static SmartDate Parse(string value) => new SmartDate(value);

        public override string ToString() => Text;

        public string ToString(string format) => IsEmpty ? string.Empty : _date.ToString(format);

        public int CompareTo(SmartDate other) => _date.CompareTo(other._date);

        public int CompareTo(object obj) => obj is SmartDate other ? CompareTo(other) : CompareTo(new SmartDate(Convert.ToDateTime(obj)));

        public bool Equals(SmartDate other) => IsEmpty ? other.IsEmpty : !other.IsEmpty && _date == other._date;

        public override bool Equals(object obj) => obj is SmartDate other && Equals(other);

        public override int GetHashCode() => IsEmpty ? 0 : _date.GetHashCode();

        public static implicit operator SmartDate(DateTime value) => new SmartDate(value);

        public static implicit operator DateTime(SmartDate value) => value.Date;

        /// <summary>An empty date converts to null.</summary>
        public static implicit operator DateTime?(SmartDate value) => value.IsEmpty ? (DateTime?)null : value.Date;

        public static bool operator ==(SmartDate left, SmartDate right) => left.Equals(right);

        public static bool operator !=(SmartDate left, SmartDate right) => !left.Equals(right);

        public static bool operator ==(SmartDate left, DateTime right) => left.Equals(new SmartDate(right));

        public static bool operator !=(SmartDate left, DateTime right) => !(left == right);

        public static bool operator <(SmartDate left, SmartDate right) => left.CompareTo(right) < 0;

        public static bool operator >(SmartDate left, SmartDate right) => left.CompareTo(right) > 0;

        public static bool operator <=(SmartDate left, SmartDate right) => left.CompareTo(right) <= 0;

        public static bool operator >=(SmartDate left, SmartDate right) => left.CompareTo(right) >= 0;
    }
}
