using Beldelin.PromotionalOffice.Library.SearchModels.Tender;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Beldelin.PromotionalOffice.Library.Models.Exceptions
{
    /// <summary>
    /// if something during closing went wrong
    /// tender could not be close or close events
    /// </summary>
    [Serializable]
    public class ClosingTendersException : POExceptionBase
    {
        /// <summary>
        /// builds an ClosingTendersException with reason = UnknownReason
        /// </summary>
        public ClosingTendersException(): base("UnknownReason") { }

        /// <summary>
        /// builds an ClosingTendersException with reason = reason
        /// </summary>
        /// <param name="reason">message of the exception</param>
        public ClosingTendersException(string reason) : base(reason) { }

        /// <summary>
        /// builds an ClosingTendersException with message and innerException
        /// </summary>
        /// <param name="message">message of the exception</param>
        /// <param name="innerException">inner exception</param>
        public ClosingTendersException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// builds an ClosingTendersException from serialization data
        /// </summary>
        /// <param name="info">serialization info of the exception</param>
        /// <param name="context">context of the exception</param>
        protected ClosingTendersException(SerializationInfo info, StreamingContext context): base(info, context) { }

        /// <summary>
        /// Create ClosingTendersException for the selected rows in tender search
        /// </summary>
        /// <param name="selectedRows"></param>
        /// <param name="closeEvents"></param>
        /// <param name="exp"></param>
        /// <returns></returns>
        public static ClosingTendersException Create(List<TenderSearchResultItem> selectedRows, bool closeEvents, Exception exp)
        {
            // The message lists each selected tender id on its own line and then the closeEvents
            // flag, so the log shows exactly which tenders were being closed.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("SelectedRows:");
            // Throws if selectedRows is null; an empty list produces only the header and the flag
            // line.
            foreach(TenderSearchResultItem channel in selectedRows)
            {
                sb.AppendLine(String.Format("TenderId: {0}", channel.TenderId));
            }
            sb.AppendLine(String.Format("closeEvents: {0}", closeEvents));

            // The original exception is kept as the inner exception so its stack trace is not
            // lost.
            return new ClosingTendersException(sb.ToString(), exp);
        }

        /// <summary>
        /// Single-tender version of Create. It builds a message in the same style but is declared
        /// as returning Exception rather than ClosingTendersException.
        /// </summary>
        public static Exception Create(long tenderId, bool closeEvents, Exception exp)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(String.Format("Selected TenderId: {0}", tenderId));
            sb.AppendLine(String.Format("closeEvents: {0}", closeEvents));

            return new ClosingTendersException(sb.ToString(), exp);
        }

    }
}
