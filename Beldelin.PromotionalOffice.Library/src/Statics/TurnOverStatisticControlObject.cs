using System;

namespace Beldelin.PromotionalOffice.Library.Statics
{
    /// <summary>
    /// Plain serializable holder of turnover figures; it has no validation, so its values are only
    /// as good as what the caller fills in.
    /// </summary>
    [Serializable]
    public class TurnoverStatisticControlObject
    {
        private readonly TurnoverStatisticControlSubList turnOverList = new TurnoverStatisticControlSubList();
        /// <summary>
        /// Gets the turn over list.
        /// </summary>
        /// <value>The turn over list.</value>
        public TurnoverStatisticControlSubList TurnOverList
        {
            get
            {
                return this.turnOverList;
            }
        }
        /// <summary>
        /// Gets or sets the total selling price of open tenders.
        /// </summary>
        /// <value>The total selling price of open tenders.</value>
        public decimal TotalSellingPriceOfOpenTenders { get; set; }
        /// <summary>
        /// Gets or sets the total expected indent value of open tenders.
        /// </summary>
        /// <value>The total expected indent value of open tenders.</value>
        public decimal TotalExpectedIndentValueOfOpenTenders { get; set; }
        /// <summary>
        /// Gets or sets the open amount of indents withou delivery.
        /// </summary>
        /// <value>The open amount of indents withou delivery.</value>
        public decimal OpenAmountOfIndentsWithouDelivery { get; set; }
        /// <summary>
        /// Gets or sets the open amount of indents with delivery.
        /// </summary>
        /// <value>The open amount of indents with delivery.</value>
        public decimal OpenAmountOfIndentsWithDelivery { get; set; }
        /// <summary>
        /// Gets or sets the total tenders.
        /// </summary>
        /// <value>The total tenders.</value>
        public int TotalNotDeletedTenders { get; set; }
        /// <summary>
        /// Gets or sets the total tenders changed to indent.
        /// </summary>
        /// <value>The total tenders changed to indent.</value>
        public int TotalNotDeletedTendersChangedToIndent { get; set; }

        /// <summary>
        /// Gets the tenders changed to indent rate.
        /// </summary>
        /// <value>The tenders changed to indent rate.</value>
        public decimal TendersChangedToIndentRate
        {
            // Share of tenders that became indents, as a fraction between 0 and 1, not a
            // percentage: 3 of 12 gives 0.25.
            get
            {
                // With no tenders the rate is 0 rather than a DivideByZeroException.
                if (this.TotalNotDeletedTenders == 0)
                {
                    return (decimal)0;
                }
                // Casting both sides to decimal avoids integer division, which would give 0 for
                // any partial rate.
                return (decimal)this.TotalNotDeletedTendersChangedToIndent / (decimal)this.TotalNotDeletedTenders;
            }
        }
    }
}
