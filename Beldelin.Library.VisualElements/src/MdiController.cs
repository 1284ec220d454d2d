using System.Windows.Forms;

namespace Beldelin.Library.VisualElements
{
    /// <summary>
    /// Makes forms children of the program's MDI container, the open form with IsMdiContainer set.
    /// Without one, forms stay top-level windows.
    /// </summary>
    public static class MdiController
    {
        public static void SetMdi(Form form)
        {
            foreach (Form openForm in Application.OpenForms)
            {
                if (openForm.IsMdiContainer && openForm != form)
                {
                    form.MdiParent = openForm;
                    return;
                }
            }
        }
    }
}
