/*
 * Attribute that tags a class with a ReportType. AllowMultiple lets one class carry several, each
 * passed to the constructor and read back through ReportType.
 */
using System;

namespace Beldelin.PromotionalOffice.Module.Report
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ReportTypeAttribute : Attribute
    {
        private ReportType reportType;

		public ReportType ReportType
        {
            get
            {
                return reportType;
            }
        }

		public ReportTypeAttribute(ReportType reportType)
        {
            this.reportType = reportType;
        }
    }
}
