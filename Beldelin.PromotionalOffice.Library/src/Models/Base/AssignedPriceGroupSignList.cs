/*
 * Holds the price group signs assigned to one owner and links them to that owner. The list's
 * parent must implement IOwner, and each sign's insert reads the owner through this list's Owner
 * property. A list can be created empty, built from lookup selections, or filled from a data
 * reader, and the query helpers match entries by their nullable PriceGroupSignId.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Csla;
using Csla.Core;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    [Serializable]
    public class AssignedPriceGroupSignList : DisposableBusinessListBase<AssignedPriceGroupSignList, AssignedPriceGroupSign>, IHasOwner
    {
        internal static AssignedPriceGroupSignList NewAssignedPriceGroupSignList()
        {
            return DataPortal.CreateChild<AssignedPriceGroupSignList>();
        }

        internal static AssignedPriceGroupSignList GetAssignedPriceGroupSignList(SafeDataReader dr)
        {
            return DataPortal.FetchChild<AssignedPriceGroupSignList>(dr);
        }

        public static AssignedPriceGroupSignList CreateAssignedPriceGroupSignList(IEnumerable<ShowDescriptionAssignedItem> list)
        {
            var retVal = DataPortal.CreateChild<AssignedPriceGroupSignList>();
            foreach(var item in list)
            {
                // Each item goes through the sign's Child_Create overload for a lookup item, which
                // resolves Show and Description and assigns a placeholder id. An empty input gives
                // an empty list.
                retVal.Add(DataPortal.CreateChild<AssignedPriceGroupSign>(item));
            }
            return retVal;
        }

        protected void Child_Fetch(SafeDataReader dr)
        {
            // List-changed events are switched off while rows are added, so listeners are not
            // notified once per row, and are switched back on after the loop.
            RaiseListChangedEvents = false;

            while(dr.Read())
                Add(DataPortal.FetchChild<AssignedPriceGroupSign>(dr));
            RaiseListChangedEvents = true;
        }

        public bool ContainsPriceGroupSignId(long priceGroupSignId)
        {
            // Entries whose PriceGroupSignId is null never match.
            return this.Any(assignedPriceGroupSign => assignedPriceGroupSign.PriceGroupSignId == priceGroupSignId);
        }

        public AssignedPriceGroupSign GetItemByPriceGroupSignId(long priceGroupSignId)
        {
            // Returns the first match when ids repeat, or null when nothing matches.
            return this.FirstOrDefault(assignedPriceGroupSign => assignedPriceGroupSign.PriceGroupSignId == priceGroupSignId);
        }

        public List<long> GetIdList()
        {
            var priceGroupSignIds = new List<long>();
            foreach(var item in this)
            {
                // Null sign ids are skipped, while duplicates and list order are kept.
                if(item.PriceGroupSignId != null)
                {
                    priceGroupSignIds.Add(item.PriceGroupSignId.Value);
                }
            }
            return priceGroupSignIds;
        }

        public IOwner Owner
        {
            // Throws InvalidDataException instead of returning null when the parent is missing or
            // is not an IOwner, so a child insert fails before it touches the database.
            get
            {
                var owner = Parent as IOwner;
                if(owner == null)
                {
                    throw new InvalidDataException("ParentIsNotAIOwner");
                }
                return owner;
            }
        }
    }

}
