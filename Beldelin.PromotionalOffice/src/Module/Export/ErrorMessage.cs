/*
 * Holds one export error: the id and number of the record it refers to, the kind of that record,
 * and the message text.
 */
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Module.Export
{
    public class ErrorMessage
    {
        /// <summary>
        /// Shortcut for errors about articles, which always sets the reference type to Article.
        /// </summary>
        public ErrorMessage(long articleId, string articleNumber, string value)
        {
            PrimaryReferenceId = articleId;
            PrimaryReferenceNr = articleNumber;
            PrimaryReferenceType = PrimaryReferenceType.Article;
            Value = value;
        }

        /// <summary>
        /// Used when the error concerns another kind of record. articleId and articleNumber then
        /// hold that record's id and number, despite their names.
        /// </summary>
        public ErrorMessage(long articleId, string articleNumber, PrimaryReferenceType primaryReferenceType, string value)
        {
            PrimaryReferenceId = articleId;
            PrimaryReferenceNr = articleNumber;
            PrimaryReferenceType = primaryReferenceType;
            Value = value;
        }

        public long PrimaryReferenceId { get; set; }
        public string PrimaryReferenceNr { get; set; }
        public PrimaryReferenceType PrimaryReferenceType { get; set; }
        public string Value { get; set; }
    }
}
