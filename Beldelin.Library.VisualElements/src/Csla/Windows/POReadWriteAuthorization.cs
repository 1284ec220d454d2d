/*
 * Subclass of the Csla ReadWriteAuthorization component that only passes its container on to the
 * base constructor.
 */
using System.ComponentModel;
using Csla;

namespace Csla.Windows
{
    public class POReadWriteAuthorization : ReadWriteAuthorization
    {
        public POReadWriteAuthorization(IContainer container)
            : base(container)
        {
        }
    }
}
