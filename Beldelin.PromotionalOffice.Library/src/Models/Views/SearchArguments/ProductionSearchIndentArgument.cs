/*
 * Production search argument for one indent. Both constructors use the base form with an empty
 * search string. The two-argument form also sets InfoText to "SearchByIndent" and InfoArgument to
 * the indent number. The parameterless form leaves IndentId at 0.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments
{
    [Serializable]
    public class ProductionSearchIndentArgument : ProductionSearchBaseArgument
    {
        private readonly long indentId;

        public long IndentId
        {
            get { return indentId; }
        }

        public ProductionSearchIndentArgument()
        {
        }

        public ProductionSearchIndentArgument(long indentId, string indentNumber)
        {
            this.indentId = indentId;
            InfoText = "SearchByIndent";
            InfoArgument = indentNumber;
        }
    }
}
