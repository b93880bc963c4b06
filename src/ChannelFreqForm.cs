/*
 * A dialog lets the user pick one of eight logging rates from 200 Hz down to 1 Hz, and keeps the
 * choice as an interval in which each slower rate doubles the one before. The constructor labels
 * the typical rate, checks the button for the incoming interval and disables rates flagged full.
 * All eight buttons share one CheckedChanged handler that rewrites the interval, which
 * GetSelectedInterval returns.
 */
using System;
using System.Windows.Forms;

namespace ECULogger
{
    public partial class ChannelFreqForm : Form
    {
        /// <summary>
        /// Starts as the caller's value but is overwritten on every check change.
        /// </summary>
        public uint logginginterval;
        public uint typicalinterval;
        public ChannelFreqForm(uint logginginterval,  uint typicalinterval, bool full200Hz, bool full100Hz, bool full50Hz,bool full25Hz, bool full12Hz, bool full6Hz, bool full3Hz, bool full1Hz)
        {
            InitializeComponent();

            this.logginginterval = logginginterval;
            this.typicalinterval = typicalinterval;
            // Band limits double from 10 to 640, and the band holding typicalinterval gets
            // "(Typ.)" on its label; for example 30 lies in [20,40) and marks 50 Hz.
            if (typicalinterval < 10)
                radio200Hz.Text = "200 Hz (Typ.)";
            else if (typicalinterval < 20)
                radio100Hz.Text = "100 Hz (Typ.)";
            else if (typicalinterval < 40)
                radio50Hz.Text = "50 Hz (Typ.)";
            else if (typicalinterval < 80)
                radio25Hz.Text = "25 Hz (Typ.)";
            else if (typicalinterval < 160)
                radio12Hz.Text = "12 Hz (Typ.)";
            else if (typicalinterval < 320)
                radio6Hz.Text = "6 Hz (Typ.)";
            else if (typicalinterval < 640)
                radio3Hz.Text = "3 Hz (Typ.)";
            else
                radio1Hz.Text = "1 Hz (Typ.)";

            // Checking a button here fires ChangedBtnRadioChannels, so the stored interval snaps
            // to that band's value; for example 15 checks 100 Hz and becomes 10.
            if (logginginterval < 10)      
                    radio200Hz.Checked = true;
            else if (logginginterval < 20)
                    radio100Hz.Checked = true;
            else if (logginginterval < 40)
                    radio50Hz.Checked = true;
            else if (logginginterval < 80)
                radio25Hz.Checked = true;
            else if (logginginterval < 160)
                radio12Hz.Checked = true;
            else if (logginginterval < 320)
                radio6Hz.Checked = true;
            else if (logginginterval < 640)
                radio3Hz.Checked = true;
            else
                radio1Hz.Checked = true;

            // A full rate stays enabled only when already selected, so the user can keep it but
            // not switch to another full rate.
            radio200Hz.Enabled = !full200Hz || radio200Hz.Checked;
            radio100Hz.Enabled = !full100Hz || radio100Hz.Checked;
            radio50Hz.Enabled = !full50Hz || radio50Hz.Checked;
            radio25Hz.Enabled = !full25Hz || radio25Hz.Checked;
            radio12Hz.Enabled = !full12Hz || radio12Hz.Checked;
            radio6Hz.Enabled = !full6Hz || radio6Hz.Checked;
            radio3Hz.Enabled = !full3Hz || radio3Hz.Checked;
            radio1Hz.Enabled = !full1Hz || radio1Hz.Checked;

        }

        /// <summary>
        /// This returns the interval value, for example 5 for 200 Hz.
        /// </summary>
        public uint GetSelectedInterval()
        {
            return logginginterval;
        }

        /// <summary>
        /// Reads every button rather than the sender, so the last call leaves the field matching
        /// whichever button ends up checked; with none checked it falls to 640.
        /// </summary>
        private void ChangedBtnRadioChannels(object sender, EventArgs e)
        {
            if (radio200Hz.Checked)
                logginginterval = 5;
            else if (radio100Hz.Checked)
                logginginterval = 10;
            else if (radio50Hz.Checked)
                logginginterval = 20;
            else if (radio25Hz.Checked)
                logginginterval = 40;
            else if (radio12Hz.Checked)
                logginginterval = 80;
            else if (radio6Hz.Checked)
                logginginterval = 160;
            else if (radio3Hz.Checked)
                logginginterval = 320;
            else
                logginginterval = 640;
        }
    }
}
