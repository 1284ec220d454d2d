/*
 * Abstract base for stock search arguments. It adds an info text and an info argument to the
 * search string and paging from SearchArgument, and both default to empty strings.
 */
using System;

using Beldelin.PromotionalOffice.Library.SearchArguments;

namespace Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments
{
    [Serializable]
    public abstract class StockSearchBaseArgument : SearchArgument
    {
        private string infoText = string.Empty;
        private string infoArgument = string.Empty;

        protected StockSearchBaseArgument() : base(string.Empty)
        { }

        protected StockSearchBaseArgument(string searchstring) : base(searchstring)
        { }

        public string InfoText
        {
            get { return infoText; }
            set { infoText = value; }
        }

        public string InfoArgument
        {
            get { return infoArgument; }
            set { infoArgument = value; }
        }
    }
}
