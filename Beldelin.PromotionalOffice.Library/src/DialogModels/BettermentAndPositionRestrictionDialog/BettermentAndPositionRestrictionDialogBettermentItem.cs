/*
 * CSLA child object for one betterment in the restriction dialog, holding the color/size variants
 * it is restricted to. Its ColorSizes list is a registered child property, created on first read.
 * The cascade methods pass the old state and position selections down through that list to each
 * variant's positions.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.BettermentAndPositionRestrictionDialog
{
    using Csla;
    using Models;
    using Models.TenderManagement;

    [System.Serializable()]
    public class BettermentAndPositionRestrictionDialogBettermentItem : DisposableBusinessBase<BettermentAndPositionRestrictionDialogBettermentItem>
    {
        #region Business Properties and Methods


        /// <summary>
        /// Registered with RelationshipTypes.Child, so CSLA's field manager tracks the list as a
        /// child of this object.
        /// </summary>
        private static readonly PropertyInfo<BettermentAndPositionRestrictionDialogColorSizeList> ColorSizesProperty = RegisterProperty<BettermentAndPositionRestrictionDialogColorSizeList>(p => p.ColorSizes, RelationshipTypes.Child);
        public BettermentAndPositionRestrictionDialogColorSizeList ColorSizes
        {
            get
            {
                // The list is created on first access. LoadProperty stores the empty list without
                // running rules or raising property change, so reading the property alone does not
                // count as an edit.
                if (!FieldManager.FieldExists(BettermentAndPositionRestrictionDialogBettermentItem.ColorSizesProperty))
                {
                    this.LoadProperty<BettermentAndPositionRestrictionDialogColorSizeList >(ColorSizesProperty, BettermentAndPositionRestrictionDialogColorSizeList.GetNewList());
                }
                return this.GetProperty<BettermentAndPositionRestrictionDialogColorSizeList>(BettermentAndPositionRestrictionDialogBettermentItem.ColorSizesProperty);
            }
        }
    
        /// <summary>
        /// Plain backing fields, not managed properties, so assigning them through the internal
        /// setters does not mark the object dirty.
        /// </summary>
        private long bettermentId = default(long);
        public long BettermentId
        {
            get
            {
                return bettermentId;
            }
            internal set
            {
                bettermentId = value;
            }
        }
    
        private long linkForBettermentRestrictionId = default(long);
        public long LinkForBettermentRestrictionId
        {
            get
            {
                return linkForBettermentRestrictionId;
            }
            internal set
            {
                linkForBettermentRestrictionId = value;
            }
        }
    
        private string bettermentName = default(string);
        public string BettermentName
        {
            get
            {
                return bettermentName;
            }
            internal set
            {
                bettermentName = value;
            }
        }
    

        #endregion Business Properties and Methods

        #region Constructor

        public BettermentAndPositionRestrictionDialogBettermentItem()
        {
            // Marked as child so CSLA will not save it on its own; it is saved as part of its
            // parent.
            MarkAsChild();
        }

        #endregion

        #region Assistance Methods

        protected override object GetIdValue()
        {
            return bettermentId;
        }

        /// <summary>
        /// Marks this item old, then each variant, which in turn marks its positions. The whole
        /// subtree then counts as existing data.
        /// </summary>
        public void MarkAsOld()
        {
            this.MarkOld();
            foreach (var item in this.ColorSizes)
            {
                item.MarkAsOld();
            }
        }

        public void SetAllPositionsTo(BettermentAndPositionRestrictionDialogPositionList positionList)
        {
            this.ColorSizes.SetAllPositionsTo(positionList);
        }

        #endregion
    }
}
