using System;
using System.Windows.Forms;

namespace ECULogger
{
    public partial class DatabaseSelectionForm : Form
    {
        public string selecteddevice;

        public DatabaseSelectionForm(string storageFolder, string mostRecentPath) { throw new NotImplementedException("issue 3"); }
    }
}
