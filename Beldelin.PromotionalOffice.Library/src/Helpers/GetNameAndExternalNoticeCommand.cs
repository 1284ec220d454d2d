/*
 * Reads a display name and a warning text for one record of the kind given by a
 * PrimaryReferenceType, as a CSLA command run through the data portal. The constructor stores the
 * type and id. DataPortal_Execute chooses a query for that type, runs it with the id bound as
 * @TargetId and fills Result, whose Type is set before the query runs. Customers and suppliers
 * return their Name column and articles their MyArticleNumber. Indents, tenders, advanced invoices
 * and invoices return a name built from a number prefix, the number and a suffix.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Csla.Data;
using System.Data;
using System.Text;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.Helpers
{
    [Serializable]
    internal class GetNameAndExternalNoticeCommand : POCommandBase<GetNameAndExternalNoticeCommand>
    {
        readonly PrimaryReferenceType fromType;
        readonly long fromId;
        /// <summary>
        /// Null until DataPortal_Execute has run.
        /// </summary>
        private NameAndExternalNotice result;

        public NameAndExternalNotice Result
        {
            get
            {
                return result;
            }
        }

        public GetNameAndExternalNoticeCommand(PrimaryReferenceType fromType, long fromId)
        {
            this.fromType = fromType;
            this.fromId = fromId;
        }

        protected override void DataPortal_Execute()
        {
            result = new NameAndExternalNotice();
            result.Type = fromType;
            using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
            {
                using (SqlCommand cmd = cm.CreateCommand())
                {
                    var sb = new StringBuilder();
                    // Every query returns the columns Name and Warning, which the reader below
                    // reads by name, so any added case must alias its name column as Name.
                    switch (fromType)
                    {
                        case PrimaryReferenceType.Customer:
                            sb.AppendFormat("SELECT [Name], [Warning] FROM [Customer] WHERE CustomerId = @TargetId");
                            break;
                        case PrimaryReferenceType.Supplier:
                            sb.AppendFormat("SELECT [Name], [Warning] FROM [Supplier] WHERE SupplierId = @TargetId");
                            break;
                        case PrimaryReferenceType.Article:
                            sb.AppendFormat("SELECT [MyArticleNumber] AS Name, [Warning] FROM [Article] WHERE ArticleId = @TargetId");
                            break;
                        case PrimaryReferenceType.Indent:
                            // The number is converted to varchar so it concatenates with the
                            // prefix and suffix; e.g. prefix "I-", number 42 and suffix "/A" give
                            // "I-42/A". With SQL Server's default CONCAT_NULL_YIELDS_NULL setting,
                            // a NULL prefix or suffix makes the whole Name NULL.
                            sb.AppendFormat("SELECT [Indent].[IndentNumberPrefix] + CONVERT(varchar, [Indent].[IndentNumber]) + [Indent].[IndentNumberSuffix] AS [Name], [Warning] FROM [Indent] WHERE [IndentId] = @TargetId");
                            break;
                        case PrimaryReferenceType.Tender:
                            sb.AppendFormat("SELECT [Tender].[TenderNumberPrefix] + CONVERT(varchar, [Tender].[TenderNumber]) + [Tender].[TenderNumberSuffix] AS [Name], [Warning] FROM [Tender] WHERE [TenderId] = @TargetId");
                            break;
                        case PrimaryReferenceType.AdvancedInvoice:
                            sb.AppendFormat("SELECT [AdvancedInvoice].[InvoiceNumberPrefix] + CONVERT(varchar, [AdvancedInvoice].[InvoiceNumber]) + [AdvancedInvoice].[InvoiceNumberSuffix] AS [Name], [Warning] FROM [AdvancedInvoice] WHERE [AdvancedInvoice].[AdvancedInvoiceId] = @TargetId");
                            break;
                        case PrimaryReferenceType.Invoice:
                            sb.AppendFormat("SELECT [Invoice].[InvoiceNumberPrefix] + CONVERT(varchar, [Invoice].[InvoiceNumber]) + [Invoice].[InvoiceNumberSuffix] AS [Name], [Warning] FROM [Invoice] WHERE [Invoice].[InvoiceId] = @TargetId");
                            break;
                    }
                    cmd.CommandText = sb.ToString();
                    cmd.CommandType = CommandType.Text;
                    // The id is bound as a parameter rather than written into the query text.
                    cmd.Parameters.AddWithValue("@TargetId", fromId);
                    using (var dr = new Csla.Data.SafeDataReader(cmd.ExecuteReader()))
                    {
                        // Only the first row is read, and Csla's SafeDataReader returns an empty
                        // string for a NULL column.
                        dr.Read();
                        result.Name = dr.GetString("Name");
                        result.Warning = dr.GetString("Warning");
                    }
                }
            }
        }
    }
}
