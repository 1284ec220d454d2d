/*
 * Loads a read-only list of stock rotation rows for one owner, given as a reference type id and an
 * owner id, and offers a lookup of the date of the last stock movement for a storage area and
 * location. GetList hands an OwnerCriteria to the CSLA data portal, which calls DataPortal_Fetch.
 * That method opens a connection, runs the stored procedure with both criteria values as
 * parameters and passes the reader to Fetch, which builds one StockRotation per row. The list is
 * writable only while it is being filled and is locked again afterwards.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Commands.StockManagement;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    public class StockRotationList : ReadOnlyListBase<StockRotationList, StockRotation>
    {
        #region Methods

        public static StockRotationList GetList(int primaryReferenceTypeId, long ownerId)
        {
            // The data portal routes this criteria type to DataPortal_Fetch below, where both
            // values become procedure parameters.
            return DataPortal.Fetch<StockRotationList>(new OwnerCriteria(primaryReferenceTypeId, ownerId));
        }

        #endregion //Methods

        #region Construction & Data Access


        /// <summary>
        /// Initializes a new instance of the StockRotationList class.
        /// </summary>
        private StockRotationList()
        {
        }

        /// <summary>
        /// Fills the children.
        /// </summary>
        /// <param name="dr">The dr.</param>
        private void Fetch(SafeDataReader dr)
        {
            // Change events are off and the read-only lock is lifted only while filling, because
            // the read-only list base rejects Add while IsReadOnly is true; a reader with no rows
            // leaves the list empty.
            RaiseListChangedEvents = false;
            IsReadOnly = false;

            while (dr.Read())
            {
                this.Add(StockRotation.GetStockRotation(dr));
            }

            // The lock is restored before notifications resume, so listeners never see a writable
            // list.
            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Fetches the list by owner.
        /// </summary>
        /// <param name="criteria">The owner criteria.</param>
        protected void DataPortal_Fetch(OwnerCriteria criteria)
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandText = "CSLA_StockRotation_GetByOwner";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_StockRotation_GetByOwnerParameter.PrimaryReferenceTypeId), criteria.PrimaryReferenceTypeId);
                    // The criteria's owner id is sent as the TargetId parameter.
                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(CSLA_StockRotation_GetByOwnerParameter.TargetId), criteria.OwnerId);

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        Fetch(dr);
                    }
                }
            }
        }

        #endregion 

        #region Conversion

        /// <summary>
        /// Gets the date of the last stock movement.
        /// </summary>
        /// <returns>Date of the last stock movement.</returns>
        public static DateTime? GetLastStockMovement(int storageAreaId, int storageLocationId)
        {
            // The list itself is not loaded for this; the result comes entirely from the command.
            return GetLastStockMovementCommand.Execute(storageAreaId, storageLocationId);
        }

        #endregion //Conversation
    }
}
