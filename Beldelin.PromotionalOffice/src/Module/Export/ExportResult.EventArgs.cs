/*
 * Collects the outcome of an export: ids skipped for data, ids skipped for pictures, general
 * errors and property list errors.
 */
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Module.Export
{
    public partial class ExportResult
    {
        /// <summary>
        /// Starts all four arrays empty rather than null, so readers can enumerate them directly
        /// unless a setter later assigns null.
        /// </summary>
        public ExportResult()
        {
            SkippedIds = new long[] {};
            SkippedIdsPictures = new long[] { };
            Errors = new ErrorMessage[] { };
            ErrorsPropertyListEntities = new ErrorMessageProperyListEntity[] { };
        }

        public long[] SkippedIds { get; set; }
        public long[] SkippedIdsPictures { get; set; }

        public ErrorMessage[] Errors { get; set; }
        public ErrorMessageProperyListEntity[] ErrorsPropertyListEntities { get; set; }
    }
}
