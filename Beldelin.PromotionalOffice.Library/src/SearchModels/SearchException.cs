/*
 * Exception for failed searches, derived from POExceptionBase. Its constructors pass straight to
 * the base: the parameterless one supplies the reason 'UnknownReason', and the protected one
 * serves deserialization. CreateSearchException turns any search failure into a SearchException
 * whose message holds a translated heading, the error text and the search argument's details. Its
 * inner exception is the underlying error.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.Library.Models.Exceptions;

#pragma warning disable 1591
namespace Beldelin.PromotionalOffice.Library.SearchModels
{
    [Serializable]
    public class SearchException : POExceptionBase
    {
        public SearchException()
            : base("UnknownReason")
        {
        }

        public SearchException(string reason) : base(reason)
        {
        }

        protected SearchException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public SearchException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Needs an ITranslatorModule registered in DefaultApplicationContext.Current, since both
        /// the heading and the out-of-memory hint come from it.
        /// </summary>
        public static SearchException CreateSearchException(SearchBaseArgument arg, Exception exp)
        {
            Exception innerError = exp;

            // A data-portal failure is unwrapped, so the reported message, stack trace and inner
            // exception are those of the business exception it carries.
            DataPortalException datapPortalException = exp as DataPortalException;
            if (datapPortalException != null)
            {
                innerError = datapPortalException.BusinessException;
            }

            var sb = new StringBuilder();

            ITranslatorModule tm = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
            sb.AppendLine(tm.GetLanguageString("SearchError"));

            string err = innerError.Message;
            // An out-of-memory failure is reported with a translated hint to narrow the search in
            // place of the runtime's message.
            if (innerError is OutOfMemoryException)
            {
                err = tm.GetLanguageString("SearchResultToBigPleaseUseFilter");
            }

            sb.AppendLine(String.Format("Message = '{0}'", err));
            sb.AppendLine(String.Format("SearchString = '{0}'", arg.SearchString));
            sb.AppendLine(String.Format("RestrictionType = '{0}'", arg.Restriction.RestrictionType));
            sb.AppendLine(String.Format("RestrictionValue = '{0}'", arg.Restriction.RestrictionValue));
            // A null filter prints as empty quotes: SelectedFilter = ''.
            sb.AppendLine(string.Format("SelectedFilter = '{0}'", arg.SelectedFilter != null ? arg.SelectedFilter.FilterName : null));
            sb.AppendLine(String.Format("StackTrace = '{0}'", innerError.StackTrace));
            sb.AppendLine(arg.GetAdvancedSearchOptionExceptionString());

            return new SearchException(sb.ToString(), innerError);
        }
    }
}
#pragma warning restore 1591
