/*
 * Editable child list of PaymentModeText objects for one payment mode, meant to hold one text per
 * language and searchable by language. Items added through data binding get the default language
 * and empty strings. PaymentModeText's duplicate-language rule searches this list through GetText.
 * Load fills the list from a reader with change notifications paused.
 */
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using System;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class PaymentModeTextCollection : BusinessBindingListBase<PaymentModeTextCollection, PaymentModeText>
    {
        #region Factory Methods

        private PaymentModeTextCollection()
        {
            AllowEdit = true;
            AllowNew = true;
            AllowRemove = true;
        }

        #endregion

        #region Protected Member Overrides

        /// <summary>
        /// The new item is added to this list before it is returned, as binding expects. Its empty
        /// show and description fail the Required rules until they are filled in.
        /// </summary>
        protected override object AddNewCore()
        {
            var newItem = PaymentModeText.CreateNew(Language.DefaultLanguage, "", "");
            Add(newItem);
            var isVallid = newItem.IsValid;
            return newItem;
        }

        #endregion

        #region Methodscsla

        /// <summary>
        /// Returns the first text whose Language equals the argument, or null; a null language is
        /// rejected by the guard.
        /// </summary>
        public PaymentModeText GetText(Language language)
        {
            Guard.IsNotNull(language, nameof(language));

            foreach (PaymentModeText objTranslationText in Items)
            {
                if (objTranslationText.Language.Equals(language))
                {
                    return objTranslationText;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike GetText, passes the result through Guard.IsNotNull, so a missing language is not
        /// handed back as null.
        /// </summary>
        public PaymentModeText this[Language language]
        {
            get
            {
                Guard.IsNotNull(language, nameof(language));
                return (Guard.IsNotNull(GetText(language)));
            }
        }

        /// <summary>
        /// Same match as GetText, but reports only whether a text for that language exists.
        /// </summary>
        public Boolean Contains(Language language)
        {
            foreach (var paymentModeText in Items)
            {
                if (paymentModeText.Language.Equals(language))
                {
                    return true;
                }
            }
            
            return false;
        }

        #endregion

        #region Child Implementation


        #region DataPortal

        /// <summary>
        /// Notifications are paused while rows are added one by one, and the earlier setting is
        /// restored afterwards.
        /// </summary>
        private void Child_Fetch(SafeDataReader reader)
        {
            var raise = RaiseListChangedEvents;
            RaiseListChangedEvents = false;

            while (reader.Read())
            {
                // Each Read moves to the next row, and PaymentModeText.Load reads that row's four
                // columns.
                Add(PaymentModeText.Load(reader));
            }

            RaiseListChangedEvents = raise;
        }



        #endregion

        #region Static Factory Methods

        internal static PaymentModeTextCollection CreateNew()
        {
            return DataPortal.CreateChild<PaymentModeTextCollection>();
        }


        internal static PaymentModeTextCollection Load(SafeDataReader safeDataReader)
        {
            return DataPortal.FetchChild<PaymentModeTextCollection>(safeDataReader);
        }

        #endregion

        #endregion


    }
}
