/*
 * Holds a phone number to dial. ToString returns that number unchanged and throws
 * NullReferenceException while PhoneNumber is null.
 */
using System.Globalization;

namespace Beldelin.PromotionalOffice.Module.Cti
{
    public class DialParameter
    {
        public string PhoneNumber { get; set; }

        public override string ToString()
        {
            return PhoneNumber.ToString(CultureInfo.InvariantCulture);
        }
    }
}
