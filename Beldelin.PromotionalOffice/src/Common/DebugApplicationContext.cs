/*
 * Application context that reports its version as DEBUG and resolves no services: both GetService
 * overloads return null, and TryGetService returns true while setting the service to null, so
 * callers receive null.
 */
namespace Beldelin.PromotionalOffice.Common
{
    public class DebugApplicationContext : IPromotionalOfficeApplicationContext
    {
        public string ProgramVersion
        {
            get { return "DEBUG"; }
        }

        public T GetService<T>() where T : class
        {
            return null;
        }

        public bool TryGetService<T>(out T service) where T : class
        {
            service = null;
            return true;
        }

        public T GetService<T>(string moduleName) where T : class
        {
            return null;
        }
    }
}
