using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Beldelin.Library.VisualElements
{
    /// <summary>
    /// The PromoBaseForm windows that are shown and not yet closed, in the order they were shown.
    /// </summary>
    public static class OpenWindowsCollection
    {
        private static readonly List<Form> windows = new List<Form>();

        public static ReadOnlyCollection<Form> Windows
        {
            get { return windows.AsReadOnly(); }
        }

        public static void AddWindow(Form window)
        {
            windows.Add(window);
        }

        public static void RemoveWindow(Form window)
        {
            windows.Remove(window);
        }
    }
}
