/*
 * Holds one selectable entry, a Guid identifier and a display name, as a CSLA child object; Create
 * passes both values through the child data portal to Child_Fetch, which stores them.
 */
using Csla;
using System;

namespace Beldelin.PromotionalOffice.Library.DialogModels.NumberRangeControlModel
{
    [Serializable]
    public class OtherNumberRangeSelectionItem : BusinessBase<OtherNumberRangeSelectionItem>
    {
        private static PropertyInfo<Guid> RangeIdProperty = RegisterProperty<Guid>(p => p.RangeId);
        public Guid RangeId
        {
            get { return GetProperty(RangeIdProperty); }
            set { SetProperty(RangeIdProperty, value); }
        }

        private static PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);
        public string Name
        {
            get { return GetProperty(NameProperty); }
            set { SetProperty(NameProperty, value); }
        }

        /// <summary>
        /// FetchChild routes the two arguments to Child_Fetch and returns the object as a child, so
        /// it is saved through its parent and not on its own.
        /// </summary>
        public static OtherNumberRangeSelectionItem Create(Guid numberRangeId, string name)
        {
            return DataPortal.FetchChild<OtherNumberRangeSelectionItem>(numberRangeId, name);
        }

        protected void Child_Fetch(Guid numberRangeId, string name)
        {
            // Bypassing property checks lets the setters store the values without running
            // authorization or business rules.
            using (BypassPropertyChecks)
            {
                RangeId = numberRangeId;
                Name = name;
            }
        }
    }
}
