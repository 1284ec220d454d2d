// Replacement for Devart's SQL Server provider written for this project: the parameters of a
// SqlCommand, found by name with or without the leading '@' and in any case, as T-SQL does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace Devart.Data.SqlServer
{
    /// <summary>
    /// Holds SqlParameter objects in one list in the order they were added, and every Add overload
    /// appends to it and returns the new parameter or its index. Lookups by name, whether through
    /// the string indexer, Contains, RemoveAt or GetParameter, all go through IndexOf(string), so
    /// when two parameters share a name the first one wins, and a name that is not found throws
    /// IndexOutOfRangeException.
    /// </summary>
    public class SqlParameterCollection : DbParameterCollection
    {
        private readonly List<SqlParameter> _items = new List<SqlParameter>();

        public SqlParameter Add(SqlParameter parameter)
        {
            _items.Add(parameter);
            return parameter;
        }

        public SqlParameter Add(string parameterName, SqlType sqlType)
        {
            return Add(new SqlParameter(parameterName, sqlType));
        }

        public SqlParameter Add(string parameterName, SqlType sqlType, int size)
        {
            return Add(new SqlParameter(parameterName, sqlType, size));
        }

        public SqlParameter Add(string parameterName, object value)
        {
            return Add(new SqlParameter(parameterName, value));
        }

        public SqlParameter AddWithValue(string parameterName, object value)
        {
            return Add(new SqlParameter(parameterName, value));
        }

        public new SqlParameter this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; }
        }

        public new SqlParameter this[string parameterName]
        {
            get { return _items[IndexOfName(parameterName)]; }
            set { _items[IndexOfName(parameterName)] = value; }
        }

        private int IndexOfName(string parameterName)
        {
            int index = IndexOf(parameterName);
            if (index < 0)
                throw new IndexOutOfRangeException("No parameter named " + parameterName + ".");
            return index;
        }

        public override int Count => _items.Count;
        public override object SyncRoot => ((ICollection)_items).SyncRoot;

        public override int Add(object value)
        {
            _items.Add((SqlParameter)value);
            return _items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (SqlParameter parameter in values)
                _items.Add(parameter);
        }

        public override void Clear() => _items.Clear();
        public override bool Contains(object value) => _items.Contains((SqlParameter)value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => _items.GetEnumerator();
        public override int IndexOf(object value) => _items.IndexOf((SqlParameter)value);

        public override int IndexOf(string parameterName)
        {
            string name = (parameterName ?? "").TrimStart('@');
            return _items.FindIndex(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value) => _items.Insert(index, (SqlParameter)value);
        public override void Remove(object value) => _items.Remove((SqlParameter)value);
        public override void RemoveAt(int index) => _items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => _items.RemoveAt(IndexOfName(parameterName));
        protected override DbParameter GetParameter(int index) => _items[index];
        protected override DbParameter GetParameter(string parameterName) => this[parameterName];
        protected override void SetParameter(int index, DbParameter value) => _items[index] = (SqlParameter)value;
        protected override void SetParameter(string parameterName, DbParameter value) => this[parameterName] = (SqlParameter)value;
    }
}
