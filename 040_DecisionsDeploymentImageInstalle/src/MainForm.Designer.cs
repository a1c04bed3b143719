namespace Decisions.DeploymentImageInstaller
{
	partial class MainForm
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
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.txtManifest = new System.Windows.Forms.TextBox();
			this.btnInstall = new System.Windows.Forms.Button();
			this.btnBrowseDecisionsPath = new System.Windows.Forms.Button();
			this.txtDecisionsPath = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.btnBrowseImageFile = new System.Windows.Forms.Button();
			this.txtImageFilePath = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.txtOutput = new System.Windows.Forms.TextBox();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right))));
			this.groupBox1.Controls.Add(this.txtManifest);
			this.groupBox1.Controls.Add(this.btnInstall);
			this.groupBox1.Controls.Add(this.btnBrowseDecisionsPath);
			this.groupBox1.Controls.Add(this.txtDecisionsPath);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.btnBrowseImageFile);
			this.groupBox1.Controls.Add(this.txtImageFilePath);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Location = new System.Drawing.Point(11, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(678, 259);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Deployment Image";
			// 
			// txtManifest
			// 
			this.txtManifest.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtManifest.Location = new System.Drawing.Point(10, 102);
			this.txtManifest.Multiline = true;
			this.txtManifest.Name = "txtManifest";
			this.txtManifest.ReadOnly = true;
			this.txtManifest.Size = new System.Drawing.Size(664, 102);
			this.txtManifest.TabIndex = 8;
			// 
			// btnInstall
			// 
			this.btnInstall.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnInstall.Enabled = false;
			this.btnInstall.Location = new System.Drawing.Point(242, 218);
			this.btnInstall.Name = "btnInstall";
			this.btnInstall.Size = new System.Drawing.Size(192, 31);
			this.btnInstall.TabIndex = 9;
			this.btnInstall.Text = "Install Deployment Image";
			this.btnInstall.UseVisualStyleBackColor = true;
			this.btnInstall.Click += new System.EventHandler(this.btnInstall_Click);
			// 
			// btnBrowseDecisionsPath
			// 
			this.btnBrowseDecisionsPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowseDecisionsPath.Location = new System.Drawing.Point(584, 23);
			this.btnBrowseDecisionsPath.Name = "btnBrowseDecisionsPath";
			this.btnBrowseDecisionsPath.Size = new System.Drawing.Size(88, 31);
			this.btnBrowseDecisionsPath.TabIndex = 2;
			this.btnBrowseDecisionsPath.Text = "Browse...";
			this.btnBrowseDecisionsPath.UseVisualStyleBackColor = true;
			this.btnBrowseDecisionsPath.Click += new System.EventHandler(this.btnBrowseDecisionsPath_Click);
			// 
			// txtDecisionsPath
			// 
			this.txtDecisionsPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.txtDecisionsPath.Location = new System.Drawing.Point(150, 28);
			this.txtDecisionsPath.Name = "txtDecisionsPath";
			this.txtDecisionsPath.Size = new System.Drawing.Size(429, 23);
			this.txtDecisionsPath.TabIndex = 1;
			this.txtDecisionsPath.Text = "C:\\Program Files\\Decisions\\DranoFen";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(5, 31);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(112, 15);
			this.label2.TabIndex = 0;
			this.label2.Text = "Decisions Location :";
			// 
			// btnBrowseImageFile
			// 
			this.btnBrowseImageFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowseImageFile.Location = new System.Drawing.Point(584, 64);
			this.btnBrowseImageFile.Name = "btnBrowseImageFile";
			this.btnBrowseImageFile.Size = new System.Drawing.Size(88, 31);
			this.btnBrowseImageFile.TabIndex = 7;
			this.btnBrowseImageFile.Text = "Browse...";
			this.btnBrowseImageFile.UseVisualStyleBackColor = true;
			this.btnBrowseImageFile.Click += new System.EventHandler(this.btnBrowseImageFile_Click);
			// 
			// txtImageFilePath
			// 
			this.txtImageFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.txtImageFilePath.Location = new System.Drawing.Point(150, 68);
			this.txtImageFilePath.Name = "txtImageFilePath";
			this.txtImageFilePath.ReadOnly = true;
			this.txtImageFilePath.Size = new System.Drawing.Size(429, 23);
			this.txtImageFilePath.TabIndex = 6;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(5, 71);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(135, 15);
			this.label1.TabIndex = 5;
			this.label1.Text = "Deployment Image File :";
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.txtOutput);
			this.groupBox2.Location = new System.Drawing.Point(11, 287);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(678, 288);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Output";
			// 
			// txtOutput
			// 
			this.txtOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtOutput.Location = new System.Drawing.Point(9, 21);
			this.txtOutput.Multiline = true;
			this.txtOutput.Name = "txtOutput";
			this.txtOutput.ReadOnly = true;
			this.txtOutput.Size = new System.Drawing.Size(664, 262);
			this.txtOutput.TabIndex = 0;
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar.Location = new System.Drawing.Point(11, 580);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(678, 22);
			this.progressBar.TabIndex = 2;
			// 
			// backgroundWorker
			// 
			this.backgroundWorker.WorkerReportsProgress = true;
			this.backgroundWorker.WorkerSupportsCancellation = true;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(700, 613);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "MainForm";
			this.Text = "Decisions Deployment Image Installer";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnBrowseImageFile;
		private System.Windows.Forms.TextBox txtImageFilePath;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnBrowseDecisionsPath;
		private System.Windows.Forms.TextBox txtDecisionsPath;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnInstall;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TextBox txtOutput;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.ComponentModel.BackgroundWorker backgroundWorker;
		private System.Windows.Forms.TextBox txtManifest;
	}
}
