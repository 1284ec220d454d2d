using System;
using System.Diagnostics.Contracts;
using Csla;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Csla.Serialization;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.SqlCommands;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary>
    /// Editable root for one mapping: a name plus its entry collection, which is saved after the
    /// mapping row itself.
    /// </summary>
    [Serializable]
    public class ProductGroupMapping : BusinessBase<ProductGroupMapping>, IProductGroupMapper
    {
        #region Properties and Metadata

        public static readonly PropertyInfo<int> ProductGroupMapIdProperty = RegisterProperty<int>(
            p => p.ProductGroupMapId);
        public int ProductGroupMapId
        {
            get { return GetProperty(ProductGroupMapIdProperty); }
            private set { SetProperty(ProductGroupMapIdProperty, value); }
        }

        public static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>(
            p => p.Name);
        public string Name
        {
            get { return GetProperty(NameProperty); }
            set { SetProperty(NameProperty, value); }
        }

        public static readonly PropertyInfo<ProductGroupMapEntryCollection> ItemsProperty = 
            RegisterProperty<ProductGroupMapEntryCollection> (p=> p.Items);
        public ProductGroupMapEntryCollection Items
        {
            get
            {
                // Creates an empty collection on first access so Items is never null, even on
                // objects that were never fetched.
                if (!FieldManager.FieldExists(ItemsProperty))
                    LoadProperty(ItemsProperty,ProductGroupMapEntryCollection.CreateNew());
                return GetProperty(ItemsProperty);
            }
        }

        #endregion

        #region Rules

        protected override void AddBusinessRules()
        {
            // A mapping cannot be saved without a name.
            BusinessRules.AddRule(new Required(NameProperty));
        }

        #endregion
 
        #region Factory

        private ProductGroupMapping()
        {
            
        }
        #endregion


        #region DataAccess

        /*************************************************************
         *  Delete                                                   *
         *************************************************************/

        /// <summary>
        /// This handles a delete requests from outside the object. If for example you have a list of objects
        /// and one of those is marked for deletion the list or a method on the list will call this method
        /// The criteria object here is the primary key of the object that need to get deleted
        /// This object will then go to the database and delete the row with the corresponding primary key.
        /// </summary>
        /// <param name="criteria"></param>
        private void DataPortal_Delete(SingleCriteria<ProductGroupMapping, int> criteria)
        {
            using (var cN = Database.GetConnectionManager())
            using (var cmd = cN.CreateCommand<ProductGroupMappingDeleteCommand>())
            {
                cmd.ProductGroupMappingId = criteria.Value;
                try
                {
                    cmd.ExecuteNonQuery();
                }
                catch (Devart.Data.SqlServer.SqlException ex)
                {
                    // SQL Server error 547 is a constraint conflict; it is turned into
                    // ReferenceIntegrityException so callers can tell that the mapping is still in
                    // use.
                    if (ex.Number.Equals(547))
                    {
                        throw new ReferenceIntegrityException();
                    }
                    throw;
                }

            }
        }

        /// <summary>
        /// This method is called when ever the users call DeleteSelf method of this object.
        /// The user cant indicate which primary key that is to be deleted so we have to use
        /// the primary key that we loast fetched.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            using (var cN = Database.GetConnectionManager())
            using (var cmd = cN.CreateCommand<ProductGroupMappingDeleteCommand>())
            {
                // Unlike the criteria delete, this path does not translate constraint errors, so a
                // mapping still in use surfaces the raw SQL exception.
                cmd.ProductGroupMappingId = ProductGroupMapId;
                cmd.ExecuteNonQuery();
            }
        }
        

        /*************************************************************
         *  Select                                                   *
         *************************************************************/

        /// <summary>
        /// This method handles fetch requests. The criteria objects handles the filter parameters (Primary keys) 
        /// for this object
        /// </summary>
        /// <param name="criteria"></param>
        private void DataPortal_Fetch(SingleCriteria<ProductGroupMapping, int> criteria)
        {
            // BypassPropertyChecks keeps the Required rule and authorization out of the load, so a
            // fetched name is taken as it is.
            using (BypassPropertyChecks)
            using (var cN = Database.GetConnectionManager())
            using (var cmd = cN.CreateCommand<ProductGroupMappingSelectCommand>())
            {                
                cmd.ProductGroupMappingId = criteria.Value ;
                using (var dr = cmd.ExecuteSafeReader())
                {
                    // The command returns two result sets: first the mapping row, then its
                    // entries. The result of Read is not checked, so an unknown id fails when the
                    // columns are read.
                    dr.Read();
                    ProductGroupMapId = dr.GetInt32(0);
                    Name = dr.GetString(1);
                    // Moves to the second result set before the collection reads it.
                    dr.NextResult();
                    LoadProperty(ItemsProperty, ProductGroupMapEntryCollection.Load(dr));
                }
            }
        }
        
        /*************************************************************
         *  Update                                                   *
         *************************************************************/

        /// <summary>
        /// This method is called whe an existing object will be updated into the database
        /// </summary>
        protected override void DataPortal_Update()
        {
            using (var cN = Database.GetConnectionManager())
            {
                using (var cmd = cN.CreateCommand<ProductGroupMappingUpdateCommand>())
                {
                    cmd.ProductGroupMappingId = ProductGroupMapId ;
                    cmd.ProductGroupName = Name;
                    cmd.ExecuteNonQuery();
                }
                // Children are saved after the update on the same connection manager, so entry
                // changes go through in the same save.
                FieldManager.UpdateChildren(this);
            }
        }


        /*************************************************************
         *  Insert                                                   *
         *************************************************************/

        /// <summary>
        /// This method is called whe a new object is going to be inserted into the databse
        /// </summary>
        protected override void DataPortal_Insert()
        {
            using (var cN = Database.GetConnectionManager())
            {
                using (var cmd = cN.CreateCommand<ProductGroupMappingInsertCommand>())
                {
                    cmd.ProductGroupName = Name;
                    cmd.ExecuteNonQuery();
                    // The new id comes back as an output value, and it must be set before
                    // UpdateChildren so the entries are saved with the new key.
                    ProductGroupMapId = cmd.ProductGroupMappingId;
                }
                FieldManager.UpdateChildren(this);
            }
        }

        /// <summary>
        /// This method is called create a new instense of the object before properties are loaded
        /// It is there fore only used to load default values
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            // A new mapping starts with one blank entry so the editor shows a row to fill in.
            Items.Add(ProductGroupMapEntry.CreateNew());
            base.DataPortal_Create();
        }
        #endregion DataAccess

        #region Static Factory methods

        public static void Delete(int productGroupMappingId)
        {
            try
            {
                DataPortal.Delete<ProductGroupMapping>(new SingleCriteria<ProductGroupMapping, int>(productGroupMappingId));
            }
            catch (DataPortalException ex)
            {
                // The data portal wraps server exceptions, so the inner business exception, such
                // as ReferenceIntegrityException, is rethrown for callers to catch.
                throw ex.BusinessException;
            }
        }

        public static ProductGroupMapping CreateNew()
        {
            return DataPortal.Create<ProductGroupMapping>();
        }

        public static ProductGroupMapping Load(int productGroupMappingId)
        {
            return DataPortal.Fetch<ProductGroupMapping>(new SingleCriteria<ProductGroupMapping, int>
                  (productGroupMappingId));
        }

        #endregion

        /// <summary>
        /// Falls back to the group's own display text when no entry matches, so the result is never
        /// null as long as that text is set. The first matching entry wins.
        /// </summary>
        public string GetValue(ArticleGroupRelation articleGroupId)
        {
            Contract.Ensures(Contract.Result<string>() != null);

            Guard.IsNotNull(articleGroupId);

            foreach (var value in Items)
            {
                if (value.ProductGroupId == articleGroupId.ArticleGroupId)
                {
                    return value.ExternalProductGroup;
                }
            }

            return articleGroupId.ProductGroup.Show;
        }

        public string GetValue(ArticleGroup articleGroup)
        {
            Contract.Ensures(Contract.Result<string>() != null);

            Guard.IsNotNull(articleGroup);
            foreach (var value in Items)
            {
                if (value.ProductGroupId == articleGroup.ArticleGroupId)
                {
                    return value.ExternalProductGroup;
                }
            }

            // The same fallback as the overload above, for a bare ArticleGroup.
            return articleGroup.Show;
        }
    }
}
