using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;

namespace Beldelin.PromotionalOffice.Library.Models.Exceptions
{
    /// <summary>
    /// The Exception that is thrown, when there is a problem while closing indents.
    /// </summary>
    [Serializable]
    public class ClosingIndentsException : POExceptionBase
    {
        /// <summary>
        /// Without a reason the message key "UnknownReason" is passed on.
        /// </summary>
        public ClosingIndentsException()
            : base("UnknownReason")
        { }

        public ClosingIndentsException(string reason)
            : base(reason)
        { }

        public ClosingIndentsException(string message, Exception innerException)
            : base(message, innerException) { }

        /// <summary>
        /// Needed so the exception can be deserialized after crossing a remoting or data portal
        /// boundary.
        /// </summary>
        protected ClosingIndentsException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// Create the custom closing indent exception.
        /// </summary>
        /// <param name="selectedRows">The rows selected from the search model.</param>
        /// <param name="closeEvents">Potentiall closing events for selected indents.</param>
        /// <param name="exp">The real exception</param>
        /// <returns>The custom exception with the relevant information.</returns>
        public static ClosingIndentsException Create(List<IndentSearchResultItem> selectedRows,bool closeEvents, Exception exp)
        {
            // Builds a message listing each selected indent id and the closeEvents flag, and keeps
            // the original exception as inner exception. An empty list gives only the header line;
            // a null list throws.
            var sb = new StringBuilder();
            sb.AppendLine("SelectedRows:");
            foreach (var item in selectedRows)
            {
                sb.AppendLine(string.Format("IndentId: {0}", item.IndentId));
            }
            sb.AppendLine(string.Format("closeEvents: {0}", closeEvents));
            return new ClosingIndentsException(sb.ToString(), exp);
        }

    }
}
