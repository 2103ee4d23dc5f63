using System;
using System.Windows.Forms;

namespace AlmeVo
{
    public class FrmOracleConnection : Form
    {
        public FrmOracleConnection()
        {
        }
    }
}
