/*
 * Exception for a colour that is still in use; it keeps the standard exception constructors and is
 * serializable.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
	using System;
	using System.ComponentModel.DataAnnotations;

	[Serializable]
	public class ColorInUseException : Exception
	{
		/// <summary>
		/// With no arguments, the fixed text "ColorInUse" becomes the message.
		/// </summary>
		public ColorInUseException() : this("ColorInUse")
		{
		}

		public ColorInUseException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		public ColorInUseException(string message):base(message)
	{
	}

		/// <summary>
		/// Together with the Serializable attribute, this constructor lets the exception be rebuilt
		/// after serialization.
		/// </summary>
		protected ColorInUseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
