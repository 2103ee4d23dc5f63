/*
 * Copies scheduling data between two databases, each SQL Server, Oracle or SQLite, through a
 * tabbed wizard whose pages are steps. The connection pages test connection strings and store them
 * in sbSrcConn and sbDestConn, which every later step needs. The constructor's target decides what
 * the run copies: whole projects (project list, EPS choice, transfer) or only one family of codes.
 * A project copy starts one background task per checked grid row. Each task opens its own
 * connections, runs the PROJECT, WBS, resource, task and project-code transfers in order, and
 * fills id maps the form shares. Afterwards leftover project calendars are created and destination
 * keys synchronized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using Oracle.ManagedDataAccess.Client;
using AlmeVo.Shares;
namespace AlmeVo
{
  /// <summary>
  /// The fields hold the state of one wizard session: the connection strings, the two shared
  /// connections, and the id maps that turn source ids into destination ids. Maps created in Load
  /// last as long as the form, so a second Start Copy run reuses what the first one recorded.
  /// </summary>
  public class FrmCopyProjects : System.Windows.Forms.Form
  {
    private Label label2;
    private Label label4;
    private Label label3;
    private Label lblDatabase;
    private Label lblInstance;
    private Label lblHostname;
    private TextBox txtPassword;
    private TextBox txtUser;
    private TextBox txtDatabase;
    private ComboBox cbInstance;
    private TextBox txtHostname;
    private Label label6;
    private ComboBox cboDBType;
    private Button btnTestSrc;
    private TextBox txtPort;
    private Label lblPort;
    private CheckBox chkUseWindowsAuth;
    private TabControl tabSteps;
    private TabPage tabSrcDB;
    private TabPage tabProjects;
    private TabPage tabTransfer;
    private Label label10;
    private TabPage tabDestDB;
    private Button btnGoDest;
    private Button btnProjects;
    private Label lblDestDatabase;
    private Button btnDestTest;
    private TextBox txtDestPort;
    private Label label1;
    private Label label5;
    private CheckBox chkDestUseWindowsAuth;
    private ComboBox cboDestDBType;
    private Label label7;
    private TextBox txtDestPassword;
    private TextBox txtDestUser;
    private TextBox txtDestDatabase;
    private ComboBox cbDestInstance;
    private TextBox txtDestHostname;
    private Label label8;
    private Label label9;
    private Label label12;
    private Label lblDestInstance;
    private DataGridView gridProjects;
    private Button btnBackToDest;
    private Button btnGoTransfer;
    private Button btnBackToSrc;
    private TabPage tabEPS;
    private Button btnBackToProjects;
    private Button btnToTransfer;
    private Label label11;
    private TreeView treeEPS;
    private DataGridViewCheckBoxColumn ProjectId;
    private DataGridViewTextBoxColumn ProjectShortName;
    private DataGridViewTextBoxColumn ProjectName;
    private Button btnBackToEPS;
    private Button btnStartCopy;
    private TextBox txtMesg;
    private Button btnDone;
    private Button btnDeselectAll;
    private Button btnSelectAll;
    private CheckBox chkCopyBLs;
    private TabPage tabProjCodes;
    private TabPage tabActvCodes;
    private TextBox txtMesg1;
    private Button btnFinish1;
    private Button btnBack1;
    private Button btnProjCodes;
    private TextBox txtMesg2;
    private Button btnFinish2;
    private Button btnBack2;
    private Button btnCopyActvCodes;
    private TabPage tabUDF;
    private TextBox txtMesg3;
    private Button btnFinish3;
    private Button btnBack3;
    private Button btnCopyUDFs;
    private TabPage tabCostAccts;
    private TextBox txtMesg4;
    private Button btnFinish4;
    private Button btnBack4;
    private Button btnCopyCostAccts;
    private TabPage tabRsrcCodes;
    private TextBox txtMesg5;
    private Button btnFinish5;
    private Button btnBack5;
    private Button btnCopyRsrcCodes;
    private Button btnCopyEPS;
    private Panel panelSID;
    private RadioButton rdoService;
    private RadioButton rdoSID;
    private Panel panelSID_Dest;
    private RadioButton rdoService_dest;
    private RadioButton rdoSID_dest;
    /// <summary>
    /// Maps a source clndr_id to its destination calendar id. transferProjectData adds an entry the
    /// first time a project uses a calendar. The same map goes to the resource and task transfers,
    /// so each calendar is created once per form session.
    /// </summary>
    private Dictionary<int, int> calendars;
    /// <summary>
    /// Keys have the form "a^b^type" and are split on '^'; the first part is a source calendar id.
    /// A value below 1 means no destination calendar exists yet. btnStartCopy_Click loads the map
    /// once per form and transferProjectData updates its values. At the end of the run, entries of
    /// type "CA_Project" that are still unset get their calendars created.
    /// </summary>
    private Dictionary<string, int> calendarMap;
    /// <summary>
    /// Maps a source proj_id to its new destination proj_id; copyProject adds the entry after its
    /// PROJECT insert succeeds. The same instance is the lock that keeps copy tasks to one at a
    /// time. It is also handed to Task.projIdMap and Calendar.updateCalendarType.
    /// </summary>
    private Dictionary<int, int> projIdMap;
    /// <summary>
    /// Replaced by a fresh dictionary for each project just before Task.transferTasks fills it.
    /// </summary>
    private Dictionary<int, int> tasks;
    /// <summary>
    /// Maps source to destination resource ids and is passed to Resource.transferRSRC and
    /// Task.transferTasks for every project. It is never cleared here, so entries from earlier
    /// projects stay visible to later ones.
    /// </summary>
    private Dictionary<int, int> rsrcMap;
    /// <summary>
    /// Maps a source EPS wbs_id to a destination wbs_id and is passed to EPS.addEPSFromSrcToDest by
    /// the EPS copy button. btnStartCopy_Click looks up each project's source parent here to place
    /// the copy under the matching copied EPS.
    /// </summary>
    private Dictionary<int, int> epsIdMap;
    /// <summary>
    /// Maps source wbs_id to destination wbs_id for the project that last went through
    /// transferProjWBS, which creates a new table on each call. Task.transferTasks and
    /// OBS.addObsProj read it afterwards, which is one reason the copies share a single lock.
    /// </summary>
    private Hashtable wbsMap;
    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// Null until the matching Test button succeeds, and set back to null when a test fails. Most
    /// methods also require Length &gt; 10 before using it and treat a shorter string as no
    /// connection.
    /// </summary>
    private StringBuilder sbSrcConn = null;
    private StringBuilder sbDestConn = null;
    /// <summary>
    /// Declared as object because the runtime type follows the chosen database type:
    /// OracleConnection, SQLiteConnection or SqlConnection. Each use casts according to the
    /// matching combo box. loadProjects, loadEPS or the code-copy buttons open them, and
    /// FrmCopyProjects_FormClosing releases them.
    /// </summary>
    private object connSrc = null;
    private object connDest = null;
    private Settings_Util settings = null;
    /// <summary>
    /// Null until the first Start Copy run copies the OBS; later runs reuse the map.
    /// </summary>
    private Dictionary<int, int> obsIdMap = null;
    /// <summary>
    /// Selects the wizard pages: "project" (the default), "projCodes", "actvCodes", "UDFs",
    /// "CostAccts" or "rsrcCodes". hideOrShowTab and btnProjects_Click read it.
    /// </summary>
    public string target = "project";
    private string lastTabName = "tabSrcDB";
    /// <summary>
    /// Snapshots of the two database type combo texts, taken at the start of each copy run. The
    /// copy methods branch on these fields rather than on the combo boxes.
    /// </summary>
    private string srcDBType = "";
    private string destDBType = "";
    /// <summary>
    /// The wbs_id of the first checked EPS node that getCheckedEPS found when the run started, or 0
    /// when none is checked.
    /// </summary>
    private int checkedEpsId = 0;
    /// <summary>
    /// The value of the Copy Baselines box at the start of the run. copyProject reads it, including
    /// in its recursive calls for baselines.
    /// </summary>
    private bool copyBLs = false;
    private string destDatabase = "";

    /// <summary>
    /// hideOrShowTab must run after InitializeComponent because it removes pages by the names
    /// assigned there. This constructor keeps the default "project" target.
    /// </summary>
    public FrmCopyProjects()
    {
      InitializeComponent();
      hideOrShowTab();
    }
    /// <summary>
    /// target must be assigned before hideOrShowTab so that the right pages are removed.
    /// </summary>
    public FrmCopyProjects(string target)
    {
      InitializeComponent();
      this.target = target;
      hideOrShowTab();
    }

    /// <summary>
    /// The Finish buttons call Dispose directly, which lands here.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out ten tab pages in a fixed order inside tabSteps. Other methods find pages by their
    /// Name values through SelectTab and RemoveByKey, so renaming a page must be matched there. The
    /// extra Finish and Back buttons on the code pages share btnFinish1_Click and btnBack1_Click.
    /// The grid's first column is a check box whose TrueValue and FalseValue are the strings "True"
    /// and "False".
    /// </summary>
    private void InitializeComponent()
    {
      this.label2 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.lblDatabase = new System.Windows.Forms.Label();
      this.lblInstance = new System.Windows.Forms.Label();
      this.lblHostname = new System.Windows.Forms.Label();
      this.txtPassword = new System.Windows.Forms.TextBox();
      this.txtUser = new System.Windows.Forms.TextBox();
      this.txtDatabase = new System.Windows.Forms.TextBox();
      this.cbInstance = new System.Windows.Forms.ComboBox();
      this.txtHostname = new System.Windows.Forms.TextBox();
      this.label6 = new System.Windows.Forms.Label();
      this.cboDBType = new System.Windows.Forms.ComboBox();
      this.btnTestSrc = new System.Windows.Forms.Button();
      this.txtPort = new System.Windows.Forms.TextBox();
      this.lblPort = new System.Windows.Forms.Label();
      this.chkUseWindowsAuth = new System.Windows.Forms.CheckBox();
      this.tabSteps = new System.Windows.Forms.TabControl();
      this.tabSrcDB = new System.Windows.Forms.TabPage();
      this.panelSID = new System.Windows.Forms.Panel();
      this.rdoService = new System.Windows.Forms.RadioButton();
      this.rdoSID = new System.Windows.Forms.RadioButton();
      this.btnGoDest = new System.Windows.Forms.Button();
      this.tabDestDB = new System.Windows.Forms.TabPage();
      this.panelSID_Dest = new System.Windows.Forms.Panel();
      this.rdoService_dest = new System.Windows.Forms.RadioButton();
      this.rdoSID_dest = new System.Windows.Forms.RadioButton();
      this.btnBackToSrc = new System.Windows.Forms.Button();
      this.btnProjects = new System.Windows.Forms.Button();
      this.lblDestDatabase = new System.Windows.Forms.Label();
      this.btnDestTest = new System.Windows.Forms.Button();
      this.txtDestPort = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.chkDestUseWindowsAuth = new System.Windows.Forms.CheckBox();
      this.cboDestDBType = new System.Windows.Forms.ComboBox();
      this.label7 = new System.Windows.Forms.Label();
      this.txtDestPassword = new System.Windows.Forms.TextBox();
      this.txtDestUser = new System.Windows.Forms.TextBox();
      this.txtDestDatabase = new System.Windows.Forms.TextBox();
      this.cbDestInstance = new System.Windows.Forms.ComboBox();
      this.txtDestHostname = new System.Windows.Forms.TextBox();
      this.label8 = new System.Windows.Forms.Label();
      this.label9 = new System.Windows.Forms.Label();
      this.label12 = new System.Windows.Forms.Label();
      this.lblDestInstance = new System.Windows.Forms.Label();
      this.tabProjects = new System.Windows.Forms.TabPage();
      this.chkCopyBLs = new System.Windows.Forms.CheckBox();
      this.btnDeselectAll = new System.Windows.Forms.Button();
      this.btnSelectAll = new System.Windows.Forms.Button();
      this.btnBackToDest = new System.Windows.Forms.Button();
      this.btnGoTransfer = new System.Windows.Forms.Button();
      this.gridProjects = new System.Windows.Forms.DataGridView();
      this.ProjectId = new System.Windows.Forms.DataGridViewCheckBoxColumn();
      this.ProjectShortName = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ProjectName = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.label10 = new System.Windows.Forms.Label();
      this.tabEPS = new System.Windows.Forms.TabPage();
      this.btnCopyEPS = new System.Windows.Forms.Button();
      this.label11 = new System.Windows.Forms.Label();
      this.treeEPS = new System.Windows.Forms.TreeView();
      this.btnBackToProjects = new System.Windows.Forms.Button();
      this.btnToTransfer = new System.Windows.Forms.Button();
      this.tabTransfer = new System.Windows.Forms.TabPage();
      this.txtMesg = new System.Windows.Forms.TextBox();
      this.btnDone = new System.Windows.Forms.Button();
      this.btnBackToEPS = new System.Windows.Forms.Button();
      this.btnStartCopy = new System.Windows.Forms.Button();
      this.tabProjCodes = new System.Windows.Forms.TabPage();
      this.txtMesg1 = new System.Windows.Forms.TextBox();
      this.btnFinish1 = new System.Windows.Forms.Button();
      this.btnBack1 = new System.Windows.Forms.Button();
      this.btnProjCodes = new System.Windows.Forms.Button();
      this.tabActvCodes = new System.Windows.Forms.TabPage();
      this.txtMesg2 = new System.Windows.Forms.TextBox();
      this.btnFinish2 = new System.Windows.Forms.Button();
      this.btnBack2 = new System.Windows.Forms.Button();
      this.btnCopyActvCodes = new System.Windows.Forms.Button();
      this.tabUDF = new System.Windows.Forms.TabPage();
      this.txtMesg3 = new System.Windows.Forms.TextBox();
      this.btnFinish3 = new System.Windows.Forms.Button();
      this.btnBack3 = new System.Windows.Forms.Button();
      this.btnCopyUDFs = new System.Windows.Forms.Button();
      this.tabCostAccts = new System.Windows.Forms.TabPage();
      this.txtMesg4 = new System.Windows.Forms.TextBox();
      this.btnFinish4 = new System.Windows.Forms.Button();
      this.btnBack4 = new System.Windows.Forms.Button();
      this.btnCopyCostAccts = new System.Windows.Forms.Button();
      this.tabRsrcCodes = new System.Windows.Forms.TabPage();
      this.txtMesg5 = new System.Windows.Forms.TextBox();
      this.btnFinish5 = new System.Windows.Forms.Button();
      this.btnBack5 = new System.Windows.Forms.Button();
      this.btnCopyRsrcCodes = new System.Windows.Forms.Button();
      this.tabSteps.SuspendLayout();
      this.tabSrcDB.SuspendLayout();
      this.panelSID.SuspendLayout();
      this.tabDestDB.SuspendLayout();
      this.panelSID_Dest.SuspendLayout();
      this.tabProjects.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.gridProjects)).BeginInit();
      this.tabEPS.SuspendLayout();
      this.tabTransfer.SuspendLayout();
      this.tabProjCodes.SuspendLayout();
      this.tabActvCodes.SuspendLayout();
      this.tabUDF.SuspendLayout();
      this.tabCostAccts.SuspendLayout();
      this.tabRsrcCodes.SuspendLayout();
      this.SuspendLayout();
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.label2.Location = new System.Drawing.Point(9, 9);
      this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(215, 20);
      this.label2.TabIndex = 1;
      this.label2.Text = "Project Source Database:";
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(44, 200);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(82, 20);
      this.label4.TabIndex = 22;
      this.label4.Text = "Password:";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(44, 174);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(121, 20);
      this.label3.TabIndex = 21;
      this.label3.Text = "DB  Login User:";
      // 
      // lblDatabase
      // 
      this.lblDatabase.AutoSize = true;
      this.lblDatabase.Location = new System.Drawing.Point(45, 147);
      this.lblDatabase.Name = "lblDatabase";
      this.lblDatabase.Size = new System.Drawing.Size(129, 20);
      this.lblDatabase.TabIndex = 19;
      this.lblDatabase.Text = "Database Name:";
      // 
      // lblInstance
      // 
      this.lblInstance.AutoSize = true;
      this.lblInstance.Location = new System.Drawing.Point(45, 90);
      this.lblInstance.Name = "lblInstance";
      this.lblInstance.Size = new System.Drawing.Size(189, 20);
      this.lblInstance.TabIndex = 18;
      this.lblInstance.Text = "MS SQL Server Instance:";
      // 
      // lblHostname
      // 
      this.lblHostname.AutoSize = true;
      this.lblHostname.Location = new System.Drawing.Point(45, 63);
      this.lblHostname.Name = "lblHostname";
      this.lblHostname.Size = new System.Drawing.Size(93, 20);
      this.lblHostname.TabIndex = 17;
      this.lblHostname.Text = "Host Name:";
      // 
      // txtPassword
      // 
      this.txtPassword.Location = new System.Drawing.Point(266, 203);
      this.txtPassword.MaxLength = 20;
      this.txtPassword.Name = "txtPassword";
      this.txtPassword.PasswordChar = '*';
      this.txtPassword.Size = new System.Drawing.Size(234, 26);
      this.txtPassword.TabIndex = 28;
      // 
      // txtUser
      // 
      this.txtUser.Location = new System.Drawing.Point(267, 174);
      this.txtUser.MaxLength = 100;
      this.txtUser.Name = "txtUser";
      this.txtUser.Size = new System.Drawing.Size(233, 26);
      this.txtUser.TabIndex = 27;
      this.txtUser.Text = "sa";
      // 
      // txtDatabase
      // 
      this.txtDatabase.Location = new System.Drawing.Point(267, 147);
      this.txtDatabase.MaxLength = 100;
      this.txtDatabase.Name = "txtDatabase";
      this.txtDatabase.Size = new System.Drawing.Size(233, 26);
      this.txtDatabase.TabIndex = 26;
      this.txtDatabase.Text = "PMDB";
      // 
      // cbInstance
      // 
      this.cbInstance.FormattingEnabled = true;
      this.cbInstance.Items.AddRange(new object[] {
            "Drarotro",
            "SQLExpress",
            "MSSQLServer"});
      this.cbInstance.Location = new System.Drawing.Point(267, 87);
      this.cbInstance.Name = "cbInstance";
      this.cbInstance.Size = new System.Drawing.Size(215, 28);
      this.cbInstance.TabIndex = 25;
      this.cbInstance.Text = "MSSQLServer";
      // 
      // txtHostname
      // 
      this.txtHostname.Location = new System.Drawing.Point(267, 61);
      this.txtHostname.MaxLength = 100;
      this.txtHostname.Name = "txtHostname";
      this.txtHostname.Size = new System.Drawing.Size(233, 26);
      this.txtHostname.TabIndex = 24;
      this.txtHostname.Text = "localhost";
      // 
      // label6
      // 
      this.label6.AutoSize = true;
      this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
      this.label6.Location = new System.Drawing.Point(45, 37);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(195, 20);
      this.label6.TabIndex = 29;
      this.label6.Text = "Drarotro Database Type:";
      // 
      // cboDBType
      // 
      this.cboDBType.FormattingEnabled = true;
      this.cboDBType.Items.AddRange(new object[] {
            "MS SQL Server",
            "Oracle",
            "SQLite"});
      this.cboDBType.Location = new System.Drawing.Point(267, 30);
      this.cboDBType.Name = "cboDBType";
      this.cboDBType.Size = new System.Drawing.Size(233, 28);
      this.cboDBType.TabIndex = 1;
      this.cboDBType.Text = "MS SQL Server";
      this.cboDBType.SelectedIndexChanged += new System.EventHandler(this.cboDBType_SelectedIndexChanged);
      // 
      // btnTestSrc
      // 
      this.btnTestSrc.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnTestSrc.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnTestSrc.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnTestSrc.Location = new System.Drawing.Point(267, 264);
      this.btnTestSrc.Name = "btnTestSrc";
      this.btnTestSrc.Size = new System.Drawing.Size(233, 32);
      this.btnTestSrc.TabIndex = 30;
      this.btnTestSrc.Text = "Test Source Connection";
      this.btnTestSrc.UseVisualStyleBackColor = false;
      this.btnTestSrc.Click += new System.EventHandler(this.btnTestSrc_Click);
      // 
      // txtPort
      // 
      this.txtPort.Location = new System.Drawing.Point(267, 117);
      this.txtPort.Name = "txtPort";
      this.txtPort.Size = new System.Drawing.Size(100, 26);
      this.txtPort.TabIndex = 45;
      this.txtPort.Text = "1433";
      // 
      // lblPort
      // 
      this.lblPort.AutoSize = true;
      this.lblPort.Location = new System.Drawing.Point(45, 117);
      this.lblPort.Name = "lblPort";
      this.lblPort.Size = new System.Drawing.Size(102, 20);
      this.lblPort.TabIndex = 44;
      this.lblPort.Text = "Port Number:";
      // 
      // chkUseWindowsAuth
      // 
      this.chkUseWindowsAuth.AutoSize = true;
      this.chkUseWindowsAuth.Location = new System.Drawing.Point(78, 234);
      this.chkUseWindowsAuth.Name = "chkUseWindowsAuth";
      this.chkUseWindowsAuth.Size = new System.Drawing.Size(421, 24);
      this.chkUseWindowsAuth.TabIndex = 46;
      this.chkUseWindowsAuth.Text = "Use Windows Authentication (SQL Server 2005 or later)";
      this.chkUseWindowsAuth.UseVisualStyleBackColor = true;
      // 
      // tabSteps
      // 
      this.tabSteps.Controls.Add(this.tabSrcDB);
      this.tabSteps.Controls.Add(this.tabDestDB);
      this.tabSteps.Controls.Add(this.tabProjects);
      this.tabSteps.Controls.Add(this.tabEPS);
      this.tabSteps.Controls.Add(this.tabTransfer);
      this.tabSteps.Controls.Add(this.tabProjCodes);
      this.tabSteps.Controls.Add(this.tabActvCodes);
      this.tabSteps.Controls.Add(this.tabUDF);
      this.tabSteps.Controls.Add(this.tabCostAccts);
      this.tabSteps.Controls.Add(this.tabRsrcCodes);
      this.tabSteps.Location = new System.Drawing.Point(12, 8);
      this.tabSteps.Name = "tabSteps";
      this.tabSteps.SelectedIndex = 0;
      this.tabSteps.Size = new System.Drawing.Size(707, 351);
      this.tabSteps.TabIndex = 50;
      this.tabSteps.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabSteps_Selected);
      // 
      // tabSrcDB
      // 
      this.tabSrcDB.BackColor = System.Drawing.Color.Khaki;
      this.tabSrcDB.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.tabSrcDB.Controls.Add(this.panelSID);
      this.tabSrcDB.Controls.Add(this.btnGoDest);
      this.tabSrcDB.Controls.Add(this.label2);
      this.tabSrcDB.Controls.Add(this.lblHostname);
      this.tabSrcDB.Controls.Add(this.chkUseWindowsAuth);
      this.tabSrcDB.Controls.Add(this.lblInstance);
      this.tabSrcDB.Controls.Add(this.txtPort);
      this.tabSrcDB.Controls.Add(this.lblDatabase);
      this.tabSrcDB.Controls.Add(this.lblPort);
      this.tabSrcDB.Controls.Add(this.label3);
      this.tabSrcDB.Controls.Add(this.label4);
      this.tabSrcDB.Controls.Add(this.txtHostname);
      this.tabSrcDB.Controls.Add(this.cbInstance);
      this.tabSrcDB.Controls.Add(this.txtDatabase);
      this.tabSrcDB.Controls.Add(this.txtUser);
      this.tabSrcDB.Controls.Add(this.txtPassword);
      this.tabSrcDB.Controls.Add(this.label6);
      this.tabSrcDB.Controls.Add(this.cboDBType);
      this.tabSrcDB.Controls.Add(this.btnTestSrc);
      this.tabSrcDB.Location = new System.Drawing.Point(4, 29);
      this.tabSrcDB.Name = "tabSrcDB";
      this.tabSrcDB.Padding = new System.Windows.Forms.Padding(3);
      this.tabSrcDB.Size = new System.Drawing.Size(699, 318);
      this.tabSrcDB.TabIndex = 0;
      this.tabSrcDB.Text = "Source Database";
      // 
      // panelSID
      // 
      this.panelSID.Controls.Add(this.rdoService);
      this.panelSID.Controls.Add(this.rdoSID);
      this.panelSID.Location = new System.Drawing.Point(492, 86);
      this.panelSID.Name = "panelSID";
      this.panelSID.Size = new System.Drawing.Size(200, 32);
      this.panelSID.TabIndex = 72;
      this.panelSID.Visible = false;
      // 
      // rdoService
      // 
      this.rdoService.AutoSize = true;
      this.rdoService.Location = new System.Drawing.Point(9, 5);
      this.rdoService.Name = "rdoService";
      this.rdoService.Size = new System.Drawing.Size(125, 24);
      this.rdoService.TabIndex = 70;
      this.rdoService.Text = "Service Name";
      this.rdoService.UseVisualStyleBackColor = true;
      // 
      // rdoSID
      // 
      this.rdoSID.AutoSize = true;
      this.rdoSID.Checked = true;
      this.rdoSID.Location = new System.Drawing.Point(137, 6);
      this.rdoSID.Name = "rdoSID";
      this.rdoSID.Size = new System.Drawing.Size(55, 24);
      this.rdoSID.TabIndex = 71;
      this.rdoSID.TabStop = true;
      this.rdoSID.Text = "SID";
      this.rdoSID.UseVisualStyleBackColor = true;
      // 
      // btnGoDest
      // 
      this.btnGoDest.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnGoDest.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnGoDest.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnGoDest.Location = new System.Drawing.Point(506, 264);
      this.btnGoDest.Name = "btnGoDest";
      this.btnGoDest.Size = new System.Drawing.Size(135, 32);
      this.btnGoDest.TabIndex = 69;
      this.btnGoDest.Text = "Next ->";
      this.btnGoDest.UseVisualStyleBackColor = false;
      this.btnGoDest.Click += new System.EventHandler(this.btnGoDest_Click);
      // 
      // tabDestDB
      // 
      this.tabDestDB.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.tabDestDB.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.tabDestDB.Controls.Add(this.panelSID_Dest);
      this.tabDestDB.Controls.Add(this.btnBackToSrc);
      this.tabDestDB.Controls.Add(this.btnProjects);
      this.tabDestDB.Controls.Add(this.lblDestDatabase);
      this.tabDestDB.Controls.Add(this.btnDestTest);
      this.tabDestDB.Controls.Add(this.txtDestPort);
      this.tabDestDB.Controls.Add(this.label1);
      this.tabDestDB.Controls.Add(this.label5);
      this.tabDestDB.Controls.Add(this.chkDestUseWindowsAuth);
      this.tabDestDB.Controls.Add(this.cboDestDBType);
      this.tabDestDB.Controls.Add(this.label7);
      this.tabDestDB.Controls.Add(this.txtDestPassword);
      this.tabDestDB.Controls.Add(this.txtDestUser);
      this.tabDestDB.Controls.Add(this.txtDestDatabase);
      this.tabDestDB.Controls.Add(this.cbDestInstance);
      this.tabDestDB.Controls.Add(this.txtDestHostname);
      this.tabDestDB.Controls.Add(this.label8);
      this.tabDestDB.Controls.Add(this.label9);
      this.tabDestDB.Controls.Add(this.label12);
      this.tabDestDB.Controls.Add(this.lblDestInstance);
      this.tabDestDB.Location = new System.Drawing.Point(4, 29);
      this.tabDestDB.Name = "tabDestDB";
      this.tabDestDB.Size = new System.Drawing.Size(699, 318);
      this.tabDestDB.TabIndex = 3;
      this.tabDestDB.Text = "Destination Database";
      // 
      // panelSID_Dest
      // 
      this.panelSID_Dest.Controls.Add(this.rdoService_dest);
      this.panelSID_Dest.Controls.Add(this.rdoSID_dest);
      this.panelSID_Dest.Location = new System.Drawing.Point(490, 99);
      this.panelSID_Dest.Name = "panelSID_Dest";
      this.panelSID_Dest.Size = new System.Drawing.Size(200, 32);
      this.panelSID_Dest.TabIndex = 73;
      this.panelSID_Dest.Visible = false;
      // 
      // rdoService_dest
      // 
      this.rdoService_dest.AutoSize = true;
      this.rdoService_dest.Location = new System.Drawing.Point(9, 5);
      this.rdoService_dest.Name = "rdoService_dest";
      this.rdoService_dest.Size = new System.Drawing.Size(125, 24);
      this.rdoService_dest.TabIndex = 70;
      this.rdoService_dest.Text = "Service Name";
      this.rdoService_dest.UseVisualStyleBackColor = true;
      // 
      // rdoSID_dest
      // 
      this.rdoSID_dest.AutoSize = true;
      this.rdoSID_dest.Checked = true;
      this.rdoSID_dest.Location = new System.Drawing.Point(137, 6);
      this.rdoSID_dest.Name = "rdoSID_dest";
      this.rdoSID_dest.Size = new System.Drawing.Size(55, 24);
      this.rdoSID_dest.TabIndex = 71;
      this.rdoSID_dest.TabStop = true;
      this.rdoSID_dest.Text = "SID";
      this.rdoSID_dest.UseVisualStyleBackColor = true;
      // 
      // btnBackToSrc
      // 
      this.btnBackToSrc.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnBackToSrc.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnBackToSrc.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnBackToSrc.Location = new System.Drawing.Point(8, 271);
      this.btnBackToSrc.Name = "btnBackToSrc";
      this.btnBackToSrc.Size = new System.Drawing.Size(135, 32);
      this.btnBackToSrc.TabIndex = 69;
      this.btnBackToSrc.Text = "<- Back";
      this.btnBackToSrc.UseVisualStyleBackColor = false;
      this.btnBackToSrc.Click += new System.EventHandler(this.btnBackToSrc_Click);
      // 
      // btnProjects
      // 
      this.btnProjects.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnProjects.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnProjects.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnProjects.Location = new System.Drawing.Point(510, 269);
      this.btnProjects.Name = "btnProjects";
      this.btnProjects.Size = new System.Drawing.Size(135, 32);
      this.btnProjects.TabIndex = 68;
      this.btnProjects.Text = "Next ->";
      this.btnProjects.UseVisualStyleBackColor = false;
      this.btnProjects.Click += new System.EventHandler(this.btnProjects_Click);
      // 
      // lblDestDatabase
      // 
      this.lblDestDatabase.AutoSize = true;
      this.lblDestDatabase.Location = new System.Drawing.Point(50, 153);
      this.lblDestDatabase.Name = "lblDestDatabase";
      this.lblDestDatabase.Size = new System.Drawing.Size(129, 20);
      this.lblDestDatabase.TabIndex = 55;
      this.lblDestDatabase.Text = "Database Name:";
      // 
      // btnDestTest
      // 
      this.btnDestTest.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnDestTest.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnDestTest.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnDestTest.Location = new System.Drawing.Point(214, 271);
      this.btnDestTest.Name = "btnDestTest";
      this.btnDestTest.Size = new System.Drawing.Size(233, 32);
      this.btnDestTest.TabIndex = 64;
      this.btnDestTest.Text = "Test Destination Connection";
      this.btnDestTest.UseVisualStyleBackColor = false;
      this.btnDestTest.Click += new System.EventHandler(this.btnDestTest_Click);
      // 
      // txtDestPort
      // 
      this.txtDestPort.Location = new System.Drawing.Point(272, 129);
      this.txtDestPort.Name = "txtDestPort";
      this.txtDestPort.Size = new System.Drawing.Size(100, 26);
      this.txtDestPort.TabIndex = 67;
      this.txtDestPort.Text = "1433";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.label1.Location = new System.Drawing.Point(14, 16);
      this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(291, 20);
      this.label1.TabIndex = 51;
      this.label1.Text = "Destination Database for Projects: ";
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(50, 125);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(102, 20);
      this.label5.TabIndex = 66;
      this.label5.Text = "Port Number:";
      // 
      // chkDestUseWindowsAuth
      // 
      this.chkDestUseWindowsAuth.AutoSize = true;
      this.chkDestUseWindowsAuth.Location = new System.Drawing.Point(84, 241);
      this.chkDestUseWindowsAuth.Name = "chkDestUseWindowsAuth";
      this.chkDestUseWindowsAuth.Size = new System.Drawing.Size(421, 24);
      this.chkDestUseWindowsAuth.TabIndex = 65;
      this.chkDestUseWindowsAuth.Text = "Use Windows Authentication (SQL Server 2005 or later)";
      this.chkDestUseWindowsAuth.UseVisualStyleBackColor = true;
      // 
      // cboDestDBType
      // 
      this.cboDestDBType.FormattingEnabled = true;
      this.cboDestDBType.Items.AddRange(new object[] {
            "MS SQL Server",
            "Oracle",
            "SQLite"});
      this.cboDestDBType.Location = new System.Drawing.Point(272, 43);
      this.cboDestDBType.Name = "cboDestDBType";
      this.cboDestDBType.Size = new System.Drawing.Size(233, 28);
      this.cboDestDBType.TabIndex = 52;
      this.cboDestDBType.Text = "MS SQL Server";
      this.cboDestDBType.SelectedIndexChanged += new System.EventHandler(this.cboDestDBType_SelectedIndexChanged);
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
      this.label7.Location = new System.Drawing.Point(50, 50);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(195, 20);
      this.label7.TabIndex = 63;
      this.label7.Text = "Drarotro Database Type:";
      // 
      // txtDestPassword
      // 
      this.txtDestPassword.Location = new System.Drawing.Point(271, 213);
      this.txtDestPassword.MaxLength = 20;
      this.txtDestPassword.Name = "txtDestPassword";
      this.txtDestPassword.PasswordChar = '*';
      this.txtDestPassword.Size = new System.Drawing.Size(234, 26);
      this.txtDestPassword.TabIndex = 62;
      // 
      // txtDestUser
      // 
      this.txtDestUser.Location = new System.Drawing.Point(272, 184);
      this.txtDestUser.MaxLength = 100;
      this.txtDestUser.Name = "txtDestUser";
      this.txtDestUser.Size = new System.Drawing.Size(233, 26);
      this.txtDestUser.TabIndex = 61;
      this.txtDestUser.Text = "sa";
      // 
      // txtDestDatabase
      // 
      this.txtDestDatabase.Location = new System.Drawing.Point(272, 157);
      this.txtDestDatabase.MaxLength = 100;
      this.txtDestDatabase.Name = "txtDestDatabase";
      this.txtDestDatabase.Size = new System.Drawing.Size(233, 26);
      this.txtDestDatabase.TabIndex = 60;
      this.txtDestDatabase.Text = "PMDB";
      // 
      // cbDestInstance
      // 
      this.cbDestInstance.FormattingEnabled = true;
      this.cbDestInstance.Items.AddRange(new object[] {
            "Drarotro",
            "SQLExpress",
            "MSSQLServer"});
      this.cbDestInstance.Location = new System.Drawing.Point(272, 100);
      this.cbDestInstance.Name = "cbDestInstance";
      this.cbDestInstance.Size = new System.Drawing.Size(214, 28);
      this.cbDestInstance.TabIndex = 59;
      this.cbDestInstance.Text = "MSSQLServer";
      // 
      // txtDestHostname
      // 
      this.txtDestHostname.Location = new System.Drawing.Point(272, 74);
      this.txtDestHostname.MaxLength = 100;
      this.txtDestHostname.Name = "txtDestHostname";
      this.txtDestHostname.Size = new System.Drawing.Size(233, 26);
      this.txtDestHostname.TabIndex = 58;
      this.txtDestHostname.Text = "localhost";
      // 
      // label8
      // 
      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(49, 210);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(82, 20);
      this.label8.TabIndex = 57;
      this.label8.Text = "Password:";
      // 
      // label9
      // 
      this.label9.AutoSize = true;
      this.label9.Location = new System.Drawing.Point(49, 181);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(121, 20);
      this.label9.TabIndex = 56;
      this.label9.Text = "DB  Login User:";
      // 
      // label12
      // 
      this.label12.AutoSize = true;
      this.label12.Location = new System.Drawing.Point(50, 76);
      this.label12.Name = "label12";
      this.label12.Size = new System.Drawing.Size(93, 20);
      this.label12.TabIndex = 53;
      this.label12.Text = "Host Name:";
      // 
      // lblDestInstance
      // 
      this.lblDestInstance.AutoSize = true;
      this.lblDestInstance.Location = new System.Drawing.Point(50, 100);
      this.lblDestInstance.Name = "lblDestInstance";
      this.lblDestInstance.Size = new System.Drawing.Size(189, 20);
      this.lblDestInstance.TabIndex = 54;
      this.lblDestInstance.Text = "MS SQL Server Instance:";
      // 
      // tabProjects
      // 
      this.tabProjects.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.tabProjects.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.tabProjects.Controls.Add(this.chkCopyBLs);
      this.tabProjects.Controls.Add(this.btnDeselectAll);
      this.tabProjects.Controls.Add(this.btnSelectAll);
      this.tabProjects.Controls.Add(this.btnBackToDest);
      this.tabProjects.Controls.Add(this.btnGoTransfer);
      this.tabProjects.Controls.Add(this.gridProjects);
      this.tabProjects.Controls.Add(this.label10);
      this.tabProjects.Location = new System.Drawing.Point(4, 29);
      this.tabProjects.Name = "tabProjects";
      this.tabProjects.Padding = new System.Windows.Forms.Padding(3);
      this.tabProjects.Size = new System.Drawing.Size(699, 318);
      this.tabProjects.TabIndex = 1;
      this.tabProjects.Text = "Projects";
      this.tabProjects.UseVisualStyleBackColor = true;
      // 
      // chkCopyBLs
      // 
      this.chkCopyBLs.AutoSize = true;
      this.chkCopyBLs.Location = new System.Drawing.Point(403, 286);
      this.chkCopyBLs.Name = "chkCopyBLs";
      this.chkCopyBLs.Size = new System.Drawing.Size(137, 24);
      this.chkCopyBLs.TabIndex = 73;
      this.chkCopyBLs.Text = "Copy Baselines";
      this.chkCopyBLs.UseVisualStyleBackColor = true;
      // 
      // btnDeselectAll
      // 
      this.btnDeselectAll.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnDeselectAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnDeselectAll.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnDeselectAll.Location = new System.Drawing.Point(276, 282);
      this.btnDeselectAll.Name = "btnDeselectAll";
      this.btnDeselectAll.Size = new System.Drawing.Size(103, 32);
      this.btnDeselectAll.TabIndex = 72;
      this.btnDeselectAll.Text = "Deselect All";
      this.btnDeselectAll.UseVisualStyleBackColor = false;
      this.btnDeselectAll.Click += new System.EventHandler(this.btnDeselectAll_Click);
      // 
      // btnSelectAll
      // 
      this.btnSelectAll.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnSelectAll.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnSelectAll.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnSelectAll.Location = new System.Drawing.Point(136, 282);
      this.btnSelectAll.Name = "btnSelectAll";
      this.btnSelectAll.Size = new System.Drawing.Size(135, 32);
      this.btnSelectAll.TabIndex = 71;
      this.btnSelectAll.Text = "Select All Projects";
      this.btnSelectAll.UseVisualStyleBackColor = false;
      this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
      // 
      // btnBackToDest
      // 
      this.btnBackToDest.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnBackToDest.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnBackToDest.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnBackToDest.Location = new System.Drawing.Point(10, 282);
      this.btnBackToDest.Name = "btnBackToDest";
      this.btnBackToDest.Size = new System.Drawing.Size(121, 32);
      this.btnBackToDest.TabIndex = 70;
      this.btnBackToDest.Text = "<- Back";
      this.btnBackToDest.UseVisualStyleBackColor = false;
      this.btnBackToDest.Click += new System.EventHandler(this.btnBackToDest_Click);
      // 
      // btnGoTransfer
      // 
      this.btnGoTransfer.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnGoTransfer.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnGoTransfer.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnGoTransfer.Location = new System.Drawing.Point(582, 281);
      this.btnGoTransfer.Name = "btnGoTransfer";
      this.btnGoTransfer.Size = new System.Drawing.Size(112, 32);
      this.btnGoTransfer.TabIndex = 69;
      this.btnGoTransfer.Text = "Next ->";
      this.btnGoTransfer.UseVisualStyleBackColor = false;
      this.btnGoTransfer.Click += new System.EventHandler(this.btnGoTransfer_Click);
      // 
      // gridProjects
      // 
      this.gridProjects.AllowUserToAddRows = false;
      this.gridProjects.AllowUserToDeleteRows = false;
      this.gridProjects.BackgroundColor = System.Drawing.Color.Wheat;
      this.gridProjects.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.gridProjects.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.gridProjects.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ProjectId,
            this.ProjectShortName,
            this.ProjectName});
      this.gridProjects.GridColor = System.Drawing.Color.DarkGreen;
      this.gridProjects.Location = new System.Drawing.Point(10, 35);
      this.gridProjects.Name = "gridProjects";
      this.gridProjects.Size = new System.Drawing.Size(684, 244);
      this.gridProjects.TabIndex = 31;
      this.gridProjects.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridProjects_CellValueChanged);
      this.gridProjects.CurrentCellDirtyStateChanged += new System.EventHandler(this.gridProjects_CurrentCellDirtyStateChanged);
      // 
      // ProjectId
      // 
      this.ProjectId.FalseValue = "False";
      this.ProjectId.HeaderText = "Copy?";
      this.ProjectId.MinimumWidth = 50;
      this.ProjectId.Name = "ProjectId";
      this.ProjectId.TrueValue = "True";
      // 
      // ProjectShortName
      // 
      this.ProjectShortName.HeaderText = "Project Short Name";
      this.ProjectShortName.MaxInputLength = 50;
      this.ProjectShortName.MinimumWidth = 200;
      this.ProjectShortName.Name = "ProjectShortName";
      this.ProjectShortName.ReadOnly = true;
      this.ProjectShortName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.ProjectShortName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      this.ProjectShortName.Width = 200;
      // 
      // ProjectName
      // 
      this.ProjectName.HeaderText = "Project Name";
      this.ProjectName.MaxInputLength = 120;
      this.ProjectName.MinimumWidth = 220;
      this.ProjectName.Name = "ProjectName";
      this.ProjectName.ReadOnly = true;
      this.ProjectName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.ProjectName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      this.ProjectName.Width = 300;
      // 
      // label10
      // 
      this.label10.AutoSize = true;
      this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
      this.label10.Location = new System.Drawing.Point(6, 12);
      this.label10.Name = "label10";
      this.label10.Size = new System.Drawing.Size(243, 20);
      this.label10.TabIndex = 30;
      this.label10.Text = "Select Drarotro projects to copy";
      // 
      // tabEPS
      // 
      this.tabEPS.BackColor = System.Drawing.Color.FromArgb(210, 255, 230);
      this.tabEPS.Controls.Add(this.btnCopyEPS);
      this.tabEPS.Controls.Add(this.label11);
      this.tabEPS.Controls.Add(this.treeEPS);
      this.tabEPS.Controls.Add(this.btnBackToProjects);
      this.tabEPS.Controls.Add(this.btnToTransfer);
      this.tabEPS.Location = new System.Drawing.Point(4, 29);
      this.tabEPS.Name = "tabEPS";
      this.tabEPS.Size = new System.Drawing.Size(699, 318);
      this.tabEPS.TabIndex = 4;
      this.tabEPS.Text = "EPS";
      this.tabEPS.UseVisualStyleBackColor = true;
      // 
      // btnCopyEPS
      // 
      this.btnCopyEPS.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnCopyEPS.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnCopyEPS.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnCopyEPS.Location = new System.Drawing.Point(190, 283);
      this.btnCopyEPS.Name = "btnCopyEPS";
      this.btnCopyEPS.Size = new System.Drawing.Size(245, 32);
      this.btnCopyEPS.TabIndex = 75;
      this.btnCopyEPS.Text = "Copy EPS from the source";
      this.btnCopyEPS.UseVisualStyleBackColor = false;
      this.btnCopyEPS.Click += new System.EventHandler(this.btnCopyEPS_Click);
      // 
      // label11
      // 
      this.label11.AutoSize = true;
      this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.label11.Location = new System.Drawing.Point(9, 9);
      this.label11.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.label11.Name = "label11";
      this.label11.Size = new System.Drawing.Size(227, 20);
      this.label11.TabIndex = 74;
      this.label11.Text = "Select an EPS for Projects:";
      // 
      // treeEPS
      // 
      this.treeEPS.BackColor = System.Drawing.Color.FromArgb(210, 255, 230);
      this.treeEPS.CheckBoxes = true;
      this.treeEPS.Location = new System.Drawing.Point(11, 37);
      this.treeEPS.Name = "treeEPS";
      this.treeEPS.Size = new System.Drawing.Size(638, 239);
      this.treeEPS.TabIndex = 73;
      // 
      // btnBackToProjects
      // 
      this.btnBackToProjects.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnBackToProjects.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnBackToProjects.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnBackToProjects.Location = new System.Drawing.Point(11, 283);
      this.btnBackToProjects.Name = "btnBackToProjects";
      this.btnBackToProjects.Size = new System.Drawing.Size(135, 32);
      this.btnBackToProjects.TabIndex = 72;
      this.btnBackToProjects.Text = "<- Back";
      this.btnBackToProjects.UseVisualStyleBackColor = false;
      this.btnBackToProjects.Click += new System.EventHandler(this.btnBackToProjects_Click);
      // 
      // btnToTransfer
      // 
      this.btnToTransfer.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnToTransfer.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnToTransfer.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnToTransfer.Location = new System.Drawing.Point(514, 282);
      this.btnToTransfer.Name = "btnToTransfer";
      this.btnToTransfer.Size = new System.Drawing.Size(135, 32);
      this.btnToTransfer.TabIndex = 71;
      this.btnToTransfer.Text = "Next ->";
      this.btnToTransfer.UseVisualStyleBackColor = false;
      this.btnToTransfer.Click += new System.EventHandler(this.btnToTransfer_Click);
      // 
      // tabTransfer
      // 
      this.tabTransfer.BackColor = System.Drawing.Color.LemonChiffon;
      this.tabTransfer.Controls.Add(this.txtMesg);
      this.tabTransfer.Controls.Add(this.btnDone);
      this.tabTransfer.Controls.Add(this.btnBackToEPS);
      this.tabTransfer.Controls.Add(this.btnStartCopy);
      this.tabTransfer.Location = new System.Drawing.Point(4, 29);
      this.tabTransfer.Name = "tabTransfer";
      this.tabTransfer.Size = new System.Drawing.Size(699, 318);
      this.tabTransfer.TabIndex = 2;
      this.tabTransfer.Text = "Copy Projects";
      // 
      // txtMesg
      // 
      this.txtMesg.Location = new System.Drawing.Point(15, 27);
      this.txtMesg.Multiline = true;
      this.txtMesg.Name = "txtMesg";
      this.txtMesg.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.txtMesg.Size = new System.Drawing.Size(639, 250);
      this.txtMesg.TabIndex = 76;
      // 
      // btnDone
      // 
      this.btnDone.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnDone.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnDone.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnDone.Location = new System.Drawing.Point(509, 283);
      this.btnDone.Name = "btnDone";
      this.btnDone.Size = new System.Drawing.Size(135, 32);
      this.btnDone.TabIndex = 75;
      this.btnDone.Text = "Finish";
      this.btnDone.UseVisualStyleBackColor = false;
      this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
      // 
      // btnBackToEPS
      // 
      this.btnBackToEPS.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnBackToEPS.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnBackToEPS.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnBackToEPS.Location = new System.Drawing.Point(15, 283);
      this.btnBackToEPS.Name = "btnBackToEPS";
      this.btnBackToEPS.Size = new System.Drawing.Size(135, 32);
      this.btnBackToEPS.TabIndex = 74;
      this.btnBackToEPS.Text = "<- Back";
      this.btnBackToEPS.UseVisualStyleBackColor = false;
      this.btnBackToEPS.Click += new System.EventHandler(this.btnBackToEPS_Click);
      // 
      // btnStartCopy
      // 
      this.btnStartCopy.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnStartCopy.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnStartCopy.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnStartCopy.Location = new System.Drawing.Point(228, 283);
      this.btnStartCopy.Name = "btnStartCopy";
      this.btnStartCopy.Size = new System.Drawing.Size(161, 32);
      this.btnStartCopy.TabIndex = 73;
      this.btnStartCopy.Text = "Start Project Copy";
      this.btnStartCopy.UseVisualStyleBackColor = false;
      this.btnStartCopy.Click += new System.EventHandler(this.btnStartCopy_Click);
      // 
      // tabProjCodes
      // 
      this.tabProjCodes.Controls.Add(this.txtMesg1);
      this.tabProjCodes.Controls.Add(this.btnFinish1);
      this.tabProjCodes.Controls.Add(this.btnBack1);
      this.tabProjCodes.Controls.Add(this.btnProjCodes);
      this.tabProjCodes.Location = new System.Drawing.Point(4, 29);
      this.tabProjCodes.Name = "tabProjCodes";
      this.tabProjCodes.Size = new System.Drawing.Size(699, 318);
      this.tabProjCodes.TabIndex = 5;
      this.tabProjCodes.Text = "Project Codes";
      this.tabProjCodes.UseVisualStyleBackColor = true;
      // 
      // txtMesg1
      // 
      this.txtMesg1.Location = new System.Drawing.Point(30, 15);
      this.txtMesg1.Multiline = true;
      this.txtMesg1.Name = "txtMesg1";
      this.txtMesg1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.txtMesg1.Size = new System.Drawing.Size(639, 250);
      this.txtMesg1.TabIndex = 80;
      // 
      // btnFinish1
      // 
      this.btnFinish1.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnFinish1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnFinish1.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnFinish1.Location = new System.Drawing.Point(524, 271);
      this.btnFinish1.Name = "btnFinish1";
      this.btnFinish1.Size = new System.Drawing.Size(135, 32);
      this.btnFinish1.TabIndex = 79;
      this.btnFinish1.Text = "Finish";
      this.btnFinish1.UseVisualStyleBackColor = false;
      this.btnFinish1.Click += new System.EventHandler(this.btnFinish1_Click);
      // 
      // btnBack1
      // 
      this.btnBack1.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnBack1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnBack1.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnBack1.Location = new System.Drawing.Point(30, 271);
      this.btnBack1.Name = "btnBack1";
      this.btnBack1.Size = new System.Drawing.Size(135, 32);
      this.btnBack1.TabIndex = 78;
      this.btnBack1.Text = "<- Back";
      this.btnBack1.UseVisualStyleBackColor = false;
      this.btnBack1.Click += new System.EventHandler(this.btnBack1_Click);
      // 
      // btnProjCodes
      // 
      this.btnProjCodes.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnProjCodes.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnProjCodes.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnProjCodes.Location = new System.Drawing.Point(243, 271);
      this.btnProjCodes.Name = "btnProjCodes";
      this.btnProjCodes.Size = new System.Drawing.Size(211, 32);
      this.btnProjCodes.TabIndex = 77;
      this.btnProjCodes.Text = "Start Project Codes Copy";
      this.btnProjCodes.UseVisualStyleBackColor = false;
      this.btnProjCodes.Click += new System.EventHandler(this.btnProjCodes_Click);
      // 
      // tabActvCodes
      // 
      this.tabActvCodes.Controls.Add(this.txtMesg2);
      this.tabActvCodes.Controls.Add(this.btnFinish2);
      this.tabActvCodes.Controls.Add(this.btnBack2);
      this.tabActvCodes.Controls.Add(this.btnCopyActvCodes);
      this.tabActvCodes.Location = new System.Drawing.Point(4, 29);
      this.tabActvCodes.Name = "tabActvCodes";
      this.tabActvCodes.Size = new System.Drawing.Size(699, 318);
      this.tabActvCodes.TabIndex = 6;
      this.tabActvCodes.Text = "Activity Codes";
      this.tabActvCodes.UseVisualStyleBackColor = true;
      // 
      // txtMesg2
      // 
      this.txtMesg2.Location = new System.Drawing.Point(30, 15);
      this.txtMesg2.Multiline = true;
      this.txtMesg2.Name = "txtMesg2";
      this.txtMesg2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.txtMesg2.Size = new System.Drawing.Size(639, 250);
      this.txtMesg2.TabIndex = 84;
      // 
      // btnFinish2
      // 
      this.btnFinish2.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnFinish2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnFinish2.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnFinish2.Location = new System.Drawing.Point(524, 271);
      this.btnFinish2.Name = "btnFinish2";
      this.btnFinish2.Size = new System.Drawing.Size(135, 32);
      this.btnFinish2.TabIndex = 83;
      this.btnFinish2.Text = "Finish";
      this.btnFinish2.UseVisualStyleBackColor = false;
      this.btnFinish2.Click += new System.EventHandler(this.btnFinish1_Click);
      // 
      // btnBack2
      // 
      this.btnBack2.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnBack2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnBack2.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnBack2.Location = new System.Drawing.Point(30, 271);
      this.btnBack2.Name = "btnBack2";
      this.btnBack2.Size = new System.Drawing.Size(135, 32);
      this.btnBack2.TabIndex = 82;
      this.btnBack2.Text = "<- Back";
      this.btnBack2.UseVisualStyleBackColor = false;
      this.btnBack2.Click += new System.EventHandler(this.btnBack1_Click);
      // 
      // btnCopyActvCodes
      // 
      this.btnCopyActvCodes.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnCopyActvCodes.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnCopyActvCodes.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnCopyActvCodes.Location = new System.Drawing.Point(243, 271);
      this.btnCopyActvCodes.Name = "btnCopyActvCodes";
      this.btnCopyActvCodes.Size = new System.Drawing.Size(211, 32);
      this.btnCopyActvCodes.TabIndex = 81;
      this.btnCopyActvCodes.Text = "Start Activity Codes Copy";
      this.btnCopyActvCodes.UseVisualStyleBackColor = false;
      this.btnCopyActvCodes.Click += new System.EventHandler(this.btnCopyActvCodes_Click);
      // 
      // tabUDF
      // 
      this.tabUDF.Controls.Add(this.txtMesg3);
      this.tabUDF.Controls.Add(this.btnFinish3);
      this.tabUDF.Controls.Add(this.btnBack3);
      this.tabUDF.Controls.Add(this.btnCopyUDFs);
      this.tabUDF.Location = new System.Drawing.Point(4, 29);
      this.tabUDF.Name = "tabUDF";
      this.tabUDF.Size = new System.Drawing.Size(699, 318);
      this.tabUDF.TabIndex = 7;
      this.tabUDF.Text = "UDFs";
      this.tabUDF.UseVisualStyleBackColor = true;
      // 
      // txtMesg3
      // 
      this.txtMesg3.Location = new System.Drawing.Point(30, 15);
      this.txtMesg3.Multiline = true;
      this.txtMesg3.Name = "txtMesg3";
      this.txtMesg3.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.txtMesg3.Size = new System.Drawing.Size(639, 250);
      this.txtMesg3.TabIndex = 88;
      // 
      // btnFinish3
      // 
      this.btnFinish3.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnFinish3.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnFinish3.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnFinish3.Location = new System.Drawing.Point(524, 271);
      this.btnFinish3.Name = "btnFinish3";
      this.btnFinish3.Size = new System.Drawing.Size(135, 32);
      this.btnFinish3.TabIndex = 87;
      this.btnFinish3.Text = "Finish";
      this.btnFinish3.UseVisualStyleBackColor = false;
      this.btnFinish3.Click += new System.EventHandler(this.btnFinish1_Click);
      // 
      // btnBack3
      // 
      this.btnBack3.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnBack3.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnBack3.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnBack3.Location = new System.Drawing.Point(30, 271);
      this.btnBack3.Name = "btnBack3";
      this.btnBack3.Size = new System.Drawing.Size(135, 32);
      this.btnBack3.TabIndex = 86;
      this.btnBack3.Text = "<- Back";
      this.btnBack3.UseVisualStyleBackColor = false;
      this.btnBack3.Click += new System.EventHandler(this.btnBack1_Click);
      // 
      // btnCopyUDFs
      // 
      this.btnCopyUDFs.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnCopyUDFs.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnCopyUDFs.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnCopyUDFs.Location = new System.Drawing.Point(243, 271);
      this.btnCopyUDFs.Name = "btnCopyUDFs";
      this.btnCopyUDFs.Size = new System.Drawing.Size(211, 32);
      this.btnCopyUDFs.TabIndex = 85;
      this.btnCopyUDFs.Text = "Start UDFs Copy";
      this.btnCopyUDFs.UseVisualStyleBackColor = false;
      this.btnCopyUDFs.Click += new System.EventHandler(this.btnCopyUDFs_Click);
      // 
      // tabCostAccts
      // 
      this.tabCostAccts.Controls.Add(this.txtMesg4);
      this.tabCostAccts.Controls.Add(this.btnFinish4);
      this.tabCostAccts.Controls.Add(this.btnBack4);
      this.tabCostAccts.Controls.Add(this.btnCopyCostAccts);
      this.tabCostAccts.Location = new System.Drawing.Point(4, 29);
      this.tabCostAccts.Name = "tabCostAccts";
      this.tabCostAccts.Size = new System.Drawing.Size(699, 318);
      this.tabCostAccts.TabIndex = 8;
      this.tabCostAccts.Text = "Cost Accounts";
      this.tabCostAccts.UseVisualStyleBackColor = true;
      // 
      // txtMesg4
      // 
      this.txtMesg4.Location = new System.Drawing.Point(30, 15);
      this.txtMesg4.Multiline = true;
      this.txtMesg4.Name = "txtMesg4";
      this.txtMesg4.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.txtMesg4.Size = new System.Drawing.Size(639, 250);
      this.txtMesg4.TabIndex = 92;
      // 
      // btnFinish4
      // 
      this.btnFinish4.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnFinish4.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnFinish4.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnFinish4.Location = new System.Drawing.Point(524, 271);
      this.btnFinish4.Name = "btnFinish4";
      this.btnFinish4.Size = new System.Drawing.Size(135, 32);
      this.btnFinish4.TabIndex = 91;
      this.btnFinish4.Text = "Finish";
      this.btnFinish4.UseVisualStyleBackColor = false;
      this.btnFinish4.Click += new System.EventHandler(this.btnFinish1_Click);
      // 
      // btnBack4
      // 
      this.btnBack4.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnBack4.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnBack4.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnBack4.Location = new System.Drawing.Point(30, 271);
      this.btnBack4.Name = "btnBack4";
      this.btnBack4.Size = new System.Drawing.Size(135, 32);
      this.btnBack4.TabIndex = 90;
      this.btnBack4.Text = "<- Back";
      this.btnBack4.UseVisualStyleBackColor = false;
      this.btnBack4.Click += new System.EventHandler(this.btnBack1_Click);
      // 
      // btnCopyCostAccts
      // 
      this.btnCopyCostAccts.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnCopyCostAccts.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnCopyCostAccts.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnCopyCostAccts.Location = new System.Drawing.Point(243, 271);
      this.btnCopyCostAccts.Name = "btnCopyCostAccts";
      this.btnCopyCostAccts.Size = new System.Drawing.Size(211, 32);
      this.btnCopyCostAccts.TabIndex = 89;
      this.btnCopyCostAccts.Text = "Start Cost Accounts Copy";
      this.btnCopyCostAccts.UseVisualStyleBackColor = false;
      this.btnCopyCostAccts.Click += new System.EventHandler(this.btnCopyCostAccts_Click);
      // 
      // tabRsrcCodes
      // 
      this.tabRsrcCodes.Controls.Add(this.txtMesg5);
      this.tabRsrcCodes.Controls.Add(this.btnFinish5);
      this.tabRsrcCodes.Controls.Add(this.btnBack5);
      this.tabRsrcCodes.Controls.Add(this.btnCopyRsrcCodes);
      this.tabRsrcCodes.Location = new System.Drawing.Point(4, 29);
      this.tabRsrcCodes.Name = "tabRsrcCodes";
      this.tabRsrcCodes.Size = new System.Drawing.Size(699, 318);
      this.tabRsrcCodes.TabIndex = 9;
      this.tabRsrcCodes.Text = "Resource Codes";
      this.tabRsrcCodes.UseVisualStyleBackColor = true;
      // 
      // txtMesg5
      // 
      this.txtMesg5.Location = new System.Drawing.Point(30, 15);
      this.txtMesg5.Multiline = true;
      this.txtMesg5.Name = "txtMesg5";
      this.txtMesg5.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.txtMesg5.Size = new System.Drawing.Size(639, 250);
      this.txtMesg5.TabIndex = 96;
      // 
      // btnFinish5
      // 
      this.btnFinish5.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnFinish5.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnFinish5.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnFinish5.Location = new System.Drawing.Point(524, 271);
      this.btnFinish5.Name = "btnFinish5";
      this.btnFinish5.Size = new System.Drawing.Size(135, 32);
      this.btnFinish5.TabIndex = 95;
      this.btnFinish5.Text = "Finish";
      this.btnFinish5.UseVisualStyleBackColor = false;
      this.btnFinish5.Click += new System.EventHandler(this.btnFinish1_Click);
      // 
      // btnBack5
      // 
      this.btnBack5.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnBack5.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnBack5.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnBack5.Location = new System.Drawing.Point(30, 271);
      this.btnBack5.Name = "btnBack5";
      this.btnBack5.Size = new System.Drawing.Size(135, 32);
      this.btnBack5.TabIndex = 94;
      this.btnBack5.Text = "<- Back";
      this.btnBack5.UseVisualStyleBackColor = false;
      this.btnBack5.Click += new System.EventHandler(this.btnBack1_Click);
      // 
      // btnCopyRsrcCodes
      // 
      this.btnCopyRsrcCodes.BackColor = System.Drawing.Color.PaleGoldenrod;
      this.btnCopyRsrcCodes.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
      this.btnCopyRsrcCodes.ForeColor = System.Drawing.Color.OrangeRed;
      this.btnCopyRsrcCodes.Location = new System.Drawing.Point(243, 271);
      this.btnCopyRsrcCodes.Name = "btnCopyRsrcCodes";
      this.btnCopyRsrcCodes.Size = new System.Drawing.Size(211, 32);
      this.btnCopyRsrcCodes.TabIndex = 93;
      this.btnCopyRsrcCodes.Text = "Start Resource Codes Copy";
      this.btnCopyRsrcCodes.UseVisualStyleBackColor = false;
      this.btnCopyRsrcCodes.Click += new System.EventHandler(this.btnCopyRsrcCodes_Click);
      // 
      // FrmCopyProjects
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(725, 367);
      this.Controls.Add(this.tabSteps);
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
      this.Margin = new System.Windows.Forms.Padding(4);
      this.Name = "FrmCopyProjects";
      this.Text = "Copy Projects";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmCopyProjects_FormClosing);
      this.Load += new System.EventHandler(this.FrmCopyProjects_Load);
      this.tabSteps.ResumeLayout(false);
      this.tabSrcDB.ResumeLayout(false);
      this.tabSrcDB.PerformLayout();
      this.panelSID.ResumeLayout(false);
      this.panelSID.PerformLayout();
      this.tabDestDB.ResumeLayout(false);
      this.tabDestDB.PerformLayout();
      this.panelSID_Dest.ResumeLayout(false);
      this.panelSID_Dest.PerformLayout();
      this.tabProjects.ResumeLayout(false);
      this.tabProjects.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.gridProjects)).EndInit();
      this.tabEPS.ResumeLayout(false);
      this.tabEPS.PerformLayout();
      this.tabTransfer.ResumeLayout(false);
      this.tabTransfer.PerformLayout();
      this.tabProjCodes.ResumeLayout(false);
      this.tabProjCodes.PerformLayout();
      this.tabActvCodes.ResumeLayout(false);
      this.tabActvCodes.PerformLayout();
      this.tabUDF.ResumeLayout(false);
      this.tabUDF.PerformLayout();
      this.tabCostAccts.ResumeLayout(false);
      this.tabCostAccts.PerformLayout();
      this.tabRsrcCodes.ResumeLayout(false);
      this.tabRsrcCodes.PerformLayout();
      this.ResumeLayout(false);
    }

    private void hideOrShowTab()
    {
      // Targets other than "project" remove the project copy pages and keep only the code page
      // that matches the target. An unknown target keeps all five code pages.
      if (!target.Equals("project"))
      {
        tabSteps.TabPages.RemoveByKey("tabProjects");
        tabSteps.TabPages.RemoveByKey("tabEPS");
        tabSteps.TabPages.RemoveByKey("tabTransfer");
        // tabRsrcCodes stays only for the "rsrcCodes" target, so the branches below never remove
        // it themselves.
        if (!target.Equals("rsrcCodes")) tabSteps.TabPages.RemoveByKey("tabRsrcCodes");
        if (target.Equals("projCodes"))
        {
          tabSteps.TabPages.RemoveByKey("tabActvCodes");
          tabSteps.TabPages.RemoveByKey("tabUDF");
          tabSteps.TabPages.RemoveByKey("tabCostAccts");
        }
        else if (target.Equals("actvCodes"))
        {
          tabSteps.TabPages.RemoveByKey("tabProjCodes");
          tabSteps.TabPages.RemoveByKey("tabUDF");
          tabSteps.TabPages.RemoveByKey("tabCostAccts");
        }
        else if (target.Equals("UDFs"))
        {
          tabSteps.TabPages.RemoveByKey("tabActvCodes");
          tabSteps.TabPages.RemoveByKey("tabProjCodes");
          tabSteps.TabPages.RemoveByKey("tabCostAccts");
        }
        else if (target.Equals("CostAccts"))
        {
          tabSteps.TabPages.RemoveByKey("tabActvCodes");
          tabSteps.TabPages.RemoveByKey("tabProjCodes");
          tabSteps.TabPages.RemoveByKey("tabUDF");
        }
        else if (target.Equals("rsrcCodes"))
        {
          tabSteps.TabPages.RemoveByKey("tabActvCodes");
          tabSteps.TabPages.RemoveByKey("tabProjCodes");
          tabSteps.TabPages.RemoveByKey("tabUDF");
          tabSteps.TabPages.RemoveByKey("tabCostAccts");
        }
      }
      else
      {
        // The "project" target keeps five pages: source, destination, projects, EPS and copy.
        tabSteps.TabPages.RemoveByKey("tabProjCodes");
        tabSteps.TabPages.RemoveByKey("tabActvCodes");
        tabSteps.TabPages.RemoveByKey("tabUDF");
        tabSteps.TabPages.RemoveByKey("tabCostAccts");
        tabSteps.TabPages.RemoveByKey("tabRsrcCodes");
      }
    }

    private void FrmCopyProjects_Load(object sender, EventArgs e)
    {
      // These maps must exist before any copy step runs. calendarMap and obsIdMap are created by
      // the first Start Copy run, and wbsMap by transferProjWBS.
      settings = new Settings_Util();
      calendars = new Dictionary<int, int>();
      rsrcMap = new Dictionary<int, int>();
      epsIdMap = new Dictionary<int, int>();
      projIdMap = new Dictionary<int, int>();
      // Only Oracle is recognized from the saved database type. Anything else, including SQLite,
      // starts the source page as MS SQL Server.
      cboDBType.Text = (settings.getSetting("database_type").ToLower().Equals("Oracle", StringComparison.CurrentCultureIgnoreCase) ? "Oracle" : "MS SQL Server");
      // The type defaults are applied first, so the saved instance, database, user and password
      // below overwrite them.
      setDatabaseParameters();
      cbInstance.Text = settings.getSetting("instance");
      // A saved instance can carry a "|SID" suffix that marks the Oracle SID form. The suffix is
      // cut off and the SID radio button is checked, so "XE|SID" shows as "XE".
      if (cbInstance.Text.EndsWith("|SID"))
      {
        cbInstance.Text = (cbInstance.Text.EndsWith("|SID") ? cbInstance.Text.Substring(0, cbInstance.Text.IndexOf('|')) : cbInstance.Text);
        rdoSID.Checked = true;
      }
      // Shows the SID/Service choice for Oracle; setDatabaseParameters has already done the same.
      if (settings.getSetting("database_type").ToLower().Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) panelSID.Visible = true;
      txtDatabase.Text = settings.getSetting("database");
      txtUser.Text = settings.getSetting("user");
      txtPassword.Text = settings.getSetting("password");
    }

    /// <summary>
    /// Loads lazily: the project grid and the EPS tree are filled only when their page is shown
    /// while still empty, so coming back keeps the user's checks. SelectTab calls from the Next
    /// buttons also raise this event.
    /// </summary>
    private void tabSteps_Selected(object sender, TabControlEventArgs e)
    {
      switch (e.TabPage.Name)
      {
        case "tabProjects":
          if (gridProjects.Rows.Count < 1) loadProjects();
          break;
        case "tabEPS":
          if (treeEPS.Nodes.Count < 1) loadEPS();
          break;
      }
      lastTabName = e.TabPage.Name;
    }

    /// <summary>
    /// Adapts the source page labels and default values to the chosen type. Oracle uses port 1521
    /// and a schema. SQLite blanks port, instance, user and password and suggests a database file.
    /// SQL Server restores its instance list and always resets port and password. Oracle disables
    /// Windows authentication and SQL Server enables it; SQLite leaves it as it was.
    /// </summary>
    private void setDatabaseParameters()
    {
      if (cboDBType.Text.ToLower().Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
      {
        lblInstance.Text = "Oracle Instance:";
        lblDatabase.Text = "Schema:";
        txtPort.Text = "1521";
        // "ADM" in the name tells Oracle-style values from SQL Server ones. Switching from SQL
        // Server with "PMDB" to Oracle replaces instance, schema and login, while a name like
        // "ADMUSER" is kept. Switching back, "ADMUSER" contains "ADM", so the SQL Server defaults
        // return.
        if (!txtDatabase.Text.ToUpper().Contains("ADM"))
        {
          cbInstance.Text = "XE";
          cbInstance.Items.Clear();
          txtDatabase.Text = "ADMUSER";
          txtUser.Text = "admuser";
          txtPassword.Text = "admuser";
        }
        chkUseWindowsAuth.Enabled = false;
        if (cbInstance.Text.EndsWith("|SID"))
        {
          cbInstance.Text = cbInstance.Text.Substring(0, cbInstance.Text.IndexOf('|'));
          rdoSID.Checked = true;
        }
        panelSID.Visible = true;
      }
      else if (cboDBType.Text.ToLower().Equals("sqlite"))
      {
        lblInstance.Text = "SQLite Instance:";
        lblDatabase.Text = "Database Name:";
        txtPort.Text = "";
        cbInstance.Text = "";
        cbInstance.Items.Clear();
        txtDatabase.Text = "PPMDBSQLite.db";
        txtUser.Text = "";
        txtPassword.Text = "";
        panelSID.Visible = false;
      }
      else
      {
        lblInstance.Text = "MS SQL Server Instance:";
        lblDatabase.Text = "Database Name:";
        if (txtDatabase.Text.ToUpper().Contains("ADM"))
        {
          cbInstance.Text = "MSSQLServer";
          txtDatabase.Text = "PMDB";
          txtUser.Text = "sa";
        }
        // The Oracle and SQLite branches clear the instance list, so it is refilled here on the
        // way back.
        if (cbInstance.Items.Count < 1)
        {
          cbInstance.Items.Add("Drarotro");
          cbInstance.Items.Add("SQLExpress");
          cbInstance.Items.Add("MSSQLServer");
        }
        txtPort.Text = "1433";
        txtPassword.Text = "Prima123Vera";
        chkUseWindowsAuth.Enabled = true;
        panelSID.Visible = false;
      }
    }
    /// <summary>
    /// Applies the same rules to the destination page, with two differences: the destination
    /// password is never changed, and the SQLite branch also disables Windows authentication.
    /// </summary>
    private void setDestDatabaseParameters()
    {
      if (cboDestDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
      {
        lblDestDatabase.Text = "Schema:";
        lblDestInstance.Text = "Oracle Instance:";
        txtDestPort.Text = "1521";
        if (!txtDestDatabase.Text.ToUpper().Contains("ADM"))
        {
          cbDestInstance.Text = "XE";
          cbDestInstance.Items.Clear();
          txtDestDatabase.Text = "ADMUSER";
          txtDestUser.Text = "admuser";
        }
        chkDestUseWindowsAuth.Enabled = false;
        if (cbDestInstance.Text.EndsWith("|SID"))
        {
          cbDestInstance.Text = cbDestInstance.Text.Substring(0, cbDestInstance.Text.IndexOf('|'));
          rdoSID_dest.Checked = true;
        }
        panelSID_Dest.Visible = true;
      }
      else if (cboDestDBType.Text.ToLower().Equals("sqlite"))
      {
        lblDestInstance.Text = "SQLite Instance:";
        lblDestDatabase.Text = "Database Name:";
        txtDestPort.Text = "";
        cbDestInstance.Text = "";
        cbDestInstance.Items.Clear();
        txtDestDatabase.Text = "PPMDBSQLite.db";
        txtDestUser.Text = "";
        chkDestUseWindowsAuth.Enabled = false;
        panelSID_Dest.Visible = false;
      }
      else
      {
        lblDestInstance.Text = "MS SQL Server Instance:";
        lblDestDatabase.Text = "Database Name:";
        if (txtDestDatabase.Text.ToUpper().Contains("ADM"))
        {
          cbDestInstance.Text = "MSSQLServer";
          txtDestDatabase.Text = "PMDB";
          txtDestUser.Text = "sa";
        }
        if (cbDestInstance.Items.Count < 1)
        {
          cbDestInstance.Items.Add("Drarotro");
          cbDestInstance.Items.Add("SQLExpress");
          cbDestInstance.Items.Add("MSSQLServer");
        }
        txtDestPort.Text = "1433";
        chkDestUseWindowsAuth.Enabled = true;
        panelSID_Dest.Visible = false;
      }
    }

    /// <summary>
    /// Rebuilds the source connection string from the page and tests it. A failed test sets
    /// sbSrcConn to null, which stops btnGoDest_Click from moving on.
    /// </summary>
    private void btnTestSrc_Click(object sender, EventArgs e)
    {
      string instance = cbInstance.Text;
      // For Oracle with SID checked, the instance gets a "|SID" suffix, so "XE" becomes "XE|SID".
      // This is the same marker Load strips from saved settings, and it lets buildConnectionString
      // tell the SID form from a service name.
      if (cboDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase) && rdoSID.Checked) instance += "|SID";
      sbSrcConn = Common.buildConnectionString(cboDBType.Text, txtHostname.Text, instance, txtPort.Text,
        txtDatabase.Text, txtUser.Text, txtPassword.Text, chkUseWindowsAuth.Checked);
      if (cboDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
      {
        if (!AlmeVo.Shares.Common.testOracleConnection(sbSrcConn.ToString())) sbSrcConn = null;
      }
      else if (cboDBType.Text.ToLower().Equals("sqlite"))
      {
        if (!AlmeVo.Shares.Common.testSQLiteConnection(sbSrcConn.ToString())) sbSrcConn = null;
      }
      else
      {
        if (!AlmeVo.Shares.Common.testMSSQLConnection(sbSrcConn.ToString())) sbSrcConn = null;
      }
      // Publishes the result in Common for shared code; it is null when the test failed.
      Common.sbSrcConn = sbSrcConn;
    }
    /// <summary>
    /// Destination counterpart of btnTestSrc_Click. A failed test sets sbDestConn to null, which
    /// btnProjects_Click checks.
    /// </summary>
    private void btnDestTest_Click(object sender, EventArgs e)
    {
      string instance = cbDestInstance.Text;
      if (cboDestDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase) && rdoSID_dest.Checked) instance += "|SID";
      sbDestConn = Common.buildConnectionString(cboDestDBType.Text, txtDestHostname.Text, instance, txtDestPort.Text,
        txtDestDatabase.Text, txtDestUser.Text, txtDestPassword.Text, chkDestUseWindowsAuth.Checked);
      if (cboDestDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
      {
        if (!AlmeVo.Shares.Common.testOracleConnection(sbDestConn.ToString())) sbDestConn = null;
      }
      else if (cboDestDBType.Text.ToLower().Equals("sqlite"))
      {
        if (!AlmeVo.Shares.Common.testSQLiteConnection(sbDestConn.ToString())) sbDestConn = null;
      }
      else
      {
        if (!AlmeVo.Shares.Common.testMSSQLConnection(sbDestConn.ToString())) sbDestConn = null;
      }
      Common.sbDestConn = sbDestConn;
    }
    private void cboDBType_SelectedIndexChanged(object sender, EventArgs e)
    {
      setDatabaseParameters();
    }
    private void cboDestDBType_SelectedIndexChanged(object sender, EventArgs e)
    {
      setDestDatabaseParameters();
    }

    /// <summary>
    /// Moves on only after a successful source test.
    /// </summary>
    private void btnGoDest_Click(object sender, EventArgs e)
    {
      if (sbSrcConn == null)
      {
        MessageBox.Show("Please hit Test Source Connection button to make sure the connection to the source database is successful!");
      }
      else
      {
        tabSteps.SelectTab("tabDestDB");
      }
    }

    /// <summary>
    /// After a successful destination test, jumps to the first page of the work the target names.
    /// An unrecognized target goes to the project list.
    /// </summary>
    private void btnProjects_Click(object sender, EventArgs e)
    {
      if (sbDestConn == null)
      {
        MessageBox.Show("Please click Test Destination Connection to make sure the connection to the destination database is successful!");
      }
      else
      {
        switch (target)
        {
          case "project":
            tabSteps.SelectTab("tabProjects");
            break;
          case "projCodes":
            tabSteps.SelectTab("tabProjCodes");
            break;
          case "actvCodes":
            tabSteps.SelectTab("tabActvCodes");
            break;
          case "UDFs":
            tabSteps.SelectTab("tabUDF");
            break;
          case "CostAccts":
            tabSteps.SelectTab("tabCostAccts");
            break;
          case "rsrcCodes":
            tabSteps.SelectTab("tabRsrcCodes");
            break;
          default:
            tabSteps.SelectTab("tabProjects");
            break;
        }
      }
    }

    /// <summary>
    /// Fills the project grid from the source with one row per current project that is not a
    /// baseline (project_flag 'Y', orig_proj_id and delete_date null), named from its project-node
    /// WBS row. row.Tag keeps proj_id, Cells[0].Tag the project node's wbs_id, and Cells[1].Tag its
    /// parent_wbs_id or 0; btnStartCopy_Click reads these. Errors are shown in a message box.
    /// </summary>
    private void loadProjects()
    {
      object cmd = null;
      object dr = null;
      try
      {
        // connSrc == null means the grid is read once per form, and the connection opened here
        // stays open for the EPS and copy steps. Any other case, including a later call after
        // connSrc is set, selects the source page instead.
        if (sbSrcConn != null && sbSrcConn.Length > 10 && connSrc == null)
        {
          StringBuilder sb = new StringBuilder("SELECT a.proj_id,b.wbs_short_name,b.wbs_name, b.wbs_id, b.parent_wbs_id FROM PROJECT a ");
          sb.Append("LEFT JOIN PROJWBS b ON (a.proj_id=b.proj_id AND b.proj_node_flag='Y' ) ")
            .Append("WHERE a.project_flag='Y' AND a.orig_proj_id is null AND a.delete_date is null ORDER BY a.proj_id");
          if (cboDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            connSrc = new OracleConnection(sbSrcConn.ToString());
            ((OracleConnection)connSrc).Open();
            cmd = new OracleCommand(sb.ToString(), (OracleConnection)connSrc);
            dr = ((OracleCommand)cmd).ExecuteReader();
            while (((OracleDataReader)dr).Read())
            {
              // Because the join is LEFT, a project without a project-node WBS row comes back with
              // null names. Skipping those rows also keeps GetInt32(3) from meeting a null wbs_id.
              if (((OracleDataReader)dr).GetValue(1) == DBNull.Value || ((OracleDataReader)dr).GetValue(2) == DBNull.Value) continue;
              DataGridViewRow row = new DataGridViewRow();
              row.CreateCells(gridProjects);
              row.Cells[0].Value = false;
              row.Cells[1].Value = ((OracleDataReader)dr).GetString(1);
              row.Cells[2].Value = ((OracleDataReader)dr).GetString(2);
              row.Cells[0].Tag = ((OracleDataReader)dr).GetInt32(3);
              row.Cells[1].Tag = (((OracleDataReader)dr).GetValue(4) == DBNull.Value ? 0 : ((OracleDataReader)dr).GetInt32(4));
              row.Tag = ((OracleDataReader)dr).GetInt32(0);
              gridProjects.Rows.Add(row);
            }
          }
          else if (cboDBType.Text.ToLower().Equals("sqlite"))
          {
            connSrc = new SQLiteConnection(sbSrcConn.ToString());
            ((SQLiteConnection)connSrc).Open();
            cmd = new SQLiteCommand(sb.ToString(), (SQLiteConnection)connSrc);
            dr = ((SQLiteCommand)cmd).ExecuteReader();
            while (((SQLiteDataReader)dr).Read())
            {
              if (((SQLiteDataReader)dr).GetValue(1) == DBNull.Value || ((SQLiteDataReader)dr).GetValue(2) == DBNull.Value) continue;
              DataGridViewRow row = new DataGridViewRow();
              row.CreateCells(gridProjects);
              row.Cells[0].Value = false;
              row.Cells[1].Value = ((SQLiteDataReader)dr).GetString(1);
              row.Cells[2].Value = ((SQLiteDataReader)dr).GetString(2);
              row.Cells[0].Tag = ((SQLiteDataReader)dr).GetInt32(3);
              row.Cells[1].Tag = (((SQLiteDataReader)dr).GetValue(4) == DBNull.Value ? 0 : ((SQLiteDataReader)dr).GetInt32(4));
              row.Tag = ((SQLiteDataReader)dr).GetInt32(0);
              gridProjects.Rows.Add(row);
            }
          }
          else
          {
            connSrc = new SqlConnection(sbSrcConn.ToString());
            ((SqlConnection)connSrc).Open();
            cmd = new SqlCommand(sb.ToString(), (SqlConnection)connSrc);
            dr = ((SqlCommand)cmd).ExecuteReader();
            while (((SqlDataReader)dr).Read())
            {
              if (((SqlDataReader)dr).GetValue(1) == DBNull.Value || ((SqlDataReader)dr).GetValue(2) == DBNull.Value) continue;
              // The SQL Server branch adds an empty grid row and fills the last row instead of
              // building one; the cell layout is the same.
              gridProjects.Rows.Add();
              DataGridViewRow row = gridProjects.Rows[gridProjects.RowCount - 1];
              row.Cells[0].Value = false;
              row.Cells[1].Value = ((SqlDataReader)dr).GetString(1);
              row.Cells[2].Value = ((SqlDataReader)dr).GetString(2);
              row.Cells[0].Tag = ((SqlDataReader)dr).GetInt32(3);
              row.Cells[1].Tag = (((SqlDataReader)dr).GetValue(4) == DBNull.Value ? 0 : ((SqlDataReader)dr).GetInt32(4));
              row.Tag = ((SqlDataReader)dr).GetInt32(0);
            }
          }
        }
        else
        {
          tabSteps.SelectTab("tabSrcDB");
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
      finally
      {
        Common.destroyObject(cmd);
        Common.destroyObject(dr);
      }
    }
    /// <summary>
    /// Releases the two shared connections; the copy tasks close their own in copyProject.
    /// </summary>
    private void FrmCopyProjects_FormClosing(object sender, FormClosingEventArgs e)
    {
      Common.destroyObject(connSrc);
      Common.destroyObject(connDest);
    }

    private void btnBackToSrc_Click(object sender, EventArgs e)
    {
      tabSteps.SelectTab("tabSrcDB");
    }

    private void btnBackToDest_Click(object sender, EventArgs e)
    {
      tabSteps.SelectTab("tabDestDB");
    }
    /// <summary>
    /// At least one checked project is needed to reach the EPS page.
    /// </summary>
    private void btnGoTransfer_Click(object sender, EventArgs e)
    {
      if (getProjectCounts() > 0)
      {
        tabSteps.SelectTab("tabEPS");
      }
      else MessageBox.Show("Please check at least one project to continue!");
    }

    private void btnBackToProjects_Click(object sender, EventArgs e)
    {
      tabSteps.SelectTab("tabProjects");
    }

    /// <summary>
    /// Requires a checked node anywhere under the first root of the EPS tree. That node becomes the
    /// default parent for copied projects.
    /// </summary>
    private void btnToTransfer_Click(object sender, EventArgs e)
    {
      if (treeEPS.Nodes.Count > 0 && getCheckedEPS(treeEPS.Nodes[0]) > 0)
        tabSteps.SelectTab("tabTransfer");
      else MessageBox.Show("Please select an EPS for projects to be copied in the destionation database.");
    }

    /// <summary>
    /// Asks first; OK disposes the form.
    /// </summary>
    private void btnDone_Click(object sender, EventArgs e)
    {
      if (MessageBox.Show("Are you sure to exit?", "Copy Projects", MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK)
        this.Dispose();
    }

    private void btnBackToEPS_Click(object sender, EventArgs e)
    {
      tabSteps.SelectTab("tabEPS");
    }

    // this function launches a task for each checked project
    private void btnStartCopy_Click(object sender, EventArgs e)
    {
      // The whole run, including the sleeps and the wait for all tasks, executes on the UI thread,
      // so the button stays disabled until it ends.
      btnStartCopy.Enabled = false;
      srcDBType = cboDBType.Text;
      destDBType = cboDestDBType.Text;
      // The copy tasks run off the UI thread, so they take these control values from here.
      checkedEpsId = getCheckedEPS(treeEPS.Nodes[0]);
      copyBLs = chkCopyBLs.Checked;
      destDatabase = txtDestDatabase.Text;
      // The OBS copy and the calendar type map happen only on the first run of the form session;
      // later runs reuse both.
      if (obsIdMap == null)
      {
        obsIdMap = OBS.addOBSFromSrcToDest(0, connSrc, cboDBType.Text, connDest, cboDestDBType.Text);
        calendarMap = Calendar.getCalendarTypeMap(connSrc, cboDBType.Text);
      }
      // When the EPS button has mapped nothing, EPS.loadEPSChildren is called for the destination
      // starting from root 0.
      if (epsIdMap.Count < 1) EPS.loadEPSChildren(0, connDest, cboDestDBType.Text);
      // get next proj_id 
      int nextProjId = Common.getNextId("proj_id", "PROJECT", sbDestConn.ToString(), cboDestDBType.Text);
      // Lets the shared Task code translate project ids through the same map that the copies fill.
      AlmeVo.Shares.Task.projIdMap = projIdMap;

      // Task.WaitAll below blocks this handler. showCopyResult calls posted through BeginInvoke
      // therefore run only after the handler returns, and the form cannot repaint during the
      // sleeps.
      List<System.Threading.Tasks.Task> copyTasks = new List<System.Threading.Tasks.Task>();
      foreach (DataGridViewRow row in gridProjects.Rows)
      {
        // A cell value may be a bool from loadProjects or the select buttons, or the column's
        // "True"/"False" strings after a click; Convert.ToBoolean accepts both.
        if (Convert.ToBoolean(row.Cells[0].Value))
        {
          // copy a project
          string mesg = "Start copying project: " + row.Cells[2].Value + " (" + row.Cells[1].Value + ")";
          txtMesg.Text += mesg;
          // write log
          Common.writeLog(mesg, "CopyProject", false);
          // Cells[1].Tag holds the source parent_wbs_id set in loadProjects. If that EPS was
          // copied by the EPS button, it is swapped for the new destination id; otherwise 0 makes
          // copyProject fall back to the EPS checked in the tree.
          int parent_wbs_id = (int)row.Cells[1].Tag;
          parent_wbs_id = epsIdMap.ContainsKey(parent_wbs_id) ? epsIdMap[parent_wbs_id] : 0;
          // convert dependent ids to int
          int proj_id = Convert.ToInt32(row.Tag);
          // Copied into a local so the lambda captures this row's id rather than the counter,
          // which keeps changing in the loop.
          int new_proj_id = nextProjId;
          string wbs_short_name = row.Cells[1].Value.ToString();
          // create a task for copying the selected project. The copies share the maps and take
          // new ids from the destination's highest ones, so one copy runs at a time.
          System.Threading.Tasks.Task<string> task = System.Threading.Tasks.Task.Factory.StartNew<string>(() => { lock (projIdMap) return copyProject(proj_id, 0, new_proj_id, wbs_short_name, parent_wbs_id); },
            System.Threading.CancellationToken.None, TaskCreationOptions.AttachedToParent, TaskScheduler.Default);
          // The continuation runs when the task finishes and, on the UI thread once it is free,
          // reports its result string against the grid row whose ErrorText holds the task id.
          task.ContinueWith(myTask => BeginInvoke(new Action<string, int>(showCopyResult), myTask.Result, myTask.Id));
          // The row's ErrorText holds the task id so that showCopyResult can find the row when the
          // continuation reports back.
          row.ErrorText = Convert.ToString(task.Id);
          copyTasks.Add(task);
          // The task keeps its own copy of the id. Its baselines take the ids directly after it,
          // so the counter skips them.
          nextProjId++;
          // Example: nextProjId is 500, Copy Baselines is checked and the project has two
          // baselines. The project gets 500, copyProject gives the baselines 501 and 502, and the
          // next checked project starts at 503. getBaseLineIds runs here on connSrc from the UI
          // thread.
          if (chkCopyBLs.Checked) nextProjId += getBaseLineIds(proj_id, connSrc).Count;
          // sleep to let the transfer complete
          if (gridProjects.SelectedRows.Count > 20 || cboDestDBType.Text.ToLower().Equals("sqlite")) System.Threading.Thread.Sleep(60000);
          else if (gridProjects.SelectedRows.Count > 10) System.Threading.Thread.Sleep(30000);
          else System.Threading.Thread.Sleep(12000);
        }
      }
      // wait for all transfer tasks are completed
      System.Threading.Tasks.Task.WaitAll(copyTasks.ToArray());
      //update PROJECT,CLNDR_ID to transferred CLNDR_ID
      string[] keys = new string[calendarMap.Keys.Count];
      // The keys are copied to an array so the loop can assign calendarMap entries without
      // enumerating the live key collection.
      calendarMap.Keys.CopyTo(keys, 0);

      foreach (string key in keys)
      {
        // Each key splits on '^' into at least three parts: pair[0] is the source calendar id and
        // pair[2] the calendar type.
        string[] pair = key.Split(new char[] { '^' });
        // Creates the project calendars that no copied PROJECT row created (value still below 1),
        // provided the key's second part is not empty.
        if (!string.IsNullOrEmpty(pair[1]) && pair[2].Equals("CA_Project") && calendarMap[key] < 1)
        {
          // get newly transferred CLNDR_PS 
          nextProjId = Calendar.createCalendar(Int32.Parse(pair[0]), sbSrcConn.ToString(), cboDBType.Text, sbDestConn.ToString(), cboDestDBType.Text);
          // Here nextProjId carries the new calendar id, not a project id.
          calendarMap[key] = nextProjId;
        }
      }
      // Rewrites calendar references in the destination using the completed calendar map and the
      // projects that were copied.
      Calendar.updateCalendarType(calendarMap, projIdMap, connDest, cboDestDBType.Text);
      // sync up table key for destination db
      NextKey.syncTableKey(connDest, cboDestDBType.Text);
      // Re-enabled only after the calendar and table key steps are done.
      btnStartCopy.Enabled = true;
    }

    /// <summary>
    /// Runs on the UI thread through BeginInvoke. An empty result means success and prints
    /// "...done.". Any other text, such as the already-exists warning or an error message, is
    /// printed after the project name. Refresh repaints the box at once.
    /// </summary>
    private void showCopyResult(string result, int taskId)
    {
      foreach (DataGridViewRow row in gridProjects.Rows)
      {
        if (!string.IsNullOrEmpty(row.ErrorText) && row.ErrorText.Equals(Convert.ToString(taskId)))
        {
          txtMesg.Text += "Copying project:  " + row.Cells[2].Value + " (" + row.Cells[1].Value + ")" +
            (string.IsNullOrEmpty(result) ? "...done.\r\n" : result + "\r\n");
          txtMesg.Refresh();
        }
      }
    }
    /// <summary>
    /// Counts the rows whose check box shows checked.
    /// </summary>
    private short getProjectCounts()
    {
      short count = 0;
      foreach (DataGridViewRow row in gridProjects.Rows)
      {
        if (Convert.ToBoolean(row.Cells[0].FormattedValue)) count++;
      }
      return count;
    }

    /// <summary>
    /// Builds the destination EPS tree. EPS rows are PROJECT rows with project_flag 'N', named from
    /// their project-node WBS rows and ordered by parent, then seq_num. epsName keeps "short|name"
    /// and epsParent the parent wbs_id, with 0 for a root. Only the first root read is shown; other
    /// roots stay in the maps but cannot be reached from it. Without a tested destination string
    /// the user is sent back to that page.
    /// </summary>
    private void loadEPS()
    {
      object cmd = null;
      try
      {
        Dictionary<int, string> epsName = new Dictionary<int, string>();
        Dictionary<int, int> epsParent = new Dictionary<int, int>();
        TreeNode node = new TreeNode();
        int rootId = 0;
        if (sbDestConn != null && sbDestConn.Length > 10)
        {
          StringBuilder sb = new StringBuilder("SELECT b.wbs_id,b.parent_wbs_id,b.seq_num,b.wbs_short_name,b.wbs_name ");
          sb.Append("FROM PROJECT a ")
            .Append("LEFT JOIN PROJWBS b on (a.proj_id=b.proj_id AND proj_node_flag='Y') ")
            .Append("WHERE a.delete_date is null AND a.project_flag='N' ")
            .Append("Order by b.parent_wbs_id,b.seq_num");
          if (cboDestDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            // Opens connDest once and leaves it open; the EPS copy and the copy run use it.
            if (connDest == null)
            {
              connDest = new OracleConnection(sbDestConn.ToString());
              ((OracleConnection)connDest).Open();
            }
            cmd = new OracleCommand(sb.ToString(), (OracleConnection)connDest);
            OracleDataReader dr = ((OracleCommand)cmd).ExecuteReader();
            while (dr.Read())
            {
              // A duplicate wbs_id makes Add throw, and the catch shows it as a message. For
              // example, short name "ENT" and name "Enterprise" are stored as "ENT|Enterprise".
              epsName.Add(dr.GetInt32(0), dr.GetString(3) + "|" + dr.GetString(4));
              if (dr.GetValue(1) == DBNull.Value)
              {
                // The first null-parent row returned becomes the root. Where NULL parents fall in
                // the parent_wbs_id ordering depends on the database.
                if (rootId < 1) rootId = dr.GetInt32(0);
                epsParent.Add(dr.GetInt32(0), 0);
              }
              else epsParent.Add(dr.GetInt32(0), dr.GetInt32(1));
            }
            dr.Close();
          }
          else if (cboDestDBType.Text.ToLower().Equals("sqlite"))
          {
            if (connDest == null)
            {
              connDest = new SQLiteConnection(sbDestConn.ToString());
              ((SQLiteConnection)connDest).Open();
            }
            cmd = new SQLiteCommand(sb.ToString(), (SQLiteConnection)connDest);
            SQLiteDataReader dr = ((SQLiteCommand)cmd).ExecuteReader();
            while (dr.Read())
            {
              epsName.Add(dr.GetInt32(0), dr.GetString(3) + "|" + dr.GetString(4));
              if (dr.GetValue(1) == DBNull.Value)
              {
                if (rootId < 1) rootId = dr.GetInt32(0);
                epsParent.Add(dr.GetInt32(0), 0);
              }
              else epsParent.Add(dr.GetInt32(0), dr.GetInt32(1));
            }
            dr.Close();
          }
          else
          {
            if (connDest == null)
            {
              connDest = new SqlConnection(sbDestConn.ToString());
              ((SqlConnection)connDest).Open();
            }
            cmd = new SqlCommand(sb.ToString(), (SqlConnection)connDest);
            SqlDataReader dr = ((SqlCommand)cmd).ExecuteReader();
            while (dr.Read())
            {
              epsName.Add(dr.GetInt32(0), dr.GetString(3) + "|" + dr.GetString(4));
              if (dr.GetValue(1) == DBNull.Value)
              {
                if (rootId < 1) rootId = dr.GetInt32(0);
                epsParent.Add(dr.GetInt32(0), 0);
              }
              else epsParent.Add(dr.GetInt32(0), dr.GetInt32(1));
            }
            dr.Close();
          }
        }
        else
        {
          tabSteps.SelectTab("tabDestDB");
        }
        // When no rows or no root were read, the existing tree is left as it is.
        if (epsName.Count > 0 && rootId > 0)
        {
          treeEPS.Nodes.Clear();
          // The text is the part after the last '|' and the Name the part before the first, so
          // "ENT|Enterprise" shows "Enterprise" with Name "ENT". Tag holds the wbs_id that
          // getCheckedEPS returns.
          node = treeEPS.Nodes.Add(epsName[rootId].Substring(epsName[rootId].LastIndexOf("|") + 1));
          node.Name = epsName[rootId].Substring(0, epsName[rootId].IndexOf("|"));
          node.ToolTipText = epsName[rootId].Substring(0, epsName[rootId].IndexOf("|")) + ", Root Id:" + rootId;
          node.Tag = rootId;
          populateEPSTree(node, epsName, epsParent);
        }
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message);
      }
      finally
      {
        Common.destroyObject(cmd);
      }
    }

    /// <summary>
    /// Adds the children of node recursively, depth-first; each child gets its whole subtree before
    /// it is attached. A child's text and Name come from splitting the stored "short|name" value.
    /// </summary>
    private void populateEPSTree(TreeNode node, Dictionary<int, string> eps, Dictionary<int, int> epsParent)
    {
      ArrayList childIds = getChildProjectNodes((int)node.Tag, epsParent);
      if (childIds.Count > 0)
      {
        foreach (int id in childIds)
        {
          string[] pair = eps[id].Split(new char[] { '|' });
          TreeNode cNode = new TreeNode(pair[1]);
          cNode.Name = pair[0];
          cNode.ToolTipText = pair[0] + ", EPS ID: " + id;
          cNode.Tag = id;
          populateEPSTree(cNode, eps, epsParent);
          node.Nodes.Add(cNode);
        }
      }
    }

    // get child project node for an EPS Node
    private ArrayList getChildProjectNodes(int parent_eps_id, Dictionary<int, int> epsParent)
    {
      // Scans every entry on each call, so building a tree of n EPS nodes costs about n²
      // comparisons.
      ArrayList al = new ArrayList();
      foreach (int key in epsParent.Keys)
      {
        if (parent_eps_id == epsParent[key])
        {
          al.Add(key);
        }
      }
      return al;
    }

    /// <summary>
    /// A pre-order depth-first search that returns the Tag of the first checked node, or 0 if none
    /// is checked. Check boxes are independent, so several can be checked. Example: the root is
    /// unchecked, child A has a checked grandchild, and sibling B is checked; the grandchild wins
    /// because A's subtree is searched before B.
    /// </summary>
    private int getCheckedEPS(TreeNode node)
    {
      TreeNode myNode;
      int eps_id = 0;
      if (node.Checked)
      {
        eps_id = (int)node.Tag;
        return eps_id;
      }
      else
      {
        for (int i = 0; i < node.Nodes.Count; i++)
        {
          myNode = node.Nodes[i];
          eps_id = getCheckedEPS(myNode);
          if (eps_id > 0) return eps_id;
        }
        return eps_id;
      }
    }

    /// <summary>
    /// Copies one project, then its baselines by calling itself. Returns "" when every step
    /// succeeds; otherwise it returns the collected messages, which showCopyResult prints. Runs on
    /// a pool thread under the projIdMap lock and uses the snapshot fields rather than controls.
    /// For a baseline, orig_proj_id is the new id of the project it belongs to.
    /// </summary>
    private string copyProject(int proj_id, int orig_proj_id, int nextProjId, string wbs_short_name, int myEPSId)
    {
      string result = "";
      object connSrcLocal = null;
      object cmd = null;
      object connDestLocal = null;
      // The EPS checked in the tree when the copy started. It is also handed to transferTasks
      // regardless of myEPSId.
      int tmpEpsId = checkedEpsId;
      // 0 means the project's source parent EPS was not copied. For example, with wbs_id 42
      // checked in the tree, myEPSId becomes 42.
      if (myEPSId == 0) myEPSId = tmpEpsId;
      try
      {
        if (sbSrcConn != null && sbSrcConn.Length > 10)
        {
          // Each task opens its own source and destination connections because the copies run off
          // the UI thread. The form-level connSrc and connDest are not used here.
          connSrcLocal = Common.createDBConnection(sbSrcConn.ToString(), srcDBType);
          connDestLocal = Common.createDBConnection(sbDestConn.ToString(), destDBType);
          Common.writeLog("new proj_id: " + proj_id + "orig_proj_id: " + orig_proj_id + ", wbs: " + wbs_short_name + ", db src: " + srcDBType + ", target db: " + destDBType, "CopyProject", false);

          // The method returns the matching proj_id (column 0). Any nonzero value means a project
          // with the same short name already exists in the destination, and the copy is skipped.
          int existingProjId = checkProjectInTarget(wbs_short_name, connDestLocal);
          if (existingProjId == 0)
          {
            // transfer project
            result = transferProjectData(proj_id, orig_proj_id, nextProjId, connSrcLocal, connDestLocal);
            Common.writeLog(result, "copyProject0");
            // Each later step runs only if the previous one returned an empty string.
            if (string.IsNullOrEmpty(result))
            {
              // add proj_id into project mapping
              projIdMap.Add(proj_id, nextProjId);
              // transfer project wbs
              result = transferProjWBS(proj_id, myEPSId, nextProjId, connSrcLocal, connDestLocal);
              Common.writeLog(result, "copyProject1");
              if (string.IsNullOrEmpty(result))
              {
                // transfer resources
                result = Resource.transferRSRC(proj_id, nextProjId, rsrcMap, calendars, connSrcLocal, srcDBType,
                  connDestLocal, destDBType, sbSrcConn.ToString(), sbDestConn.ToString());
                Common.writeLog(result, "copyProject2");
                if (string.IsNullOrEmpty(result))
                {
                  // transfer tasks
                  tasks = new Dictionary<int, int>();
                  result = AlmeVo.Shares.Task.transferTasks(proj_id, nextProjId, tmpEpsId, tasks, calendars, calendarMap, rsrcMap, wbsMap, connSrcLocal, srcDBType,
                    connDestLocal, destDBType, sbSrcConn.ToString(), sbDestConn.ToString());
                }
              }
              // Project codes are copied whenever the PROJECT insert succeeded, even if the WBS,
              // resource or task step failed; that message stays in result. Baselines follow only
              // when everything so far returned empty and Copy Baselines was checked.
              Common.writeLog(result, "copyProject3");
              // transfer project codes
              result += transferProjPcat(proj_id, nextProjId, connSrcLocal, srcDBType, connDestLocal, destDBType);
              // copy baselines and their related data
              if (string.IsNullOrEmpty(result) && copyBLs)
              {
                //get orig_proj_id list
                List<string> proj_id_list = getBaseLineIds(proj_id, connSrcLocal);
                // base_id is this copy's new proj_id and becomes the orig_proj_id of every
                // baseline. Example: new id 500 with source baselines 71 and 72 gives 501 and 502,
                // both pointing at 500. These are the ids btnStartCopy_Click skipped.
                int base_id = nextProjId;
                foreach (string pair in proj_id_list)
                {
                  nextProjId++;
                  // Each baseline goes through the full copy: the short-name check, its own
                  // connections and, since copyBLs still holds, its own baseline lookup.
                  result += copyProject(Convert.ToInt32(pair.Substring(0, pair.IndexOf('|'))), base_id, nextProjId,
                    pair.Substring(pair.IndexOf('|') + 1), myEPSId);
                  Common.writeLog(result, "copyProject4");
                }
              }
              Common.writeLog(result, "transferProjPcat");
            }
          }
          else result = "  Warning: Project already exists in the " + destDatabase + " database, do nothing.";
        }
        else
        {
          tabSteps.SelectTab("tabSrcDB");
        }
      }
      catch (Exception e)
      {
        // Any exception becomes the returned message, so the task still completes and its
        // continuation reports the message.
        result = e.Message;
        Common.writeLog(result, "copyProjects");
      }
      finally
      {
        // The per-task connections are released whatever happened.
        Common.destroyObject(connSrcLocal);
        Common.destroyObject(cmd);
        Common.destroyObject(connDestLocal);
      }
      return result;
    }
    /// <summary>
    /// Reads the chosen PROJECT columns for proj_id and writes one INSERT that sets proj_id to
    /// nextProjId and names only non-null columns. Ids are translated: clndr_id through calendars,
    /// acct_id and base_type_id through maps of copied accounts and base types (null when
    /// unmapped), and orig_proj_id is replaced by the parameter. Returns Common.createObject's
    /// message, which copyProject treats as success when empty.
    /// </summary>
    private string transferProjectData(int proj_id, int orig_proj_id, int nextProjId, object myConnSrc, object myConnDest)
    {
      string calendarKey;
      string result = "";
      object cmd = null;
      object dr = null;
      try
      {
        if (sbSrcConn != null && sbSrcConn.Length > 10 && myConnSrc != null)
        {
          // Accounts and base types are copied or matched on every call. The returned maps
          // translate source ids to destination ids.
          Dictionary<int, int> accts = AlmeVo.Shares.Account.addAccountsFromSrcToDest(myConnSrc, srcDBType, myConnDest, destDBType);
          Dictionary<int, int> baseTypes = AlmeVo.Shares.BaseType.addBaseTypesFromSrcToDest(myConnSrc, srcDBType, myConnDest, destDBType);
          // The id follows "proj_id=0", so 123 reads as 0123, which the database parses as 123.
          StringBuilder sb = new StringBuilder("SELECT fy_start_month_num,rsrc_self_add_flag,allow_complete_flag,rsrc_multi_assign_flag,");
          sb.Append("checkout_flag,project_flag,step_complete_flag,cost_qty_recalc_flag,")
            .Append("batch_sum_flag,name_sep_char,def_complete_pct_type,proj_short_name,acct_id,orig_proj_id,base_type_id,clndr_id,sum_base_proj_id,task_code_base,")
            .Append("task_code_step,priority_num,wbs_max_sum_level,strgy_priority_num,critical_drtn_hr_cnt,def_cost_per_qty,last_recalc_date,")
            .Append("plan_start_date,plan_end_date,scd_end_date,add_date,last_tasksum_date,def_duration_type,task_code_prefix,guid,def_qty_type,")
            .Append("web_local_root_path,proj_url,def_rate_type,add_act_remain_flag,act_this_per_link_flag,def_task_type,act_pct_link_flag,critical_path_type,")
            .Append("task_code_prefix_flag,def_rollup_dates_flag,use_project_baseline_flag,rem_target_link_flag,reset_planned_flag,allow_neg_act_flag,sum_assign_level")
            .Append(" from PROJECT WHERE proj_id=0").Append(proj_id);
          if (srcDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            // Reopens the task connection if it is closed.
            if (((OracleConnection)myConnSrc).State == ConnectionState.Closed) ((OracleConnection)myConnSrc).Open();
            cmd = new OracleCommand(sb.ToString(), (OracleConnection)myConnSrc);
            OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();
            dr = reader;
            // The first loop writes the column list and the second writes the values. Both skip
            // the same null columns, which keeps columns and values aligned.
            sb = new StringBuilder("INSERT INTO PROJECT(proj_id");
            while (reader.Read())
            {
              for (int i = 0; i < reader.FieldCount; i++)
              {
                if (reader.GetValue(i) != DBNull.Value) sb.Append(",").Append(reader.GetName(i));
              }
              sb.Append(") VALUES(").Append(nextProjId);
              // orig_proj_id is written only when the source has one. Top-level projects have it
              // null, since loadProjects lists only those, so the column is left out. Baselines
              // have it set, and it is replaced by the new id of their main project.
              for (int i = 0; i < reader.FieldCount; i++)
              {
                // Each non-null value is written as a literal. Integers are written as they are.
                // Doubles and decimals are rounded to two places with round-half-to-even (12.345
                // becomes 12.34) and printed in invariant culture. Dates are written as text, or
                // through TO_DATE for Oracle. Strings are quoted, with single quotes doubled.
                if (reader.GetValue(i) == DBNull.Value) continue;
                // Names are lower-cased because Oracle reports unquoted column names in upper
                // case; the SQL Server branch compares them as they are.
                if (reader.GetName(i).ToLower().Equals("clndr_id"))
                {
                  int clndr_id = reader.GetInt32(i);
                  // The first use of a source calendar creates it in the destination and records
                  // it in calendars. When a key exists, calendarMap is updated too, so the final
                  // pass does not create it again.
                  if (!calendars.ContainsKey(clndr_id))
                  {
                    int cId = AlmeVo.Shares.Calendar.createCalendar(clndr_id, sbSrcConn.ToString(), srcDBType, sbDestConn.ToString(), destDBType);
                    calendars.Add(clndr_id, cId);
                    calendarKey = Common.getCalendarKey(calendarMap, clndr_id);
                    if (!string.IsNullOrEmpty(calendarKey)) calendarMap[calendarKey] = cId;
                  }
                  sb.Append(",").Append(calendars[clndr_id]);
                }
                else if (reader.GetName(i).ToLower().Equals("acct_id"))
                {
                  // Unmapped accounts become null rather than carrying a source id into the
                  // destination.
                  if (accts.ContainsKey(reader.GetInt32(i))) sb.Append(",").Append(accts[reader.GetInt32(i)]);
                  else sb.Append(",null");
                }
                else if (reader.GetName(i).ToLower().Equals("base_type_id"))
                {
                  if (baseTypes.ContainsKey(reader.GetInt32(i))) sb.Append(",").Append(baseTypes[reader.GetInt32(i)]);
                  else sb.Append(",null");
                }
                else if (reader.GetName(i).ToLower().Equals("orig_proj_id"))
                  sb.Append(",").Append(orig_proj_id);
                else if (reader.GetValue(i) is int) sb.Append(",").Append(reader.GetValue(i));
                else if (reader.GetValue(i) is double || reader.GetValue(i) is decimal)
                  sb.Append(",").Append(Math.Round(reader.GetDecimal(i), 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
                else if (reader.GetValue(i) is DateTime)
                {
                  if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    sb.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                  else sb.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                }
                else if ("proj_short_name".Equals(reader.GetName(i).ToLower()))
                  sb.Append(",'").Append(reader.GetString(i).Replace("'", "''")).Append("'");
                else sb.Append(",'").Append(Convert.ToString(reader.GetValue(i)).Replace("'", "''")).Append("'");
              }
              sb.Append(")");
            }
            // The reader is closed before the INSERT runs on the destination connection.
            reader.Close();
            result = AlmeVo.Shares.Common.createObject(sb.ToString(), myConnDest, destDBType);
          }
          else if (srcDBType.ToLower().Equals("sqlite"))
          {
            if (((SQLiteConnection)myConnSrc).State == ConnectionState.Closed) ((SQLiteConnection)myConnSrc).Open();
            cmd = new SQLiteCommand(sb.ToString(), (SQLiteConnection)myConnSrc);
            SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
            dr = reader;
            sb = new StringBuilder("INSERT INTO PROJECT(proj_id");
            while (reader.Read())
            {
              for (int i = 0; i < reader.FieldCount; i++)
              {
                if (reader.GetValue(i) != DBNull.Value) sb.Append(",").Append(reader.GetName(i));
              }
              sb.Append(") VALUES(").Append(nextProjId);
              for (int i = 0; i < reader.FieldCount; i++)
              {
                if (reader.GetValue(i) == DBNull.Value) continue;
                if (reader.GetName(i).ToLower().Equals("clndr_id"))
                {
                  int clndr_id = reader.GetInt32(i);
                  if (!calendars.ContainsKey(clndr_id))
                  {
                    int cId = AlmeVo.Shares.Calendar.createCalendar(clndr_id, sbSrcConn.ToString(), srcDBType, sbDestConn.ToString(), destDBType);
                    calendars.Add(clndr_id, cId);
                    calendarKey = Common.getCalendarKey(calendarMap, clndr_id);
                    if (!string.IsNullOrEmpty(calendarKey)) calendarMap[calendarKey] = cId;
                  }
                  sb.Append(",").Append(calendars[clndr_id]);
                }
                else if (reader.GetName(i).ToLower().Equals("acct_id"))
                {
                  if (accts.ContainsKey(reader.GetInt32(i))) sb.Append(",").Append(accts[reader.GetInt32(i)]);
                  else sb.Append(",null");
                }
                else if (reader.GetName(i).ToLower().Equals("base_type_id"))
                {
                  if (baseTypes.ContainsKey(reader.GetInt32(i))) sb.Append(",").Append(baseTypes[reader.GetInt32(i)]);
                  else sb.Append(",null");
                }
                else if (reader.GetName(i).ToLower().Equals("orig_proj_id"))
                  sb.Append(",").Append(orig_proj_id);
                else if (reader.GetValue(i) is int) sb.Append(",").Append(reader.GetValue(i));
                else if (reader.GetValue(i) is double || reader.GetValue(i) is decimal)
                  sb.Append(",").Append(Math.Round(reader.GetDecimal(i), 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
                else if (reader.GetValue(i) is DateTime)
                {
                  if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    sb.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                  else sb.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                }
                else if ("proj_short_name".Equals(reader.GetName(i).ToLower()))
                  sb.Append(",'").Append(reader.GetString(i).Replace("'", "''")).Append("'");
                else sb.Append(",'").Append(Convert.ToString(reader.GetValue(i)).Replace("'", "''")).Append("'");
              }
              sb.Append(")");
            }
            reader.Close();
            result = AlmeVo.Shares.Common.createObject(sb.ToString(), myConnDest, destDBType);
          }
          else
          {
            // The SQL Server branch expects the connection to be open already and compares column
            // names with their exact case.
            cmd = new SqlCommand(sb.ToString(), (SqlConnection)myConnSrc);
            SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
            dr = reader;
            sb = new StringBuilder("INSERT INTO PROJECT(proj_id");
            while (reader.Read())
            {
              for (int i = 0; i < reader.FieldCount; i++)
              {
                if (reader.GetValue(i) != DBNull.Value) sb.Append(",").Append(reader.GetName(i));
              }
              sb.Append(") VALUES(").Append(nextProjId);
              for (int i = 0; i < reader.FieldCount; i++)
              {
                if (reader.GetValue(i) == DBNull.Value) continue;
                if (reader.GetName(i).Equals("clndr_id"))
                {
                  int clndr_id = reader.GetInt32(i);
                  if (!calendars.ContainsKey(clndr_id))
                  {
                    int cId = AlmeVo.Shares.Calendar.createCalendar(clndr_id, sbSrcConn.ToString(), srcDBType, sbDestConn.ToString(), destDBType);
                    calendars.Add(clndr_id, cId);
                    calendarKey = Common.getCalendarKey(calendarMap, clndr_id);
                    if (!string.IsNullOrEmpty(calendarKey)) calendarMap[calendarKey] = cId;
                  }
                  sb.Append(",").Append(calendars[clndr_id]);
                }
                else if (reader.GetName(i).Equals("acct_id"))
                {
                  if (accts.ContainsKey(reader.GetInt32(i))) sb.Append(",").Append(accts[reader.GetInt32(i)]);
                  else sb.Append(",null");
                }
                else if (reader.GetName(i).Equals("base_type_id"))
                {
                  if (baseTypes.ContainsKey(reader.GetInt32(i))) sb.Append(",").Append(baseTypes[reader.GetInt32(i)]);
                  else sb.Append(",null");
                }
                else if (reader.GetName(i).Equals("orig_proj_id"))
                  sb.Append(",").Append(orig_proj_id);
                else if (reader.GetValue(i) is int) sb.Append(",").Append(reader.GetValue(i));
                else if (reader.GetValue(i) is double || reader.GetValue(i) is decimal)
                  sb.Append(",").Append(Math.Round(reader.GetDecimal(i), 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
                else if (reader.GetValue(i) is DateTime)
                {
                  if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    sb.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                  else sb.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                }
                else if ("proj_short_name".Equals(reader.GetName(i)))
                  sb.Append(",'").Append(reader.GetString(i).Replace("'", "''")).Append("'");
                else sb.Append(",'").Append(Convert.ToString(reader.GetValue(i)).Replace("'", "''")).Append("'");
              }
              sb.Append(")");
            }
            reader.Close();
            result = AlmeVo.Shares.Common.createObject(sb.ToString(), myConnDest, destDBType);
          }
        }
      }
      catch (Exception e)
      {
        result = e.Message;
        Common.writeLog(result, "transferProjectData");
      }
      finally
      {
        Common.destroyObject(cmd);
        Common.destroyObject(dr);
      }
      return result;
    }
    /// <summary>
    /// Copies the project's WBS rows to nextProjId and fills wbsMap with source-to-destination
    /// wbs_ids for Task.transferTasks. Rows whose short name already exists under the new project
    /// are mapped, not inserted. After the rows, OBS assignments are added unless either side is
    /// SQLite.
    /// </summary>
    private string transferProjWBS(int src_proj_id, int eps_id, int nextProjId, object myConnSrc, object myConnDest)
    {
      string result = "";
      object cmd = null;
      // A new map is built on every call.
      wbsMap = new Hashtable();
      try
      {
        if (sbSrcConn != null && sbSrcConn.Length > 10 && myConnSrc != null)
        {
          // get obs_id with the eps_id
          int obs_id = getObsId(eps_id, myConnDest);
          // Short names already present under the new proj_id, each mapped to the first wbs_id
          // read.
          Dictionary<string, int> wbsCodes = getWbsNameMap(nextProjId, myConnDest, destDBType);
          // Maps source phase_id to destination phase ids; unmapped phases become null below.
          Dictionary<int, int> phases = AlmeVo.Shares.Phase.transferPhases(myConnSrc, srcDBType, myConnDest, destDBType);
          // Ordered by wbs_id so a parent with a lower id is mapped before its children. A parent
          // not yet in wbsMap takes eps_id instead, which is the case for the project node, whose
          // parent is a source EPS. Example: node 100 under EPS 7 gets eps_id as its parent, and
          // its child 101 gets node 100's new id.
          StringBuilder sb = new StringBuilder("SELECT wbs_id,obs_id,seq_num,proj_node_flag,sum_data_flag,status_code,wbs_short_name,wbs_name,");
          sb.Append("phase_id,parent_wbs_id,ev_user_pct,ev_etc_user_value,orig_cost,indep_remain_total_cost,ann_dscnt_rate_pct,")
            .Append("dscnt_period_type,indep_remain_work_qty,anticip_start_date,anticip_end_date,ev_compute_type,ev_etc_compute_type,guid,tmpl_guid ")
            .Append(" from PROJWBS WHERE delete_date is null and proj_id=0").Append(src_proj_id).Append(" ORDER BY wbs_id");
          int key;
          if (srcDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            cmd = new OracleCommand(sb.ToString(), (OracleConnection)myConnSrc);
            OracleDataReader dr = ((OracleCommand)cmd).ExecuteReader();
            while (dr.Read())
            {
              if (wbsCodes.ContainsKey(dr.GetString(6)))
              {
                wbsMap.Add(dr.GetValue(0), wbsCodes[dr.GetString(6)]);
                continue;
              }
              // Each inserted row asks the destination for the next free wbs_id.
              key = AlmeVo.Shares.Common.getNextId("wbs_id", "PROJWBS", sbDestConn.ToString(), destDBType);
              sb = new StringBuilder("INSERT INTO PROJWBS(wbs_id,proj_id,est_wt");
              for (int i = 0; i < dr.FieldCount; i++)
              {
                if (dr.GetValue(i) != DBNull.Value && !dr.GetName(i).ToLower().Equals("wbs_id")) sb.Append(",").Append(dr.GetName(i));
              }
              // est_wt is always 1. The source wbs_id is left out of the column list because key
              // replaces it.
              sb.Append(") VALUES(").Append(key).Append(",").Append(nextProjId).Append(",1");
              for (int i = 0; i < dr.FieldCount; i++)
              {
                if (dr.GetValue(i) == DBNull.Value || dr.GetName(i).ToLower().Equals("wbs_id")) continue;
                else if (dr.GetName(i).ToLower().Equals("parent_wbs_id")) sb.Append(",").Append((wbsMap.ContainsKey(dr.GetValue(i)) ? wbsMap[dr.GetValue(i)] : eps_id));
                else if (dr.GetName(i).ToLower().Equals("obs_id"))
                {
                  // A mapped source obs_id replaces obs_id, which getObsId first took from the EPS
                  // row; unmapped rows get the current obs_id.
                  if (obsIdMap.ContainsKey(dr.GetInt32(i))) obs_id = obsIdMap[dr.GetInt32(i)];
                  sb.Append(",").Append(obs_id);
                }
                else if (dr.GetName(i).ToLower().Equals("phase_id"))
                {
                  if (phases.ContainsKey(dr.GetInt32(i))) sb.Append(",").Append(phases[dr.GetInt32(i)]);
                  else sb.Append(",null");
                }
                else if (dr.GetValue(i) is int) sb.Append(",").Append(dr.GetValue(i));
                else if (dr.GetValue(i) is double || dr.GetValue(i) is decimal)
                  sb.Append(",").Append(Math.Round(dr.GetDecimal(i), 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
                else if (dr.GetValue(i) is DateTime)
                {
                  if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    sb.Append(",TO_Date('").Append(dr.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                  else sb.Append(",'").Append(dr.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                }
                else if ("WBS_SHORT_NAME,WBS_NAME,GUID,TMPL_GUID".Contains(dr.GetName(i)))
                  sb.Append(",").Append(AlmeVo.Shares.Common.addEscape(dr.GetString(i), destDBType));
                else sb.Append(",'").Append(Convert.ToString(dr.GetValue(i)).Replace("'", "''")).Append("'");

              }
              sb.Append(")");
              result = AlmeVo.Shares.Common.createObject(sb.ToString(), myConnDest, destDBType);
              // A failed insert is logged with its SQL and the row is not mapped, so the children
              // of that row fall back to eps_id.
              if (!string.IsNullOrEmpty(result))
              {
                AlmeVo.Shares.Common.writeLog(result + "\r\n" + sb.ToString(), "transferProjWBS");
              }
              else
              {
                wbsMap.Add(dr.GetValue(0), key);
                key++;
              }
            }
            dr.Close();
          }
          else if (srcDBType.ToLower().Equals("sqlite"))
          {
            cmd = new SQLiteCommand(sb.ToString(), (SQLiteConnection)myConnSrc);
            SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
            while (reader.Read())
            {
              if (wbsCodes.ContainsKey(reader.GetString(6)))
              {
                wbsMap.Add(reader.GetValue(0), wbsCodes[reader.GetString(6)]);
                continue;
              }
              key = AlmeVo.Shares.Common.getNextId("wbs_id", "PROJWBS", sbDestConn.ToString(), destDBType);
              sb = new StringBuilder("INSERT INTO PROJWBS(wbs_id,proj_id,est_wt");
              for (int i = 0; i < reader.FieldCount; i++)
              {
                if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).ToLower().Equals("wbs_id")) sb.Append(",").Append(reader.GetName(i));
              }
              sb.Append(") VALUES(").Append(key).Append(",").Append(nextProjId).Append(",1");
              for (int i = 0; i < reader.FieldCount; i++)
              {
                if (reader.GetValue(i) == DBNull.Value || reader.GetName(i).ToLower().Equals("wbs_id")) continue;
                else if (reader.GetName(i).ToLower().Equals("parent_wbs_id")) sb.Append(",").Append((wbsMap.ContainsKey(reader.GetValue(i)) ? wbsMap[reader.GetValue(i)] : eps_id));
                else if (reader.GetName(i).ToLower().Equals("obs_id"))
                {
                  if (obsIdMap.ContainsKey(reader.GetInt32(i))) obs_id = obsIdMap[reader.GetInt32(i)];
                  sb.Append(",").Append(obs_id);
                }
                else if (reader.GetName(i).ToLower().Equals("phase_id"))
                {
                  if (phases.ContainsKey(reader.GetInt32(i))) sb.Append(",").Append(phases[reader.GetInt32(i)]);
                  else sb.Append(",null");
                }
                else if (reader.GetValue(i) is int) sb.Append(",").Append(reader.GetValue(i));
                else if (reader.GetValue(i) is double || reader.GetValue(i) is decimal)
                  sb.Append(",").Append(Math.Round(reader.GetDecimal(i), 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
                else if (reader.GetValue(i) is DateTime)
                {
                  if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    sb.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                  else sb.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                }
                else if ("WBS_SHORT_NAME,WBS_NAME,GUID,TMPL_GUID".Contains(reader.GetName(i)))
                  sb.Append(",").Append(AlmeVo.Shares.Common.addEscape(reader.GetString(i), destDBType));
                else sb.Append(",'").Append(Convert.ToString(reader.GetValue(i)).Replace("'", "''")).Append("'");

              }
              sb.Append(")");
              result = AlmeVo.Shares.Common.createObject(sb.ToString(), myConnDest, destDBType);
              if (!string.IsNullOrEmpty(result))
              {
                AlmeVo.Shares.Common.writeLog(result + "\r\n" + sb.ToString(), "transferProjWBS");
              }
              else
              {
                wbsMap.Add(reader.GetValue(0), key);
                key++;
              }
            }
            reader.Close();
          }
          else
          {
            cmd = new SqlCommand(sb.ToString(), (SqlConnection)myConnSrc);
            SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
            while (reader.Read())
            {
              if (wbsCodes.ContainsKey(reader.GetString(6)))
              {
                wbsMap.Add(reader.GetValue(0), wbsCodes[reader.GetString(6)]);
                continue;
              }
              key = AlmeVo.Shares.Common.getNextId("wbs_id", "PROJWBS", sbDestConn.ToString(), destDBType);
              sb = new StringBuilder("INSERT INTO PROJWBS(wbs_id,proj_id,est_wt");
              for (int i = 0; i < reader.FieldCount; i++)
              {
                if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).ToLower().Equals("wbs_id")) sb.Append(",").Append(reader.GetName(i));
              }
              sb.Append(") VALUES(").Append(key).Append(",").Append(nextProjId).Append(",1");
              for (int i = 0; i < reader.FieldCount; i++)
              {
                if (reader.GetValue(i) == DBNull.Value || reader.GetName(i).ToLower().Equals("wbs_id")) continue;
                else if (reader.GetName(i).ToLower().Equals("parent_wbs_id")) sb.Append(",").Append((wbsMap.ContainsKey(reader.GetValue(i)) ? wbsMap[reader.GetValue(i)] : eps_id));
                else if (reader.GetName(i).ToLower().Equals("obs_id"))
                {
                  // This branch writes either the mapped obs_id or the EPS's obs_id, without
                  // changing the obs_id variable.
                  if (reader.GetValue(i) != DBNull.Value && obsIdMap.ContainsKey(reader.GetInt32(i))) sb.Append(",").Append(obsIdMap[reader.GetInt32(i)]);
                  else sb.Append(",").Append(obs_id);
                }
                else if (reader.GetName(i).ToLower().Equals("phase_id"))
                {
                  if (phases.ContainsKey(reader.GetInt32(i))) sb.Append(",").Append(phases[reader.GetInt32(i)]);
                  else sb.Append(",null");
                }
                else if (reader.GetValue(i) is int) sb.Append(",").Append(reader.GetValue(i));
                else if (reader.GetValue(i) is double || reader.GetValue(i) is decimal)
                  sb.Append(",").Append(Math.Round(reader.GetDecimal(i), 2).ToString(System.Globalization.CultureInfo.InvariantCulture));
                else if (reader.GetValue(i) is DateTime)
                {
                  if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    sb.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                  else sb.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                }
                else if ("wbs_short_name,wbs_name,guid,tmpl_guid".Contains(reader.GetName(i).ToLower()))
                  sb.Append(",").Append(AlmeVo.Shares.Common.addEscape(reader.GetString(i), destDBType));
                else sb.Append(",'").Append(Convert.ToString(reader.GetValue(i)).Replace("'", "''")).Append("'");

              }
              sb.Append(")");
              result = AlmeVo.Shares.Common.createObject(sb.ToString(), myConnDest, destDBType);
              if (!string.IsNullOrEmpty(result))
              {
                AlmeVo.Shares.Common.writeLog(result + "\r\n" + sb.ToString(), "transferProjWBS-single");
              }
              else
              {
                wbsMap.Add(reader.GetValue(0), key);
                key++;
              }
            }
            reader.Close();
          }
        }
        // OBS project assignments are skipped when either database is SQLite; the next line is the
        // body of this if.
        if (!srcDBType.ToLower().Equals("sqlite") && !destDBType.ToLower().Equals("sqlite"))
        // add obs for the new project
        AlmeVo.Shares.OBS.addObsProj(obsIdMap, src_proj_id, nextProjId, wbsMap, myConnSrc, srcDBType, myConnDest, destDBType);
      }
      catch (Exception e)
      {
        result = e.Message;
        Common.writeLog(result, "transferProjWBS: " + src_proj_id);
      }
      finally
      {
        Common.destroyObject(cmd);
      }
      return result;
    }
    /// <summary>
    /// Copies the PROJPCAT rows (project code assignments) of proj_id to nextProjId after copying
    /// or matching the code types and values. It uses only its parameters, which lets it be static.
    /// Unmapped ids fall back to the first value in the matching map, or 0 when that map is empty.
    /// </summary>
    public static string transferProjPcat(int proj_id, int nextProjId, object connSrc, string dbType, object connDest, string destDBType)
    {
      string result = "";
      object cmd = null;
      StringBuilder sb = new StringBuilder();
      Dictionary<int, int> pcatMap;
      Dictionary<int, int> pcatValMap;
      int defProjCatType = 0;
      int defProjCatTypeVal = 0;
      try
      {
        if (connSrc != null)
        {
          // check and create proj category type and category
          pcatMap = AlmeVo.Shares.PcatVal.addPcatTypesFromSrcToDest(connSrc, dbType, connDest, destDBType);
          pcatValMap = AlmeVo.Shares.PcatVal.addPcatValsFromSrcToDest(pcatMap, connSrc, dbType, connDest, destDBType);
          // Only the first entry the dictionary enumerates is taken as the default.
          foreach (int key in pcatMap.Values)
          {
            defProjCatType = key;
            break;
          }
          foreach (int key in pcatValMap.Values)
          {
            defProjCatTypeVal = key;
            break;
          }

          // Only proj_catg_id and proj_catg_type_id are read, so each INSERT has at most three
          // values.
          sb = new StringBuilder("SELECT proj_catg_id,proj_catg_type_id from PROJPCAT WHERE delete_date is null and proj_id=0").Append(proj_id).Append(" ORDER BY proj_catg_id ");
          if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            cmd = new OracleCommand(sb.ToString(), (OracleConnection)connSrc);
            OracleDataReader dr = ((OracleCommand)cmd).ExecuteReader();
            while (dr.Read())
            {
              sb = new StringBuilder("INSERT INTO PROJPCAT(proj_id");
              for (int i = 0; i < dr.FieldCount; i++)
              {
                if (dr.GetValue(i) != DBNull.Value) sb.Append(",").Append(dr.GetName(i));
              }
              sb.Append(") VALUES(").Append(nextProjId);
              for (int i = 0; i < dr.FieldCount; i++)
              {
                if (dr.GetValue(i) == DBNull.Value) continue;
                if (dr.GetName(i).ToLower().Equals("proj_catg_id"))
                  sb.Append(",").Append(pcatValMap.ContainsKey(dr.GetInt32(i)) ? pcatValMap[dr.GetInt32(i)] : defProjCatTypeVal);
                else if (dr.GetName(i).ToLower().Equals("proj_catg_type_id"))
                  sb.Append(",").Append(pcatMap.ContainsKey(dr.GetInt32(i)) ? pcatMap[dr.GetInt32(i)] : defProjCatType);
                else if (dr.GetValue(i) is int) sb.Append(",").Append(dr.GetValue(i));
                else if (dr.GetValue(i) is double || dr.GetValue(i) is decimal)
                  sb.Append(",").Append(Math.Round(dr.GetDecimal(i), 2));
                else
                  sb.Append(",").Append(AlmeVo.Shares.Common.addEscape(dr.GetString(i), destDBType));
              }
              sb.Append(")");
              result = AlmeVo.Shares.Common.createObject(sb.ToString(), connDest, destDBType);
            }
            dr.Close();
          }
          else if (dbType.ToLower().Equals("sqlite"))
          {
            cmd = new SQLiteCommand(sb.ToString(), (SQLiteConnection)connSrc);
            SQLiteDataReader dr = ((SQLiteCommand)cmd).ExecuteReader();
            while (dr.Read())
            {
              sb = new StringBuilder("INSERT INTO PROJPCAT(proj_id");
              for (int i = 0; i < dr.FieldCount; i++)
              {
                if (dr.GetValue(i) != DBNull.Value) sb.Append(",").Append(dr.GetName(i));
              }
              sb.Append(") VALUES(").Append(nextProjId);
              for (int i = 0; i < dr.FieldCount; i++)
              {
                if (dr.GetValue(i) == DBNull.Value) continue;
                if (dr.GetName(i).ToLower().Equals("proj_catg_id"))
                  sb.Append(",").Append(pcatValMap.ContainsKey(dr.GetInt32(i)) ? pcatValMap[dr.GetInt32(i)] : defProjCatTypeVal);
                else if (dr.GetName(i).ToLower().Equals("proj_catg_type_id"))
                  sb.Append(",").Append(pcatMap.ContainsKey(dr.GetInt32(i)) ? pcatMap[dr.GetInt32(i)] : defProjCatType);
                else if (dr.GetValue(i) is int) sb.Append(",").Append(dr.GetValue(i));
                else if (dr.GetValue(i) is double || dr.GetValue(i) is decimal)
                  sb.Append(",").Append(Math.Round(dr.GetDecimal(i), 2));
                else
                  sb.Append(",").Append(AlmeVo.Shares.Common.addEscape(dr.GetString(i), destDBType));
              }
              sb.Append(")");
              result = AlmeVo.Shares.Common.createObject(sb.ToString(), connDest, destDBType);
            }
            dr.Close();
          }
          else
          {
            cmd = new SqlCommand(sb.ToString(), (SqlConnection)connSrc);
            SqlDataReader dr = ((SqlCommand)cmd).ExecuteReader();
            while (dr.Read())
            {
              sb = new StringBuilder("INSERT INTO PROJPCAT(proj_id");
              for (int i = 0; i < dr.FieldCount; i++)
              {
                if (dr.GetValue(i) != DBNull.Value) sb.Append(",").Append(dr.GetName(i));
              }
              sb.Append(") VALUES(").Append(nextProjId);
              for (int i = 0; i < dr.FieldCount; i++)
              {
                if (dr.GetValue(i) == DBNull.Value) continue;
                if (dr.GetName(i).Equals("proj_catg_id"))
                  sb.Append(",").Append(pcatValMap.ContainsKey(dr.GetInt32(i)) ? pcatValMap[dr.GetInt32(i)] : defProjCatTypeVal);
                else if (dr.GetName(i).Equals("proj_catg_type_id"))
                  sb.Append(",").Append(pcatMap.ContainsKey(dr.GetInt32(i)) ? pcatMap[dr.GetInt32(i)] : defProjCatType);
                else if (dr.GetValue(i) is int) sb.Append(",").Append(dr.GetValue(i));
                else if (dr.GetValue(i) is double || dr.GetValue(i) is decimal)
                  sb.Append(",").Append(Math.Round(dr.GetDecimal(i), 2));
                else
                  sb.Append(",").Append(AlmeVo.Shares.Common.addEscape(dr.GetString(i), destDBType));
              }
              sb.Append(")");
              result = AlmeVo.Shares.Common.createObject(sb.ToString(), connDest, destDBType);
            }
            dr.Close();
          }
        }
      }
      catch (Exception e)
      {
        result = e.Message;
        Common.writeLog(result, "transferProjPcat");
      }
      finally
      {
        Common.destroyObject(cmd);
        pcatValMap = null;
        pcatMap = null;
      }
      // A result longer than ten characters, such as an error message, gets the last SQL text
      // appended to help find the failing statement.
      if (result.Length > 10) result += sb.ToString();
      return result;
    }

    // check the project in target database
    private int checkProjectInTarget(string proj_short_name, object conn)
    {
      object cmd = null;
      // Returns the destination proj_id whose short name matches exactly, or 0. The SQL Server
      // branch keeps the last match and the others keep the first.
      int projId = 0;
      try
      {
        if (sbDestConn != null && sbDestConn.Length > 10)
        {
          if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            cmd = new OracleCommand("select proj_id,clndr_id from project WHERE proj_short_name='" +
              proj_short_name.Replace("'", "''") + "'", (OracleConnection)conn);
            OracleDataReader dr = ((OracleCommand)cmd).ExecuteReader();
            if (dr.Read())
            {
              projId = dr.GetInt32(0);
            }
            dr.Close();
          }
          else if (destDBType.ToLower().Equals("sqlite"))
          {
            cmd = new SQLiteCommand("select proj_id,clndr_id from project WHERE proj_short_name='" +
              proj_short_name.Replace("'", "''") + "'", (SQLiteConnection)conn);
            SQLiteDataReader dr = ((SQLiteCommand)cmd).ExecuteReader();
            if (dr.Read())
            {
              projId = dr.GetInt32(0);
            }
            dr.Close();
          }
          else
          {
            cmd = new SqlCommand("select proj_id,clndr_id from project WHERE proj_short_name='" +
              proj_short_name.Replace("'", "''") + "'", (SqlConnection)conn);
            SqlDataReader dr = ((SqlCommand)cmd).ExecuteReader();
            while (dr.Read())
            {
              projId = dr.GetInt32(0);
            }
            dr.Close();
          }
        }
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message);
        Common.writeLog(e.Message, "checkProjectInTarget");
      }
      finally
      {
        Common.destroyObject(cmd);
      }
      return projId;
    }
    private int getObsId(int eps_id, object myConnDest)
    {
      int obs_id = 0;
      object cmd = null;
      try
      {
        // get obs_id with the eps_id
        if (sbDestConn != null && sbDestConn.Length > 10 && myConnDest != null)
        {
          if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            cmd = new OracleCommand("select obs_id FROM PROJWBS WHERE wbs_id=0" + eps_id, (OracleConnection)myConnDest);
            object result = ((OracleCommand)cmd).ExecuteScalar();
            // ExecuteScalar returns null when no row matches, and Convert.ToInt32(null) is 0, so a
            // missing EPS gives obs_id 0. A NULL obs_id also leaves 0.
            if (result != DBNull.Value) obs_id = Convert.ToInt32(result);
          }
          else if (destDBType.ToLower().Equals("sqlite"))
          {
            cmd = new SQLiteCommand("select obs_id FROM PROJWBS WHERE wbs_id=0" + eps_id, (SQLiteConnection)myConnDest);
            object result = ((SQLiteCommand)cmd).ExecuteScalar();
            if (result != DBNull.Value) obs_id = Convert.ToInt32(result);
          }
          else
          {
            cmd = new SqlCommand("select obs_id FROM PROJWBS WHERE wbs_id=0" + eps_id, (SqlConnection)myConnDest);
            object result = ((SqlCommand)cmd).ExecuteScalar();
            if (result != DBNull.Value) obs_id = Convert.ToInt32(result);
          }
        }
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message);
        Common.writeLog(e.Message, "GetObsId");
      }
      finally
      {
        Common.destroyObject(cmd);
      }
      return obs_id;
    }
    /// <summary>
    /// The baselines of proj_id are the undeleted PROJECT rows whose orig_proj_id equals it. Each
    /// is returned as "id|short_name". An error gives an empty list after a message box.
    /// </summary>
    private List<string> getBaseLineIds(int proj_id, object myConnSrc)
    {
      List<string> proj_ids = new List<string>();
      object cmd = null;
      object dr = null;
      try
      {
        if (sbSrcConn != null && sbSrcConn.Length > 10 && myConnSrc != null)
        {
          if (srcDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            cmd = new OracleCommand("select proj_id,proj_short_name FROM PROJECT WHERE delete_date is null and orig_proj_id=0" + proj_id, (OracleConnection)myConnSrc);
            dr = ((OracleCommand)cmd).ExecuteReader();
            while (((OracleDataReader)dr).Read())
            {
              proj_ids.Add(((OracleDataReader)dr).GetInt32(0) + "|" + ((OracleDataReader)dr).GetValue(1));
            }
          }
          else if (srcDBType.ToLower().Equals("sqlite"))
          {
            cmd = new SQLiteCommand("select proj_id,proj_short_name FROM PROJECT WHERE delete_date is null and orig_proj_id=0" + proj_id, (SQLiteConnection)myConnSrc);
            dr = ((SQLiteCommand)cmd).ExecuteReader();
            while (((SQLiteDataReader)dr).Read())
            {
              proj_ids.Add(((SQLiteDataReader)dr).GetInt32(0) + "|" + ((SQLiteDataReader)dr).GetValue(1));
            }
          }
          else
          {
            cmd = new SqlCommand("select proj_id,proj_short_name FROM PROJECT WHERE delete_date is null and orig_proj_id=0" + proj_id, (SqlConnection)myConnSrc);
            dr = ((SqlCommand)cmd).ExecuteReader();
            while (((SqlDataReader)dr).Read())
            {
              proj_ids.Add(((SqlDataReader)dr).GetInt32(0) + "|" + ((SqlDataReader)dr).GetValue(1));
            }
          }
        }
      }
      catch (Exception e)
      {
        MessageBox.Show(e.Message);
        Common.writeLog(e.Message, "GetBaselineIds");
      }
      finally
      {
        Common.destroyObject(cmd);
        Common.destroyObject(dr);
      }
      return proj_ids;
    }
    /// <summary>
    /// Maps wbs_short_name to wbs_id for WBS rows already under the given project; the first row
    /// read wins when names repeat. Errors are logged and give an empty or partial map.
    /// </summary>
    public Dictionary<string, int> getWbsNameMap(int nextProjId, object conn, string dbType)
    {
      Dictionary<string, int> wbs = new Dictionary<string, int>();
      object cmd = null;
      object dr = null;
      try
      {
        if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
        {
          cmd = new OracleCommand("select wbs_id,wbs_short_name from projwbs where proj_id=0" + nextProjId, (OracleConnection)conn);
          OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();
          dr = reader;
          while (reader.Read())
          {
            if (!wbs.ContainsKey(reader.GetString(1))) wbs.Add(reader.GetString(1), reader.GetInt32(0));
          }
          reader.Close();
        }
        else if (dbType.ToLower().Equals("sqlite"))
        {
          cmd = new SQLiteCommand("select wbs_id,wbs_short_name from projwbs where proj_id=0" + nextProjId, (SQLiteConnection)conn);
          SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
          dr = reader;
          while (reader.Read())
          {
            if (!wbs.ContainsKey(reader.GetString(1))) wbs.Add(reader.GetString(1), reader.GetInt32(0));
          }
          reader.Close();
        }
        else
        {
          cmd = new SqlCommand("select wbs_id,wbs_short_name from projwbs where proj_id=0" + nextProjId, (SqlConnection)conn);
          SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
          dr = reader;
          while (reader.Read())
          {
            if (!wbs.ContainsKey(reader.GetString(1))) wbs.Add(reader.GetString(1), reader.GetInt32(0));
          }
          reader.Close();
        }
      }
      catch (Exception e)
      {
        Common.writeLog(e.Message, "getWbsNameMap");
      }
      finally
      {
        Common.destroyObject(cmd);
        Common.destroyObject(dr);
      }
      return wbs;
    }
    /// <summary>
    /// Commits a check box click at once, so CellValueChanged fires on the click rather than when
    /// the cell loses focus.
    /// </summary>
    private void gridProjects_CurrentCellDirtyStateChanged(object sender, EventArgs e)
    {
      if (gridProjects.IsCurrentCellDirty && gridProjects.CurrentCell is DataGridViewCheckBoxCell)
      {
        gridProjects.CommitEdit(DataGridViewDataErrorContexts.Commit);
      }
    }

    private void gridProjects_CellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      // RowIndex > 0 leaves out the first row as well as the header; only the check box column
      // triggers the repaint.
      if (e.RowIndex > 0 && e.ColumnIndex == 0)
      {
        gridProjects.Invalidate();
      }
    }

    private void btnSelectAll_Click(object sender, EventArgs e)
    {
      // Sets bool values, which Convert.ToBoolean in btnStartCopy_Click reads directly.
      foreach (DataGridViewRow row in gridProjects.Rows)
      {
        row.Cells[0].Value = true;
      }
    }

    private void btnDeselectAll_Click(object sender, EventArgs e)
    {
      foreach (DataGridViewRow row in gridProjects.Rows)
      {
        row.Cells[0].Value = false;
      }
    }
    /// <summary>
    /// Shared by the Back buttons of all five code pages.
    /// </summary>
    private void btnBack1_Click(object sender, EventArgs e)
    {
      tabSteps.SelectTab("tabDestDB");
    }

    /// <summary>
    /// The shared Finish handler; unlike btnDone_Click it closes without asking.
    /// </summary>
    private void btnFinish1_Click(object sender, EventArgs e)
    {
      this.Dispose();
    }

    // copy projct codes from source database to target database
    private void btnProjCodes_Click(object sender, EventArgs e)
    {
      try
      {
        // Requires both tested strings. Each click opens new connections into connSrc and
        // connDest, which FrmCopyProjects_FormClosing releases.
        if (sbSrcConn != null && sbSrcConn.Length > 10 && sbDestConn != null && sbDestConn.Length > 10)
        {
          if (cboDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            connSrc = new OracleConnection(sbSrcConn.ToString());
            ((OracleConnection)connSrc).Open();
          }
          else if (cboDBType.Text.ToLower().Equals("sqlite"))
          {
            connSrc = new SQLiteConnection(sbSrcConn.ToString());
            ((SQLiteConnection)connSrc).Open();
          }
          else
          {
            connSrc = new SqlConnection(sbSrcConn.ToString());
            ((SqlConnection)connSrc).Open();
          }
          if (cboDestDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            connDest = new OracleConnection(sbDestConn.ToString());
            ((OracleConnection)connDest).Open();
          }
          else if (cboDestDBType.Text.ToLower().Equals("sqlite"))
          {
            connDest = new SQLiteConnection(sbDestConn.ToString());
            ((SQLiteConnection)connDest).Open();
          }
          else
          {
            connDest = new SqlConnection(sbDestConn.ToString());
            ((SqlConnection)connDest).Open();
          }
          // Types are copied first. Values follow only when the type map is not empty, and the
          // counts shown are the sizes of the returned maps.
          Dictionary<int, int> pcatMap = AlmeVo.Shares.PcatVal.addPcatTypesFromSrcToDest(connSrc, cboDBType.Text, connDest, cboDestDBType.Text);
          txtMesg1.Text = "Total " + pcatMap.Count + " Project Types are copied.\r\n";
          if (pcatMap.Count > 0)
          {
            // pcatMap now holds the value map, so the second count is of values, not types.
            pcatMap = AlmeVo.Shares.PcatVal.addPcatValsFromSrcToDest(pcatMap, connSrc, cboDBType.Text, connDest, cboDestDBType.Text);
            txtMesg1.Text += "Total " + pcatMap.Count + " Project Codes are copied.\r\n";
          }
          txtMesg1.Text += "The operation of copying project codes is completed.";
        }
        else
        {
          txtMesg1.Text = "Please make sure the source database and destination database are connected successfully.";
        }
      }
      catch (Exception ex)
      {
        txtMesg1.Text = ex.Message;
      }
    }

    // copy Activity Codes from source database to target database
    private void btnCopyActvCodes_Click(object sender, EventArgs e)
    {
      try
      {
        // Answering No returns before any connection is opened.
        if (MessageBox.Show("All activity codes will be converted global level. Do you like to continue?", "Convert to Global?", MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
          return;
        if (sbSrcConn != null && sbSrcConn.Length > 10 && sbDestConn != null && sbDestConn.Length > 10)
        {
          if (cboDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            connSrc = new OracleConnection(sbSrcConn.ToString());
            ((OracleConnection)connSrc).Open();
          }
          else if (cboDBType.Text.ToLower().Equals("sqlite"))
          {
            connSrc = new SQLiteConnection(sbSrcConn.ToString());
            ((SQLiteConnection)connSrc).Open();
          }
          else
          {
            connSrc = new SqlConnection(sbSrcConn.ToString());
            ((SqlConnection)connSrc).Open();
          }
          if (cboDestDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            connDest = new OracleConnection(sbDestConn.ToString());
            ((OracleConnection)connDest).Open();
          }
          else if (cboDestDBType.Text.ToLower().Equals("sqlite"))
          {
            connDest = new SQLiteConnection(sbDestConn.ToString());
            ((SQLiteConnection)connDest).Open();
          }
          else
          {
            connDest = new SqlConnection(sbDestConn.ToString());
            ((SqlConnection)connDest).Open();
          }
          AlmeVo.Shares.Task.projIdMap = projIdMap;
          // Activity types are copied with both leading ids 0 and epsIdMap passed for translation.
          // Codes follow only when a type was mapped.
          Dictionary<int, int> actvTypeMap = AlmeVo.Shares.ActvCode.addActvTypesFromSrcToDest(0, 0, epsIdMap, connSrc, cboDBType.Text, connDest, cboDestDBType.Text);
          txtMesg2.Text = "Total " + actvTypeMap.Count + " Activity Types are copied from the source database to the destination database.\r\n";
          if (actvTypeMap.Count > 0)
          {
            actvTypeMap = AlmeVo.Shares.ActvCode.addActvCodesFromSrcToDest(actvTypeMap, connSrc, cboDBType.Text, connDest, cboDestDBType.Text);
            txtMesg2.Text += "Total " + actvTypeMap.Count + " Activity Codes are copied from the source database to the destination database.\r\n";
          }
          txtMesg2.Text += "The operation of copying activity codes is completed.";
        }
        else
        {
          txtMesg2.Text = "Please make sure the source database and destination database are connected successfully.";
        }
      }
      catch (Exception ex)
      {
        txtMesg2.Text += "Error: " + ex.Message;
      }
    }

    // copy UDF from source database to target database
    private void btnCopyUDFs_Click(object sender, EventArgs e)
    {
      try
      {
        if (sbSrcConn != null && sbSrcConn.Length > 10 && sbDestConn != null && sbDestConn.Length > 10)
        {
          if (cboDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            connSrc = new OracleConnection(sbSrcConn.ToString());
            ((OracleConnection)connSrc).Open();
          }
          else if (cboDBType.Text.ToLower().Equals("sqlite"))
          {
            connSrc = new SQLiteConnection(sbSrcConn.ToString());
            ((SQLiteConnection)connSrc).Open();
          }
          else
          {
            connSrc = new SqlConnection(sbSrcConn.ToString());
            ((SqlConnection)connSrc).Open();
          }
          if (cboDestDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            connDest = new OracleConnection(sbDestConn.ToString());
            ((OracleConnection)connDest).Open();
          }
          else if (cboDestDBType.Text.ToLower().Equals("sqlite"))
          {
            connDest = new SQLiteConnection(sbDestConn.ToString());
            ((SQLiteConnection)connDest).Open();
          }
          else
          {
            connDest = new SqlConnection(sbDestConn.ToString());
            ((SqlConnection)connDest).Open();
          }
          Dictionary<int, int> udfMap = AlmeVo.Shares.UDF.addUDFTypesFromSrcToDest(connSrc, cboDBType.Text, connDest, cboDestDBType.Text);
          txtMesg3.Text = "Total " + udfMap.Count + " UDF Types are copied from the source database to the destination database.\r\n";
          if (udfMap.Count > 0)
          {
            udfMap = AlmeVo.Shares.UDF.addUDFCodesFromSrcToDest(udfMap, connSrc, cboDBType.Text, connDest, cboDestDBType.Text);
            txtMesg3.Text += "Total " + udfMap.Count + " UDFs are copied from the source database to the destination database.\r\n";
          }
          txtMesg3.Text += "The operation of copying UDFs is completed.\r\n";

          // After the UDF types and codes are copied, checkUDFValues runs on the destination
          // alone.
          AlmeVo.Shares.UDF.checkUDFValues(connDest, cboDestDBType.Text);
          txtMesg3.Text += "Synchronizing UDFValue table is completed.";
        }
        else
        {
          txtMesg3.Text = "Please make sure the source database and destination database are connected successfully.";
        }
      }
      catch (Exception ex)
      {
        txtMesg3.Text += ex.Message;
      }
    }

    // copy cost account from source database to target database
    private void btnCopyCostAccts_Click(object sender, EventArgs e)
    {
      try
      {
        if (sbSrcConn != null && sbSrcConn.Length > 10 && sbDestConn != null && sbDestConn.Length > 10)
        {
          if (cboDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            connSrc = new OracleConnection(sbSrcConn.ToString());
            ((OracleConnection)connSrc).Open();
          }
          else if (cboDBType.Text.ToLower().Equals("sqlite"))
          {
            connSrc = new SQLiteConnection(sbSrcConn.ToString());
            ((SQLiteConnection)connSrc).Open();
          }
          else
          {
            connSrc = new SqlConnection(sbSrcConn.ToString());
            ((SqlConnection)connSrc).Open();
          }
          if (cboDestDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            connDest = new OracleConnection(sbDestConn.ToString());
            ((OracleConnection)connDest).Open();
          }
          else if (cboDestDBType.Text.ToLower().Equals("sqlite"))
          {
            connDest = new SQLiteConnection(sbDestConn.ToString());
            ((SQLiteConnection)connDest).Open();
          }
          else
          {
            connDest = new SqlConnection(sbDestConn.ToString());
            ((SqlConnection)connDest).Open();
          }
          // Copies accounts only; the message reports how many entries the returned map holds.
          Dictionary<int, int> acctMap = AlmeVo.Shares.Account.addAccountsFromSrcToDest(connSrc, cboDBType.Text, connDest, cboDestDBType.Text);
          txtMesg4.Text = "Total " + acctMap.Count + " Cost Accounts are copied from the source database to the destination database.\r\n";
          txtMesg4.Text += "The operation of copying Cost Accounts is completed.\r\n";
        }
        else
        {
          txtMesg4.Text = "Please make sure the source database and destination database are connected successfully.";
        }
      }
      catch (Exception ex)
      {
        txtMesg4.Text += ex.Message;
      }
    }
    // copy Resource Codes from source database to target database
    private void btnCopyRsrcCodes_Click(object sender, EventArgs e)
    {
      try
      {
        if (sbSrcConn != null && sbSrcConn.Length > 10 && sbDestConn != null && sbDestConn.Length > 10)
        {
          if (cboDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            connSrc = new OracleConnection(sbSrcConn.ToString());
            ((OracleConnection)connSrc).Open();
          }
          else if (cboDBType.Text.ToLower().Equals("sqlite"))
          {
            connSrc = new SQLiteConnection(sbSrcConn.ToString());
            ((SQLiteConnection)connSrc).Open();
          }
          else
          {
            connSrc = new SqlConnection(sbSrcConn.ToString());
            ((SqlConnection)connSrc).Open();
          }
          if (cboDestDBType.Text.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
          {
            connDest = new OracleConnection(sbDestConn.ToString());
            ((OracleConnection)connDest).Open();
          }
          else if (cboDestDBType.Text.ToLower().Equals("sqlite"))
          {
            connDest = new SQLiteConnection(sbDestConn.ToString());
            ((SQLiteConnection)connDest).Open();
          }
          else
          {
            connDest = new SqlConnection(sbDestConn.ToString());
            ((SqlConnection)connDest).Open();
          }
          // Follows the same two steps as project codes: types first, then values when any types
          // were mapped.
          Dictionary<int, int> rcatMap = AlmeVo.Shares.RcatVal.addRcatTypesFromSrcToDest(connSrc, cboDBType.Text, connDest, cboDestDBType.Text);
          txtMesg5.Text = "Total " + rcatMap.Count + " Resource Code Types are copied.\r\n";
          if (rcatMap.Count > 0)
          {
            rcatMap = AlmeVo.Shares.RcatVal.addRcatValsFromSrcToDest(rcatMap, connSrc, cboDBType.Text, connDest, cboDestDBType.Text);
            txtMesg5.Text += "Total " + rcatMap.Count + " Resource Codes are copied.\r\n";
          }
          txtMesg5.Text += "The operation of copying resource codes is completed.";
        }
        else
        {
          txtMesg5.Text = "Please make sure the source database and destination database are connected successfully.";
        }
      }
      catch (Exception ex)
      {
        txtMesg5.Text = ex.Message;
      }
    }
    /// <summary>
    /// Copies the source EPS under the checked destination EPS, using the connections opened by
    /// loadProjects and loadEPS. epsIdMap is passed in, and btnStartCopy_Click later uses it to
    /// place projects. After success the button is disabled, so the EPS is not copied twice.
    /// </summary>
    private void btnCopyEPS_Click(object sender, EventArgs e)
    {
      int eps_id = treeEPS.Nodes.Count > 0 ? getCheckedEPS(treeEPS.Nodes[0]) : 0;
      if (treeEPS.Nodes.Count > 0 && eps_id > 0)
      {
        AlmeVo.Shares.Task.projIdMap = projIdMap;
        string result = AlmeVo.Shares.EPS.addEPSFromSrcToDest(eps_id, epsIdMap, connSrc, cboDBType.Text, connDest, cboDestDBType.Text);
        if (string.IsNullOrEmpty(result))
        {
          MessageBox.Show("EPS have been copied to the destination.");
          btnCopyEPS.Enabled = false;
        }
        else MessageBox.Show("EPS Copy Error: " + result);
      }
      else MessageBox.Show("Please select an EPS as the parent for the new EPS in the destionation database.");

    }
  }
}
