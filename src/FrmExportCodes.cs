using System;
using System.Windows.Forms;

namespace AlmeVo
{
    public class FrmExportCodes : Form
    {
        public FrmExportCodes()
        {
        }
    }
}
