/*
 * Copies resource curves from a source database to a destination. loadRsrcCurvs reads non-deleted
 * curves on either side, keyed by curv_id, with name, default flag and data joined by '~'.
 * addRsrcCurvsFromSrcToDest matches curves by curv_name, and addRsrcCurv inserts each unmatched
 * one under a new id. The returned map translates source curv_id to destination curv_id, with 0
 * for curves neither matched nor inserted.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using Oracle.ManagedDataAccess.Client;
using System.Data.SQLite;
using System.Data.SqlClient;

namespace AlmeVo.Shares
{
    class RsrcCurv
    {
        public static Dictionary<int, string> loadRsrcCurvs(Object conn, String dbType)
        {
            Dictionary<int, string> rsrcCurvs = new Dictionary<int, string>();
            Object command = null;
            string strSql = "SELECT curv_id,curv_name,default_flag,curv_data from RSRCCURV WHERE delete_date is null ";
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                command = new OracleCommand(strSql, (OracleConnection)conn);
                OracleDataReader dr = ((OracleCommand)command).ExecuteReader();
                String curv_data;
                while (dr.Read())
                {
                    // Oracle returns curv_data as a BLOB, decoded here as UTF-8 text, with NULL
                    // giving an empty field. The other branches append GetValue(3) directly, where
                    // DBNull becomes an empty string.
                    if (dr.GetValue(3) == DBNull.Value)
                        curv_data = "";
                    else
                        curv_data = System.Text.Encoding.UTF8.GetString(dr.GetOracleBlob(3).Value);
                    rsrcCurvs.Add(dr.GetInt32(0), dr.GetString(1) + "~" + dr.GetValue(2)+"~"+curv_data);
                }
                dr.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                command = new SQLiteCommand(strSql, (SQLiteConnection)conn);
                SQLiteDataReader dr = ((SQLiteCommand)command).ExecuteReader();
                while (dr.Read())
                {
                    rsrcCurvs.Add(dr.GetInt32(0), dr.GetString(1) + "~" + dr.GetValue(2) + "~" + dr.GetValue(3));
                }
            }
            else
            {
                command = new SqlCommand(strSql, (SqlConnection)conn);
                SqlDataReader dr = ((SqlCommand)command).ExecuteReader();
                while (dr.Read())
                {
                    rsrcCurvs.Add(dr.GetInt32(0), dr.GetString(1) + "~" + dr.GetValue(2) + "~" + dr.GetValue(3));
                }
                dr.Close();
            }
            Common.destroyObject(command);
            return rsrcCurvs;
        }

        public static String addRsrcCurv(int curv_id, String curvData, Dictionary<int,int> rsrcCurvs, Object conn, String dbType)
        {
            String[] strFields = curvData.Split('~');
            StringBuilder sbInsert = new StringBuilder("INSERT INTO RSRCCURV(curv_id,curv_name,default_flag,curv_data) VALUES(");
            sbInsert.Append(curv_id).Append(",'").Append(strFields[0].Replace("'", "''")).Append("','").Append(strFields[1].Replace("'", "''"))
                .Append("',@curv_data)");
            return Common.createObject(sbInsert.ToString(), conn, dbType, "@curv_data", strFields[2], null);
        }

        public static Dictionary<int, int> addRsrcCurvsFromSrcToDest(Object connSrc, String dbType, Object connDest, String destDBType)
        {
            Dictionary<int, int> rsrcCurvKeyMap = new Dictionary<int, int>();
            int nextId, key,value;
            String errorCode, strKey;
            Dictionary<int, string> rsrcCurvArrSrc = loadRsrcCurvs(connSrc, dbType);
            Dictionary<int, string> rsrcCurvArrDest = loadRsrcCurvs(connDest, destDBType);
            foreach (int k in rsrcCurvArrSrc.Keys)
            {
                key = k;
                value = 0;
                // The match key is curv_name plus its '~', so only an exact name match counts, and
                // the first matching destination curve wins.
                strKey = rsrcCurvArrSrc[key].Substring(0, rsrcCurvArrSrc[key].IndexOf("~") + 1);
                foreach (int v in rsrcCurvArrDest.Keys)
                {
                    if (rsrcCurvArrDest[v].StartsWith(strKey))
                    {
                        value = v;
                        break;
                    }
                }
                rsrcCurvKeyMap.Add(key, value);
            }

            // New ids start at Common.getNextId for the destination and advance only after a
            // successful insert. A failure shows a message box and leaves the curve mapped to 0;
            // the loop runs over a copy of the keys because the map is updated inside it.
            nextId = Common.getNextId("curv_id", "RSRCCURV", Common.sbDestConn.ToString(), destDBType);
            foreach (int k in new List<int>(rsrcCurvKeyMap.Keys))
            {
                key = k;
                if (rsrcCurvKeyMap[key] == 0)
                {
                    errorCode = addRsrcCurv(nextId, rsrcCurvArrSrc[key], rsrcCurvKeyMap, connDest, destDBType);
                    if (string.IsNullOrEmpty(errorCode))
                    {
                        rsrcCurvKeyMap[key] = nextId;
                        ++nextId;
                    }
                    else
                        System.Windows.Forms.MessageBox.Show("addRsrcCurvsFromSrcToDest error: \r\n" + rsrcCurvArrSrc[key] + "\r\n" + errorCode);
                }
            }
            return rsrcCurvKeyMap;
        }
    }
}
