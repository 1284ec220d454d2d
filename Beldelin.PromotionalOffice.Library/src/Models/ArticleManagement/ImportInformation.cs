/*
 * Holds a pair made of an import source id and an external id as a CSLA child object. Fetch only
 * copies its two arguments into the properties and reads no database, while Create starts with an
 * empty ExternId. Two instances are equal when both values match, and GetHashCode combines the
 * same two values. MarkAsOld lets callers clear the new state from outside.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ImportInformation : BusinessBase<ImportInformation>
    {
        private static readonly PropertyInfo<string> ExternIdProperty = RegisterProperty<string>(p => p.ExternId);
        public string ExternId
        {
            get { return GetProperty(ExternIdProperty); }
            set { SetProperty(ExternIdProperty, value); }
        }

        private static readonly PropertyInfo<int> ImportSourceIdProperty = RegisterProperty<int>(p => p.ImportSourceId);
        public int ImportSourceId
        {
            get { return GetProperty(ImportSourceIdProperty); }
            set { SetProperty(ImportSourceIdProperty, value); }
        }

        #region Child Portal

        public static ImportInformation Fetch(int importSource, string externId)
        {
            // The object array expands into the params arguments, so CSLA matches Child_Fetch(int,
            // string) by position.
            return DataPortal.FetchChild<ImportInformation>(new object[]{importSource, externId});
        }

        private void Child_Fetch(int importSource, string externId)
        {
            // Equals and GetHashCode call methods on ExternId, so a null value would make them
            // throw later.
            Guard.IsNotNull(externId, "externId");

            // The values load without running rules or making the object dirty.
            using (BypassPropertyChecks)
            {
                ImportSourceId = importSource;
                ExternId = externId;
            }
        }

        #endregion

        public static ImportInformation Create()
        {
            return DataPortal.CreateChild<ImportInformation>();
        }

        private ImportInformation()
        {
        }

        protected override void Child_Create()
        {
            // Starts ExternId as empty rather than null so that Equals and GetHashCode work;
            // ImportSourceId keeps its default of 0.
            ExternId = string.Empty;
        }

        /// <summary>
        /// String.Equals(string) compares ordinally, so "ab" and "AB" with the same source are not
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var importInformation = obj as ImportInformation;
            if (importInformation == null) return false;

            if (importInformation.ExternId.Equals(ExternId))
                return importInformation.ImportSourceId.Equals(ImportSourceId);
            
            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // With ImportSourceId 2 the running hash is (17*23+2)*23 = 9039, and ExternId's
                // hash is added to that. The unchecked block lets overflow wrap around instead of
                // throwing.
                int hash = 17;
                hash = hash*23 + ImportSourceId.GetHashCode();
                hash = hash*23 + ExternId.GetHashCode();
                return hash;
            }
        }

        public void MarkAsOld()
        {
            // MarkOld is protected in CSLA; after this call IsNew is false, so a save treats the
            // object as existing.
            MarkOld();
        }
    }
}
