using System;

namespace Beldelin.PromotionalOffice.Module.Cti
{
    /// <summary>
    /// The entry point for incoming call events
    /// </summary>
    public interface ICtiIntegrationModule
    {
        /// <summary>
        /// Initiates a call to a specified phone number
        /// </summary>
        /// <param name="dialParameter">the number to dial and the contact it belongs to</param>
        void Dial(DialParameter dialParameter);

        /// <summary>
        /// Will be triggered when the PBX is ringing and received the incoming phone number and resolved the matching customer and book it in the PBXModul Cache
        /// </summary>
        event EventHandler<IncomingCallEventArgs> IncomingCall;
    }
}
