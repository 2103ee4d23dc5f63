using System;
using System.Windows.Forms;

namespace AlmeVo
{
    public class FrmImportCodes : Form
    {
        public FrmImportCodes()
        {
        }
    }
}
