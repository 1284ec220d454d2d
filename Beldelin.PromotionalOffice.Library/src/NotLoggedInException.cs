/*
 * An internal subtype of InvalidOperationException that has no message of its own.
 */
using System;

namespace Beldelin.PromotionalOffice.Library
{
    internal class NotLoggedInException : InvalidOperationException
    {
        public NotLoggedInException()
        {
            
        }
    }
}
