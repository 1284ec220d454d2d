/*
 * Holds the database settings built from a connection string; the internal parameterless
 * constructor leaves DatabaseConfiguration null.
 */
namespace Beldelin.PromotionalOffice.Common
{
  public class RuntimeConfiguration
  {
    private readonly DatabaseConfiguration _databaseConfiguration;

    internal RuntimeConfiguration()
    {

    }

    public RuntimeConfiguration(string connectionString)
    {
      _databaseConfiguration = new DatabaseConfiguration(connectionString);
    }

    public DatabaseConfiguration DatabaseConfiguration
    {
      get { return _databaseConfiguration; }
    }
  }
}
