using Beldelin.PromotionalOffice.Library.Helpers;
using System;
using System.Data;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement.CustomerUserEvents
{
    /// <summary>
    /// CustomerUserEvent
    /// </summary>
    internal class SQLCustomerUserEvent
    {
        /// <summary>
        /// INSERT
        /// </summary>
        internal static SQLParams Insert = SQLParams.Create(StoredProcedures.CSLA_CustomerUserEvent_Insert.ToString(), CommandType.StoredProcedure);

        /// <summary>
        /// UPDATE
        /// </summary>
        internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_CustomerUserEvent_Update.ToString(), CommandType.StoredProcedure);
    }



    /// <summary>
    /// Tasks of a Customer
    /// </summary>
    [Serializable]
    internal class SQLLinkCustomerCustomerUserEventList
    {
        /// <summary>
        /// Gets the history.
        /// </summary>
        internal static SQLParams GetHistoryByCustomerId = SQLParams.Create("SELECT * FROM [CustomerUserEventHistory] WHERE [CustomerId] = @CustomerId", CommandType.Text);
    }
}
