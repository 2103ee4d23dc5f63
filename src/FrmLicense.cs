using System;
using System.Windows.Forms;

namespace AlmeVo
{
    public class FrmLicense : Form
    {
        public FrmLicense()
        {
        }
    }
}
