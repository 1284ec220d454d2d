/*
 * Pairs a picture file name with its bytes, both fixed once construction is done.
 */
using System;
using Csla.Serialization;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library
{
  [Serializable]
  public class TenderPictureInfo
  {
    readonly string fileName;
    
    readonly byte[] fileContent;
    
    TenderPictureInfo()
      : base()
    { }

    
    /// <summary>
    /// Guard rejects a null name or null content. The array is stored and returned by reference, so
    /// later changes to it show through FileContent.
    /// </summary>
    public TenderPictureInfo( string attachmentFilename, byte[] pictureContent )
    {
      Guard.IsNotNull( attachmentFilename, "attachmentFilename" );
      Guard.IsNotNull( pictureContent, "pictureContent" );

      this.fileName = attachmentFilename;
      this.fileContent = pictureContent;
    }

    public string FileName
    {
      get
      { return this.fileName; }
    }

    public byte[] FileContent
    {
      get
      { return this.fileContent; }
    }
  }
}
