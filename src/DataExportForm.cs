/*
 * Dialog that lets the user pick the export format for logged data, starting from a preset and
 * keeping the checked radio's format in export.
 */
using System;
using System.Windows.Forms;

namespace ECULogger
{
    public partial class DataExportForm : Form
    {
        /// <summary>
        /// Read by the caller after the dialog closes; any preset other than MDF or 2D starts as
        /// CSV.
        /// </summary>
        public dataexport_t export;

        public DataExportForm(dataexport_t preset)
        {
            InitializeComponent();

            Text = strings.txtDlgTitleSaveLoggerData;
            // Checking a radio raises CheckedChanged, which sets export.
            if (preset == dataexport_t.EXPORT_MDF)
                radioMDF.Checked = true;
            else if (preset == dataexport_t.EXPORT_2D)
                radio2D.Checked = true;
            else
                radioCSV.Checked = true;
        }

        private void ChangedBtnRadioExport(object sender, EventArgs e)
        {
            // Each checked change, including the radio being unchecked, lands here, so the handler
            // reads all radios rather than the sender.
            if (radioMDF.Checked)
                export = dataexport_t.EXPORT_MDF;
            else if (radio2D.Checked)
                export = dataexport_t.EXPORT_2D;
            else
                export = dataexport_t.EXPORT_CSV;
        }
    }
}
