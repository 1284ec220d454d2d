using System;

namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// Represents a database error.
    /// </summary>
    [Serializable]
    public class DatabaseException : Exception
    {
        /// <summary>
        /// General database error. The public constructors mirror Exception. The protected
        /// constructor below is what lets [Serializable] instances be rebuilt after crossing a
        /// serialization boundary.
        /// </summary>
        public DatabaseException() : base()
        {
        }

        public DatabaseException(String message) : base(message)
        {
        }

        public DatabaseException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Konstruktor für die Deserialisierung, den die Basisklasse verlangt.
        /// </summary>
        /// <param name="info">Statt der Eigenschaften haben Ausnahmen SerializationInfo, welche daraufhin deserialsiert wird.</param>
        /// <param name="context">Beschreibt den Quell oder Zielpunkt der Serialisierung.</param>
        /// <exception cref="ArgumentNullException"><paramref name="info"/> ist <see langword="null"/>.</exception>
        /// <exception cref="SerializationException">Der Klassenname ist <see langword="null"/> oder <see cref="Exception.HResult"/> ist `0`.</exception>

        protected DatabaseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {

        }
    }
}
