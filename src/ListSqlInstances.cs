/*
 * Lists SQL Server instances visible on the network through SqlDataSourceEnumerator. Each is
 * formatted as a "server|instance|version" string, and two local entries are returned instead when
 * none are found.
 */
using System;
using System.Data;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Management;
using System.Data.Sql;

namespace AlmeVo
{
    class ListSqlInstances
    {
        public ListSqlInstances()
        {
        }

        // Return an array of "server|instance|version" entries, at most 10
        // If no instances are found, the default local instances are returned
        public static string [] GetAllSQLInstances()
        {
            // Fixed at 10 slots; unfilled slots stay null, so callers must skip nulls.
            string[] serverArr = new string[10];

            int instanceCount = 0;

            SqlDataSourceEnumerator instance = System.Data.Sql.SqlDataSourceEnumerator.Instance;
                
            DataTable dataSourceTable = instance.GetDataSources();

            foreach( DataRow dr in dataSourceTable.Rows )
            {
                // A null InstanceName marks a default instance, which is recorded as MSSQLSERVER,
                // e.g. "HOST1|MSSQLSERVER|" followed by the version.
                if ( dr["InstanceName"] == System.DBNull.Value )
                    serverArr[instanceCount] = dr["ServerName"]+"|MSSQLSERVER|" + dr["Version"];
                else
                    serverArr[instanceCount] = dr["ServerName"] + "|" + dr["InstanceName"] + "|" + dr["Version"];

                instanceCount++;
                // Stops after the tenth entry, so the index never passes 9.
                if (instanceCount > 9)
                {
                    break;
                }
            }

            // With nothing found, only slots 0 and 1 are filled.
            if (instanceCount == 0)
            {
                serverArr[0]= "localhost|MSSQLSERVER|10.0";
                serverArr[1]= "localhost|SQLExpress|10.0";
            }
            return serverArr;
        }
    }
}
