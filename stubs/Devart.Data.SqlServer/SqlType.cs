// Replacement for Devart's SQL Server provider written for this project: the SQL Server types the
// callers name, mapped onto DbType and .NET types. A Timestamp (SQL Server's row version) is an
// 8-byte binary value; the schema keeps it in a BINARY(8) column filled by NEWROWVERSION()
// (database/company/000_functions.sql).
using System;
using System.Data;

namespace Devart.Data.SqlServer
{
    public enum SqlType
    {
        BigInt,
        Bit,
        Char,
        DateTime,
        Decimal,
        Double,
        Float,
        Guid,
        Int,
        Numeric,
        NVarChar,
        NVarchar,
        RawBinary,
        Real,
        Timestamp,
        TinyInt,
        UniqueIdentifier,
        VarBinary,
        VarChar
    }

    internal static class SqlTypeMap
    {
        internal static DbType ToDbType(SqlType type)
        {
            switch (type)
            {
                case SqlType.BigInt: return DbType.Int64;
                case SqlType.Bit: return DbType.Boolean;
                case SqlType.Char: return DbType.AnsiStringFixedLength;
                case SqlType.DateTime: return DbType.DateTime;
                case SqlType.Decimal:
                case SqlType.Numeric: return DbType.Decimal;
                case SqlType.Double:
                case SqlType.Float: return DbType.Double;
                case SqlType.Real: return DbType.Single;
                case SqlType.Guid:
                case SqlType.UniqueIdentifier: return DbType.Guid;
                case SqlType.Int: return DbType.Int32;
                case SqlType.TinyInt: return DbType.Byte;
                case SqlType.RawBinary:
                case SqlType.Timestamp:
                case SqlType.VarBinary: return DbType.Binary;
                case SqlType.NVarChar:
                case SqlType.NVarchar: return DbType.String;
                default: return DbType.AnsiString;
            }
        }

        // The .NET type of a value of this type, as output parameters hand it back.
        internal static Type ToClrType(SqlType type)
        {
            switch (ToDbType(type))
            {
                case DbType.Int64: return typeof(long);
                case DbType.Boolean: return typeof(bool);
                case DbType.DateTime: return typeof(DateTime);
                case DbType.Decimal: return typeof(decimal);
                case DbType.Double: return typeof(double);
                case DbType.Single: return typeof(float);
                case DbType.Guid: return typeof(Guid);
                case DbType.Int32: return typeof(int);
                case DbType.Byte: return typeof(byte);
                case DbType.Binary: return typeof(byte[]);
                default: return typeof(string);
            }
        }

        // The type AddWithValue and the Value setter take from a value when no type was given.
        internal static SqlType? FromValue(object value)
        {
            if (value is long) return SqlType.BigInt;
            if (value is int || value is short || value is Enum) return SqlType.Int;
            if (value is bool) return SqlType.Bit;
            if (value is byte) return SqlType.TinyInt;
            if (value is DateTime) return SqlType.DateTime;
            if (value is decimal) return SqlType.Decimal;
            if (value is double) return SqlType.Float;
            if (value is float) return SqlType.Real;
            if (value is Guid) return SqlType.UniqueIdentifier;
            if (value is byte[]) return SqlType.VarBinary;
            if (value is string) return SqlType.NVarChar;
            return null;
        }
    }
}
