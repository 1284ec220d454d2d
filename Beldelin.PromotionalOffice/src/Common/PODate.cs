/*
 * Wraps a DateTime as a serializable value type whose minimum value stands for no date, and
 * converts between that and the nullable forms used for display and database work. Text, DBValue
 * and the DateTime? conversion each map the empty date to their own empty form. The plain DateTime
 * conversion and the comparison operators work on the raw value.
 */
using System;
using System.Globalization;

namespace Beldelin.PromotionalOffice.Common
{
    /// <summary>
    /// A date that can be empty. DateTime.MinValue (and so the default value) is the empty date;
    /// it converts to a null DateTime? and is written to the database as DBNull.
    /// </summary>
    [Serializable]
    public struct PODate : IConvertible
    {
        private readonly DateTime _date;

        public PODate(DateTime? value)
        {
            // A null argument becomes the empty date. So does a real DateTime.MinValue, which
            // afterwards cannot be told apart from it.
            _date = value ?? DateTime.MinValue;
        }

        /// <summary>Parses the text form; empty text gives the empty date.</summary>
        public PODate(string value)
        {
            // Parsing follows the current culture, so the same text can give different dates under
            // different culture settings; non-empty text that is not a date makes DateTime.Parse
            // throw.
            _date = string.IsNullOrWhiteSpace(value) ? DateTime.MinValue : DateTime.Parse(value, CultureInfo.CurrentCulture);
        }

        public bool IsEmpty
        {
            get { return _date == DateTime.MinValue; }
        }

        public DateTime Date
        {
            get { return _date; }
        }

        /// <summary>Short date text, empty for the empty date.</summary>
        public string Text
        {
            get { return IsEmpty ? string.Empty : _date.ToString("d", CultureInfo.CurrentCulture); }
        }

        public object DBValue
        {
            get { return IsEmpty ? (object)DBNull.Value : _date; }
        }

        public override string ToString()
        {
            return Text;
        }

        public static implicit operator PODate(DateTime? value)
        {
            return new PODate(value);
        }

        public static implicit operator DateTime?(PODate value)
        {
            return value.IsEmpty ? (DateTime?)null : value._date;
        }

        public static implicit operator DateTime(PODate value)
        {
            // Unlike the DateTime? conversion, this one gives DateTime.MinValue for the empty date
            // rather than null.
            return value._date;
        }

        public static bool operator ==(PODate left, DateTime right)
        {
            return left._date == right;
        }

        public static bool operator !=(PODate left, DateTime right)
        {
            return left._date != right;
        }

        public static bool operator <(PODate left, DateTime right)
        {
            // Compares the raw value, so an empty date is less than every real date; for example,
            // new PODate() < DateTime.Today is true.
            return left._date < right;
        }

        public static bool operator >(PODate left, DateTime right)
        {
            return left._date > right;
        }

        // Lets a DateTime column of a DataTable take a PODate.
        TypeCode IConvertible.GetTypeCode() { return TypeCode.DateTime; }
        DateTime IConvertible.ToDateTime(IFormatProvider provider) { return _date; }
        /// <summary>
        /// Formats with the current culture, whatever provider is passed.
        /// </summary>
        string IConvertible.ToString(IFormatProvider provider) { return Text; }
        object IConvertible.ToType(Type conversionType, IFormatProvider provider) { return Convert.ChangeType(_date, conversionType, provider); }
        /// <summary>
        /// Convert.ToBoolean on a DateTime throws InvalidCastException, as do the char and numeric
        /// conversions below.
        /// </summary>
        bool IConvertible.ToBoolean(IFormatProvider provider) { return Convert.ToBoolean(_date, provider); }
        byte IConvertible.ToByte(IFormatProvider provider) { return Convert.ToByte(_date, provider); }
        char IConvertible.ToChar(IFormatProvider provider) { return Convert.ToChar(_date, provider); }
        decimal IConvertible.ToDecimal(IFormatProvider provider) { return Convert.ToDecimal(_date, provider); }
        double IConvertible.ToDouble(IFormatProvider provider) { return Convert.ToDouble(_date, provider); }
        short IConvertible.ToInt16(IFormatProvider provider) { return Convert.ToInt16(_date, provider); }
        int IConvertible.ToInt32(IFormatProvider provider) { return Convert.ToInt32(_date, provider); }
        long IConvertible.ToInt64(IFormatProvider provider) { return Convert.ToInt64(_date, provider); }
        sbyte IConvertible.ToSByte(IFormatProvider provider) { return Convert.ToSByte(_date, provider); }
        float IConvertible.ToSingle(IFormatProvider provider) { return Convert.ToSingle(_date, provider); }
        ushort IConvertible.ToUInt16(IFormatProvider provider) { return Convert.ToUInt16(_date, provider); }
        uint IConvertible.ToUInt32(IFormatProvider provider) { return Convert.ToUInt32(_date, provider); }
        ulong IConvertible.ToUInt64(IFormatProvider provider) { return Convert.ToUInt64(_date, provider); }
    }
}
