using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Interfaces;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    /// <summary>
    /// Basisklasse für Zahlungsmittel die verwendung finden
    /// zB Gutschrift, Rechnung
    /// </summary>
    [Serializable]
    public class AssignedPaymentModeList<T, TC> : DisposableBusinessListBase<T, TC> where T : AssignedPaymentModeList<T, TC> where TC : AssignedPaymentMode<TC>
    {
        /// <summary>
        /// New lists show the default language until a caller sets another one.
        /// </summary>
        private Language _showLanguage = Language.DefaultLanguage;

        /// <summary>
        /// Landeskennzeichnung für den die Lists angezeigt wird
        /// </summary>
        public Language ShowLanguage
        {
            get
            {
                return _showLanguage;
            }
            set
            {
                // Setting the language also pushes it into every item already in the list; items
                // added later keep their own language.
                _showLanguage = value;
                foreach (var assignedPaymentMode in this)
                {
                    assignedPaymentMode.ShowLanguage = value;
                }
            }
        }
        #region Factory Methods

        internal static T NewAssignedPaymentModeList() {
            // Child creation through the data portal, so the list is owned and saved by its parent
            // object.
            return DataPortal.CreateChild<T>();
        }

        internal static T GetAssignedPaymentModeList(SafeDataReader dr) {
            return DataPortal.FetchChild<T>(dr);
        }

        /// <summary>
        /// erstellt ein neues <see cref="TenderPaymentModeList"/> zB bei einer neuen Bestellungen
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static T CreateAssignedPaymentModeList(IEnumerable<IPaymentMode> list)
        {
            // Each payment mode becomes a new child item; an empty input gives an empty list, and
            // a null input throws when iterated.
            var returnValue = DataPortal.CreateChild<T>();
            foreach (var paymentMode in list)
            {
                returnValue.Add(DataPortal.CreateChild<TC>(paymentMode));
            }
            return returnValue;
        }
        /// <summary>
        /// erstellt ein neues <see cref="AssignedPaymentModeList"/> zB bei einer neuen Bestellungen
        /// </summary>
        /// <param name="list"></param>
        /// <param name="language">Sprache in der die Listen gerechnet werden</param>
        /// <returns></returns>
        public static T CreateAssignedPaymentModeList(IEnumerable<IPaymentMode> list, Language language)
        {
            var returnValue = DataPortal.CreateChild<T>();
            foreach (var paymentMode in list)
            {
                returnValue.Add(DataPortal.CreateChild<TC>(paymentMode, language));
            }
            return returnValue;
        }
        #endregion

        #region Data Access
        /// <summary>
        /// sollte nicht benützt werden
        /// </summary>
        /// <param name="dr"></param>
        protected void Child_Fetch(SafeDataReader dr) {
            // List change events are switched off while rows are added, so bound controls are not
            // refreshed once per row.
            RaiseListChangedEvents = false;
            while (dr.Read()) {
                Add(DataPortal.FetchChild<TC>(dr));
            }
            // Events are switched on again only when the reader ends normally; an exception while
            // reading leaves them off.
            RaiseListChangedEvents = true;
        }

        #endregion

        #region Eigene Methoden

        public bool ContainsPaymentModeId(long paymentModeId) {
            // A nullable id that is empty never equals the given id, so items without a payment
            // mode are never matched.
            return this.Any(assignedPaymentMode => assignedPaymentMode.PaymentModeId == paymentModeId);
        } 

        /// <summary>
        /// sucht die Zahlungsart mit der Id heraus
        /// </summary>
        /// <param name="paymentModeId">Id nach der gesucht wird</param>
        /// <returns></returns>
        public TC GetItemByPaymentModeId(long paymentModeId)
        {
            // Returns the first match only if several items share a payment mode, and null if none
            // matches.
            return this.FirstOrDefault(tenderPaymentMode => tenderPaymentMode.PaymentModeId == paymentModeId);
        }

        /// <summary>
        /// generiert einen Text für das LookupEdit NullText
        /// </summary>
        /// <returns></returns>
        [Bindable(true)]
        public string LookUpEditNullText
        {
            get
            {
                // Items are joined with " / ", for example "A / B"; an empty list gives an empty
                // string.
                StringBuilder sb = new StringBuilder();
                foreach (var assignedPaymentMode in this)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" / ");
                    }
                    sb.Append(assignedPaymentMode.ShortShowString);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Generiert einen kurzen Text der die Zahlungsarten in der liste wiedergibt
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Same text as LookUpEditNullText but joined with ", ".
            StringBuilder sb = new StringBuilder();
            foreach (var tenderPaymentMode in this)
            {
                if(sb.Length > 0)
                {
                    sb.Append(", ");
                }
                sb.Append(tenderPaymentMode.ShortShowString);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Das Objekt, das den Eigentümer der Zahlungsmittelliste bestimmt. zB die Gutschrift oder Bestellung, dem der Name und die Adresse entnommen wird
        /// </summary>
        public IOwner Owner
        {
            get
            {
                // The parent must implement IOwner; inserts of child items read the owner id
                // through this and fail without it.
                var owner = Parent as IOwner;
                if (owner == null) {
                    throw new System.IO.InvalidDataException("ParentIsNotAIOwner");
                }
                return owner;
            }
        }
        #endregion




    }
}
