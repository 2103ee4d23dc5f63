using System;
using System.Windows.Forms;

namespace AlmeVo
{
    public class FrmClaimDigger : Form
    {
        public FrmClaimDigger()
        {
        }
    }
}
