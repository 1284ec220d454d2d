#region

using Csla;
using Csla.Security;

using System;
using System.Linq;
using System.Security.Principal;
using Csla.Data;


using Beldelin.PromotionalOffice.Common;

using Guard = Beldelin.PromotionalOffice.Common.Guard;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// Translations of one delivery term, at most one valid entry per language, edited as a
    /// bindable list.
    /// </summary>
    [Serializable]
    public class DeliveryTermTextCollection : BusinessBindingListBase<DeliveryTermTextCollection, DeliveryTermText>
    {
        /// <summary>
        /// initializes the collection for editing
        /// </summary>
        private DeliveryTermTextCollection()
        {
            // Allows grid-style editing: rows can be added, changed and removed.
            AllowEdit = AllowNew = AllowRemove = true;
        }

        protected override object AddNewCore()
        {
            // New rows start in the default language with empty text, so they stay invalid until
            // filled in, and they clash with any existing default-language entry until the
            // language is changed.
            DeliveryTermText trans = DeliveryTermText.CreateNew(Language.DefaultLanguage, string.Empty, string.Empty);
            this.Add(trans);
            return trans;
        }

        /// <summary>
        /// Is the language a translated language of this object
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public bool Contains(Language language)
        {
            foreach (var trans in Items)
            {
                if (trans.Language.Equals(language))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// returns the translation of the given language
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public DeliveryTermText this[Language language]
        {
            get
            {
                // Throws both for a null language and when no translation exists; use GetText to
                // get null instead.
                Guard.IsNotNull(language, "language");

                return Guard.IsNotNull(GetText(language));
            }
        }

        /// <summary>
        /// returns the translation of the given language
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public DeliveryTermText GetText(Language language)
        {
            // Linear search that returns the first match; the single-language rule depends on this
            // order.
            foreach (var trans in Items)
            {
                if (trans.Language.Equals(language))
                {
                    return trans;
                }
            }
            return null;
        }

        #region Methods
        private void Child_Fetch(SafeDataReader safeDataReader)
        {
            // Change notifications are turned off while rows are loaded, so bound controls are not
            // refreshed for every row, and the earlier setting is restored afterwards.
            var rlce = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            while (safeDataReader.Read())
            {
                // The reader position is shared: each child reads the current row and the loop
                // moves on.
                this.Add(DeliveryTermText.Load(safeDataReader));
            }
            RaiseListChangedEvents = rlce;
        }

        /// <summary>
        /// Creates a new, empty DeliveryTermTextCollection.
        /// </summary>
        /// <returns>a reference to the created <see cref="DeliveryTermTextCollection"/></returns>
        internal static DeliveryTermTextCollection CreateNew()
        {
            return DataPortal.CreateChild<DeliveryTermTextCollection>();
        }

        /// <summary>
        /// Loads a DeliveryTermTextCollection from the given SafeDataReader.
        /// </summary>
        /// <param name="safeDataReader"></param>
        /// <returns>a reference to the fetched <see cref="DeliveryTermTextCollection"/></returns>
        internal static DeliveryTermTextCollection Load(SafeDataReader safeDataReader)
        {
            return DataPortal.FetchChild<DeliveryTermTextCollection>(safeDataReader);
        }

        #endregion
    }

}
