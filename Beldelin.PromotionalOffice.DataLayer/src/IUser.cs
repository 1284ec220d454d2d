namespace Beldelin.PromotionalOffice.DataLayer
{
    using System.Collections.Generic;

    /// <summary>
    /// Repräsentiert einen Benutzer im System.
    /// </summary>
    public interface IUser
    {
        /// <summary>
        /// Holt den Salt + das Passwort gehasht
        /// </summary>
        string PasswordHashWithSalt { get; }

        /// <summary>
        /// Gibt an, ob es sich bei diesem Account um einen System Account handelt, der
        /// nicht gedeleted oder verändert werden kann
        /// </summary>
        bool IsSystemAccount { get; }

        /// <summary>
        /// Die Id des Benutzers
        /// </summary>
        long UserId { get; }

        /// <summary>
        /// Die Std Sprache des Benuters
        /// </summary>
        string LanguageId { get; }

        /// <summary>
        /// Gibt an, ob sich der Einbloggen darf. Dies lässt sich 
        /// zB benutzen, damit sich ein User der FName der UName Dienstlich geändert hat hier nicht rein gelassen wird
        /// 
        /// </summary>
        bool LoginAllowed { get; }

        /// <summary>
        /// Der Loginname des Benuters
        /// </summary>
        string LoginName { get; }

        /// <summary>
        /// Der Vorname des Benutzers
        /// </summary>
        string FirstName { get; }

        /// <summary>
        /// Der Nachname des Benutzers
        /// </summary>
        string LastName { get; }

        /// <summary>
        /// Gibt an, ob der geladenen Benutzer ein Agent ist
        /// </summary>
        bool IsAgent { get; }
        /// <summary>
        /// Die Emailadresse des Benuters
        /// </summary>
        string EmailAddress { get; }
        /// <summary>
        /// Gibt an, ob die E-Mail Adresse des benutzers bestätigt wurde
        /// </summary>
        bool EmailAddressValidated { get; }
    
        /// <summary>
        /// Die Rollen des Benutzers
        /// </summary>
        IEnumerable<IRole> Roles { get; } 
    }
}
