/*
 * Collects the named report outputs of one export as in-memory streams, together with an email
 * recipient, an attachment name and a sender account. ReportExportResult owns each MemoryStream
 * given to AddReportOutput. Its Dispose disposes every ReportExportItem, each of which disposes
 * its stream, and then empties the list. ReportExportRecipient describes the addressee; it can be
 * constructed only within this assembly, and IsEmpty reports whether all three of its values are
 * still unset.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Module.Report
{
	/// <summary>
	/// Pairs a report name with its output stream; both arguments pass through Guard.IsNotNull.
	/// Dispose disposes the stream, so the stream is not usable once the item is disposed.
	/// </summary>
	public class ReportExportItem : IDisposable
    {
        private readonly string reportName;
        private readonly MemoryStream stream;

        public ReportExportItem(string reportName, MemoryStream stream)
        {
            Guard.IsNotNull(reportName, "reportName");
            Guard.IsNotNull(stream, "stream");
            
            this.reportName = reportName;
            this.stream = stream;
        }

		public string ReportName
        {
            get
            {
                return reportName;
            }
        }

		public MemoryStream Stream
        {
            get
            {
                return stream;
            }
        }

        #region IDisposable implementation ...
        public void Dispose()
        {
            if (stream != null)
            {
                stream.Dispose();
            }
        }
        #endregion
    }

	public class ReportExportRecipient
    {
		/// <summary>
		/// Shared static instance with empty strings and Language.Empty. Its properties have public
		/// setters, so a value assigned through Empty is seen by every reader of Empty.
		/// </summary>
		public static readonly ReportExportRecipient Empty = new ReportExportRecipient("", "", Language.Empty);

        /// <summary>
        /// These initializers give an instance made by the parameterless constructor empty strings
        /// and Language.Empty, so it starts with IsEmpty true.
        /// </summary>
        private string emailRecipientName       = "";
        private string emailRecipientAddress    = "";
        private Language reportLanguage = Language.Empty;

		internal ReportExportRecipient(string emailRecipientName, string emailRecipientAddress, Language reportLanguage)
        {
            Guard.IsNotNull(emailRecipientName, "emailRecipientName");
            Guard.IsNotNull(emailRecipientAddress, "emailRecipientAddress");

            this.emailRecipientName = emailRecipientName;
            this.emailRecipientAddress = emailRecipientAddress;
            this.reportLanguage = reportLanguage;
        }

        internal ReportExportRecipient()
        {
        }

		public string EmailRecipientName
        {
            get
            {
                return emailRecipientName;
            }
            set
            {
                emailRecipientName = value;
            }
        }

		public string EmailRecipientAddress
        {
            get
            {
                return emailRecipientAddress;
            }
            set
            {
                emailRecipientAddress = value;
            }
        }

		public Language ReportLanguage
        {
            get
            {
                return reportLanguage;
            }
            set
            {
                reportLanguage = value;
            }
        }

		/// <summary>
		/// True only when both strings are null or empty and the language equals Language.Empty.
		/// For example, Empty gives true, but setting just EmailRecipientAddress to "a@b" makes it
		/// false.
		/// </summary>
		public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(emailRecipientName) &&
                    string.IsNullOrEmpty(emailRecipientAddress) &&
                    ReportLanguage == Language.Empty;
            }
        }
    }

	public partial class ReportExportResult : IDisposable
    {
        /// <summary>
        /// Filled only by AddReportOutput and emptied by Dispose; items keep the order in which
        /// they were added.
        /// </summary>
        private readonly IList<ReportExportItem> outputStreams = new List<ReportExportItem>();
        private readonly ReportExportRecipient exportRecipient;
        private string attachmentName;

		/// <summary>
		/// Starts with its own recipient with IsEmpty true, so ExportRecipient is never null.
		/// Because the field is readonly, recipient values are changed through that object's
		/// setters, not by replacing it.
		/// </summary>
		public ReportExportResult()
        {
            exportRecipient = new ReportExportRecipient();
        }

        #region public members

		public ReportExportRecipient ExportRecipient
        {
            get 
            {
                // Always this result's own recipient, even while it is empty, so values callers
                // set land on this result only.
                return exportRecipient;
            }
        }

        #region AddReport ...
		/// <summary>
		/// Wraps the stream in a ReportExportItem and appends it. This result then takes ownership:
		/// the stream is disposed when the result is disposed.
		/// </summary>
		public void AddReportOutput(string reportName, MemoryStream stream)
        {
            Guard.IsNotNull(reportName, "reportName");
            Guard.IsNotNull(stream, "stream");
            outputStreams.Add(new ReportExportItem(reportName, stream));
        }
        #endregion

		/// <summary>
		/// Returns the backing list, not a snapshot. Adding a report while enumerating it ends the
		/// enumeration with InvalidOperationException, and after Dispose the list is empty.
		/// </summary>
		public IEnumerable<ReportExportItem> OutputStreams
        {
            get
            {
                return outputStreams;
            }
        }

		public string AttachmentName
        {
            get
            {
                return attachmentName;
            }
            set
            {
                attachmentName = value;
            }
        }

		public string EmailSenderAccount
		{
			get;
			set;
		}

        #endregion

        #region IDisposable implementation ...
		/// <summary>
		/// Disposes each item's stream, then clears the list, so a second call finds nothing left
		/// to dispose. The recipient and the string properties are left untouched.
		/// </summary>
		public void Dispose()
        {
            foreach (ReportExportItem item in outputStreams)
            {
                item.Dispose();
            }
            
            outputStreams.Clear();
        }
        #endregion

    }
}
