using System.Configuration;

namespace Beldelin.PromotionalOffice.Modules.FileSystem.Common
{
    public class ModuleConfiguration
    {
        private static ServerConfiguration configuration;

        /// <summary>
        /// Runs once, on first use of the class. A missing "fileSystem" section throws here;
        /// callers see a TypeInitializationException, and the class stays unusable for the rest of
        /// the application domain.
        /// </summary>
        static ModuleConfiguration()
        {
           configuration = (ServerConfiguration)ConfigurationManager.GetSection("fileSystem");
            if (configuration == null)
            {
                throw new ConfigurationErrorsException("File System Configuration not found.");
            }
        }

        /// <summary>
        /// Gets the upload path.
        /// </summary>
        /// <value>The upload path.</value>
        public static string UploadPath
        {
            get
            {
                return configuration.UploadPath;
            }
        }

        /// <summary>
        /// Gets the maximum file up-/download size.
        /// </summary>
        /// <value>The maximum file size.</value>
        public static long MaxFileUploadSize
        {
            get
            {
                return configuration.MaxFileSize;
            }
        }
    }
}
