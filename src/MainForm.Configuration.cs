using System;
using System.Windows.Forms;

namespace ECULogger
{
    public partial class CMainForm : Form
    {
        private void LoadConfigChannels() { UpdateGUIloggingSpeed(true); }
        private void ClickedBtnAddChannel(object sender, EventArgs e) { throw new NotImplementedException("issue 4"); }
        private void ClickedBtnRemoveChannel(object sender, EventArgs e) { throw new NotImplementedException("issue 4"); }
        private void ClickedBtnSelectOffsetCorrectable(object sender, EventArgs e) { throw new NotImplementedException("issue 4"); }
        private void ClickedBtnDeselectOffsetCorrectable(object sender, EventArgs e) { throw new NotImplementedException("issue 4"); }
        private void ClickedBtnRemoveOffsetCorrectable(object sender, EventArgs e) { throw new NotImplementedException("issue 4"); }
        private void OnClickColumnLstSelectedChannels(object sender, ColumnClickEventArgs e) { throw new NotImplementedException("issue 4"); }
        private void OnClickColumnLstOffsetCorrChannels(object sender, ColumnClickEventArgs e) { throw new NotImplementedException("issue 4"); }
    }
}
