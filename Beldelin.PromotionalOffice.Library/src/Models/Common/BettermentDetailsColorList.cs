/*
 * Collection of the color entries of a betterment detail. It is loaded row by row from a data
 * reader, and each row becomes one item. It can add new entries with a running number and join
 * their color names into one string.
 */
using System;
using System.Linq;
using System.Text;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Common;
using Csla.Data;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    [Serializable]
    public class BettermentDetailsColorList : DisposableBusinessListBase<BettermentDetailsColorList, BettermentDetailsColorItem>
    {
        protected override object AddNewCore()
        {
            var newObject = BettermentDetailsColorItem.NewObject();
            // Numbers the new item one past the current count before adding it, so with three
            // items in the list the new one gets Counter 4.
            newObject.Counter = this.Count + 1;
            this.Add(newObject);
            return newObject;
        }

        public static BettermentDetailsColorList CreateNew()
        {
            return DataPortal.CreateChild<BettermentDetailsColorList>();
        }

        public static BettermentDetailsColorList Fetch(SafeDataReader dr)
        {
            return DataPortal.FetchChild<BettermentDetailsColorList>(dr);
        }

        private void Child_Fetch(SafeDataReader dr)
        {
            while (dr.Read())
            {
                this.Add(BettermentDetailsColorItem.Fetch(dr));
            }
        }

        public string ColorString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Names are appended with no separator, and entries whose color is not found add
                // nothing to the string.
                foreach (var item in this)
                    sb.Append(item.ColorName);
                return sb.ToString();
            }
        }
    }
}
