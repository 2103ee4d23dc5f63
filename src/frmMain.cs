/*
 * Main window of the maintenance utility: its buttons and menu items open the SQL Server and
 * Oracle windows and the separate tool windows. One FrmMSSQL, one FrmOracle and one FrmFixOracle
 * are kept in fields and reused, and each is recreated only when it is null or disposed. The SQL
 * Server and Oracle menu items pass their action to the shared window through click_broker with a
 * keyword, while the other items build a fresh window on each click. FormClosing closes and
 * disposes the kept windows.
 */
using AlmeVo.Shares;
using System;
using System.Windows.Forms;

namespace AlmeVo
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Builds the controls and wires the click handlers declared in the designer part; the
        /// shared windows are not created here but on first use.
        /// </summary>
        public frmMain()
        {
            
            InitializeComponent();
        }
    
        /// <summary>
        /// Disposes the form only on Yes; No leaves the utility running. mnuExit_Click repeats this
        /// logic, so a change to the prompt belongs in both.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure to close this utility?", "Exit Alert", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                this.Dispose();
            }
        }

        private void mnuExit_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Are you sure to close this utility?", "Exit Alert", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// The window is recreated when null or disposed because a form shown modeless and then
        /// closed is disposed, while one closed after ShowDialog is only hidden and can be shown
        /// again.
        /// </summary>
        private void btnMSSQL_Click(object sender, EventArgs e)
        {
            if(frmMSSQL == null || frmMSSQL.IsDisposed) frmMSSQL = new FrmMSSQL();
            // ShowDialog on a form that is already visible throws InvalidOperationException, which
            // is why the Visible check comes first.
            if (frmMSSQL.Visible) frmMSSQL.Activate(); // a menu item has shown it modeless
            else frmMSSQL.ShowDialog(this);
        }

        /// <summary>
        /// Same reuse pattern as btnMSSQL_Click, applied to the Oracle window that the Oracle menu
        /// items also use.
        /// </summary>
        private void btnOracle_Click(object sender, EventArgs e)
        {
                        
            if (frmOracle == null || frmOracle.IsDisposed) frmOracle = new FrmOracle();
            if (frmOracle.Visible) frmOracle.Activate();
            else frmOracle.ShowDialog(this);

        }
        /// <summary>
        /// Kept after the first click, so the same Fix Drarotro Database window is reshown instead
        /// of opening a second one.
        /// </summary>
        private FrmFixOracle fixOra;
        /// <summary>
        /// Opens the window modeless with this form as owner, so the main menu stays usable while
        /// it is open.
        /// </summary>
        private void mnuFixDrarotroDB_Click(object sender, EventArgs e)
        {
            
            if (fixOra == null || fixOra.IsDisposed) fixOra = new FrmFixOracle();
            fixOra.Show(this);
            
        }

        /// <summary>
        /// A new modal dialog is created on each click, and nothing from it is kept in this form.
        /// </summary>
        private void mnuOracleSetup_Click(object sender, EventArgs e)
        {
            FrmOracleConnection frmOraCon = new FrmOracleConnection();
            frmOraCon.ShowDialog(this);
        }

        /// <summary>
        /// Shared by btnOracle_Click and the Oracle menu items, so all of them act on the same
        /// window instance.
        /// </summary>
        private FrmOracle frmOracle;
        /// <summary>
        /// The keyword passed here is what selects the action inside click_broker, so it must match
        /// the text that method compares against.
        /// </summary>
        private void mnuOracleTestConnection_Click(object sender, EventArgs e)
        {
            
            if (frmOracle == null || frmOracle.IsDisposed) frmOracle = new FrmOracle();
            frmOracle.click_broker(sender, e, "TEST");

        }

        /// <summary>
        /// Same as the test item, with the BACKUP keyword.
        /// </summary>
        private void mnuOracleBackup_Click(object sender, EventArgs e)
        {

            if (frmOracle == null || frmOracle.IsDisposed) frmOracle = new FrmOracle();
            frmOracle.click_broker(sender, e, "BACKUP");
        }

        /// <summary>
        /// Same as the test item, with the RESTORE keyword.
        /// </summary>
        private void mnuOracleRestore_Click(object sender, EventArgs e)
        {
            if (frmOracle == null || frmOracle.IsDisposed) frmOracle = new FrmOracle();
            frmOracle.click_broker(sender, e, "RESTORE");
        }

        /// <summary>
        /// Closes and disposes each kept window so none stays open after the main form goes; a
        /// field that was never assigned stays null and is skipped.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (fixOra != null)
            {
                fixOra.Close(); fixOra.Dispose();
            }
            if (frmOracle !=null)
            {
                frmOracle.Close();frmOracle.Dispose();
            }
            if (frmMSSQL !=null)
            {
                frmMSSQL.Close(); frmMSSQL.Dispose();
            }
        }
        /// <summary>
        /// Shared by btnMSSQL_Click and every SQL Server menu item, created lazily like the Oracle
        /// field.
        /// </summary>
        private FrmMSSQL frmMSSQL;
        /// <summary>
        /// Unlike the Oracle setup dialog, this connection window opens modeless, so a new copy
        /// appears on every click.
        /// </summary>
        private void mnuMSSQLSettings_Click(object sender, EventArgs e)
        {
            FrmConnection fc = new FrmConnection();
            fc.Show(this);
        }

        /// <summary>
        /// Each SQL Server menu item repeats the null-or-disposed check before forwarding, so any
        /// of them can be the first to create the window.
        /// </summary>
        private void mnuMSSQLTest_Click(object sender, EventArgs e)
        {
            if (frmMSSQL == null || frmMSSQL.IsDisposed) frmMSSQL = new FrmMSSQL();
            frmMSSQL.click_broker(sender, e, "TEST");
        }

        private void mnuMSSQLBackup_Click(object sender, EventArgs e)
        {
            if (frmMSSQL == null || frmMSSQL.IsDisposed) frmMSSQL = new FrmMSSQL();
            frmMSSQL.click_broker(sender, e, "BACKUP");
        }

        private void mnuMSSQLRestore_Click(object sender, EventArgs e)
        {
            if (frmMSSQL == null || frmMSSQL.IsDisposed) frmMSSQL = new FrmMSSQL();
            frmMSSQL.click_broker(sender, e, "RESTORE");
        }

        /// <summary>
        /// The keywords mix letter case (TEST, EventCode, BGJobs), so copy them exactly as written
        /// when adding an action.
        /// </summary>
        private void mnuRunP6BGJobs_Click(object sender, EventArgs e)
        {
            if (frmMSSQL == null || frmMSSQL.IsDisposed) frmMSSQL = new FrmMSSQL();
            frmMSSQL.click_broker(sender, e, "BGJobs");
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            if (P6PasswdTool.isP6PasswdEqual("admin", "SHA-256:2B6A16C61E3B80A3:2710:9C10C94FEBE957337A75E92182C29270B8760F054038705CDDA65A4E067A08FB"))
                Console.WriteLine("admin password is correct!");
            else Console.WriteLine("admin password is wrong!");
            Console.WriteLine(P6PasswdTool.encrypt("admin"));
        }

        /// <summary>
        /// A new modeless window is made on each click, so repeated clicks open several copies.
        /// </summary>
        private void mnuAbout_Click(object sender, EventArgs e)
        {
            FrmAboutBox fam = new FrmAboutBox();
            fam.Show(this);
        }

        private void mnuHowTo_Click(object sender, EventArgs e)
        {
            FrmHowto fh = new FrmHowto();
            fh.Show(this);
        }

        /// <summary>
        /// Both fix items use the same keywords for SQL Server and Oracle; the field they go
        /// through decides which database the action targets.
        /// </summary>
        private void mnuFixEventCodeErrors_Click(object sender, EventArgs e)
        {
            if (frmMSSQL == null || frmMSSQL.IsDisposed) frmMSSQL = new FrmMSSQL();
            frmMSSQL.click_broker(sender, e, "EventCode");
        }

        private void mnuFixUserLoginError_Click(object sender, EventArgs e)
        {
            if (frmMSSQL == null || frmMSSQL.IsDisposed) frmMSSQL = new FrmMSSQL();
            frmMSSQL.click_broker(sender, e, "UserLogin");
        }

        /// <summary>
        /// Oracle counterpart of mnuFixEventCodeErrors_Click, sent through the shared Oracle
        /// window.
        /// </summary>
        private void mnuFixEventCodeErrorsOra_Click(object sender, EventArgs e)
        {
            if (frmOracle == null || frmOracle.IsDisposed) frmOracle = new FrmOracle();
            frmOracle.click_broker(sender, e, "EventCode");
        }

        private void mnuFixUserLoginFailureOra_Click(object sender, EventArgs e)
        {
            if (frmOracle == null || frmOracle.IsDisposed) frmOracle = new FrmOracle();
            frmOracle.click_broker(sender, e, "UserLogin");
        }

        

        /// <summary>
        /// Modal with this form as owner, so the main window is blocked until the dialog closes.
        /// </summary>
        private void mnuSetKeepInterval_Click(object sender, EventArgs e)
        {
            KeepIntervalForm keepIntervalForm = new KeepIntervalForm();
            keepIntervalForm.ShowDialog(this);
        }

        private void mnuFixTwoDefaultCalendars_Click(object sender, EventArgs e)
        {
            FrmTwoCalendars frmTwocals = new FrmTwoCalendars();
            frmTwocals.ShowDialog(this);
        }

        /// <summary>
        /// One window class serves every copy item; the parameterless constructor is used for
        /// projects, and the other items pass a mode string.
        /// </summary>
        private void mnuCopyProjects_Click(object sender, EventArgs e)
        {
            FrmCopyProjects frmCopyProj = new FrmCopyProjects();
            frmCopyProj.Show(this);
        }

        /// <summary>
        /// The mode string picks what the shared copy window works on; here it is projCodes.
        /// </summary>
        private void mnuCopyProjectCodes_Click(object sender, EventArgs e)
        {
            FrmCopyProjects frmCopyProj = new FrmCopyProjects("projCodes");
            frmCopyProj.Show(this);
        }

        private void mnuCopyActivityCodes_Click(object sender, EventArgs e)
        {
            FrmCopyProjects frmCopyProj = new FrmCopyProjects("actvCodes");
            frmCopyProj.Show(this);
        }

        private void mnuCopyResourceCodes_Click(object sender, EventArgs e)
        {
            FrmCopyProjects frmCopyProj = new FrmCopyProjects("rsrcCodes");
            frmCopyProj.Show(this);
        }

        private void mnuCopyUDFs_Click(object sender, EventArgs e)
        {
            FrmCopyProjects frmCopyProj = new FrmCopyProjects("UDFs");
            frmCopyProj.Show(this);
        }

        private void mnuCopyCostAccounts_Click(object sender, EventArgs e)
        {
            FrmCopyProjects frmCopyProj = new FrmCopyProjects("CostAccts");
            frmCopyProj.Show(this);
        }

        private void mnuRemoveDuplicatedUsers_Click(object sender, EventArgs e)
        {
            FrmRemoveDuplicatedUsers frmRemoveDUsers = new FrmRemoveDuplicatedUsers();
            frmRemoveDUsers.Show(this);
        }

        /// <summary>
        /// FrmCheckCodes handles activity codes only, while mnuCheckAllCodes_Click opens
        /// FrmCheckAllCodes.
        /// </summary>
        private void mnuCheckActvCodes_Click(object sender, EventArgs e)
        {
            FrmCheckCodes frmCheckActvCodes = new FrmCheckCodes();
            frmCheckActvCodes.Show(this);
        }

        private void mnuClaimDigger_Click(object sender, EventArgs e)
        {
            FrmClaimDigger frmClaimDigger = new FrmClaimDigger();
            frmClaimDigger.Show(this);
        }

        private void mnuExportCodes_Click(object sender, EventArgs e)
        {
            FrmExportCodes frmExportCodes = new FrmExportCodes();
            frmExportCodes.Show(this);
        }

        private void mnuImportCodes_Click(object sender, EventArgs e)
        {
            FrmImportCodes frmImportCodes = new FrmImportCodes();
            frmImportCodes.Show(this);
        }

        private void mnuLicense_Click(object sender, EventArgs e)
        {
            FrmLicense frmLicense = new FrmLicense();
            frmLicense.Show(this);
        }

        /// <summary>
        /// ShowDialog is called without an owner here, unlike the modal calls above, so the dialog
        /// is not tied to this form.
        /// </summary>
        private void mnuCheckAllCodes_Click(object sender, EventArgs e)
        {
            FrmCheckAllCodes frmCheckAllCodes = new FrmCheckAllCodes();
            frmCheckAllCodes.ShowDialog();
        }

        private void mnuUserPrefer_Click(object sender, EventArgs e)
        {
            // FrmDatabaseInfo takes a prompt and an initial value; here the initial value is
            // admin.
            FrmDatabaseInfo uidb = new FrmDatabaseInfo("Enter Drarotro P6 user name to remove the preferences:", "admin");
            uidb.ShowDialog();
        }

        private void mnuProjComparison_Click(object sender, EventArgs e)
        {
            FrmProjectsCompare fpc = new FrmProjectsCompare();
            fpc.ShowDialog();
        }

        private void mnuProjCopyPasteError_Click(object sender, EventArgs e)
        {
            // The same dialog class is reused with a different prompt, which is the only thing
            // that sets this item apart from mnuUserPrefer_Click.
            FrmDatabaseInfo fdb = new FrmDatabaseInfo("Fix Project Copy/Paste Issue", "");
            fdb.ShowDialog();
        }
    }
}
