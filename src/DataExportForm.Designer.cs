namespace ECULogger
{
    partial class DataExportForm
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
            this.radioMDF = new System.Windows.Forms.RadioButton();
            this.radio2D = new System.Windows.Forms.RadioButton();
            this.radioCSV = new System.Windows.Forms.RadioButton();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // radioMDF
            // 
            this.radioMDF.AutoSize = true;
            this.radioMDF.Location = new System.Drawing.Point(20, 16);
            this.radioMDF.Name = "radioMDF";
            this.radioMDF.Size = new System.Drawing.Size(150, 17);
            this.radioMDF.TabIndex = 0;
            this.radioMDF.TabStop = true;
            this.radioMDF.Text = "MDF (*.mdf)";
            this.radioMDF.UseVisualStyleBackColor = true;
            this.radioMDF.CheckedChanged += new System.EventHandler(this.ChangedBtnRadioExport);
            // 
            // radio2D
            // 
            this.radio2D.AutoSize = true;
            this.radio2D.Location = new System.Drawing.Point(20, 42);
            this.radio2D.Name = "radio2D";
            this.radio2D.Size = new System.Drawing.Size(150, 17);
            this.radio2D.TabIndex = 1;
            this.radio2D.TabStop = true;
            this.radio2D.Text = "2D (*.mes)";
            this.radio2D.UseVisualStyleBackColor = true;
            this.radio2D.CheckedChanged += new System.EventHandler(this.ChangedBtnRadioExport);
            // 
            // radioCSV
            // 
            this.radioCSV.AutoSize = true;
            this.radioCSV.Location = new System.Drawing.Point(20, 68);
            this.radioCSV.Name = "radioCSV";
            this.radioCSV.Size = new System.Drawing.Size(150, 17);
            this.radioCSV.TabIndex = 2;
            this.radioCSV.TabStop = true;
            this.radioCSV.Text = "CSV (*.csv)";
            this.radioCSV.UseVisualStyleBackColor = true;
            this.radioCSV.CheckedChanged += new System.EventHandler(this.ChangedBtnRadioExport);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(20, 102);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 25);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(112, 102);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 25);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // DataExportForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(212, 142);
            this.ControlBox = false;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.radioCSV);
            this.Controls.Add(this.radio2D);
            this.Controls.Add(this.radioMDF);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataExportForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export logged data";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.RadioButton radioMDF;
        private System.Windows.Forms.RadioButton radio2D;
        private System.Windows.Forms.RadioButton radioCSV;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
