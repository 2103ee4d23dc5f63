using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace AlmeVo.Shares
{
    /// <summary>
    /// Connections and commands on the database the settings name, for the maintenance windows.
    /// </summary>
    class SettingsCommand
    {
        public static object connection(Settings_Util settings)
        {
            string dbType = settings.getSetting("database_type");
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) return settings.getOracleConnection();
            else if (dbType.ToLower().Equals("sqlite")) return settings.getSQLiteConnection();
            else return settings.getConnection(false);
        }

        /// <summary>
        /// Values are written "@name" in the SQL and given as name, value pairs; Oracle binds them
        /// by name as ":name".
        /// </summary>
        public static IDbCommand create(Settings_Util settings, string sql, params object[] nameValues)
        {
            IDbCommand cmd = ((IDbConnection)connection(settings)).CreateCommand();
            bool isOracle = cmd is OracleCommand;
            cmd.CommandText = isOracle ? sql.Replace("@", ":") : sql;
            if (isOracle) ((OracleCommand)cmd).BindByName = true;
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
            {
                IDbDataParameter p = cmd.CreateParameter();
                p.ParameterName = isOracle ? ((string)nameValues[i]).TrimStart('@') : (string)nameValues[i];
                p.Value = nameValues[i + 1];
                cmd.Parameters.Add(p);
            }
            return cmd;
        }
    }
}
