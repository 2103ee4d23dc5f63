using System;
using System.Windows.Forms;

namespace AlmeVo
{
    public class FrmTwoCalendars : Form
    {
        public FrmTwoCalendars()
        {
        }
    }
}
