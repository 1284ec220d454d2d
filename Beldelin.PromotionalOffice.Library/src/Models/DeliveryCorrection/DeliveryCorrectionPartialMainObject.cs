/*
 * Holds an indent id and a child list of partial delivery positions, and derives two read-only
 * flags from that list. The list is created lazily on first read, so both flags can be evaluated
 * on a fresh object. Instances are obtained through the CSLA data portal via Create.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.DeliveryCorrection
{
    [Serializable]
    public class DeliveryCorrectionPartialMainObject : DisposableBusinessBase<DeliveryCorrectionPartialMainObject>
    {
        #region Properties

        /// <summary>
        /// Registered as a child relationship, so the list is managed by the field manager as a
        /// child of this object.
        /// </summary>
        private static readonly PropertyInfo<DeliveryCorrectionPartialPositionList> DeliveryCorrectionPartialPositionsProperty = RegisterProperty<DeliveryCorrectionPartialPositionList>(p => p.DeliveryCorrectionPartialPositions, RelationshipTypes.Child);
        public DeliveryCorrectionPartialPositionList DeliveryCorrectionPartialPositions
        {
            get
            {
                // Loads an empty list the first time it is read, so callers never see null;
                // LoadProperty stores the list without marking the object dirty.
                if (!FieldManager.FieldExists(DeliveryCorrectionPartialPositionsProperty))
                {
                    LoadProperty(DeliveryCorrectionPartialPositionsProperty, DeliveryCorrectionPartialPositionList.CreateNew());
                }
                return GetProperty(DeliveryCorrectionPartialPositionsProperty);
            }
        }

        public bool IsCompleteDeliverable
        {
            get
            {
                // An empty list counts as not completely deliverable, even though no position is
                // short.
                if (DeliveryCorrectionPartialPositions.Count == 0)
                {
                    return false;
                }
                else
                {
                    foreach (var position in DeliveryCorrectionPartialPositions)
                    {
                        // A position fails when it has no quantity to deliver now, or when its
                        // rest quantity compares greater; for example, rest 5 with 3 to deliver
                        // now makes the whole object not complete.
                        if (position.QuantityToDeliverNow == null || position.RestQuantity > position.QuantityToDeliverNow)
                        {
                            return false;
                        }
                    }

                    return true;
                }

            }
        }

        public bool HasQuantityToDeliver
        {
            get
            {
                if (DeliveryCorrectionPartialPositions.Count == 0)
                {
                    return false;
                }
                else
                {
                    foreach (var position in DeliveryCorrectionPartialPositions)
                    {
                        // Null quantities are skipped, and one position with an amount above zero
                        // is enough to return true.
                        if (position.QuantityToDeliverNow != null && position.QuantityToDeliverNow.Amount > 0)
                        {
                            return true;
                        }
                    }

                    return false;
                }

            }

        }

        private static readonly PropertyInfo<long> IndentIdProperty = RegisterProperty<long>(p => p.IndentId);
        public long IndentId
        {
            get { return GetProperty(IndentIdProperty); }

            set { SetProperty(IndentIdProperty, value); }
        }

        #endregion


        #region Factory Methods
        /// <summary>
        /// Goes through the data portal rather than a constructor, so CSLA's create handling runs
        /// for the new object.
        /// </summary>
        public static DeliveryCorrectionPartialMainObject Create()
        {
            return Csla.DataPortal.Create<DeliveryCorrectionPartialMainObject>();
        }
        #endregion
    }
}
