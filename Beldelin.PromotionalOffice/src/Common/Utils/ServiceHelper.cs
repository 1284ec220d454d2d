/*
 * Installs or uninstalls the installers in the given executable through the .NET installer helper,
 * run in this process; the "/u" argument selects uninstall.
 */
using System.Configuration.Install;

namespace Beldelin.PromotionalOffice.Common.Utils
{
  public class ServiceHelper
  {
    public static void InstallService(string executableName)
    {
      ManagedInstallerClass.InstallHelper(new[] {executableName});
    }

    public static void RemoveService(string executableName)
    {
      ManagedInstallerClass.InstallHelper(new[] {"/u", executableName});
    }
  }
}
