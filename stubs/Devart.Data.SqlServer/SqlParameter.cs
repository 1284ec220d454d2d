// Replacement for Devart's SQL Server provider written for this project: a command parameter as the
// callers set it up; SqlCommand hands its value to MySqlConnector and reads outputs back into it.
using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data.SqlServer
{
    public class SqlParameter : DbParameter
    {
        private SqlType? _sqlType;

        public SqlParameter()
        {
        }

        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public SqlParameter(string parameterName, SqlType sqlType)
        {
            ParameterName = parameterName;
            SqlType = sqlType;
        }

        public SqlParameter(string parameterName, SqlType sqlType, int size)
            : this(parameterName, sqlType)
        {
            Size = size;
        }

        // Without a type set, the type follows the value, as AddWithValue does.
        public SqlType SqlType
        {
            get { return _sqlType ?? SqlTypeMap.FromValue(Value) ?? SqlType.VarChar; }
            set { _sqlType = value; }
        }

        internal bool HasType
        {
            get { return _sqlType.HasValue || SqlTypeMap.FromValue(Value).HasValue; }
        }

        // The name without the '@' that T-SQL puts in front of it.
        internal string Name
        {
            get { return (ParameterName ?? "").TrimStart('@'); }
        }

        public override DbType DbType
        {
            get { return SqlTypeMap.ToDbType(SqlType); }
            set { }
        }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override byte Precision { get; set; }
        public override byte Scale { get; set; }

        public override object Value { get; set; }

        public override void ResetDbType()
        {
            _sqlType = null;
        }
    }
}
