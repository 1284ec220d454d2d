/*
 * Event data for an incoming call. It carries a PrimaryReferenceType and a long id, both set once
 * by the constructor and read-only from outside.
 */
using System;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Module.Cti
{
    public class IncomingCallEventArgs : EventArgs
    {
		public IncomingCallEventArgs(PrimaryReferenceType primaryReferenceType, long id)
        {
            PrimaryReferenceType = primaryReferenceType;
            Id = id;
          }

		public PrimaryReferenceType PrimaryReferenceType { get; private set; }

        public long Id { get; private set; }
    }
}
