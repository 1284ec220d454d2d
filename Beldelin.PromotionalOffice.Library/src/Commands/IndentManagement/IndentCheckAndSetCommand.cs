/*
 * Runs one stored-procedure call that takes a target id, a primary reference type, several id
 * strings and a flag saying whether the procedure should only check, and gets a handle value back
 * through an output parameter. The constructor stores every input in fields. DataPortal_Execute
 * opens a connection, binds those fields as parameters and reads the output back into
 * newHandleLacs, which NewHandleLacs then exposes. Read NewHandleLacs from the command instance
 * that the data portal returns after execution, because that is the instance whose field was set.
 */
namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
    using System;
    using System.Data;
    using Csla;
    using Csla.Data;

    using Devart.Data.SqlServer;

    using Beldelin.PromotionalOffice.Library.Helpers;
    using Beldelin.PromotionalOffice.Library.Models.Base;
    using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.DataLayer;
    using Beldelin.PromotionalOffice.Library.TableEnums;

    [Serializable]
    internal class IndentCheckAndSetCommand : POCommandBase<IndentCheckAndSetCommand>
    {
        private readonly long targetId;
        private readonly int primaryreferenceId;
        /// <summary>
        /// The id lists are handed to the procedure as strings, with no parsing or checks here, so
        /// their format is whatever the procedure expects.
        /// </summary>
        private readonly string bettermentIds;
        private readonly string positionIds;
        private readonly string detailsIds;
        private readonly string indentBettermentIdArray;

        /// <summary>
        /// Not readonly because DataPortal_Execute writes the procedure's output into it; until
        /// then it holds 0.
        /// </summary>
        private long newHandleLacs;
        private readonly bool onlyCheck;

        public IndentCheckAndSetCommand(long targetId, PrimaryReferenceType primaryreference, string bettermentIds, string positionIds, string detailsIds, string indentBettermentIdArray, bool onlyCheck)
        {
            this.targetId = targetId;
            // The enum is stored as its underlying int, so the parameter carries a plain number.
            this.primaryreferenceId = (int)primaryreference;
            this.bettermentIds = bettermentIds;
            this.positionIds = positionIds;
            this.detailsIds = detailsIds;
            this.indentBettermentIdArray = indentBettermentIdArray;

            this.onlyCheck = onlyCheck;
        }

        /// <summary>
        /// Returns 0 until DataPortal_Execute has run on this instance.
        /// </summary>
        public long NewHandleLacs
        {
            get
            {
                return this.newHandleLacs;
            }
        }

        protected override void DataPortal_Execute()
        {
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand dbCommand = cm.CreateCommand())
                {
                    // The command setup comes from SQLIndent.AfterInsertChilds; this method sets
                    // no command text or type of its own.
                    SQLIndent.AfterInsertChilds.PrepareSqlCommand(dbCommand);

                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_IndentBettermentIndentDetails_CheckAndSetParameter.TargetId), this.targetId);
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_IndentBettermentIndentDetails_CheckAndSetParameter.PrimeryreferenceId), this.primaryreferenceId);
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_IndentBettermentIndentDetails_CheckAndSetParameter.BettermentIds), this.bettermentIds);
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_IndentBettermentIndentDetails_CheckAndSetParameter.PositionIds), this.positionIds);
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_IndentBettermentIndentDetails_CheckAndSetParameter.DetailsIds), this.detailsIds);
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_IndentBettermentIndentDetails_CheckAndSetParameter.IndentBettermentIdArray), this.indentBettermentIdArray);
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_IndentBettermentIndentDetails_CheckAndSetParameter.OnlyCheck), this.onlyCheck);
                    // The output parameter is first added with the field's current long value, so
                    // it takes a long type, and is then switched to Output. Its name is rebuilt
                    // with the same SQLParams.CreateParamString call, so the indexer finds this
                    // same parameter.
                    dbCommand.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_IndentBettermentIndentDetails_CheckAndSetParameter.NewHandleLacs), this.newHandleLacs);
                    dbCommand.Parameters[SQLParams.CreateParamString(CSLA_IndentBettermentIndentDetails_CheckAndSetParameter.NewHandleLacs)].Direction = ParameterDirection.Output;

                    try
                    {
                        dbCommand.ExecuteNonQuery();
                        // The procedure must fill this output with a non-null value; a DBNull here
                        // would make the cast to long throw InvalidCastException.
                        this.newHandleLacs = (long)dbCommand.Parameters[SQLParams.CreateParamString(CSLA_IndentBettermentIndentDetails_CheckAndSetParameter.NewHandleLacs)].Value;
                    }
                    catch (DataPortalException ex)
                    {
                        throw ex.GetBaseException();
                    }
                }
            }
        }
    }
}
