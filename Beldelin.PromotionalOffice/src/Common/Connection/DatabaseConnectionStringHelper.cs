namespace Beldelin.PromotionalOffice.Common.Connection
{
    /// <summary>
    /// Names the management database's entry in the connectionStrings section of the configuration.
    /// </summary>
    public static class DatabaseConnectionStringHelper
    {
        public static string GetConnectionStringName()
        {
            return "PromotionalOfficeManagement";
        }
    }
}
