/*
 * Creates invoices for the uninvoiced delivery notes of a set of indents. Execute sends the
 * command through the CSLA data portal on the client, or runs it directly on the server, and
 * returns the created invoices. DataPortal_Execute first maps each id to its active indent version
 * and drops duplicates. It then gathers, per active indent, the primary ids of delivery notes with
 * InvoiceId 0, and hands these ids together with the active indent ids to
 * CreateInvoiceCommand.Execute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.SearchModels.DeliveryNote;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    [Serializable()]
    internal class CreateInvoiceByIndentsCommand : POCommandBase<CreateInvoiceByIndentsCommand>
    {
        #region Constructor

        private CreateInvoiceByIndentsCommand(List<long> indentIds)
        {
            _indentIds = indentIds;
        }
        #endregion

        #region Server-side code
        protected override void DataPortal_Execute()
        {
            List<long> aktiveVersionIndentIds = new List<long>();
            foreach (long indentId in _indentIds)
            {
                //aktive vs von gewähltem indent raussuchen, und in die neue liste einfügen
                var aktiveVersionId = Indent.GetActiveIndentId(indentId);
                // Two ids that resolve to the same active version are kept once; for example, 7
                // and 9 both resolving to 12 give [12], so that indent's notes are not collected
                // twice.
                if (!aktiveVersionIndentIds.Contains(aktiveVersionId))
                {
                    aktiveVersionIndentIds.Add(aktiveVersionId);
                }
            }

            List<long> primaryIds = new List<long>();
            foreach (var indentId in aktiveVersionIndentIds)
            {
                // Each search is restricted to one active indent, with an empty string as the
                // second argument.
                var search = DeliveryNoteSearchResultList.Search(DeliveryNoteSearchArgument.CreateIndentRestricted(indentId,""));

                // Only notes with InvoiceId 0 are collected.
                primaryIds.AddRange(search.Where(lieferscheinOverviewItem => lieferscheinOverviewItem.InvoiceId == 0)
                      .Select(lieferscheinOverviewItem => lieferscheinOverviewItem.PrimaryId));
            }
            
            // Both lists are passed on even when they are empty, for example when no notes are
            // found.
            _createdInvoices = CreateInvoiceCommand.Execute(primaryIds, aktiveVersionIndentIds);
       }

    #endregion

    #region Public
        public static List<Invoice> Execute(List<long> indentIds)
        {
            var cmd = new CreateInvoiceByIndentsCommand(indentIds);

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    // The data portal's wrapper is dropped so that callers receive the business
                    // exception thrown on the server.
                    throw ex.BusinessException;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }

            return cmd._createdInvoices;
        }

        #endregion

    #region Properties

        private readonly List<long> _indentIds;
        private List<Invoice> _createdInvoices;
    #endregion
    }
}
