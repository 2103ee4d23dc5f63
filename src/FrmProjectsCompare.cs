/*
 * Lets the user pick two projects and lists the PROJECT settings columns whose values differ
 * between them. On load, both combo boxes are filled from Project.loadProjects, and the proj_id of
 * each entry is kept in projIds at the same index, so a combo SelectedIndex maps straight to an
 * id. Compare reads one row per project with readSettings, which selects SETTING_COLUMNS in their
 * listed order. It then walks the two value arrays side by side and adds a list row for each
 * column whose string forms differ. Errors are shown in lblResult and written to the log.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using AlmeVo.Shares;

namespace AlmeVo
{
    /// <summary>
    /// Two projects from Project.loadProjects; Compare lists the PROJECT settings columns whose
    /// values differ.
    /// </summary>
    public class FrmProjectsCompare : Form
    {
        private ComboBox cboProject1;
        private ComboBox cboProject2;
        private ListView lstSettings;
        private ColumnHeader Setting;
        private ColumnHeader Project1;
        private ColumnHeader Project2;
        private Button btnCompare;
        private Button btnExit;
        private Label lblResult;
        private System.ComponentModel.IContainer components = null;
        private Settings_Util settings;
        /// <summary>
        /// Parallel to the Items of both combo boxes: index i holds the proj_id of item i, so all
        /// three lists must always be added to together.
        /// </summary>
        private List<int> projIds = new List<int>();
        // The settings fields of Shares/Project.cs that the project copy reads from PROJECT too.
        private const string SETTING_COLUMNS = "fy_start_month_num,rsrc_self_add_flag,allow_complete_flag,rsrc_multi_assign_flag,step_complete_flag,cost_qty_recalc_flag,"
            + "batch_sum_flag,name_sep_char,def_complete_pct_type,acct_id,clndr_id,sum_base_proj_id,task_code_base,task_code_step,priority_num,wbs_max_sum_level,"
            + "strgy_priority_num,critical_drtn_hr_cnt,def_cost_per_qty,def_duration_type,task_code_prefix,def_qty_type,def_rate_type,add_act_remain_flag,"
            + "act_this_per_link_flag,def_task_type,act_pct_link_flag,critical_path_type,task_code_prefix_flag,def_rollup_dates_flag,use_project_baseline_flag,"
            + "rem_target_link_flag,reset_planned_flag,allow_neg_act_flag,sum_assign_level";

        public FrmProjectsCompare()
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
            cboProject1 = new ComboBox();
            cboProject2 = new ComboBox();
            lstSettings = new ListView();
            Setting = new ColumnHeader();
            Project1 = new ColumnHeader();
            Project2 = new ColumnHeader();
            btnCompare = new Button();
            btnExit = new Button();
            lblResult = new Label();
            this.SuspendLayout();
            // 
            // cboProject1
            // 
            cboProject1.DropDownStyle = ComboBoxStyle.DropDownList;
            cboProject1.Location = new Point(12, 20);
            cboProject1.Name = "cboProject1";
            cboProject1.Size = new Size(300, 28);
            cboProject1.TabIndex = 0;
            // 
            // cboProject2
            // 
            cboProject2.DropDownStyle = ComboBoxStyle.DropDownList;
            cboProject2.Location = new Point(322, 20);
            cboProject2.Name = "cboProject2";
            cboProject2.Size = new Size(300, 28);
            cboProject2.TabIndex = 1;
            // 
            // lstSettings
            // 
            lstSettings.Columns.AddRange(new ColumnHeader[] {
                Setting,
                Project1,
                Project2});
            lstSettings.FullRowSelect = true;
            lstSettings.GridLines = true;
            lstSettings.Location = new Point(12, 60);
            lstSettings.Name = "lstSettings";
            lstSettings.Size = new Size(610, 340);
            lstSettings.TabIndex = 2;
            lstSettings.UseCompatibleStateImageBehavior = false;
            lstSettings.View = View.Details;
            // 
            // Setting
            // 
            Setting.Text = "Setting";
            Setting.Width = 250;
            // 
            // Project1
            // 
            Project1.Text = "Project 1";
            Project1.Width = 170;
            // 
            // Project2
            // 
            Project2.Text = "Project 2";
            Project2.Width = 170;
            // 
            // btnCompare
            // 
            btnCompare.BackColor = Color.PapayaWhip;
            btnCompare.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            btnCompare.ForeColor = Color.DarkRed;
            btnCompare.Location = new Point(635, 20);
            btnCompare.Name = "btnCompare";
            btnCompare.Size = new Size(113, 29);
            btnCompare.TabIndex = 3;
            btnCompare.Text = "Compare";
            btnCompare.UseVisualStyleBackColor = false;
            btnCompare.Click += new EventHandler(btnCompare_Click);
            // 
            // btnExit
            // 
            btnExit.BackColor = Color.PapayaWhip;
            btnExit.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            btnExit.ForeColor = Color.DarkRed;
            btnExit.Location = new Point(635, 60);
            btnExit.Name = "btnExit";
            btnExit.Size = new Size(113, 29);
            btnExit.TabIndex = 4;
            btnExit.Text = "Exit";
            btnExit.UseVisualStyleBackColor = false;
            btnExit.Click += new EventHandler(btnExit_Click);
            // 
            // lblResult
            // 
            lblResult.AutoSize = true;
            lblResult.ForeColor = Color.Red;
            lblResult.Location = new Point(14, 412);
            lblResult.Name = "lblResult";
            // 
            // FrmProjectsCompare
            // 
            this.AutoScaleDimensions = new SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(760, 445);
            this.Controls.Add(lblResult);
            this.Controls.Add(btnExit);
            this.Controls.Add(btnCompare);
            this.Controls.Add(lstSettings);
            this.Controls.Add(cboProject2);
            this.Controls.Add(cboProject1);
            this.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FrmProjectsCompare";
            this.Text = "Project Settings Comparison";
            this.Load += new EventHandler(FrmProjectsCompare_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void FrmProjectsCompare_Load(object sender, EventArgs e)
        {
            try
            {
                settings = new Settings_Util();
                // Each entry is "proj_id^short_name^wbs_name".
                foreach (string project in Project.loadProjects(SettingsCommand.connection(settings), settings.getSetting("database_type"), false))
                {
                    // For example, the entry "1234^PRJ1^Main Works" stores 1234 and shows "PRJ1 -
                    // Main Works" in both lists.
                    projIds.Add(Convert.ToInt32(project.Split('^')[0]));
                    cboProject1.Items.Add(project.Split('^')[1] + " - " + project.Split('^')[2]);
                    cboProject2.Items.Add(project.Split('^')[1] + " - " + project.Split('^')[2]);
                }
            }
            catch (Exception exc)
            {
                // A failed load shows the message and keeps whatever entries were added before the
                // failure.
                lblResult.Text = exc.Message;
                Common.writeLog(exc.Message, "ProjectsCompare");
            }
        }

        private object[] readSettings(int projId)
        {
            IDbCommand cmd = null;
            IDataReader dr = null;
            // The array is sized to the column count so that GetValues fills it by position. If no
            // row matches, it stays all null, which Convert.ToString turns into an empty string in
            // the comparison.
            object[] values = new object[SETTING_COLUMNS.Split(',').Length];
            try
            {
                cmd = SettingsCommand.create(settings, "SELECT " + SETTING_COLUMNS + " FROM PROJECT WHERE proj_id=@projId", "@projId", projId);
                dr = cmd.ExecuteReader();
                // Only the first row is read, since the filter on proj_id picks a single project.
                if (dr.Read()) dr.GetValues(values);
            }
            finally
            {
                // The reader is closed before its command even when the query throws, and the
                // exception still reaches the caller's catch.
                Common.destroyObject(dr);
                Common.destroyObject(cmd);
            }
            return values;
        }

        private void btnCompare_Click(object sender, EventArgs e)
        {
            lstSettings.Items.Clear();
            // Both projects must be chosen; picking the same project twice is allowed and yields 0
            // differences.
            if (cboProject1.SelectedIndex < 0 || cboProject2.SelectedIndex < 0)
            {
                lblResult.Text = "Please select two projects to compare.";
                return;
            }
            try
            {
                object[] values1 = readSettings(projIds[cboProject1.SelectedIndex]);
                object[] values2 = readSettings(projIds[cboProject2.SelectedIndex]);
                string[] columns = SETTING_COLUMNS.Split(',');
                Project1.Text = cboProject1.Text;
                Project2.Text = cboProject2.Text;
                for (int i = 0; i < columns.Length; i++)
                {
                    // Values are compared by their string forms, so DBNull and an empty string
                    // count as equal, as do values of different types that print the same. For
                    // example, 8 and 8 produce no row, while "Y" and "N" add one.
                    if (!Convert.ToString(values1[i]).Equals(Convert.ToString(values2[i])))
                        lstSettings.Items.Add(new ListViewItem(new string[] { columns[i], Convert.ToString(values1[i]), Convert.ToString(values2[i]) }));
                }
                lblResult.Text = lstSettings.Items.Count + " settings differ.";
            }
            catch (Exception exc)
            {
                lblResult.Text = exc.Message;
                Common.writeLog(exc.Message, "ProjectsCompare");
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
