using System;
using Beldelin.PromotionalOffice.DataLayer;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
    /// <summary>
    /// Finds the id of the current version of an order: the row with the same order number whose
    /// successor is 0.
    /// </summary>
    [Serializable] 
    class GetActiveIndentIdCommand : POCommandBase<GetActiveIndentIdCommand>
    {
        readonly long indentId;
        /// <summary>
        /// Command for getting the active version of a indent
        /// </summary>
        /// <param name="indentId">Current Id of the indent</param>
        internal GetActiveIndentIdCommand( long indentId)
        {
            this.indentId = indentId;
        }

        /// <summary>
        /// Command for getting the active version of a indent
        /// </summary>
        /// <param name="indentId">Current Id of the indent</param>
        /// <param name="timestamp">Timestamp of the indent when entering the receiving page. If active one is diffrent indent will be closed and readonly message will be displayed</param>
        internal GetActiveIndentIdCommand(long indentId, byte[] timestamp)
        {
            Timestamp = timestamp;
            this.indentId = indentId;
        }

        #region results

        public long Result { get; private set; }

        private byte[] Timestamp { get; set; }


        #endregion results

        #region Data Access

        protected override void DataPortal_Execute()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;

                    // Without a timestamp any current version is returned; with one, only a
                    // current version whose row version still matches.
                    if (Timestamp == null)
                    {
                        cmd.CommandText = "SELECT [IndentId] FROM [Indent] WHERE [IndentNumber] = (SELECT [IndentNumber] FROM [Indent] WHERE [IndentId] = @IndentId) AND [IndentSuccessor] = 0";
                    }
                    else
                    {
                        // A changed timestamp yields no row, so Result stays 0, telling the caller
                        // the order was changed since it was loaded.
                        cmd.CommandText = "SELECT [IndentId] FROM [Indent] WHERE [IndentNumber] = (SELECT [IndentNumber] FROM [Indent] WHERE [IndentId] = @IndentId) AND [IndentSuccessor] = 0 AND [Indent].[TIMESTAMP] = @TIMESTAMP";
                        cmd.Parameters.Add("TIMESTAMP", SqlType.Timestamp).Value = Timestamp;
                    }
                    
                    

                    cmd.Parameters.Add("IndentId", SqlType.BigInt).Value = indentId;
                    using (var reader = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                    {
                        // No match leaves Result at 0, which callers must treat as "no active
                        // version".
                        if (reader.Read())
                        {
                            Result = reader.GetInt64(0);
                        }
                    }

                }
            }
        }

      
        #endregion Data Access

    }
}
