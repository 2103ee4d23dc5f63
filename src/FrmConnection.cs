using System;
using System.Windows.Forms;

namespace AlmeVo
{
    public class FrmConnection : Form
    {
        public FrmConnection()
        {
        }
    }
}
