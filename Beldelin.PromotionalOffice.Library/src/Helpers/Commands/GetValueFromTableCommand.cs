/*
 * Reads chosen columns from the rows of one table that match every given equality condition, and
 * returns one dictionary per row keyed by column name. Callers fill a
 * GetValueFromTableCommandParameter with the table, the fields and the conditions, then call
 * Execute. Execute checks the parameter and runs the query through the DataPortal on the client,
 * or directly anywhere else. DataPortal_Execute builds a parameterized SELECT with its conditions
 * joined by AND.
 */
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using Csla;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Helpers.Commands
{
    [Serializable]
	public class GetValueFromTableCommand : CommandBase<GetValueFromTableCommand>
	{
        private readonly GetValueFromTableCommandParameter parameter;
        /// <summary>
        /// This stays null until DataPortal_Execute runs. After that it holds one dictionary per
        /// matching row, and an empty list means no row matched.
        /// </summary>
        private List<Dictionary<string, object>> result;

        private GetValueFromTableCommand(GetValueFromTableCommandParameter parameter)
        {
            this.parameter = parameter;
        }


        public static List<Dictionary<string, object>> Execute(GetValueFromTableCommandParameter parameter)
        {
            //Parameter prüfen
            parameter.Check();

            GetValueFromTableCommand command = new GetValueFromTableCommand(parameter);

            //Ausführung des Commands
            if (ApplicationContext.ExecutionLocation == ApplicationContext.ExecutionLocations.Client)
            {
                try
                {
                    // The portal returns the command that ran, so the variable is replaced before
                    // result is read; otherwise the local instance's result could still be null.
                    command = DataPortal.Execute(command);
                }
                catch (DataPortalException dpe)
                {
                    //Setzen der Business Exception für Kompatibilität mit restlichem Code
                    throw dpe.BusinessException;
                }
            }
            else
            {
                // Off the client, the query runs in-process without another portal round trip.
                command.DataPortal_Execute();
            }

            //Ergebnis liefern
            return command.result;
        }


        protected override void DataPortal_Execute()
        {
            result = new List<Dictionary<string, object>>();
            //Parameter der Verbindung setzen
            using (ConnectionManager<SqlConnection> manager = Database.GetConnectionManager())
            {
                //Connection erstellen
                using (SqlCommand command = manager.CreateCommand())
                {
                    string conditions = string.Empty;
                    int parameterIndex = 0;
                    //Bedingungen setzen
                    foreach (KeyValuePair<string, object> keyValuePair in parameter.CounditionList)
                    {
                        if (conditions.Length != 0)
                        {
                            conditions += " AND ";
                        }

                        // Each condition gets its own numbered parameter. For conditions Id=5 and
                        // Name="x", the text becomes "[Id] = @p0 AND [Name] = @p1" with p0=5 and
                        // p1="x", and the values never enter the SQL text.
                        string parameterName = "p" + parameterIndex++;
                        // Doubling ] keeps a column name inside its brackets, so "a]b" becomes
                        // "[a]]b]".
                        conditions += string.Format("[{0}] = @{1}", keyValuePair.Key.Replace("]", "]]"), parameterName);
                        command.Parameters.AddWithValue(parameterName, keyValuePair.Value);
                    }

                    // Check requires at least one condition, so the WHERE clause is never empty,
                    // for example "Select * from [Article] where [Id] = @p0".
                    command.CommandText = string.Format("Select * from [{0}] where {1}", parameter.TableName.Replace("]", "]]"), conditions);

                    //SQL Ausführen
                    using (SqlDataReader dataReader = command.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            var row = new Dictionary<string, object>();
                            
                            // Every column is selected, but only the requested fields are copied,
                            // each read by name, so each field must be a column of the table.
                            foreach (string field in parameter.FieldList)
                            {
                                object value = dataReader.GetValue(field);
                                // DBNull becomes null, so callers only need to test for null.
                                if (value is DBNull)
                                {
                                    value = null;
                                }
                                row.Add(field, value);
                            }

                            result.Add(row);
                        }
                    }
                }
            }
        }

        [Serializable]
        public class GetValueFromTableCommandParameter
        {
            /// <summary>
            /// This is keyed by column name, so adding a second condition on the same field throws
            /// from Dictionary.Add.
            /// </summary>
            private readonly Dictionary<string, object> counditionList = new Dictionary<string, object>();
            private readonly List<string> fieldList = new List<string>();

            public GetValueFromTableCommandParameter(string tableName)
            {
                TableName = tableName;
            }

            /// <summary>
            /// This covers the one-field, one-condition query, which passes Check as long as the
            /// table name is not null or empty.
            /// </summary>
            public GetValueFromTableCommandParameter(string tableName, string fieldName, string conditionFieldName, object conditionValue) : this (tableName)
            {
                AddField(fieldName);
                AddCoundition(conditionFieldName, conditionValue);                
            }

            internal string TableName { get; set; }
            internal Dictionary<string, object> CounditionList
            {
                get { return counditionList; }
            }
            internal IEnumerable<string> FieldList
            {
                get { return fieldList; }
            }

            public void AddCoundition(string fieldName, object value)
            {
                CounditionList.Add(fieldName, value);
            }

            public void AddField(string fieldName)
            {
                if (fieldList.Contains(fieldName))
                {
                    throw new ArgumentException("FieldName already in List");
                }

                fieldList.Add(fieldName);
            }

            public void Check()
            {
                // Execute calls this before it builds the command. The checks run in this order,
                // so a parameter with neither fields nor conditions reports the missing field
                // first.
                if (string.IsNullOrEmpty(TableName))
                {
                    throw new InvalidOperationException("TableName not set");
                }
                if (fieldList.Count == 0)
                {
                    throw new InvalidOperationException("Not field selected");
                }
                if (counditionList.Count == 0)
                {
                    throw new InvalidOperationException("Not coundition set");
                }
            }
        }
	}
}
