namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// Persister for user accounts; looks users up by login name and updates per-user client data
    /// through the shared persister contract.
    /// </summary>
    public interface IUserPersister : IPersister
    {
        /// <summary>
        /// Holt einen Benutzer über seinen LoginNamen
        /// </summary>
        /// <param name="username">Username / Loginname</param>
        IUser GetUserByLoginName(string username);

        /// <summary>
        /// Updatet die Augment Daten eines Benutzers
        /// </summary>
        /// <param name="userId">Die Id den Benutzers, der geupdatet werden soll</param>
        void UpdateClientData(long userId);
    }
}
