using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Module.Filesystem
{
	[DataContract]
    public class SaveDocumentArgument
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SaveDocumentArgument"/> class.
        /// </summary>
        public SaveDocumentArgument()
        {
            // DataContractSerializer does not run constructors, so after deserialization Filename
            // holds whatever the data carried and may be null.
            Filename = new List<SaveDocumentItem>();
        }

		/// <summary>
		/// Gets or sets the filename.
		/// </summary>
		/// <value>The filename.</value>
		[DataMember]
        public List<SaveDocumentItem> Filename { get; set; }

		/// <summary>
		/// Gets or sets the target directory.
		/// </summary>
		/// <value>The target directory.</value>
		[DataMember]
        public Guid TargetDirectory { get; set; }
    }

	[DataContract]
    public class SaveDocumentItem
    {
        private string _physicalFilename;

		public SaveDocumentItem()
        {
        }

		public SaveDocumentItem(string physicalFilename)
        {
            _physicalFilename = physicalFilename;
        }

		/// <summary>
		/// Gets or sets the physical filename.
		/// </summary>
		/// <value>The physical filename.</value>
		[DataMember]
        public string PhysicalFilename
        {
            get { return _physicalFilename; }
            set { _physicalFilename = value; }
        }
    }

	/// <summary>
	/// Has no data members; it serves as a typed result.
	/// </summary>
	[DataContract]
    public class SaveDocumentResult
    {
    }
}
