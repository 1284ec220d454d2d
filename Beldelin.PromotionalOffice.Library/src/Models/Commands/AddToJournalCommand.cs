/*
 * Writes one free-text journal entry, with its reporter, into the Journal table through the data
 * portal. The static Execute builds the command from its three arguments and hands it to
 * DataPortal.Execute, which then calls DataPortal_Execute, where the insert runs.
 */
using System;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Models.Commands
{
    [Serializable]
	class AddToJournalCommand : POCommandBase<AddToJournalCommand>
    {
        public static void Execute(string reporter, string entryText, Guid companyId)
        {
            DataPortal.Execute(new AddToJournalCommand(reporter, entryText, companyId));
        }

        private string reporter;
        private string entryText;
        private Guid companyId;
        
        private AddToJournalCommand(string reporter, string entryText, Guid companyId)
        {
            this.reporter = reporter;
            this.entryText = entryText;
            this.companyId = companyId;
        }


        protected override void DataPortal_Execute()
        {

            // companyId is used only to build the repository context that selects the connection;
            // it is not written into the inserted row.
            using (var ctx = Database.GetConnectionManager(new PromotionalOfficeRepositoryContext(companyId)))
            {
                using (SqlCommand cmd = ctx.CreateCommand())
                {
                    cmd.CommandText = @"INSERT INTO [Journal] 
                                            ([Reporter],[Entry])
                                        VALUES
                                            (@Reporter, @EntryText)";

                    // Both values are bound as NVarChar parameters, so the reporter and entry text
                    // are passed as data and never become part of the SQL text.
                    cmd.Parameters.Add("Reporter", SqlType.NVarChar).Value = reporter;
                    cmd.Parameters.Add("EntryText", SqlType.NVarChar).Value = entryText;

                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
