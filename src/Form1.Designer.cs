namespace QrDisplayAndroidFileTray
{
    partial class Form1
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.portLabel = new System.Windows.Forms.Label();
            this.portTextBox = new System.Windows.Forms.TextBox();
            this.mtpLocationLabel = new System.Windows.Forms.Label();
            this.mtpLocationTextBox = new System.Windows.Forms.TextBox();
            this.saveButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // portLabel
            // 
            this.portLabel.AutoSize = true;
            this.portLabel.Location = new System.Drawing.Point(12, 15);
            this.portLabel.Name = "portLabel";
            this.portLabel.Size = new System.Drawing.Size(26, 13);
            this.portLabel.TabIndex = 0;
            this.portLabel.Text = "Port";
            // 
            // portTextBox
            // 
            this.portTextBox.Location = new System.Drawing.Point(140, 12);
            this.portTextBox.Name = "portTextBox";
            this.portTextBox.Size = new System.Drawing.Size(100, 20);
            this.portTextBox.TabIndex = 1;
            // 
            // mtpLocationLabel
            // 
            this.mtpLocationLabel.AutoSize = true;
            this.mtpLocationLabel.Location = new System.Drawing.Point(12, 45);
            this.mtpLocationLabel.Name = "mtpLocationLabel";
            this.mtpLocationLabel.Size = new System.Drawing.Size(120, 13);
            this.mtpLocationLabel.TabIndex = 2;
            this.mtpLocationLabel.Text = "Android device folder";
            // 
            // mtpLocationTextBox
            // 
            this.mtpLocationTextBox.Location = new System.Drawing.Point(140, 42);
            this.mtpLocationTextBox.Name = "mtpLocationTextBox";
            this.mtpLocationTextBox.Size = new System.Drawing.Size(300, 20);
            this.mtpLocationTextBox.TabIndex = 3;
            // 
            // saveButton
            // 
            this.saveButton.Location = new System.Drawing.Point(365, 75);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 4;
            this.saveButton.Text = "Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(454, 111);
            this.Controls.Add(this.portLabel);
            this.Controls.Add(this.portTextBox);
            this.Controls.Add(this.mtpLocationLabel);
            this.Controls.Add(this.mtpLocationTextBox);
            this.Controls.Add(this.saveButton);
            this.Name = "Form1";
            this.Text = "Setting";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label portLabel;
        private System.Windows.Forms.TextBox portTextBox;
        private System.Windows.Forms.Label mtpLocationLabel;
        private System.Windows.Forms.TextBox mtpLocationTextBox;
        private System.Windows.Forms.Button saveButton;
    }
}
