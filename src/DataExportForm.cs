using System;
using System.Windows.Forms;

namespace ECULogger
{
    public partial class DataExportForm : Form
    {
        public dataexport_t export;

        public DataExportForm(dataexport_t preset) { throw new NotImplementedException("issue 7"); }
    }
}
