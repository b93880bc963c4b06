namespace ECULogger
{
    partial class ChannelFreqForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelFreqForm));
            this.radio200Hz = new System.Windows.Forms.RadioButton();
            this.radio100Hz = new System.Windows.Forms.RadioButton();
            this.radio50Hz = new System.Windows.Forms.RadioButton();
            this.radio25Hz = new System.Windows.Forms.RadioButton();
            this.radio12Hz = new System.Windows.Forms.RadioButton();
            this.radio6Hz = new System.Windows.Forms.RadioButton();
            this.radio3Hz = new System.Windows.Forms.RadioButton();
            this.radio1Hz = new System.Windows.Forms.RadioButton();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // radio200Hz
            // 
            resources.ApplyResources(this.radio200Hz, "radio200Hz");
            this.radio200Hz.Name = "radio200Hz";
            this.radio200Hz.TabStop = true;
            this.radio200Hz.UseVisualStyleBackColor = true;
            this.radio200Hz.CheckedChanged += new System.EventHandler(this.ChangedBtnRadioChannels);
            // 
            // radio100Hz
            // 
            resources.ApplyResources(this.radio100Hz, "radio100Hz");
            this.radio100Hz.Name = "radio100Hz";
            this.radio100Hz.TabStop = true;
            this.radio100Hz.UseVisualStyleBackColor = true;
            this.radio100Hz.CheckedChanged += new System.EventHandler(this.ChangedBtnRadioChannels);
            // 
            // radio50Hz
            // 
            resources.ApplyResources(this.radio50Hz, "radio50Hz");
            this.radio50Hz.Name = "radio50Hz";
            this.radio50Hz.TabStop = true;
            this.radio50Hz.UseVisualStyleBackColor = true;
            this.radio50Hz.CheckedChanged += new System.EventHandler(this.ChangedBtnRadioChannels);
            // 
            // radio25Hz
            // 
            resources.ApplyResources(this.radio25Hz, "radio25Hz");
            this.radio25Hz.Name = "radio25Hz";
            this.radio25Hz.TabStop = true;
            this.radio25Hz.UseVisualStyleBackColor = true;
            this.radio25Hz.CheckedChanged += new System.EventHandler(this.ChangedBtnRadioChannels);
            // 
            // radio12Hz
            // 
            resources.ApplyResources(this.radio12Hz, "radio12Hz");
            this.radio12Hz.Name = "radio12Hz";
            this.radio12Hz.TabStop = true;
            this.radio12Hz.UseVisualStyleBackColor = true;
            this.radio12Hz.CheckedChanged += new System.EventHandler(this.ChangedBtnRadioChannels);
            // 
            // radio6Hz
            // 
            resources.ApplyResources(this.radio6Hz, "radio6Hz");
            this.radio6Hz.Name = "radio6Hz";
            this.radio6Hz.TabStop = true;
            this.radio6Hz.UseVisualStyleBackColor = true;
            this.radio6Hz.CheckedChanged += new System.EventHandler(this.ChangedBtnRadioChannels);
            // 
            // radio3Hz
            // 
            resources.ApplyResources(this.radio3Hz, "radio3Hz");
            this.radio3Hz.Name = "radio3Hz";
            this.radio3Hz.TabStop = true;
            this.radio3Hz.UseVisualStyleBackColor = true;
            this.radio3Hz.CheckedChanged += new System.EventHandler(this.ChangedBtnRadioChannels);
            // 
            // radio1Hz
            // 
            resources.ApplyResources(this.radio1Hz, "radio1Hz");
            this.radio1Hz.Name = "radio1Hz";
            this.radio1Hz.TabStop = true;
            this.radio1Hz.UseVisualStyleBackColor = true;
            this.radio1Hz.CheckedChanged += new System.EventHandler(this.ChangedBtnRadioChannels);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // ChannelFreqForm
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ControlBox = false;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.radio1Hz);
            this.Controls.Add(this.radio3Hz);
            this.Controls.Add(this.radio6Hz);
            this.Controls.Add(this.radio12Hz);
            this.Controls.Add(this.radio25Hz);
            this.Controls.Add(this.radio50Hz);
            this.Controls.Add(this.radio100Hz);
            this.Controls.Add(this.radio200Hz);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChannelFreqForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.RadioButton radio200Hz;
        private System.Windows.Forms.RadioButton radio100Hz;
        private System.Windows.Forms.RadioButton radio50Hz;
        private System.Windows.Forms.RadioButton radio25Hz;
        private System.Windows.Forms.RadioButton radio12Hz;
        private System.Windows.Forms.RadioButton radio6Hz;
        private System.Windows.Forms.RadioButton radio3Hz;
        private System.Windows.Forms.RadioButton radio1Hz;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
