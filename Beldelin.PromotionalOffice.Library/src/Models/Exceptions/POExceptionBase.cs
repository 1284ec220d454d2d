using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.Exceptions
{
    /// <summary>
    /// Serialization base exception
    /// </summary>
    [Serializable]
    public class POExceptionBase : Exception
    {
        /// <summary>
        /// Initialized at declaration, so Objects is never null for instances built through these
        /// constructors.
        /// </summary>
        private List<Object> _objects = new List<Object>();

        /// <summary>
        /// builds a exception with serializationinfo
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public POExceptionBase(SerializationInfo info, StreamingContext context): base(info, context) { }

        /// <summary>
        /// builds a exception with a message and an inner exception
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public POExceptionBase(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// builds a exception with a message
        /// </summary>
        /// <param name="message"></param>
        public POExceptionBase(string message): base(message) { }
     
        /// <summary>
        /// builds a exception 
        /// </summary>
        public POExceptionBase() : base() { }

        /// <summary>
        /// some objects where something went wrong can be added
        /// </summary>
        public List<Object> Objects
        {
            get { return _objects; }
            // The private setter stops callers from replacing the list, though they can still add
            // to or clear it.
            private set { _objects = value; }
        }

        /// <summary>
        /// Objects added here are not part of the serialized exception data that the base class
        /// reads back.
        /// </summary>
        public void AddObject(Object newObject)
        {
            this.Objects.Add(newObject);
        }


    }
}
