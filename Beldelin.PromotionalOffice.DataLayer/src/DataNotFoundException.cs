using System;

namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// Stellt eine Ausnahme dar, die ausgelöst wird, wenn Daten nicht gefunden werden.
    /// </summary>
    [Serializable]
    public class DataNotFoundException : Exception
    {
        // Konstruktoren

        public DataNotFoundException()
            : base("DataNotFoundException: UnknownReason")
        {
        }

        /// <summary>
        /// Derives from Exception, not DataLayerException, so a catch for DataLayerException does
        /// not catch it.
        /// </summary>
        public DataNotFoundException(string reason)
            : this(reason, 0)
        {
        }

        /// <summary>
        /// The message is "DataNotFoundException: " plus the reason. For example, the reason
        /// "Order" gives "DataNotFoundException: Order".
        /// </summary>
        public DataNotFoundException(string reason, long primaryId)
            : base(String.Concat("DataNotFoundException: ", reason))
        {
        }

        /// <summary>
        /// Konstruktor für die Deserialisierung, den die Basisklasse verlangt.
        /// </summary>
        /// <param name="info">Statt der Eigenschaften haben Ausnahmen SerializationInfo, welche daraufhin deserialsiert wird.</param>
        /// <param name="context">Beschreibt den Quell oder Zielpunkt der Serialisierung.</param>
        /// <exception cref="ArgumentNullException"><paramref name="info"/> ist <see langword="null"/>.</exception>
        /// <exception cref="SerializationException">Der Klassenname ist <see langword="null"/> oder <see cref="Exception.HResult"/> ist `0`.</exception>

        protected DataNotFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        
        }
    }
}
