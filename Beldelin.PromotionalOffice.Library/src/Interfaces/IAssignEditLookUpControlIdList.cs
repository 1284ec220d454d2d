/*
 * Long-id counterpart of the Guid key list: add, remove, contains, return as a list, and sync
 * against lookup data entries.
 */
using System.Collections.Generic;


namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface IAssignEditLookUpControlIdList
    {
        IList<IAssignEditLookUpControlId> GetArray();
        void AddId(long id);
        void RemoveId(long id);
        bool Contains(long id);
        void SyncList(List<IAssignEditLookUpControlData> lookUpControlData);
    }
}
