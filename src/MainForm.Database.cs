using System;
using System.Windows.Forms;

namespace ECULogger
{
    public partial class CMainForm : Form
    {
        private bool LoadDeviceDatabase(string path) { throw new NotImplementedException("issue 3"); }
        private void LoadDeviceChannels() { lstViewChannels.VirtualListSize = 0; }
        private void lstViewChannels_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e) { throw new NotImplementedException("issue 3"); }
        private void lstViewChannels_CacheVirtualItems(object sender, CacheVirtualItemsEventArgs e) { }
        private void ChangedBtnRadioChannels(object sender, EventArgs e) { throw new NotImplementedException("issue 3"); }
        private void OnTextChangedSearchBar(object sender, EventArgs e) { throw new NotImplementedException("issue 3"); }
        private void OnClickColumnLstChannels(object sender, ColumnClickEventArgs e) { throw new NotImplementedException("issue 3"); }
        private void OnSelectionChangedLstChannels(object sender, EventArgs e) { throw new NotImplementedException("issue 3"); }
        private void OnMultiSelectionChangedLstChannels(object sender, ListViewVirtualItemsSelectionRangeChangedEventArgs e) { throw new NotImplementedException("issue 3"); }
        private void OnClickLstChannels(object sender, MouseEventArgs e) { throw new NotImplementedException("issue 3"); }
        private void OnDoubleClickLstChannels(object sender, MouseEventArgs e) { throw new NotImplementedException("issue 3"); }
        private void OnKeyDownDatabaseChannels(object sender, KeyEventArgs e) { throw new NotImplementedException("issue 3"); }
    }
}
