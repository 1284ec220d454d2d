/*
 * Event arguments for an export outcome, carrying an optional Error exception.
 */
using System;

namespace Beldelin.PromotionalOffice.Module.Export
{
    public partial class ExportResult : EventArgs
    {
        public Exception Error { get; set; }
    }
}
