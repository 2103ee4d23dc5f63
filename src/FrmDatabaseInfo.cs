using System;
using System.Windows.Forms;

namespace AlmeVo
{
    public class FrmDatabaseInfo : Form
    {
        public FrmDatabaseInfo(string prompt, string value)
        {
        }
    }
}
