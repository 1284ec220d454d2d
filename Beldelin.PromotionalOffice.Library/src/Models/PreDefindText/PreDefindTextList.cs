/*
 * Loads every predefined text as an editable root list of PreDefindText children and can return
 * their display texts as a string array. GetList goes through the CSLA data portal. PrepareFetch
 * points the command at the whole view, and Fetch turns each reader row into a child.
 */
#region

using System;
using System.Collections.Generic;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.PreDefindText.Queries;

#endregion

namespace Beldelin.PromotionalOffice.Library.Models.PreDefindText
{
    [Serializable]
    public class PreDefindTextList : PORootListBase<PreDefindTextList, PreDefindText>
    {
        #region Overrides

        /// <summary>
        /// Used when a binding source adds a row. The new entry comes from NewObject, so its rules
        /// are already checked, and it is appended to the list before being returned.
        /// </summary>
        protected override object AddNewCore()
        {
            var item = PreDefindText.NewObject();
            Add(item);

            return item;
        }

        #endregion

        #region Constructores

        protected PreDefindTextList() { }

        protected PreDefindTextList(SafeDataReader dr) : base(dr) { }

        #endregion

        protected override void PrepareFetch(SqlCommand cm)
        {
            SQLPreDefindText.GetByOwner.PrepareSqlCommand(cm);
        }

        protected override void Fetch(SafeDataReader dr)
        {
            while (dr.Read())
            {
                Add(PreDefindText.GetObject(dr));
            }
        }

        #region Factory Methods

        public static PreDefindTextList GetList()
        {
            try
            {
                var item = DataPortal.Fetch<PreDefindTextList>();

                return item;
            }
            catch (DataPortalException ex)
            {
                // Rethrows the exception raised during data access instead of the portal's
                // wrapper, so callers can catch the original type.
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Returns one text per entry in list order, keeping duplicates; an empty list gives an
        /// empty array.
        /// </summary>
        public string[] GetStringArray()
        {
            var predefindTexts = new List<string>();

            foreach (var predefindText in this)
            {
                predefindTexts.Add(predefindText.PredefinedTextShow);
            }

            return predefindTexts.ToArray();
        }

        #endregion
    }
}
