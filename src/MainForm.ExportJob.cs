using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ECULogger
{
    public partial class CMainForm : Form
    {
        private void exportJobCreate_ProgressChanged(object sender, ProgressChangedEventArgs e) { throw new NotImplementedException("issue 7"); }
        private void exportJobCreate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) { throw new NotImplementedException("issue 7"); }
    }
}
