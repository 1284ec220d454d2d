/*
 * Returns button images by icon type from one shared instance, created on first use. IconType.None
 * returns null. Other types are read from the instance's dictionary, which throws
 * KeyNotFoundException for any type it does not hold.
 */
using System.Collections.Generic;
using System.Drawing;
using Beldelin.PromotionalOffice.Library.Properties;

namespace Beldelin.Library.VisualElements.Editors
{
    public class ButtonImageList
    {
        private ButtonImageList()
        {            
        }

        private static ButtonImageList _singleton;

        private static ButtonImageList Create()
        {
            if (_singleton == null)
                _singleton = new ButtonImageList();
           
            return _singleton;
        }

        private SortedDictionary<IconType, Image> imageList = new SortedDictionary<Editors.IconType,Image>();   

        public static Image GetImage(IconType icon)
        {
            if (icon == IconType.None)
                return null;

            ButtonImageList theList = Create();

            // The indexer, unlike TryGetValue, throws for an icon type that has no stored image.
            return theList.imageList[icon];
        }
    }
}
