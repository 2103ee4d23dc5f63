/*
 * Copies activity code types and their codes between databases and returns id maps. loadRows pulls
 * whole result sets into arrays, and addActvTypesFromSrcToDest maps or inserts the types. Its
 * returned map then limits and keys addActvCodesFromSrcToDest, so types must be mapped first.
 * Matching is by name within an owner or within a type, and new rows take ids counted up from the
 * destination maximum. A failed insert is logged and skipped, which leaves that source row
 * unmapped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace AlmeVo.Shares
{
    class ActvCode
    {
        /// <summary>
        /// Runs a query and returns its rows; used by the copy classes without a reader per type.
        /// </summary>
        public static List<object[]> loadRows(string sql, object conn)
        {
            List<object[]> rows = new List<object[]>();
            IDbCommand cmd = null;
            IDataReader dr = null;
            try
            {
                // The caller owns the connection, so only the command and reader are closed here,
                // and query errors propagate to the caller.
                cmd = ((IDbConnection)conn).CreateCommand();
                cmd.CommandText = sql;
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    object[] row = new object[dr.FieldCount];
                    // Each row keeps the SELECT's column order, with DBNull for null columns, and
                    // callers read it by position.
                    dr.GetValues(row);
                    rows.Add(row);
                }
            }
            finally
            {
                Common.destroyObject(dr);
                Common.destroyObject(cmd);
            }
            return rows;
        }

        private static string toSqlValue(object value)
        {
            // Turns DBNull into null and other values into integer text, so 12 gives "12".
            // Comparing these strings also lets two null owners match each other.
            return value == DBNull.Value ? "null" : Convert.ToString(Convert.ToInt32(value));
        }

        /// <summary>
        /// Maps source activity code types to destination ones, matched by name and scope owner;
        /// missing ones are inserted. proj_id 0 takes every type, else the global and EPS types and
        /// those of that project, whose copy gets nextProjId. Other owners are mapped by idMap, or
        /// the type becomes global.
        /// </summary>
        public static Dictionary<int, int> addActvTypesFromSrcToDest(int proj_id, int nextProjId, Dictionary<int, int> idMap, object connSrc, string dbType, object connDest, string destDBType)
        {
            Dictionary<int, int> typeMap = new Dictionary<int, int>();
            string sql = "SELECT actv_code_type_id,actv_code_type,actv_code_type_scope,proj_id,seq_num FROM ACTVTYPE WHERE delete_date is null";
            // When a project is given, only global types, EPS-scoped types and that project's own
            // types are read, and the proj_id is appended as a number.
            List<object[]> srcTypes = loadRows(proj_id == 0 ? sql : sql + " AND (proj_id is null OR actv_code_type_scope='AS_EPS' OR proj_id=" + proj_id + ")", connSrc);
            List<object[]> destTypes = loadRows(sql, connDest);
            int nextId = Common.getNextId("actv_code_type_id", "ACTVTYPE", Common.sbDestConn.ToString(), destDBType);
            foreach (object[] type in srcTypes)
            {
                object owner = DBNull.Value;
                string scope = Convert.ToString(type[2]);
                if (type[3] != DBNull.Value)
                {
                    int ownerId = Convert.ToInt32(type[3]);
                    // Example with proj_id 5 and nextProjId 40: an owner of 5 becomes 40. An owner
                    // of 8, where idMap maps 8 to 21, becomes 21. An owner of 9 that is not in
                    // idMap stays null.
                    if (proj_id > 0 && ownerId == proj_id) owner = nextProjId;
                    else if (idMap != null && idMap.ContainsKey(ownerId)) owner = idMap[ownerId];
                }
                // Any type left without an owner is stored as global, whatever its scope in the
                // source.
                if (owner == DBNull.Value) scope = "AS_Global";

                int destId = 0;
                foreach (object[] dest in destTypes)
                {
                    // Index 3 is the proj_id column, so a type matches only a destination type
                    // with the same name and the same mapped owner.
                    if (Convert.ToString(dest[1]).Equals(Convert.ToString(type[1])) && toSqlValue(dest[3]).Equals(toSqlValue(owner)))
                    {
                        destId = Convert.ToInt32(dest[0]);
                        break;
                    }
                }
                if (destId == 0)
                {
                    StringBuilder sb = new StringBuilder("INSERT INTO ACTVTYPE(actv_code_type_id,actv_code_type,actv_code_type_scope,proj_id,seq_num) VALUES(");
                    sb.Append(nextId).Append(",").Append(Common.addEscape(Convert.ToString(type[1]), destDBType)).Append(",").Append(Common.addEscape(scope, destDBType))
                        .Append(",").Append(toSqlValue(owner)).Append(",").Append(toSqlValue(type[4])).Append(")");
                    string result = Common.createObject(sb.ToString(), connDest, destDBType);
                    if (!string.IsNullOrEmpty(result))
                    {
                        Common.writeLog(result + "\r\n" + sb.ToString(), "addActvTypesFromSrcToDest");
                        continue;
                    }
                    destId = nextId++;
                    // The new row is added in the same column layout as the query rows, so later
                    // types in this run can match it.
                    destTypes.Add(new object[] { destId, type[1], scope, owner });
                }
                // A type whose insert failed never reaches the map, and addActvCodesFromSrcToDest
                // then skips that type's codes.
                typeMap.Add(Convert.ToInt32(type[0]), destId);
            }
            return typeMap;
        }

        /// <summary>
        /// Copies the codes of the mapped types, parents before children, matched by type and
        /// short name. Returns source actv_code_id mapped to destination actv_code_id.
        /// </summary>
        public static Dictionary<int, int> addActvCodesFromSrcToDest(Dictionary<int, int> actvTypes, object connSrc, string dbType, object connDest, string destDBType)
        {
            Dictionary<int, int> codeMap = new Dictionary<int, int>();
            string sql = "SELECT actv_code_id,actv_code_type_id,short_name,actv_code_name,parent_actv_code_id,seq_num FROM ACTVCODE WHERE delete_date is null";
            List<object[]> srcCodes = loadRows(sql, connSrc);
            List<object[]> destCodes = loadRows(sql, connDest);
            int nextId = Common.getNextId("actv_code_id", "ACTVCODE", Common.sbDestConn.ToString(), destDBType);
            // Each pass copies the codes whose parent is already mapped, so parents come first.
            bool added = true;
            // Passes repeat until one maps nothing. A code whose parent is never mapped, or whose
            // type is unmapped, is never copied.
            while (added)
            {
                added = false;
                foreach (object[] code in srcCodes)
                {
                    int srcId = Convert.ToInt32(code[0]);
                    int srcType = Convert.ToInt32(code[1]);
                    if (codeMap.ContainsKey(srcId) || !actvTypes.ContainsKey(srcType)) continue;
                    if (code[4] != DBNull.Value && !codeMap.ContainsKey(Convert.ToInt32(code[4]))) continue;
                    // The parent is taken as the destination id already in codeMap, since source
                    // ids do not apply in the destination.
                    object parent = code[4] == DBNull.Value ? (object)DBNull.Value : codeMap[Convert.ToInt32(code[4])];

                    int destId = 0;
                    foreach (object[] dest in destCodes)
                    {
                        // Short names are compared only within the mapped destination type, so
                        // equal names under different types stay distinct.
                        if (Convert.ToInt32(dest[1]) == actvTypes[srcType] && Convert.ToString(dest[2]).Equals(Convert.ToString(code[2])))
                        {
                            destId = Convert.ToInt32(dest[0]);
                            break;
                        }
                    }
                    if (destId == 0)
                    {
                        StringBuilder sb = new StringBuilder("INSERT INTO ACTVCODE(actv_code_id,actv_code_type_id,short_name,actv_code_name,parent_actv_code_id,seq_num) VALUES(");
                        sb.Append(nextId).Append(",").Append(actvTypes[srcType]).Append(",").Append(Common.addEscape(Convert.ToString(code[2]), destDBType))
                            .Append(",").Append(Common.addEscape(Convert.ToString(code[3]), destDBType)).Append(",").Append(toSqlValue(parent)).Append(",").Append(toSqlValue(code[5])).Append(")");
                        string result = Common.createObject(sb.ToString(), connDest, destDBType);
                        if (!string.IsNullOrEmpty(result))
                        {
                            Common.writeLog(result + "\r\n" + sb.ToString(), "addActvCodesFromSrcToDest");
                            continue;
                        }
                        destId = nextId++;
                        // The row is stored with the mapped type id at index 1 and the short name
                        // at index 2, the positions compared above.
                        destCodes.Add(new object[] { destId, actvTypes[srcType], code[2] });
                    }
                    codeMap.Add(srcId, destId);
                    added = true;
                }
            }
            return codeMap;
        }
    }
}
