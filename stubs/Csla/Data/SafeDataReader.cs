// Replacement for CSLA written for this project: a data reader whose typed getters return empty
// values for database NULLs.
using System;
using System.Data;

namespace Csla.Data
{
    public class SafeDataReader : IDataReader
    {
        public SafeDataReader(IDataReader dataReader)
        {
            DataReader = dataReader;
        }

        protected IDataReader DataReader { get; }

        public string GetString(string name) => GetString(GetOrdinal(name));
        public virtual string GetString(int i) => DataReader.IsDBNull(i) ? string.Empty : DataReader.GetString(i);

        public object GetValue(string name) => GetValue(GetOrdinal(name));
        public virtual object GetValue(int i) => DataReader.IsDBNull(i) ? null : DataReader.GetValue(i);

        public int GetInt32(string name) => GetInt32(GetOrdinal(name));
        public virtual int GetInt32(int i) => DataReader.IsDBNull(i) ? 0 : DataReader.GetInt32(i);

        public long GetInt64(string name) => GetInt64(GetOrdinal(name));
        public virtual long GetInt64(int i) => DataReader.IsDBNull(i) ? 0 : DataReader.GetInt64(i);

        public short GetInt16(string name) => GetInt16(GetOrdinal(name));
        public virtual short GetInt16(int i) => DataReader.IsDBNull(i) ? (short)0 : DataReader.GetInt16(i);

        public double GetDouble(string name) => GetDouble(GetOrdinal(name));
        public virtual double GetDouble(int i) => DataReader.IsDBNull(i) ? 0 : DataReader.GetDouble(i);

        public float GetFloat(string name) => GetFloat(GetOrdinal(name));
        public virtual float GetFloat(int i) => DataReader.IsDBNull(i) ? 0 : DataReader.GetFloat(i);

        public decimal GetDecimal(string name) => GetDecimal(GetOrdinal(name));
        public virtual decimal GetDecimal(int i) => DataReader.IsDBNull(i) ? 0 : DataReader.GetDecimal(i);

        public bool GetBoolean(string name) => GetBoolean(GetOrdinal(name));
        public virtual bool GetBoolean(int i) => !DataReader.IsDBNull(i) && DataReader.GetBoolean(i);

        public byte GetByte(string name) => GetByte(GetOrdinal(name));
        public virtual byte GetByte(int i) => DataReader.IsDBNull(i) ? (byte)0 : DataReader.GetByte(i);

        public char GetChar(string name) => GetChar(GetOrdinal(name));
        public virtual char GetChar(int i) => DataReader.IsDBNull(i) ? char.MinValue : DataReader.GetChar(i);

        public Guid GetGuid(string name) => GetGuid(GetOrdinal(name));
        public virtual Guid GetGuid(int i) => DataReader.IsDBNull(i) ? Guid.Empty : DataReader.GetGuid(i);

        public DateTime GetDateTime(string name) => GetDateTime(GetOrdinal(name));
        public virtual DateTime GetDateTime(int i) => DataReader.IsDBNull(i) ? DateTime.MinValue : DataReader.GetDateTime(i);

        public SmartDate GetSmartDate(string name) => GetSmartDate(GetOrdinal(name), true);
        public SmartDate GetSmartDate(int i) => GetSmartDate(i, true);
        public SmartDate GetSmartDate(string name, bool minIsEmpty) => GetSmartDate(GetOrdinal(name), minIsEmpty);

        /// <summary>A NULL gives an empty SmartDate.</summary>
        public virtual SmartDate GetSmartDate(int i, bool minIsEmpty) =>
            DataReader.IsDBNull(i) ? new SmartDate(minIsEmpty) : new SmartDate(DataReader.GetDateTime(i), minIsEmpty);

        public long GetBytes(string name, long fieldOffset, byte[] buffer, int bufferOffset, int length) =>
            GetBytes(GetOrdinal(name), fieldOffset, buffer, bufferOffset, length);
        public virtual long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length) =>
            DataReader.IsDBNull(i) ? 0 : DataReader.GetBytes(i, fieldOffset, buffer, bufferOffset, length);

        public long GetChars(string name, long fieldOffset, char[] buffer, int bufferOffset, int length) =>
            GetChars(GetOrdinal(name), fieldOffset, buffer, bufferOffset, length);
        public virtual long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length) =>
            DataReader.IsDBNull(i) ? 0 : DataReader.GetChars(i, fieldOffset, buffer, bufferOffset, length);

        public bool IsDBNull(string name) => IsDBNull(GetOrdinal(name));
        public virtual bool IsDBNull(int i) => DataReader.IsDBNull(i);

        public object this[string name] => GetValue(name);
        public object this[int i] => GetValue(i);

        public IDataReader GetData(int i) => DataReader.GetData(i);
        public string GetDataTypeName(int i) => DataReader.GetDataTypeName(i);
        public Type GetFieldType(int i) => DataReader.GetFieldType(i);
        public string GetName(int i) => DataReader.GetName(i);
        public int GetOrdinal(string name) => DataReader.GetOrdinal(name);
        public int GetValues(object[] values) => DataReader.GetValues(values);
        public DataTable GetSchemaTable() => DataReader.GetSchemaTable();
        public int FieldCount => DataReader.FieldCount;
        public int Depth => DataReader.Depth;
        public bool IsClosed => DataReader.IsClosed;
        public int RecordsAffected => DataReader.RecordsAffected;
        public bool Read() => DataReader.Read();
        public bool NextResult() => DataReader.NextResult();
        public void Close() => DataReader.Close();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                DataReader.Dispose();
        }
    }
}
