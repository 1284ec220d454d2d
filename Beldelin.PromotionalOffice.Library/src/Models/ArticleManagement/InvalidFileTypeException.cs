using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary>
    ///   A category exception for use with the format of an object.
    /// </summary>
    [Serializable]
    public class InvalidFileTypeException : Exception
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref = "InvalidFileTypeException" /> class.
        /// </summary>
        public InvalidFileTypeException()
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref = "InvalidFileTypeException" /> class.
        /// </summary>
        /// <param name = "message">The message that describes the error.</param>
        public InvalidFileTypeException(string message) : base(message)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref = "InvalidFileTypeException" /> class.
        /// </summary>
        /// <param name = "message">The message that describes the error.</param>
        /// <param name = "innerException">The inner exception.</param>
        public InvalidFileTypeException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref = "InvalidFileTypeException" /> class with serialized data.
        /// </summary>
        /// <param name = "info">The <see cref = "T:System.Runtime.Serialization.SerializationInfo"></see> that holds the serialized object data about the exception being thrown.</param>
        /// <param name = "context">The <see cref = "T:System.Runtime.Serialization.StreamingContext"></see> that contains contextual information about the source or destination.</param>
        protected InvalidFileTypeException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
