/*
 * Copies project category types and their tree-shaped values between databases, and adds new ones
 * from imported lists. Oracle and SQLite get their own branches, and any other dbType is handled
 * as SQL Server. The two loaders return dictionaries keyed by id whose values are pipe-joined
 * fields, and the insert helpers read strings in that same layout, so a loader's output can be fed
 * straight back into an insert. Types must be copied first, because the id map that
 * addPcatTypesFromSrcToDest returns is what addPcatValsFromSrcToDest uses to translate each
 * value's type. Callers treat an empty or null insert result as success.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Text;
using Oracle.ManagedDataAccess.Client;

namespace AlmeVo.Shares
{
    class PcatVal
    {
        /// <summary>
        /// Returns each non-deleted type as id -&gt; "type|seq_num|short_len|type_wt|max_wt", for
        /// example 7 -&gt; "Phase|2|10|6|8". For SQLite the query selects the constants 30 and 50
        /// in place of the two weight columns. A null column read through GetValue becomes an empty
        /// field, because DBNull prints as an empty string.
        /// </summary>
        public static Dictionary<int, String> loadPcatTypes(object conn, string dbType)
        {
            Dictionary<int, String> pcatTypeList = new Dictionary<int, String>();
            object cmd = null;
            string sql;
            // "Oracle" is matched ignoring case and "sqlite" through ToLower. Every other value
            // falls to the SQL Server branch, where conn must be a SqlConnection or the cast
            // throws.
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                sql = "SELECT proj_catg_type_id,seq_num,proj_catg_short_len,proj_catg_type,proj_catg_type_wt,max_proj_catg_wt from PCATTYPE WHERE delete_date is null ";

                cmd = new OracleCommand(sql, (OracleConnection)conn);
                OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();

                while (reader.Read())
                {
                    // The type name is put first, so that getTypeId and the name matching in
                    // addPcatTypesFromSrcToDest can find a type by the prefix "name|".
                    pcatTypeList.Add(reader.GetInt32(0), reader.GetString(3) + "|" + reader.GetValue(1) + "|" +
                        reader.GetValue(2) + "|" + reader.GetValue(4) + "|" + reader.GetValue(5));
                }
                reader.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                sql = "SELECT proj_catg_type_id,seq_num,proj_catg_short_len,proj_catg_type,30 as proj_catg_type_wt,50 as max_proj_catg_wt from PCATTYPE WHERE delete_date is null ";
                cmd = new SQLiteCommand(sql, (SQLiteConnection)conn);
                SQLiteDataReader dr = ((SQLiteCommand)cmd).ExecuteReader();
                while (dr.Read())
                {
                    pcatTypeList.Add(dr.GetInt32(0), dr.GetString(3) + "|" + dr.GetValue(1) + "|" +
                        dr.GetValue(2) + "|" + dr.GetValue(4) + "|" + dr.GetValue(5));
                }
                dr.Close();
            }
            else
            {
                sql = "SELECT proj_catg_type_id,seq_num,proj_catg_short_len,proj_catg_type,proj_catg_type_wt,max_proj_catg_wt from PCATTYPE WHERE delete_date is null ";
                cmd = new SqlCommand(sql, (SqlConnection)conn);
                SqlDataReader dr = ((SqlCommand)cmd).ExecuteReader();
                while (dr.Read())
                {
                    pcatTypeList.Add(dr.GetInt32(0), dr.GetString(3) + "|" + dr.GetValue(1) + "|" +
                            dr.GetValue(2) + "|" + dr.GetValue(4) + "|" + dr.GetValue(5));
                }
                dr.Close();
            }
            Common.destroyObject(cmd);
            return pcatTypeList;
        }

        /// <summary>
        /// Returns values as id -&gt; "short_name|type_id|seq_num|parent_id|name|wt", starting from
        /// non-deleted roots (no parent) and walking down to all their descendants. Only the roots
        /// are filtered on delete_date, so values that hang under no such root are not returned. A
        /// root's parent field comes out empty, which addPcatVal reads as "no parent".
        /// </summary>
        public static Dictionary<int, String> loadPcatVals(object conn, string dbType)
        {
            Dictionary<int, String> pcatValList = new Dictionary<int, String>();
            object cmd = null;
            StringBuilder sql = null;
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                sql = new StringBuilder("select proj_catg_id,proj_catg_type_id,seq_num,proj_catg_short_name,parent_proj_catg_id,proj_catg_name,proj_catg_wt ");
                // Oracle walks the tree with START WITH and CONNECT BY, while the other two
                // branches build the same walk with a recursive CTE.
                sql.Append(" from PCATVAL start with delete_date is null and parent_proj_catg_id is null ").Append("CONNECT BY prior proj_catg_id = parent_proj_catg_id ");

                cmd = new OracleCommand(sql.ToString(), (OracleConnection)conn);
                OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();

                while (reader.Read())
                {
                    pcatValList.Add(reader.GetInt32(0), reader.GetString(3) + "|" + reader.GetValue(1) + "|" +
                        reader.GetValue(2) + "|" + reader.GetValue(4) + "|" + reader.GetString(5) + "|" + reader.GetValue(6));
                }
                reader.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                // The SQLite CTE fixes every weight at 20, matching addPcatVal, which writes no
                // weight column for SQLite.
                sql = new StringBuilder(@"WITH Recursive Hierarchy(proj_catg_id,proj_catg_type_id,seq_num,proj_catg_short_name,parent_proj_catg_id,proj_catg_name, proj_catg_wt) AS (");
                sql.Append("SELECT proj_catg_id,proj_catg_type_id,seq_num,proj_catg_short_name,parent_proj_catg_id,proj_catg_name,20 as proj_catg_wt FROM PCATVAL AS first WHERE delete_date is null and parent_proj_catg_id is null ").Append(
                    " UNION ALL ").Append("SELECT child.proj_catg_id,child.proj_catg_type_id,child.seq_num,child.proj_catg_short_name,child.parent_proj_catg_id,child.proj_catg_name,20 as proj_catg_wt FROM PCATVAL AS child ").Append(
                    "INNER JOIN Hierarchy AS parent ON child.parent_proj_catg_id= parent.proj_catg_id ").Append(")SELECT * FROM Hierarchy ");
                cmd = new SQLiteCommand(sql.ToString(), (SQLiteConnection)conn);
                SQLiteDataReader dr = ((SQLiteCommand)cmd).ExecuteReader();
                while (dr.Read())
                {
                    pcatValList.Add(dr.GetInt32(0), dr.GetString(3) + "|" + dr.GetValue(1) + "|" +
                        dr.GetValue(2) + "|" + dr.GetValue(4) + "|" + dr.GetString(5) + "|" + dr.GetValue(6));
                }
                dr.Close();
            }
            else
            {
                // MAXRECURSION 32767 lifts SQL Server's default recursion limit of 100 to its
                // highest setting, so a deep tree does not abort the query.
                sql = new StringBuilder(@"WITH Hierarchy(proj_catg_id,proj_catg_type_id,seq_num,proj_catg_short_name,parent_proj_catg_id,proj_catg_name,proj_catg_wt ) AS (");
                sql.Append("SELECT proj_catg_id,proj_catg_type_id,seq_num,proj_catg_short_name,parent_proj_catg_id,proj_catg_name,proj_catg_wt FROM PCATVAL AS first WHERE first.delete_date is null and parent_proj_catg_id IS NULL ").Append(
                        " UNION ALL ").Append("SELECT child.proj_catg_id,child.proj_catg_type_id,child.seq_num,child.proj_catg_short_name,child.parent_proj_catg_id,child.proj_catg_name,child.proj_catg_wt FROM PCATVAL AS child ").Append(
                        "INNER JOIN Hierarchy AS parent ON child.parent_proj_catg_id= parent.proj_catg_id ").Append(")SELECT * FROM Hierarchy OPTION(MAXRECURSION 32767) ");
                cmd = new SqlCommand(sql.ToString(), (SqlConnection)conn);
                SqlDataReader dr = ((SqlCommand)cmd).ExecuteReader();
                while (dr.Read())
                {
                    pcatValList.Add(dr.GetInt32(0), dr.GetString(3) + "|" + dr.GetValue(1) + "|" +
                            dr.GetValue(2) + "|" + dr.GetValue(4) + "|" + dr.GetString(5) + "|" + dr.GetValue(6));
                }
                dr.Close();
            }

            Common.destroyObject(cmd);
            return pcatValList;
        }

        /// <summary>
        /// Inserts one value under id proj_catg_id from codeData in the loadPcatVals layout. Its
        /// type id is translated through pcatTypes and its parent id through pcatVals, both maps
        /// going from source id to destination id. Returns Common.createObject's result for the
        /// INSERT.
        /// </summary>
        public static string addPcatVal(int proj_catg_id, string codeData, Dictionary<int, int> pcatTypes, Dictionary<int, int> pcatVals, object conn, string dbType)
        {
            int pcatTypeId, pcatParentId;
            string[] data = codeData.Split('|');

            pcatTypeId = Convert.ToInt32(data[1]);
            if (pcatTypes.ContainsKey(pcatTypeId))
                pcatTypeId = pcatTypes[pcatTypeId];
            else
            {
                // An unmapped type falls back to the first value in pcatTypes. With an empty map
                // the incoming type id is kept, and addProjectCodes relies on this to pass through
                // ids that are already destination ids.
                foreach (int i in new List<int>(pcatTypes.Values))
                {
                    pcatTypeId = i;
                    break;
                }
                // else it will leave unchanged
            }
            // A root's parent field is empty, so it becomes 0 and is written as SQL null.
            if (string.IsNullOrEmpty(data[3]))
                pcatParentId = 0;
            else
                pcatParentId = Convert.ToInt32(data[3]);
            // A parent missing from pcatVals keeps its raw id. A parent mapped to 0 (not yet
            // copied) becomes 0 and so is written as a null parent.
            if (pcatParentId > 0 && pcatVals.ContainsKey(pcatParentId))
            {
                pcatParentId = pcatVals[pcatParentId];
            }
            StringBuilder sql_insert = new StringBuilder("INSERT INTO PCATVAL(proj_catg_id,proj_catg_type_id,seq_num,proj_catg_short_name,parent_proj_catg_id,proj_catg_name");
            if (!dbType.ToLower().Equals("sqlite"))
                sql_insert.Append(",proj_catg_wt");
            // Single quotes are doubled so names stay inside their SQL string literals, and
            // numbers go through toSqlNumber so the text uses '.' as the decimal point.
            sql_insert.Append(") VALUES(").Append(proj_catg_id).Append(",").Append(pcatTypeId).Append(",").Append(toSqlNumber(data[2])).Append(",'").Append(data[0].Replace("'", "''")).Append("',");
            if (pcatParentId == 0)
                sql_insert.Append("null,'").Append(data[4].Replace("'", "''"));
            else
                sql_insert.Append(pcatParentId).Append(",'").Append(data[4].Replace("'", "''"));
            if (dbType.ToLower().Equals("sqlite"))
                sql_insert.Append("')");
            else
            {
                // The weight is written after a literal 0 without changing its value: "3.0"
                // becomes ",03.0)". An empty weight becomes null.
                if (string.IsNullOrEmpty(data[5]))
                    sql_insert.Append("',null)");
                else
                    sql_insert.Append("',0").Append(toSqlNumber(data[5])).Append(")");
            }
            return Common.createObject(sql_insert.ToString(), conn, dbType);
        }

        /// <summary>
        /// Inserts one type from typeData laid out as "type|seq|short_len|type_wt|max_wt". For
        /// example, "Region|23|15|6.0|8.0" gives VALUES(id,23,15,'Region',06.0,08.0) on SQL Server
        /// and VALUES(id,23,15,'Region') on SQLite.
        /// </summary>
        public static string addPcatType(int proj_catg_type_id, string typeData, object conn, string dbType)
        {
            String[] data = typeData.Split('|');

            StringBuilder sql_insert = new StringBuilder("INSERT INTO PCATTYPE(proj_catg_type_id,seq_num,proj_catg_short_len,proj_catg_type");
            if (!dbType.ToLower().Equals("sqlite"))
                sql_insert.Append(",proj_catg_type_wt,max_proj_catg_wt");
            sql_insert.Append(") VALUES(").Append(proj_catg_type_id).Append(",").Append(toSqlNumber(data[1])).Append(",").Append(toSqlNumber(data[2])).Append(",'").Append(data[0].Replace("'", "''"));
            if (!dbType.ToLower().Equals("sqlite"))
            {
                if (string.IsNullOrEmpty(data[3]))
                    sql_insert.Append("',null");
                else
                    sql_insert.Append("',0").Append(toSqlNumber(data[3]));

                if (string.IsNullOrEmpty(data[4]))
                    sql_insert.Append(",null)");
                else
                    sql_insert.Append(",0").Append(toSqlNumber(data[4])).Append(")");
            }
            else
                sql_insert.Append("')");

            return Common.createObject(sql_insert.ToString(), conn, dbType);
        }

        /// <summary>
        /// Builds a map from each source type id to a destination type id, matching types by name
        /// and inserting any that are missing in the destination. A failed insert is shown in a
        /// message box and leaves its entry at 0.
        /// </summary>
        public static Dictionary<int, int> addPcatTypesFromSrcToDest(object connSrc, string dbType, object connDest, string destDBType)
        {
            int pcatTypeRefId, new_proj_catg_type_id, destTypeId;
            string data;
            Dictionary<int, int> treeCache = new Dictionary<int, int>();

            Dictionary<int, String> pcatTypesSrc = loadPcatTypes(connSrc, dbType);
            Dictionary<int, String> pcatTypesDest = loadPcatTypes(connDest, destDBType);
            string temp;

            foreach (int k in pcatTypesSrc.Keys)
            {
                pcatTypeRefId = k;
                destTypeId = 0;
                // Takes the name with its trailing pipe, so "Phase|" does not match a destination
                // type named "Phase 2".
                temp = pcatTypesSrc[pcatTypeRefId].Substring(0, pcatTypesSrc[pcatTypeRefId].IndexOf("|") + 1);
                foreach (int val in new List<int>(pcatTypesDest.Keys))
                {
                    if (pcatTypesDest[val].StartsWith(temp))
                    {
                        destTypeId = val;
                        break;
                    }
                }
                // 0 marks a source type with no destination match yet.
                treeCache.Add(pcatTypeRefId, destTypeId);
            }

            // The next free id is read once and then counted up locally after each successful
            // insert, so ids stay distinct within one run.
            new_proj_catg_type_id = Common.getNextId("proj_catg_type_id", "PCATTYPE", Common.sbDestConn.ToString(), destDBType);
            foreach (int k in new List<int>(treeCache.Keys))
            {
                pcatTypeRefId = k;
                if (treeCache[pcatTypeRefId] == 0)
                {
                    data = addPcatType(new_proj_catg_type_id, pcatTypesSrc[pcatTypeRefId], connDest, destDBType);
                    if (string.IsNullOrEmpty(data))
                    {
                        treeCache[pcatTypeRefId] = new_proj_catg_type_id;
                        new_proj_catg_type_id++;
                    }
                    else
                        MessageBox.Show("addPcatTypesFromSrcToDest error: \r\n" + pcatTypesSrc[pcatTypeRefId] + "\r\n" + data);
                }
            }
            return treeCache;
        }
        /// <summary>
        /// Maps each source value id to a destination id, in two passes. The first pass matches on
        /// short name plus full name. The second pass looks again among the values this run has
        /// inserted, and inserts anything still unmatched. A value that fails to insert is logged
        /// and keeps 0.
        /// </summary>
        public static Dictionary<int, int> addPcatValsFromSrcToDest(Dictionary<int, int> pcatTypes, object connSrc, string dbType, object connDest, string destDBType)
        {
            int pcatRefId, new_proj_catg_id, pcatDestId, pcatTypeId;
            String data, shortName, catgName;
            Dictionary<int, int> treeCache = new Dictionary<int, int>();

            Dictionary<int, String> pcatTreesRef = loadPcatVals(connSrc, dbType);
            Dictionary<int, String> pcatTreesDest = loadPcatVals(connDest, destDBType);
            string[] strData;
            foreach (int k in new List<int>(pcatTreesRef.Keys))
            {
                pcatRefId = k;
                pcatDestId = 0;
                strData = pcatTreesRef[pcatRefId].Split('|');
                shortName = strData[0];
                catgName = strData[4];
                // This first match ignores type and parent, so equal names under a different type
                // still count as the same value.
                foreach (int val in new List<int>(pcatTreesDest.Keys))
                {
                    strData = pcatTreesDest[val].Split('|');
                    if (strData[0].Equals(shortName) && strData[4].Equals(catgName))
                    {
                        pcatDestId = val;
                        break;
                    }
                }
                treeCache.Add(pcatRefId, pcatDestId);
            }

            new_proj_catg_id = Common.getNextId("proj_catg_id", "PCATVAL", Common.sbDestConn.ToString(), destDBType);
            foreach (int k in new List<int>(treeCache.Keys))
            {
                pcatRefId = k;
                if (treeCache[pcatRefId] == 0)
                {
                    bool isFound = false;
                    strData = pcatTreesRef[pcatRefId].Split('|');
                    shortName = strData[0];
                    catgName = strData[4];
                    // The type id is -1 when the source type is absent from pcatTypes.
                    pcatTypeId = Convert.ToInt32(strData[1]);
                    if (pcatTypes.ContainsKey(pcatTypeId))
                        pcatTypeId = pcatTypes[pcatTypeId];
                    else
                        pcatTypeId = -1;
                    foreach (int val in new List<int>(pcatTreesDest.Keys))
                    {
                        pcatDestId = val;
                        strData = pcatTreesDest[pcatDestId].Split('|');
                        // Only target entries whose last field is "5000" can match here. Every
                        // value inserted below is recorded with that marker, so a later source
                        // value with the same short name and type is not inserted a second time.
                        if (strData[0].Equals(shortName) && Convert.ToInt32(strData[1]) == pcatTypeId && strData[5].Equals("5000"))
                        {
                            isFound = true;
                            treeCache[pcatRefId] = pcatDestId;
                            break;
                        }
                    }

                    if (!isFound)
                    {
                        // treeCache doubles as the parent map. A parent already matched or
                        // inserted translates to its destination id, while a parent still at 0
                        // produces a null parent.
                        data = addPcatVal(new_proj_catg_id, pcatTreesRef[pcatRefId], pcatTypes, treeCache, connDest, destDBType);
                        if (string.IsNullOrEmpty(data))
                        {
                            treeCache[pcatRefId] = new_proj_catg_id;

                            // The inserted value is recorded in destination terms (mapped type id,
                            // last field "5000"), so later rows in this loop can find it.
                            string[] vals = pcatTreesRef[pcatRefId].Split('|');
                            vals[vals.Length - 1] = "5000";
                            pcatTypeId = Convert.ToInt32(vals[1]);
                            if (pcatTypes.ContainsKey(pcatTypeId))
                                pcatTypeId = pcatTypes[pcatTypeId];
                            vals[1] = Convert.ToString(pcatTypeId);
                            pcatTreesDest.Add(new_proj_catg_id, string.Join("|", vals));

                            new_proj_catg_id++;
                        }
                        else
                        {
                            // The entry stays 0, so a child processed after this one is written
                            // without a parent.
                            Common.writeLog("add new project code error:" + pcatTreesRef[pcatRefId] + "\r\n" + data, "addPcatValFromSrcToDest");
                        }
                    }

                }
            }
            return treeCache;
        }
        /// <summary>
        /// Adds missing types (pcatData holds type names) and missing values to the database behind
        /// conn. Each pcatValData row is laid out as [0] caller's id, [1] type name, [2] short
        /// name, [3] name, [4] caller's parent id. Only the most recent insert's result is
        /// returned; earlier failures reach only the log.
        /// </summary>
        public static string addProjectCodes(List<string> pcatData, List<object[]> pcatValData, object conn, string dbType)
        {
            int typeId, valId, new_id;
            string parId;
            string result = "";
            Dictionary<int, String> pcatTypes = loadPcatTypes(conn, dbType);
            Dictionary<int, String> pcatVals = loadPcatVals(conn, dbType);
            Dictionary<string, int> oId_vId = new Dictionary<string, int>(); // old project cat id and new project cat id
            Dictionary<int, int> treeCache = new Dictionary<int, int>();
            // New types get sequence numbers counting up from 23.
            int typeIndex = 23;
            new_id = Common.getNextId("proj_catg_type_id", "PCATTYPE", Common.sbDestConn.ToString(), dbType);

            foreach (string pcatType in pcatData)
            {
                typeId = getTypeId(pcatType, pcatTypes);
                if (typeId < 1)
                {
                    // For example, a new type "Region" with typeIndex 23 is stored as
                    // "Region|23|15|6.0|8.0".
                    string typeVals = pcatType + "|" + typeIndex + "|15|6.0|8.0";
                    result = addPcatType(new_id, typeVals, conn, dbType);
                    if (string.IsNullOrEmpty(result))
                    {
                        pcatTypes.Add(new_id, typeVals);
                        new_id++;
                        typeIndex++;
                    }
                    else
                        Common.writeLog("add Project Code error: \r\n" + pcatType + "\r\n" + result, "AddProjectCodeType");
                }
            }
            int valIndex = 111;
            new_id = Common.getNextId("proj_catg_id", "PCATVAL", Common.sbDestConn.ToString(), dbType);
            foreach (object[] pcatVal in pcatValData)
            {
                // If the type name is not found, typeId is 0 and the value is looked up and
                // inserted with type 0.
                typeId = getTypeId(Convert.ToString(pcatVal[1]), pcatTypes);
                valId = getValueId(typeId, Convert.ToString(pcatVal[2]), pcatVals);
                if (valId < 1)
                {
                    parId = Convert.ToString(pcatVal[4]);
                    // A parent links only if its row came earlier in pcatValData and was added or
                    // found. Otherwise the value becomes a root.
                    if(!string.IsNullOrEmpty(parId) && oId_vId.ContainsKey(parId))
                        parId = Convert.ToString(oId_vId[parId]);
                    else
                        parId="";
                    // For example, "R1|5|111||North|3.0" means short name R1, type 5, sequence
                    // 111, no parent, name North, weight 3.0.
                    string valueStr = pcatVal[2] + "|" + typeId + "|" + valIndex + "|" + parId + "|" + pcatVal[3] + "|3.0";
                    // The empty treeCache goes in as both maps, so addPcatVal keeps typeId and
                    // parId unchanged, as they are already ids in this database.
                    result = addPcatVal(new_id, valueStr, treeCache, treeCache, conn, dbType);

                    if (string.IsNullOrEmpty(result))
                    {
                        pcatVals.Add(new_id, valueStr);
                        oId_vId.Add(Convert.ToString(pcatVal[0]), new_id);
                        new_id++;
                        valIndex++;
                    }
                    else
                    {
                        Common.writeLog("add Project Code Value error: \r\n" + pcatVal[1] + "[" + pcatVal[2] + "]\r\n" + result, "AddProjectCodeValue");
                    }
                }
                else if (!oId_vId.ContainsKey(Convert.ToString(pcatVal[0])))
                    oId_vId.Add(Convert.ToString(pcatVal[0]), valId);
            }
            return result;
        }
        /// <summary>
        /// Parses with exponent support and writes back in invariant culture, for example "1.5E2"
        /// -&gt; "150". Empty or non-numeric text throws FormatException, and callers check for
        /// empty text only on the weight fields.
        /// </summary>
        private static string toSqlNumber(string value)
        {
            return decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Returns the first type id whose stored string begins with "name|", or 0 if none does.
        /// The pipe keeps "Phase" from matching "Phase 2".
        /// </summary>
        private static int getTypeId(string proj_catg_type, Dictionary<int, String> pcatTypes)
        {
            int result = 0;
            foreach (int val in new List<int>(pcatTypes.Keys))
            {
                if (pcatTypes[val].StartsWith(proj_catg_type + "|"))
                {
                    result = val;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Matches the prefix "short_name|type_id|", which is the loadPcatVals layout and also the
        /// layout of the value strings that addProjectCodes stores.
        /// </summary>
        private static int getValueId(int proj_catg_type_id, string catg_short_name, Dictionary<int, String> pcatVals)
        {
            int result = 0;
            foreach (int val in new List<int>(pcatVals.Keys))
            {
                if (pcatVals[val].StartsWith(catg_short_name + "|" + proj_catg_type_id + "|"))
                {
                    result = val;
                    break;
                }
            }
            return result;
        }
    }
}
