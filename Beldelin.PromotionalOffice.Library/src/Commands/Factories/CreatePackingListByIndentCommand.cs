/*
 * Builds a new, unsaved packing list from an indent, and runs through the CSLA data portal when
 * called on the client or directly otherwise. Execute wraps the indent id in a command,
 * DataPortal_Execute loads the indent and stores the result of CreateFromIndent, and Execute then
 * reads that result back from the returned command. CreateFromIndent copies the header data first.
 * It then adds production articles together with their dependent positions at the maximum
 * deliverable quantity, adds the remaining positions and expenses, and finally fills in storage
 * areas and reservation data for each position. AddArticleAndBelongsToArticles walks the
 * BelongsToPosition tree recursively, while AddPosition and CreateExpenseItem build the single
 * items.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Serializable so that the data portal can send the command, including the _result it carries
    /// back, between client and server.
    /// </summary>
    [Serializable()]
    public class CreatePackingListByIndentCommand : CommandBase<CreatePackingListByIndentCommand>
    {
        #region Variables
        /// <summary>
        /// Id of the indent to turn into a packing list; it is set once by the constructor and
        /// travels with the command.
        /// </summary>
        private readonly long _indentId;
        /// <summary>
        /// Filled by DataPortal_Execute and returned by Execute after the command comes back from
        /// the portal; it stays null if execution throws.
        /// </summary>
        private PackingList _result;
        #endregion

        #region Constructors
        /// <summary>
        /// Private, so a command is only created inside Execute.
        /// </summary>
        private CreatePackingListByIndentCommand(long indentId)
        {
            _indentId = indentId;
        }
        #endregion

        #region DataPortal Operations
        /// <summary>
        /// Implements the server side functionality of this command.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            Indent indent = Indent.GetByPrimaryId(_indentId);
            _result = CreateFromIndent(indent);
        }
        #endregion

        #region Factory Methods
        /// <summary>
        /// A null or false Locked value goes straight on; a locked indent is only processed when
        /// the IndentSettings flag CanDeliverBlockedIndentToCustomer is set, and otherwise throws
        /// with the message key CanNotCreatePackingListForLockedIndent.
        /// </summary>
        private static PackingList CreateFromIndent(Indent indent)
        {
            if (indent.Locked != null)
            {
                if (indent.Locked.Value)
                {
                    bool allow = POSettings.GetSettingObject(false).GetSettingBool("IndentSettings", "CanDeliverBlockedIndentToCustomer");
                    if (!allow)
                    {
                        throw new InvalidOperationException("CanNotCreatePackingListForLockedIndent");
                    }
                }
            }

            PackingList result = PackingList.NewObject();

            result.OwnText = indent.OwnText;
            result.WishDeliveryDate = indent.WishDeliveryDate;
            result.StorageLocationId = indent.StorageLocationId;
            // The storage location name backup is only set when the selection list knows the
            // indent's storage location id; otherwise it keeps its default.
            StorageLocationSelectionItem storageItem = StorageLocationSelectionList.GetList().GetItem(indent.StorageLocationId);
            if (storageItem != null)
            {
                result.StorageLocationNameBackup = storageItem.StorageLocationName;
            }

            // The current user becomes the creator, and the same identity's company rights decide
            // the production-article and agent branches below.
            IPromotionalOfficeIdentity user = PromotionalOfficePrincipalBase.User;
            result.CreatorId = user.Id;
            result.CreatorLastName = user.LastName;
            result.CreatorFirstName = user.FirstName;

            result.CustomerId = indent.CustomerId;
            result.CustomerName = indent.CustomerName;
            result.IndentId = indent.IndentId;
            result.CustomerTaxId = indent.CustomerTaxId;
            result.JobReference = indent.JobReference;
            result.DeliveryNotice = indent.DeliveryNotice;
            result.ContactNotice = indent.ContactNotice;
            result.NumberRangeId = indent.NumberRangeId;


            // Mehr als eine Produktionsposition ist nicht erlaubt.
            // Wenn Multiposition vorhanden ist, nur diese Position hinzufügen.
            // Wenn Monoposition vorhanden ist, hat diese Vorrang
            bool isMonopositionAndMultiposition = false;
            // Becomes true only when the company may use production articles and at least one
            // indent position is a production article; the loop stops at the first one found.
            if (user.CompanyRights.CanUse(CompanyRight.CanUseProductionArticle))
            {
                foreach (IndentPosition indentPosition in indent.IndentPositions)
                {
                    if (indentPosition.IsProductionArticle)
                    {
                        isMonopositionAndMultiposition = true;
                        break;
                    }
                }
            }

            POSettings settings = POSettings.GetSettingObject(false);
            bool canAddExpensesToPackingList = settings.GetSettingBool("IndentSettings", "CanAddExpensesToPackingList");

            // Declared outside the if so the later loop can skip positions rooted in a production
            // article; it stays empty when no production articles are handled, so nothing is
            // skipped.
            List<long> productionArticleIdList = new List<long>();
            if (isMonopositionAndMultiposition)
            {
                // Keyed by the position's PrimaryId; Add would throw if the same id appeared
                // twice.
                Dictionary<long, Quantity> monopositionItems = new Dictionary<long, Quantity>();

                foreach (IndentPosition indentPositionTemp in indent.IndentPositions)
                {
                    if (indentPositionTemp.IsProductionArticle)
                    {
                        productionArticleIdList.Add(indentPositionTemp.PrimaryId);
                    }
                }

                foreach (long productionArticleId in productionArticleIdList)
                {
                    // The maximum deliverable quantity is worked out per production article from
                    // the whole position list and the indent manager.
                    Quantity maxQuantity = DeliveryHelper.GetMaximumQuantityWhichCanDeliveredByBelonsToId(productionArticleId, indent.IndentPositions, indent.Manager);
                    monopositionItems.Add(productionArticleId, maxQuantity);
                }

                foreach (KeyValuePair<long, Quantity> item in monopositionItems)
                {
                    // Production articles with a null or zero maximum are not added. Their ids
                    // stay in productionArticleIdList, so their dependent positions are still
                    // skipped in the loop below.
                    if (item.Value != null && item.Value.Amount != 0)
                    {
                        // The key is passed twice: once as the starting position and once as the
                        // base id, so that the top position is flagged as the production article
                        // and every descendant records it as its base.
                        AddArticleAndBelongsToArticles(indent.IndentPositions, result, item.Key, item.Value, item.Key, canAddExpensesToPackingList);
                    }
                }
            }

            foreach (IndentPosition indentPosition in indent.IndentPositions)
            {
                // With the setting off, expense positions are dropped entirely.
                if (!canAddExpensesToPackingList && indentPosition.IsExpense)
                {
                    continue;
                }
                // Positions whose RootId is a handled production article were already added by the
                // recursion (or deliberately left out at zero quantity).
                if (indentPosition.RootId != null && productionArticleIdList.Contains(indentPosition.RootId.Value))
                {
                    continue;
                }
                if (indentPosition.IsExpense)
                {
                    PackingListExpenseItem expenseItem = CreateExpenseItem(indentPosition);
                    if (expenseItem != null)
                    {
                        // Expenses found here go to PossiblePackingListExpenseList, whereas
                        // expenses reached through a production article go to
                        // PackingListExpenseList.
                        result.PossiblePackingListExpenseList.Add(expenseItem);
                    }
                }
                else
                {
                    IndentManagerPositionDataItem positionData = indent.Manager.GetPostionData(indentPosition.IndentPositionId);
                    // Non-agent users get every non-expense position, even when its packable
                    // quantity is zero; agents only get positions with a packable quantity above
                    // zero.
                    if (positionData.CustomerQuantityPackable.Amount > 0 || !user.CompanyRights.CanUse(CompanyRight.Agent))
                    {
                        AddPosition(result, indentPosition, positionData.CustomerQuantityPackable);
                    }
                }
            }

            // Reservations are loaded once for the whole indent and looked up per position below.
            NewIndentReservationList indentReservationList = IndentReservationFactory.CreateIndentReservationList(indent.IndentId);
            foreach (PackingListPosition packingListPosition in result.PackingListPositions)
            {
                // Only positions flagged IsProductionArticle (the top of each production tree)
                // skip storage handling; their dependent positions are processed.
                if (!packingListPosition.IsProductionArticle)
                {
                    packingListPosition.SetStorageAreaList(StorageAreaList.GetListWithArticle(indent.StorageLocationId, packingListPosition.LinkArticleColorSizeId, packingListPosition.HandleLacs));

                    // For non-agents, when no area holds the article,
                    // GetAreaOrCreateAutoAreaCommand is run for the packing list's storage
                    // location and the list is reloaded. The whole quantity then goes to the first
                    // area.
                    if (!user.CompanyRights.CanUse(CompanyRight.Agent))
                    {
                        // Für Kunden einen automatischen Lagerort zuweisen
                        if (packingListPosition.StorageAreaList.Count < 1)
                        {
                            GetAreaOrCreateAutoAreaCommand.Execute(packingListPosition.LinkArticleColorSizeId, packingListPosition.HandleLacs, result.StorageLocationId);
                            packingListPosition.SetStorageAreaList(StorageAreaList.GetListWithArticle(indent.StorageLocationId, packingListPosition.LinkArticleColorSizeId, packingListPosition.HandleLacs));
                        }

                        // Im Nochschlimmerfall eben den 1.
                        packingListPosition.StorageAreaList[0].AssignedValue = packingListPosition.Quantity;
                    }
                    else if (packingListPosition.StorageAreaList.Count == 1)
                    {
                        // An agent with exactly one matching area gets the whole quantity assigned
                        // there.
                        packingListPosition.StorageAreaList[0].AssignedValue = packingListPosition.Quantity;
                    }
                    else
                    {
                        // With several areas, the first one whose free amount covers the whole
                        // quantity takes it; quantities are never split. For example, with areas
                        // holding 3 and 8 free and a quantity of 5, only the second area gets 5,
                        // and if none covers it nothing is assigned.
                        foreach (StorageArea storageAreaItem in packingListPosition.StorageAreaList)
                        {
                            if (storageAreaItem.AmountFreeToUse >= packingListPosition.Quantity)
                            {
                                storageAreaItem.AssignedValue = packingListPosition.Quantity;
                                break;
                            }
                        }
                    }
                    // UnreservatedQuantityOnStorage is only set when a reservation entry exists
                    // for the position.
                    NewIndentReservationItem reservationItem = indentReservationList.GetItemByIndentPositionId(packingListPosition.IndentPositionId);
                    if (reservationItem != null)
                    {
                        packingListPosition.UnreservatedQuantityOnStorage = reservationItem.QuantityFreeOnStorage;
                    }


                }
            }
            // Runs after all positions, including recursively added ones, are in the list.
            result.CreateRootIds();

            return result;
        }

        /// <summary>
        /// The remaining expense quantity is the position quantity minus what is already used, e.g.
        /// 10 - 4 = 6 becomes both the maximum and the proposed quantity; an exact zero returns
        /// null so that callers skip the expense.
        /// </summary>
        private static PackingListExpenseItem CreateExpenseItem(IndentPosition indentPosition)
        {
            Quantity quantity = indentPosition.Quantity - indentPosition.ExpenseQuantityUsed;
            if (quantity.Amount == 0)
            {
                return null;
            }
            PackingListExpenseItem expenseItem = PackingListExpenseItem.Create();
            expenseItem.ArticleName = indentPosition.ArticleName;
            expenseItem.ArticleDescription = indentPosition.ArticleDescription;
            expenseItem.IndentPositionId = indentPosition.PrimaryId;
            expenseItem.MaximumQuantity = quantity;
            expenseItem.Quantity = quantity;
            expenseItem.ArticleId = indentPosition.ArticleId;
            expenseItem.LinkArticleColorSizeId = indentPosition.LinkArticleColorSizeId;
            expenseItem.MyArticleNumber = indentPosition.MyArticleNumber;
            expenseItem.ColorName = indentPosition.AgentColorName;
            expenseItem.SizeName = indentPosition.AgentSizeName;
            return expenseItem;
        }

        /// <summary>
        /// Fügt dem Lieferschein die Position und die dazugehörigen Artikel hinzu.
        /// </summary>
        /// <param name="indentPositionList"></param>
        /// <param name="result"></param>
        /// <param name="indentPositionId"></param>
        /// <param name="quantity"></param>
        /// <param name="indentPositionBaseId">Die Position die um Haupt des ganzen stammt</param>
        /// <param name="canAddExpensesToPackingList">Nebenkosten hinzufügen</param>
        private static void AddArticleAndBelongsToArticles(IndentPositionList indentPositionList, PackingList result, long indentPositionId, Quantity quantity, long indentPositionBaseId, bool canAddExpensesToPackingList)
        {
            // Adds one position at the given quantity, then recurses into every position whose
            // BelongsToPosition points at it, passing indentPositionBaseId down unchanged.
            IndentPosition indentPosition = indentPositionList.GetIndentPosition(indentPositionId);
            if (!indentPosition.IsExpense)
            {
                PackingListPosition packingListPosition = AddPosition(result, indentPosition, quantity);
                // Quantities of positions added this way are fixed, because they are derived from
                // the production article's deliverable maximum.
                packingListPosition.SetQuantityFixed();
                // Only the position whose IndentPositionId equals the base id is marked as the
                // production article; the others remember that base id instead.
                if (indentPosition.IndentPositionId == indentPositionBaseId)
                {
                    packingListPosition.IsProductionArticle = true;
                }
                else
                {
                    packingListPosition.IndentPositionBaseId = indentPositionBaseId;
                }
            }
            if (indentPosition.IsExpense)
            {
                if (canAddExpensesToPackingList)
                {
                    PackingListExpenseItem expenseItem = CreateExpenseItem(indentPosition);
                    if (expenseItem != null)
                    {
                        // The proposed quantity is replaced by the quantity handed down the tree,
                        // while MaximumQuantity keeps the unused remainder from CreateExpenseItem.
                        expenseItem.Quantity = quantity;
                        result.PackingListExpenseList.Add(expenseItem);
                    }
                }
            }
            // Every position is scanned for children of this one; each child's quantity is derived
            // from the parent quantity, so the quantities scale down through nested levels.
            foreach (IndentPosition positionToSeek in indentPositionList)
            {
                if (positionToSeek.BelongsToPosition == indentPositionId)
                {
                    Quantity childQuantity = IndentPosition.GetChildQuantityForParentQuantity(positionToSeek, quantity);
                    AddArticleAndBelongsToArticles(indentPositionList, result, positionToSeek.PrimaryId, childQuantity, indentPositionBaseId, canAddExpensesToPackingList);
                }
            }
        }
        /// <summary>
        /// Adds the position to the list before filling it, then copies each indent betterment into
        /// a new packing list betterment and builds its lists.
        /// </summary>
        private static PackingListPosition AddPosition(PackingList packingList, IndentPosition indentPosition, Quantity quantity)
        {
            PackingListPosition packingListPosition = PackingListPosition.NewObject();
            packingList.PackingListPositions.Add(packingListPosition);
            packingListPosition.FillData(indentPosition);
            packingListPosition.SetQuantity(quantity);
            foreach (IndentBetterment indentBetterment in indentPosition.IndentBetterments)
            {
                PackingListBetterment packingListBetterment = packingListPosition.PackingListBetterments.AddNew();
                packingListBetterment.CopyContent(indentBetterment, packingListBetterment);
                packingListBetterment.CreateLists();
            }
            return packingListPosition;
        }

        /// <summary>
        /// On the client the command goes through the data portal, and the returned command
        /// instance replaces the local one; on the server DataPortal_Execute is called in process.
        /// </summary>
        public static PackingList Execute(long indentId)
        {
            CreatePackingListByIndentCommand command = new CreatePackingListByIndentCommand(indentId);
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    command = DataPortal.Execute(command);
                }
                catch (DataPortalException ex)
                {
                    // Unwraps the portal exception so that callers see the business exception,
                    // such as the InvalidOperationException for locked indents.
                    throw ex.BusinessException;
                }
            }
            else
            {
                command.DataPortal_Execute();
            }

            return command._result;
        }
        #endregion
    }
}
