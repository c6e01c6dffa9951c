namespace Fcalc {
    partial class Form1 {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.panel_Databasesetting = new System.Windows.Forms.Panel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.StripConn = new System.Windows.Forms.ToolStripStatusLabel();
            this.StripId = new System.Windows.Forms.ToolStripStatusLabel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblBalance = new System.Windows.Forms.Label();
            this.txtId = new System.Windows.Forms.TextBox();
            this.lblId = new System.Windows.Forms.Label();
            this.txtBoxPort = new System.Windows.Forms.TextBox();
            this.btn_Test = new System.Windows.Forms.Button();
            this.txt_Path = new System.Windows.Forms.TextBox();
            this.label_Path = new System.Windows.Forms.Label();
            this.Label_password = new System.Windows.Forms.Label();
            this.txt_Password = new System.Windows.Forms.TextBox();
            this.txt_User_Name = new System.Windows.Forms.TextBox();
            this.label_User_name = new System.Windows.Forms.Label();
            this.label_portnr = new System.Windows.Forms.Label();
            this.txt_Hostname = new System.Windows.Forms.TextBox();
            this.label_hostname = new System.Windows.Forms.Label();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnSAve = new System.Windows.Forms.ToolStripButton();
            this.btnReload = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.lblLang = new System.Windows.Forms.ToolStripLabel();
            this.cmbLang = new System.Windows.Forms.ToolStripComboBox();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Setting = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.txtBoxBal = new VelraNix.TextBoxNr();
            this.panel_Databasesetting.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel_Databasesetting
            // 
            this.panel_Databasesetting.AutoScroll = true;
            this.panel_Databasesetting.BackColor = System.Drawing.SystemColors.Window;
            this.panel_Databasesetting.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel_Databasesetting.Controls.Add(this.statusStrip1);
            this.panel_Databasesetting.Controls.Add(this.groupBox1);
            this.panel_Databasesetting.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel_Databasesetting.Location = new System.Drawing.Point(0, 25);
            this.panel_Databasesetting.Name = "panel_Databasesetting";
            this.panel_Databasesetting.Size = new System.Drawing.Size(288, 304);
            this.panel_Databasesetting.TabIndex = 2;
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StripConn,
            this.StripId});
            this.statusStrip1.Location = new System.Drawing.Point(0, 264);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(286, 38);
            this.statusStrip1.TabIndex = 17;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // StripConn
            // 
            this.StripConn.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.StripConn.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.StripConn.Image = global::Fcalc.Properties.Resources.bullet_error;
            this.StripConn.Name = "StripConn";
            this.StripConn.Size = new System.Drawing.Size(69, 33);
            this.StripConn.Text = "Connection:";
            this.StripConn.TextImageRelation = System.Windows.Forms.TextImageRelation.TextAboveImage;
            // 
            // StripId
            // 
            this.StripId.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.StripId.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.StripId.Image = ((System.Drawing.Image)(resources.GetObject("StripId.Image")));
            this.StripId.Name = "StripId";
            this.StripId.Size = new System.Drawing.Size(25, 33);
            this.StripId.Text = "Id:";
            this.StripId.TextImageRelation = System.Windows.Forms.TextImageRelation.TextAboveImage;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtBoxBal);
            this.groupBox1.Controls.Add(this.lblBalance);
            this.groupBox1.Controls.Add(this.txtId);
            this.groupBox1.Controls.Add(this.lblId);
            this.groupBox1.Controls.Add(this.txtBoxPort);
            this.groupBox1.Controls.Add(this.btn_Test);
            this.groupBox1.Controls.Add(this.txt_Path);
            this.groupBox1.Controls.Add(this.label_Path);
            this.groupBox1.Controls.Add(this.Label_password);
            this.groupBox1.Controls.Add(this.txt_Password);
            this.groupBox1.Controls.Add(this.txt_User_Name);
            this.groupBox1.Controls.Add(this.label_User_name);
            this.groupBox1.Controls.Add(this.label_portnr);
            this.groupBox1.Controls.Add(this.txt_Hostname);
            this.groupBox1.Controls.Add(this.label_hostname);
            this.groupBox1.Location = new System.Drawing.Point(8, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(269, 242);
            this.groupBox1.TabIndex = 16;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Database Setting";
            // 
            // lblBalance
            // 
            this.lblBalance.AutoSize = true;
            this.lblBalance.Location = new System.Drawing.Point(88, 152);
            this.lblBalance.Name = "lblBalance";
            this.lblBalance.Size = new System.Drawing.Size(139, 13);
            this.lblBalance.TabIndex = 13;
            this.lblBalance.Text = "Max Average CPU Load [%]";
            // 
            // txtId
            // 
            this.txtId.Location = new System.Drawing.Point(12, 168);
            this.txtId.Name = "txtId";
            this.txtId.Size = new System.Drawing.Size(53, 20);
            this.txtId.TabIndex = 6;
            this.txtId.TextChanged += new System.EventHandler(this.textChanged);
            // 
            // lblId
            // 
            this.lblId.AutoSize = true;
            this.lblId.Location = new System.Drawing.Point(9, 152);
            this.lblId.Name = "lblId";
            this.lblId.Size = new System.Drawing.Size(56, 13);
            this.lblId.TabIndex = 12;
            this.lblId.Text = "ID number";
            // 
            // txtBoxPort
            // 
            this.txtBoxPort.Location = new System.Drawing.Point(160, 34);
            this.txtBoxPort.Name = "txtBoxPort";
            this.txtBoxPort.Size = new System.Drawing.Size(100, 20);
            this.txtBoxPort.TabIndex = 2;
            this.txtBoxPort.TextChanged += new System.EventHandler(this.textChanged);
            // 
            // btn_Test
            // 
            this.btn_Test.Location = new System.Drawing.Point(12, 206);
            this.btn_Test.Name = "btn_Test";
            this.btn_Test.Size = new System.Drawing.Size(121, 23);
            this.btn_Test.TabIndex = 8;
            this.btn_Test.Tag = "114";
            this.btn_Test.Text = "Test Connection";
            this.btn_Test.UseVisualStyleBackColor = true;
            this.btn_Test.Click += new System.EventHandler(this.btn_Test_Click);
            // 
            // txt_Path
            // 
            this.txt_Path.Location = new System.Drawing.Point(12, 118);
            this.txt_Path.Name = "txt_Path";
            this.txt_Path.Size = new System.Drawing.Size(247, 20);
            this.txt_Path.TabIndex = 5;
            this.txt_Path.Tag = "111";
            this.txt_Path.TextChanged += new System.EventHandler(this.textChanged);
            // 
            // label_Path
            // 
            this.label_Path.AutoSize = true;
            this.label_Path.Location = new System.Drawing.Point(9, 102);
            this.label_Path.Name = "label_Path";
            this.label_Path.Size = new System.Drawing.Size(156, 13);
            this.label_Path.TabIndex = 8;
            this.label_Path.Tag = "104";
            this.label_Path.Text = "Database: Alias or File Location";
            // 
            // Label_password
            // 
            this.Label_password.AutoSize = true;
            this.Label_password.Location = new System.Drawing.Point(157, 62);
            this.Label_password.Name = "Label_password";
            this.Label_password.Size = new System.Drawing.Size(53, 13);
            this.Label_password.TabIndex = 7;
            this.Label_password.Tag = "103";
            this.Label_password.Text = "Password";
            // 
            // txt_Password
            // 
            this.txt_Password.Location = new System.Drawing.Point(159, 79);
            this.txt_Password.Name = "txt_Password";
            this.txt_Password.PasswordChar = '*';
            this.txt_Password.Size = new System.Drawing.Size(100, 20);
            this.txt_Password.TabIndex = 4;
            this.txt_Password.Tag = "110";
            this.txt_Password.TextChanged += new System.EventHandler(this.textChanged);
            // 
            // txt_User_Name
            // 
            this.txt_User_Name.Location = new System.Drawing.Point(12, 79);
            this.txt_User_Name.Name = "txt_User_Name";
            this.txt_User_Name.Size = new System.Drawing.Size(121, 20);
            this.txt_User_Name.TabIndex = 3;
            this.txt_User_Name.Tag = "109";
            this.txt_User_Name.TextChanged += new System.EventHandler(this.textChanged);
            // 
            // label_User_name
            // 
            this.label_User_name.AutoSize = true;
            this.label_User_name.Location = new System.Drawing.Point(9, 63);
            this.label_User_name.Name = "label_User_name";
            this.label_User_name.Size = new System.Drawing.Size(55, 13);
            this.label_User_name.TabIndex = 4;
            this.label_User_name.Tag = "102";
            this.label_User_name.Text = "Username";
            // 
            // label_portnr
            // 
            this.label_portnr.AutoSize = true;
            this.label_portnr.Location = new System.Drawing.Point(156, 18);
            this.label_portnr.Name = "label_portnr";
            this.label_portnr.Size = new System.Drawing.Size(35, 13);
            this.label_portnr.TabIndex = 2;
            this.label_portnr.Tag = "101";
            this.label_portnr.Text = "Portnr";
            // 
            // txt_Hostname
            // 
            this.txt_Hostname.Location = new System.Drawing.Point(12, 34);
            this.txt_Hostname.Name = "txt_Hostname";
            this.txt_Hostname.Size = new System.Drawing.Size(121, 20);
            this.txt_Hostname.TabIndex = 1;
            this.txt_Hostname.Tag = "107";
            this.txt_Hostname.Text = "localhost";
            this.txt_Hostname.TextChanged += new System.EventHandler(this.textChanged);
            // 
            // label_hostname
            // 
            this.label_hostname.AutoSize = true;
            this.label_hostname.Location = new System.Drawing.Point(9, 18);
            this.label_hostname.Name = "label_hostname";
            this.label_hostname.Size = new System.Drawing.Size(82, 13);
            this.label_hostname.TabIndex = 0;
            this.label_hostname.Tag = "100";
            this.label_hostname.Text = "Server: IP/DNS";
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSAve,
            this.btnReload,
            this.toolStripSeparator1,
            this.lblLang,
            this.cmbLang});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(288, 25);
            this.toolStrip1.TabIndex = 16;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnSAve
            // 
            this.btnSAve.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSAve.Image = ((System.Drawing.Image)(resources.GetObject("btnSAve.Image")));
            this.btnSAve.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSAve.Name = "btnSAve";
            this.btnSAve.Size = new System.Drawing.Size(23, 22);
            this.btnSAve.Text = "toolStripButton1";
            this.btnSAve.ToolTipText = "Save Changes done";
            this.btnSAve.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnReload
            // 
            this.btnReload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnReload.Image = ((System.Drawing.Image)(resources.GetObject("btnReload.Image")));
            this.btnReload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnReload.Name = "btnReload";
            this.btnReload.Size = new System.Drawing.Size(23, 22);
            this.btnReload.Text = "toolStripButton1";
            this.btnReload.ToolTipText = "Undo Changes";
            this.btnReload.Click += new System.EventHandler(this.btnReload_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // lblLang
            // 
            this.lblLang.Name = "lblLang";
            this.lblLang.Size = new System.Drawing.Size(54, 22);
            this.lblLang.Text = "Language";
            // 
            // cmbLang
            // 
            this.cmbLang.Name = "cmbLang";
            this.cmbLang.Size = new System.Drawing.Size(121, 25);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcon1.BalloonTipText = "Test\r\n";
            this.notifyIcon1.BalloonTipTitle = "Title";
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "Fcalc";
            this.notifyIcon1.Visible = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Setting,
            this.exitToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(120, 48);
            // 
            // Setting
            // 
            this.Setting.Image = ((System.Drawing.Image)(resources.GetObject("Setting.Image")));
            this.Setting.Name = "Setting";
            this.Setting.Size = new System.Drawing.Size(119, 22);
            this.Setting.Text = "Setting";
            this.Setting.Click += new System.EventHandler(this.Setting_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("exitToolStripMenuItem.Image")));
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(119, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // toolTip1
            // 
            this.toolTip1.AutomaticDelay = 200;
            this.toolTip1.AutoPopDelay = 5000;
            this.toolTip1.InitialDelay = 200;
            this.toolTip1.ReshowDelay = 40;
            this.toolTip1.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            // 
            // txtBoxBal
            // 
            this.txtBoxBal.AutoSize = true;
            this.txtBoxBal.BackColor = System.Drawing.Color.Transparent;
            this.txtBoxBal.Location = new System.Drawing.Point(91, 168);
            this.txtBoxBal.Max = 100;
            this.txtBoxBal.Min = 0;
            this.txtBoxBal.Name = "txtBoxBal";
            this.txtBoxBal.negative_value = false;
            this.txtBoxBal.Readonly = false;
            this.txtBoxBal.Size = new System.Drawing.Size(42, 20);
            this.txtBoxBal.TabIndex = 7;
            this.txtBoxBal.textChange += new VelraNix.TextBoxNr.textChanged(this.txtBoxBal_textChange);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(288, 329);
            this.Controls.Add(this.panel_Databasesetting);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.ShowInTaskbar = false;
            this.Text = "Fcalc";
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.panel_Databasesetting.ResumeLayout(false);
            this.panel_Databasesetting.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public System.Windows.Forms.Panel panel_Databasesetting;
        private System.Windows.Forms.Button btn_Test;
        private System.Windows.Forms.TextBox txt_Path;
        private System.Windows.Forms.Label label_Path;
        private System.Windows.Forms.Label Label_password;
        private System.Windows.Forms.TextBox txt_Password;
        private System.Windows.Forms.TextBox txt_User_Name;
        private System.Windows.Forms.Label label_User_name;
        private System.Windows.Forms.Label label_portnr;
        private System.Windows.Forms.TextBox txt_Hostname;
        private System.Windows.Forms.Label label_hostname;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtBoxPort;
        private System.Windows.Forms.TextBox txtId;
        private System.Windows.Forms.Label lblId;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem Setting;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton btnSAve;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnReload;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel StripConn;
        private System.Windows.Forms.ToolStripStatusLabel StripId;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label lblBalance;
        private VelraNix.TextBoxNr txtBoxBal;
        private System.Windows.Forms.ToolStripLabel lblLang;
        private System.Windows.Forms.ToolStripComboBox cmbLang;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
