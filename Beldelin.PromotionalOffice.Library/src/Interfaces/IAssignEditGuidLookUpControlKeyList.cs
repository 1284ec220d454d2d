/*
 * Contract for a collection of Guid keys. It supports add, remove and membership test, returns the
 * keys as a list, and syncs against a list of lookup data entries.
 */
using System;
using System.Collections.Generic;


namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IAssignEditGuidLookUpControlKeyList
    {
        IList<IAssignEditGuidLookUpControlKey> GetArray();
        void AddKey(Guid key);
        void RemoveKey(Guid key);
        bool Contains(Guid key);
        void SyncList(List<IAssignEditGuidLookUpControlData> lookUpControlData);
    }
}
