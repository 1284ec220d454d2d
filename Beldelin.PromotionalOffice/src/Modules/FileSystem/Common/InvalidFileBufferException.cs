using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Modules.FileSystem.Common
{
	[Serializable]
    public class InvalidFileBufferException : Exception
    {
        private const string _className = "InvalidFileBufferException";
        /// <summary>
        /// Fixed HResult written by every constructor, so all instances report the same code.
        /// </summary>
        private const int _hresult = -2146232832;

		public InvalidFileBufferException()
        {
            HResult = _hresult;
        }

		public InvalidFileBufferException(string message)
            : base(message)
        {
            HResult = _hresult;
        }

		public InvalidFileBufferException(string message, Exception innerException)
            : base(message, innerException)
        {
            HResult = _hresult;
        }

		protected InvalidFileBufferException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Overwrites any HResult restored from the serialized data with the fixed value.
            HResult = _hresult;
        }

		/// <summary>
		/// Performs an implicit conversion from <see cref="InvalidFileBufferException"/> to <see cref="System.String"/>.
		/// </summary>
		/// <param name="ex">Exception.</param>
		/// <returns>The result of the conversion.</returns>
		public static implicit operator string(InvalidFileBufferException ex)
        {
            // Throws NullReferenceException when ex is null, since ToString is called on it
            // directly.
            return ex.ToString();
        }

		/// <summary>
		/// Creates and returns a string representation of the current exception.
		/// </summary>
		/// <returns>A string representation of the current exception.</returns>
		public override string ToString()
        {
            // Builds "InvalidFileBufferException: message", then " ---> inner <---" when there is
            // an inner exception, then the stack trace on a new line.
            StringBuilder resultString = new StringBuilder();
            
            resultString.AppendFormat("{0}: {1}", _className, Message);

            if (InnerException != null)
            {
                resultString.AppendFormat(" ---> {0} <---", InnerException.ToString());
            }
            // StackTrace is null until the exception has been thrown, so an unthrown instance
            // prints no trace.
            if (StackTrace != null)
            {
                resultString.Append(Environment.NewLine);
                resultString.Append(StackTrace);
            }
            return resultString.ToString();
        }

		/// <summary>
		/// Sets the System.Runtime.Serialization.SerializationInfo with information about the exception.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The class adds no fields, so the base data is all there is to store.
            base.GetObjectData(info, context);
        }
    }
}
