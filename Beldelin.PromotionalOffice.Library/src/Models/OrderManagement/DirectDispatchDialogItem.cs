/*
 * Holds the texts and the wished delivery date entered in a direct dispatch dialog, keyed by
 * PrimaryId and PrimaryType.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement
{
    public class DirectDispatchDialogItem : DisposableBusinessBase<DirectDispatchDialogItem>
    {
        /// <summary>
        /// All state lives in plain fields rather than registered CSLA properties, so setters
        /// change values without going through the framework's property handling, such as rules or
        /// change notification.
        /// </summary>
        private string targetName;
        private string headerText;
        private string footerText;
        private string internOrderNotice;
        private DateTime? wishDeliveryDate;

        #region PrimaryKeys
        /// <summary>
        /// Both key fields can be set only from inside this assembly; public callers can only read
        /// them.
        /// </summary>
        private long primaryId;
        private PrimaryReferenceType primaryType;

        #endregion

        #region Properties
        public string TargetName
        {
            get { return targetName; }
            set { targetName = value; }
        }


        public string HeaderText
        {
            get { return headerText; }
            set { headerText = value; }
        }

        public string FooterText
        {
            get { return footerText; }
            set { footerText = value; }
        }

        public string InternOrderNotice
        {
            get { return internOrderNotice; }
            set { internOrderNotice = value; }
        }

        public DateTime? WishDeliveryDate
        {
            get { return wishDeliveryDate; }
            set
            {
                wishDeliveryDate = value;
            }
        }

        public long PrimaryId
        {
            get { return primaryId; }
            internal set { primaryId = value; }
        }

        public PrimaryReferenceType PrimaryType
        {
            get { return primaryType; }
            internal set { primaryType = value; }
        }

        #endregion

        /// <summary>
        /// Identity uses only primaryId; PrimaryType takes no part in it.
        /// </summary>
        protected override object GetIdValue()
        {
            return primaryId;
        }

        public DirectDispatchDialogItem()
        {
        }
    }
}
