/*
 * Base for stock search commands. It keeps the search argument given to its constructor for
 * derived commands, and exposes Result for the stock overview list they produce.
 */
using Csla;
using System;
using Beldelin.PromotionalOffice.Library.Models.Base;

using Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments;

namespace Beldelin.PromotionalOffice.Library.Models.Views
{
    [Serializable]
    abstract internal class StockSearchBaseCommand : POCommandBase<StockSearchBaseCommand>
    {
        public StockOverviewList Result { get; protected set; }

        protected StockSearchBaseArgument SearchArgument { get; private set; }


        protected StockSearchBaseCommand(StockSearchBaseArgument searchArgument)
        {
            SearchArgument = searchArgument;
        }
    }
}
