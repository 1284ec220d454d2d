/*
 * Event data that carries one phone number string. The value is fixed at construction and is
 * read-only.
 */
using System;

namespace Beldelin.Library.VisualElements.DialogControls
{
    public class PhoneNumberEditEventArgs : EventArgs
    {
        private readonly string phoneNumber;

        public PhoneNumberEditEventArgs(string phoneNumber)
        {
            this.phoneNumber = phoneNumber;
        }

        public string PhoneNumber
        {
            get { return phoneNumber; }
        }
    }
}
