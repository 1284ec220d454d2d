using System;

namespace Beldelin.PromotionalOffice.DataLayer.ManagementRepository
{
    /// <summary>
    /// Base class for all Repository implementations.
    /// </summary>
    public abstract class ManagementRepository
    {
        private readonly ManagementConnection _managementConnection;

        protected ManagementRepository(ManagementConnection managementConnection)
        {
            // A repository without a connection is rejected here, so every derived query can use
            // ManagementConnection.Session without a null check.
            if (managementConnection == null)
            {
                throw new ArgumentNullException("managementConnection");
            }
            _managementConnection = managementConnection;
        }

        /// <summary>
        /// Returns the connection against which this <see cref="ManagementRepository"/> operates.
        /// </summary>
        public ManagementConnection ManagementConnection
        {
            get { return _managementConnection; }
        }
    }
}
