/*
 * Lists baseline projects whose non-root WBS rows point to a parent outside their own project,
 * with a count per baseline, and lets the user re-parent those rows in one update. Loading the
 * form runs the grouped query into the list view; Fix runs the update and then reruns the load
 * handler so the list shows what is left. Both statements share one WHERE fragment, so the rows
 * counted and the rows updated are picked by the same rule. The settings object is created by the
 * load handler and reused by Fix.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using AlmeVo.Shares;

namespace AlmeVo
{
    /// <summary>
    /// Baselines (PROJECT rows with orig_proj_id set) whose WBS rows hang on a parent outside their
    /// own project break Claim Digger and Update Baselines. They are listed, and Fix re-parents
    /// those rows to the baseline's own project node (proj_node_flag 'Y').
    /// </summary>
    public class FrmClaimDigger : Form
    {
        private Label label1;
        private ListView lstBaselines;
        private ColumnHeader Baseline;
        private ColumnHeader Count;
        private Button btnFix;
        private Button btnExit;
        private Label lblResult;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Created lazily by the load handler; btnFix_Click uses it as it stands, so Fix depends on
        /// the form having loaded first.
        /// </summary>
        private Settings_Util settings;
        // WBS rows of baselines, apart from the project nodes, whose parent is not in their project.
        private const string SQL_WRONG_PARENT = "PROJWBS.proj_node_flag='N' AND PROJWBS.proj_id IN (SELECT proj_id FROM PROJECT WHERE orig_proj_id IS NOT NULL) "
            + "AND PROJWBS.parent_wbs_id NOT IN (SELECT x.wbs_id FROM PROJWBS x WHERE x.proj_id=PROJWBS.proj_id)";

        public FrmClaimDigger()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            lstBaselines = new ListView();
            Baseline = new ColumnHeader();
            Count = new ColumnHeader();
            btnFix = new Button();
            btnExit = new Button();
            lblResult = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            label1.ForeColor = Color.Firebrick;
            label1.Location = new Point(14, 24);
            label1.Name = "label1";
            label1.Text = "Baselines with WBS outside their project";
            // 
            // lstBaselines
            // 
            lstBaselines.Columns.AddRange(new ColumnHeader[] {
                Baseline,
                Count});
            lstBaselines.FullRowSelect = true;
            lstBaselines.GridLines = true;
            lstBaselines.Location = new Point(12, 51);
            lstBaselines.Name = "lstBaselines";
            lstBaselines.Size = new Size(360, 260);
            lstBaselines.TabIndex = 1;
            lstBaselines.UseCompatibleStateImageBehavior = false;
            lstBaselines.View = View.Details;
            // 
            // Baseline
            // 
            Baseline.Text = "Baseline";
            Baseline.Width = 240;
            // 
            // Count
            // 
            Count.Text = "WBS Rows";
            Count.Width = 100;
            // 
            // btnFix
            // 
            btnFix.BackColor = Color.PapayaWhip;
            btnFix.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            btnFix.ForeColor = Color.DarkRed;
            btnFix.Location = new Point(385, 91);
            btnFix.Name = "btnFix";
            btnFix.Size = new Size(113, 29);
            btnFix.TabIndex = 2;
            btnFix.Text = "Fix";
            btnFix.UseVisualStyleBackColor = false;
            btnFix.Click += new EventHandler(btnFix_Click);
            // 
            // btnExit
            // 
            btnExit.BackColor = Color.PapayaWhip;
            btnExit.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            btnExit.ForeColor = Color.DarkRed;
            btnExit.Location = new Point(385, 51);
            btnExit.Name = "btnExit";
            btnExit.Size = new Size(113, 29);
            btnExit.TabIndex = 3;
            btnExit.Text = "Exit";
            btnExit.UseVisualStyleBackColor = false;
            btnExit.Click += new EventHandler(btnExit_Click);
            // 
            // lblResult
            // 
            lblResult.AutoSize = true;
            lblResult.ForeColor = Color.Red;
            lblResult.Location = new Point(14, 325);
            lblResult.Name = "lblResult";
            // 
            // FrmClaimDigger
            // 
            this.AutoScaleDimensions = new SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(515, 360);
            this.Controls.Add(lblResult);
            this.Controls.Add(btnExit);
            this.Controls.Add(btnFix);
            this.Controls.Add(lstBaselines);
            this.Controls.Add(label1);
            this.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FrmClaimDigger";
            this.Text = "Fix Claim Digger/Update Baselines";
            this.Load += new EventHandler(FrmClaimDigger_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void FrmClaimDigger_Load(object sender, EventArgs e)
        {
            IDbCommand cmd = null;
            IDataReader dr = null;
            lstBaselines.Items.Clear();
            try
            {
                if (settings == null) settings = new Settings_Util();
                // Grouping by proj_id as well as proj_short_name keeps two baselines with the same
                // short name on separate rows; column 1 is the number of offending WBS rows.
                cmd = SettingsCommand.create(settings, "SELECT p.proj_short_name, COUNT(*) FROM PROJWBS INNER JOIN PROJECT p ON p.proj_id=PROJWBS.proj_id WHERE "
                    + SQL_WRONG_PARENT + " GROUP BY p.proj_id, p.proj_short_name ORDER BY p.proj_id");
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    lstBaselines.Items.Add(new ListViewItem(new string[] { Convert.ToString(dr.GetValue(0)), Convert.ToString(dr.GetValue(1)) }));
                }
                // Items.Count counts baselines, not WBS rows: two baselines with 3 and 5 bad rows
                // read as 2.
                lblResult.Text = lstBaselines.Items.Count + " baselines have WBS rows outside their project.";
            }
            catch (Exception exc)
            {
                lblResult.Text = exc.Message;
                Common.writeLog(exc.Message, "ClaimDigger");
            }
            finally
            {
                Common.destroyObject(dr);
                Common.destroyObject(cmd);
            }
        }

        private void btnFix_Click(object sender, EventArgs e)
        {
            IDbCommand cmd = null;
            try
            {
                // The subquery picks the row flagged as project node in the same proj_id as the
                // row being updated, so each row moves under the root of its own baseline.
                cmd = SettingsCommand.create(settings, "UPDATE PROJWBS SET parent_wbs_id=(SELECT n.wbs_id FROM PROJWBS n WHERE n.proj_id=PROJWBS.proj_id AND n.proj_node_flag='Y') WHERE "
                    + SQL_WRONG_PARENT);
                int count = cmd.ExecuteNonQuery();
                // The reload writes its own summary into lblResult, so the update count is set
                // after it to be the text left showing.
                FrmClaimDigger_Load(sender, e);
                lblResult.Text = count + " WBS rows have been moved under their baseline's project node.";
            }
            catch (Exception exc)
            {
                lblResult.Text = exc.Message;
                Common.writeLog(exc.Message, "ClaimDigger");
            }
            finally
            {
                Common.destroyObject(cmd);
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
