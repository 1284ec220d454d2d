using System.Drawing;

namespace Beldelin.PromotionalOffice.Branding
{
    /// <summary>
    /// Look of the program: the window icon and the news feed shown on the start screen.
    /// </summary>
    public interface IBranding
    {
        Icon ProgrammIcon { get; }

        string RssNewsFeedUrl { get; }
    }
}
