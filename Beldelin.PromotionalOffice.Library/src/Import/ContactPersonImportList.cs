/*
 * Serializable list of contact-person import items; Create copies any sequence into a new list,
 * and List.AddRange throws on a null argument.
 */
using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.Import
{
    [Serializable]
    public class ContactPersonImportList : List<ContactPersonImportItem>
    {

        public static ContactPersonImportList Create(IEnumerable<ContactPersonImportItem> contactPersonImportList)
        {
            var list = new ContactPersonImportList();
            list.AddRange(contactPersonImportList);
            return list;
        }
    }
}
