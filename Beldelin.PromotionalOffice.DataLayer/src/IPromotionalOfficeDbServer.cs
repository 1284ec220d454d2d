namespace Beldelin.PromotionalOffice.DataLayer
{
    /// <summary>
    /// Provides the parameters for a db server
    /// </summary>
	public interface IPromotionalOfficeDbServer
	{
		/// <summary>
        /// The connection string of the db server
        /// </summary>
		string ConnectionString { get; }
	}
}
