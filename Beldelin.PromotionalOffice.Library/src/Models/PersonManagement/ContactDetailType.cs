/*
 * Serializable kinds of contact detail. None is value 0 and the default for unset fields.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public enum ContactDetailType
    {
        None,
        Phone,
        Fax,
        Mobil,
        Skype,
        EMail,
        Homepage,
    }
}
