/*
 * Static entry points for the statistics. The storage, stock value and turnover calls pass
 * straight to their commands, while the two invoice statistics split the requested date range into
 * one-month pieces, run a command for each piece and concatenate the rows.
 */
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Statics.Commands;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.Statics
{
    public static class StatisticFactory
    {
        /// <summary>
        /// Changes searchParameter while looping. Each piece ends one month after its start, capped
        /// at the requested end, and the next piece starts one day later. For example, a range from
        /// the 1st of a month to the 15th two months later runs three pieces: the 1st to the 1st of
        /// the next month, the 2nd to the 2nd of the month after, then the 3rd to the 15th. The
        /// do-while runs at least one piece even if the start is after the end.
        /// </summary>
        public static InvoicePositionStatisticCollection GetInvoicePositionStatistic(InvoicePositionStatisticCollection.InvoicePositionStatisticParameter searchParameter)
        {
            var tillBaseDate = searchParameter.TillDate;
            var fromBaseDate = searchParameter.FromDate;
            var result = new InvoicePositionStatisticCollection();
            do
            {
                var till = searchParameter.FromDate.AddMonths(1);
                if (till > tillBaseDate)
                {
                    till = tillBaseDate;
                }
                searchParameter.TillDate = till;
                result.AddRange(CreateInvoicePositionStatisticCommand.Execute(searchParameter));
                searchParameter.FromDate = searchParameter.TillDate.AddDays(1);
            } while (searchParameter.TillDate < tillBaseDate);

            // Only FromDate needs restoring, because the loop exits only once TillDate has been
            // capped to the original end date and so equals it.
            searchParameter.FromDate = fromBaseDate;
            return result;
        }

        /// <summary>
        /// Uses the same monthly chunking as GetInvoicePositionStatistic but collects betterment
        /// rows.
        /// </summary>
        public static InvoiceBettermentStatisticCollection GetInvoiceBettermentStatistic(InvoicePositionStatisticCollection.InvoicePositionStatisticParameter searchParameter)
        {
            var tillBaseDate = searchParameter.TillDate;
            var fromBaseDate = searchParameter.FromDate;
            var result = new InvoiceBettermentStatisticCollection();
            do
            {
                var till = searchParameter.FromDate.AddMonths(1);
                if (till > tillBaseDate)
                {
                    till = tillBaseDate;
                }
                searchParameter.TillDate = till;
                result.AddRange(CreateInvoiceBettermentStatisticCommand.Execute(searchParameter));
                searchParameter.FromDate = searchParameter.TillDate.AddDays(1);
            } while (searchParameter.TillDate < tillBaseDate);
            searchParameter.FromDate = fromBaseDate;
            return result;
        }

        public static StorageStatisticCollection GetStorageStatistic(StorageStatisticCollection.StorageStatisticParameter argument)
        {
            return CreateStorageStatisticCommand.Execute(argument);
        }

        public static StorageValueStatisticCollection GetStorageValueStatistic()
        {
            return CreateStorageValueStatisticCommand.Execute();
        }

        public static TurnoverStatisticControlObject GetTurnoverStatisticControlData()
        {
            return CreateTurnoverStatisticControlObjectCommand.Execute();
        }
    }
}
