/*
 * Represents one read-only delivery term with an id, a short display text and a description. It
 * can be loaded in two ways. GetDeliveryTerm(long) and GetById fetch a single term by id through
 * the data portal; DataPortal_Fetch then runs ExecuteFetch, which calls FetchObject.
 * DeliveryTermList uses the other path: it passes its own reader, already moved to a row, to
 * GetDeliveryTerm(SafeDataReader), and Child_Fetch reads that row. Check and Delete hand their
 * work to DeliveryTermEdit.
 */
using System;
using System.ComponentModel;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Library.Commands.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// Delivery term (read only object).
    /// </summary>
    /// <remarks>
    /// This class is an item of <see cref="DeliveryTermList"/> collection.
    /// </remarks>
    [Serializable]
    public class DeliveryTerm : ReadOnlyBase<DeliveryTerm> , IDeliveryTerm
    {

        #region Business Properties

        /// <summary>
        /// Maintains metadata about <see cref="DeliveryTermId"/> property.
        /// </summary>
        public static PropertyInfo<long> DeliveryTermIdProperty = RegisterProperty<long>(p => p.DeliveryTermId);
        /// <summary>
        /// Gets the DeliveryTermId value.
        /// </summary>
        /// <value>The DeliveryTermId.</value>
        public long DeliveryTermId
        {
            get { return GetProperty(DeliveryTermIdProperty); }
            // LoadProperty sets the value without running business rules, which suits a read-only
            // object filled only from the database.
            private set { LoadProperty(DeliveryTermIdProperty, value); }
        }

        /// <summary>
        /// Maintains metadata about <see cref="Show"/> property.
        /// </summary>
        public static PropertyInfo<String> ShowProperty = RegisterProperty<String>(p => p.Show);
        /// <summary>
        /// Gets the Show value.
        /// </summary>
        /// <value>The Show.</value>
        public String Show
        {
            get { return GetProperty(ShowProperty); }
            private set { LoadProperty(ShowProperty, value); }
        }

        /// <summary>
        /// Maintains metadata about <see cref="Description"/> property.
        /// </summary>
        public static PropertyInfo<string> DescriptionProperty = RegisterProperty<String>(p => p.Description);
        /// <summary>
        /// Gets the Description value.
        /// </summary>
        /// <value>The Description.</value>
        public String Description
        {
            get { return GetProperty(DescriptionProperty); }
            private set { LoadProperty(DescriptionProperty, value); }
        }

        #endregion

        #region Factory Methods
        private DeliveryTerm()
        { }

        /// <summary>
        /// Does the same as GetById below; both send a Criteria holding the id to DataPortal_Fetch.
        /// </summary>
        public static DeliveryTerm GetDeliveryTerm(long id)
        {
            return Csla.DataPortal.Fetch<DeliveryTerm>(new Criteria(id));
        }

        /// <summary>
        /// Meant for a reader that the caller has already advanced with Read, so this reads the
        /// current row and does not move it.
        /// </summary>
        internal static DeliveryTerm GetDeliveryTerm(SafeDataReader dr)
        {
            return DataPortal.FetchChild<DeliveryTerm>(dr);
        }

        /// <summary>
        /// Reads by position, so the list query must return id, Show and Description in that order;
        /// the Show and Description read here are the translated values when a translation exists.
        /// </summary>
        private void Child_Fetch(SafeDataReader criteria)
        {
            DeliveryTermId = criteria.GetInt64(0);
            Show = criteria.GetString(1);
            Description = criteria.GetString(2);
        }

        /// <summary>
        /// The fetch runs inside a TransactionScope, and the connection manager is disposed when
        /// the using block ends.
        /// </summary>
        [Csla.Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Fetch(Criteria criteria)
        {

            using (var cn = Database.GetConnectionManager())
            {
                ExecuteFetch(cn.Connection, criteria);
            }
        }

        private void ExecuteFetch(Devart.Data.SqlServer.SqlConnection cn, Criteria criteria)
        {
            using (var cm = cn.CreateCommand())
            {
                SQLDeliveryTerm.GetById.PrepareSqlCommand(cm);
                // The parameter name comes from the DeliveryTermId column enum, so it has to match
                // the name used in the GetById statement.
                cm.Parameters.AddWithValue(SQLParams.CreateParamString(DeliveryTermColumns.DeliveryTermId), criteria.Id);
                using (var dr = new SafeDataReader(cm.ExecuteReader()))
                {
                    // Only the first row returned is read into this object.
                    dr.Read();
                    FetchObject(dr);
                }
            }
        }

        private void FetchObject(SafeDataReader dr)
        {
            // Reads columns by name, unlike Child_Fetch, so the GetById query must return columns
            // named as in DeliveryTermColumns.
            DeliveryTermId = dr.GetInt64(DeliveryTermColumns.DeliveryTermId.ToString());
            Show = dr.GetString(DeliveryTermColumns.Show.ToString());
            Description = dr.GetString(DeliveryTermColumns.Description.ToString());
        }

        #endregion


        #region More

        /// <summary>
        /// Lade anhand der Id die Lieferbedingung aus der Datenbank
        /// </summary>
        /// <param name="deliveryTermId">Zu ladende Lieferbedingung</param>
        public static DeliveryTerm GetById(long deliveryTermId)
        {
            return Csla.DataPortal.Fetch<DeliveryTerm>(
                new Criteria(deliveryTermId)
                );
        }

        /// <summary>
        /// Prüft ob die ID im Objekt korrekt war (ansonsten mit Null überschreiben)
        /// </summary>
        /// <returns></returns>
        public static long? Check(long? deliveryTermId)
        {
            // A null id stays null. An id that DeliveryTermEdit.Exists reports as missing becomes
            // null, and an existing id is returned unchanged; for example, Check(42) with no term
            // 42 returns null.
            if (deliveryTermId != null)
                if (!DeliveryTermEdit.Exists(deliveryTermId.Value))
                    return null;
            return deliveryTermId;
        }

        public void Delete()
        {
            // Hands this read-only instance to DeliveryTermEdit.Delete; the object's own
            // properties are not changed.
            DeliveryTermEdit.Delete(this);
        }


        #endregion

        #region Criteria

        /// <summary>
        /// Must be serializable because it is sent through the data portal to DataPortal_Fetch.
        /// </summary>
        [Serializable]
        private class Criteria
        {
            public readonly long Id;

            public Criteria(long id)
            {
                Id = id;
            }
        }

        #endregion

    }
}
