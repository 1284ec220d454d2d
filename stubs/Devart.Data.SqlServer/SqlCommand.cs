// Replacement for Devart's SQL Server provider written for this project: runs a command on MariaDB
// through MySqlConnector. A stored procedure call becomes CALL of the MariaDB procedure of the same
// name with the parameters bound by name ('@' stripped, missing ones NULL); T-SQL text goes through
// TSqlRewriter. Output and InputOutput parameters travel in user variables of their name (@Name):
// set before the call, read back after it (after the reader is closed) and converted to their SqlType.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Devart.Data.SqlServer
{
    public class SqlCommand : DbCommand
    {
        // Parameter names of each procedure, in declared order, by database and procedure name.
        private static readonly ConcurrentDictionary<string, List<string>> ProcedureParameters = new ConcurrentDictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        // Parts of MariaDB text: quoted strings and names, words, ";" and what lies between.
        private static readonly Regex Part = new Regex(@"'(?:[^'\\]|''|\\.)*'|""[^""]*""|`[^`]*`|\[[^\]]*\]|\w+|;|[^\w;'""`\[]+", RegexOptions.Singleline | RegexOptions.Compiled);

        private readonly SqlParameterCollection _parameters = new SqlParameterCollection();
        private MySqlCommand _running;

        public SqlCommand()
        {
        }

        public SqlCommand(string commandText)
        {
            CommandText = commandText;
        }

        public SqlCommand(string commandText, SqlConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new SqlConnection Connection { get; set; }

        public new SqlParameterCollection Parameters
        {
            get { return _parameters; }
        }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (SqlConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return _parameters; }
        }

        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel()
        {
            if (_running != null)
                _running.Cancel();
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new SqlParameter();
        }

        public override int ExecuteNonQuery()
        {
            int count = Run(command => command.ExecuteNonQuery(), CommandType == CommandType.Text);
            if (CommandType == CommandType.Text)
                count = Convert.ToInt32(new MySqlCommand("SELECT @__rows", Connection.Inner).ExecuteScalar());
            ReadOutputs();
            return count;
        }

        // T-SQL counts the rows of the batch's own INSERT, UPDATE and DELETE statements; the procedures
        // it calls (SET NOCOUNT ON) and SELECT @x = ... count none. Each of those adds its ROW_COUNT() to @__rows.
        private static string Counted(string sql)
        {
            var counted = new StringBuilder("SET @__rows = 0; ");
            bool start = true, changes = false;
            foreach (Match part in Part.Matches(sql))
            {
                counted.Append(part.Value);
                if (part.Value == ";")
                {
                    counted.Append(changes ? " SET @__rows = @__rows + ROW_COUNT();" : "");
                    start = true;
                    changes = false;
                }
                else if (char.IsLetterOrDigit(part.Value[0]) || part.Value[0] == '_')
                {
                    changes = changes || start && Regex.IsMatch(part.Value, "^(INSERT|UPDATE|DELETE)$", RegexOptions.IgnoreCase);
                    start = !changes && Regex.IsMatch(part.Value, "^(THEN|ELSE|BEGIN|ATOMIC)$", RegexOptions.IgnoreCase);
                }
            }
            return counted.Append(changes ? "; SET @__rows = @__rows + ROW_COUNT();" : "").ToString();
        }

        public override object ExecuteScalar()
        {
            object value = Run(command => command.ExecuteScalar());
            ReadOutputs();
            return value;
        }

        public new SqlDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public new SqlDataReader ExecuteReader(CommandBehavior behavior)
        {
            // SingleRow is a hint to SQL Server; MySqlConnector would drop the batch's later results with it.
            return new SqlDataReader(Run(command => command.ExecuteReader(behavior & ~CommandBehavior.SingleRow)), this);
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        private List<SqlParameter> Outputs()
        {
            return _parameters.Cast<SqlParameter>().Where(p => p.Direction != ParameterDirection.Input).ToList();
        }

        private T Run<T>(Func<MySqlCommand, T> execute, bool counted = false)
        {
            var connection = Connection.Inner;
            try
            {
                var outputs = Outputs();
                if (outputs.Count > 0)
                {
                    var set = new MySqlCommand("SET " + string.Join(", ", outputs.Select((p, i) => "@" + p.Name + " = @__output" + i)), connection);
                    for (int i = 0; i < outputs.Count; i++)
                        set.Parameters.AddWithValue("@__output" + i, outputs[i].Direction == ParameterDirection.InputOutput ? ToMariaDb(outputs[i].Value) : DBNull.Value);
                    set.ExecuteNonQuery();
                }
                string sql = CommandType == CommandType.StoredProcedure ? Call(connection) : TSqlRewriter.Rewrite(CommandText, connection);
                _running = new MySqlCommand(counted ? Counted(sql) : sql, connection);
                _running.CommandTimeout = CommandTimeout;
                foreach (SqlParameter parameter in _parameters)
                    if (parameter.Direction == ParameterDirection.Input)
                        _running.Parameters.AddWithValue("@" + parameter.Name, ToMariaDb(parameter));
                return execute(_running);
            }
            catch (MySqlException exception)
            {
                throw SqlException.From(exception);
            }
        }

        // A value of the code's own convertible types (e.g. Language) goes as the parameter's type.
        private static object ToMariaDb(SqlParameter parameter)
        {
            var value = parameter.Value;
            if (value is IConvertible && Type.GetTypeCode(value.GetType()) == TypeCode.Object && parameter.HasType)
                return Convert.ChangeType(value, SqlTypeMap.ToClrType(parameter.SqlType), CultureInfo.InvariantCulture);
            return ToMariaDb(value);
        }

        private static object ToMariaDb(object value)
        {
            if (value is Enum)
                return Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            return value ?? DBNull.Value;
        }

        private string Call(MySqlConnection connection)
        {
            string name = CommandText.Replace("[", "").Replace("]", "").Trim();
            if (name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase))
                name = name.Substring(4);
            // MariaDB names have at most 64 characters: a longer procedure name stands cut to 64.
            if (name.Length > 64)
                name = name.Substring(0, 64);
            List<string> declared;
            if (!ProcedureParameters.TryGetValue(connection.Database + "." + name, out declared))
            {
                declared = new List<string>();
                var query = new MySqlCommand("SELECT PARAMETER_NAME FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE' ORDER BY ORDINAL_POSITION", connection);
                query.Parameters.AddWithValue("@name", name);
                using (var reader = query.ExecuteReader())
                    while (reader.Read())
                        declared.Add(reader.GetString(0));
                // An unknown procedure is looked up again next time; its CALL reports it missing.
                if (declared.Count > 0)
                    ProcedureParameters[connection.Database + "." + name] = declared;
            }
            foreach (SqlParameter parameter in _parameters)
                if (declared.Count > 0 && !declared.Contains(parameter.Name, StringComparer.OrdinalIgnoreCase))
                    throw new SqlException(string.Format("Procedure or function {0} has no parameter named @{1}.", name, parameter.Name), 8145, null);
            var arguments = declared.Select(p => _parameters.Contains(p) ? "@" + _parameters[p].Name : "NULL");
            return "CALL `" + name + "`(" + string.Join(", ", arguments) + ")";
        }

        internal void ReadOutputs()
        {
            var outputs = Outputs();
            if (outputs.Count == 0)
                return;
            var get = new MySqlCommand("SELECT " + string.Join(", ", outputs.Select(p => "@" + p.Name)), Connection.Inner);
            using (var reader = get.ExecuteReader())
            {
                reader.Read();
                for (int i = 0; i < outputs.Count; i++)
                    outputs[i].Value = FromMariaDb(reader.GetValue(i), outputs[i]);
            }
        }

        // User variables come back as MariaDB keeps them (integers as BIGINT, dates as text, ...).
        private static object FromMariaDb(object value, SqlParameter parameter)
        {
            if (value == DBNull.Value || !parameter.HasType)
                return value;
            var type = SqlTypeMap.ToClrType(parameter.SqlType);
            if (type == typeof(byte[]))
                return value is string ? Encoding.UTF8.GetBytes((string)value) : value;
            if (value is byte[])
                value = Encoding.UTF8.GetString((byte[])value);
            if (type == typeof(Guid))
                return value is Guid ? value : new Guid(value.ToString());
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
