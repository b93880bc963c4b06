using System;
using System.IO;
using System.Windows.Forms;

namespace ECULogger
{
    /// <summary>
    /// Lets the user pick a device database from the storage folder. OK gives the chosen file's
    /// full path in selecteddevice, Browse returns DialogResult.Retry so the caller can open a
    /// file dialog, Cancel returns DialogResult.Cancel.
    /// </summary>
    public partial class DatabaseSelectionForm : Form
    {
        public string selecteddevice;

        private string[] m_files;   // full paths, in the order of the list box

        public DatabaseSelectionForm(string storageFolder, string mostRecentPath)
        {
            InitializeComponent();
            this.Text = strings.txtDlgTitleLoadDatabase;

            m_files = Directory.Exists(storageFolder) ? Directory.GetFiles(storageFolder, "*.xml") : new string[0];
            Array.Sort(m_files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in m_files)
            {
                lstDatabases.Items.Add(Path.GetFileNameWithoutExtension(file));
                // the most recent database starts selected
                if (!string.IsNullOrEmpty(mostRecentPath) && string.Equals(Path.GetFullPath(file), Path.GetFullPath(mostRecentPath), StringComparison.OrdinalIgnoreCase))
                {
                    lstDatabases.SelectedIndex = lstDatabases.Items.Count - 1;
                }
            }
            btnOK.Enabled = (lstDatabases.SelectedIndex >= 0);
        }

        private void OnSelectedIndexChangedDatabases(object sender, EventArgs e)
        {
            btnOK.Enabled = (lstDatabases.SelectedIndex >= 0);
        }

        private void ClickedBtnOK(object sender, EventArgs e)
        {
            if (lstDatabases.SelectedIndex >= 0)
            {
                selecteddevice = m_files[lstDatabases.SelectedIndex];
                this.DialogResult = DialogResult.OK;
            }
        }

        private void OnDoubleClickDatabases(object sender, EventArgs e)
        {
            ClickedBtnOK(sender, e);
        }
    }
}
