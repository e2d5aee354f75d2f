/*
 * Runs a wizard that installs or updates a packaged program from a CAB archive beside the
 * executable, and can also run a bundled Firebird.exe with a configured command. On load, settings
 * are read from info.xml in the startup folder into string fields. The registry under
 * HKLM\Software is then checked to decide which components are offered and whether an update may
 * proceed. When the user reaches the progress page, the wizard buttons are locked and a timer
 * fills the bar. Once the bar passes six, actionSled runs actInstall or actUpdate, chosen by the
 * hidden lblAction text, and advances to the finish page. Installation extracts the archive,
 * writes the path and version to the registry and creates desktop and Start Menu shortcuts through
 * makeShortcut.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using IWshRuntimeLibrary;
using System.Xml;
using CabLib;

namespace installCab
{
	/// <summary>
	/// Summary description for mainForm.
	/// </summary>
	public class mainForm : System.Windows.Forms.Form
	{
		private CristiPotlog.Controls.Wizard wizard1;
		private CristiPotlog.Controls.WizardPage finish;
		private CristiPotlog.Controls.WizardPage prbar;
		private CristiPotlog.Controls.WizardPage pathInstall;
		private CristiPotlog.Controls.WizardPage comp;
		private CristiPotlog.Controls.WizardPage eula;
		private CristiPotlog.Controls.WizardPage welcome;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label txtEula;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.PictureBox pBravovio;
		private System.Windows.Forms.PictureBox p4;
		private System.Windows.Forms.PictureBox p3;
		private System.Windows.Forms.PictureBox p2;
		private System.Windows.Forms.PictureBox p1;
		private System.Windows.Forms.Label txtSoft;
		private System.Windows.Forms.Label txtVersion;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.Label lblAction;
		private System.Windows.Forms.Label lblMess;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.CheckBox chProg;
		private System.Windows.Forms.CheckBox chNeed;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblNeedN;
		private System.Windows.Forms.Label lblProgN;
		/// <summary>
		/// Holds the shell object used to build .lnk files; makeShortcut replaces it on each call.
		/// </summary>
		private IWshRuntimeLibrary.WshShellClass WshShell;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Settings filled by mainForm_Load from info.xml; the install and update steps read them
		/// later, so Load must have run first. cabFile is a file name relative to the startup
		/// folder.
		/// </summary>
		private string cabFile = "";
		/// <summary>
		/// Name of the subkey, under the vendor key in HKLM\Software, where the program's path and
		/// version are stored.
		/// </summary>
		private string regKeyName = "";
		/// <summary>
		/// Arguments passed to Firebird.exe; an empty value skips running it.
		/// </summary>
		private string othCommand="";
		/// <summary>
		/// Expected to be "install" or "update"; any other value leaves lblAction at its designer
		/// text, so actionSled runs neither action.
		/// </summary>
		private string vidPaket="";
		private string progName = "";
		/// <summary>
		/// Package version as an integer string, written to the registry and compared with the
		/// installed version.
		/// </summary>
		private string verstrong = "";
		private string help="";
		/// <summary>
		/// "", "client" or "server"; selects how the chNeed checkbox is shown.
		/// </summary>
		private string txtFirebird="";
		/// <summary>
		/// Lowest installed version an update accepts; empty turns that check off.
		/// </summary>
		private string txtNeedVersion = "";
		private string versionName="";


		public mainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}


		#region Windows Form Designer generated code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(mainForm));
			this.wizard1 = new CristiPotlog.Controls.Wizard();
			this.prbar = new CristiPotlog.Controls.WizardPage();
			this.lblMess = new System.Windows.Forms.Label();
			this.p4 = new System.Windows.Forms.PictureBox();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.pathInstall = new CristiPotlog.Controls.WizardPage();
			this.lblAction = new System.Windows.Forms.Label();
			this.p3 = new System.Windows.Forms.PictureBox();
			this.comp = new CristiPotlog.Controls.WizardPage();
			this.p2 = new System.Windows.Forms.PictureBox();
			this.eula = new CristiPotlog.Controls.WizardPage();
			this.txtSoft = new System.Windows.Forms.Label();
			this.txtVersion = new System.Windows.Forms.Label();
			this.p1 = new System.Windows.Forms.PictureBox();
			this.txtEula = new System.Windows.Forms.Label();
			this.welcome = new CristiPotlog.Controls.WizardPage();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.finish = new CristiPotlog.Controls.WizardPage();
			this.pBravovio = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.chNeed = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.chProg = new System.Windows.Forms.CheckBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.lblProgN = new System.Windows.Forms.Label();
			this.lblNeedN = new System.Windows.Forms.Label();
			this.wizard1.SuspendLayout();
			this.prbar.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.p4)).BeginInit();
			this.pathInstall.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.p3)).BeginInit();
			this.comp.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.p2)).BeginInit();
			this.eula.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.p1)).BeginInit();
			this.welcome.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.finish.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pBravovio)).BeginInit();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// wizard1
			// 
			this.wizard1.Controls.Add(this.finish);
			this.wizard1.Controls.Add(this.prbar);
			this.wizard1.Controls.Add(this.pathInstall);
			this.wizard1.Controls.Add(this.comp);
			this.wizard1.Controls.Add(this.eula);
			this.wizard1.Controls.Add(this.welcome);
			this.wizard1.ForeColor = System.Drawing.Color.Black;
			this.wizard1.Location = new System.Drawing.Point(0, 0);
			this.wizard1.Name = "wizard1";
			this.wizard1.Pages.AddRange(new CristiPotlog.Controls.WizardPage[] {
																				   this.welcome,
																				   this.eula,
																				   this.comp,
																				   this.pathInstall,
																				   this.prbar,
																				   this.finish});
			this.wizard1.Size = new System.Drawing.Size(471, 321);
			this.wizard1.TabIndex = 0;
			this.wizard1.AfterSwitchPages += new CristiPotlog.Controls.Wizard.AfterSwitchPagesEventHandler(this.wizard1_AfterSwitchPages);
			this.wizard1.BeforeSwitchPages += new CristiPotlog.Controls.Wizard.BeforeSwitchPagesEventHandler(this.wizard1_BeforeSwitchPages);
			this.wizard1.Cancel += new System.ComponentModel.CancelEventHandler(this.wizard1_Cancel);
			// 
			// prbar
			// 
			this.prbar.Controls.Add(this.lblMess);
			this.prbar.Controls.Add(this.p4);
			this.prbar.Controls.Add(this.progressBar1);
			this.prbar.ForeColor = System.Drawing.Color.Black;
			this.prbar.Location = new System.Drawing.Point(0, 0);
			this.prbar.Name = "prbar";
			this.prbar.Size = new System.Drawing.Size(471, 273);
			this.prbar.TabIndex = 14;
			// 
			// lblMess
			// 
			this.lblMess.AutoSize = true;
			this.lblMess.Location = new System.Drawing.Point(9, 215);
			this.lblMess.Name = "lblMess";
			this.lblMess.Size = new System.Drawing.Size(86, 13);
			this.lblMess.TabIndex = 2;
			this.lblMess.Text = "Инсталиране ...";
			// 
			// p4
			// 
			this.p4.BackgroundImage = global::installCab.Properties.Resources.top_installer;
			this.p4.Location = new System.Drawing.Point(0, 0);
			this.p4.Name = "p4";
			this.p4.Size = new System.Drawing.Size(471, 61);
			this.p4.TabIndex = 1;
			this.p4.TabStop = false;
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(3, 238);
			this.progressBar1.Maximum = 8;
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(465, 23);
			this.progressBar1.TabIndex = 0;
			// 
			// pathInstall
			// 
			this.pathInstall.Controls.Add(this.label1);
			this.pathInstall.Controls.Add(this.button1);
			this.pathInstall.Controls.Add(this.textBox1);
			this.pathInstall.Controls.Add(this.lblAction);
			this.pathInstall.Controls.Add(this.p3);
			this.pathInstall.ForeColor = System.Drawing.Color.Black;
			this.pathInstall.Location = new System.Drawing.Point(0, 0);
			this.pathInstall.Name = "pathInstall";
			this.pathInstall.Size = new System.Drawing.Size(471, 273);
			this.pathInstall.TabIndex = 13;
			// 
			// lblAction
			// 
			this.lblAction.AutoSize = true;
			this.lblAction.Location = new System.Drawing.Point(166, 238);
			this.lblAction.Name = "lblAction";
			this.lblAction.Size = new System.Drawing.Size(36, 13);
			this.lblAction.TabIndex = 3;
			this.lblAction.Text = "action";
			this.lblAction.Visible = false;
			// 
			// p3
			// 
			this.p3.BackgroundImage = global::installCab.Properties.Resources.top_installer;
			this.p3.Location = new System.Drawing.Point(0, 0);
			this.p3.Name = "p3";
			this.p3.Size = new System.Drawing.Size(471, 61);
			this.p3.TabIndex = 2;
			this.p3.TabStop = false;
			// 
			// comp
			// 
			this.comp.Controls.Add(this.lblNeedN);
			this.comp.Controls.Add(this.lblProgN);
			this.comp.Controls.Add(this.panel1);
			this.comp.Controls.Add(this.chProg);
			this.comp.Controls.Add(this.chNeed);
			this.comp.Controls.Add(this.label3);
			this.comp.Controls.Add(this.p2);
			this.comp.ForeColor = System.Drawing.Color.Black;
			this.comp.Location = new System.Drawing.Point(0, 0);
			this.comp.Name = "comp";
			this.comp.Size = new System.Drawing.Size(471, 273);
			this.comp.TabIndex = 12;
			// 
			// p2
			// 
			this.p2.BackgroundImage = global::installCab.Properties.Resources.top_installer;
			this.p2.Location = new System.Drawing.Point(0, 0);
			this.p2.Name = "p2";
			this.p2.Size = new System.Drawing.Size(471, 61);
			this.p2.TabIndex = 3;
			this.p2.TabStop = false;
			// 
			// eula
			// 
			this.eula.Controls.Add(this.txtSoft);
			this.eula.Controls.Add(this.txtVersion);
			this.eula.Controls.Add(this.p1);
			this.eula.Controls.Add(this.txtEula);
			this.eula.ForeColor = System.Drawing.Color.Black;
			this.eula.Location = new System.Drawing.Point(0, 0);
			this.eula.Name = "eula";
			this.eula.Size = new System.Drawing.Size(471, 273);
			this.eula.TabIndex = 11;
			// 
			// txtSoft
			// 
			this.txtSoft.Font = new System.Drawing.Font("Times New Roman", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.txtSoft.ForeColor = System.Drawing.Color.Black;
			this.txtSoft.Location = new System.Drawing.Point(3, 64);
			this.txtSoft.Name = "txtSoft";
			this.txtSoft.Size = new System.Drawing.Size(435, 24);
			this.txtSoft.TabIndex = 46;
			this.txtSoft.Text = "prog";
			// 
			// txtVersion
			// 
			this.txtVersion.Font = new System.Drawing.Font("Times New Roman", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.txtVersion.ForeColor = System.Drawing.Color.DarkSlateGray;
			this.txtVersion.Location = new System.Drawing.Point(57, 91);
			this.txtVersion.Name = "txtVersion";
			this.txtVersion.Size = new System.Drawing.Size(316, 19);
			this.txtVersion.TabIndex = 45;
			this.txtVersion.Text = "ver";
			// 
			// p1
			// 
			this.p1.BackgroundImage = global::installCab.Properties.Resources.top_installer;
			this.p1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.p1.Location = new System.Drawing.Point(0, 0);
			this.p1.Name = "p1";
			this.p1.Size = new System.Drawing.Size(471, 61);
			this.p1.TabIndex = 2;
			this.p1.TabStop = false;
			// 
			// txtEula
			// 
			this.txtEula.BackColor = System.Drawing.Color.WhiteSmoke;
			this.txtEula.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtEula.ForeColor = System.Drawing.Color.DimGray;
			this.txtEula.Location = new System.Drawing.Point(12, 119);
			this.txtEula.Name = "txtEula";
			this.txtEula.Size = new System.Drawing.Size(447, 148);
			this.txtEula.TabIndex = 0;
			// 
			// welcome
			// 
			this.welcome.Controls.Add(this.pictureBox1);
			this.welcome.ForeColor = System.Drawing.Color.Black;
			this.welcome.Location = new System.Drawing.Point(0, 0);
			this.welcome.Name = "welcome";
			this.welcome.Size = new System.Drawing.Size(471, 273);
			this.welcome.TabIndex = 10;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(471, 273);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// finish
			// 
			this.finish.Controls.Add(this.pBravovio);
			this.finish.Controls.Add(this.label4);
			this.finish.ForeColor = System.Drawing.Color.Black;
			this.finish.Location = new System.Drawing.Point(0, 0);
			this.finish.Name = "finish";
			this.finish.Size = new System.Drawing.Size(471, 273);
			this.finish.Style = CristiPotlog.Controls.WizardPageStyle.Finish;
			this.finish.TabIndex = 15;
			// 
			// pBravovio
			// 
			this.pBravovio.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pBravovio.BackgroundImage")));
			this.pBravovio.Location = new System.Drawing.Point(0, 0);
			this.pBravovio.Name = "pBravovio";
			this.pBravovio.Size = new System.Drawing.Size(163, 273);
			this.pBravovio.TabIndex = 2;
			this.pBravovio.TabStop = false;
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.White;
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label4.Location = new System.Drawing.Point(191, 86);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(250, 77);
			this.label4.TabIndex = 0;
			this.label4.Text = "Инсталацията завърши успешно!";
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label1.Location = new System.Drawing.Point(7, 69);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(125, 13);
			this.label1.TabIndex = 7;
			this.label1.Text = "Място на инсталиране:";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(360, 177);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(99, 23);
			this.button1.TabIndex = 6;
			this.button1.Text = "Избери";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(12, 153);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(447, 20);
			this.textBox1.TabIndex = 5;
			// 
			// chNeed
			// 
			this.chNeed.AutoSize = true;
			this.chNeed.Checked = true;
			this.chNeed.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chNeed.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.chNeed.ForeColor = System.Drawing.Color.SlateGray;
			this.chNeed.Location = new System.Drawing.Point(165, 128);
			this.chNeed.Name = "chNeed";
			this.chNeed.Size = new System.Drawing.Size(50, 17);
			this.chNeed.TabIndex = 6;
			this.chNeed.Text = "serv";
			this.chNeed.UseVisualStyleBackColor = true;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(5, 69);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(209, 13);
			this.label3.TabIndex = 5;
			this.label3.Text = "Избор на компоненти за инсталацията:";
			// 
			// chProg
			// 
			this.chProg.AutoSize = true;
			this.chProg.Checked = true;
			this.chProg.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chProg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.chProg.ForeColor = System.Drawing.Color.SlateGray;
			this.chProg.Location = new System.Drawing.Point(165, 100);
			this.chProg.Name = "chProg";
			this.chProg.Size = new System.Drawing.Size(51, 17);
			this.chProg.TabIndex = 8;
			this.chProg.Text = "prog";
			this.chProg.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.label5);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Location = new System.Drawing.Point(5, 155);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(460, 115);
			this.panel1.TabIndex = 10;
			this.panel1.Visible = false;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.label2.ForeColor = System.Drawing.Color.Red;
			this.label2.Location = new System.Drawing.Point(5, 4);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(245, 15);
			this.label2.TabIndex = 0;
			this.label2.Text = "\"Firebird SQL Server\" информация!!!";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(6, 27);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(447, 82);
			this.label5.TabIndex = 1;
			this.label5.Text = resources.GetString("label5.Text");
			// 
			// lblProgN
			// 
			this.lblProgN.AutoSize = true;
			this.lblProgN.ForeColor = System.Drawing.Color.Red;
			this.lblProgN.Location = new System.Drawing.Point(12, 100);
			this.lblProgN.Name = "lblProgN";
			this.lblProgN.Size = new System.Drawing.Size(138, 13);
			this.lblProgN.TabIndex = 11;
			this.lblProgN.Text = "(Инсталацията е налична)";
			this.lblProgN.Visible = false;
			// 
			// lblNeedN
			// 
			this.lblNeedN.AutoSize = true;
			this.lblNeedN.ForeColor = System.Drawing.Color.Red;
			this.lblNeedN.Location = new System.Drawing.Point(12, 128);
			this.lblNeedN.Name = "lblNeedN";
			this.lblNeedN.Size = new System.Drawing.Size(138, 13);
			this.lblNeedN.TabIndex = 12;
			this.lblNeedN.Text = "(Инсталацията е налична)";
			this.lblNeedN.Visible = false;
			// 
			// mainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(471, 321);
			this.Controls.Add(this.wizard1);
			this.ForeColor = System.Drawing.Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "mainForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Инсталиране";
			this.Load += new System.EventHandler(this.mainForm_Load);
			this.wizard1.ResumeLayout(false);
			this.prbar.ResumeLayout(false);
			this.prbar.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.p4)).EndInit();
			this.pathInstall.ResumeLayout(false);
			this.pathInstall.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.p3)).EndInit();
			this.comp.ResumeLayout(false);
			this.comp.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.p2)).EndInit();
			this.eula.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.p1)).EndInit();
			this.welcome.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.finish.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pBravovio)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion


		#region Form OUR!!!
		private void mainForm_Load(object sender, System.EventArgs e)
		{
			// The welcome page image is loaded from fon.png beside the executable, not from
			// resources.
			pictureBox1.ImageLocation = Application.StartupPath+"\\fon.png";
			
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.Load(Application.StartupPath+"\\info.xml");
			XmlNodeList rowList = xmldoc.SelectNodes("/program/programinfo");
			// If several programinfo nodes exist, each one overwrites the fields, so the last node
			// wins.
			foreach(XmlNode nd in rowList) 
			{ 
				txtSoft.Text = nd["softname"].InnerText; 
				progName = nd["softname"].InnerText;
				txtVersion.Text = nd["versionname"].InnerText;
				versionName = nd["versionname"].InnerText;
				txtEula.Text = nd["textsplash"].InnerText;
				regKeyName = nd["keyreg"].InnerText;
				othCommand = nd["commanddos"].InnerText;
				cabFile = nd["cabfile"].InnerText;
				vidPaket = nd["vidpaket"].InnerText;
				verstrong = nd["versionstrong"].InnerText;
				help = nd["help"].InnerText;
				txtFirebird = nd["firebird"].InnerText;
				txtNeedVersion = nd["needversion"].InnerText;
			}

			// A value other than these three leaves chNeed in its designer state: visible,
			// checked, with the text "serv".
			if (txtFirebird == "") 
			{
				chNeed.Visible = false;
				chNeed.Checked = false;
			}
			if (txtFirebird == "client") 
			{
				chNeed.Visible = true;
				chNeed.Text = "Firebird Client";
				chNeed.Checked = true;
			}
			if (txtFirebird == "server") 
			{
				chNeed.Visible = true;
				chNeed.Text = "Firebird Server";
				chNeed.Checked = true;
			}
			panel1.Visible = false;
			// Detects an existing server by reading DefaultInstance. If any key in the chain is
			// absent, OpenSubKey returns null and the next call throws; the catch then forces the
			// component on and locks it.
			if (txtFirebird == "server")
			{
				RegistryKey local = Registry.LocalMachine.OpenSubKey("Software");
				string instance="";
				try 
				{
					RegistryKey firebirdproject = local.OpenSubKey("Firebird Project");
					RegistryKey firebirdserver = firebirdproject.OpenSubKey("Firebird Server");
					RegistryKey instances = firebirdserver.OpenSubKey("Instances");
					instance = instances.GetValue("DefaultInstance").ToString();
					local.Close();
					firebirdproject.Close();
					firebirdserver.Close();
					instances.Close();
					// A non-empty instance means a server is already present: show the warning
					// panel and the "already installed" label, and leave the component unchecked
					// but selectable.
					if (instance.Length > 0) 
					{
						panel1.Visible = true;
						chNeed.Enabled = true;
						chNeed.Checked = false;
						lblNeedN.Visible = true;
					}
				} 
				catch 
				{
					panel1.Visible = false;
					chNeed.Enabled = false;
					chNeed.Checked = true;
					lblNeedN.Visible = false;
				}
			}
			// Update requires the registry entry written by actInstall; the version and path read
			// here come from it.
			if (vidPaket == "update") 
			{
				
				lblAction.Text = "update";
				textBox1.Visible = false;
				this.Text = "Update " + progName;
				label1.Text = @"Програмата е налична в:";

				RegistryKey local = Registry.LocalMachine.OpenSubKey("Software");
				string path="",version="";
				try 
				{
					RegistryKey talvanor = local.OpenSubKey("talvanor");
					RegistryKey prog = talvanor.OpenSubKey(regKeyName);
					version = prog.GetValue("version").ToString();
					path = prog.GetValue("path").ToString();
					local.Close();
					talvanor.Close();
					prog.Close();
				} 
				catch 
				{
					path = "";
					MessageBox.Show("Нямате инсталиран продукт " + progName + " и не може да приложите Update за него!\n Ако имате инсталационен пакет на " + progName + " първо инсталирайте него!");
					Application.Exit();
				}
				try 
				{
					// Versions compare as integers. Example with package 6: installed 5 passes, 6
					// asks whether to continue, 7 is rejected; with needversion 4, installed 3 is
					// rejected first. A non-numeric value lands in the empty catch and skips every
					// check.
					Int32 ver = Convert.ToInt32(version);
					Int32 verpackage = Convert.ToInt32(verstrong);
					if (txtNeedVersion != "") 
					{
						Int32 verneed = Convert.ToInt32(txtNeedVersion);
						if (ver < verneed) 
						{
							MessageBox.Show("Инсталацията на този ъпдейт изисква вашата програма да е обновена поне до версия " + verneed + ". Отидете на сайта www.vendor.example и свалете актуализация на програмата за версия " + verneed + ".");
							Application.Exit();
						}
					}
					if (ver == verpackage) 
					{
						DialogResult d = MessageBox.Show("В момента имате инсталирана версия " + version + " на продуктът " + progName + "\n и се опитвате да инсталирате версия " + verstrong + ". Текущата и версия е актуална!Желаете ли да продължите?", "ВНИМАНИЕ!!!", MessageBoxButtons.YesNo);
						if (d == DialogResult.Yes) 
						{
						}
						if (d == DialogResult.No) 
						{
							Application.Exit();
						}
					}
					if (ver > verpackage) 
					{
						MessageBox.Show("Инсталираната версия е актуална и не може да приложите този ъпдейт!");
						Application.Exit();
					}
				} 
				catch {}
				// Update writes into the recorded path, so the folder cannot be changed and the
				// program component stays selected.
				textBox1.Text = path;
				textBox1.Visible = true;
				textBox1.Enabled = false;
				button1.Enabled = false;
				chProg.Checked = true;
				chProg.Enabled = false;
			}
			if (vidPaket == "install") 
			{
				// An existing path entry means the program is already installed. Its checkbox is
				// cleared and locked, so at most the Firebird component can still run.
				try 
				{
					RegistryKey local = Registry.LocalMachine.OpenSubKey("Software");
					RegistryKey talvanor = local.OpenSubKey("talvanor");
					RegistryKey prog = talvanor.OpenSubKey(regKeyName);
					string path = prog.GetValue("path").ToString();
					local.Close();
					talvanor.Close();
					prog.Close();
					if (path.Length > 0) 
					{
						chProg.Enabled = false;
						chProg.Checked = false;
						button1.Enabled = false;
						textBox1.Enabled = false;
						lblProgN.Visible = true;
					}
					else 
					{
						chProg.Enabled = false;
						chProg.Checked = true;
						lblProgN.Visible = false;
					}
				} 
				catch 
				{
					chProg.Enabled = false;
					chProg.Checked = true;
				}
				lblAction.Text = "install";
				this.Text = "Install " + progName;
				label1.Text = @"Място на инсталиране:";
				// Default target is the vendor folder under Program Files, followed by the program
				// name.
				textBox1.Text = @"C:\Program Files\talvanor\" + progName;
			}
			chProg.Text = progName + ", " + versionName;
		}
		private void button1_Click(object sender, System.EventArgs e)
		{
			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK) 
			{
				string s = folderBrowserDialog1.SelectedPath;
				// A root such as D:\ already ends in a backslash, so no second one is added.
				// Either way the result is the selected folder, then the vendor folder, then
				// progName.
				if (s[s.Length - 1].ToString() == "\\") 
				{
					textBox1.Text = folderBrowserDialog1.SelectedPath + "talvanor\\" + progName;
				} 
				else 
				{
					textBox1.Text = folderBrowserDialog1.SelectedPath + @"\talvanor\" + progName;
				}
			}
		}
		private void actInstall() 
		{
			string desktop = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
			// Program files are handled only when chProg is checked; the Firebird step at the end
			// is decided separately by chNeed.
			if (chProg.Checked) 
			{
				txtEula.Text = "";
				lblMess.Text = "ИНСТАЛИРАНЕ ...";
				
					if (!Directory.Exists(textBox1.Text)) 
					{
						try 
						{
							Directory.CreateDirectory(textBox1.Text);
						}
						catch 
						{
							MessageBox.Show("Неуспешно създаване на директорията '" + textBox1.Text + @"'." + "\n Вероятно нямате права за създаване на директория! ИНСТАЛАЦИЯТА Е ПРЕКЪСНАТА!");
							Application.Exit();
							return;
						}
						lblMess.Text = "Създаване на директорията '" + progName + @"'";
					}
					else 
					{
						// An existing target folder is deleted with all its contents and
						// recreated, so the archive is always extracted into an empty folder.
						lblMess.Text = "Изтриване на директорията '" + progName;
						try 
						{
							Directory.Delete(textBox1.Text, true);
							Directory.CreateDirectory(textBox1.Text);
						}
						catch 
						{
							MessageBox.Show("Неуспешно създаване на директорията '" + textBox1.Text + @"'." + "\n Вероятно нямате права за създаване на директория! ИНСТАЛАЦИЯТА Е ПРЕКЪСНАТА!");
							Application.Exit();
							return;
						}
						lblMess.Text = "Създаване на директорията '" + progName;
					}

				//copy main files
				try 
				{
					Extract e=new Extract();
					// Extracts the CAB from the startup folder straight into the target folder.
					e.ExtractFile(Application.StartupPath+"\\"+cabFile,textBox1.Text);
					lblMess.Text = "Копиране на файловете";
				}
				catch (Exception ex) 
				{
					MessageBox.Show(ex.ToString());
					Application.Exit();
					return;
				}
				try 
				{
					lblMess.Text = "Записване на данните в регистъра";
					// Writes path and version to the same key mainForm_Load reads, which later
					// marks the program as installed or updatable.
					RegistryKey local = Registry.LocalMachine.OpenSubKey("Software", true);
					RegistryKey talvanor = local.CreateSubKey("talvanor");
					RegistryKey prog = talvanor.CreateSubKey(regKeyName);
					prog.SetValue("path", textBox1.Text);
					prog.SetValue("version", verstrong);
					local.Close();
					talvanor.Close();
					prog.Close();
				}
				catch 
				{
					MessageBox.Show("Неуспешно писане в регистъра! Инсталацията е прекъсната!");
					Application.Exit();
					return;
				}
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.Load(Application.StartupPath + "\\info.xml");
				XmlNodeList shortcuts = xmldoc.SelectNodes("/program/shortcuts/shortcut");
				foreach(XmlNode nd in shortcuts) 
				{ 
					string name = nd["name"].InnerText;
					// The last four characters are dropped to form the link name, e.g. "App.exe"
					// becomes "App", and the icon is expected at App.ico in the install folder.
					name = name.Substring(0,name.Length - 4);
					makeShortcut(textBox1.Text + "\\" + nd["name"].InnerText, desktop + "\\" + name, textBox1.Text + "\\" + name + ".ico");
					lblMess.Text = "Създаване на Shortcut на " + nd["name"].InnerText;
				}
				// A copy of the package's info.xml is saved into the install folder.
				xmldoc.Save(textBox1.Text + "\\info.xml");
				// Start Menu entries go under the all-users profile folder, in a vendor folder
				// with one subfolder per program.
				DirectoryInfo di = new DirectoryInfo(Environment.GetEnvironmentVariable("ALLUSERSPROFILE"));
				string startMenu = di.FullName + "\\Start Menu\\Programs";
				if (!Directory.Exists(startMenu + "\\TalvaNor")) 
				{
					try 
					{
						Directory.CreateDirectory(startMenu + @"\TalvaNor");
					}
					catch 
					{
						lblMess.Text = "Неуспешно създаване на Start Menu Folder";
					}
				}
				try 
				{					
					Directory.CreateDirectory(startMenu + @"\TalvaNor\" + progName);
					foreach(XmlNode nd in shortcuts) 
					{ 
						string name = nd["name"].InnerText;
						name = name.Substring(0,name.Length - 4);
						makeShortcut(textBox1.Text+ "\\" + nd["name"].InnerText, startMenu + "\\TalvaNor\\" + progName + "\\" + name, textBox1.Text + "\\" + name + ".ico");
					}
					// "no" tells makeShortcut to keep the default icon.
					makeShortcut(textBox1.Text + "\\Uninstall.exe", startMenu+"\\TalvaNor\\"+progName+"\\Uninstall","no");
					if (help == "true") 
					{
						try 
						{
							makeShortcut(textBox1.Text + "\\Help\\index.html", startMenu+"\\TalvaNor\\"+progName+"\\HELP","no");
						}
						catch 
						{					
						}
					}
				}
				catch 
				{
					lblMess.Text = "Неуспешно създаване на Start Menu Folder";
				}
			}
			if (chNeed.Checked)
			{
				if (othCommand.Length > 0) 
				{
					lblMess.Text = "Изпълнение на команда";
					// Firebird.exe is taken from the startup folder and run with a hidden window;
					// the wizard waits for it to exit before continuing.
					ProcessStartInfo psi=new System.Diagnostics.ProcessStartInfo(Application.StartupPath+"\\Firebird.exe",othCommand);
					psi.WindowStyle = ProcessWindowStyle.Hidden;
					Process proc = new System.Diagnostics.Process();
					proc.StartInfo = psi;
					proc.Start();
					proc.WaitForExit();
					proc.Close();
				}
			}
		}
		/// <summary>
		/// Unlike actInstall, the existing folder is not cleared, so extracted files overwrite what
		/// is there. Only the version value is updated, and no shortcuts are created.
		/// </summary>
		private void actUpdate() 
		{
			if (chProg.Checked) 
			{
				txtEula.Text = "";
				lblMess.Text = "UPDATE PROGRAM ...";
				
				//copy main files
				try 
				{
					Extract e=new Extract();
					e.ExtractFile(Application.StartupPath+"\\"+cabFile,textBox1.Text);
					lblMess.Text = "Копиране на файловете";
				}
				catch (Exception ex) 
				{
					MessageBox.Show(ex.ToString());
					Application.Exit();
					return;
				}
				try 
				{
					RegistryKey local = Registry.LocalMachine.OpenSubKey("Software", true);
					RegistryKey talvanor = local.CreateSubKey("talvanor");
					RegistryKey prog = talvanor.CreateSubKey(regKeyName);
					prog.SetValue("version", verstrong);
					local.Close();
					talvanor.Close();
					prog.Close();
				}
				catch 
				{
					MessageBox.Show("Неуспешно писане в регистъра! Инсталацията е прекъсната!");
					Application.Exit();
					return;
				}	
			}
			if (chNeed.Checked)
			{
				if (othCommand.Length > 0) 
				{
					lblMess.Text = "Изпълнение на команда";
					ProcessStartInfo psi=new System.Diagnostics.ProcessStartInfo(Application.StartupPath+"\\Firebird.exe",othCommand);
					psi.WindowStyle = ProcessWindowStyle.Hidden;
					Process proc = new System.Diagnostics.Process();
					proc.StartInfo = psi;
					proc.Start();
					proc.WaitForExit();
					proc.Close();
				}
			}
		}
		/// <summary>
		/// Creates sTargetName.lnk pointing at sOrgFile; an iconPathName of "no" keeps the default
		/// icon. Any failure is swallowed, so a missing shortcut shows no message.
		/// </summary>
		private void makeShortcut(string sOrgFile, string sTargetName, string iconPathName)
		{    
			try
			{
				WshShell = new WshShellClass();
				IWshRuntimeLibrary.IWshShortcut shDesktop = (IWshRuntimeLibrary.IWshShortcut)
					WshShell.CreateShortcut( sTargetName + ".lnk");
				shDesktop.TargetPath = sOrgFile;
				shDesktop.Description = sTargetName;
				if (iconPathName != "no") 
				{
					shDesktop.IconLocation = iconPathName;
				}
				shDesktop.Save();
			} 
			catch
			{
			}
		}
		
		#region Wizard OUR!!!
		/// <summary>
		/// Install or update starts only when the progress page becomes the current page while its
		/// bar is still empty, so going back to it from the finish page does not run it again.
		/// </summary>
		private void wizard1_AfterSwitchPages(object sender, CristiPotlog.Controls.Wizard.AfterSwitchPagesEventArgs e)
		{
			if (this.wizard1.Pages[e.NewIndex].Name == "prbar" && progressBar1.Value == 0) 
			{
				this.actionPredi();
			}
		}
		private void actionPredi() 
		{
			// Locks every wizard button and starts the timer; the actual work waits until
			// timer1_Tick has filled the bar.
			wizard1.NextEnabled = false;
			wizard1.BackEnabled = false;
			wizard1.CancelEnabled = false;
			timer1.Enabled = true;
		}
		private void wizard1_BeforeSwitchPages(object sender, CristiPotlog.Controls.Wizard.BeforeSwitchPagesEventArgs e)
		{
		}
		private void wizard1_Cancel(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Any answer other than Yes sets Cancel, which keeps the wizard open.
			if( MessageBox.Show("Сигурни ли сте, че искате да спрете инсталацията?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question)!=DialogResult.Yes )
			{
				e.Cancel = true;
			}
		}
		#endregion

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// The bar maximum is 8. After the seventh tick the value is 7, which passes the > 6
			// test, so the timer stops before actionSled runs. The value never returns to 0, which
			// keeps AfterSwitchPages from starting the work a second time.
			progressBar1.Value = progressBar1.Value + 1;
			if (progressBar1.Value > 6) 
			{
				timer1.Enabled = false;
				this.actionSled();
			}
		}
		private void actionSled() 
		{
			// Buttons are re-enabled first. The chosen action then runs on the UI thread and
			// blocks the form until it returns, and Next moves on to the finish page.
			wizard1.NextEnabled = true;
			wizard1.BackEnabled = true;
			wizard1.CancelEnabled = true;
			if (lblAction.Text == "install") 
				this.actInstall();
			if (lblAction.Text == "update") 
				this.actUpdate();
			wizard1.Next();
		}
		#endregion

	}
}
