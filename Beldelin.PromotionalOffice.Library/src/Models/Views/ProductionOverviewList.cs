/*
 * Holds read-only production rows and the list that a production search fills. Search maps the
 * argument type to either the dialog command or the indent command, runs it through the CSLA data
 * portal and returns that command's Result. Inside the command, CreateFromSearch runs a SqlCommand
 * and builds one item per reader row through GetItem and FetchObject. The item getters pass their
 * property name to CanReadProperty before returning the field. The list is unlocked while it is
 * filled and locked again before it is handed out.
 */
using System;
using System.Security;

using Csla;
using Csla.Data;

using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.Library.Models.ProductionManagement;
using Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.Views
{
    [Serializable]
    public class ProductionOverviewItem : ReadOnlyBase<ProductionOverviewItem>
    {
        private long primaryId;
        /// <summary>
        /// SmartDate(true) makes an empty date count as the smallest date. This value stays only
        /// until FetchObject replaces it with the value from the row.
        /// </summary>
        private SmartDate dateCreation = new SmartDate(true);
        private int quantity;
        private int productionStateId;
        private string articleColorSizeName = string.Empty;
        private string articleName = string.Empty;
        private string productionReasonNumber = string.Empty;
        private int storageLocationId;
        private string storageLocationName = string.Empty;

        public long PrimaryId
        {
            get
            {
                CanReadProperty("PrimaryId");
                return primaryId;
            }
        }

        /// <summary>
        /// This returns the same field as PrimaryId, but it checks read rights under its own name,
        /// "ProductionId".
        /// </summary>
        public long ProductionId
        {
            get
            {
                CanReadProperty("ProductionId");
                return primaryId;
            }
        }

        public SmartDate DateCreation
        {
            get
            {
                CanReadProperty("DateCreation");
                return dateCreation;
            }
        }

        public int Quantity
        {
            get
            {
                CanReadProperty("Quantity");
                return quantity;
            }
        }

        public int ProductionStateId
        {
            get
            {
                CanReadProperty("ProductionStateId");
                return productionStateId;
            }
        }

        /// <summary>
        /// This is the same field as ProductionStateId, seen as an enum. For example, a stored id
        /// of 2 gives the ProductionStateEnum member whose value is 2, and an id with no member is
        /// returned without any check.
        /// </summary>
        public ProductionStateEnum ProductionState
        {
            get
            {
                CanReadProperty("ProductionState");
                return (ProductionStateEnum)productionStateId;
            }
        }

        public string ArticleColorSizeName
        {
            get
            {
                CanReadProperty("ArticleColorSizeName");
                return articleColorSizeName;
            }
        }

        public string ArticleName
        {
            get
            {
                CanReadProperty("ArticleName");
                return articleName;
            }
        }

        public string ProductionReasonNumber
        {
            get
            {
                CanReadProperty("ProductionReasonNumber");
                return productionReasonNumber;
            }
        }

        public int StorageLocationId
        {
            get
            {
                CanReadProperty("StorageLocationId");
                return storageLocationId;
            }
        }

        public string StorageLocationName
        {
            get
            {
                CanReadProperty("StorageLocationName");
                return storageLocationName;
            }
        }

        /// <summary>
        /// This goes through the PrimaryId getter rather than the field, so building the identity
        /// key also calls CanReadProperty("PrimaryId").
        /// </summary>
        protected override object GetIdValue()
        {
            return PrimaryId;
        }

        public static bool CanGetObject()
        {
            return true;
        }

        private ProductionOverviewItem()
        {
        }

        /// <summary>
        /// This loads the row the reader is already positioned on. The caller controls Read() and
        /// keeps ownership of the reader.
        /// </summary>
        internal static ProductionOverviewItem GetItem(SafeDataReader rd)
        {
            if (!CanGetObject()) throw new SecurityException("User not authorized to view a SupplierViewInfo");

            ProductionOverviewItem item = new ProductionOverviewItem();
            item.FetchObject(rd);
            return item;
        }

        /// <summary>
        /// Column lookup uses the ToString() of ProductionOverviewColumns members, so every member
        /// name must equal a column name in the query's result set. StateId is kept as a raw int
        /// here and only turned into the enum in the ProductionState getter.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            primaryId = dr.GetInt64(ProductionOverviewColumns.ProductionId.ToString());
            dateCreation = dr.GetSmartDate(ProductionOverviewColumns.DateCreation.ToString());
            quantity = dr.GetInt32(ProductionOverviewColumns.Quantity.ToString());
            productionStateId = dr.GetInt32(ProductionOverviewColumns.ProductionStateId.ToString());
            articleColorSizeName = dr.GetString(ProductionOverviewColumns.ArticleColorSizeName.ToString());
            articleName = dr.GetString(ProductionOverviewColumns.ArticleName.ToString());
            productionReasonNumber = dr.GetString(ProductionOverviewColumns.ProductionReasonNumber.ToString());
            storageLocationId = dr.GetInt32(ProductionOverviewColumns.StorageLocationId.ToString());
            storageLocationName = dr.GetString(ProductionOverviewColumns.StorageLocationName.ToString());
        }
    }

    /// <summary>
    /// Read-only collection of ProductionOverviewItem, built by a search command or by NewObject.
    /// </summary>
    [Serializable]
    public class ProductionOverviewList : ReadOnlyListBase<ProductionOverviewList, ProductionOverviewItem>
    {
        public static bool CanGetObject()
        {
            return true;
        }

        public static bool CanSearch()
        {
            return true;
        }

        private ProductionOverviewList()
        {
            // require use of factory methods
        }

        internal static ProductionOverviewList NewObject()
        {
            return new ProductionOverviewList();
        }

        /// <summary>
        /// This executes cm and drains the reader into the list. Events are off and read-only mode
        /// is lifted during the loop, then both are restored so that the returned list cannot be
        /// changed through Add.
        /// </summary>
        internal static ProductionOverviewList CreateFromSearch(SqlCommand cm)
        {
            ProductionOverviewList productionOverviewList = new ProductionOverviewList { IsReadOnly = false, RaiseListChangedEvents = false };

            using (SafeDataReader dataReader = new SafeDataReader(cm.ExecuteReader()))
            {
                while (dataReader.Read())
                {
                    productionOverviewList.Add(ProductionOverviewItem.GetItem(dataReader));
                }
            }
            productionOverviewList.RaiseListChangedEvents = true;
            productionOverviewList.IsReadOnly = true;
            return productionOverviewList;
        }

        /// <summary>
        /// This chooses a command by argument type. The two argument classes both derive only from
        /// ProductionSearchBaseArgument, so at most one of the branches matches.
        /// </summary>
        public static ProductionOverviewList Search(ProductionSearchBaseArgument myArgument)
        {
            if (!CanSearch()) throw new SecurityException("User not authorized to convert a Customer to a Supplier");

            ProductionSearchBaseCommand searchCommand = null;

            if (myArgument is ProductionSearchDialogArgument)
            {
                searchCommand = new ProductionSearchDialogCommand(myArgument as ProductionSearchDialogArgument);
            }

            if (myArgument is ProductionSearchIndentArgument)
            {
                searchCommand = new ProductionSearchIndentCommand(myArgument as ProductionSearchIndentArgument);
            }

            // This is reached for any other ProductionSearchBaseArgument subclass. A null argument
            // also ends here, with a NullReferenceException from GetType().
            if (searchCommand == null)
            {
                throw new NotImplementedException("No Search Defined for " + myArgument.GetType());
            }

            // The data portal may return a different instance than searchCommand, so the list is
            // taken from cmdResult.
            ProductionSearchBaseCommand cmdResult = DataPortal.Execute(searchCommand);

            return cmdResult.Result;
        }
    }
}
