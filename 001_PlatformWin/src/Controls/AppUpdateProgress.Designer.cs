namespace Platform_Win.Controls
{
    partial class AppUpdateProgress
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.fileProgress = new System.Windows.Forms.ProgressBar();
            this.DownloadLabel = new System.Windows.Forms.Label();
            this.WaitLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // fileProgress
            // 
            this.fileProgress.Location = new System.Drawing.Point(29, 106);
            this.fileProgress.Name = "fileProgress";
            this.fileProgress.Size = new System.Drawing.Size(209, 23);
            this.fileProgress.TabIndex = 0;
            // 
            // DownloadLabel
            // 
            this.DownloadLabel.AutoSize = true;
            this.DownloadLabel.Location = new System.Drawing.Point(26, 90);
            this.DownloadLabel.Name = "DownloadLabel";
            this.DownloadLabel.Size = new System.Drawing.Size(98, 13);
            this.DownloadLabel.TabIndex = 1;
            this.DownloadLabel.Text = "Download progress";
            // 
            // WaitLabel
            // 
            this.WaitLabel.AutoSize = true;
            this.WaitLabel.Font = new System.Drawing.Font("Segoe UI", 24.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.WaitLabel.Location = new System.Drawing.Point(21, 22);
            this.WaitLabel.Name = "WaitLabel";
            this.WaitLabel.Size = new System.Drawing.Size(209, 45);
            this.WaitLabel.TabIndex = 2;
            this.WaitLabel.Text = "Wait please...";
            // 
            // AppUpdateProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.WaitLabel);
            this.Controls.Add(this.DownloadLabel);
            this.Controls.Add(this.fileProgress);
            this.Name = "AppUpdateProgress";
            this.Size = new System.Drawing.Size(269, 161);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private System.Windows.Forms.ProgressBar fileProgress;
        private System.Windows.Forms.Label DownloadLabel;
        private System.Windows.Forms.Label WaitLabel;

        #endregion
    }
}
