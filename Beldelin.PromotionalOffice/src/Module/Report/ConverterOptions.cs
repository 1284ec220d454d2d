using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Module.Report
{
    public partial class ConverterOptions
    {
        /// <summary>
        /// search limit to consider on article linking
        /// </summary>
        public int? LinkArticleRangeFilter { get; set; }
        /// <summary>
        /// language for rebasing in customer information list
        /// </summary>
        public Language? TargetLanguage { get; set; }
    }
}
