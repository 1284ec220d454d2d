namespace Beldelin.PromotionalOffice.Common
{
  /// <summary>
  /// Common interface for PromotionalOffice applications.
  /// </summary>
  public interface IPromotionalOfficeApplicationContext
  {
    /// <summary>
    /// Gets the current program version. This could be a desktop, extension or mobile version.
    /// </summary>
    string ProgramVersion { get; }

    /// <summary>
    /// Gets a service.
    /// </summary>
    T GetService<T>() where T : class;

    /// <summary>
    /// Gets a service if one exist, otherwize null.
    /// </summary>
    bool TryGetService<T>(out T service) where T : class;

    /// <summary>
    /// Resolves a service from a dependency module.
    /// </summary>
    T GetService<T>(string moduleName) where T : class;
  }
}
