using System;

namespace Beldelin.PromotionalOffice.DataLayer
{
    [Serializable]
    public class InvokedFinalizerException : Exception
    {
        /// <summary>
        /// Field initializers run at construction, so these capture the creating thread and stack
        /// rather than a throw site. StackTrace(true) also collects file and line details when
        /// symbols are present.
        /// </summary>
        public readonly DateTime InstantiationTime = DateTime.UtcNow;
        public readonly int InstantiationThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
        public readonly System.Diagnostics.StackTrace InstantiationStackTrace = new System.Diagnostics.StackTrace(true);

        public InvokedFinalizerException()
            : base("A finalizer was invoked.")
        {
        }

        public InvokedFinalizerException(string message)
            : base(message)
        {
        }

        public InvokedFinalizerException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Konstruktor für die Deserialisierung, den die Basisklasse verlangt.
        /// </summary>
        /// <param name="info">Statt der Eigenschaften haben Ausnahmen SerializationInfo, welche daraufhin deserialsiert wird.</param>
        /// <param name="context">Beschreibt den Quell oder Zielpunkt der Serialisierung.</param>
        /// <exception cref="ArgumentNullException"><paramref name="info"/> ist <see langword="null"/>.</exception>
        /// <exception cref="SerializationException">Der Klassenname ist <see langword="null"/> oder <see cref="Exception.HResult"/> ist `0`.</exception>

        protected InvokedFinalizerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        
        }

        /// <summary>
        /// Leaves out the message and shows only creation time, thread id and creation stack.
        /// </summary>
        public override string ToString()
        {
            return "Time: " + InstantiationTime +
                Environment.NewLine + "Thread: " + InstantiationThreadId +
                Environment.NewLine + "Stack: " + InstantiationStackTrace;
        }
    }
}
