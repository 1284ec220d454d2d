/*
 * Exception type for an aborted print run. Besides the usual message, inner-exception and
 * serialization constructors, one constructor records a ReportType in a private field. That
 * constructor passes no message, so Message keeps the base default, and every other constructor
 * leaves the report type at the enum's zero value.
 */
using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Module.Report.Exceptions
{
	[Serializable]
    public class PrintingAbortedException : Exception
    {
        private readonly ReportType _reportType;

		public PrintingAbortedException(ReportType reportType)
        {
            _reportType = reportType;
        }

		public PrintingAbortedException()
        {
        }

		public PrintingAbortedException(string message)
            : base(message)
        {
        }

		public PrintingAbortedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

		protected PrintingAbortedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
