/*
 * Finds user names held by more than one USERS row and, after confirmation, deletes every such row
 * except the one with the lowest user_id. The load handler groups USERS by user_name to list each
 * duplicated name with its count. Remove runs the same subquery four times: first against the
 * dependent tables, then against USERS itself. It then reloads the list. The dependent deletes
 * must come first, because the subquery finds the extra ids only while their USERS rows still
 * exist.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using AlmeVo.Shares;

namespace AlmeVo
{
    /// <summary>
    /// Lists the user names held by more than one USERS row. Remove keeps the row with the lowest
    /// user_id of each name and deletes the others with their USERENG, USERDATA and USESSION rows.
    /// </summary>
    public class FrmRemoveDuplicatedUsers : Form
    {
        private Label label1;
        private ListView lstUsers;
        private ColumnHeader UserName;
        private ColumnHeader Count;
        private Button btnRemove;
        private Button btnExit;
        private Label lblResult;
        private System.ComponentModel.IContainer components = null;
        private Settings_Util settings;
        /// <summary>
        /// Matches each row whose user_id is above the smallest id for its name. For a name with
        /// ids 5, 9 and 12, it yields 9 and 12 and keeps 5; a name held only once yields nothing.
        /// </summary>
        private const string SQL_DUPLICATES = "SELECT u.user_id FROM USERS u WHERE u.user_id > (SELECT MIN(m.user_id) FROM USERS m WHERE m.user_name=u.user_name)";

        public FrmRemoveDuplicatedUsers()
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
            lstUsers = new ListView();
            UserName = new ColumnHeader();
            Count = new ColumnHeader();
            btnRemove = new Button();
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
            label1.Text = "Duplicated Users";
            // 
            // lstUsers
            // 
            lstUsers.Columns.AddRange(new ColumnHeader[] {
                UserName,
                Count});
            lstUsers.FullRowSelect = true;
            lstUsers.GridLines = true;
            lstUsers.Location = new Point(12, 51);
            lstUsers.Name = "lstUsers";
            lstUsers.Size = new Size(360, 260);
            lstUsers.TabIndex = 1;
            lstUsers.UseCompatibleStateImageBehavior = false;
            lstUsers.View = View.Details;
            // 
            // UserName
            // 
            UserName.Text = "User Name";
            UserName.Width = 260;
            // 
            // Count
            // 
            Count.Text = "Count";
            Count.Width = 80;
            // 
            // btnRemove
            // 
            btnRemove.BackColor = Color.PapayaWhip;
            btnRemove.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            btnRemove.ForeColor = Color.DarkRed;
            btnRemove.Location = new Point(385, 91);
            btnRemove.Name = "btnRemove";
            btnRemove.Size = new Size(113, 29);
            btnRemove.TabIndex = 2;
            btnRemove.Text = "Remove";
            btnRemove.UseVisualStyleBackColor = false;
            btnRemove.Click += new EventHandler(btnRemove_Click);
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
            // FrmRemoveDuplicatedUsers
            // 
            this.AutoScaleDimensions = new SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(515, 360);
            this.Controls.Add(lblResult);
            this.Controls.Add(btnExit);
            this.Controls.Add(btnRemove);
            this.Controls.Add(lstUsers);
            this.Controls.Add(label1);
            this.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FrmRemoveDuplicatedUsers";
            this.Text = "Remove Duplicated Users";
            this.Load += new EventHandler(FrmRemoveDuplicatedUsers_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void FrmRemoveDuplicatedUsers_Load(object sender, EventArgs e)
        {
            IDbCommand cmd = null;
            IDataReader dr = null;
            lstUsers.Items.Clear();
            try
            {
                // Created once and reused by btnRemove_Click, which can only run after the form
                // has loaded.
                if (settings == null) settings = new Settings_Util();
                cmd = SettingsCommand.create(settings, "SELECT user_name, COUNT(*) FROM USERS GROUP BY user_name HAVING COUNT(*) > 1 ORDER BY user_name");
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    lstUsers.Items.Add(new ListViewItem(new string[] { Convert.ToString(dr.GetValue(0)), Convert.ToString(dr.GetValue(1)) }));
                }
                lblResult.Text = lstUsers.Items.Count + " user names are duplicated.";
            }
            catch (Exception exc)
            {
                lblResult.Text = exc.Message;
                Common.writeLog(exc.Message, "DuplicatedUsers");
            }
            finally
            {
                Common.destroyObject(dr);
                Common.destroyObject(cmd);
            }
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            IDbCommand cmd = null;
            if (MessageBox.Show("Are you sure to remove the duplicated users?", "Please Confirm", MessageBoxButtons.YesNo) == DialogResult.No) return;
            try
            {
                // The user's own rows go first, then the USERS rows they hang on.
                foreach (string table in new string[] { "USERENG", "USERDATA", "USESSION" })
                {
                    // Each delete uses the subquery rather than a fixed id list, so the rows are
                    // chosen while USERS still holds the duplicates. Deleting USERS first would
                    // empty the subquery and leave these rows behind.
                    cmd = SettingsCommand.create(settings, "DELETE FROM " + table + " WHERE user_id IN (" + SQL_DUPLICATES + ")");
                    cmd.ExecuteNonQuery();
                    // Each command is disposed before cmd is reassigned; the finally block
                    // disposes only the last one.
                    Common.destroyObject(cmd);
                }
                cmd = SettingsCommand.create(settings, "DELETE FROM USERS WHERE user_id IN (" + SQL_DUPLICATES + ")");
                // The count is the number of USERS rows deleted, not the number of names: three
                // rows named alike give 2.
                int count = cmd.ExecuteNonQuery();
                // The reload rebuilds the list and overwrites lblResult, so the removal message
                // has to be set after it.
                FrmRemoveDuplicatedUsers_Load(sender, e);
                lblResult.Text = count + " duplicated user rows have been removed.";
            }
            catch (Exception exc)
            {
                lblResult.Text = exc.Message;
                Common.writeLog(exc.Message, "DuplicatedUsers");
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
