namespace GCFirmwareUpdate {
	partial class MainForm {
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.lbGCFWUpdateTool = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.wbOther = new NavigationPictureBox();
			this.label5 = new System.Windows.Forms.Label();
			this.gcPB = new NavigationPictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.hsPB = new NavigationPictureBox();
			this.label3 = new System.Windows.Forms.Label();
			this.btnBack = new System.Windows.Forms.Button();
			this.pbAgilentTechnologies = new System.Windows.Forms.PictureBox();
			this.btnHome = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.pbHelp = new System.Windows.Forms.PictureBox();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.wbOther)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gcPB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.hsPB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbAgilentTechnologies)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbHelp)).BeginInit();
			this.SuspendLayout();
			// 
			// lbGCFWUpdateTool
			// 
			resources.ApplyResources(this.lbGCFWUpdateTool, "lbGCFWUpdateTool");
			this.lbGCFWUpdateTool.ForeColor = System.Drawing.Color.Black;
			this.lbGCFWUpdateTool.Name = "lbGCFWUpdateTool";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.wbOther);
			this.panel1.Controls.Add(this.label5);
			this.panel1.Controls.Add(this.gcPB);
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.hsPB);
			this.panel1.Controls.Add(this.label3);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// wbOther
			// 
			this.wbOther.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.wbOther, "wbOther");
			this.wbOther.Name = "wbOther";
			this.wbOther.TabStop = false;
			// 
			// label5
			// 
			this.label5.BackColor = System.Drawing.Color.DarkGray;
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// gcPB
			// 
			this.gcPB.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.gcPB, "gcPB");
			this.gcPB.Name = "gcPB";
			this.gcPB.TabStop = false;
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.DarkGray;
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// hsPB
			// 
			this.hsPB.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.hsPB, "hsPB");
			this.hsPB.Name = "hsPB";
			this.hsPB.TabStop = false;
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.DarkGray;
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// btnBack
			// 
			this.btnBack.BackColor = System.Drawing.Color.Transparent;
			this.btnBack.BackgroundImage = global::GCFirmwareUpdate.Properties.Resources.arrow_left;
			resources.ApplyResources(this.btnBack, "btnBack");
			this.btnBack.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnBack.FlatAppearance.BorderSize = 0;
			this.btnBack.Name = "btnBack";
			this.toolTip1.SetToolTip(this.btnBack, resources.GetString("btnBack.ToolTip"));
			this.btnBack.UseVisualStyleBackColor = false;
			this.btnBack.Click += new System.EventHandler(this.button3_Click);
			// 
			// pbAgilentTechnologies
			// 
			this.pbAgilentTechnologies.Image = global::GCFirmwareUpdate.Properties.Resources.corpSig;
			resources.ApplyResources(this.pbAgilentTechnologies, "pbAgilentTechnologies");
			this.pbAgilentTechnologies.Name = "pbAgilentTechnologies";
			this.pbAgilentTechnologies.TabStop = false;
			// 
			// btnHome
			// 
			this.btnHome.BackColor = System.Drawing.Color.Transparent;
			this.btnHome.BackgroundImage = global::GCFirmwareUpdate.Properties.Resources.home;
			resources.ApplyResources(this.btnHome, "btnHome");
			this.btnHome.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnHome.FlatAppearance.BorderSize = 0;
			this.btnHome.Name = "btnHome";
			this.toolTip1.SetToolTip(this.btnHome, resources.GetString("btnHome.ToolTip"));
			this.btnHome.UseVisualStyleBackColor = false;
			this.btnHome.Click += new System.EventHandler(this.btnHome_Click);
			// 
			// pbHelp
			// 
			this.pbHelp.BackColor = System.Drawing.Color.LightGray;
			resources.ApplyResources(this.pbHelp, "pbHelp");
			this.pbHelp.Cursor = System.Windows.Forms.Cursors.Help;
			this.pbHelp.Image = global::GCFirmwareUpdate.Properties.Resources.HelpButton;
			this.pbHelp.InitialImage = global::GCFirmwareUpdate.Properties.Resources.HelpButton;
			this.pbHelp.Name = "pbHelp";
			this.pbHelp.TabStop = false;
			this.pbHelp.Click += new System.EventHandler(this.pbHelp_Click);
			// 
			// MainForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.LightGray;
			this.Controls.Add(this.btnHome);
			this.Controls.Add(this.lbGCFWUpdateTool);
			this.Controls.Add(this.pbAgilentTechnologies);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.pbHelp);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.wbOther)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gcPB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.hsPB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbAgilentTechnologies)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbHelp)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Label lbGCFWUpdateTool;
		private System.Windows.Forms.Panel panel1;
		private NavigationPictureBox wbOther;
		private System.Windows.Forms.Label label5;
		private NavigationPictureBox gcPB;
		private System.Windows.Forms.Label label4;
		private NavigationPictureBox hsPB;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.PictureBox pbAgilentTechnologies;
		private System.Windows.Forms.Button btnHome;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.PictureBox pbHelp;
	}
}
