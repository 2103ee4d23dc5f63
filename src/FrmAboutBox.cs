using System;
using System.Windows.Forms;

namespace AlmeVo
{
    public class FrmAboutBox : Form
    {
        public FrmAboutBox()
        {
        }
    }
}
