namespace Beldelin.PromotionalOffice.Integration.Properties
{
    using System.Drawing;

    /// <summary>
    /// Images of the part. The program logo is the system's application icon.
    /// </summary>
    internal static class Resources
    {
        internal static Icon programmlogo_po_1
        {
            get
            {
                return SystemIcons.Application;
            }
        }
    }
}
