/*
 * A small dialog whose OK button does one of two jobs, fixed at construction by whether the
 * initial value is empty. In the user mode it resolves the typed name to a user id and then blanks
 * that user's stored preference data; in the other mode it hands the whole job to
 * NextKey.syncTableKey with the configured database type. Errors from either path are shown in the
 * result label and logged.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using AlmeVo.Shares;

namespace AlmeVo
{
    /// <summary>
    /// One window for two menu items. With a value it asks for a P6 user name and clears that
    /// user's preferences ('pm_settings' USERDATA); with "" it fixes the project copy/paste issue
    /// by NextKey.syncTableKey, which purges deleted rows and resyncs NEXTKEY.
    /// </summary>
    public class FrmDatabaseInfo : Form
    {
        private Label label1;
        private TextBox txtValue;
        private Button btnOK;
        private Button btnExit;
        private Label lblResult;
        private System.ComponentModel.IContainer components = null;
        private Settings_Util settings;
        /// <summary>
        /// Set once from the constructor's value and not recomputed when the text box changes.
        /// </summary>
        private bool isUserPrefer;

        public FrmDatabaseInfo(string prompt, string value)
        {
            InitializeComponent();
            label1.Text = prompt;
            txtValue.Text = value;
            isUserPrefer = !string.IsNullOrEmpty(value);
            txtValue.Visible = isUserPrefer;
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
            txtValue = new TextBox();
            btnOK = new Button();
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
            // 
            // txtValue
            // 
            txtValue.Location = new Point(18, 56);
            txtValue.Name = "txtValue";
            txtValue.Size = new Size(200, 26);
            txtValue.TabIndex = 1;
            // 
            // btnOK
            // 
            btnOK.BackColor = Color.PapayaWhip;
            btnOK.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            btnOK.ForeColor = Color.DarkRed;
            btnOK.Location = new Point(240, 54);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(113, 29);
            btnOK.TabIndex = 2;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = false;
            btnOK.Click += new EventHandler(btnOK_Click);
            // 
            // btnExit
            // 
            btnExit.BackColor = Color.PapayaWhip;
            btnExit.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            btnExit.ForeColor = Color.DarkRed;
            btnExit.Location = new Point(365, 54);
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
            lblResult.Location = new Point(14, 100);
            lblResult.Name = "lblResult";
            // 
            // FrmDatabaseInfo
            // 
            this.AutoScaleDimensions = new SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(560, 140);
            this.Controls.Add(lblResult);
            this.Controls.Add(btnExit);
            this.Controls.Add(btnOK);
            this.Controls.Add(txtValue);
            this.Controls.Add(label1);
            this.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FrmDatabaseInfo";
            this.Text = "Drarotro P6 Database";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            IDbCommand cmd = null;
            try
            {
                if (settings == null) settings = new Settings_Util();
                if (!isUserPrefer)
                {
                    NextKey.syncTableKey(SettingsCommand.connection(settings), settings.getSetting("database_type"));
                    lblResult.Text = "The project copy/paste issue has been fixed.";
                    return;
                }
                // The name goes in as a parameter, not spliced into the SQL; if several rows
                // match, ExecuteScalar returns the first column of the first row.
                cmd = SettingsCommand.create(settings, "Select user_id FROM users where user_name=@userName", "@userName", txtValue.Text);
                object obj = cmd.ExecuteScalar();
                // A missing user gives null and a NULL user_id gives DBNull; both stop here, and
                // the finally still releases the command.
                if (obj == DBNull.Value || obj == null)
                {
                    lblResult.Text = "The " + txtValue.Text + " user does not exist.";
                    return;
                }
                // The first command is released before the variable is reused, since the finally
                // only sees the last one.
                Common.destroyObject(cmd);
                // The USERDATA row is kept with user_data set to an empty string, and only the
                // 'pm_settings' topic is touched.
                cmd = SettingsCommand.create(settings, "UPDATE USERDATA SET user_data='' WHERE topic_name='pm_settings' AND user_id=@userId", "@userId", Convert.ToInt32(obj));
                cmd.ExecuteNonQuery();
                lblResult.Text = "The preferences of " + txtValue.Text + " user have been removed.";
            }
            catch (Exception exc)
            {
                lblResult.Text = exc.Message;
                Common.writeLog(exc.Message, "DatabaseInfo");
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
