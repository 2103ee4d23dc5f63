/*
 * Shows a static help window: one label filling the client area lists common questions, each
 * followed by the menu path that answers it. There is no logic beyond building the text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlmeVo
{
    public class FrmHowto : Form
    {
        private Label lblHowto;

        public FrmHowto()
        {
            lblHowto = new Label();
            // Fill docking with padding gives the label the whole window less a 10-pixel margin,
            // so resizing the form resizes the text area.
            lblHowto.Dock = DockStyle.Fill;
            lblHowto.Padding = new Padding(10);
            // Joined with CRLF so each question and answer starts on its own line; empty strings
            // give blank lines and two-space indents mark answers.
            lblHowto.Text = string.Join("\r\n", new string[] {
                "How do I ...",
                "",
                "Set the database connection?",
                "  MS SQL Server or SQLite: SQL Server/SQLite > Settings. Oracle: Oracle > Database Setup.",
                "  Save keeps the settings; Test Connection checks them.",
                "Test the connection, back up or restore the database?",
                "  SQL Server/SQLite > Test Connection, Backup, Restore, or Oracle > Test Connection, Backup, Restore.",
                "  The MS SQL Server Database and Oracle Database buttons open the same windows.",
                "Fix event code errors or a user who cannot log in?",
                "  SQL Server/SQLite or Oracle > Fix Event Code Errors, Fix User Login Failure.",
                "Run the P6 background jobs?",
                "  SQL Server/SQLite > Run P6 Background Jobs.",
                "Unlock the Oracle P6 accounts and reset expired passwords?",
                "  Oracle > Fix Drarotro Database.",
                "Copy projects and EPS, project codes, activity codes, UDFs or cost accounts to another database?",
                "  Misc > Copy Projects and EPS, Copy Project Codes, Copy Activity Codes, Copy UDFs, Copy Cost Accounts.",
                "Find and merge duplicated codes?",
                "  Misc > Check and consolidate Actvity Codes, Check and consolidate Codes.",
                "Export codes to an Excel file or import them from one?",
                "  Misc > Export Codes, Import Codes.",
                "Set how long USESSAUD keeps its records?",
                "  Misc > Set KeepInterval for USESSAUD.",
                "Keep only one default calendar?",
                "  Misc > Fix two default calendars.",
                "Remove duplicated users or a user's preferences?",
                "  Misc > Remove Duplicated Users, Remove User Preference.",
                "Compare the settings of two projects?",
                "  Misc > Project Settings Comparison.",
                "Fix project copy and paste errors, or baselines that Claim Digger cannot compare?",
                "  Misc > Fixed Project Copy and Paste Error, Fixed Claim Digger/Update Baselines.",
                "Register a license key?",
                "  Help > License Info."
            });
            this.Controls.Add(lblHowto);
            // The fixed 720 by 560 client size is what holds all the lines; a Label does not
            // scroll, so longer text may need a larger size.
            this.ClientSize = new Size(720, 560);
            this.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Text = "How do I";
        }
    }
}
