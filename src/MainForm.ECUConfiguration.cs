using System;
using System.Windows.Forms;

namespace ECULogger
{
    public partial class CMainForm : Form
    {
        private void LoadECUConfigChannels() { throw new NotImplementedException("issue 5"); }
        private void SaveECUConfigChannels() { throw new NotImplementedException("issue 5"); }
    }
}
