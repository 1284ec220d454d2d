using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraEditors.Controls;

namespace Beldelin.Library.VisualElements.Editors
{
    /// <summary>
    /// The list side of the association dialog: the full list is shown with the owner's items
    /// checked. Checking an item adds it to the owner list, unchecking removes it; a cancelled
    /// dialog puts the owner list back to the IDs it held when the dialog opened.
    /// </summary>
    public partial class AddAssociation<T, C>
    {
        private static List<long> GetAllId(T list)
        {
            return list.Select(item => item.GetId).ToList();
        }

        private void SynchronizeListView()
        {
            checkedListBoxControl1.SuspendLayout();
            checkedListBoxControl1.Items.Clear();
            foreach (C item in _fullList)
            {
                checkedListBoxControl1.Items.Add(item, idList.Contains(item.GetId));
            }
        }

        private void checkedListBoxControl1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Filling the list checks the owner's items; that is not a change by the user.
            if (!IsInitialized())
                return;

            var item = (C)checkedListBoxControl1.Items[e.Index];
            if (e.State == System.Windows.Forms.CheckState.Checked)
            {
                _ownerList.Add(item);
            }
            else
            {
                _ownerList.Remove(_ownerList.First(c => c.GetId == item.GetId));
            }
        }

        private void CleanupList()
        {
            foreach (C item in _ownerList.Where(c => !idList.Contains(c.GetId)).ToList())
            {
                _ownerList.Remove(item);
            }
            foreach (C item in _fullList.Where(c => idList.Contains(c.GetId) && !_ownerList.Any(o => o.GetId == c.GetId)).ToList())
            {
                _ownerList.Add(item);
            }
        }
    }
}
