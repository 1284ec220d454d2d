/*
 * Carries a command text and a command type, which PrepareSqlCommand applies to a SqlCommand, and
 * builds parameter names from enum values.
 */
using System;
using System.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Helpers
{
    internal class SQLParams
    {
        private readonly string sqlCommand;
        private readonly CommandType sqlCommandType;

        /// <summary>
        /// Private, so instances are created only through Create.
        /// </summary>
        private SQLParams(string text, CommandType commandType)
        {
            sqlCommand = text;
            sqlCommandType = commandType;
        }

        internal string CommandText
        {
            get { return sqlCommand; }
        }

        internal static SQLParams Create(string text, CommandType commandType)
        {
            return new SQLParams(text, commandType);
        }

        internal void PrepareSqlCommand(SqlCommand cmd)
        {
            cmd.CommandText = CommandText;
            cmd.CommandType = sqlCommandType;
        }

        public static string CreateParamString(Enum myEnum)
        {
            return string.Format("@{0}", myEnum);
        }
    }

    internal static class SQLParamsExtensions
    {
        /// <summary>
        /// Extension form, so an enum value can call CreateParamString() directly.
        /// </summary>
        public static string CreateParamString(this Enum myEnum)
        {
            return SQLParams.CreateParamString(myEnum);
        }
    }
}
