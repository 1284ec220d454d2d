using System;

namespace Beldelin.PromotionalOffice.Module.Filesystem
{
	[Serializable]
    public class FileItem
    {
        private readonly string _physicalFileName;

        /// <summary>
        /// Private, so outside code must pass a file name; an instance made here has a null
        /// PhysicalFileName.
        /// </summary>
        FileItem()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileItem"/> class.
        /// </summary>
        /// <param name="physicalFileName">Name of the physical file.</param>
        public FileItem(string physicalFileName)
        {
            // Stored as given; null or empty names are not rejected.
            _physicalFileName = physicalFileName;
        }

		/// <summary>
		/// Gets the name of the physical file.
		/// </summary>
		/// <value>The name of the physical file.</value>
		public string PhysicalFileName
        {
            get
            {
                return _physicalFileName;
            }
        }
    }
}
