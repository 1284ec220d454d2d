/*
 * Plain serializable data holder for an article position that can be taken out of a reservation.
 * It has no CSLA base, so changes are not tracked and no rules run.
 */
using System;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.DialogModels.OrderPositionChanges
{
    /// <summary>
    /// Stellt eine Artikelposition dar, welche aus einer Reservierung entnommen werden kann
    /// </summary>
    [Serializable]
    public class DisconnectablePosition
    {
        #region Properties

        /// <summary>
        /// The fields back the properties one to one, with no checks on get or set.
        /// </summary>
        private string articleName;
        private string articleNumber;
        private Quantity orderedAmount;
        private Quantity orderedAmountForThisIndent;

        /// <summary>
        /// Gibt die Nummer des Reservierungsauftrages wieder, welcher auf diesem Artikel
        /// verbunden ist
        /// dbo.OrderPosition.ProductionOrderNumber.ProductionOrderNumber
        /// </summary>
        private string reservationTargetNumber;

        private bool shouldBeDisconnected;

        /// <summary>
        /// The two numeric ids are exposed only as internal properties, so only code in this
        /// assembly can read or set them; the Guid ids below are public.
        /// </summary>
        private long indentPositionId;

        private long orderPositionId;


        public string ArticleName
        {
            get { return articleName; }
            set { articleName = value; }
        }

        public string ArticleNumber
        {
            get { return articleNumber; }
            set { articleNumber = value; }
        }

        public Quantity OrderedAmount
        {
            get { return orderedAmount; }
            set { orderedAmount = value; }
        }

        /// <summary>
        /// Kept separate from OrderedAmount; no code here relates the two values.
        /// </summary>
        public Quantity OrderedAmountForThisIndent
        {
            get { return orderedAmountForThisIndent; }
            set { orderedAmountForThisIndent = value; }
        }

        public string ReservationTargetNumber
        {
            get { return reservationTargetNumber; }
            set { reservationTargetNumber = value; }
        }

        /// <summary>
        /// A plain bool; the class itself does nothing with it.
        /// </summary>
        public bool ShouldBeDisconnected
        {
            get { return shouldBeDisconnected; }
            set { shouldBeDisconnected = value; }
        }

        internal long IndentPositionId
        {
            get { return indentPositionId; }
            set { indentPositionId = value; }
        }

        internal long OrderPositionId
        {
            get { return orderPositionId; }
            set { orderPositionId = value; }
        }

        public Guid LinkOrderPositionIndentManagementDataId { get; set; }

        public Guid IndentManagerPositionDataId { get; set; }


        #endregion
    }
}
