// Replacement for CSLA written for this project: the WinForms component that forms place to
// apply property read/write rights to their controls.
using System.ComponentModel;
using System.Windows.Forms;

namespace Csla.Windows
{
    /// <summary>Extends controls; the replaced business objects grant every property, so controls stay as they are.</summary>
    public class ReadWriteAuthorization : Component, IExtenderProvider
    {
        public ReadWriteAuthorization(IContainer container)
        {
            container?.Add(this);
        }

        public bool CanExtend(object extendee) => extendee is Control;
    }
}
