/*
 * Lists the CA_Base calendars with default_flag 'Y' and lets the user pick the one that remains
 * default. loadCalendars runs on load and after each change, filling name and id columns ordered
 * by clndr_id. Keep Default reads the selected item's id from its second column. It then sets
 * default_flag to 'N' on every other default CA_Base calendar in a single UPDATE and reloads, so
 * the list ends up showing only the kept calendar.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using AlmeVo.Shares;

namespace AlmeVo
{
    /// <summary>
    /// Lists the global calendars marked as default; the one the user keeps stays default and the
    /// others get default_flag 'N', so Calendar.getCalendarId finds a single default.
    /// </summary>
    public class FrmTwoCalendars : Form
    {
        private Label label1;
        private ListView lstCalendars;
        private ColumnHeader CalendarName;
        private ColumnHeader CalendarId;
        private Button btnKeep;
        private Button btnExit;
        private Label lblResult;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Created on the first loadCalendars call and reused by btnKeep_Click.
        /// </summary>
        private Settings_Util settings;

        public FrmTwoCalendars()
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
            lstCalendars = new ListView();
            CalendarName = new ColumnHeader();
            CalendarId = new ColumnHeader();
            btnKeep = new Button();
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
            label1.Text = "Default Global Calendars";
            // 
            // lstCalendars
            // 
            lstCalendars.Columns.AddRange(new ColumnHeader[] {
                CalendarName,
                CalendarId});
            lstCalendars.FullRowSelect = true;
            lstCalendars.GridLines = true;
            lstCalendars.HideSelection = false;
            lstCalendars.Location = new Point(12, 51);
            lstCalendars.MultiSelect = false;
            lstCalendars.Name = "lstCalendars";
            lstCalendars.Size = new Size(360, 200);
            lstCalendars.TabIndex = 1;
            lstCalendars.UseCompatibleStateImageBehavior = false;
            lstCalendars.View = View.Details;
            // 
            // CalendarName
            // 
            CalendarName.Text = "Calendar";
            CalendarName.Width = 260;
            // 
            // CalendarId
            // 
            CalendarId.Text = "ID";
            CalendarId.Width = 80;
            // 
            // btnKeep
            // 
            btnKeep.BackColor = Color.PapayaWhip;
            btnKeep.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            btnKeep.ForeColor = Color.DarkRed;
            btnKeep.Location = new Point(385, 91);
            btnKeep.Name = "btnKeep";
            btnKeep.Size = new Size(140, 29);
            btnKeep.TabIndex = 2;
            btnKeep.Text = "Keep Default";
            btnKeep.UseVisualStyleBackColor = false;
            btnKeep.Click += new EventHandler(btnKeep_Click);
            // 
            // btnExit
            // 
            btnExit.BackColor = Color.PapayaWhip;
            btnExit.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            btnExit.ForeColor = Color.DarkRed;
            btnExit.Location = new Point(385, 51);
            btnExit.Name = "btnExit";
            btnExit.Size = new Size(140, 29);
            btnExit.TabIndex = 3;
            btnExit.Text = "Exit";
            btnExit.UseVisualStyleBackColor = false;
            btnExit.Click += new EventHandler(btnExit_Click);
            // 
            // lblResult
            // 
            lblResult.AutoSize = true;
            lblResult.ForeColor = Color.Red;
            lblResult.Location = new Point(14, 265);
            lblResult.Name = "lblResult";
            // 
            // FrmTwoCalendars
            // 
            this.AutoScaleDimensions = new SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(600, 300);
            this.Controls.Add(lblResult);
            this.Controls.Add(btnExit);
            this.Controls.Add(btnKeep);
            this.Controls.Add(lstCalendars);
            this.Controls.Add(label1);
            this.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "FrmTwoCalendars";
            this.Text = "Fix two default calendars";
            this.Load += new EventHandler(FrmTwoCalendars_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void FrmTwoCalendars_Load(object sender, EventArgs e)
        {
            loadCalendars();
        }

        private void loadCalendars()
        {
            IDbCommand cmd = null;
            IDataReader dr = null;
            lstCalendars.Items.Clear();
            try
            {
                if (settings == null) settings = new Settings_Util();
                cmd = SettingsCommand.create(settings, "SELECT clndr_name, clndr_id FROM CALENDAR WHERE clndr_type='CA_Base' AND default_flag='Y' ORDER BY clndr_id");
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // SubItems[1] holds clndr_id as text; btnKeep_Click parses it back with
                    // Convert.ToInt32, so the column order must stay as it is.
                    lstCalendars.Items.Add(new ListViewItem(new string[] { Convert.ToString(dr.GetValue(0)), Convert.ToString(dr.GetValue(1)) }));
                }
                lblResult.Text = lstCalendars.Items.Count + " global calendars are marked as default.";
            }
            catch (Exception exc)
            {
                lblResult.Text = exc.Message;
                Common.writeLog(exc.Message, "TwoCalendars");
            }
            finally
            {
                Common.destroyObject(dr);
                Common.destroyObject(cmd);
            }
        }

        private void btnKeep_Click(object sender, EventArgs e)
        {
            IDbCommand cmd = null;
            // MultiSelect is false, so at most one item is selected and SelectedItems[0] is the
            // user's choice.
            if (lstCalendars.SelectedItems.Count == 0)
            {
                lblResult.Text = "Please select the calendar to keep as default.";
                return;
            }
            // The item is taken before the reload clears the list; its Text still names the kept
            // calendar when the message is built.
            ListViewItem item = lstCalendars.SelectedItems[0];
            try
            {
                cmd = SettingsCommand.create(settings, "UPDATE CALENDAR SET default_flag='N' WHERE clndr_type='CA_Base' AND default_flag='Y' AND clndr_id<>@clndrId", "@clndrId", Convert.ToInt32(item.SubItems[1].Text));
                // With three default calendars and one kept, count is 2. If only one is listed and
                // selected, count is 0 and nothing changes.
                int count = cmd.ExecuteNonQuery();
                loadCalendars();
                // The message is set after loadCalendars because that method overwrites lblResult
                // with its own count.
                lblResult.Text = "[" + item.Text + "] is the default calendar, " + count + " other calendars are set to 'N'.";
            }
            catch (Exception exc)
            {
                lblResult.Text = exc.Message;
                Common.writeLog(exc.Message, "TwoCalendars");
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
