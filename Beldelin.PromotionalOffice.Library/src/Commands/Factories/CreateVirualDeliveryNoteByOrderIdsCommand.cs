/*
 * Builds delivery notes in memory from a list of order ids, so that orders sharing dispatch and
 * post reference types and targets end up in one note. DataPortal_Execute clears Result and passes
 * each order id, in list order, to ParseOrder, which loads the order and hands it to
 * GetOrCreateLieferschein. That method looks for a matching note already in Result, reads the
 * indent of the order's first reservation with a direct SQL query, creates and fills a new note
 * from order and indent when nothing matched, and then adds one note position per order position
 * through ParsePosition. The notes are only collected in Result; no Save call happens here.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Command run through the CSLA data portal; callers read Result after execution.
    /// </summary>
    [Serializable]
    internal class CreateVirualDeliveryNoteByOrderIdsCommand : POCommandBase<CreateVirualDeliveryNoteByOrderIdsCommand>
    {
        /// <summary>
        /// Processed in list order, so the first order of a group decides the header data of the
        /// shared note.
        /// </summary>
        private readonly List<long> orderIds;
        /// <summary>
        /// Rebuilt on every execution and also serves as the lookup list that later orders are
        /// matched against.
        /// </summary>
        private List<Lieferschein> result;

        public CreateVirualDeliveryNoteByOrderIdsCommand(List<long> orderIds)
        {
            this.orderIds = orderIds;
        }

        public List<Lieferschein> Result
        {
            get
            {
                return result;
            }
        }

        protected override void DataPortal_Execute()
        {
            // Must be set before the loop because GetOrCreateLieferschein both searches and
            // extends this list.
            result = new List<Lieferschein>();
            foreach (var orderId in orderIds)
            {
                ParseOrder(orderId);
            }
        }

        private void ParseOrder(long orderId)
        {
            var order = Order.GetByPrimaryId(orderId);

            GetOrCreateLieferschein(order);
        }

        private void GetOrCreateLieferschein(Order order)
        {
            Lieferschein lieferschein = null;

            // A note matches when both reference types and both target ids equal the order's; the
            // loop has no break, so with several matches the last one is used. New notes always
            // get Customer and Supplier as types, so only orders with those types can join an
            // existing note.
            foreach (Lieferschein lieferscheinItem in result)
            {
                if (
                        lieferscheinItem.DispatchPrimaryReferenceType == order.DispatchPrimaryReferenceType &&
                        lieferscheinItem.DispatchTargetId == order.DispatchTargetId && 
                        lieferscheinItem.PostPrimaryReferenceType == order.PostPrimaryReferenceType &&
                        lieferscheinItem.PostTargetId == order.TargetId
                   )
                {
                    lieferschein = lieferscheinItem;
                }
            }

            //Primary Id der Bedarfsposition holen
            long indentId;
            // The indent is looked up for every order, matched or not, because ParsePosition needs
            // it to copy positions.
            using (ConnectionManager<Devart.Data.SqlServer.SqlConnection> cmgr = Database.GetConnectionManager())
            {
                using (var cmd = cmgr.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = "SELECT [IndentId] FROM [IndentPosition] WHERE [IndentPositionId] = @IndentPositionId";
                    // Only the first reservation of the first order position decides the indent;
                    // an order with no positions or a position without reservations fails here on
                    // the index.
                    cmd.Parameters.AddWithValue("@IndentPositionId", order.OrderPositions[0].OrderPositionReservations[0].IndentPositionId);

                    using (var dr = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                    {
                        dr.Read();
                        indentId = dr.GetInt64(IndentPositionColumns.IndentId.ToString());
                    }
                }
            }

            var indent = Indent.GetByPrimaryId(indentId);

            // From the order only storage location, dispatch address and targets are taken; all
            // other header fields come from the indent.
            if (lieferschein == null)
            {
                lieferschein = Lieferschein.NewLieferschein();

                lieferschein.StorageLocationId = order.StorageLocationId;
                lieferschein.Address.DispatchAddress.SetContent(order.Address.DispatchAddress);

                // Reference types are fixed values instead of copies from the order, which is what
                // the match above compares against.
                lieferschein.DispatchPrimaryReferenceType = PrimaryReferenceType.Customer;
                lieferschein.DispatchTargetId = order.DispatchTargetId;

                lieferschein.PostPrimaryReferenceType = PrimaryReferenceType.Supplier;
                lieferschein.PostTargetId = order.TargetId;

                lieferschein.IndentId = indent.IndentId;

                lieferschein.Notice = indent.Notice;
                lieferschein.Warning = indent.Warning;
                lieferschein.HeaderText = indent.HeaderText;
                lieferschein.FooterText = indent.FooterText;
                lieferschein.CustomerText = indent.CustomerText;
                lieferschein.OwnText = indent.OwnText;
                lieferschein.WishDeliveryDate = indent.WishDeliveryDate;
                // Replaces the storage location set from the order a few lines earlier, so the
                // indent's value is the one kept.
                lieferschein.StorageLocationId = indent.StorageLocationId;
                lieferschein.CustomerId = indent.CustomerId;
                lieferschein.CustomerName = indent.CustomerName;
                lieferschein.CustomerNameAffex = indent.CustomerNameAffex;
                lieferschein.CustomerCreditTotal = indent.CustomerCreditTotal;
                lieferschein.CustomerNotice = indent.CustomerNotice;
                lieferschein.CustomerWarning = indent.CustomerWarning;
                lieferschein.CustomerDBCurrencyCopyId = indent.CustomerCurrencyId;
                lieferschein.DebitorNumber = indent.DebitorNumber;
                // The creator is the user running the command, not the creator of the indent.
                lieferschein.CreatorId = PromotionalOfficePrincipalBase.User.Id;
                lieferschein.CreatorLastName = PromotionalOfficePrincipalBase.User.LastName;
                lieferschein.CreatorFirstName = PromotionalOfficePrincipalBase.User.FirstName;
                lieferschein.AgentId = indent.AgentId;
                lieferschein.AgentFirstName = indent.AgentFirstName;
                lieferschein.AgentLastName = indent.AgentLastName;
                lieferschein.DeliveryTermId = indent.DeliveryTermId;
                lieferschein.DeliveryTermShow = indent.DeliveryTermShow;
                lieferschein.DeliveryTermDescription = indent.DeliveryTermDescription;
                lieferschein.PhoneContactDetailId = indent.PhoneContactDetailId;
                lieferschein.PhoneValue = indent.PhoneValue;
                lieferschein.FaxContactDetailId = indent.FaxContactDetailId;
                lieferschein.FaxValue = indent.FaxValue;
                lieferschein.MobilContactDetailId = indent.MobilContactDetailId;
                lieferschein.MobilValue = indent.MobilValue;
                lieferschein.SkypeContactDetailId = indent.SkypeContactDetailId;
                lieferschein.SkypeValue = indent.SkypeValue;
                lieferschein.HomePageContactDetailId = indent.HomePageContactDetailId;
                lieferschein.HomePageValue = indent.HomePageValue;
                lieferschein.CustomerLanguageId = indent.CustomerLanguageId;
                lieferschein.AgentLanguageId = indent.AgentLanguageId;
                // Only the language of the post address is taken from the indent's address; the
                // dispatch address came from the order.
                lieferschein.Address.PostAddress.Language = indent.TenderIndentAddress.PostAddress.Language;
                lieferschein.DispatchTypeId = indent.DispatchTypeId;
                lieferschein.DispatchTypeShow = indent.DispatchTypeShow;
                lieferschein.DispatchTypeDescription = indent.DispatchTypeDescription;
                lieferschein.SaleTaxFree = indent.SaleTaxFree;
                lieferschein.JobReference = indent.JobReference;
                lieferschein.DeliveryNotice = indent.DeliveryNotice;
                lieferschein.ContactNotice = indent.ContactNotice;
                lieferschein.NumberRangeId = indent.NumberRangeId;

                // Added before its positions are filled; the same instance then collects positions
                // from this order and any later matching ones.
                result.Add(lieferschein);
            }

            // Each order position becomes one note position, so a merged note holds the positions
            // of all its orders.
            foreach (var orderPosition in order.OrderPositions)
            {
                ParsePosition(lieferschein, orderPosition, indent);
            }
        }

        /// <summary>
        /// The source indent position is chosen by the first reservation of each order position,
        /// and that position must belong to the given indent.
        /// </summary>
        private static void ParsePosition(
            Lieferschein lieferschein,
            OrderPosition orderPosition,
            Indent indent)
        {
            //get source position
            var indentPosition = indent.IndentPositions.GetIndentPosition(orderPosition.OrderPositionReservations[0].IndentPositionId);
            LieferscheinPosition lieferscheinPosition = lieferschein.LieferscheinPositions.AddNew();

            // The order's HandleLacs and ordered amount are assigned after the copy, so they take
            // the place of the indent position's values.
            lieferscheinPosition.CopyContent(indentPosition, lieferscheinPosition);
            lieferscheinPosition.HandleLacs = orderPosition.HandleLacs;
            lieferscheinPosition.Quantity = orderPosition.OrderedAmount;

            foreach (OrderBetterment orderBetterment in orderPosition.OrderBetterments)
            {
                //get source betterment
                var indentBetterment = indentPosition.IndentBetterments.GetItem(orderBetterment.LinkArticleColorSizeId, orderBetterment.BettermentPositionId, orderBetterment.BettermentDetailsId);

                // One note betterment per order betterment, looked up in the indent position by
                // article colour size, betterment position and details id; each gets the order
                // position's whole ordered amount as quantity.
                var lieferscheinBetterment = lieferscheinPosition.LieferscheinListBetterments.AddNew();
                lieferscheinBetterment.CopyContent(indentBetterment, lieferscheinBetterment);
                lieferscheinBetterment.SetQuantity(orderPosition.OrderedAmount);
            }
        }
    }
}
