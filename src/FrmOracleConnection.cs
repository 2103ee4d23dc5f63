using System;
using System.Windows.Forms;

namespace AlmeVo
{
    /// <summary>
    /// Oracle › Database Setup: the connection settings window preset to Oracle.
    /// </summary>
    public class FrmOracleConnection : FrmConnection
    {
        public FrmOracleConnection() : base(true)
        {
        }
    }
}
