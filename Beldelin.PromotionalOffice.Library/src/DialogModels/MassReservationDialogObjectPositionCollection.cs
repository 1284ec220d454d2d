/*
 * Editable child list of the dialog's positions. Fetch adds one item per row of the reader's
 * current result set until Read returns false and leaves any NextResult call to the caller.
 * CreateNew gives an empty list for objects that were not fetched.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.DialogModels
{
    using Csla;
    using Csla.Data;
    using Common;

    [Serializable()]
    public class MassReservationDialogObjectPositionCollection : BusinessBindingListBase<MassReservationDialogObjectPositionCollection, MassReservationDialogObjectPositionItem>
    {
        #region DataAccess

        #region Data Portal

        private void Child_Fetch(SafeDataReader dr)
        {
            while (dr.Read())
                Add(MassReservationDialogObjectPositionItem.Fetch(dr));
        }

        public static MassReservationDialogObjectPositionCollection CreateNew()
        {
            return DataPortal.CreateChild<MassReservationDialogObjectPositionCollection>();
        }

        public static MassReservationDialogObjectPositionCollection Fetch(SafeDataReader dr)
        {
            return DataPortal.FetchChild<MassReservationDialogObjectPositionCollection>(dr);
        }
        #endregion

        #endregion
    }
}
