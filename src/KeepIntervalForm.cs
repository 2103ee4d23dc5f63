/*
 * Reads the KeepInterval value in the database.cleanup.Usessaud namespace of the SETTINGS table
 * into a text box when the window loads, and writes the box back when Save is clicked. Load
 * creates the Settings_Util that Save reuses, so Save expects Load to have run first. Both
 * handlers show any failure in lblResult and write it to the log instead of throwing.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using AlmeVo.Shares;

namespace AlmeVo
{
    /// <summary>
    /// Shows and changes the keep interval (e.g. "5d") of the USESSAUD clean-up, held in the
    /// SETTINGS table of the database the settings name.
    /// </summary>
    public class KeepIntervalForm : Form
    {
        private Label label1;
        private TextBox txtKeepInterval;
        private Button btnSave;
        private Button btnExit;
        private Label lblResult;
        private System.ComponentModel.IContainer components = null;
        private Settings_Util settings;
        /// <summary>
        /// The read and the update share this clause, so both address the same namespace and name
        /// pair.
        /// </summary>
        private const string SQL_WHERE = " WHERE namespace=@ns AND setting_name=@name";

        public KeepIntervalForm()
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
            txtKeepInterval = new TextBox();
            btnSave = new Button();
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
            label1.Text = "Keep Interval of USESSAUD (e.g. 5d):";
            // 
            // txtKeepInterval
            // 
            txtKeepInterval.Location = new Point(18, 56);
            txtKeepInterval.Name = "txtKeepInterval";
            txtKeepInterval.Size = new Size(120, 26);
            txtKeepInterval.TabIndex = 1;
            // 
            // btnSave
            // 
            btnSave.BackColor = Color.PapayaWhip;
            btnSave.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            btnSave.ForeColor = Color.DarkRed;
            btnSave.Location = new Point(160, 54);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(113, 29);
            btnSave.TabIndex = 2;
            btnSave.Text = "Save";
            btnSave.UseVisualStyleBackColor = false;
            btnSave.Click += new EventHandler(btnSave_Click);
            // 
            // btnExit
            // 
            btnExit.BackColor = Color.PapayaWhip;
            btnExit.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            btnExit.ForeColor = Color.DarkRed;
            btnExit.Location = new Point(285, 54);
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
            // KeepIntervalForm
            // 
            this.AutoScaleDimensions = new SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(420, 140);
            this.Controls.Add(lblResult);
            this.Controls.Add(btnExit);
            this.Controls.Add(btnSave);
            this.Controls.Add(txtKeepInterval);
            this.Controls.Add(label1);
            this.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "KeepIntervalForm";
            this.Text = "Set KeepInterval for USESSAUD";
            this.Load += new EventHandler(KeepIntervalForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void KeepIntervalForm_Load(object sender, EventArgs e)
        {
            IDbCommand cmd = null;
            try
            {
                if (settings == null) settings = new Settings_Util();
                cmd = SettingsCommand.create(settings, "SELECT setting_value FROM SETTINGS" + SQL_WHERE, "@ns", "database.cleanup.Usessaud", "@name", "KeepInterval");
                // ExecuteScalar gives null when no row matches, and Convert.ToString turns that,
                // or a DBNull, into an empty box.
                txtKeepInterval.Text = Convert.ToString(cmd.ExecuteScalar());
            }
            catch (Exception exc)
            {
                lblResult.Text = exc.Message;
                Common.writeLog(exc.Message, "KeepInterval");
            }
            finally
            {
                Common.destroyObject(cmd);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            IDbCommand cmd = null;
            try
            {
                // One array of name/value pairs feeds both the UPDATE and the INSERT, and the text
                // is stored as typed, without any check of its form.
                object[] values = { "@ns", "database.cleanup.Usessaud", "@name", "KeepInterval", "@value", txtKeepInterval.Text };
                cmd = SettingsCommand.create(settings, "UPDATE SETTINGS SET setting_value=@value" + SQL_WHERE, values);
                // A database without the setting gets its row.
                if (cmd.ExecuteNonQuery() == 0)
                {
                    // The UPDATE command is released before the variable is reused, because the
                    // finally block only destroys the last command assigned.
                    Common.destroyObject(cmd);
                    cmd = SettingsCommand.create(settings, "INSERT INTO SETTINGS(namespace,setting_name,setting_value) VALUES(@ns,@name,@value)", values);
                    cmd.ExecuteNonQuery();
                }
                lblResult.Text = "The keep interval of USESSAUD is set to " + txtKeepInterval.Text + ".";
            }
            catch (Exception exc)
            {
                lblResult.Text = exc.Message;
                Common.writeLog(exc.Message, "KeepInterval");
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
