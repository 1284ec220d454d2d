namespace Beldelin.PromotionalOffice.Library.Commands.IndentManagement
{
    using System;
    using Helpers;

    /// <summary>
    /// Data of the user who has an indent open in the client.
    /// </summary>
    [Serializable]
    public class IndentOpenInClientData
    {
        /// <summary>
        /// Set only through Create, so the name is always built the same way.
        /// </summary>
        public string UserFullName
        {
            get; 
            private set;
        }

        /// <summary>
        /// Creates the specified user first name.
        /// </summary>
        /// <param name="userFirstName">First name of the user.</param>
        /// <param name="userLastName">Last name of the user.</param>
        /// <returns></returns>
        public static IndentOpenInClientData Create(string userFirstName, string userLastName)
        {
            // The full name is combined from first and last name without a comma between them.
            return new IndentOpenInClientData()
            {
                UserFullName = StringHelper.CreateFullNameWithoutComma(userFirstName, userLastName)
            };
        }
    }
}
