/*
 * Shows the background export job's progress and its outcome in the status bar and message boxes.
 * When the job completes, it releases the ECU transfer state and refreshes the controls, whether
 * the export succeeded or failed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ECULogger
{
    public partial class CMainForm : Form
    {
        private void exportJobCreate_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Any export kind other than MDF and 2D gets the CSV wording; at 42 percent, for
            // example, the text is followed by "42%".
            string creating = (m_loggeddata_export == dataexport_t.EXPORT_MDF) ? strings.txtStatusCreatingMDF : ((m_loggeddata_export == dataexport_t.EXPORT_2D) ? strings.txtStatusCreating2D : strings.txtStatusCreatingCSV);
            txtStatusMsg.Text = string.Format("{0}{1}%", creating, e.ProgressPercentage);
        }

        private void exportJobCreate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // process operation result; an exception DoWork did not catch comes as Error
            string errstr = (e.Error != null) ? e.Error.Message : (string)e.Result;
            // A null or empty result string means success; any other string is the message shown.
            if (string.IsNullOrEmpty(errstr))
            {
                txtStatusMsg.Text = strings.txtStatusExportOK;
                txtStatusMsg.BackColor = Color.LimeGreen;
                MessageBox.Show(this, strings.txtWarningExportedDataOK, strings.txtDone, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                txtStatusMsg.Text = strings.txtStatusExportErr;
                txtStatusMsg.BackColor = Color.IndianRed;
                MessageBox.Show(this, errstr, strings.txtError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // release the ECU transfer lock taken by PromptExportData
            m_ecustate = ecustate_t.REFRESH_NEEDED;
            m_bDataTransferECU = false;

            // update user interface controls
            UpdateGUIElements();
        }
    }
}
