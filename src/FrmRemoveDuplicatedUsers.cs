using System;
using System.Windows.Forms;

namespace AlmeVo
{
    public class FrmRemoveDuplicatedUsers : Form
    {
        public FrmRemoveDuplicatedUsers()
        {
        }
    }
}
