namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    using Csla;
    using Csla.Core;
    using Csla.Rules;
    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.Common.RightsManagement;
    using Beldelin.PromotionalOffice.Common.Security;
    using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
    using Beldelin.PromotionalOffice.Library.Commands.Factories;
    using Beldelin.PromotionalOffice.Library.Commands.IndentManagement;
    using Beldelin.PromotionalOffice.Library.DialogModels;
    using Beldelin.PromotionalOffice.Library.DialogModels.ArticleInfoDialog;
    using Beldelin.PromotionalOffice.Library.Factories;
    using Beldelin.PromotionalOffice.Library.Factories.IndentFactories;
    using Beldelin.PromotionalOffice.Library.Helpers;
    using Beldelin.PromotionalOffice.Library.Helpers.Commands;
    using Beldelin.PromotionalOffice.Library.Interfaces;
    using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
    using Beldelin.PromotionalOffice.Library.Models.Base;
    using Beldelin.PromotionalOffice.Library.Models.Commands;
    using Beldelin.PromotionalOffice.Library.Models.Common;
    using Beldelin.PromotionalOffice.Library.Models.Criterias;
    using Beldelin.PromotionalOffice.Library.Models.Exceptions;
    using Beldelin.PromotionalOffice.Library.Models.FileManagement;
    using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
    using Beldelin.PromotionalOffice.Library.Models.SelectionLists;
    using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
    using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
    using Beldelin.PromotionalOffice.Library.Properties;
    using Beldelin.PromotionalOffice.Library.Translation;
    using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
    using Beldelin.PromotionalOffice.Module.Report;
    using Beldelin.PromotionalOffice.Module.Security;
    using Beldelin.PromotionalOffice.Module.Translator;
    using Beldelin.PromotionalOffice.Servicebus.Messages;
    using Beldelin.PromotionalOffice.ServiceBus;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// This class is used for Indent (Detail of Indent)
    /// </summary>
    [Serializable]
    [ReportType(ReportType.IndentEmailReport)]
    [ReportType(ReportType.Indent)]
    public class Indent : POTenderIndentBase<Indent>, ITreeNodeOwner, IOwner, IXmlTenderIndentCreator
    {
        #region PropertyInfo fields

        /// <summary>
        /// PropertyInfo field for FileSystem property.
        /// </summary>
        private static readonly PropertyInfo<IndentFileSystem> FileSystemProperty = RegisterProperty<IndentFileSystem>(p => p.FileSystem, "File System");

        /// <summary>
        /// PropertyInfo field for CalculationCorrectionBuyingPrice property.
        /// </summary>
        private static readonly PropertyInfo<decimal> CalculationCorrectionBuyingPriceProperty = RegisterProperty<decimal>(p => p.CalculationCorrectionBuyingPrice);

        /// <summary>
        /// PropertyInfo field for CalculationCorrectionSellingPrice property.
        /// </summary>
        private static readonly PropertyInfo<decimal> CalculationCorrectionSellingPriceProperty = RegisterProperty<decimal>(p => p.CalculationCorrectionSellingPrice);

        /// <summary>
        /// PropertyInfo field for CalculatedSellingPrice property.
        /// </summary>
        private static readonly PropertyInfo<decimal> CalculatedSellingPriceProperty = RegisterProperty<decimal>(p => p.CalculatedSellingPrice);

        /// <summary>
        /// PropertyInfo field for IndentPaymentModes property.
        /// </summary>
        private static readonly PropertyInfo<IndentPaymentModeList> IndentPaymentModesProperty = RegisterProperty<IndentPaymentModeList>(p => p.IndentPaymentModes);

        /// <summary>
        /// PropertyInfo field for CalculatedNumberOfPackages property.
        /// </summary>
        private static readonly PropertyInfo<long> CalculatedNumberOfPackagesProperty = RegisterProperty<long>(p => p.CalculatedNumberOfPackages);

        /// <summary>
        /// PropertyInfo field for CalculatedTotalWeight property.
        /// </summary>
        private static readonly PropertyInfo<long> CalculatedTotalWeightProperty = RegisterProperty<long>(p => p.CalculatedTotalWeight);

        /// <summary>
        /// PropertyInfo field for CalculatedTotalVolume property.
        /// </summary>
        private static readonly PropertyInfo<long> CalculatedTotalVolumeProperty = RegisterProperty<long>(p => p.CalculatedTotalVolume);

        /// <summary>
        /// PropertyInfo field for FirstCreatorFirstName property.
        /// </summary>
        private static readonly PropertyInfo<string> FirstCreatorFirstNameProperty = RegisterProperty<string>(p => p.FirstCreatorFirstName);

        /// <summary>
        /// PropertyInfo field for FirstCreatorLastName property.
        /// </summary>
        private static readonly PropertyInfo<string> FirstCreatorLastNameProperty = RegisterProperty<string>(p => p.FirstCreatorLastName);

        /// <summary>
        /// PropertyInfo field for IndentAssignedCustomEvents property.
        /// </summary>
        private static readonly PropertyInfo<IndentAssignedCustomEventList> IndentAssignedCustomEventsProperty = RegisterProperty<IndentAssignedCustomEventList>(p => p.IndentAssignedCustomEvents, RelationshipTypes.Child);

        /// <summary>
        /// PropertyInfo field for PriceGroups property.
        /// </summary>
        private static readonly PropertyInfo<AssignedPriceGroupSignList> PriceGroupsProperty = RegisterProperty<AssignedPriceGroupSignList>(p => p.PriceGroups, RelationshipTypes.Child);

        /// <summary>
        /// PropertyInfo field for DepositBlocked property.
        /// </summary>
        private static readonly PropertyInfo<bool?> DepositBlockedProperty = RegisterProperty<bool?>(p => p.DepositBlocked);

        /// <summary>
        /// PropertyInfo field for DepositManualUnblocked property.
        /// </summary>
        private static readonly PropertyInfo<bool> DepositManualUnblockedProperty = RegisterProperty<bool>(p => p.DepositManualUnblocked);

        /// <summary>
        /// PropertyInfo field for IndentNumberPrefix property.
        /// </summary>
        private static readonly PropertyInfo<string> IndentNumberPrefixProperty = RegisterProperty<string>(p => p.IndentNumberPrefix);

        /// <summary>
        /// PropertyInfo field for IndentNumber property.
        /// </summary>
        private static readonly PropertyInfo<long> IndentNumberProperty = RegisterProperty<long>(p => p.IndentNumber);

        /// <summary>
        /// PropertyInfo field for IndentNumberSuffix property.
        /// </summary>
        private static readonly PropertyInfo<string> IndentNumberSuffixProperty = RegisterProperty<string>(p => p.IndentNumberSuffix);

        /// <summary>
        /// PropertyInfo field for IndentGeneralStatusId property.
        /// </summary>
        private static readonly PropertyInfo<long> IndentGeneralStatusIdProperty = RegisterProperty<long>(p => p.IndentGeneralStatusId);

        /// <summary>
        /// PropertyInfo field for StorageLocationId property.
        /// </summary>
        private static readonly PropertyInfo<int> StorageLocationIdProperty = RegisterProperty<int>(p => p.StorageLocationId);

        /// <summary>
        /// PropertyInfo field for IndentPositions property.
        /// </summary>
        private static readonly PropertyInfo<IndentPositionList> IndentPositionsProperty = RegisterProperty<IndentPositionList>(p => p.IndentPositions, RelationshipTypes.Child);

        /// <summary>
        /// PropertyInfo field for IndentArticleGroups property.
        /// </summary>
        private static readonly PropertyInfo<IndentArticleGroupList> IndentArticleGroupsProperty = RegisterProperty<IndentArticleGroupList>(p => p.IndentArticleGroups, RelationshipTypes.Child);

        /// <summary>
        /// PropertyInfo field for IndentBranches property.
        /// </summary>
        private static readonly PropertyInfo<IndentBranchList> IndentBranchesProperty = RegisterProperty<IndentBranchList>(p => p.IndentBranches, RelationshipTypes.Child);

        /// <summary>
        /// PropertyInfo field for IndentSigns property.
        /// </summary>
        private static readonly PropertyInfo<IndentSignList> IndentSignsProperty = RegisterProperty<IndentSignList>(p => p.IndentSigns, RelationshipTypes.Child);

        /// <summary>
        /// PropertyInfo field for IndentDiscounts property.
        /// </summary>
        private static readonly PropertyInfo<IndentDiscountList> IndentDiscountsProperty = RegisterProperty<IndentDiscountList>(p => p.IndentDiscounts, RelationshipTypes.Child);

        /// <summary>
        /// PropertyInfo field for IndentCategoriesId property.
        /// </summary>
        private static readonly PropertyInfo<int> IndentCategoriesIdProperty = RegisterProperty<int>(p => p.IndentCategoriesId);

        /// <summary>
        /// PropertyInfo field for AllowAddIndentPosition property.
        /// </summary>
        private static readonly PropertyInfo<bool> AllowAddIndentPositionProperty = RegisterProperty<bool>(p => p.AllowAddIndentPosition);

        /// <summary>
        /// PropertyInfo field for IndentOrderPositionStateId property.
        /// </summary>
        private static readonly PropertyInfo<int> IndentOrderPositionStateIdProperty = RegisterProperty<int>(p => p.IndentOrderPositionStateId);

        /// <summary>
        /// PropertyInfo field for IndentDeliveryPositionStateId property.
        /// </summary>
        private static readonly PropertyInfo<int> IndentDeliveryPositionStateIdProperty = RegisterProperty<int>(p => p.IndentDeliveryPositionStateId);

        /// <summary>
        /// PropertyInfo field for IndentDeliveredPositionStateId property.
        /// </summary>
        private static readonly PropertyInfo<int> IndentDeliveredPositionStateIdProperty = RegisterProperty<int>(p => p.IndentDeliveredPositionStateId);

        /// <summary>
        /// PropertyInfo field for IndentCalculatedPositionStateId property.
        /// </summary>
        private static readonly PropertyInfo<int> IndentCalculatedPositionStateIdProperty = RegisterProperty<int>(p => p.IndentCalculatedPositionStateId);

        /// <summary>
        /// PropertyInfo field for AllowChangeCustomer property.
        /// </summary>
        private static readonly PropertyInfo<bool> AllowChangeCustomerProperty = RegisterProperty<bool>(p => p.AllowChangeCustomer);

        /// <summary>
        /// PropertyInfo field for Links property.
        /// </summary>
        private static readonly PropertyInfo<LinkList> LinksProperty = RegisterProperty<LinkList>(p => p.Links, RelationshipTypes.Child);

        /// <summary>
        /// PropertyInfo field for IndentAdministrativeUserId property.
        /// </summary>
        private static readonly PropertyInfo<long?> IndentAdministrativeUserIdProperty = RegisterProperty<long?>(p => p.IndentAdministrativeUserId);

        #endregion

        #region Fields

        /// <summary>
        /// Credit the customer has already used. It is taken from the customer on copy, conversion
        /// and SetNewCustomer, from column 73 on fetch, or set through SetCustomerCreditUsed.
        /// CustomerCreditLeft subtracts it from CustomerCreditTotal, and CheckCreditLimitRule uses
        /// that result. It is a plain field and not a registered property, so changing it raises no
        /// PropertyChanged and reruns no rule.
        /// </summary>
        private decimal customerCreditUsed;
        /// <summary>
        /// Read from the DefaultValues settings in both DataPortal_Create and PostFetch. While it
        /// is true, CheckCreditLimitRule returns at once and never adds an error.
        /// </summary>
        private bool _allowExceedCreditLine;
        /// <summary>
        /// Starts false. Only ActivateDiamantPaymentModeValidationIfNeeded sets it to true, and
        /// CheckPaymentModesRule checks nothing while it stays false.
        /// </summary>
        private bool _useDiamantPaymentModeValidation;
        /// <summary>
        /// Tenders whose events are updated when this indent is saved. AddTenderToChangeEventsId
        /// adds to it, FetchChildren replaces it from its own result set, and UpdateChildren writes
        /// it before the managed children. It is not a managed child property, so it has to be
        /// written explicitly.
        /// </summary>
        private TenderToChangeIndentList tenderToChangeEvents = TenderToChangeIndentList.NewTenderToChangeIndentList();
        /// <summary>
        /// Backing store for CustomerContactPersonList, whose getter calls
        /// GetCustomerActualInformations while this is null. Dispose disposes it.
        /// </summary>
        private ContactPersonList customerContactPersonList;
        /// <summary>
        /// File-system id read from column 54. PostFetch loads FileSystem only when this is not
        /// Guid.Empty, so an indent without one keeps FileSystem unset.
        /// </summary>
        private Guid fileSystemId;
        /// <summary>
        /// Read from the IndentSettings settings. PostFetch copies it onto every loaded position,
        /// and AddNewIndentPosition copies it onto each new position.
        /// </summary>
        private bool _orderingStockArticlesAllowed;
        /// <summary>
        /// Guard against re-entry into IndentPositions_ListChanged. That method sets properties and
        /// adds custom events, and these raise child-changed notifications that would call it
        /// again.
        /// </summary>
        private bool indentPositionsListChangedRunning;
        /// <summary>
        /// Makes the managed clean-up in Dispose run only once, even if Dispose is called again.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Counts runs of GetCustomerActualInformations. With newCheck false, any run after the
        /// first returns at once. SetNewCustomer sets it back to 0 so that a new customer is
        /// processed.
        /// </summary>
        private int callCounterGetCustomerActualInformations;
        /// <summary>
        /// Read from column 53 and exposed only through the read-only HasSuccessor property.
        /// </summary>
        private bool hasSuccessor;
        /// <summary>
        /// Per-position manager data. IndentManager.CreateNew builds it for new, copied or
        /// converted indents, and IndentManager.Fetch builds it for loaded ones.
        /// CheckPurchaseOrderQuantityAndMinimumPurchaseOrderQuantity reads it, it is rebound after
        /// positions are added, it is saved in PostInsert and PostUpdate, and Dispose sets it to
        /// null.
        /// </summary>
        private IndentManager manager;

        #endregion

        #region Persistenz

        /// <summary>
        /// Creates a new Indent object.
        /// </summary>
        /// <returns></returns>
        public static Indent NewObject()
        {
            // NewIndent builds the object with the current user as creator. Every public factory
            // that returns an indent calls RebindToIndent before returning, so the caller gets a
            // manager bound to this instance.
            var retval = NewIndent();
            retval.manager.RebindToIndent();
            return retval;
        }

        /// <summary>
        /// Searching the Indent for the indentId.
        /// </summary>
        /// <param name="primaryId">PrimaryId of Indent</param>
        /// <returns>Indent</returns>
        public static Indent GetByPrimaryId(long primaryId)
        {
            // A fetched indent also gets its manager rebound before it is returned, in the same
            // way as NewObject.
            var retval = POSwitchBase<Indent>.GetByPrimaryId(primaryId);
            retval.manager.RebindToIndent();
            return retval;
        }

        /// <summary>
        /// Creates a new Indent object with the given or the current user as creator.
        /// </summary>
        /// <returns>New Indent</returns>
        public static Indent NewIndent(IPromotionalOfficeIdentity creator = null)
        {
            // Only CreatorId and the creator's first and last names are set here. The FirstCreator
            // names stay empty until a fetch or Copy sets them.
            var retval = POSwitchBase<Indent>.NewObject(false);
            // When no creator is passed, the logged-in principal becomes the creator.
            if (creator == null)
                creator = PromotionalOfficePrincipalBase.User;
            retval.CreatorId = creator.Id;
            retval.CreatorFirstName = creator.FirstName;
            retval.CreatorLastName = creator.LastName;

            return retval;
        }

        /// <summary>
        ///  Deletes the Indent via its indentId.
        /// </summary>
        /// <param name="indentId"> indentId </param>
        public static void DeleteIndent(long indentId)
        {
            // DataPortal wraps server-side exceptions. Rethrowing BusinessException gives callers
            // the original exception instead, for example the NotDeleteableException thrown by
            // PrepareDelete.
            try
            {
                // The delete goes through the DataPortal with IndentDeleteCriteria. PrepareDelete
                // loads the indent again to check IsDeletable before the delete command is built.
                DataPortal.Delete<Indent>(new IndentDeleteCriteria(indentId));
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Copies an Indent and reinitialise the neccesary properties
        /// </summary>
        /// <param name="originalIndentId">Original indent</param>
        /// <returns>Copyied Indent</returns>
        public static Indent Copy(long originalIndentId)
        {
            // The copy starts from the id that GetActiveIndentId returns for the given id, and
            // that id can differ from originalIndentId.
            long activeIndentId = GetActiveIndentId(originalIndentId);
            Indent retval = GetByPrimaryId(activeIndentId);
            // Records the loaded indent as the convert source. It must run before PrimaryId is set
            // to 0 two lines below, because it reads IndentId, which returns PrimaryId.
            retval.SetConvertData(retval.IndentId, PrimaryReferenceType.Indent);

            // The copy keeps no file system, row id, number or calculation corrections.
            // IndentNumber 0 makes PrepareInsert skip the timestamp check, which runs only for
            // numbered indents, and makes IndentNumberFull show the preview text.
            retval.FileSystem = null;
            retval.PrimaryId = 0;
            retval.IndentNumber = 0;
            retval.CalculatedSellingPrice = 0;
            retval.CalculationCorrectionBuyingPrice = 0;
            retval.CalculationCorrectionSellingPrice = 0;
            retval.IsClosed = false;
            // MarkNew makes CSLA run DataPortal_Insert instead of DataPortal_Update when the copy
            // is saved.
            retval.MarkNew();
            // The loaded custom events are replaced by a fresh list built from the category. The
            // loop further down then adds the events for each position.
            retval.LoadProperty(IndentAssignedCustomEventsProperty, IndentAssignedCustomEventList.CreateFromIndentCustomEvents(retval.IndentCategoriesId));
            // These are the state ids 3, 6, 9 and 12. It is the first combination that IsDeletable
            // and AllowChangeCustomer accept, and order state 3 also lets the StorageLocationId
            // setter take new values.
            retval.IndentOrderPositionStateId = 3;
            retval.IndentDeliveryPositionStateId = 6;
            retval.IndentDeliveredPositionStateId = 9;
            retval.IndentCalculatedPositionStateId = 12;

            // Credit values come from the customer as it is now, not from the loaded indent, so
            // CheckCreditLimitRule judges the copy against the current credit.
            var customer = Customer.GetCustomer(retval.CustomerId);
            retval.customerCreditUsed = customer.CreditUsed;
            retval.CustomerCreditTotal = (decimal)customer.CreditTotal;

            // Child notifications are off while positions are prepared. Otherwise each change
            // would run IndentPositions_ListChanged, with its price recalculation, MarkAsNew and
            // creator overwrite, once per change.
            retval.SuppressChildChangedEvents = true;
            retval.IndentPositions.SetPositionDataForCopy();
            // Custom events for each position are added by hand here, because the suppressed
            // notifications never reach the item-added branch of IndentPositions_ListChanged.
            foreach (IndentPosition position in retval.IndentPositions)
                retval.AddEventsForPosition(position);
            retval.SuppressChildChangedEvents = false;

            // The address, payment modes and links are marked new so that on save they are
            // inserted under the new indent id, instead of updating the rows that belong to the
            // source indent.
            retval.TenderIndentAddress.MarkAsNew();
            // General status 0 resets HasBeenPrinted, which is true only for status 2.
            retval.IndentGeneralStatusId = 0;
            foreach (IndentPaymentMode paymentMode in retval.IndentPaymentModes)
                paymentMode.MarkAsNew();
            foreach (LinkItem linkItem in retval.Links)
                linkItem.MarkAsNew();

            // The current user becomes both the creator and the first creator of the copy.
            var userIdentity = PromotionalOfficePrincipalBase.User;

            retval.CreatorId = userIdentity.Id;
            retval.CreatorFirstName = userIdentity.FirstName;
            retval.FirstCreatorFirstName = userIdentity.FirstName;
            retval.CreatorLastName = userIdentity.LastName;
            retval.FirstCreatorLastName = userIdentity.LastName;

            // A new manager replaces the one that GetByPrimaryId fetched and rebound for the
            // source indent.
            retval.manager = IndentManager.CreateNew(retval);
            // The rules run once, after every value of the copy is set.
            retval.BusinessRules.CheckRules();
            return retval;
        }

        /// <summary>
        /// Combine values of the indents.
        /// All customers has to equal and all other values are from the first indent of the list.
        /// </summary>
        /// <param name="originalIndentIds">The indent ids of the indents to combine</param>
        /// <returns>new indent</returns>
        /// <remarks>All indent positions are copied and changed.</remarks>
        public static Indent CombineIndents(long[] originalIndentIds)
        {
            // The combination starts from NewObject, so the defaults from DataPortal_Create are in
            // place (category, payment modes, storage location, number range) before positions are
            // added.
            var retval = NewObject();
            long firstCustomerId = 0;
            // The sales-tax list is loaded once. For each copied position, sub-article and
            // betterment, SaleTaxId is looked up in it; when the id is not found, the copied
            // percentage stays.
            var saleTaxItems = SalesTaxList.GetList();
            foreach (long indentId in originalIndentIds)
            {
                var indent = GetByPrimaryId(indentId);
                // The first indent supplies the customer and the storage location. A later indent
                // with another CustomerId makes the whole combination fail with
                // NotSupportedException.
                if (firstCustomerId == 0)
                {
                    firstCustomerId = indent.CustomerId;
                    retval.StorageLocationId = indent.StorageLocationId;
                }
                else if (firstCustomerId != indent.CustomerId)
                {
                    throw new NotSupportedException("CustomersNotEqal");
                }

                // The map from old to new position ids is built again for each source indent, so
                // BelongsToPosition links are rewritten only from the positions of that one
                // source.
                var OriginalPositionToNewPositionIds = new Dictionary<long, long>();

                // positions
                foreach (IndentPosition position in indent.IndentPositions)
                {
                    IndentPosition newPosition = IndentPosition.NewIndentPosition();
                    newPosition.CopyContent(position, newPosition);
                    // CreateUniqueId gives the copy an id of its own, and the map records that id
                    // against the source position id further down.
                    newPosition.CreateUniqueId();

                    newPosition.BelongsToPosition = position.BelongsToPosition;
                    // Positions are numbered in the order they are added. For example, combining
                    // indents with 3 and 2 positions gives sort numbers 1 to 5. Sub-articles live
                    // in IndentSubArticles and do not count.
                    newPosition.SortNumber = retval.IndentPositions.Count + 1;

                    // Delivery dates that fall today or earlier are moved to today, so the
                    // combined indent holds no dates in the past.
                    if (newPosition.EarlyDeliveryDate <= DateTime.Today)
                        newPosition.EarlyDeliveryDate = DateTime.Today;
                    if (newPosition.LatestDeliveryDate <= DateTime.Today)
                        newPosition.LatestDeliveryDate = DateTime.Today;

                    // Temporary positions lose their article links. ProcessTempPositions then sees
                    // ArticleId 0 and creates a new article on save, so the source's temporary
                    // article is not reused.
                    if (newPosition.IsTemp)
                    {
                        newPosition.ArticleId = 0;
                        newPosition.LinkArticleColorSizeId = 0;
                    }

                    decimal salePercent;
                    if (saleTaxItems.TryGetValue(newPosition.SaleTaxId, out salePercent))
                        newPosition.SalePercent = salePercent;

                    // Sub-articles and betterments are copied into the new position with PrimaryId
                    // 0, so they are saved as new rows.
                    foreach (IndentPosition subPosition in position.IndentSubArticles)
                    {
                        IndentPosition newSubPosition = newPosition.IndentSubArticles.AddNew();
                        newSubPosition.CopyContent(subPosition, newSubPosition);
                        newSubPosition.PrimaryId = 0;
                        if (saleTaxItems.TryGetValue(newSubPosition.SaleTaxId, out salePercent))
                            newSubPosition.SalePercent = salePercent;
                    }
                    foreach (IndentBetterment betterment in position.IndentBetterments)
                    {
                        IndentBetterment newBetterment = newPosition.IndentBetterments.AddNew();
                        newBetterment.CopyContent(betterment, newBetterment);
                        newBetterment.PrimaryId = 0;
                        if (saleTaxItems.TryGetValue(newBetterment.SaleTaxId, out salePercent))
                            newBetterment.SalePercent = salePercent;
                    }

                    // ContainsKey keeps the first mapping when two source positions share a
                    // PrimaryId, which avoids the exception Dictionary.Add would throw for a
                    // duplicate key.
                    if (!OriginalPositionToNewPositionIds.ContainsKey(position.PrimaryId))
                        OriginalPositionToNewPositionIds.Add(position.PrimaryId, newPosition.PrimaryId);

                    retval.IndentPositions.Add(newPosition);
                }

                // Change belongs to id of positions on new indent
                foreach (IndentPosition position in retval.IndentPositions)
                {
                    // Only BelongsToPosition values found as keys in the current source's map are
                    // rewritten. Values of 0 and ids not in the map stay as they are.
                    if (position.BelongsToPosition != 0 && OriginalPositionToNewPositionIds.ContainsKey(position.BelongsToPosition))
                        position.BelongsToPosition = OriginalPositionToNewPositionIds[position.BelongsToPosition];
                }

                // link items
                foreach (LinkItem linkItem in indent.Links)
                {
                    // The source indent's own LinkItem objects are marked new and added to the
                    // combined indent's list.
                    linkItem.MarkAsNew();
                    retval.Links.Add(linkItem);
                }
            }

            // The customer is set after the positions exist because SetNewCustomer pushes
            // CustomerId and price-group ids into IndentPositions. The new indent has state ids 1,
            // 1, 1, 1, so AllowChangeCustomer lets the call through.
            retval.SetCustomer(firstCustomerId);
            retval.IndentNumber = 0;

            // MarkNew is called again after SetCustomer so that the combined indent is certainly
            // saved as an insert.
            retval.MarkNew();
            retval.CalculateSellingPrice();
            // The manager is created only now, so it covers every copied position.
            retval.manager = IndentManager.CreateNew(retval);

            foreach (IndentPosition indentPosition in retval.IndentPositions)
            {
                // Each position's rules are checked before the indent's own rules, which include a
                // rule over the whole position list.
                indentPosition.CheckValidationRules();
            }
            retval.BusinessRules.CheckRules();
            return retval;
        }

        /// <summary>
        /// Opens (copy) indent by an indentId.
        /// </summary>
        /// <param name="indentId">IndentId</param>
        public static void OpenIndent(long indentId)
        {
            OpenIndentCommand.Execute(indentId);
        }

        /// <summary>
        /// Converts the Tender to Indent.
        /// </summary>
        /// <param name="tenderIdList">Tender Ids</param>
        /// <returns> Model Indent</returns>
        public static Indent ConvertTenderToIndent(List<long> tenderIdList)
        {
            // An empty list fails at once, before any indent or tender is loaded.
            if (tenderIdList.Count == 0)
            {
                throw new InvalidOperationException("NoTendersSelected");
            }

            Tender tender;

            Indent retval = NewObject();

            // A company right looked up by a fixed key decides whether expired tenders may still
            // be converted.
            IAuthorizationService authorizationService = DefaultApplicationContext.Current.GetService<IAuthorizationService>();
            bool allowConvertExpiredTendersAddMargin = authorizationService.IsAllowedToExecute("2F894C46-7997-427F-9CD9-7972E70460E4");

            // With one tender, expiry comes from tender.IsExpired. With several, a tender counts
            // as expired only when ValidUpToDateTime is set and falls before today, so a tender
            // without a date always passes.
            if (tenderIdList.Count == 1)
            {
                // GetLatestTender loads the latest tender for the id, and an invalid tender stops
                // the conversion with InvalidDataException.
                tender = Tender.GetLatestTender(tenderIdList[0]);
                if (!tender.IsValid)
                {
                    throw new System.IO.InvalidDataException("TenderNotValidForConvertion");
                }

                if (tender.IsExpired)
                    if (!allowConvertExpiredTendersAddMargin)
                        throw new System.IO.InvalidDataException("TenderExpiredMessageOnConvert");

                ConvertTenderToIndent(tender, retval);

            }
            else
            {
                // All tenders go into the same indent. Header values assigned in the helper, such
                // as the delivery term, number prefix and payment modes, are overwritten by each
                // tender in turn, so the last tender's values remain.
                foreach (long id in tenderIdList)
                {
                    tender = Tender.GetLatestTender(id);
                    if (!tender.IsValid)
                    {
                        throw new System.IO.InvalidDataException("TenderNotValidForConvertion");
                    }

                    if (tender.ValidUpToDateTime != null)
                    {
                        if (tender.ValidUpToDateTime.Value < DateTime.Today)
                        {
                            if (!allowConvertExpiredTendersAddMargin)
                            {
                                throw new System.IO.InvalidDataException("TenderExpiredMessageOnConvert");
                            }
                        }
                    }

                    ConvertTenderToIndent(tender, retval);
                }
            }
            return retval;
        }

        /// <summary>
        /// Converts a tender to an indent.
        /// </summary>
        /// <param name="tender">The tender to convert</param>
        ///  <param name="result">The Indent to convert into</param>
        private static void ConvertTenderToIndent(Tender tender, Indent result)
        {
            // The tender's content is copied first. Resetting PrimaryId and FileSystem then makes
            // the indent a new row with no link to the tender's files.
            result.CopyContent(tender, result);
            result.ResetPrimaryIdAndFileSystem();

            // Credit values come from the tender's customer as it is now.
            Customer customer = Customer.GetCustomer(tender.CustomerId);
            result.customerCreditUsed = customer.CreditUsed;
            result.CustomerCreditTotal = (decimal)customer.CreditTotal;

            result.DeliveryTermId = tender.DeliveryTermId;
            result.DispatchTypeId = tender.DispatchTypeId;
            result.CustomerText = tender.CustomerText;
            result.IndentNumberPrefix = tender.TenderNumberPrefix;
            result.IndentNumberSuffix = tender.TenderNumberSuffix;
            // The tender id is queued in tenderToChangeEvents, and UpdateChildren writes that list
            // when the indent is saved.
            result.AddTenderToChangeEventsId(tender.TenderId);

            var saleTaxItems = SalesTaxList.GetList();
            var OriginalPositionToNewPositionIds = new Dictionary<long, long>();
            foreach (TenderPosition position in tender.TenderPositions)
            {
                // These edits change the tender's own position objects in place. Temporary
                // positions lose their article ids so that ProcessTempPositions creates a fresh
                // article on save.
                if (position.IsTemp)
                {
                    position.ArticleId = 0;
                    position.LinkArticleColorSizeId = 0;
                }

                decimal salePercent;
                // Tax percentages are refreshed from the current sales-tax list for the position,
                // its sub-articles and its betterments. Ids not found keep their percentage.
                if (saleTaxItems.TryGetValue(position.SaleTaxId, out salePercent))
                    position.SalePercent = salePercent;
                foreach (TenderPosition subPosition in position.TenderSubArticles)
                {
                    if (saleTaxItems.TryGetValue(subPosition.SaleTaxId, out salePercent))
                        subPosition.SalePercent = salePercent;
                }
                foreach (TenderBetterment betterment in position.TenderBetterments)
                {
                    if (saleTaxItems.TryGetValue(betterment.SaleTaxId, out salePercent))
                        betterment.SalePercent = salePercent;
                }

                // Adding a tender position returns the new indent position, whose PrimaryId is
                // stored against the tender position's PrimaryId for the link rewrite below.
                var newPosition = result.IndentPositions.Add(position);
                if (!OriginalPositionToNewPositionIds.ContainsKey(position.PrimaryId))
                {
                    OriginalPositionToNewPositionIds.Add(position.PrimaryId, newPosition.PrimaryId);
                }
            }

            // Change belongs to id of positions
            foreach (IndentPosition indentPosition in result.IndentPositions)
            {
                // BelongsToPosition values that name a tender position of this tender are changed
                // to the matching indent position id. All other values stay.
                if (indentPosition.BelongsToPosition != 0 && OriginalPositionToNewPositionIds.ContainsKey(indentPosition.BelongsToPosition))
                    indentPosition.BelongsToPosition = OriginalPositionToNewPositionIds[indentPosition.BelongsToPosition];
            }

            // MarkNew runs before the rules and before the manager is created, so the result is
            // saved as an insert.
            result.MarkNew();
            result.BusinessRules.CheckRules();
            result.manager = IndentManager.CreateNew(result);

            // Selling and buying prices are recalculated from all positions collected so far.
            result.CalculateSellingPrice();
            result.CalculateBuyingPrice();

            // CreateRootIds must run before the production-article prices, because those prices
            // add up the positions whose RootId points at the production article.
            result.CreateRootIds();
            result.CalculateProductionArticlePricesForMarginCalculation(false);

            // Existing payment modes are cleared first, so neither the defaults from
            // DataPortal_Create nor the modes of an earlier tender remain.
            result.IndentPaymentModes.Clear();
            foreach (TenderPaymentMode item in tender.TenderPaymentModes)
            {
                result.IndentPaymentModes.Add(IndentPaymentMode.CreateNewObject(item));
            }

            // Raises the change notification for the computed AllowAddIndentPosition, which
            // depends on CustomerId and StorageLocationId.
            result.UpdateAllowAddIndentPosition();
        }

        /// <summary>
        /// Create an indent from the selected tender.
        /// </summary>
        /// <param name="tenderId">The tender to use</param>
        /// <returns>Indent</returns>
        public static Indent CreateSampleFromTender(long tenderId)
        {
            // The tender is loaded by its primary id, not through GetLatestTender, and unlike
            // ConvertTenderToIndent no validity or expiry check runs.
            Indent retval = NewObject();
            Tender tender = POSwitchBase<Tender>.GetByPrimaryId(tenderId);
            ConvertTenderToIndent(tender, retval);
            // The sample gets category 2. Each position loses its betterments and gets quantity 1
            // in the position's existing unit.
            retval.IndentCategoriesId = 2;
            foreach (IndentPosition position in retval.IndentPositions)
            {
                position.IndentBetterments.Clear();
                position.Quantity = new Quantity(1, position.Quantity.Unit);
            }
            return retval;
        }

        /// <summary>
        /// Refresh all states from an indent.
        /// </summary>
        /// <param name="indentId">The id of the indent</param>
        public static void RefreshAllStatesFromIndent(long indentId)
        {
            IndentStateCalculator.UpdateIndentStateWithPositions(indentId);
        }

        /// <summary>
        /// Get a list of indents by an array of indentIds
        /// CAUTION: The result list can have less items than indentIds
        /// Items do not exist in the database are not in the result list
        /// </summary>
        /// <param name="indentIds">An array of indentIds</param>
        /// <returns>A List of indents</returns>
        public static IList<Indent> GetIndentListByPrimaryIds(long[] indentIds)
        {
            // GetIndentsByIndentIdsCommand runs the query. Ids without a matching row simply give
            // no entry.
            var result = new List<Indent>();

            var command = new GetIndentsByIndentIdsCommand(indentIds);
            // DataPortal.Execute returns the executed command object, so its result is read from
            // the returned instance.
            command = DataPortal.Execute(command);
            foreach (var indent in command.IndentList)
            {
                result.Add(indent);
            }

            return result;
        }

        #endregion

        #region Validation Rules

        /// <summary>
        /// Custom validation rules.
        /// </summary>
        protected override void AddCustomRules()
        {
            // The base rules are added first, then the indent-specific rules.
            base.AddCustomRules();

            // StorageLocationId and IndentCategoriesId must not be 0. NotEmptyGuidRule below does
            // the same for NumberRangeId.
            BusinessRules.AddRule(new NotZeroRule(StorageLocationIdProperty, "PleaseSelectAStorageLocation"));

            BusinessRules.AddRule(new NotZeroRule(IndentCategoriesIdProperty, "PleaseSelectAIndentCategorie"));

            // The limit of 30 characters matches the VarChar(30) parameters that PrepareInsert
            // builds for the prefix and suffix.
            BusinessRules.AddRule(new POMaxLength(IndentNumberPrefixProperty, 30));
            BusinessRules.AddRule(new POMaxLength(IndentNumberSuffixProperty, 30));


            // The position rule is tied to IndentPositionsProperty, so it runs again whenever
            // IndentPositions_ListChanged calls PropertyHasChanged for that property.
            BusinessRules.AddRule(new CheckIndentPositionsRule(IndentPositionsProperty));

            // The credit check is tied to SellingPriceProperty, so it runs again whenever
            // CalculateSellingPrice sets a new selling price.
            BusinessRules.AddRule(new CheckCreditLimitRule(SellingPriceProperty));

            // The payment-mode rule runs again when OnChildChanged reports a change in
            // IndentPaymentModes.
            BusinessRules.AddRule(new CheckPaymentModesRule(IndentPaymentModesProperty));

            BusinessRules.AddRule(new NotEmptyGuidRule(NumberRangeIdProperty, "PleaseSelectANumberRange"));
        }

        /// <summary>
        /// A CSLA rule whose only input is the position list. It hands the work to
        /// CheckPurchaseOrderQuantityAndMinimumPurchaseOrderQuantity.
        /// </summary>
        private class CheckIndentPositionsRule : BusinessRule
        {
            public CheckIndentPositionsRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                // If the target is not an Indent, the rule adds no result.
                var indent = context.Target as Indent;

                if (indent == null)
                    return;

                // The helper's return value is not used; it reports through AddErrorResult or
                // AddWarningResult on the context.
                CheckPurchaseOrderQuantityAndMinimumPurchaseOrderQuantity(indent, context);
            }

        }

        /// <summary>
        /// Sums, per article and direct-dispatch flag, the quantity that still has to be ordered.
        /// It then checks each sum against the minimum purchase quantity and against the purchase
        /// base quantity, and reports every failing article in one message.
        /// </summary>
        private static bool CheckPurchaseOrderQuantityAndMinimumPurchaseOrderQuantity(Indent indent, RuleContext context)
        {
            // Deleted or closed indents are not checked at all.
            if (indent.IsDeleted || indent.IsClosed)
                return true;

            // Collects one QuantityCheckHelper for each article and direct-dispatch combination.
            var positionCollection = new Dictionary<string, QuantityCheckHelper>();
            foreach (var position in indent.IndentPositions)
            {
                // Positions without a quantity, production articles, expenses and positions the
                // manager holds no data for are left out of the check.
                if (position.Quantity == null || position.IsProductionArticle || position.IsExpense)
                    continue;
                if (!indent.Manager.ContainsManagerForPosition(position.IndentPositionId))
                    continue;

                var data = indent.Manager.GetPostionData(position.IndentPositionId);

                // The key keeps the same article with and without direct dispatch apart. For
                // example, article 4711 gives "4711-True" and "4711-False".
                var key = string.Format("{0}-{1}", position.ArticleId, position.DirectDispatch);
                // The quantity still to order is the manager's missing quantity plus the part of
                // the position quantity that is not yet indented. For example, missing 5, position
                // 100 and indented 80 give 5 + 20 = 25.
                var quantity = Quantity.SaveSum(data.ArticleQuantityMissing, Quantity.SaveSub(position.Quantity, data.IndentQuantity));

                // A position with nothing left to order is skipped, so it cannot cause a
                // minimum-quantity error.
                if (quantity.Amount == 0)
                    continue;

                // Quantities for the same key are added together. The minimum, base quantity and
                // name are taken from the first position seen for that key.
                if (positionCollection.ContainsKey(key))
                    positionCollection[key].Quantity = Quantity.SaveSum(positionCollection[key].Quantity, quantity);
                else
                {
                    var item = new QuantityCheckHelper
                    {
                        ArticleId = position.ArticleId,
                        Quantity = quantity,
                        MinimumPurchaseOrderQuantity = position.MinimumPurchaseOrderQuantity,
                        PurchaseOrderBaseQuantity = position.PurchaseOrderBaseQuantity,
                        ArticleName = position.ArticleName,
                        DirectDispatch = position.DirectDispatch
                    };
                    positionCollection.Add(key, item);
                }
            }

            var someErrorsFound = false;
            var onlyWarning = false;
            var message = new System.Text.StringBuilder();
            var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
            foreach (var item in positionCollection.Values)
            {
                // The minimum is checked first, and the base multiple only when the minimum is
                // met, so each article gives at most one line. For example, with minimum 50 and
                // base 25, 40 fails the minimum, 60 fails the base because 60 % 25 = 10, and 75
                // passes.
                if (item.Quantity < item.MinimumPurchaseOrderQuantity)
                {
                    someErrorsFound = true;
                    if (item.DirectDispatch)
                    {
                        message.AppendLine(translator.GetLanguageStringFormat("MinimumPurchaseOrderQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_WithDirectDispatch", item.MinimumPurchaseOrderQuantity, item.ArticleName, item.Quantity));
                        // Any mismatch with direct dispatch sets onlyWarning, and that decides
                        // below whether the message becomes a warning.
                        onlyWarning = true;
                    }
                    else
                    {
                        message.AppendLine(translator.GetLanguageStringFormat("MinimumPurchaseOrderQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_", item.MinimumPurchaseOrderQuantity, item.ArticleName, item.Quantity));

                    }
                }
                else if ((item.Quantity % item.PurchaseOrderBaseQuantity).Amount != 0)
                {
                    someErrorsFound = true;
                    if (item.DirectDispatch)
                    {
                        message.AppendLine(translator.GetLanguageStringFormat("PurchaseOrderBaseQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_WithDirectDispatch", item.PurchaseOrderBaseQuantity, item.ArticleName, item.Quantity));
                        onlyWarning = true;
                    }
                    else
                    {
                        message.AppendLine(translator.GetLanguageStringFormat("PurchaseOrderBaseQuantityForArticle_1_Is_0_ButOrderQuantityIs_2_", item.PurchaseOrderBaseQuantity, item.ArticleName, item.Quantity));
                    }
                }
            }

            // With no mismatch the rule adds no result.
            if (!someErrorsFound)
                return true;

            var resultMessage = message.ToString();
            // The messages become an error when no direct-dispatch mismatch was found or when the
            // company right is missing. They become only a warning when the right exists and a
            // direct-dispatch mismatch was found.
            if (onlyWarning == false || !PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.OrderIndentsWithMinimumPurchaseOrderQuantityOrPurchaseOrderBaseQuantityWithDirectDispatchMissmatch))
                context.AddErrorResult(resultMessage);
            else
                context.AddWarningResult(resultMessage);

            return true;
        }

        private class CheckPaymentModesRule : BusinessRule
        {
            public CheckPaymentModesRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }
            protected override void Execute(RuleContext context)
            {
                Indent target = context.Target as Indent;

                if (target == null)
                    return;

                // Apart from the count limit, all checks below run only when the extra
                // payment-mode validation was switched on during create or fetch.
                if (!target._useDiamantPaymentModeValidation)
                    return;

                // More than three modes is reported at once, and no further check runs.
                if (target.IndentPaymentModes.Count > 3)
                {
                    ITranslatorModule translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();

                    string message = translator.GetLanguageString("OnlyThreePaymentModesAllowed");
                    context.AddErrorResult(PrimaryProperty, message);
                    return;
                }

                // Modes with Skonto 0 are counted, and the PaymentTarget of the last one seen is
                // kept. Modes with a Skonto are sorted so that firstPaymentMode has the lower
                // payment target and secondPaymentMode the other one.
                int countWithoutSkonto = 0;
                int valuePaymentTargetWithoutSkonto = 0;
                IndentPaymentMode firstPaymentMode = null;
                IndentPaymentMode secondPaymentMode = null;
                foreach (IndentPaymentMode paymentMode in target.IndentPaymentModes)
                {
                    if (paymentMode.Skonto == 0)
                    {
                        countWithoutSkonto++;
                        valuePaymentTargetWithoutSkonto = paymentMode.PaymentTarget;
                    }
                    else if (firstPaymentMode == null)
                    {
                        firstPaymentMode = paymentMode;
                    }
                    else if (paymentMode.PaymentTarget < firstPaymentMode.PaymentTarget)
                    {
                        secondPaymentMode = firstPaymentMode;
                        firstPaymentMode = paymentMode;
                    }
                    else
                    {
                        secondPaymentMode = paymentMode;
                    }
                }

                // There must be exactly one mode without Skonto. Zero modes or two or more give
                // different errors, and each case stops the check.
                if (countWithoutSkonto == 0)
                {
                    ITranslatorModule translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();

                    string message = translator.GetLanguageString("PaymentModeWithNoSkontoRequired");
                    context.AddErrorResult(PrimaryProperty, message);
                    return;
                }
                else if (countWithoutSkonto >= 2)
                {
                    ITranslatorModule translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();

                    string message = translator.GetLanguageString("OnlyOnePaymentModeWithNoSkontoAllowed");
                    context.AddErrorResult(PrimaryProperty, message);
                    return;
                }
                else if (firstPaymentMode != null)
                {
                    // A Skonto mode must not have a longer payment target than the mode without
                    // Skonto.
                    if (firstPaymentMode.PaymentTarget > valuePaymentTargetWithoutSkonto)
                    {
                        ITranslatorModule translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();

                        string message = translator.GetLanguageString("SkontoAndDayValuesNotValid");
                        context.AddErrorResult(PrimaryProperty, message);
                        return;
                    }
                }

                // With two Skonto modes, the shorter target must carry the strictly higher Skonto.
                // For example, (0%, 30 days), (3%, 10 days) and (2%, 14 days) pass, while 2% at 10
                // days with 3% at 14 days fails.
                if (firstPaymentMode != null && secondPaymentMode != null)
                {
                    if (secondPaymentMode.PaymentTarget > valuePaymentTargetWithoutSkonto)
                    {
                        ITranslatorModule translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();

                        string message = translator.GetLanguageString("SkontoAndDayValuesNotValid");
                        context.AddErrorResult(PrimaryProperty, message);
                        return;
                    }
                    else if (firstPaymentMode.Skonto < secondPaymentMode.Skonto)
                    {
                        ITranslatorModule translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();

                        string message = translator.GetLanguageString("SkontoAndDayValuesNotValid");
                        context.AddErrorResult(PrimaryProperty, message);
                        return;
                    }
                    else if (firstPaymentMode.Skonto == secondPaymentMode.Skonto)
                    {
                        ITranslatorModule translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();

                        string message = translator.GetLanguageString("SameSkontoValuesNotValid");
                        context.AddErrorResult(PrimaryProperty, message);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the description of the first broken rule whose property name is
        /// "IndentPaymentModes", whichever rule added it, or an empty string when there is none.
        /// </summary>
        public string GetPaymentModeValidationRuleString()
        {
            foreach (var brokenRule in BusinessRules.GetBrokenRules())
                if (brokenRule.Property == "IndentPaymentModes")
                    return brokenRule.Description;
            return string.Empty;
        }

        /// <summary>
        /// Reports an error when the selling price is more than the customer's remaining credit.
        /// </summary>
        private class CheckCreditLimitRule : BusinessRule
        {
            public CheckCreditLimitRule(IPropertyInfo primaryProperty)
                : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }
            protected override void Execute(RuleContext context)
            {
                Indent target = context.Target as Indent;

                if (target == null)
                    return;

                // The check is skipped when the setting allows going over the credit line, or when
                // CustomerCreditTotal is 0.
                if (target._allowExceedCreditLine)
                    return;

                if (target.CustomerCreditTotal == 0)
                {
                    return;
                }

                // Credit left is CustomerCreditTotal minus customerCreditUsed. For example, total
                // 10000 and used 8000 leave 2000, so a SellingPrice of 2500 gives the error and
                // 2000 does not.
                if (target.CustomerCreditLeft < target.SellingPrice)
                {
                    ITranslatorModule translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();

                    string message = translator.GetLanguageString("CreditLimitNotInRange");
                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }

        #endregion

        /// <summary>
        /// Create a new indent with default values.
        /// </summary>
        private Indent() { }


        #region DataPortal pre/post-operations

        /// <summary>
        /// Creates a new Indent object and sets default values.
        /// </summary>
        protected override void DataPortal_Create()
        {
            // A new indent gets its settings-driven defaults here. Fetched indents set the same
            // flags in PostFetch instead.
            var settings = POSettings.GetSettingObject(false);
            _allowExceedCreditLine = settings.GetSettingBool("DefaultValues", "AllowExceedCreditLine");

            ActivateDiamantPaymentModeValidationIfNeeded();

            // The default category comes from the settings. The custom-event list for that
            // category is then loaded with LoadProperty, which runs no rules or change events.
            IndentCategoriesId = settings.GetSettingInt("AutomaticSettings", "DefaultIndentCategorie");
            LoadProperty(IndentAssignedCustomEventsProperty, IndentAssignedCustomEventList.CreateFromIndentCustomEvents(IndentCategoriesId));

            // A new indent starts with an empty payment-mode list. SetNewCustomer fills it later.
            LoadProperty(IndentPaymentModesProperty, IndentPaymentModeList.NewAssignedPaymentModeList());

            // The manager is created here. NewObject rebinds it after creation.
            manager = IndentManager.CreateNew(this);

            _orderingStockArticlesAllowed = settings.GetSettingBool("IndentSettings", "OrderStockArticleWithIndentOrdering");

            // LoadProperty is needed because the StorageLocationId setter drops values unless the
            // order state is 3 or 1, and the state ids are still 0 until they are set further
            // down.
            int defaultStorageLocationId = DialogModels.StorageLocationSelection.StorageLocationSelectionList.GetList().GetDefaultLocation().StorageLocationId;
            LoadProperty(StorageLocationIdProperty, defaultStorageLocationId);

            // The customer currency id starts as 1.
            CustomerCurrencyId = 1;

            // All four state ids are 1. AllowChangeCustomer accepts this combination, and order
            // state 1 lets the StorageLocationId setter accept changes.
            IndentOrderPositionStateId = 1;
            IndentDeliveryPositionStateId = 1;
            IndentDeliveredPositionStateId = 1;
            IndentCalculatedPositionStateId = 1;
            // The number range comes from the settings, and NotEmptyGuidRule reports it when it is
            // empty.
            LoadProperty(NumberRangeIdProperty, settings.GetSettingNullableGuid("DefaultValues", "DefaultNumberRangeId"));

            LoadProperty(LinksProperty, LinkList.Create());
            // The base create runs last, after all indent defaults are set.
            base.DataPortal_Create();
        }

        /// <summary>
        /// Turns on the extra payment-mode validation only when the user's company right allows it
        /// and a lookup in a settings table returns exactly one row. In every other case the flag
        /// stays as it was.
        /// </summary>
        private void ActivateDiamantPaymentModeValidationIfNeeded()
        {
            if (PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.UseAdditionalValidationRulesForMattO))
            {
                GetValueFromTableCommand.GetValueFromTableCommandParameter parameter = new GetValueFromTableCommand.GetValueFromTableCommandParameter("TwinfieldSetting", "AccountingSystem", "AccountingSystem", "Diamant");
                var result = GetValueFromTableCommand.Execute(parameter);

                if (result.Count == 1)
                {
                    _useDiamantPaymentModeValidation = true;
                }
            }
        }

        /// <summary>
        /// Prepare the specific SqlComand before executing a Data Port call.
        /// </summary>
        /// <param name="cm"></param>
        /// <param name="criteria"></param>
        protected override void PrepareFetch(Devart.Data.SqlServer.SqlCommand cm, GetByIdCriteria criteria)
        {
            // The stored command returns the header row and then the child result sets that
            // FetchChildren reads in order.
            SQLIndent.GetDetailById.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Indent_GetDetailsByIdParameter.IndentId), criteria.PrimaryId);
        }

        /// <summary>
        /// Do data loading.
        /// </summary>
        /// <param name="dr"></param>
        protected override void FetchObject(Csla.Data.SafeDataReader dr)
        {
            // Column ordinals must match the select list of the detail command exactly.
            // BypassPropertyChecks stops CSLA's authorization and rule checks while the values are
            // written.
            using (BypassPropertyChecks)
            {
                PrimaryId = dr.GetInt64(0);
                // The prefix, suffix and general status setters ignore values while IsClosed is
                // true. They are assigned before IsClosed is read from column 10, so a closed
                // indent still gets its stored values.
                IndentNumberPrefix = dr.GetString(1);
                IndentNumber = dr.GetInt64(2);
                IndentNumberSuffix = dr.GetString(3);
                DateInsertSmartDate = dr.GetSmartDate(4, DateInsertSmartDate.EmptyIsMin);
                Notice = dr.GetString(5);
                Warning = dr.GetString(6);
                IndentGeneralStatusId = dr.GetInt64(7);
                BuyingPrice = dr.GetDecimal(8);
                SellingPrice = dr.GetDecimal(9);
                IsClosed = dr.GetBoolean(10);
                HeaderText = dr.GetString(11);
                FooterText = dr.GetString(12);
                CustomerText = dr.GetString(13);
                OwnText = dr.GetString(14);
                UpdateTimeSmartDate = dr.GetSmartDate(15, UpdateTimeSmartDate.EmptyIsMin);
                WishDeliveryDateSmartDate = dr.GetPODate(16);
                // LoadProperty avoids the setter, which would drop the value because the state ids
                // read from columns 49 to 52 are still 0 at this point.
                LoadProperty(StorageLocationIdProperty, dr.GetInt32(17));
                storageLocationNameBackup = dr.GetString(18);
                CustomerId = dr.GetInt64(19);
                DebitorNumber = dr.GetInt64(20);
                CustomerName = dr.GetString(21);
                CustomerNameAffex = dr.GetString(22);
                CustomerCreditTotal = dr.GetDecimal(23);
                CustomerNotice = dr.GetString(24);
                CustomerWarning = dr.GetString(25);
                CustomerCurrencyId = dr.GetInt64(26);
                CustomerLanguageId = Language.GetLanguage(dr.GetString(27));
                DeliveryTermId = (long?)dr.GetValue(28);
                DeliveryTermShow = dr.GetString(29);
                DeliveryTermDescription = dr.GetString(30);
                PhoneContactDetailId = dr.GetInt64(31);
                PhoneValue = dr.GetString(32);
                FaxContactDetailId = dr.GetInt64(33);
                FaxValue = dr.GetString(34);
                MobilContactDetailId = dr.GetInt64(35);
                MobilValue = dr.GetString(36);
                SkypeContactDetailId = dr.GetInt64(37);
                SkypeValue = dr.GetString(38);
                EMailContactDetailId = dr.GetInt64(39);
                EMailValue = dr.GetString(40);
                HomePageContactDetailId = dr.GetInt64(41);
                HomePageValue = dr.GetString(42);
                AgentLanguageId = Language.GetLanguage(dr.GetString(43));
                // The row timestamp is kept as raw bytes. PrepareInsert and PrepareUpdate send it
                // to GetActiveIndentId to detect a newer saved version.
                timestamp = (byte[])dr[44];
                IndentCategoriesId = dr.GetInt32(45);
                DispatchTypeId = (long?)dr.GetValue(46);
                DispatchTypeShow = dr.GetString(47);
                DispatchTypeDescription = dr.GetString(48);
                IndentDeliveryPositionStateId = dr.GetInt32(49);
                IndentOrderPositionStateId = dr.GetInt32(50);
                IndentDeliveredPositionStateId = dr.GetInt32(51);
                IndentCalculatedPositionStateId = dr.GetInt32(52);
                hasSuccessor = dr.GetBoolean(53);
                fileSystemId = dr.GetGuid(54);
                AgentId = dr.GetInt64(55);
                AgentFirstName = dr.GetString(56);
                AgentLastName = dr.GetString(57);
                CreatorId = dr.GetInt64(58);
                CreatorFirstName = dr.GetString(59);
                CreatorLastName = dr.GetString(60);
                FirstCreatorFirstName = dr.GetString(61);
                FirstCreatorLastName = dr.GetString(62);
                SaleTaxFree = dr.GetBoolean(63);
                CalculationCorrectionBuyingPrice = dr.GetDecimal(64);
                CalculationCorrectionSellingPrice = dr.GetDecimal(65);
                CalculatedSellingPrice = dr.GetDecimal(66);
                CalculatedNumberOfPackages = dr.GetInt64(67);
                CalculatedTotalWeight = dr.GetInt64(68);
                CalculatedTotalVolume = dr.GetInt64(69);
                CustomerTaxId = dr.GetString(70);
                SetSellingPriceValue = (decimal?)dr.GetValue(71);
                // An empty string gives no correction type. Otherwise the text is parsed as a
                // SetPriceTypeEnum name, and a name the enum lacks makes Enum.Parse throw
                // ArgumentException.
                string correctionType = dr.GetString(72);
                if (string.IsNullOrEmpty(correctionType))
                    SetSellingPriceType = null;
                else
                    SetSellingPriceType = (SetPriceTypeEnum)Enum.Parse(typeof(SetPriceTypeEnum), correctionType);

                customerCreditUsed = dr.GetDecimal(73);
                DepositBlocked = (bool?)dr.GetValue(74);
                DepositManualUnblocked = dr.GetBoolean(75);
                JobReference = dr.GetString(76);
                DeliveryNotice = dr.GetString(77);
                ContactNotice = dr.GetString(78);

                CustomerCurrencyFactor = dr.GetDecimal(79);

                NumberRangeId = dr.GetGuid(80);
                IndentAdministrativeUserId = (long?)dr.GetValue(81);

                BankAccountOwner = dr.GetString(82);
                BankAccountIBAN = dr.GetString(83);
                BankAccountBIC = dr.GetString(84);
            }
            // Runs after the bypass block, so the notification for the computed flag goes out with
            // CustomerId and StorageLocationId already loaded.
            UpdateAllowAddIndentPosition();
        }

        /// <summary>
        /// AllowAddIndentPosition is computed and stores nothing. PropertyHasChanged makes CSLA run
        /// the property's rules and raise its change notification, so bound views read the getter
        /// again.
        /// </summary>
        private void UpdateAllowAddIndentPosition()
        {
            PropertyHasChanged(AllowAddIndentPositionProperty);
        }

        /// <summary>
        /// Do loading of indentPostions and indentPaymentPositions
        /// </summary>
        /// <param name="dr"></param>
        protected override void FetchChildren(Csla.Data.SafeDataReader dr)
        {
            // load indent position list
            dr.NextResult();
            // Each NextResult moves to the next result set. The order is positions, address,
            // article groups, payment modes, branches, signs, discounts, custom events, tenders to
            // change, price groups, manager data and links, and it must match the stored command.
            LoadProperty(IndentPositionsProperty, IndentPositionList.GetList(dr, true));
            // Root ids and production-article prices are built as soon as positions are loaded.
            // With isLoading true, the prices are set through SetProductionArticlePrices.
            CreateRootIds();
            CalculateProductionArticlePricesForMarginCalculation(true);

            // load indent address
            dr.NextResult();
            LoadProperty(TenderIndentAddressProperty, TenderIndentAddress.FetchObject(dr));

            // load article groups
            dr.NextResult();
            LoadProperty(IndentArticleGroupsProperty, IndentArticleGroupList.GetIndentArticleGroupList(dr));

            // load payment modes 
            dr.NextResult();
            LoadProperty(IndentPaymentModesProperty, IndentPaymentModeList.GetAssignedPaymentModeList(dr));

            dr.NextResult();
            LoadProperty(IndentBranchesProperty, IndentBranchList.GetIndentBranchList(dr));

            dr.NextResult();
            LoadProperty(IndentSignsProperty, IndentSignList.GetIndentSignList(dr));

            dr.NextResult();
            LoadProperty(IndentDiscountsProperty, IndentDiscountList.GetIndentDiscountList(dr));

            // load activity 
            dr.NextResult();
            // The custom-event list is read with this indent passed as its owner.
            LoadProperty(IndentAssignedCustomEventsProperty, IndentAssignedCustomEventList.FetchList(dr, this));

            // tender to change events
            dr.NextResult();
            tenderToChangeEvents = TenderToChangeIndentList.GetTenderToChangeIndentList(dr);

            dr.NextResult();
            LoadProperty(PriceGroupsProperty, AssignedPriceGroupSignList.GetAssignedPriceGroupSignList(dr));

            // Customer and price-group ids go to the position list only after the price groups are
            // loaded from their result set.
            IndentPositions.CustomerId = CustomerId;
            IndentPositions.PriceGroupSignIdList = PriceGroups.GetIdList();

            dr.NextResult();
            // The manager reads its own result set and is bound to this indent.
            manager = IndentManager.Fetch(this, dr);

            // load linkitems
            dr.NextResult();
            LoadProperty(LinksProperty, LinkList.GetList(dr));

            // Every position and betterment uses the indent's insert date as the date for price
            // calculation.
            foreach (IndentPosition position in IndentPositions)
            {
                foreach (IndentBetterment betterment in position.IndentBetterments)
                {
                    betterment.InsertDateForPriceCalculation = DateInsert;
                }
                position.InsertDateForPriceCalculation = DateInsert;
            }
        }

        /// <summary>
        /// Creates all RootIds for IndentPositions.
        /// </summary>
        public void CreateRootIds()
        {
            // Maps each position's PrimaryId to its parent, with null for BelongsToPosition 0.
            // Dictionary.Add throws ArgumentException if two positions share a PrimaryId.
            Dictionary<long, long?> parentIds = new Dictionary<long, long?>();
            
            foreach (var position in IndentPositions)
            {
                parentIds.Add(position.PrimaryId, position.BelongsToPosition == 0 ? (long?)null : position.BelongsToPosition);
            }

            Dictionary<long, long?> results = new Dictionary<long, long?>();

            foreach (KeyValuePair<long, long?> pair in parentIds)
            {
                // Top-level positions get a null RootId. Positions with a parent get the value
                // GetRootId returns for that parent in the map.
                if (pair.Value != null)
                    results.Add(pair.Key, GetRootId(parentIds, pair.Value.Value));
                else
                    results.Add(pair.Key, pair.Value);
            }

            foreach (var position in IndentPositions)
            {
                position.RootId = results[position.PrimaryId];
            }

            // Locking depends on RootId, so it must run after the root ids are assigned.
            SetPositionLockedForBelongsToArticle();
        }

        /// <summary>
        /// Sets PositionLockedForBelongsToArticle in two passes. It only ever sets the flag to true
        /// and never clears it.
        /// </summary>
        private void SetPositionLockedForBelongsToArticle()
        {
            List<long> articleIds = new List<long>();
            foreach (var position in IndentPositions)
            {
                // Each locked position that belongs to a production article adds its RootId once,
                // so the root production-article position is flagged.
                if(position.PositionLockedForChanges)
                {
                    if (position.RootId != null && position.BelongsToProductionArticle)
                    {
                        if (!articleIds.Contains(position.RootId.Value))
                            articleIds.Add(position.RootId.Value);
                    }
                }
            }

            foreach (var id in articleIds)
            {
                // A root id with no matching position returns null and is skipped.
                var postion = IndentPositions.GetIndentPosition(id);
                if (postion != null)
                    postion.PositionLockedForBelongsToArticle = true;
            }

            // A special-expense position is flagged when any position whose BelongsToPosition
            // equals its IndentPositionId is locked.
            foreach (var position in IndentPositions)
            {
                if (!position.IsSpecialExpense)
                    continue;

                foreach (var testPosition in IndentPositions)
                {
                    if (testPosition.BelongsToPosition == position.IndentPositionId && testPosition.PositionLockedForChanges)
                    {
                        position.PositionLockedForBelongsToArticle = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Calculated production article prices for correct margin calculation.
        /// </summary>
        /// <param name="isLoading">True if indent is loading.</param>
        public void CalculateProductionArticlePricesForMarginCalculation(bool isLoading)
        {
            // For each production article, adds its own totals to those of every position whose
            // RootId equals its PrimaryId, including the betterment prices and setup costs of
            // those positions. For example, article 100/150 with one child at 40/60 and a
            // betterment at 10+5 / 20+8 gives buying 155 and selling 238.
            foreach (var position in IndentPositions)
            {
                if (position.IsProductionArticle)
                {
                    decimal buyingPriceValue = position.BuyingPricePositionTotalEuro;
                    decimal sellingPriceValue = position.SellingPricePositionWithDiscount;

                    foreach (var belongsToPosition in IndentPositions)
                    {
                        // The production article's own betterments are not added; only those of
                        // the positions rooted at it.
                        if (position.PrimaryId == belongsToPosition.RootId && belongsToPosition.RootId != null)
                        {
                            buyingPriceValue += belongsToPosition.BuyingPricePositionTotalEuro;
                            sellingPriceValue += belongsToPosition.SellingPricePositionWithDiscount;

                            foreach (var betterment in belongsToPosition.IndentBetterments)
                            {
                                buyingPriceValue += betterment.BuyingPricePositionTotalEuro + betterment.SetupCostEK;
                                sellingPriceValue += betterment.SellingPricePositionWithDiscount + betterment.SetupCostVKWithDiscount;
                            }
                        }
                    }

                    // While loading, the values go through SetProductionArticlePrices. At other
                    // times they are assigned through the two property setters.
                    if (isLoading)
                        position.SetProductionArticlePrices(buyingPriceValue, sellingPriceValue);
                    else
                    {
                        position.BuyingPricePositionTotalEuroForProductionArticle = buyingPriceValue;
                        position.SellingPricePositionWithDiscountForProductionArticle = sellingPriceValue;
                    }
                }
            }
        }

        /// <summary>
        /// Do child object post-initialization.
        /// </summary>
        protected override void PostFetch()
        {
            // Child notifications are off while trees, languages and rules are set up, so the
            // set-up cannot run IndentPositions_ListChanged and its MarkAsNew.
            SuppressChildChangedEvents = true;

            POSettings settings = POSettings.GetSettingObject(false);
            // Fetched indents do not pass through DataPortal_Create, so the credit and
            // payment-mode flags are set here as well.
            _allowExceedCreditLine = settings.GetSettingBool("DefaultValues", "AllowExceedCreditLine");
            ActivateDiamantPaymentModeValidationIfNeeded();

            BusinessRules.CheckRules();

            if (fileSystemId != Guid.Empty)
                LoadProperty(FileSystemProperty, IndentFileSystem.FetchIndentFileSystem(fileSystemId, this));

            _orderingStockArticlesAllowed = settings.GetSettingBool("IndentSettings", "OrderStockArticleWithIndentOrdering");

            // The post address language becomes the display language of the payment modes and of
            // every betterment.
            Language showLanguage = TenderIndentAddress.PostAddress.Language;
            IndentPaymentModes.ShowLanguage = showLanguage;
            foreach (IndentPosition position in IndentPositions)
            {
                position.LoadTreeNode();
                position.OrderingStockArticlesAllowed = _orderingStockArticlesAllowed;
                foreach (IndentBetterment betterment in position.IndentBetterments)
                {
                    betterment.LoadTreeNode();
                    betterment.ShowLanguage = showLanguage;
                    // Each betterment gets its position's internal latest delivery date.
                    betterment.LatestDeliveryDateFromPosition = position.LatestDeliveryDateInternal;
                }

                position.CheckRules();
            }
            SuppressChildChangedEvents = false;
        }

        /// <summary>
        /// Data Port call wrapper with transaction coverage.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            // The Transactional attribute makes CSLA run the insert inside a TransactionScope, so
            // a failure in any save step rolls the whole insert back.
            base.DataPortal_Insert();
        }


        /// <summary>
        /// Prepare the specific SqlComand before executing the insert operation.
        /// </summary>
        /// <param name="cm"></param>
        protected override void PrepareInsert(Devart.Data.SqlServer.SqlCommand cm)
        {
            // A numbered indent that reaches insert is a new version of a saved one, because
            // MarkAsNew turns edits into inserts. If GetActiveIndentId with the loaded timestamp
            // returns another id, the save is refused.
            if (IndentNumber != 0)
            {
                var dbId = GetActiveIndentId(IndentId, timestamp);

                if (IndentId != dbId)
                    throw new InvalidOperationException("IndentChangedSinceLoadSaveNotPossible");
            }
            // Temporary positions become saved articles before the parameters are built, so each
            // position already holds a real article id.
            ProcessTempPositions();

            SQLIndent.CreateNew.PrepareSqlCommand(cm);
            using (BypassPropertyChecks)
            {
                // The VarChar lengths match the max-length rules and the column sizes. The decimal
                // parameters below state their precision and scale explicitly.
                cm.Parameters.Add("IndentNumberPrefix", Devart.Data.SqlServer.SqlType.VarChar, 30).Value = IndentNumberPrefix;
                cm.Parameters.Add("IndentNumberSuffix", Devart.Data.SqlServer.SqlType.VarChar, 30).Value = IndentNumberSuffix;
                cm.Parameters.Add("Notice", Devart.Data.SqlServer.SqlType.VarChar).Value = Notice;
                cm.Parameters.Add("Warning", Devart.Data.SqlServer.SqlType.VarChar).Value = Warning;

                var buyingPrice = cm.Parameters.Add("BuyingPrice", Devart.Data.SqlServer.SqlType.Decimal);
                buyingPrice.Value = BuyingPrice;
                buyingPrice.Precision = 16;
                buyingPrice.Scale = 4;

                var sellingPrice = cm.Parameters.Add("SellingPrice", Devart.Data.SqlServer.SqlType.Decimal);
                sellingPrice.Value = SellingPrice;
                sellingPrice.Precision = 16;
                sellingPrice.Scale = 4;

                cm.Parameters.Add("HeaderText", Devart.Data.SqlServer.SqlType.VarChar).Value = HeaderText;
                cm.Parameters.Add("FooterText", Devart.Data.SqlServer.SqlType.VarChar).Value = FooterText;
                cm.Parameters.Add("CustomerText", Devart.Data.SqlServer.SqlType.VarChar).Value = CustomerText;
                cm.Parameters.Add("OwnText", Devart.Data.SqlServer.SqlType.VarChar).Value = OwnText;
                // WishDeliveryDate is sent as the positions' latest delivery date, not as the
                // property value.
                cm.Parameters.Add("WishDeliveryDate", Devart.Data.SqlServer.SqlType.DateTime).Value = IndentPositions.LatestDeliveryDate;
                cm.Parameters.Add("CustomerId", Devart.Data.SqlServer.SqlType.BigInt).Value = CustomerId;
                var customerCreditTotal = cm.Parameters.Add("CustomerCreditTotal", Devart.Data.SqlServer.SqlType.Decimal);
                customerCreditTotal.Value = CustomerCreditTotal;
                // Precision 10 with scale 4 allows at most six digits before the decimal point, so
                // the largest value is 999999.9999.
                customerCreditTotal.Precision = 10;
                customerCreditTotal.Scale = 4;

                cm.Parameters.Add("CreatorId", Devart.Data.SqlServer.SqlType.BigInt).Value = CreatorId;
                cm.Parameters.Add("DeliveryTermId", Devart.Data.SqlServer.SqlType.BigInt).Value = DeliveryTermId == null ? (object)DBNull.Value : DeliveryTermId.Value;
                cm.Parameters.Add("DeliveryTermShow", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = DeliveryTermShow;
                cm.Parameters.Add("DeliveryTermDescription", Devart.Data.SqlServer.SqlType.VarChar, 200).Value = DeliveryTermDescription;
                cm.Parameters.Add("IndentCategoriesId", Devart.Data.SqlServer.SqlType.Int).Value = IndentCategoriesId;
                cm.Parameters.Add("StorageLocationId", Devart.Data.SqlServer.SqlType.Int).Value = StorageLocationId;
                // The indent number is sent as IndentNumberId. It is 0 for unnumbered indents.
                cm.Parameters.Add("IndentNumberId", Devart.Data.SqlServer.SqlType.BigInt).Value = IndentNumber;
                cm.Parameters.Add("DispatchTypeId", Devart.Data.SqlServer.SqlType.BigInt).Value = DispatchTypeId == null ? (object)DBNull.Value : DispatchTypeId.Value;
                cm.Parameters.Add("DispatchTypeShow", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = DispatchTypeShow;
                cm.Parameters.Add("DispatchTypeDescription", Devart.Data.SqlServer.SqlType.VarChar, 200).Value = DispatchTypeDescription;
                cm.Parameters.Add("IndentDeliveryPositionStateId", Devart.Data.SqlServer.SqlType.Int).Value = IndentDeliveryPositionStateId;
                cm.Parameters.Add("IndentOrderPositionStateId", Devart.Data.SqlServer.SqlType.Int).Value = IndentOrderPositionStateId;
                cm.Parameters.Add("IndentDeliveredPositionStateId", Devart.Data.SqlServer.SqlType.Int).Value = IndentDeliveredPositionStateId;
                cm.Parameters.Add("IndentCalculatedPositionStateId", Devart.Data.SqlServer.SqlType.Int).Value = IndentCalculatedPositionStateId;
                cm.Parameters.Add("SaleTaxFree", Devart.Data.SqlServer.SqlType.Bit).Value = SaleTaxFree;

                var calculationCorrectionBuyingPrice = cm.Parameters.Add("CalculationCorrectionBuyingPrice", Devart.Data.SqlServer.SqlType.Decimal);
                calculationCorrectionBuyingPrice.Value = CalculationCorrectionBuyingPrice;
                calculationCorrectionBuyingPrice.Precision = 16;
                calculationCorrectionBuyingPrice.Scale = 4;

                var calculationCorrectionSellingPrice = cm.Parameters.Add("CalculationCorrectionSellingPrice", Devart.Data.SqlServer.SqlType.Decimal);
                calculationCorrectionSellingPrice.Value = CalculationCorrectionSellingPrice;
                calculationCorrectionSellingPrice.Precision = 16;
                calculationCorrectionSellingPrice.Scale = 4;

                var calculszedSellingPrice = cm.Parameters.Add("CalculatedSellingPrice", Devart.Data.SqlServer.SqlType.Decimal);
                calculszedSellingPrice.Value = CalculatedSellingPrice;
                calculszedSellingPrice.Precision = 16;
                calculszedSellingPrice.Scale = 4;

                cm.Parameters.Add("CalculatedNumberOfPackages", Devart.Data.SqlServer.SqlType.BigInt).Value = CalculatedNumberOfPackages;
                cm.Parameters.Add("CalculatedTotalWeight", Devart.Data.SqlServer.SqlType.BigInt).Value = CalculatedTotalWeight;
                cm.Parameters.Add("CalculatedTotalVolume", Devart.Data.SqlServer.SqlType.BigInt).Value = CalculatedTotalVolume;
                cm.Parameters.Add("CustomerTaxId", Devart.Data.SqlServer.SqlType.VarChar, 30).Value = CustomerTaxId;
                // The correction type is stored as text in a VarChar column, and FetchObject
                // parses it back with Enum.Parse.
                cm.Parameters.Add("SetSellingPriceType", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = SetSellingPriceType == null ? (object)DBNull.Value : SetSellingPriceType.Value;

                var setSellingPriceValue = cm.Parameters.Add("SetSellingPriceValue", Devart.Data.SqlServer.SqlType.Decimal);
                setSellingPriceValue.Value = SetSellingPriceValue == null ? (object)DBNull.Value : SetSellingPriceValue.Value;
                setSellingPriceValue.Precision = 16;
                setSellingPriceValue.Scale = 4;

                cm.Parameters.Add("DepositManualUnblocked", Devart.Data.SqlServer.SqlType.Bit).Value = DepositManualUnblocked;
                cm.Parameters.Add("AgentId", Devart.Data.SqlServer.SqlType.BigInt).Value = AgentId;
                cm.Parameters.Add("JobReference", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = JobReference;
                cm.Parameters.Add("DeliveryNotice", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = DeliveryNotice;
                cm.Parameters.Add("ContactNotice", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = ContactNotice;

                cm.Parameters.Add("CustomerCurrencyId", Devart.Data.SqlServer.SqlType.BigInt).Value = CustomerCurrencyId;

                var customerCurrencyFactor = cm.Parameters.Add("CustomerCurrencyFactor", Devart.Data.SqlServer.SqlType.Decimal);
                customerCurrencyFactor.Value = CustomerCurrencyFactor;
                customerCurrencyFactor.Precision = 16;
                // The currency factor keeps six decimal places, unlike the prices, which keep
                // four.
                customerCurrencyFactor.Scale = 6;

                cm.Parameters.Add("NumberRangeId", Devart.Data.SqlServer.SqlType.UniqueIdentifier).Value = NumberRangeId;

                cm.Parameters.Add("IndentAdministrativeUserId", Devart.Data.SqlServer.SqlType.BigInt).Value = IndentAdministrativeUserId ?? (object)DBNull.Value;

                cm.Parameters.Add("BankAccountOwner", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = BankAccountOwner;
                // Size 34 matches the longest IBAN, and size 11 the long form of a BIC.
                cm.Parameters.Add("BankAccountIBAN", Devart.Data.SqlServer.SqlType.VarChar, 34).Value = BankAccountIBAN;
                cm.Parameters.Add("BankAccountBIC", Devart.Data.SqlServer.SqlType.VarChar, 11).Value = BankAccountBIC;
            }
            // PostInsert reads the new row id from this output parameter.
            cm.Parameters.Add("NewIndentId", Devart.Data.SqlServer.SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;
        }

        /// <summary>
        /// For every temporary position, creates or updates an article from the position's numbers,
        /// supplier and texts, saves it, and points the position at the saved article's first color
        /// and size.
        /// </summary>
        private void ProcessTempPositions()
        {
            foreach (IndentPosition position in IndentPositions)
            {
                if (position.IsTemp)
                {
                    Article tempArticle;

                    // ArticleId 0 or below gives a new article, as happens after copies clear the
                    // id. Otherwise the existing temporary article is loaded and updated.
                    if (position.ArticleId <= 0)
                        tempArticle = Article.NewArticle(PrimaryReferenceType.Article, null);
                    else
                        tempArticle = Article.GetArticleOnServer(position.ArticleId, PromotionalOfficePrincipalBase.User.Language);

                    tempArticle.ArticleNumber = position.ArticleNumber;
                    tempArticle.MyArticleNumber = position.MyArticleNumber;
                    // The main supplier is changed only when it differs from the position's
                    // supplier.
                    if (tempArticle.MainSupplier.SupplierId != position.SupplierId)
                        tempArticle.SetNewMainSupplier(position.SupplierId);

                    tempArticle.IsTemp = true;

                    tempArticle.DiscountArticle = position.DiscountArticle;

                    // Texts are written per language in the order customer, supplier, own. When
                    // two of these languages are the same, a later write replaces an earlier one
                    // for the same text type. With one shared language, for example, the own
                    // article name wins.
                    tempArticle.ArticleTexts.Get(ArticleTextType.ArticleName, position.CustomerTextLanguage).Value = position.CustomerTextArticleName;
                    tempArticle.ArticleTexts.Get(ArticleTextType.ArticleDescription, position.CustomerTextLanguage).Value = position.CustomerTextArticleDescription;
                    tempArticle.ArticleTexts.Get(ArticleTextType.InternText, position.CustomerTextLanguage).Value = position.CustomerTextInternText;
                    tempArticle.ArticleTexts.Get(ArticleTextType.TenderPositionText, position.CustomerTextLanguage).Value = position.CustomerTextTenderPositionText;
                    tempArticle.ArticleTexts.Get(ArticleTextType.PackingListInvoiceText, position.CustomerTextLanguage).Value = position.CustomerTextPackingListInvoiceText;
                    tempArticle.ArticleTexts.Get(ArticleTextType.IndentConfirmationText, position.CustomerTextLanguage).Value = position.CustomerTextIndentConfirmationText;

                    tempArticle.ArticleTexts.Get(ArticleTextType.ArticleName, position.SupplierTextLanguage).Value = position.SupplierTextArticleName;
                    tempArticle.ArticleTexts.Get(ArticleTextType.ArticleDescription, position.SupplierTextLanguage).Value = position.SupplierTextArticleDescription;
                    tempArticle.ArticleTexts.Get(ArticleTextType.InternText, position.SupplierTextLanguage).Value = position.SupplierTextInternText;
                    tempArticle.ArticleTexts.Get(ArticleTextType.SupplierText, position.SupplierTextLanguage).Value = position.SupplierTextPurchaseOrderText;

                    tempArticle.ArticleTexts.Get(ArticleTextType.ArticleName, position.OwnTextLanguage).Value = position.OwnTextArticleName;
                    tempArticle.ArticleTexts.Get(ArticleTextType.ArticleDescription, position.OwnTextLanguage).Value = position.OwnTextArticleDescription;
                    tempArticle.ArticleTexts.Get(ArticleTextType.SupplierText, position.OwnTextLanguage).Value = position.OwnTextPurchaseOrderText;
                    tempArticle.ArticleTexts.Get(ArticleTextType.InternText, position.OwnTextLanguage).Value = position.OwnTextInternText;
                    tempArticle.ArticleTexts.Get(ArticleTextType.TenderPositionText, position.OwnTextLanguage).Value = position.OwnTextTenderPositionText;
                    tempArticle.ArticleTexts.Get(ArticleTextType.PackingListInvoiceText, position.OwnTextLanguage).Value = position.OwnTextPackingListInvoiceText;
                    tempArticle.ArticleTexts.Get(ArticleTextType.IndentConfirmationText, position.OwnTextLanguage).Value = position.OwnTextIndentConfirmationText;

                    // The article is saved before its ids are read, because the new ArticleId and
                    // color-size ids exist only after saving.
                    tempArticle.SaveOnServer();

                    position.ArticleId = tempArticle.ArticleId;
                    // The saved article must have at least one color-size entry, because index 0
                    // is read directly.
                    ArticleColorSize acs = tempArticle.ArticleColorSizes[0];
                    position.LinkArticleColorSizeId = acs.LinkArticleColorSizeId;
                    position.WeightUnitId = tempArticle.WeightUnitId;
                    position.SizeId = acs.SizeId;
                    position.ColorId = acs.ColorId;
                }
            }
        }

        /// <summary>
        /// Do child object post insert operations.
        /// </summary>
        /// <param name="con"></param>
        /// <param name="cm"></param>
        protected override void PostInsert(Devart.Data.SqlServer.SqlConnection con, Devart.Data.SqlServer.SqlCommand cm)
        {
            // An indent saved before and now inserted as a new version gets a new row id.
            // UpdateIndentIdsCommand then moves the references from the old id to the new one. A
            // fresh indent has oldId 0 and skips this.
            long oldId = PrimaryId;
            PrimaryId = (long)cm.Parameters["NewIndentId"].Value;

            if (oldId > 0 && oldId != PrimaryId)
                UpdateIndentIdsCommand.Execute(oldId, PrimaryId);

            // Positions are saved on the same connection, and files of converted sources are
            // copied to the new id.
            UpdatePositions(con);
            if (ConvertSourceId != 0)
                BeldelinFileList.CopyFilesOnServer(ConvertSourceType, ConvertSourceId, PrimaryReferenceType.Indent, PrimaryId);

            // Manager data is saved after the positions, so it can refer to their saved ids.
            manager.SaveManagerData();

            // Expense states are refreshed and temporary articles converted before the created
            // event goes out, so the event comes after all other save steps.
            RefreshAllExpensesPositionState();

            // convert article and positions
            ConvertToNonTempArticles();

            var indentCreatedEvent = ServiceBusEventFactory.CreateEvent<IndentCreatedEvent>();
            indentCreatedEvent.PriId = PrimaryId;

            ServiceBusHelper.Publish(indentCreatedEvent);
        }

        /// <summary>
        /// Data Port call wrapper with transaction coverage.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            // Runs the update inside a TransactionScope, like DataPortal_Insert.
            base.DataPortal_Update();
        }

        /// <summary>
        /// Prepare the specific SqlComand before executing the update operation.
        /// </summary>
        /// <param name="cm"></param>
        protected override void PrepareUpdate(Devart.Data.SqlServer.SqlCommand cm)
        {
            // The concurrency check always runs on update. A newer saved version with another id
            // makes the save fail.
            var dbId = GetActiveIndentId(IndentId, timestamp);

            if (IndentId != dbId)
                throw new InvalidOperationException("IndentChangedSinceLoadSaveNotPossible");

            ProcessTempPositions();

            SQLIndent.Update.PrepareSqlCommand(cm);
            using (BypassPropertyChecks)
            {
                cm.Parameters.Add("IndentId", Devart.Data.SqlServer.SqlType.BigInt).Value = PrimaryId;
                // The loaded timestamp is sent with the update. The new timestamp comes back
                // through NewTIMESTAMP.
                cm.Parameters.Add("TIMESTAMP", Devart.Data.SqlServer.SqlType.Timestamp).Value = timestamp;
                cm.Parameters.Add("DeliveryTermId", Devart.Data.SqlServer.SqlType.BigInt).Value = DeliveryTermId == null ? (object)DBNull.Value : DeliveryTermId.Value;
                cm.Parameters.Add("Show", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = DeliveryTermShow;
                cm.Parameters.Add("Description", Devart.Data.SqlServer.SqlType.VarChar, 200).Value = DeliveryTermDescription;
                cm.Parameters.Add("IsClosed", Devart.Data.SqlServer.SqlType.Bit).Value = IsClosed;
                cm.Parameters.Add("HeaderText", Devart.Data.SqlServer.SqlType.VarChar).Value = HeaderText;
                cm.Parameters.Add("FooterText", Devart.Data.SqlServer.SqlType.VarChar).Value = FooterText;
                cm.Parameters.Add("CustomerText", Devart.Data.SqlServer.SqlType.VarChar).Value = CustomerText;
                cm.Parameters.Add("OwnText", Devart.Data.SqlServer.SqlType.VarChar).Value = OwnText;
                cm.Parameters.Add("IndentGeneralStatusId", Devart.Data.SqlServer.SqlType.BigInt).Value = IndentGeneralStatusId;
                cm.Parameters.Add("IndentCategoriesId", Devart.Data.SqlServer.SqlType.Int).Value = IndentCategoriesId;
                cm.Parameters.Add("DispatchTypeId", Devart.Data.SqlServer.SqlType.BigInt).Value = DispatchTypeId == null ? (object)DBNull.Value : DispatchTypeId.Value;
                cm.Parameters.Add("DispatchTypeShow", Devart.Data.SqlServer.SqlType.VarChar, 10).Value = DispatchTypeShow;
                cm.Parameters.Add("DispatchTypeDescription", Devart.Data.SqlServer.SqlType.VarChar, 200).Value = DispatchTypeDescription;
                cm.Parameters.Add("IndentDeliveryPositionStateId", Devart.Data.SqlServer.SqlType.Int).Value = IndentDeliveryPositionStateId;
                cm.Parameters.Add("IndentOrderPositionStateId", Devart.Data.SqlServer.SqlType.Int).Value = IndentOrderPositionStateId;
                cm.Parameters.Add("IndentDeliveredPositionStateId", Devart.Data.SqlServer.SqlType.Int).Value = IndentDeliveredPositionStateId;
                cm.Parameters.Add("IndentCalculatedPositionStateId", Devart.Data.SqlServer.SqlType.Int).Value = IndentCalculatedPositionStateId;
                cm.Parameters.Add("AgentId", Devart.Data.SqlServer.SqlType.BigInt).Value = AgentId;
                // ReadProperty reads the calculated values without CSLA's authorization check.
                cm.Parameters.Add("CalculatedNumberOfPackages", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(CalculatedNumberOfPackagesProperty);
                cm.Parameters.Add("CalculatedTotalWeight", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(CalculatedTotalWeightProperty);
                cm.Parameters.Add("CalculatedTotalVolume", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty(CalculatedTotalVolumeProperty);
                cm.Parameters.Add("DepositManualUnblocked", Devart.Data.SqlServer.SqlType.Bit).Value = DepositManualUnblocked;
                cm.Parameters.Add("JobReference", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = JobReference;
                cm.Parameters.Add("DeliveryNotice", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = DeliveryNotice;
                cm.Parameters.Add("ContactNotice", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = ContactNotice;
                cm.Parameters.Add("IndentAdministrativeUserId", Devart.Data.SqlServer.SqlType.BigInt).Value = IndentAdministrativeUserId ?? (object)DBNull.Value;

                cm.Parameters.Add("BankAccountOwner", Devart.Data.SqlServer.SqlType.VarChar, 255).Value = BankAccountOwner;
                cm.Parameters.Add("BankAccountIBAN", Devart.Data.SqlServer.SqlType.VarChar, 34).Value = BankAccountIBAN;
                cm.Parameters.Add("BankAccountBIC", Devart.Data.SqlServer.SqlType.VarChar, 11).Value = BankAccountBIC;
            }
            cm.Parameters.Add("NewTIMESTAMP", Devart.Data.SqlServer.SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;
        }

        /// <summary>
        /// Do child object post update operations.
        /// </summary>
        /// <param name="cm"></param>
        protected override void PostUpdate(Devart.Data.SqlServer.SqlCommand cm)
        {
            // Keeping the new timestamp lets the next save of this object pass the check in
            // PrepareUpdate.
            timestamp = (byte[])cm.Parameters["NewTIMESTAMP"].Value;

            // Manager data, expense states and temporary articles are handled before the updated
            // event is published.
            manager.SaveManagerData();

            RefreshAllExpensesPositionState();

            // convert article and positions
            ConvertToNonTempArticles();

            var indentUpdatedEvent = ServiceBusEventFactory.CreateEvent<IndentUpdatedEvent>();
            indentUpdatedEvent.PriId = PrimaryId;

            ServiceBusHelper.Publish(indentUpdatedEvent);
        }

        /// <summary>
        /// Refreshes all state on all edpenses.
        /// </summary>
        private void RefreshAllExpensesPositionState()
        {
            // Each expense position has its state recalculated on the server by its
            // IndentPositionId.
            foreach (var position in IndentPositions)
            {
                if (position.IsExpense)
                {
                    IndentStateCalculator.UpdateExpensePositionState(position.IndentPositionId);
                }
            }
        }

        /// <summary>
        /// Update indent positions.
        /// </summary>
        /// <param name="cn">Connection</param>
        private void UpdatePositions(Devart.Data.SqlServer.SqlConnection cn)
        {
            // Notifications stay off while the position list saves. The returned map of changed
            // belongs-to ids is then applied to the custom events.
            SuppressChildChangedEvents = true;
            var dict = IndentPositions.Update(cn, this, null);

            IndentAssignedCustomEvents.ApplyChangedBelongsToPositionIds(dict);
            SuppressChildChangedEvents = false;
            foreach (var position in IndentPositions)
            {
                ArrayList articleList = new ArrayList(), relayList = new ArrayList(),
                    bettermentDetailsList = new ArrayList(), positionList = new ArrayList();

                // Files of a converted source position are copied to the saved position.
                if (position.ConvertSourceId != 0)
                    BeldelinFileList.CopyFilesOnServer(position.ConvertSourceType, position.ConvertSourceId, PrimaryReferenceType.IndentPosition, position.IndentPositionId);

                // A position without betterments gets HandleLacs 0.
                if (position.IndentBetterments.Count == 0)
                    position.SetHandleLacs(0);

                // The lists grow by one betterment per step, and the command runs after each one.
                // For example, three betterments give runs with 1, 2 and 3 entries, and the
                // HandleLacs of the last run stays.
                foreach (var betterment in position.IndentBetterments)
                {
                    articleList.Add(betterment.LinkArticleColorSizeId);
                    relayList.Add(betterment.BettermentPositionId);
                    bettermentDetailsList.Add(betterment.BettermentDetailsId);
                    positionList.Add(betterment.IndentBettermentId);
                    var cmd = new Library.Commands.IndentManagement.IndentCheckAndSetCommand(position.IndentPositionId, PrimaryReferenceType.Indent, StringHelper.CreateFromArray(articleList), StringHelper.CreateFromArray(relayList), StringHelper.CreateFromArray(bettermentDetailsList), StringHelper.CreateFromArray(positionList), false);
                    cmd.ExecuteOnServer();
                    position.SetHandleLacs(cmd.NewHandleLacs);

                    if(betterment.ConvertSourceId != 0)
                        BeldelinFileList.CopyFilesOnServer(betterment.ConvertSourceType, betterment.ConvertSourceId, PrimaryReferenceType.IndentBetterment, betterment.IndentBettermentId);
                }
            }
        }

        /// <summary>
        /// Do child object post update operations.
        /// </summary>
        /// <param name="cn"></param>
        protected override void UpdateChildren(Devart.Data.SqlServer.SqlConnection cn)
        {
            // Tenders to change are written first, then the managed children, then the indent
            // state is recalculated and the customer's credit limit computed.
            tenderToChangeEvents.Update(cn, this);
            FieldManager.UpdateChildren(this);
            IndentStateCalculator.UpdateIndentStateWithPositions(PrimaryId);

            Customer.CalculateCreditLimit(CustomerId);
        }

        /// <summary>
        /// Do data deletion calling the stored procedure.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            // Deleting the object itself goes through the same criteria path as the static
            // DeleteIndent.
            DataPortal_Delete(new IndentDeleteCriteria(PrimaryId));
        }

        /// <summary>
        /// Prepare the specific SqlComand before executing the delete operation.
        /// </summary>
        /// <param name="cm"></param>
        /// <param name="criteria"></param>
        protected override void PrepareDelete(Devart.Data.SqlServer.SqlCommand cm, GetByIdCriteria criteria)
        {
            // The indent is loaded again to check IsDeletable. It throws NotDeleteableException
            // when the state ids are not one of the accepted combinations.
            Indent tempIndent = GetByPrimaryId(criteria.PrimaryId);
            if (tempIndent.IsDeletable == false)
                throw new NotDeleteableException("IndentIsInUse");
            SQLIndent.Delete.PrepareSqlCommand(cm);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_Indent_DeleteParameter.IndentId), criteria.PrimaryId);
        }

        /// <summary>
        /// The deleted id is read back from the delete command's parameter, so the event carries it
        /// whichever delete path ran.
        /// </summary>
        protected override void PostDelete(Devart.Data.SqlServer.SqlCommand cm)
        {
            // The event is published once the delete command has run.
            var indentDeletedEvent = ServiceBusEventFactory.CreateEvent<IndentDeletedEvent>();
            indentDeletedEvent.PriId = (long)cm.Parameters[SQLParams.CreateParamString(TableEnums.CSLA_Indent_DeleteParameter.IndentId)].Value;

            ServiceBusHelper.Publish(indentDeletedEvent);
        }

        /// <summary>
        /// Serializable so that the criteria can pass through the DataPortal.
        /// </summary>
        [Serializable]
        private class IndentDeleteCriteria : GetByIdCriteria
        {
            public IndentDeleteCriteria(long indentId) : base(indentId) { }
        }

        #endregion

        #region ModelCommandObject Member
        /// <summary>
        /// Get an indent from the server for creating the Xml
        /// </summary>
        /// <param name="primaryId"></param>
        /// <returns></returns>
        internal static Indent GetByPrimaryIdOnServer(long primaryId)
        {
            // Builds the indent directly and calls DataPortal_Fetch in the current process,
            // without going through the DataPortal. It must run where the database is reachable,
            // and its manager is not rebound.
            Indent retval = new Indent();
            retval.DataPortal_Fetch(new GetByIdCriteria(primaryId));
            return retval;
        }
        #endregion

        #region Business methods

        /// <summary>
        /// Retrieves the active indentId if needed.
        /// Inactive indents arise from method indentOrder.copy().
        /// </summary>
        /// <param name="indentId">IndentId</param>
        /// <returns>An active indentOrder.indentId</returns>
        public static long GetActiveIndentId(long indentId)
        {
            try
            {
                // DataPortal exceptions are unwrapped so callers see the business exception.
                var cmd = DataPortal.Execute(new GetActiveIndentIdCommand(indentId));
                return cmd.Result;
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// This overload also sends the loaded timestamp. PrepareInsert and PrepareUpdate use it to
        /// detect a newer saved version.
        /// </summary>
        public static long GetActiveIndentId(long indentId, byte[] timestamp)
        {
            try
            {
                var cmd = DataPortal.Execute(new GetActiveIndentIdCommand(indentId, timestamp));
                return cmd.Result;
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Alters discounts so sellingPrice is equal to given value.
        /// Price must be smaller or equal to current sellingPrice.
        /// </summary>
        /// <param name="newSellingPrice">New sellingPrice value</param>
        public void SetSellingPriceTo(decimal newSellingPrice)
        {
            // Sets all discounts to 0, then splits the totals into discountable positions and
            // betterments (DiscountArticle true and the position's calculated state id 12) and
            // everything else. It then gives every discountable item the same percentage. For
            // example, discountable 800, other 200 and target 900 give (800 - 700) / 800 = 12.5%.
            decimal registeredPrices = 0;
            decimal otherPrices = 0;

            foreach (var position in IndentPositions)
            {
                position.SellingPriceDiscountValue = 0;
                if (position.DiscountArticle && position.CalculatedPositionStateId == 12)
                {
                    registeredPrices += position.SellingPricePositionTotal;
                }
                else
                {
                    otherPrices += position.SellingPricePositionTotal;
                }

                foreach (var item in position.IndentBetterments)
                {
                    item.SellingPriceDiscountValue = 0;
                    // Betterments are judged against the state id of their position, and their
                    // setup cost counts together with their total.
                    if (item.DiscountArticle && position.CalculatedPositionStateId == 12)
                    {
                        registeredPrices += item.SellingPricePositionTotal;
                        registeredPrices += item.SetupCostVK;
                    }
                    else
                    {
                        otherPrices += item.SellingPricePositionTotal;
                        otherPrices += item.SetupCostVK;
                    }
                }
            }

            // With no discountable price, no percentage can be computed, and dividing by
            // registeredPrices would fail.
            if (registeredPrices <= 0)
            {
                throw new InvalidOperationException("NoDiscountableAndChangeablePositionHasPrice");
            }

            // A target above the current total gives a negative discount. For example, target 1100
            // with the numbers above gives -12.5%.
            var calculatedPrice = newSellingPrice - otherPrices;
            var calculatedDiscountValue = registeredPrices - calculatedPrice;
            var calculatedDiscount = ((calculatedDiscountValue / registeredPrices) * 100);

            foreach (var position in IndentPositions)
            {
                if (position.DiscountArticle && position.CalculatedPositionStateId == 12)
                    position.SellingPriceDiscountValue = calculatedDiscount;

                foreach (var item in position.IndentBetterments)
                {
                    if (item.DiscountArticle && position.CalculatedPositionStateId == 12)
                        item.SellingPriceDiscountValue = calculatedDiscount;
                }
            }
        }

        /// <summary>
        /// Works like SetSellingPriceTo, but uses totals and setup costs that include tax, so the
        /// target is a price with tax.
        /// </summary>
        public void SetSellingPriceWithTaxTo(decimal newSellingPrice)
        {
            decimal registeredPrices = 0;
            decimal otherPrices = 0;

            foreach (var position in IndentPositions)
            {
                position.SellingPriceDiscountValue = 0;
                if (position.DiscountArticle && position.CalculatedPositionStateId == 12)
                {
                    registeredPrices += position.SellingPricePositionTotalWithTax;
                }
                else
                {
                    otherPrices += position.SellingPricePositionTotalWithTax;
                }

                foreach (var item in position.IndentBetterments)
                {
                    item.SellingPriceDiscountValue = 0;
                    if (item.DiscountArticle && position.CalculatedPositionStateId == 12)
                    {
                        registeredPrices += item.SellingPricePositionTotalWithTax;
                        registeredPrices += item.SetupCostVKWithTax;
                    }
                    else
                    {
                        otherPrices += item.SellingPricePositionTotalWithTax;
                        otherPrices += item.SetupCostVKWithTax;
                    }
                }
            }

            if (registeredPrices <= 0)
            {
                throw new InvalidOperationException("NoDiscountableAndChangeablePositionHasPrice");
            }

            var calculatedPrice = newSellingPrice - otherPrices;
            var calculatedDiscountValue = registeredPrices - calculatedPrice;
            var calculatedDiscount = ((calculatedDiscountValue / registeredPrices) * 100);

            foreach (var position in IndentPositions)
            {
                if (position.DiscountArticle && position.CalculatedPositionStateId == 12)
                    position.SellingPriceDiscountValue = calculatedDiscount;

                foreach (var item in position.IndentBetterments)
                {
                    if (item.DiscountArticle && position.CalculatedPositionStateId == 12)
                        item.SellingPriceDiscountValue = calculatedDiscount;
                }
            }
        }

        /// <summary>
        /// Gets the selling price value in the currency of the customer
        /// </summary>
        public decimal SellingPriceWithTaxInCustomerCurrency
        {
            get
            {
                // Rounds to two places with midpoints away from zero. For example, 100.125 × 1.1 =
                // 110.1375 gives 110.14.
                return Math.Round(SellingPriceWithTax * CustomerCurrencyFactor, 2, MidpointRounding.AwayFromZero);
            }
        }
        /// <summary>
        /// Get new CustomerAdress-, ContactPerson-, PaymentMode-, Branch-, Sign- and CustomerDiscountObjects from the DB.
        /// </summary>
        /// <param name="newCheck"></param>
        public void GetCustomerActualInformations(bool newCheck)
        {
            // CustomerId 0 uses a new empty customer, so the address check still gets an object.
            Customer customer;
            if (CustomerId != 0)
                customer = Customer.GetCustomer(CustomerId);
            else
                customer = Customer.NewCustomer();

            GetCustomerActualInformations(customer, newCheck);
        }

        /// <summary>
        /// Get new  Branch-, Sign- and CustomerDiscountObjects from the given customer.
        /// </summary>
        /// <param name="customer">Customer</param>
        /// <param name="newCheck">newCheck</param>
        public void GetCustomerActualInformations(Customer customer, bool newCheck)
        {
            // Without newCheck, only the first call does any work. SetNewCustomer sets the counter
            // back to 0.
            if (!newCheck && CallCounterGetCustomerActualInformations >= 1)
                return;
            CallCounterGetCustomerActualInformations++;

            // The changed-customer list is cleared with list-change events off, so listeners do
            // not see the clear.
            MyChangedDataListCustomer.RaiseListChangedEvents = false;
            MyChangedDataListCustomer.Clear();
            MyChangedDataListCustomer.RaiseListChangedEvents = true;

            CheckCustomerAddresses(customer);
        }

        /// <summary>
        /// Add a new position item into the indent positions list.
        /// </summary>
        /// <param name="linkArticleColorSizeId">LinkArticleColorSizeId</param>
        /// <param name="quantity">Quantity</param>        
        /// <returns>New indent position</returns>
        public IndentPosition AddNewIndentPosition(long linkArticleColorSizeId, Quantity quantity, bool withAutoAdd = false)
        {
            // Builds the position from the color-size id, then sets customer, price groups, insert
            // date, quantity, tax flag and stock-order flag before adding it.
            IndentPosition retval = IndentPosition.GetIndentPosition(linkArticleColorSizeId, AgentLanguageId, TenderIndentAddress.PostAddress.Language, PrimaryId, StorageLocationId);
            retval.CustomerId = CustomerId;
            retval.PriceGroupSignIdList = PriceGroups.GetIdList();
            retval.InsertDateForPriceCalculation = DateInsert;

            retval.Quantity = quantity;
            // The new position is numbered one past the current count. CopyPosition uses
            // GetNextSortNumber instead.
            retval.SortNumber = IndentPositions.Count + 1;
            retval.SaleTaxIsActiv = UseMwst;
            retval.OrderingStockArticlesAllowed = _orderingStockArticlesAllowed;

            // The correction quantity, and for expenses the used quantity, start at zero in the
            // position's unit.
            retval.CalculationCorrectionQuantity = retval.Quantity.CreateZero();

            if (retval.IsExpense)
                retval.ExpenseQuantityUsed = retval.Quantity.CreateZero();

            // Adding raises the item-added notification. Unless notifications are suppressed,
            // OnChildChanged then adds the position's custom events and recalculates prices.
            IndentPositions.Add(retval);
            retval.CheckRules();

            ProcessArticleGroupsAndDicountForPosition(retval);
            // Automatic inserts can add further positions or betterments, and these may call
            // AddNewIndentPosition again. The method still returns the position that was asked
            // for.
            DoAutomaticalInsert(retval);
            // Only the top call can trigger auto-add, because DoArticleAutoAdd passes false for
            // every position it adds.
            if (withAutoAdd)
            {
                DoArticleAutoAdd(retval);
            }

            UpdateAllSaleTaxIsActiv();
            CalculateSellingPrice();
            CalculateBuyingPrice();

            // The manager is rebound last, so it covers every position added during this call.
            manager.RebindToIndent();
            return retval;
        }

        /// <summary>
        /// For positions of type Article only, adds each entry of the auto-add list as a position
        /// that belongs to the given one, with optional print flags and the product's supplier.
        /// </summary>
        private void DoArticleAutoAdd(IndentPosition position)
        {
            if (position.ArticleType != PrimaryReferenceType.Article)
                return;

            var autoAddList = ArticleAutoAddItemCollection.GetList();
            foreach (var item in autoAddList)
            {
                var newPosition = AddNewIndentPosition(item.LinkArticleColorSizeId, item.Quantity, false);
                newPosition.AutoAddWithUseProductSupplier = item.UseProductSupplier;
                newPosition.BelongsToPosition = position.IndentPositionId;

                if (item.PrintPositionPredefine != null)
                    newPosition.PrintPosition = item.PrintPositionPredefine.Value;
                if (item.PrintPricePredefine != null)
                    newPosition.PrintPositionOnlyPrice = item.PrintPricePredefine.Value;

                // When the entry asks for the product supplier, the added position switches to the
                // original position's supplier.
                if (item.UseProductSupplier)
                    newPosition.ChangeSupplier(position.SupplierId, true, newPosition.ArticleNumber);
            }
        }

        /// <summary>
        /// Replaces an position item by a new position with standard values.
        /// </summary>
        /// <param name="position">IndentPosition to be replaced</param>
        /// <param name="linkArticleColorSizeId">LinkArticleColorSizeId</param>
        /// <param name="quantity">Quantity</param>        
        /// <returns>New indent position</returns>
        public IndentPosition ReplacePosition(IndentPosition position, long linkArticleColorSizeId, Quantity quantity)
        {
            // Replaces the article of an existing position in place, keeps its order, dates and
            // belongs-to quantity settings, and leaves notifications off until one recalculation
            // at the end.
            SuppressChildChangedEvents = true;

            IndentPosition positionWithNewArticle = IndentPosition.GetIndentPosition(linkArticleColorSizeId, AgentLanguageId, TenderIndentAddress.PostAddress.Language, PrimaryId, StorageLocationId);

            if (position.IndentBetterments.Count != 0)
            {
                foreach (var oldBetterment in position.IndentBetterments)
                {
                    // Betterments with a piece unit need an article with a piece unit. The flag is
                    // reset before the throw, so the indent is not left with notifications off.
                    if (oldBetterment.BuyingPriceBaseQuantity.Unit.UnitType == "piece")
                    {
                        if (positionWithNewArticle.BuyingPriceBaseQuantity.Unit.UnitType != "piece")
                        {
                            SuppressChildChangedEvents = false;
                            throw new InvalidOperationException("CantReplaceBecausePiceBettermentsNotAllowedOnNonPiceArticles");
                        }
                    }
                }
            }

            // These values would be overwritten by CopyContent, so they are saved here and
            // restored after the copy.
            int sortNumber = position.SortNumber;
            var latestDeliveryDate = position.LatestDeliveryDate;
            var earlyDeliveryDate = position.EarlyDeliveryDate;
            var belongsToQuantityNumerator = position.BelongsToQuantityNumerator;
            var belongsToQuantityDenominator = position.BelongsToQuantityDenominator;
            var belongsToResultRoundDigits = position.BelongsToResultRoundDigits;
            var belongsToQuantityType = position.BelongsToQuantityType;

            position.CopyContent(positionWithNewArticle, position);
            position.ClearRelayListArticle();

            position.LatestDeliveryDate = latestDeliveryDate;
            position.EarlyDeliveryDate = earlyDeliveryDate;
            position.SortNumber = sortNumber;

            position.Quantity = position.Quantity.CreateZero();
            position.Quantity = quantity;
            position.CustomerId = CustomerId;
            position.PriceGroupSignIdList = PriceGroups.GetIdList();
            position.SaleTaxIsActiv = UseMwst;
            position.BelongsToQuantityNumerator = belongsToQuantityNumerator;
            position.BelongsToQuantityDenominator = belongsToQuantityDenominator;
            position.BelongsToResultRoundDigits = belongsToResultRoundDigits;
            position.BelongsToQuantityType = belongsToQuantityType;
            position.CalculationCorrectionQuantity = position.Quantity.CreateZero();

            if (position.IsExpense)
                position.ExpenseQuantityUsed = position.Quantity.CreateZero();

            // HaveBetterment is set when the position still has betterments after the copy.
            if (position.IndentBetterments.Count != 0)
                position.HaveBetterment = true;

            ProcessArticleGroupsAndDicountForPosition(position);
            SuppressChildChangedEvents = false;
            // One recalculation runs after notifications are turned back on, instead of one per
            // changed property.
            IndentPositions_ListChanged();

            return position;
        }


        /// <summary>
        /// Copy an existing indent position into a new indent position.
        /// </summary>
        /// <param name="indentPosition">The position to copy</param>
        /// <param name="copyWithBetterments">Copy mit betterments</param>
        /// <returns>New indent position</returns>
        public IndentPosition CopyPosition(IndentPosition indentPosition, bool copyWithBetterments)
        {
            // Copies a position into a new one added to this indent, optionally with its
            // betterments. Sub-articles are always copied.
            var retval = IndentPosition.NewIndentPosition();

            retval.CopyContent(indentPosition, retval);
            // A copied temporary position loses its article links, so saving creates a new article
            // for it.
            if (indentPosition.IsTemp)
            {
                retval.ArticleId = 0;
                retval.LinkArticleColorSizeId = 0;
            }

            if (indentPosition.IsExpense)
                retval.ExpenseQuantityUsed = indentPosition.ExpenseQuantityUsed.CreateZero();

            retval.SortNumber = IndentPositions.GetNextSortNumber();

            // Delivery dates today or earlier become today.
            if (retval.EarlyDeliveryDate <= DateTime.Today)
                retval.EarlyDeliveryDate = DateTime.Today;

            if (retval.LatestDeliveryDate <= DateTime.Today)
                retval.LatestDeliveryDate = DateTime.Today;

            IndentPositions.Add(retval);
            // The manager is rebound after the new position is added, so it includes it.
            manager.RebindToIndent();
            foreach (var item in indentPosition.IndentSubArticles)
            {
                var newPosition = IndentPosition.NewIndentPosition();
                newPosition.CopyContent(item, newPosition);
                // Sub-articles are numbered after the parent was added, so their sort numbers
                // follow the parent's.
                newPosition.SortNumber = IndentPositions.GetNextSortNumber();
                retval.IndentSubArticles.Add(newPosition);
            }
            if (copyWithBetterments)
            {
                foreach (IndentBetterment oldNewBetterment in indentPosition.IndentBetterments)
                {
                    IndentBetterment newNewBetterment = IndentBetterment.NewObject();
                    newNewBetterment.CopyContent(oldNewBetterment, newNewBetterment);
                    retval.IndentBetterments.Add(newNewBetterment);
                    // Adding the betterment raises the item-added notification, in which
                    // OnChildChanged applies the indent discounts through SetDiscount. The source
                    // discount is assigned after Add, so it is the one that stays.
                    newNewBetterment.SellingPriceDiscountValue = oldNewBetterment.SellingPriceDiscountValue;
                }
            }
            retval.CheckValidationRules();
            return retval;
        }

        /// <summary>
        /// Copy the given betterment to the targetPosition
        /// </summary>
        /// <param name="bettermentToCopy">The betterment to copy</param>
        /// <param name="targetPosition">The position to insert the new betterment object into</param>
        /// <returns>The new betterment object</returns>
        public IndentBetterment CopyBetterment(IndentBetterment bettermentToCopy, IndentPosition targetPosition)
        {
            // Copies a betterment onto another position, takes the target position's quantity, and
            // avoids position ids that clash among the high automatic ids.
            IndentBetterment result = IndentBetterment.NewObject();

            result.CopyContent(bettermentToCopy, result);
            result.SetQuantity(targetPosition.Quantity);

            // Clashes are resolved only for BettermentPositionId 9000000 or above, the range in
            // which DoAutomaticalInsert adds betterments. For example, a copy with id 9000000 on a
            // target holding two betterments with the same color-size and details ids becomes
            // 9000002.
            if (targetPosition.IndentBetterments.Contains(result.LinkArticleColorSizeId, result.BettermentPositionId, result.BettermentDetailsId) && result.BettermentPositionId >= 9000000)
            {
                // find next free BettermentPositionId
                foreach (var indentPosition in targetPosition.IndentBetterments)
                {
                    if (indentPosition.LinkArticleColorSizeId == result.LinkArticleColorSizeId && indentPosition.BettermentDetailsId == result.BettermentDetailsId)
                    {
                        result.BettermentPositionId = result.BettermentPositionId + 1;
                    }
                }

                // Ids from 9000020 upward are refused, which leaves 20 ids in this range.
                if (result.BettermentPositionId >= 9000020)
                    throw new InvalidOperationException("CantHandleSoMuchBetterments");
            }

            targetPosition.IndentBetterments.Add(result);
            // The discount is assigned after Add, for the same reason as in CopyPosition, so the
            // source discount stays.
            result.SellingPriceDiscountValue = bettermentToCopy.SellingPriceDiscountValue;
            targetPosition.CheckValidationRules();

            return result;
        }

        /// <summary>
        /// Add a new indent position with values of a temple article.
        /// </summary>
        /// <param name="articleName">The articleName of the temple article</param>
        /// <param name="articleDescription">The articleDescription of the temple article</param>
        /// <param name="articleNumber">The articleNumber of the temple article</param>
        /// <param name="myArticleNumber">The myArticleNumber of the temple article</param>
        /// <param name="supplierName">The supplierName of the temple article</param>
        /// <param name="supplierId">The supplierId of the temple article</param>
        /// <param name="quantity">The quantity of the temple article</param>        
        /// <returns>New indent position</returns>
        public IndentPosition AddNewIndentPositionFromTempArticle(string articleName, string articleDescription, string articleNumber, string myArticleNumber, long supplierId, string supplierName, long saleTaxId, decimal salePercent, Quantity quantity)
        {
            // Builds a temporary position from typed values. The same name and description go into
            // the customer, supplier and own texts, in the customer, supplier and agent languages.
            IndentPosition indPos = IndentPosition.NewIndentPosition();
            Supplier supplier = Supplier.GetSupplier(supplierId);

            indPos.CustomerTextArticleName = articleName;
            indPos.CustomerTextArticleDescription = articleDescription;
            indPos.CustomerTextLanguage = CustomerLanguageId;

            indPos.SupplierTextArticleName = articleName;
            indPos.SupplierTextArticleDescription = articleDescription;
            indPos.SupplierTextLanguage = supplier.LanguageId;

            indPos.OwnTextArticleName = articleName;
            indPos.OwnTextArticleDescription = articleDescription;
            indPos.OwnTextLanguage = AgentLanguageId;

            indPos.ArticleNumber = articleNumber;
            indPos.MyArticleNumber = myArticleNumber;
            indPos.SupplierId = supplierId;
            indPos.SupplierName = supplierName;
            // IsTemp with ArticleId 0 makes ProcessTempPositions create a real article when the
            // indent is saved.
            indPos.IsTemp = true;

            indPos.SortNumber = IndentPositions.GetNextSortNumber();

            indPos.CustomerId = CustomerId;
            indPos.PriceGroupSignIdList = PriceGroups.GetIdList();

            indPos.SaleTaxId = saleTaxId;
            indPos.SalePercent = salePercent;
            indPos.SaleTaxIsActiv = UseMwst;

            // Rules run once before the base quantities are filled in and again after the position
            // is added.
            indPos.CheckRules();

            // All base quantities are 1, and the belongs-to, correction and delivered quantities
            // are 0.
            indPos.BuyingPriceBaseQuantity = new Quantity(1);
            indPos.SellingPriceBaseQuantity = new Quantity(1);
            indPos.PurchaseOrderBaseQuantity = new Quantity(1);
            indPos.PackageExpenseUnit = new Quantity(1);
            indPos.MinimumPurchaseOrderQuantity = new Quantity(1);

            indPos.BelongsToQuantityNumerator = new Quantity(0);

            indPos.CalculationCorrectionQuantity = new Quantity(0);
            indPos.DeliveredAmount = new Quantity(0);

            indPos.Quantity = quantity;


            indPos.DiscountArticle = true;

            // The supplier currency values come from currency id 1.
            Currency eur = Currency.GetById(1);
            indPos.SupplierCurrencyId = eur.CurrencyId;
            indPos.SupplierCurrencyFactor = eur.BuyingFactor;
            indPos.SupplierCurrencyDialogSign = eur.DialogSign;

            indPos.SellingRelays = new SmallRelayList(new Quantity(1));
            indPos.BuyingRelays = new SmallRelayList(new Quantity(1));

            IndentPositions.Add(indPos);

            indPos.CheckRules();
            UpdateAllSaleTaxIsActiv();
            CalculateSellingPrice();
            CalculateBuyingPrice();

            manager.RebindToIndent();

            return indPos;
        }

        /// <summary>
        /// Add a new indent position from an article composite and sub articles of that article + single article as position if exists.
        /// </summary>
        /// <param name="articleId">The compositeArticleId</param>
        /// <param name="quantity">Quantity of the compositeArticle</param>
        /// <param name="packageMode">The packing position mode</param>
        /// <returns>The composite position if existing</returns>
        public IndentPosition AddNewIndentPositionFromComposite(long articleId, Quantity quantity, PositionPackageMode packageMode, long lacsId)
        {
            // Handles only NotAsPackage and NotAsPackageButWithCostArticleBoxing. Any other mode
            // adds nothing, only recalculates prices, and returns null.
            IndentPosition retval = null;

            Article composite = Article.GetArticle(articleId, Language.DefaultLanguage);

            if (packageMode == PositionPackageMode.NotAsPackage || packageMode == PositionPackageMode.NotAsPackageButWithCostArticleBoxing)
            {
                long belongsToPositionId = 0;

                if (packageMode == PositionPackageMode.NotAsPackageButWithCostArticleBoxing)
                {
                    // The header position is built from the article stored under id long.MaxValue.
                    // The composite's own position is loaded only as a source of prices,
                    // quantities and texts and is never added.
                    var unknownArticle = Article.GetArticle(long.MaxValue);

                    IndentPosition unknownArticlePosition = IndentPosition.GetIndentPosition(unknownArticle.ArticleColorSizes[0].LinkArticleColorSizeId, AgentLanguageId, TenderIndentAddress.PostAddress.Language, PrimaryId, StorageLocationId);
                    IndentPosition compositeArticlePosition = IndentPosition.GetIndentPosition(lacsId, AgentLanguageId, TenderIndentAddress.PostAddress.Language, PrimaryId, StorageLocationId);

                    unknownArticlePosition.SortNumber = IndentPositions.Count + 1;
                    unknownArticlePosition.CustomerId = CustomerId;
                    unknownArticlePosition.PriceGroupSignIdList = PriceGroups.GetIdList();

                    var unknownArticleGroups = compositeArticlePosition.GetArticleGroupsFromArticle();
                    IndentArticleGroups.Add(unknownArticleGroups);
                    unknownArticlePosition.LinkIndentArticleGroups.Add(unknownArticleGroups);
                    unknownArticlePosition.SetDiscount(IndentDiscounts);
                    unknownArticlePosition.Absolute = true;

                    compositeArticlePosition.Quantity = quantity;
                    compositeArticlePosition.SortNumber = IndentPositions.Count + 1;
                    compositeArticlePosition.CustomerId = CustomerId;
                    compositeArticlePosition.PriceGroupSignIdList = PriceGroups.GetIdList();
                    compositeArticlePosition.SaleTaxIsActiv = UseMwst;

                    // The header takes the composite's base quantities, quantity, tax and selling
                    // price, with buying price 0, and the article number and main supplier of the
                    // composite article.
                    unknownArticlePosition.BuyingPriceBaseQuantity = compositeArticlePosition.BuyingPriceBaseQuantity;
                    unknownArticlePosition.SellingPriceBaseQuantity = compositeArticlePosition.SellingPriceBaseQuantity;

                    unknownArticlePosition.Quantity = quantity;
                    unknownArticlePosition.CalculationCorrectionQuantity = unknownArticlePosition.Quantity.CreateZero();

                    if (unknownArticlePosition.IsExpense)
                        unknownArticlePosition.ExpenseQuantityUsed = unknownArticlePosition.Quantity.CreateZero();

                    unknownArticlePosition.SaleTaxId = compositeArticlePosition.SaleTaxId;
                    unknownArticlePosition.SalePercent = compositeArticlePosition.SalePercent;
                    unknownArticlePosition.SaleTaxIsActiv = UseMwst;
                    unknownArticlePosition.BuyingPricePosition = 0;
                    unknownArticlePosition.SellingPricePosition = compositeArticlePosition.SellingPricePosition;

                    unknownArticlePosition.MyArticleNumber = composite.MyArticleNumber;
                    unknownArticlePosition.ArticleNumber = composite.ArticleNumber;
                    unknownArticlePosition.SupplierId = composite.MainSupplier.SupplierId;
                    unknownArticlePosition.SupplierName = composite.MainSupplier.SupplierName;

                    unknownArticlePosition.CustomerTextArticleName = compositeArticlePosition.CustomerTextArticleName;
                    unknownArticlePosition.CustomerTextArticleDescription = compositeArticlePosition.CustomerTextArticleDescription;
                    unknownArticlePosition.CustomerTextInternText = compositeArticlePosition.CustomerTextInternText;
                    unknownArticlePosition.CustomerTextTenderPositionText = compositeArticlePosition.CustomerTextTenderPositionText;
                    unknownArticlePosition.CustomerTextPackingListInvoiceText = compositeArticlePosition.CustomerTextPackingListInvoiceText;
                    unknownArticlePosition.CustomerTextIndentConfirmationText = compositeArticlePosition.CustomerTextIndentConfirmationText;
                    unknownArticlePosition.CustomerTextLanguage = compositeArticlePosition.CustomerTextLanguage;

                    unknownArticlePosition.SupplierTextArticleName = compositeArticlePosition.SupplierTextArticleName;
                    unknownArticlePosition.SupplierTextArticleDescription = compositeArticlePosition.SupplierTextArticleDescription;
                    unknownArticlePosition.SupplierTextInternText = compositeArticlePosition.SupplierTextInternText;
                    unknownArticlePosition.SupplierTextPurchaseOrderText = compositeArticlePosition.SupplierTextPurchaseOrderText;
                    unknownArticlePosition.SupplierTextLanguage = compositeArticlePosition.SupplierTextLanguage;

                    unknownArticlePosition.OwnTextArticleName = compositeArticlePosition.OwnTextArticleName;
                    unknownArticlePosition.OwnTextArticleDescription = compositeArticlePosition.OwnTextArticleDescription;
                    unknownArticlePosition.OwnTextPurchaseOrderText = compositeArticlePosition.OwnTextPurchaseOrderText;
                    unknownArticlePosition.OwnTextInternText = compositeArticlePosition.OwnTextInternText;
                    unknownArticlePosition.OwnTextTenderPositionText = compositeArticlePosition.OwnTextTenderPositionText;
                    unknownArticlePosition.OwnTextPackingListInvoiceText = compositeArticlePosition.OwnTextPackingListInvoiceText;
                    unknownArticlePosition.OwnTextIndentConfirmationText = compositeArticlePosition.OwnTextIndentConfirmationText;
                    unknownArticlePosition.OwnTextLanguage = compositeArticlePosition.OwnTextLanguage;

                    // With this company right the header's selling price is 0. Without it, the sub
                    // positions below are not printed, so the price appears on one side only.
                    if (PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.AddOrderIndentsCompositeArticlesWithSinglePriceForPackage))
                        unknownArticlePosition.SellingPricePosition = 0;

                    IndentPositions.Add(unknownArticlePosition);
                    // Sub positions point at the header through this id. In NotAsPackage mode it
                    // stays 0, so the sub positions are top-level.
                    belongsToPositionId = unknownArticlePosition.PrimaryId;

                    retval = unknownArticlePosition;
                }

                foreach (Beldelin.PromotionalOffice.Library.Models.ArticleManagement.SubArticle item in composite.SubArticles)
                {
                    var indentPosition = IndentPosition.GetIndentPosition(item.LacsId, AgentLanguageId, TenderIndentAddress.PostAddress.Language, PrimaryId, StorageLocationId);

                    // Absolute sub quantities are used as they are. Others are multiplied by the
                    // composite quantity, so 2 per piece with quantity 10 gives 20.
                    indentPosition.Quantity = (item.Absolute ? item.Quantity : item.Quantity * quantity);
                    indentPosition.CalculationCorrectionQuantity = indentPosition.Quantity.CreateZero();

                    if (indentPosition.IsExpense)
                        indentPosition.ExpenseQuantityUsed = indentPosition.Quantity.CreateZero();

                    indentPosition.SortNumber = IndentPositions.Count + 1;
                    indentPosition.CustomerId = CustomerId;
                    indentPosition.PriceGroupSignIdList = PriceGroups.GetIdList();
                    indentPosition.SaleTaxIsActiv = UseMwst;

                    var articleGroups = indentPosition.GetArticleGroupsFromArticle();

                    IndentArticleGroups.Add(articleGroups);
                    indentPosition.LinkIndentArticleGroups.Add(articleGroups);

                    indentPosition.SetDiscount(this.IndentDiscounts);

                    if (packageMode == PositionPackageMode.NotAsPackageButWithCostArticleBoxing && !PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.AddOrderIndentsCompositeArticlesWithSinglePriceForPackage))
                    {
                        indentPosition.PrintPosition = false;
                        indentPosition.PrintPositionOnlyPrice = false;
                    }

                    indentPosition.BelongsToPosition = belongsToPositionId;

                    IndentPositions.Add(indentPosition);
                    indentPosition.CheckRules();
                    // The manager is rebound before each automatic insert, so positions added by
                    // it are covered as well.
                    manager.RebindToIndent();
                    DoAutomaticalInsert(indentPosition);
                    // Returns the header position in boxing mode, otherwise the first sub
                    // position.
                    if (retval == null)
                        retval = indentPosition;
                }

            }
            UpdateAllSaleTaxIsActiv();
            CalculateSellingPrice();
            CalculateBuyingPrice();

            return retval;
        }

        #endregion

        #region IXmlTenderIndentCreater Member

        /// <summary>
        /// Exposes IndentCategoriesId under the interface's name. Setting it reaches
        /// OnPropertyChanged and rebuilds the custom-event list.
        /// </summary>
        public int CategorieId
        {
            get { return IndentCategoriesId; }
            set { IndentCategoriesId = value; }
        }

        #endregion

        #region IModelCommandObject Member

        public IEnumerable<Interfaces.IXmlPosition> XmlPositions
        {
            get
            {
                // Returns an array taken at call time, so later changes to the list do not show in
                // it.
                return this.IndentPositions.ToArray();
            }
        }

        public bool CloseTenderEventsOnSave { get; set; }

        #endregion

        #region Customer

        /// <summary>
        /// Verify and set the given customer as new customer 
        /// </summary>
        /// <param name="customerId">New customerId</param>
        public void SetCustomer(long customerId)
        {
            // Loads the customer by id and applies it through SetNewCustomer.
            Customer newCustomerAdr = Customer.GetCustomer(customerId);
            SetNewCustomer(newCustomerAdr);
        }

        /// <summary>
        /// Verify and set the given CustomerId – Info as new customer.
        /// </summary>
        /// <param name="customer"></param>
        public void SetNewCustomer(Customer customer)
        {
            // Refused unless the state ids allow a customer change.
            if (!AllowChangeCustomer)
                throw new Exception(TranslatorClass.GetLanguageString("Der Kunde darf nicht mehr geändert werden"));

            // Customer data is taken from the given object in this order: credit, base customer
            // values, payment modes, branches, signs, discounts, price groups and administrative
            // user.
            MyChangedDataListCustomer.Clear();

            customerCreditUsed = customer.CreditUsed;
            base.SetCustomer(customer);
            // Payment modes come from the customer. If it has none, they come from the default ids
            // in the settings, skipping ids without a payment mode. If that setting is null, the
            // current modes stay.
            if (customer.PaymentModes.Count != 0)
                LoadProperty(IndentPaymentModesProperty, IndentPaymentModeList.CreateAssignedPaymentModeList(customer.PaymentModes.ToArray(), TenderIndentAddress.PostAddress.Language));
            else
            {
                var paymentModeIdList = POSettings.GetSettingObject(false).GetSettingLongList("DefaultValues", "DefaultPaymentModeForCreatingTenderIndent");
                if (paymentModeIdList != null)
                {
                    var result = new List<IPaymentMode>();

                    var paymentModeList = PaymentModeList.GetList(PrimaryReferenceType.Customer);
                    foreach (var id in paymentModeIdList)
                    {
                        var paymentMode = paymentModeList.GetItem(id);
                        if (paymentMode != null)
                            result.Add(paymentMode);
                    }

                    LoadProperty(IndentPaymentModesProperty, IndentPaymentModeList.CreateAssignedPaymentModeList(result, TenderIndentAddress.PostAddress.Language));
                }
            }
            LoadProperty(IndentBranchesProperty, IndentBranchList.GetIndentBranchList(customer.CustomerAssignedBranchs));
            LoadProperty(IndentSignsProperty, IndentSignList.GetIndentSignList(customer.CustomerAssignedCustomerSigns));
            // Discounts are selected by the indent's insert date.
            LoadProperty(IndentDiscountsProperty, IndentDiscountList.GetIndentDiscountList(customer.Discounts, DateInsert));

            LoadProperty(PriceGroupsProperty, AssignedPriceGroupSignList.CreateAssignedPriceGroupSignList(customer.CustomerAssignedPriceGroupSigns));

            // Setting the administrative user reaches OnPropertyChanged, which calls MarkAsNew.
            IndentAdministrativeUserId = customer.AdministrativUserId;

            PropertyHasChanged(AllowChangeCustomerProperty);
            UpdateAllowAddIndentPosition();
            PropertyHasChanged(CustomerIdProperty);

            // Sets the counter back so the following call processes the new customer.
            CallCounterGetCustomerActualInformations = 0;

            GetCustomerActualInformations(customer, false);

            // The position list takes the new customer and price groups.
            IndentPositions.CustomerId = CustomerId;
            IndentPositions.PriceGroupSignIdList = PriceGroups.GetIdList();

            UpdateAllSaleTaxIsActiv();

            // A saved indent becomes an insert of a new version when the customer changes,
            // provided it is not closed.
            MarkAsNew();

            BusinessRules.CheckRules();
        }
        #endregion

        #region Sales

        /// <summary>
        /// Calculate selling price.
        /// </summary>
        protected override void CalculateSellingPrice()
        {
            // The selling price is the positions' total rounded to two places, midpoints away from
            // zero. For example, 1234.565 gives 1234.57.
            decimal sell = IndentPositions.SellingPrice;

            sell = Math.Round(sell, 2, MidpointRounding.AwayFromZero);

            SellingPrice = sell;
        }

        /// <summary>
        /// Calculate buying price.
        /// </summary>
        protected override void CalculateBuyingPrice()
        {
            // The buying price is taken without rounding.
            decimal buyingPrice = IndentPositions.BuyingPriceEuro;

            BuyingPrice = buyingPrice;
        }

        private SaleTaxValueList GetSaleSaleTaxValueList()
        {
            // Groups positions with active sales tax by percentage. Each group sums price ×
            // percent / 100 and the prices, and the tax sum is rounded only after summing. For
            // example, 19% on 100 and 50.05 gives 19 + 9.5095 = 28.5095, which becomes 28.51.
            var retval = new SaleTaxValueList();

            foreach (var position in IndentPositions)
            {
                if (position.SaleTaxIsActiv)
                {
                    if (!retval.Contains(position.SalePercent))
                        retval.Add(position.SalePercent, 0, 0);

                    retval[position.SalePercent].Value += (position.SellingPrice * position.SalePercent / 100);
                    retval[position.SalePercent].Price += position.SellingPrice;
                }
            }
            foreach (var item in retval)
            {
                item.Value = Math.Round(item.Value, 2, MidpointRounding.AwayFromZero);
            }

            return retval;
        }

        /// <summary>
        /// Built again on every read; nothing is cached.
        /// </summary>
        [Bindable(BindableSupport.Yes)]
        public SaleTaxValueList SaleTaxValueList { get { return GetSaleSaleTaxValueList(); } }

        /// <summary>
        /// Update saleTaxIsActive for all sub components.
        /// </summary>
        protected override void UpdateAllSaleTaxIsActiv()
        {
            // Pushes the indent's UseMwst value down to every position.
            IndentPositions.SaleTaxIsActiv = UseMwst;
        }

        /// <summary>
        /// Gets the margin of the indent.
        /// </summary>
        public decimal Margin
        {
            get { return Calculation.GetMarginWith2Decimals(SellingPrice, BuyingPrice); }
        }

        /// <summary>
        /// Gets the margin of the indent in euro.
        /// </summary>
        public decimal MarginEuro
        {
            // A plain difference with no rounding, unlike Margin.
            get { return SellingPrice - BuyingPrice; }
        }

        /// <summary>
        /// Gets the margin of the indent in percent.
        /// </summary>
        public decimal MarginPercent
        {
            get { return Calculation.GetMarginPercent(SellingPrice, BuyingPrice); }
        }

        #endregion

        #region Discount

        /// <summary>
        /// The position's article groups are added to the indent and linked to the position, and
        /// the indent discounts are applied to it.
        /// </summary>
        private void ProcessArticleGroupsAndDicountForPosition(IndentPosition position)
        {
            var articleGroups = position.GetArticleGroupsFromArticle();

            IndentArticleGroups.Add(articleGroups);
            position.LinkIndentArticleGroups.Add(articleGroups);

            position.SetDiscount(IndentDiscounts);
        }

        #endregion

        #region State

        /// <summary>
        /// Gets a value indicating whether this indent has a successor.
        /// </summary>
        public bool HasSuccessor
        {
            get
            {
                return hasSuccessor;
            }
        }

        #endregion



        #region AutomaticalInsert

        private void DoAutomaticalInsert(IndentPosition position)
        {
            DoAutomaticalInsert(position.LinkArticleColorSizeId, position);
        }

        private void DoAutomaticalInsert(IndentPosition position, IndentBetterment betterment)
        {
            DoAutomaticalInsert(betterment.LinkArticleColorSizeId, position);
        }

        /// <summary>
        /// For every automatic-insert entry of a color-size id, adds a betterment, a composite or a
        /// plain position. Positions added here can trigger further automatic inserts.
        /// </summary>
        private void DoAutomaticalInsert(long linkArticleColorSizeId, IndentPosition position)
        {
            var automaticalInsertList = LinkLacsForAutomaticalInsertList.GetListByLinkArticleColorSizeId(linkArticleColorSizeId);

            foreach (LinkLacsForAutomaticalInsertItem item in automaticalInsertList)
            {
                bool createNewArticle = true;

                if (item.ToType == PrimaryReferenceType.Betterment)
                {
                    // The betterment gets the customer's default betterment details and position
                    // id 9000000.
                    BettermentDetailsSelectionList list = BettermentDetailsSelectionList.GetList(this.CustomerId);
                    BettermentDetailsSelectionItem bdsItem = list.GetDefaultItem();

                    BettermentDetails bd = BettermentDetails.GetByPrimaryId(bdsItem.BettermentDetailsId);

                    position.AddNewIndentBetterment(item.ToLacsId, this.AgentLanguageId, this.TenderIndentAddress.PostAddress.Language, 9000000, bd.BettermentDetailsId, this.StorageLocationId, null);
                }
                else if (item.ToType == PrimaryReferenceType.ComposedArticle)
                {
                    // When the target is already in the list, OnAddingArticleAgain lets a handler
                    // cancel. The composite is added only if Cancel stays false.
                    if (IndentPositions.Contains(item.ToLacsId))
                    {
                        var infoItem = ArticleInfoItem.GetArticleInfoItem(item.ToArticleId, PromotionalOfficePrincipalBase.User.Language);
                        var evnt = new AddingArticleAgainEventArgs(infoItem.ArticleText1, item.ToLacsId);

                        OnAddingArticleAgain(evnt);

                        createNewArticle = !evnt.Cancel;
                    }

                    if (createNewArticle)
                        AddNewIndentPositionFromComposite(item.ToArticleId, item.Quantity, PositionPackageMode.NotAsPackage, item.ToLacsId);
                }
                else
                {
                    // Plain articles follow the same rule: an existing target is added again only
                    // if no handler sets Cancel.
                    if (IndentPositions.Contains(item.ToLacsId))
                    {
                        var infoItem = ArticleInfoItem.GetArticleInfoItem(item.ToArticleId, PromotionalOfficePrincipalBase.User.Language);
                        var evnt = new Beldelin.PromotionalOffice.Library.Models.Common.AddingArticleAgainEventArgs(infoItem.ArticleText1, item.ToLacsId);

                        OnAddingArticleAgain(evnt);

                        createNewArticle = !evnt.Cancel;
                    }

                    if (createNewArticle)
                        AddNewIndentPosition(item.ToLacsId, item.Quantity, false);
                }
            }

        }
        #endregion
        #region States
        /// <summary>
        /// Turns a saved, open indent into an insert. Closed or already new indents are left alone.
        /// </summary>
        internal override void MarkAsNew()
        {
            if (IsAllowedToChange == false)
                return;

            if (IsNew)
                return;

            // The address, payment modes and price groups are marked new, but custom events only
            // as changed, so on save the first three are inserted with the new version.
            this.MarkNew();

            TenderIndentAddress.MarkAsNew();
            foreach (IndentPaymentMode assignedPaymentModeObject in IndentPaymentModes)
            {
                assignedPaymentModeObject.MarkAsNew();
            }

            foreach (IndentAssignedCustomEvent assignedCustomEventObject in IndentAssignedCustomEvents)
            {
                assignedCustomEventObject.MarkAsChanged();
            }

            foreach (AssignedPriceGroupSign item in PriceGroups)
            {
                item.MarkAsNew();
            }
        }

        /// <summary>
        /// Runs after any change to positions: it recalculates tax flags and prices, marks the
        /// indent new, sets the wish delivery date and the event dates, and makes the current user
        /// the creator.
        /// </summary>
        void IndentPositions_ListChanged(ListChangedEventArgs listChangedArgs = null)
        {
            if (indentPositionsListChangedRunning == false)
            {
                indentPositionsListChangedRunning = true;
                PropertyHasChanged(IndentPositionsProperty);
                UpdateAllSaleTaxIsActiv();
                CalculateSellingPrice();
                CalculateBuyingPrice();
                MarkAsNew();
                CalculateProductionArticlePricesForMarginCalculation(false);
                WishDeliveryDateSmartDate = IndentPositions.LatestDeliveryDate;
                IndentAssignedCustomEvents.SetIndentDeliveryDate(IndentPositions.LatestDeliveryDate);

                var userIdentity = PromotionalOfficePrincipalBase.User;
                if (userIdentity != null)
                {
                    CreatorId = userIdentity.Id;
                    CreatorFirstName = userIdentity.FirstName;
                    CreatorLastName = userIdentity.LastName;
                }

                // With list arguments, an added position gets its custom events, and after a
                // delete every event whose position no longer exists is removed.
                if (listChangedArgs != null)
                {
                    if (listChangedArgs.ListChangedType == ListChangedType.ItemAdded)
                    {
                        IndentPosition position = IndentPositions[listChangedArgs.NewIndex];
                        AddEventsForPosition(position);
                    }

                    if (listChangedArgs.ListChangedType == ListChangedType.ItemDeleted)
                    {
                        // The position ids are read during the Where call below, so they reflect
                        // the list after the delete.
                        IEnumerable<long> availablePositionsIds = IndentPositions.Select(c => c.PrimaryId);

                        List<IndentAssignedCustomEvent> eventsToRemove = IndentAssignedCustomEvents
                            .Where(c => c.BelongsToPositionId != null && availablePositionsIds.Contains(c.BelongsToPositionId.Value) == false)
                            .ToList();

                        foreach (var item in eventsToRemove)
                            IndentAssignedCustomEvents.Remove(item);
                    }
                }

                indentPositionsListChangedRunning = false;
            }
        }

        /// <summary>
        /// Adds one assigned event for each non-unique custom event of the current category.
        /// Product-type events go only to positions of type Article.
        /// </summary>
        private void AddEventsForPosition(IndentPosition position)
        {
            var indentCustomEventListWithoutUnique = IndentCustomEventList.GetList(this.IndentCategoriesId).Where(p => p.CustomEventType != CustomEventTypeEnum.Unique);

            foreach (var eventItem in indentCustomEventListWithoutUnique)
            {
                if ((eventItem.CustomEventType == CustomEventTypeEnum.Product) && (position.ArticleType != PrimaryReferenceType.Article))
                    continue;

                var assignedItem = IndentAssignedCustomEvent.CreateObject(eventItem);
                assignedItem.BelongsToPositionId = position.PrimaryId;
                assignedItem.BelongsToPositionOwnProductNumber = position.MyArticleNumber;

                IndentAssignedCustomEvents.Add(assignedItem);
            }
        }

        #endregion

        /// <summary>
        /// Clean up objects on dispose.
        /// </summary>
        /// <param name="disposing">Indicates if it's not an immediate cleanup.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed references are released only once and only when disposing. The flag is set
            // in both cases, and the base Dispose always runs.
            if (disposed == false)
            {
                if (disposing)
                {
                    manager = null;
                    if (customerContactPersonList != null)
                    {
                        customerContactPersonList.Dispose();
                        customerContactPersonList = null;
                    }
                    if (tenderToChangeEvents != null)
                    {
                        tenderToChangeEvents.Dispose();
                        tenderToChangeEvents = null;
                    }
                }
            }
            disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Closed indents refuse changes through the guarded setters and MarkAsNew.
        /// </summary>
        public bool IsAllowedToChange
        {
            get
            {
                if (IsClosed)
                    return false;
                return true;
            }
        }

        #region gettting customer informations

        private int CallCounterGetCustomerActualInformations
        {
            get { return callCounterGetCustomerActualInformations; }
            set { callCounterGetCustomerActualInformations = value; }
        }

        #endregion

        /// <summary>
        /// DataPortal exceptions are unwrapped so callers see the business exception.
        /// </summary>
        public static void MarkAsPrinted(long indentId)
        {
            try
            {
                DataPortal.Execute(new MarkAsPrintedCommand(PrimaryReferenceType.Indent, indentId));
            }
            catch (DataPortalException ex)
            {
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Both overloads pass a final buying price to SetTwinfieldFinalCalculationValueCommand,
        /// one keyed by indent id and the other by indent number text.
        /// </summary>
        public static void SetTwinfieldFinalCalculationValue(long indentId, decimal buyingPrice)
        {
            SetTwinfieldFinalCalculationValueCommand.Execute(indentId, buyingPrice);
        }

        public static void SetTwinfieldFinalCalculationValue(string indentNumber, decimal buyingPrice)
        {
            SetTwinfieldFinalCalculationValueCommand.Execute(indentNumber, buyingPrice);
        }

        #region Package Expenses


        /// <summary>
        /// Check all production articles that they are empty included
        /// </summary>
        /// <returns>false if one production article is empty</returns>
        public bool CheckProductionArticleQuantities()
        {
            // The server command runs only when the indent has at least one production article.
            // Without one, the result is true.
            bool hasProductionArticle = false;
            foreach (var position in IndentPositions)
            {
                if (position.IsProductionArticle)
                {
                    hasProductionArticle = true;
                    break;
                }
            }

            if (!hasProductionArticle)
                return true;

            return CheckProductionArticleQuantityCommand.Execute(this);
        }

        /// <summary>
        /// Check all production articles that they are empty included
        /// </summary>
        /// <param name="indentId">the indent id to check</param>
        /// <returns>false if one production article is empty</returns>
        public static bool CheckProductionArticleQuantities(long indentId)
        {
            // The overload by id always runs the command, with no local check first.
            return CheckProductionArticleQuantityCommand.Execute(indentId);
        }

        /// <summary>
        /// Calculate the package cost for all positions
        /// </summary>
        /// <param name="articleId">id of the package cost article</param>
        public void CalculatePackageExpenseUnit(long articleId)
        {
            // Adds up the packages each position needs, rounding up per position, and puts that
            // number onto the package position, creating it if needed. Article id 0 does nothing.
            if (articleId == 0)
                return;

            int quantity = 0;
            foreach (var position in IndentPositions)
            {
                if (position.PackageExpenseUnit.Amount != 0)
                {
                    // Each position counts whole units plus one for any remainder. For example,
                    // quantity 250 with unit 100 gives 2 + 1 = 3.
                    decimal localQuantity = position.Quantity / position.PackageExpenseUnit;
                    quantity += (int)localQuantity;

                    if ((position.Quantity % position.PackageExpenseUnit).Amount != 0)
                    {
                        quantity += 1;
                    }
                }
            }
            if (quantity > 0)
            {
                var article = ArticleInfoDialogItem.GetByArticleId(articleId, false);
                
                // The color-size entry returned by GetItem(1, 1) is used. When it is missing,
                // nothing changes.
                ArticleInfoDialogColorSizeItem acsItem = article.ColorSizeList.GetItem(1, 1);
                if (acsItem == null)
                    return;

                IndentPosition oldPositionForPackge = null;
                // When several positions use that color-size id, the last one found is updated.
                foreach (IndentPosition item in IndentPositions)
                {
                    if (item.LinkArticleColorSizeId == acsItem.LinkArticleColorSizeId)
                        oldPositionForPackge = item;
                }

                // A new package position takes the article's selling base unit. An existing one
                // keeps its own unit. When no position needs packages, an existing package
                // position is left unchanged.
                if (oldPositionForPackge == null)
                {
                    AddNewIndentPosition(acsItem.LinkArticleColorSizeId, new Quantity(quantity, article.SellingPriceBaseQuantity.Unit), false);
                }
                else
                {
                    oldPositionForPackge.Quantity = new Quantity(quantity, oldPositionForPackge.Quantity.Unit);
                }
            }
        }
        #endregion

        #region IndentSelection

        /// <summary>
        /// Adds a position with an optional future delivery date, which sets both early and latest
        /// date, an optional internal text for all three text sets, and a fallback price used only
        /// when the article's price is 0.
        /// </summary>
        public void AddNewPosition(long linkArticleColorSizeId, Quantity quantity, DateTime latestDeliveryDate, string articleTextIntern, decimal pricePerPice)
        {
            var newPosition = AddNewIndentPosition(linkArticleColorSizeId, quantity, false);

            if (latestDeliveryDate > DateTime.Today)
            {
                newPosition.LatestDeliveryDate = latestDeliveryDate;
                newPosition.EarlyDeliveryDate = latestDeliveryDate;
            }

            if (!string.IsNullOrEmpty(articleTextIntern))
            {
                newPosition.OwnTextInternText = articleTextIntern;
                newPosition.CustomerTextInternText = articleTextIntern;
                newPosition.SupplierTextInternText = articleTextIntern;
            }

            if (newPosition.SellingPricePosition == 0)
                newPosition.SellingPricePosition = pricePerPice;
        }

        /// <summary>
        /// Add a new indent position item into the indent positions list.
        /// </summary>
        /// <param name="linkArticleColorSizeId">LinkArticleColorSizeId</param>
        /// <param name="quantity">Quantity</param>        
        /// <returns>New indent position as interface</returns>
        public IXmlPosition AddNewPosition(long linkArticleColorSizeId, Quantity quantity)
        {
            return AddNewIndentPosition(linkArticleColorSizeId, quantity, false);
        }

        /// <summary>
        /// Clears all payment modes
        /// </summary>
        public void ClearPaymentModes()
        {
            IndentPaymentModes.Clear();
        }

        /// <summary>
        /// Add a new payment mode to the collection
        /// </summary>
        /// <param name="item"></param>
        public void AddPaymentMode(IPaymentMode item)
        {
            // Wraps the given mode in a new IndentPaymentMode before adding it.
            IndentPaymentModes.Add(IndentPaymentMode.CreateNewObject(item));
        }

        /// <summary>
        /// Save the indent.
        /// </summary>
        /// <returns></returns>
        IXmlTenderIndentCreator IXmlTenderIndentCreator.Save()
        {
            // CSLA's Save returns the saved object, which can be a new instance, so callers should
            // use the return value.
            return Save();
        }

        /// <summary>
        /// Get all AutomaticDeliveryCodnitions that matches this indent
        /// </summary>
        /// <returns>the matched AutomaticDeliveryConditonList</returns>
        public AutomaticDeliveryConditionList GetMatchingAutomaticDeliveryConditions()
        {
            // Package count, volume and weight are calculated and stored on the indent before the
            // matching conditions are queried.
            var packageResult = IndentFactory.CalculatePackages(this);

            CalculatedNumberOfPackages = packageResult.CalculatedNumberOfPackages;
            CalculatedTotalVolume = packageResult.CalculatedTotalVolumeInCubicMilliMeter;
            CalculatedTotalWeight = packageResult.CalculatedTotalWeightInMilliGram;

            // Conditions are selected by dispatch and post country, customer, storage location,
            // dispatch type, weight, package count and goods value.
            return AutomaticDeliveryConditionList.GetList(TenderIndentAddress.DispatchAddress.CountryId, CustomerId, StorageLocationId, DispatchTypeId,
                CalculatedTotalWeight, CalculatedNumberOfPackages,
                GetValueOfGoods(), TenderIndentAddress.PostAddress.CountryId);
        }


        private decimal GetValueOfGoods()
        {
            // The value of goods leaves out expenses but includes betterment totals and setup
            // costs. For example, a position of 200 with a betterment of 30 plus setup 10 gives
            // 240.
            decimal retval = 0;
            foreach (var position in IndentPositions)
            {
                if (position.IsExpense)
                    continue;

                retval += position.SellingPricePositionTotal;

                foreach (var betterment in position.IndentBetterments)
                {
                    retval += betterment.SellingPricePositionTotal;
                    retval += betterment.SetupCostVK;
                }
            }
            return retval;
        }
        /// <summary>
        /// If ApplyCondition method results in a changes return true
        /// </summary>
        /// <param name="contition">The AutomaticDeliveryCodition used</param>
        /// <param name="amountOfExpesesToInsert">quantity for packageexpense</param>
        /// <returns>true if something was changed</returns>
        public bool ApplyCondition(AutomaticDeliveryConditionItem contition, long amountOfExpesesToInsert)
        {
            // Applies one delivery condition and reports whether anything changed: the delivery
            // term, an expense position with a quantity and optional special price, and a special
            // price for every article.
            bool modified = false;
            if (contition.DeliveryTermId != null)
            {
                if (DeliveryTermId != contition.DeliveryTermId.Value || DeliveryTermId == null)
                {
                    DeliveryTermId = contition.DeliveryTermId.Value;
                    modified = true;
                }
            }

            if (contition.ExpenseLinkArticleColorSizeId != null)
            {
                var article = Article.GetByLinkArticleColorSizeId(contition.ExpenseLinkArticleColorSizeId.Value);

                // The expense quantity uses the expense article's base unit. The expense position
                // is added when missing, and its quantity set when it differs.
                Quantity quantity = new Quantity(amountOfExpesesToInsert, article.ArticleBaseUnit);
                var position = IndentPositions.GetIndentPosition(contition.ExpenseLinkArticleColorSizeId.Value, 0);
                if (position == null)
                {
                    position = AddNewIndentPosition(contition.ExpenseLinkArticleColorSizeId.Value, quantity, false);
                    modified = true;
                }
                else if (quantity != position.Quantity)
                {
                    position.Quantity = quantity;
                    modified = true;
                }

                // The special expense price is applied only when the condition also names an
                // expense article.
                if (contition.SpecialPriceForExpense != null)
                {
                    if (position.SellingPricePosition != contition.SpecialPriceForExpense.Value)
                    {
                        position.SellingPricePosition = contition.SpecialPriceForExpense.Value;
                        modified = true;
                    }
                }
            }
            // A special article price is given to every non-expense position, and the betterment
            // totals and setup costs of those positions are set to 0.
            if (contition.SpecialPriceForArticle != null)
            {
                foreach (var position in IndentPositions)
                {
                    if (position.IsExpense)
                        continue;

                    if (position.SellingPricePosition != contition.SpecialPriceForArticle.Value)
                    {
                        position.SellingPricePosition = contition.SpecialPriceForArticle.Value;
                        modified = true;
                    }

                    foreach (var betterment in position.IndentBetterments)
                    {
                        if (betterment.SellingPricePositionTotal != 0)
                        {
                            betterment.SellingPricePositionTotal = 0;
                            modified = true;
                        }
                        if (betterment.SetupCostVK != 0)
                        {
                            betterment.SetupCostVK = 0;
                            modified = true;
                        }
                    }
                }
            }
            return modified;

        }

        /// <summary>
        /// Set the new price and type
        /// </summary>
        /// <param name="setPriceType">type</param>
        /// <param name="value">value</param>
        public void SetPrice(SetPriceTypeEnum setPriceType, decimal value)
        {
            // The type and value are stored before the switch, so they are kept even when an
            // unknown type then throws NotImplementedException.
            SetSellingPriceValue = value;
            SetSellingPriceType = setPriceType;
            switch (setPriceType)
            {
                case SetPriceTypeEnum.SetCompletePrice:
                    SetSellingPriceTo(value);
                    break;
                case SetPriceTypeEnum.SetPositionDiscoutsTo:
                case SetPriceTypeEnum.AddPercentValueToPositionDiscounts:
                case SetPriceTypeEnum.RaisePositionDiscounts:
                    SetPositionDiscounts(setPriceType, value);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Changes the discount of discountable positions and betterments (DiscountArticle and the
        /// position's calculated state id 12) in one of three ways: set, add percentage points, or
        /// lower the current discounted price by a further percentage.
        /// </summary>
        private void SetPositionDiscounts(SetPriceTypeEnum setPriceType, decimal value)
        {
            foreach (var position in IndentPositions)
            {
                if (position.DiscountArticle && position.CalculatedPositionStateId == 12)
                {
                    switch (setPriceType)
                    {
                        case SetPriceTypeEnum.SetPositionDiscoutsTo:
                            position.SellingPriceDiscountValue = value;
                            break;
                        case SetPriceTypeEnum.AddPercentValueToPositionDiscounts:
                            position.SellingPriceDiscountValue += value;
                            break;
                        case SetPriceTypeEnum.RaisePositionDiscounts:
                            if (position.SellingPricePositionTotal != 0)
                            {
                                // Lowers the discounted price by value percent and turns the
                                // result back into a discount on the total. For example, total
                                // 200, discounted 180 and value 5 give 171, and (200 - 171) / 200
                                // = 14.5%.
                                var valueAsDiscount = position.SellingPricePositionWithDiscount - (position.SellingPricePositionWithDiscount / 100) * value;
                                var localValue = position.SellingPricePositionTotal - valueAsDiscount;
                                var localPercent = (localValue / position.SellingPricePositionTotal) * 100;
                                position.SellingPriceDiscountValue = localPercent;
                            }

                            break;
                        default:
                            throw new NotImplementedException();
                    }
                }
                foreach (var betterment in position.IndentBetterments)
                {
                    if (betterment.DiscountArticle && position.CalculatedPositionStateId == 12)
                    {
                        switch (setPriceType)
                        {
                            case SetPriceTypeEnum.SetPositionDiscoutsTo:
                                betterment.SellingPriceDiscountValue = value;
                                break;
                            case SetPriceTypeEnum.AddPercentValueToPositionDiscounts:
                                betterment.SellingPriceDiscountValue += value;
                                break;
                            case SetPriceTypeEnum.RaisePositionDiscounts:
                                // Betterments with a zero total are skipped, which avoids dividing
                                // by zero.
                                if (betterment.SellingPricePositionTotal != 0)
                                {
                                    var valueAsDiscount = betterment.SellingPricePositionWithDiscount - (betterment.SellingPricePositionWithDiscount / 100) * value;
                                    var localValue = betterment.SellingPricePositionTotal - valueAsDiscount;
                                    var localPercent = (localValue / betterment.SellingPricePositionTotal) * 100;
                                    betterment.SellingPriceDiscountValue = localPercent;
                                }
                                break;
                            default:
                                throw new NotImplementedException();
                        }
                    }
                }
            }
        }
        #endregion

        #region SuppressChildChangedEvents

        /// <summary>
        /// Turns off OnChildChanged, including the base handling. Callers set it in pairs around
        /// bulk edits, and code that throws in between leaves it on unless it resets it first, as
        /// ReplacePosition does.
        /// </summary>
        private bool SuppressChildChangedEvents
        {
            get;
            set;
        }

        /// <summary>
        /// When notifications are suppressed, nothing happens, not even the base handling.
        /// </summary>
        protected override void OnChildChanged(Csla.Core.ChildChangedEventArgs e)
        {
            if (SuppressChildChangedEvents)
                return;

            base.OnChildChanged(e);

            if (e.PropertyChangedArgs != null)
            {
                // Changes that only concern CSLA state properties do not trigger a recalculation.
                var ignoredProperties = new List<string>() { "IsSelfValid", "IsValid", "IsSavable", "IsNew", "IsSelfDirty", "IsDirty" };
                if (ignoredProperties.Contains(e.PropertyChangedArgs.PropertyName))
                    return;
            }

            // Changes inside positions, betterments, article languages or relays recalculate
            // prices through IndentPositions_ListChanged without list arguments.
            if (e.ChildObject is IndentPosition ||
                e.ChildObject is IndentBettermentList ||
                e.ChildObject is IndentBetterment ||
                e.ChildObject is ArticleLanguage ||
                e.ChildObject is SmallRelay ||
                e.ChildObject is SmallRelayList)
            {
                IndentPositions_ListChanged();
            }

            // A payment-mode change runs the payment-mode rule again through PropertyHasChanged.
            if (e.ChildObject == IndentPaymentModes)
                PropertyHasChanged(IndentPaymentModesProperty);
            // List changes on the positions themselves pass their arguments along, so added
            // positions get events and deleted positions lose theirs.
            if (e.ChildObject == IndentPositions && e.ListChangedArgs != null)
            {
                IndentPositions_ListChanged(e.ListChangedArgs);

            }

            // A newly added betterment gets article groups and indent discounts, and then
            // automatic inserts for the position that owns its list.
            if ((e.ChildObject is IndentBettermentList) &&
                e.ListChangedArgs != null &&
                e.ListChangedArgs.ListChangedType == ListChangedType.ItemAdded)
            {
                var indentBettermentList = e.ChildObject as IndentBettermentList;

                if (indentBettermentList.Count >= 1)
                {
                    var indentBetterment = indentBettermentList[e.ListChangedArgs.NewIndex];

                    var articleGroups = indentBetterment.GetArticleGroupsFromArticle();
                    IndentArticleGroups.Add(articleGroups);
                    indentBetterment.LinkIndentArticleGroups.Add(articleGroups);

                    indentBetterment.SetDiscount(IndentDiscounts);

                    IndentPosition matchingPosition = null;
                    // The owning position is found by comparing references to the betterment
                    // lists.
                    foreach (var testPosition in IndentPositions)
                        if (testPosition.IndentBetterments == indentBettermentList)
                            matchingPosition = testPosition;

                    if (matchingPosition != null)
                        DoAutomaticalInsert(matchingPosition, indentBetterment);
                }
            }
        }

        #endregion

        /// <summary>
        /// Sets the total customer credit used.
        /// </summary>
        /// <param name="creditUsed">Total customer credit used.</param>
        public void SetCustomerCreditUsed(decimal creditUsed)
        {
            customerCreditUsed = creditUsed;
        }

        /// <summary>
        /// Get the customer credit used from the customer model.
        /// </summary> 
        /// <returns>Total customer credit used.</returns>
        public decimal CustomerCreditUsed
        {
            get
            {
                return customerCreditUsed;
            }
        }

        /// <summary>
        /// Get the customer credit left in the customer model.
        /// </summary> 
        /// <returns>Total customer credit left.</returns>
        public decimal CustomerCreditLeft
        {
            get
            {
                // For example, a total of 10000 and 8000 used leave 2000. A negative result means
                // the credit is already exceeded.
                return (CustomerCreditTotal - customerCreditUsed);
            }
        }

        #region Paymentmodes 

        [Bindable(true)]
        public string IndentPaymentModeString
        {
            get
            {
                return IndentPaymentModes.ToString();
            }
        }

        /// <summary>
        /// Gets the payment target of the first payment mode.
        /// </summary>
        public int PaymentModeDays
        {
            get
            {
                // Reads the first mode in list order, not the one with the lowest target. Returns
                // 0 when there are no modes.
                if (IndentPaymentModes.Count > 0)
                    return IndentPaymentModes[0].PaymentTarget;
                return 0;
            }
        }

        /// <summary>
        /// Gets the skonto of the first payment mode.
        /// </summary>
        public int PaymentModePercent
        {
            get
            {
                // Also reads the first mode in list order, and returns 0 when there are no modes.
                if (IndentPaymentModes.Count > 0)
                    return IndentPaymentModes[0].Skonto;
                return 0;
            }
        }
        #endregion

        #region IsValid / IsDirty

        /// <summary>
        /// Gets a value indicating whether this <see cref="Indent"/> is valid.
        /// </summary>
        /// <value><c>true</c> if valid; otherwise, <c>false</c>.</value>
        public override bool IsValid
        {
            get
            {
                // An indent without positions is invalid, so CSLA refuses to save it.
                return
                    base.IsValid
                    && IndentPositions.IsValid
                    && IndentPositions.Count > 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Indent"/> is dirty.
        /// </summary>
        /// <value><c>true</c> if dirty; otherwise, <c>false</c>.</value>
        public override bool IsDirty
        {
            get
            {
                // Dirty positions make the indent dirty even when its own fields are unchanged.
                return
                    base.IsDirty
                    || IndentPositions.IsDirty;
            }
        }

        #endregion

        #region CustomerContactPersonList

        /// <summary>
        /// Gets the customer contact person list.
        /// </summary>
        /// <remarks>
        /// Loads the data on demand.
        /// </remarks>
        /// <value>The customer contact person list.</value>
        public ContactPersonList CustomerContactPersonList
        {
            get
            {
                // The first read triggers GetCustomerActualInformations for the current customer.
                if (customerContactPersonList == null)
                    GetCustomerActualInformations(false);

                return customerContactPersonList;
            }
        }

        #endregion

        /// <summary>
        /// Returns the total selling price of all positions
        /// </summary>
        public decimal GetPrice
        {
            get
            {
                // Unlike SellingPrice, this total is not rounded.
                return IndentPositions.SellingPrice;
            }
        }

        #region IDispatchLocation Member

        public PrimaryReferenceType DispatchPrimaryReferenceType
        {
            get { return PrimaryReferenceType.Customer; }
        }

        public long DispatchTargetId
        {
            get { return CustomerId; }
        }

        #endregion

        #region IPostLocation Member

        public PrimaryReferenceType PostPrimaryReferenceType
        {
            get { return PrimaryReferenceType.Customer; }
        }

        public long PostTargetId
        {
            get { return CustomerId; }
        }

        #endregion

        #region Indent Number

        public long Number
        {
            get { return IndentNumber; }
        }

        public string Prefix
        {
            // Writes go through the IndentNumberPrefix setter, so closed indents ignore them.
            get { return IndentNumberPrefix; }
            set { IndentNumberPrefix = value; }
        }

        public string Suffix
        {
            get { return IndentNumberSuffix; }
            set { IndentNumberSuffix = value; }
        }
        #endregion

        #region ITreeNodeOwner Member

        /// <summary>
        /// Gets the file system information of this indent.
        /// </summary>
        public IDirectoryInfo FileSystem
        {
            // Only this assembly can set the file system, as Copy and ResetPrimaryIdAndFileSystem
            // do.
            get { return GetProperty(FileSystemProperty); }
            internal set { SetProperty(FileSystemProperty, value); }
        }

        IDirectoryInfo ITreeNodeOwner.FileSystem
        {
            get
            {
                return this.FileSystem;
            }
        }

        #endregion

        public PrimaryReferenceType ReferenceType
        {
            get { return PrimaryReferenceType.Indent; }
        }

        /// <summary>
        /// Checks if this indent can be deleted.
        /// </summary>        
        private Boolean IsDeletable
        {
            get
            {
                // Only the state combinations 3/6/9/12 and 0/0/0/12 can be deleted. These are the
                // same as AllowChangeCustomer, except that 1/1/1/1 cannot be deleted.
                if (IndentOrderPositionStateId == 3 && IndentDeliveryPositionStateId == 6 && IndentDeliveredPositionStateId == 9 && IndentCalculatedPositionStateId == 12)
                {
                    return true;
                }
                if (IndentOrderPositionStateId == 0 && IndentDeliveryPositionStateId == 0 && IndentDeliveredPositionStateId == 0 && IndentCalculatedPositionStateId == 12)
                {
                    return true;
                }
                return false;
            }
        }

        public bool AllowAddIndentPosition
        {
            get
            {
                // Positions can be added only once both a customer and a storage location are set.
                if (CustomerId > 0 && StorageLocationId > 0)
                    return true;
                return false;
            }
        }

        public bool AllowChangeCustomer
        {
            get
            {
                // The customer can change in the state combinations 3/6/9/12, 1/1/1/1 and
                // 0/0/0/12. All others refuse it.
                if (IndentOrderPositionStateId == 3
                    && IndentDeliveryPositionStateId == 6
                    && IndentDeliveredPositionStateId == 9
                    && IndentCalculatedPositionStateId == 12)
                    return true;

                if (IndentOrderPositionStateId == 1
                    && IndentDeliveryPositionStateId == 1
                    && IndentDeliveredPositionStateId == 1
                    && IndentCalculatedPositionStateId == 1)
                    return true;

                if (IndentOrderPositionStateId == 0
                    && IndentDeliveryPositionStateId == 0
                    && IndentDeliveredPositionStateId == 0
                    && IndentCalculatedPositionStateId == 12)
                    return true;

                return false;
            }
        }

        #region Tender Objects

        /// <summary>
        /// Gets the active custom events id for the current indent
        /// </summary>
        public long? CurrentIndentAssignedCustomEventId
        {
            get
            {
                return IndentAssignedCustomEvents.CurrentEventId;
            }
        }

        /// <summary>
        /// Adds a tender whose events are changed when the indent is saved.
        /// </summary>
        /// <param name="tenderId">The tender id</param>
        public void AddTenderToChangeEventsId(long tenderId)
        {
            // Queues the tender, and UpdateChildren writes the list when the indent is saved.
            var tenderToChange = tenderToChangeEvents.AddNew();
            tenderToChange.TenderId = tenderId;
        }
        #endregion

        #region ICreateSetCreatorLastFirstName Member
        public string FirstCreatorFirstName
        {
            get { return GetProperty(FirstCreatorFirstNameProperty); }
            // Set only when a copy is made or when the indent is read from the database.
            private set { SetProperty(FirstCreatorFirstNameProperty, value); }
        }

        public string FirstCreatorLastName
        {
            get { return GetProperty(FirstCreatorLastNameProperty); }
            private set { SetProperty(FirstCreatorLastNameProperty, value); }
        }

        public string FirstCreatorFullName
        {
            get { return StringHelper.CreateFullName(FirstCreatorFirstName, FirstCreatorLastName); }
        }

        public string FirstCreatorFullNameWithoutComma
        {
            get { return StringHelper.CreateFullNameWithoutComma(FirstCreatorFirstName, FirstCreatorLastName); }
        }
        #endregion

        #region IndentAssignedCustomEvents
        /// <summary>
        /// Gets a list of all IndentAssignedCustomEvents.
        /// </summary>
        public IndentAssignedCustomEventList IndentAssignedCustomEvents
        {
            get
            {
                // The list is created empty on first access if nothing has loaded it yet.
                if (!FieldManager.FieldExists(IndentAssignedCustomEventsProperty))
                {
                    LoadProperty(IndentAssignedCustomEventsProperty, IndentAssignedCustomEventList.CreateNew());
                }

                return GetProperty(IndentAssignedCustomEventsProperty);
            }
        }

        /// <summary>
        /// Fires before IndentAssignedCustomEvents are removed because their custom events no longer belong to the category.
        /// </summary>
        public event EventHandler<IndentAssignedCustomEventsOnDeletingEventArgs> IndentAssignedCustomEventsOnDeleting;

        protected virtual void OnIndentAssignedCustomEventsOnDeleting(IndentAssignedCustomEventsOnDeletingEventArgs e)
        {
            // Copying the delegate to a local keeps the call working if a handler unsubscribes
            // between the null check and the call.
            var handler = IndentAssignedCustomEventsOnDeleting;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Updates the list of available IndentAssignedCustomEvents by changes in IndentCategoriesId,
        /// IndentPositions, IndentBetterments and IndentSubArticles.
        /// </summary>
        private void UpdateAssignedCustomEventList()
        {
            // After a category change, adds each missing unique event once and each missing
            // non-unique event per position. It then collects events not in the new category; a
            // handler can cancel their removal.
            IndentAssignedCustomEvents.SetCategoriesId(IndentCategoriesId);
            var indentCustomEventList = IndentCustomEventList.GetList(IndentCategoriesId);

            foreach (var indentCustomEventItem in indentCustomEventList)
            {
                if (indentCustomEventItem.CustomEventType == CustomEventTypeEnum.Unique)
                {
                    if (IndentAssignedCustomEvents.ContainsCustomEventId(indentCustomEventItem.IndentCustomEventId) == false)
                        IndentAssignedCustomEvents.Add(IndentAssignedCustomEvent.CreateObject(indentCustomEventItem));
                }
                else
                {
                    foreach (var indentPositionItem in IndentPositions)
                    {
                        // Product-type events go only to positions of type Article, as in
                        // AddEventsForPosition.
                        if ((indentCustomEventItem.CustomEventType == CustomEventTypeEnum.Product) && (indentPositionItem.ArticleType != PrimaryReferenceType.Article))
                            continue;

                        if (!IndentAssignedCustomEvents.ContainsCustomEventIdForPosition(indentCustomEventItem.IndentCustomEventId, indentPositionItem.IndentPositionId))
                        {
                            IndentAssignedCustomEvent indentAssignedCustomEventObject = IndentAssignedCustomEvent.CreateObject(indentCustomEventItem);
                            indentAssignedCustomEventObject.BelongsToPositionId = indentPositionItem.PrimaryId;
                            indentAssignedCustomEventObject.BelongsToPositionOwnProductNumber = indentPositionItem.MyArticleNumber;

                            IndentAssignedCustomEvents.Add(indentAssignedCustomEventObject);
                        }
                    }
                }
            }

            var itemsToRemove = new List<IndentAssignedCustomEvent>();
            foreach (var eventInList in IndentAssignedCustomEvents)
            {
                long? indentCustomEventId = eventInList.IndentCustomEventId;
                // Events without a custom-event id are never removed here.
                if (indentCustomEventId != null)
                {
                    if (!indentCustomEventList.ContainsCustomEventId(eventInList.IndentCustomEventId.Value))
                        itemsToRemove.Add(eventInList);
                }
            }
            if (itemsToRemove.Count != 0)
            {
                var e = new IndentAssignedCustomEventsOnDeletingEventArgs();
                e.ItemsToRemoved = itemsToRemove;
                this.OnIndentAssignedCustomEventsOnDeleting(e);
                if (!e.Cancel)
                {
                    foreach (var eventItemToRemove in itemsToRemove)
                        IndentAssignedCustomEvents.Remove(eventItemToRemove);
                }
            }
        }

        #endregion

        #region PriceGroups

        /// <summary>
        /// Gets a list of all priceGroups.
        /// </summary>
        public AssignedPriceGroupSignList PriceGroups
        {
            get
            {
                // The list is created empty on first access if nothing has loaded it yet.
                if (!FieldManager.FieldExists(PriceGroupsProperty))
                {
                    LoadProperty(PriceGroupsProperty, AssignedPriceGroupSignList.NewAssignedPriceGroupSignList());
                }

                return GetProperty(PriceGroupsProperty);
            }
        }


        #endregion

        #region DepositBlocked

        public bool? DepositBlocked
        {
            get { return GetProperty(DepositBlockedProperty); }
            set { SetProperty(DepositBlockedProperty, value); }
        }

        #endregion

        #region DepositManualUnblocked

        public bool DepositManualUnblocked
        {
            get { return GetProperty(DepositManualUnblockedProperty); }
            set { SetProperty(DepositManualUnblockedProperty, value); }
        }

        #endregion

        #region Locked

        /// <summary>
        /// Is true if DepositBlocked is true and DepositManualUnblocked is false.
        /// Else false.
        /// </summary>
        public bool? Locked
        {
            get
            {
                // Null when DepositBlocked is null. Otherwise true only when blocked and not
                // manually unblocked, so blocked with manual unblock gives false.
                return DepositBlocked == null ? null : (bool?)(DepositBlocked.Value && !DepositManualUnblocked);
            }
        }

        #endregion

        #region Schnittstelle INumberRangeMark

        public PrimaryReferenceType OwnerType
        {
            get { return PrimaryReferenceType.Indent; }
        }

        public long OwnerId
        {
            get { return IndentId; }
        }

        #endregion

        #region IndetNumber

        public string IndentNumberPrefix
        {
            get { return GetProperty(IndentNumberPrefixProperty); }
            set
            {
                // Closed indents drop the value silently. Changes otherwise reach
                // OnPropertyChanged, which calls MarkAsNew.
                if (IsAllowedToChange == false)
                    return;

                SetProperty(IndentNumberPrefixProperty, value);
            }
        }

        public long IndentNumber
        {
            get { return GetProperty(IndentNumberProperty); }
            // Set only by fetch, Copy and CombineIndents.
            private set { SetProperty(IndentNumberProperty, value); }
        }

        public string IndentNumberSuffix
        {
            get { return GetProperty(IndentNumberSuffixProperty); }
            set
            {
                if (IsAllowedToChange == false)
                    return;

                SetProperty(IndentNumberSuffixProperty, value);
            }
        }

        /// <summary>
        /// Gets the full indent number, or a preview text while the indent has no number.
        /// </summary>
        public string IndentNumberFull
        {
            get
            {
                // An unnumbered indent shows a translated preview text when the dispatch address
                // has a language. Otherwise the parts are joined, so prefix AB, number 1234 and
                // suffix -X give AB1234-X, and number 0 without a language gives AB0-X.
                if (IndentNumber == 0 && TenderIndentAddress.DispatchAddress.Language != null)
                {
                    var translator = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                    return translator.GetLanguageString("Preview", TenderIndentAddress.DispatchAddress.Language);
                }
                return string.Format("{0}{1}{2}", IndentNumberPrefix, IndentNumber, IndentNumberSuffix);
            }
        }

        /// <summary>
        /// DataObjectField(true, false) marks the id as primary key and not as identity for data
        /// binding.
        /// </summary>
        [System.ComponentModel.DataObjectField(true, false)]
        public long IndentId
        {
            get { return PrimaryId; }
        }
        #endregion

        #region Status

        public long IndentGeneralStatusId
        {
            get { return GetProperty(IndentGeneralStatusIdProperty); }
            set
            {
                // Closed indents drop status changes silently.
                if (IsAllowedToChange == false)
                    return;

                SetProperty(IndentGeneralStatusIdProperty, value);
            }
        }

        public bool HasBeenPrinted
        {
            // Status 2 is what this property reads and writes. Setting false does nothing.
            get { return IndentGeneralStatusId == 2; }
            set
            {
                if (value == true)
                    IndentGeneralStatusId = 2;
            }
        }
        #endregion

        #region StorageLocation
        public override int StorageLocationId
        {
            get { return GetProperty(StorageLocationIdProperty); }
            // Changes apply only to open indents whose order state is 3 or 1. Otherwise they are
            // dropped. Accepted changes call MarkAsNew and refresh AllowAddIndentPosition.
            set
            {
                if (IsAllowedToChange == false)
                    return;

                if ((IndentOrderPositionStateId == 3) || (IndentOrderPositionStateId == 1))
                    SetProperty(StorageLocationIdProperty, value);
            }
        }

        #endregion

        #region Calculation values

        public decimal CalculationCorrectionBuyingPrice
        {
            get { return ReadProperty(CalculationCorrectionBuyingPriceProperty); }
            set { SetProperty(CalculationCorrectionBuyingPriceProperty, value); }
        }

        public decimal CalculationCorrectionSellingPrice
        {
            get { return ReadProperty(CalculationCorrectionSellingPriceProperty); }
            set { SetProperty(CalculationCorrectionSellingPriceProperty, value); }
        }

        public decimal CalculatedSellingPrice
        {
            get { return ReadProperty(CalculatedSellingPriceProperty); }
            set { SetProperty(CalculatedSellingPriceProperty, value); }
        }

        public long CalculatedNumberOfPackages
        {
            get { return GetProperty(CalculatedNumberOfPackagesProperty); }
            set { SetProperty(CalculatedNumberOfPackagesProperty, value); }
        }

        public long CalculatedTotalWeight
        {
            get { return GetProperty(CalculatedTotalWeightProperty); }
            set { SetProperty(CalculatedTotalWeightProperty, value); }
        }

        public long CalculatedTotalVolume
        {
            get { return GetProperty(CalculatedTotalVolumeProperty); }
            set { SetProperty(CalculatedTotalVolumeProperty, value); }
        }

        #endregion

        public long? IndentAdministrativeUserId
        {
            get { return GetProperty(IndentAdministrativeUserIdProperty); }
            set { SetProperty(IndentAdministrativeUserIdProperty, value); }
        }

        /// <summary>
        /// Get/set the sellingprice of the indent
        /// </summary>
        public decimal SellingPriceWithTax
        {
            get
            {
                // Adds the tax of each percentage group, each already rounded, rounds the sum
                // again, and adds it to the rounded SellingPrice. For example, 28.51 and 3.50 on
                // 318.40 give 350.41.
                SaleTaxValueList saleTaxValueList = GetSaleSaleTaxValueList();
                decimal saleTaxValue = 0;
                foreach (SaleTaxValue item in saleTaxValueList)
                {
                    saleTaxValue += item.Value;
                }
                saleTaxValue = Math.Round(saleTaxValue, 2, MidpointRounding.AwayFromZero);

                return SellingPrice + saleTaxValue;
            }
        }

        /// <summary>
        /// Gets a list of all positions.
        /// </summary>
        public IndentPositionList IndentPositions
        {
            get
            {
                // The list is created empty on first access if nothing has loaded it yet.
                if (!FieldManager.FieldExists(IndentPositionsProperty))
                {
                    LoadProperty(IndentPositionsProperty, IndentPositionList.GetNewList());
                }

                return GetProperty(IndentPositionsProperty);
            }
        }


        /// <summary>
        /// Gets a list of all payment modes.
        /// </summary>
        public IndentPaymentModeList IndentPaymentModes
        {
            get
            {
                // Unlike the other list getters, this creates no empty list. It returns whatever
                // was loaded by create, fetch or SetNewCustomer.
                return GetProperty(IndentPaymentModesProperty);
            }
        }

        /// <summary>
        /// Gets a list of all article groups.
        /// </summary>
        public IndentArticleGroupList IndentArticleGroups
        {
            get
            {
                if (!FieldManager.FieldExists(IndentArticleGroupsProperty))
                {
                    LoadProperty(IndentArticleGroupsProperty, IndentArticleGroupList.NewIndentArticleGroupList());
                }

                return GetProperty(IndentArticleGroupsProperty);
            }
        }

        /// <summary>
        /// Gets a list of all indent branches.
        /// </summary>
        public IndentBranchList IndentBranches
        {
            get
            {
                if (!FieldManager.FieldExists(IndentBranchesProperty))
                {
                    LoadProperty(IndentBranchesProperty, IndentBranchList.NewIndentBranchList());
                }

                return GetProperty(IndentBranchesProperty);
            }
        }

        /// <summary>
        /// Gets a list of all signs.
        /// </summary>
        public IndentSignList IndentSigns
        {
            get
            {
                if (!FieldManager.FieldExists(IndentSignsProperty))
                {
                    LoadProperty(IndentSignsProperty, IndentSignList.NewIndentSignList());
                }

                return GetProperty(IndentSignsProperty);
            }
        }

        /// <summary>
        /// Gets a list of all discounts.
        /// </summary>
        public IndentDiscountList IndentDiscounts
        {
            get
            {
                if (!FieldManager.FieldExists(IndentDiscountsProperty))
                {
                    LoadProperty(IndentDiscountsProperty, IndentDiscountList.NewIndentDiscountList());
                }

                return GetProperty(IndentDiscountsProperty);
            }
        }

        public int IndentCategoriesId
        {
            get { return GetProperty(IndentCategoriesIdProperty); }
            // Changes reach OnPropertyChanged, which rebuilds the custom-event list for the new
            // category.
            set { SetProperty(IndentCategoriesIdProperty, value); }
        }

        /// <summary>
        /// All methods and properties for the new indent position.
        /// </summary>
        public IndentManager Manager
        {
            get { return manager; }
        }

        #region IndentOrderPositionState

        /// <summary>
        /// Gets the state identifier.
        /// </summary>
        /// <value>The state identifier.</value>
        public int IndentOrderPositionStateId
        {
            get { return GetProperty(IndentOrderPositionStateIdProperty); }
            // Only this class sets the order state, through create, fetch and Copy.
            private set { SetProperty(IndentOrderPositionStateIdProperty, value); }
        }

        /// <summary>
        /// Gets the IndentDelivery state identifier.
        /// </summary>
        /// <value>The IndentDelivery state identifier.</value>
        public int IndentDeliveryPositionStateId
        {
            get { return GetProperty(IndentDeliveryPositionStateIdProperty); }
            set { SetProperty(IndentDeliveryPositionStateIdProperty, value); }
        }

        /// <summary>
        /// Gets the IndentDelivered state identifier.
        /// </summary>
        /// <value>The IndentDelivered state identifier.</value>
        public int IndentDeliveredPositionStateId
        {
            get { return GetProperty(IndentDeliveredPositionStateIdProperty); }
            set { SetProperty(IndentDeliveredPositionStateIdProperty, value); }
        }

        /// <summary>
        /// Gets the IndentCalculated state identifier.
        /// </summary>
        /// <value>The IndentCalculated state identifier.</value>
        public int IndentCalculatedPositionStateId
        {
            get { return GetProperty(IndentCalculatedPositionStateIdProperty); }
            set { SetProperty(IndentCalculatedPositionStateIdProperty, value); }
        }
        #endregion

        #region IndentLinks

        public LinkList Links
        {
            get
            {
                // Not created on demand; create and fetch load it.
                return GetProperty(LinksProperty);
            }
        }
        #endregion

        #region Display and property handling

        /// <summary>
        /// Prepares the indent for displaying as a new indent.
        /// </summary>
        public void PrepareForDisplaying()
        {
            // Marks the indent new, runs the rules, creates a new manager, recalculates prices,
            // and rebuilds root ids before the production-article prices that depend on them.
            this.MarkNew();
            BusinessRules.CheckRules();
            manager = IndentManager.CreateNew(this);
            CalculateSellingPrice();
            CalculateBuyingPrice();
            CreateRootIds();
            CalculateProductionArticlePricesForMarginCalculation(false);
            UpdateAllowAddIndentPosition();
        }

        /// <summary>
        /// Resets the primary id and the file system.
        /// </summary>
        public void ResetPrimaryIdAndFileSystem()
        {
            // The indent gets no file system and id 0, so it is saved as a new row.
            FileSystem = null;
            PrimaryId = 0;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Changes to these properties turn a saved indent into a new version. The names are
            // compared as strings and must match the property names exactly.
            var markAsNewProperties = new List<string>() { "IndentNumberPrefix", "IndentNumberSuffix", "IndentAdministrativeUserId", "NumberRangeId", "StorageLocationId" };
            if (markAsNewProperties.Contains(propertyName))
                MarkAsNew();

            if (propertyName == "StorageLocationId")
                UpdateAllowAddIndentPosition();

            // A category change rebuilds the custom-event list for the new category.
            if (propertyName == "IndentCategoriesId")
                UpdateAssignedCustomEventList();
        }

        /// <summary>
        /// Sets the quantity to all other positions with the same article.
        /// </summary>
        /// <param name="indentPositionId">The position that keeps its quantity</param>
        /// <param name="articleId">The article id</param>
        /// <param name="quantity">The new quantity</param>
        public void SetQuantityToAllPositions(long indentPositionId, long articleId, Quantity quantity)
        {
            // Gives every other position with the same article the same quantity, with
            // notifications off, and then recalculates once.
            SuppressChildChangedEvents = true;
            foreach (IndentPosition position in IndentPositions)
            {
                if (indentPositionId != position.IndentPositionId && articleId == position.ArticleId)
                    position.Quantity = quantity;
            }
            SuppressChildChangedEvents = false;
            IndentPositions_ListChanged();
        }

        /// <summary>
        /// Gets the position states of an indent for displaying.
        /// </summary>
        /// <param name="indentId">The indent id</param>
        /// <returns>The position state dialog object</returns>
        public static PositionStateDialogObject GetPositionStateDialogObject(long indentId)
        {
            // The server command builds the state overview for the given indent id.
            return GetPositionStateDialogObjectCommand.Execute(indentId);
        }

        #endregion

    }
}
