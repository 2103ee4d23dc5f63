using System;
using System.Windows.Forms;

namespace AlmeVo
{
    public class KeepIntervalForm : Form
    {
        public KeepIntervalForm()
        {
        }
    }
}
