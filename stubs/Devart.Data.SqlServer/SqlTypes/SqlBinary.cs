// Replacement for Devart's SQL Server provider written for this project: a binary value (a row
// version) compared byte by byte.
using System;

namespace Devart.Data.SqlServer.SqlTypes
{
    public struct SqlBinary : IComparable
    {
        private readonly byte[] _value;

        public SqlBinary(byte[] value)
        {
            _value = value;
        }

        public int CompareTo(object value)
        {
            var other = ((SqlBinary)value)._value ?? new byte[0];
            var mine = _value ?? new byte[0];
            for (int i = 0; i < Math.Min(mine.Length, other.Length); i++)
                if (mine[i] != other[i])
                    return mine[i].CompareTo(other[i]);
            return mine.Length.CompareTo(other.Length);
        }
    }
}
