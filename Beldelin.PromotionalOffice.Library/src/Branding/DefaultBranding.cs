using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace Beldelin.PromotionalOffice.Branding
{
    /// <summary>
    /// Branding of the running program: its own icon and the feed address from the application
    /// settings (key "RssNewsFeedUrl").
    /// </summary>
    public class DefaultBranding : IBranding
    {
        public static readonly DefaultBranding Default = new DefaultBranding();

        public Icon ProgrammIcon
        {
            get { return Icon.ExtractAssociatedIcon(Application.ExecutablePath); }
        }

        public string RssNewsFeedUrl
        {
            get { return ConfigurationManager.AppSettings["RssNewsFeedUrl"]; }
        }
    }
}
