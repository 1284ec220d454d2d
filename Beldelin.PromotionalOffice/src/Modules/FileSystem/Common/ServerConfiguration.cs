using System;
using System.Configuration;

namespace Beldelin.PromotionalOffice.Modules.FileSystem.Common
{
	public class ServerConfiguration : ConfigurationSection
    {
		/// <summary>
		/// Gets or sets the maximum allowed size of a uploaded file.
		/// </summary>
		/// <value>The maximum size of the file.</value>
		[ConfigurationProperty("maxFileSize")]
        public long MaxFileSize
        {
            get
            {
                return (long)base["maxFileSize"];
            }
            set
            {
                // Zero is accepted; only negative values are rejected. The check runs when the
                // property is set from code, not when the section is read from the configuration
                // file.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Minimum file size exceeded.");
                }
                base["maxFileSize"] = value;
            }
        }

		/// <summary>
		/// Gets or sets the upload path.
		/// </summary>
		/// <value>The upload path.</value>
		[ConfigurationProperty("uploadPath")]
        public string UploadPath
        {
            get
            {
                return (string)base["uploadPath"];
            }
            set
            {
                base["uploadPath"] = value;
            }
        }
    }
}
