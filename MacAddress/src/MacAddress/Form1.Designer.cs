namespace MacAddress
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
            this.signInButton = new System.Windows.Forms.Button();
            this.signOutButton = new System.Windows.Forms.Button();
            this.accountLabel = new System.Windows.Forms.Label();
            this.statusLabel = new System.Windows.Forms.Label();
            this.macAddressLabel = new System.Windows.Forms.Label();
            this.deskLabel = new System.Windows.Forms.Label();
            this.lastCheckedLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // signInButton
            // 
            this.signInButton.Image = global::MacAddress.Properties.Resources.microsoft_logo;
            this.signInButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.signInButton.Location = new System.Drawing.Point(12, 12);
            this.signInButton.Name = "signInButton";
            this.signInButton.Size = new System.Drawing.Size(260, 36);
            this.signInButton.TabIndex = 0;
            this.signInButton.Text = "Sign in with Microsoft";
            this.signInButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.signInButton.UseVisualStyleBackColor = true;
            this.signInButton.Click += new System.EventHandler(this.signInButton_Click);
            // 
            // signOutButton
            // 
            this.signOutButton.Location = new System.Drawing.Point(12, 12);
            this.signOutButton.Name = "signOutButton";
            this.signOutButton.Size = new System.Drawing.Size(260, 36);
            this.signOutButton.TabIndex = 1;
            this.signOutButton.Text = "Sign out";
            this.signOutButton.UseVisualStyleBackColor = true;
            this.signOutButton.Click += new System.EventHandler(this.signOutButton_Click);
            // 
            // accountLabel
            // 
            this.accountLabel.Location = new System.Drawing.Point(12, 60);
            this.accountLabel.Name = "accountLabel";
            this.accountLabel.Size = new System.Drawing.Size(360, 20);
            this.accountLabel.TabIndex = 2;
            this.accountLabel.Text = "Not signed in";
            // 
            // statusLabel
            // 
            this.statusLabel.Location = new System.Drawing.Point(12, 84);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(360, 20);
            this.statusLabel.TabIndex = 3;
            this.statusLabel.Text = "";
            // 
            // macAddressLabel
            // 
            this.macAddressLabel.Location = new System.Drawing.Point(12, 108);
            this.macAddressLabel.Name = "macAddressLabel";
            this.macAddressLabel.Size = new System.Drawing.Size(360, 20);
            this.macAddressLabel.TabIndex = 4;
            this.macAddressLabel.Text = "MAC address:";
            // 
            // deskLabel
            // 
            this.deskLabel.Location = new System.Drawing.Point(12, 132);
            this.deskLabel.Name = "deskLabel";
            this.deskLabel.Size = new System.Drawing.Size(360, 20);
            this.deskLabel.TabIndex = 5;
            this.deskLabel.Text = "Not checked in at a desk";
            // 
            // lastCheckedLabel
            // 
            this.lastCheckedLabel.Location = new System.Drawing.Point(12, 156);
            this.lastCheckedLabel.Name = "lastCheckedLabel";
            this.lastCheckedLabel.Size = new System.Drawing.Size(360, 20);
            this.lastCheckedLabel.TabIndex = 6;
            this.lastCheckedLabel.Text = "Last checked:";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 188);
            this.Controls.Add(this.lastCheckedLabel);
            this.Controls.Add(this.deskLabel);
            this.Controls.Add(this.macAddressLabel);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.accountLabel);
            this.Controls.Add(this.signOutButton);
            this.Controls.Add(this.signInButton);
            this.Name = "Form1";
            this.Text = "Desk Monitor";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button signInButton;
        private System.Windows.Forms.Button signOutButton;
        private System.Windows.Forms.Label accountLabel;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.Label macAddressLabel;
        private System.Windows.Forms.Label deskLabel;
        private System.Windows.Forms.Label lastCheckedLabel;
    }
}
