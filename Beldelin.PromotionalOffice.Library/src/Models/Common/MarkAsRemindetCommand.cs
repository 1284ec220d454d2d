/*
 * Adds one new reminder for each listed document: it loads that document's reminder list by kind
 * and id, appends a new entry with AddNew and saves the list.
 */
using System;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    [Serializable]
	class MarkAsRemindetCommand : POCommandBase<MarkAsRemindetCommand>
    {
        private readonly List<ExportedMarkerItem> items;

        public MarkAsRemindetCommand(List<ExportedMarkerItem> items)
        {
            this.items = items;
        }

        protected override void DataPortal_Execute()
        {

            foreach (var item in items)
            {
                // Zero or negative ids are skipped without loading anything.
                if (item.PrimaryId > 0L)
                {
					var list = ReminderList.GetListByOwner(item.PrimaryReferenceTypeId, item.PrimaryId);
                    list.AddNew();

                    list.Save();
                }
            }
        }
    }
}
