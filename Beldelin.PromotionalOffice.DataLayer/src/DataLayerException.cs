using System;

namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// Stellt eine Ausnahme dar, die in der Datenschicht ausgelöst wird.
    /// </summary>
    [Serializable]
    public class DataLayerException : Exception
    {
        // Konstruktoren
        public DataLayerException()
        {
        }

        /// <summary>
        /// Base for data layer errors. DatabaseNotFoundException derives from it, so a catch for
        /// DataLayerException also catches missing databases.
        /// </summary>
        public DataLayerException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Pass the provider error as innerException when wrapping it, so its type and stack trace
        /// stay available.
        /// </summary>
        public DataLayerException(string message, Exception innerException)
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

        protected DataLayerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        
        }
    }

    /// <summary>
    /// Stellt eine Ausnahme dar, die ausgelöst wird, wenn eine Datenbank nicht gefunden wird.
    /// </summary>
    [Serializable]
    public class DatabaseNotFoundException : DataLayerException
    {
        // Konstruktoren
        public DatabaseNotFoundException()
            : base()
        { }

        /// <summary>
        /// Thrown by GetCompanyConnectionString.Execute when no management row matches. The message
        /// includes the searched identifier value.
        /// </summary>
        public DatabaseNotFoundException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the underlying error as innerException when a lookup failure wraps another
        /// exception.
        /// </summary>
        public DatabaseNotFoundException(string message, Exception innerException)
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

        protected DatabaseNotFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        
        }
    }
}
