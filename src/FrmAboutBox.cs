/*
 * Shows a fixed-size dialog with a text block that carries the running assembly's version and a
 * button that closes it; every control is placed by absolute bounds in the constructor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlmeVo
{
    public class FrmAboutBox : Form
    {
        private Label lblAbout;
        private Button btnOK;

        public FrmAboutBox()
        {
            lblAbout = new Label();
            btnOK = new Button();
            lblAbout.Bounds = new Rectangle(20, 20, 400, 90);
            // The version is read from the assembly metadata at run time, so it follows the build
            // instead of a literal in the text.
            lblAbout.Text = "Drarotro P5/P6 Database Maintenance\r\nVersion " + typeof(FrmAboutBox).Assembly.GetName().Version
                + "\r\n\r\nDeveloped by TorraRex Inc, website: http://torrarex.example";
            btnOK.Bounds = new Rectangle(320, 115, 100, 30);
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(this.btnOK_Click);
            this.Controls.Add(lblAbout);
            this.Controls.Add(btnOK);
            // With AcceptButton set, Enter does the same as clicking OK.
            this.AcceptButton = btnOK;
            this.ClientSize = new Size(440, 160);
            this.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Text = "About";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
