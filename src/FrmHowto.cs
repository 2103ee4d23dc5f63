using System;
using System.Windows.Forms;

namespace AlmeVo
{
    public class FrmHowto : Form
    {
        public FrmHowto()
        {
        }
    }
}
