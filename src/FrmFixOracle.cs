/*
 * Reads an Oracle user and password, prefilled from saved settings when the form loads, and
 * combines them with the saved host, port and instance into a connection. Clicking the fix button,
 * or pressing Enter in the password box, first sets the DEFAULT profile's password lifetime to
 * unlimited. It then walks the accounts whose names start with ADM, PUB or PRIV, unlocking locked
 * ones and setting an expired one's password to its own username. Each step is appended to the
 * message box.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Oracle.ManagedDataAccess.Client;

namespace AlmeVo
{
    public partial class FrmFixOracle : Form
    {   

        /// <summary>
        /// Created in the Load handler; btnFix_Click reads host, port and instance from it, so it
        /// relies on Load having run first.
        /// </summary>
        Settings_Util settings = null;
        public FrmFixOracle()
        {
            InitializeComponent();
        }

        private void FrmFixOracle_Load(object sender, EventArgs e)
        {
            if (settings == null)
                settings = new Settings_Util();
          
            txtUser.Text = settings.getSetting("user");
            txtPassword.Text = settings.getSetting("password");
        }

        private void btnFix_Click(object sender, EventArgs e)
        {
            OracleConnection cn = null;
            OracleCommand cmd = null, unlock_cmd = null;
            btnFix.Enabled = false;
            // An instance setting ending in "|SID" is treated as a SID, using the text before the
            // first '|'. For example, "ORCL|SID" gives (SID = ORCL); any other value is used whole
            // as SERVICE_NAME.
            StringBuilder connectStr = new StringBuilder("Data Source=").Append("(DESCRIPTION=")
            .Append("(ADDRESS_LIST=")
            .Append("(ADDRESS = (PROTOCOL = TCP)")
            .Append("(HOST= ").Append(settings.getSetting("hostname")).Append(")")
            .Append("(PORT = ").Append(settings.getSetting("port")).Append(")))")
            .Append("(CONNECT_DATA =")
            .Append("(").Append(settings.getSetting("instance").EndsWith("|SID") ? "SID" : "SERVICE_NAME").Append(" = ")
            .Append(settings.getSetting("instance").EndsWith("|SID") ? settings.getSetting("instance").Substring(0, settings.getSetting("instance").IndexOf('|')) : settings.getSetting("instance")).Append(")));")
            .Append("User Id=").Append(txtUser.Text).Append(";")
            .Append("Password=").Append(txtPassword.Text).Append(";");

            try
            {
                //http://docs.oracle.com/cd/A58617_01/network.804/a58231/profile.htm
                //http://docs.oracle.com/cd/E11882_01/network.112/e10836/tnsnames.htm
                //http://docs.oracle.com/cd/E17781_01/install.111/e12192/configureprereq.htm
                cn = new OracleConnection(connectStr.ToString());
                cn.Open();
                
                //alter the profile DEFAULT LIMIT
                cmd = new OracleCommand("ALTER PROFILE DEFAULT LIMIT PASSWORD_LIFE_TIME UNLIMITED ", cn);
                cmd.ExecuteNonQuery();

                // Reuses the same command object with new text, so the one Dispose in finally
                // covers both statements.
                cmd.CommandText = "Select username,account_status from dba_users where username like 'ADM%' OR username like 'PUB%' OR username like 'PRIV%' ";
                OracleDataReader dr=cmd.ExecuteReader();
                while (dr.Read())
                {
                    //如果passwords为expired，需要更改密码，可以设置password为username
                    txtMesg.Text = txtMesg.Text + "\n" + dr.GetString(0) + ":" + dr.GetString(1);
                    // A status can contain both LOCKED and EXPIRED, e.g. "EXPIRED & LOCKED", and
                    // then both branches run for the same row, unlock first.
                    if (dr.GetString(1).Contains("LOCKED"))
                    {
                        // One command object serves every ALTER USER, with its text replaced per
                        // row, while the reader stays open on the same connection.
                        if (unlock_cmd == null)
                            unlock_cmd = new OracleCommand("ALTER USER \"" + dr.GetString(0) + "\" ACCOUNT UNLOCK", cn);
                        else
                            unlock_cmd.CommandText = "ALTER USER \"" + dr.GetString(0) + "\" ACCOUNT UNLOCK";

                        unlock_cmd.ExecuteNonQuery();
                        txtMesg.Text = txtMesg.Text + "......unlocked.";
                    }
                    if (dr.GetString(1).Contains("EXPIRED"))
                    {
                        if (unlock_cmd == null)
                            unlock_cmd = new OracleCommand("ALTER USER \"" + dr.GetString(0) + "\" IDENTIFIED BY \"" + dr.GetString(0) + "\"", cn);
                        else
                            unlock_cmd.CommandText = "ALTER USER \"" + dr.GetString(0) + "\" IDENTIFIED BY \"" + dr.GetString(0) + "\"";

                        unlock_cmd.ExecuteNonQuery();
                        txtMesg.Text = txtMesg.Text + "......changed password to " + dr.GetString(0); 
                    }
                }

                txtMesg.Text = txtMesg.Text + "\nThe process is done." ;
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                // Replaces the progress log with the error text instead of appending, so lines
                // already written are lost.
                txtMesg.Text = "Exception: " + ex.Message;
                //oracle exception description list:
                //http://docs.oracle.com/cd/B19306_01/server.102/b14219/e10729.htm#i39196
                if (ex.Message.Contains("ORA-12514"))
                {
                    txtMesg.Text = txtMesg.Text + ".\n\n Please make sure your Oracle Server is already started";
                }
            }
            finally
            {
                // Runs on success and on failure, disposing the commands before closing the
                // connection they use.
                if (cmd != null) cmd.Dispose();
                if(unlock_cmd!=null) unlock_cmd.Dispose();
                if (cn != null)
                {
                    cn.Close();
                    cn.Dispose();
                }
            }
            // The button was disabled at the start of the click and is re-enabled only after the
            // whole attempt, including cleanup, has finished.
            btnFix.Enabled = true;
        }

        private void btnClose_Click(object sender, EventArgs e){
            this.Close();
            this.Dispose();
        }

        /// <summary>
        /// Enter (char 13) calls the same handler as the button, passing the key event arguments as
        /// its EventArgs.
        /// </summary>
        private void txtPassword_KeyPress(object sender, KeyPressEventArgs e)
        {
            // 13代表的是回车键，当按键为回车键时，执行修复操作 
            if (e.KeyChar == 13) btnFix_Click(sender, e);
        }
    }
}
