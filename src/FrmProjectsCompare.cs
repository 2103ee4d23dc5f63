using System;
using System.Windows.Forms;

namespace AlmeVo
{
    public class FrmProjectsCompare : Form
    {
        public FrmProjectsCompare()
        {
        }
    }
}
