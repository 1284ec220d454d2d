/*
 * CSLA child object for one color/size variant under a betterment, identified by LacsId and owning
 * the positions chosen for that variant. The position list is a registered child property. It is
 * created empty on first read or replaced as a whole through LoadPositions. MarkAsOld passes the
 * old state on to each position.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.BettermentAndPositionRestrictionDialog
{
    using Csla;
    using Models;
    using Models.TenderManagement;

    [System.Serializable()]
    public class BettermentAndPositionRestrictionDialogColorSizeItem : DisposableBusinessBase<BettermentAndPositionRestrictionDialogColorSizeItem>
    {
        #region Business Properties and Methods


        private long lacsId = default(long);
        /// <summary>
        /// Unlike the other ids, this one has a public setter. It is the key used by GetIdValue and
        /// by the list's GetItem.
        /// </summary>
        public long LacsId
        {
            get
            {
                return lacsId;
            }
            set
            {
                lacsId = value;
            }
        }
   
        private static readonly PropertyInfo<BettermentAndPositionRestrictionDialogPositionList> PositionsProperty = RegisterProperty<BettermentAndPositionRestrictionDialogPositionList>(p => p.Positions, RelationshipTypes.Child);
        public BettermentAndPositionRestrictionDialogPositionList Positions
        {
            get
            {
                // Creates an empty list through GetNewList on first access, so a fresh item reads
                // an empty list rather than nothing.
                if (!FieldManager.FieldExists(BettermentAndPositionRestrictionDialogColorSizeItem.PositionsProperty))
                {
                    this.LoadProperty<BettermentAndPositionRestrictionDialogPositionList>(PositionsProperty, BettermentAndPositionRestrictionDialogPositionList.GetNewList());
                }
                return this.GetProperty<BettermentAndPositionRestrictionDialogPositionList>(BettermentAndPositionRestrictionDialogColorSizeItem.PositionsProperty);
            }
        }
    
    
        private string colorSizeName = string.Empty;
        public string ColorSizeName
        {
          get
          {
            return colorSizeName;
          }
          internal set
          {             
            colorSizeName = value;
          }
        }
    

        #endregion Business Properties and Methods

        #region Constructor

        public BettermentAndPositionRestrictionDialogColorSizeItem()
        {
            MarkAsChild();
        }

        #endregion

        #region Assistance Methods

        protected override object GetIdValue()
        {
            return this.lacsId;
        }

        public void MarkAsOld()
        {
            this.MarkOld();
            foreach (var item in this.Positions)
            {
                item.MarkAsOld();
            }
        }

        /// <summary>
        /// Replaces the position list through LoadProperty, which sets the field without running
        /// rules. Any earlier list, including one the getter created, is dropped.
        /// </summary>
        public void LoadPositions(BettermentAndPositionRestrictionDialogPositionList createList)
        {
            LoadProperty<BettermentAndPositionRestrictionDialogPositionList>(PositionsProperty, createList);
        }

        #endregion
    }
}
