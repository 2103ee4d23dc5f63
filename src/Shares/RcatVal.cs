/*
 * Reads, inserts and copies resource/role category types (RCATTYPE) and values (RCATVAL) over an
 * Oracle, SQLite or SQL Server connection passed as a plain object and picked by the dbType
 * string. The two loaders turn each row whose delete_date is null into a pipe-delimited string
 * keyed by its id, and the lookup helpers and copy routines match rows by prefixes and suffixes of
 * those strings rather than by columns. Types must be copied before values, because
 * addRcatValsFromSrcToDest remaps each value's type through the map that addRcatTypesFromSrcToDest
 * returns. addResourceCodes builds rows from caller lists instead and inserts only those not yet
 * present. New ids come from Common.getNextId once per table and are then counted up locally after
 * each successful insert.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Oracle.ManagedDataAccess.Client;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace AlmeVo.Shares
{
    /// <summary>
    /// All members are static, and no state is kept between calls: every dictionary is built anew
    /// per call and returned or discarded.
    /// </summary>
    class RcatVal
    {
        /// <summary>
        /// get Resource / Role Codes from database
        /// </summary>
        /// <param name="conn">Database Connection</param>
        public static Dictionary<int, string> loadRcatTypes(object conn, string dbType)
        {
            Dictionary<int, string> rcatType = new Dictionary<int, string>();
            object sCmd = null;
            // The select order differs from the string order built below: the type name (column 3)
            // goes first so that lookups can match on "name|".
            string Sql = "SELECT rsrc_catg_type_id,seq_num,rsrc_catg_short_len,rsrc_catg_type, super_flag from RCATTYPE WHERE  delete_date is null ";
            // Oracle is matched case-insensitively, "sqlite" through ToLower, and any other
            // dbType, including null-free but unknown names, falls to the SQL Server branch and
            // casts conn to SqlConnection.
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                sCmd = new OracleCommand(Sql, (OracleConnection)conn);
                OracleDataReader dReader = ((OracleCommand)sCmd).ExecuteReader();
                while (dReader.Read())
                {
                    // Builds "type|seq_num|short_len|super_flag", for example "Dept|1|10|N". A
                    // null column read through GetValue concatenates as an empty string, and Add
                    // throws if the same id is read twice.
                    rcatType.Add(dReader.GetInt32(0), dReader.GetString(3) + "|" + dReader.GetValue(1) + "|" + dReader.GetValue(2) + "|" + dReader.GetValue(4));
                }
                dReader.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                sCmd = new System.Data.SQLite.SQLiteCommand(Sql, (System.Data.SQLite.SQLiteConnection)conn);
                System.Data.SQLite.SQLiteDataReader dReader = ((System.Data.SQLite.SQLiteCommand)sCmd).ExecuteReader();
                while (dReader.Read())
                {
                    rcatType.Add(dReader.GetInt32(0), dReader.GetString(3) + "|" + dReader.GetValue(1) + "|" + dReader.GetValue(2) + "|" + dReader.GetValue(4));
                }
                dReader.Close();
            }
            else
            {
                sCmd = new SqlCommand(Sql, (SqlConnection)conn);
                SqlDataReader dReader = ((SqlCommand)sCmd).ExecuteReader();
                while (dReader.Read())
                {
                    rcatType.Add(dReader.GetInt32(0), dReader.GetString(3) + "|" + dReader.GetValue(1) + "|" + dReader.GetValue(2) + "|" + dReader.GetValue(4));
                }
                dReader.Close();
            }
            // Runs after whichever branch ran, so the one command object created in that branch is
            // released here.
            Common.destroyObject(sCmd);
            return rcatType;
        }//loadRcatTypes

        /// <summary>
        /// get Resource/Role Codes values from database
        /// </summary>
        /// <param name="conn">Database Connection</param>
        public static Dictionary<int, string> loadRcatVals(object conn, string dbType)
        {
            Dictionary<int, string> rcatVal = new Dictionary<int, string>();
            object sCmd = null;
            // Value strings get five fields, "short_name|type_id|seq_num|parent_id|name", with the
            // short name first and the full name last; addRcatValsFromSrcToDest matches on both
            // ends.
            string Sql = "SELECT rsrc_catg_id,rsrc_catg_type_id,seq_num,rsrc_catg_short_name,parent_rsrc_catg_id,rsrc_catg_name from RCATVAL WHERE  delete_date is null ";
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                sCmd = new OracleCommand(Sql, (OracleConnection)conn);
                OracleDataReader dReader = ((OracleCommand)sCmd).ExecuteReader();
                while (dReader.Read())
                {
                    // A null parent_rsrc_catg_id gives an empty field, so a root value reads like
                    // "ENG|5|2||Engineering".
                    rcatVal.Add(dReader.GetInt32(0), dReader.GetString(3) + "|" + dReader.GetValue(1) + "|" + dReader.GetValue(2) + "|" + dReader.GetValue(4) + "|" + dReader.GetString(5));
                }
                dReader.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                sCmd = new System.Data.SQLite.SQLiteCommand(Sql, (System.Data.SQLite.SQLiteConnection)conn);
                System.Data.SQLite.SQLiteDataReader dReader = ((System.Data.SQLite.SQLiteCommand)sCmd).ExecuteReader();
                while (dReader.Read())
                {
                    rcatVal.Add(dReader.GetInt32(0), dReader.GetString(3) + "|" + dReader.GetValue(1) + "|" + dReader.GetValue(2) + "|" + dReader.GetValue(4) + "|" + dReader.GetString(5));
                }
                dReader.Close();
            }
            else
            {
                sCmd = new SqlCommand(Sql, (SqlConnection)conn);
                SqlDataReader dReader = ((SqlCommand)sCmd).ExecuteReader();
                while (dReader.Read())
                {
                    rcatVal.Add(dReader.GetInt32(0), dReader.GetString(3) + "|" + dReader.GetValue(1) + "|" + dReader.GetValue(2) + "|" + dReader.GetValue(4) + "|" + dReader.GetString(5));
                }
                dReader.Close();
            }
            Common.destroyObject(sCmd);
            return rcatVal;
        }//loadRcatVals


        /// <summary>
        /// inserts a Resource Code or Role Code
        /// </summary>
        /// <param name="rsrc_catg_id">code id</param>
        /// <param name="codeData">code data string</param>
        /// <returns>returns an empty string if ok, else returns an error description</returns>
        public static string addRcatVal(int rsrc_catg_id, string codeData, Dictionary<int, int> rcatTypes,Dictionary<int,int> rcatVals, object conn, string dbType)
        {
            // codeData uses the same field order that loadRcatVals produces: [0] short name, [1]
            // type id, [2] seq, [3] parent id, [4] name.
            string[] codeDataArray = codeData.Split(new Char[] { '|' });
            int rsrc_catg_type_id = Convert.ToInt32(codeDataArray[1]);
            // Remaps a source type id to its destination id; with an empty map, as
            // addResourceCodes passes, the id is written unchanged.
            if (rcatTypes.ContainsKey(rsrc_catg_type_id))
                rsrc_catg_type_id = rcatTypes[rsrc_catg_type_id];
            else
            {
                // An id missing from a non-empty map is replaced by the first value the dictionary
                // enumerates; with an empty map the loop does nothing.
                foreach (int k in new List<int>(rcatTypes.Values))
                {
                    rsrc_catg_type_id = k;
                    break;
                }
            }
            int parent = 0;
            // An empty parent field means no parent; a non-numeric field makes Convert.ToInt32
            // throw.
            if (string.IsNullOrEmpty(codeDataArray[3]))
                parent = 0;
            else
                parent = Convert.ToInt32(codeDataArray[3]);
            // The parent is remapped only when it is in the map; if its mapped value is still 0,
            // the check below writes the parent as null.
            if (parent > 0 && rcatVals.ContainsKey(parent)) {
                parent = rcatVals[parent];
            }

            StringBuilder insertStrb = new StringBuilder("INSERT INTO RCATVAL(rsrc_catg_id,rsrc_catg_type_id,seq_num,rsrc_catg_short_name,parent_rsrc_catg_id,rsrc_catg_name");
            insertStrb.Append(") VALUES(").Append(rsrc_catg_id).Append(",").Append(rsrc_catg_type_id).Append(",").Append(numericLiteral(codeDataArray[2])).Append(",'").Append(codeDataArray[0].Replace("'", "''")).Append("',");
            // Text fields have each single quote doubled so they stay inside the SQL string
            // literal; parent 0 becomes SQL null.
            if (parent == 0)
                insertStrb.Append("null,'").Append(codeDataArray[4].Replace("'", "''")).Append("')");
            else
                insertStrb.Append(parent).Append(",'").Append(codeDataArray[4].Replace("'", "''")).Append("')");
            // The result of Common.createObject is returned as is; callers treat an empty string
            // as success.
            return Common.createObject(insertStrb.ToString(), conn, dbType);
        }//addRcatVal

        /// <summary>
        /// inserts a Resource Code Type or Role Code Type
        /// </summary>
        /// <param name="rsrc_catg_type_id">code type id</param>
        /// <param name="typeData">code type data string</param>
        /// <returns>returns an empty string if ok, else returns an error description</returns>
        public static string addRcatType(int rsrc_catg_type_id, string typeData, object conn, string dbType)
        {
            // typeData fields are [0] type name, [1] seq, [2] short length; a fourth field such as
            // the super flag from loadRcatTypes is not inserted.
            string[] codeDataArray = typeData.Split(new Char[] { '|' });
            StringBuilder insertStrb = new StringBuilder("INSERT INTO RCATTYPE(rsrc_catg_type_id,seq_num,rsrc_catg_short_len,rsrc_catg_type) VALUES(");
            insertStrb.Append(rsrc_catg_type_id).Append(",").Append(numericLiteral(codeDataArray[1])).Append(",")
                .Append(numericLiteral(codeDataArray[2])).Append(",'").Append(codeDataArray[0].Replace("'", "''")).Append("')");
            return Common.createObject(insertStrb.ToString(), conn, dbType);
        }//addRcatType

        /// <summary>
        /// Turns text into a SQL numeric literal, or the word null when it does not parse.
        /// </summary>
        private static string numericLiteral(string value)
        {
            decimal number;
            // Accepts an optional sign, surrounding spaces and a decimal point using invariant
            // culture, but no thousands separator: " 12.5 " gives "12.5", while "1,000", "" or
            // null give "null".
            if (value != null && decimal.TryParse(value.Trim(), NumberStyles.Integer | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
                return number.ToString(CultureInfo.InvariantCulture);
            return "null";
        }//numericLiteral

        /// <summary>
        /// copy Code Type from one database to another, replacing Ids if the Code Type already exists, returns new Code Type Id dictionary
        /// </summary>
        /// <param name="connSrc">source database connection</param>
        /// <param name="dbType">source database type, Oracle, SQLite, SQLServer</param>
        /// <param name="connDest">destination database connection</param>
        /// <param name="destDBType">destination database type, Oracle, SQLite, SQLServer</param>
        /// <returns>a Dictionary with old and new Code type Ids</returns>
        public static Dictionary<int, int> addRcatTypesFromSrcToDest(object connSrc, string dbType, object connDest, string destDBType) {
            int destValue, nextIdDest;
            string typeSubStr, errMsg;
            // Maps each source type id to its destination id; an entry stays 0 while no match
            // exists or its insert fails.
            Dictionary<int, int> rctTypes = new Dictionary<int, int>();
            Dictionary<int, string> srcRcatTypes = RcatVal.loadRcatTypes(connSrc, dbType);
            Dictionary<int, string> dstRcatTypes = RcatVal.loadRcatTypes(connDest, destDBType);
            
            foreach (int key in srcRcatTypes.Keys)
            {
                int srcValue = key;
                destValue = 0;
                // Takes the type name with its trailing pipe, for example "Dept|" from
                // "Dept|1|10|N", so "Dept" does not also match "Department|...".
                typeSubStr = srcRcatTypes[srcValue].Substring(0, srcRcatTypes[srcValue].IndexOf("|") + 1);
                foreach (int k in new List<int>(dstRcatTypes.Keys))
                {
                    // The first destination type with the same name wins; seq, length and flag are
                    // not compared.
                    if (dstRcatTypes[k].StartsWith(typeSubStr))
                    {
                        destValue = k;
                        break;
                    }
                }
                rctTypes.Add(srcValue, destValue);
            }
            // The next id is read through the connection string in Common.sbDestConn, not through
            // the connDest object.
            nextIdDest = Common.getNextId("rsrc_catg_type_id", "RCATTYPE", Common.sbDestConn.ToString(), destDBType);
            foreach (int key in new List<int>(rctTypes.Keys))
            {
                int srcValue = key;
                if (rctTypes[srcValue] == 0)
                {
                    // The id is advanced only after a successful insert, so a failed row does not
                    // use up an id.
                    errMsg = RcatVal.addRcatType(nextIdDest, srcRcatTypes[srcValue], connDest, destDBType);
                    if (string.IsNullOrEmpty(errMsg))
                    {
                        rctTypes[srcValue] = nextIdDest;
                        nextIdDest++;
                    }
                    else
                    {
                        // A failure is logged and shown, and the loop continues; that source id
                        // stays mapped to 0 in the returned map.
                        Common.writeLog(errMsg,"addRcatTypesFromSrcToDest");
                        MessageBox.Show("addRcatTypesFromSrcToDest error: \r\n" + srcRcatTypes[srcValue] + "\r\n" + errMsg);
                    }
                }//if rctTypes = 0
            }//foreach rctTypes
            return rctTypes;
        }//addRcatTypesFromSrcToDest


        /// <summary>
        /// copy Code values from one database to another, replacing Ids if they already exists, returns new Value Id dictionary
        /// </summary>
        /// <param name="rcatTypes">code type Ids</param>
        /// <param name="connSrc">source database connection</param>
        /// <param name="dbType">source database type, Oracle, SQLite, SQLServer</param>
        /// <param name="connDest">destination database connection</param>
        /// <param name="destDBType">destination database type, Oracle, SQLite, SQLServer</param>
        /// <returns>a Dictionary with old and new Code Value Ids</returns>
        public static Dictionary<int, int> addRcatValsFromSrcToDest(Dictionary<int, int> rcatTypes,object connSrc, string dbType, object connDest, string destDBType) {
            int destValue, nextIdDest;
            string clasSubStr, splitCode, errMsg;
            Dictionary<int, int> rccValues = new Dictionary<int, int>();
            Dictionary<int, string> srcRcatVals = RcatVal.loadRcatVals(connSrc, dbType);
            Dictionary<int, string> dstRcatVals = RcatVal.loadRcatVals(connDest, destDBType);
            foreach (int key in srcRcatVals.Keys)
            {
                int srcValue = key;
                destValue = 0;
                // Gets the short name with its pipe, for example "ENG|" from
                // "ENG|5|2|7|Engineering".
                clasSubStr = srcRcatVals[srcValue].Substring(0, srcRcatVals[srcValue].IndexOf("|") + 1);
                // LastIndexOf keeps the final pipe, giving "|Engineering", so the match below is
                // on the full name field.
                splitCode = srcRcatVals[srcValue].Substring(srcRcatVals[srcValue].LastIndexOf("|"));
                foreach (int k in dstRcatVals.Keys)
                {
                    // A destination value counts as the same only when both the short name and the
                    // full name agree; type, seq and parent are not compared.
                    if (dstRcatVals[k].StartsWith(clasSubStr) && dstRcatVals[k].EndsWith(splitCode))
                    {
                        destValue = k;
                        break;
                    }
                }
                rccValues.Add(srcValue, destValue);
            }
            // As for types, the starting id comes from Common.sbDestConn and is then counted up
            // locally.
            nextIdDest = Common.getNextId("rsrc_catg_id", "RCATVAL", Common.sbDestConn.ToString(), destDBType);
            foreach (int key in new List<int>(rccValues.Keys))
            {
                int srcValue = key;
                if (rccValues[srcValue] == 0)
                {
                    // rcatTypes remaps the type, and rccValues, filled as rows are inserted,
                    // remaps the parent; a parent not yet inserted maps to 0 and is stored as
                    // null, while a parent missing from the map keeps its source id.
                    errMsg = RcatVal.addRcatVal(nextIdDest, srcRcatVals[srcValue], rcatTypes, rccValues, connDest, destDBType);
                    if (string.IsNullOrEmpty(errMsg))
                    {
                        rccValues[srcValue] = nextIdDest;
                        nextIdDest++;
                    }
                    else
                    {
                        Common.writeLog(errMsg,"addRcatValFromSrcToDest");
                        MessageBox.Show("addRcatValFromSrcToDest error: \r\n" + srcRcatVals[srcValue] + "\r\n" + errMsg);
                    }
                }//if rccValues = 0
            }//foreach rccValues
            return rccValues;
        }//addRcatValFromSrcToDest

        /// <summary>
        /// add Resource / Role Codes 
        /// </summary>
        /// <param name="rcatData">list of code types [code type]|[Sequence]|[code length]</param>
        /// <param name="rcatValData">list of code values [code description]|[code]|[Sequence]|[Parent Code]|[Code type description]</param>
        /// <param name="conn">database connection</param>
        /// <param name="dbType">datbase type: "Oracle","SQLite" or "SQLServer"</param>
        /// <returns>empty if ok or error</returns>
        public static string addResourceCodes(List<string> rcatData, List<Object[]> rcatValData, object conn, string dbType) {
            int pcrTypeId, pcrId, nextId = 0;
            string codeData, pcrParent;
            string errStr = "";
            // Both caches are loaded once and then updated in memory after each insert, so
            // repeated names later in the lists are found without reloading.
            Dictionary<int,string> pcatTypes = RcatVal.loadRcatTypes(conn, dbType);
            Dictionary<int, string> pcatValues = RcatVal.loadRcatVals(conn, dbType);
            // Maps each inserted or found row[1] code to its value id, so a later row can name it as
            // parent in row[3].
            Dictionary<string, int> pcrValNew = new Dictionary<string, int>();
            Dictionary<int, int> emptyMap = new Dictionary<int, int>();
            int seqNum = 23;
            // Type ids continue from the current maximum as reported by Common.getNextId for
            // RCATTYPE.
            nextId = Common.getNextId("rsrc_catg_type_id", "RCATTYPE", Common.sbDestConn.ToString(), dbType);
            foreach (string row in rcatData)
            {
                // A type row is looked up by its first field only, the type name.
                pcrTypeId = getTypeId(row.Split('|')[0], pcatTypes);
                if (pcrTypeId < 1)
                {
                    errStr = addRcatType(nextId, row, conn, dbType);
                    if (string.IsNullOrEmpty(errStr))
                    {
                        // Caching the new row lets a later value row whose row[4] names this type
                        // find it through getTypeId.
                        pcatTypes.Add(nextId, row);
                        nextId++;
                        seqNum++;
                    }
                    else
                        Common.writeLog("add Resource Code error: \r\n" + row + "\r\n" + errStr,"AddResourceCodeType");
                }
            }
            // Inserted values get sequence numbers 111, 112 and so on, in insert order; the
            // sequence in row[2] is only used in the error log.
            seqNum = 111;
            nextId = Common.getNextId("rsrc_catg_id", "RCATVAL", Common.sbDestConn.ToString(), dbType);
            foreach (Object[] row in rcatValData)
            {
                // Rows with fewer than five entries, or whose type name in row[4] is not known by
                // now, are skipped without a log entry.
                if (row.Length < 5)
                    continue;
                pcrTypeId = getTypeId(Convert.ToString(row[4]), pcatTypes);
                if (pcrTypeId < 1)
                    continue;
                // An existing value is found by its row[1] code within the same type id.
                pcrId = getValueId(pcrTypeId, Convert.ToString(row[1]), pcatValues);
                if (pcrId < 1)
                {
                    // A parent is resolved only through codes already handled earlier in
                    // rcatValData, so a parent row must come before its children; otherwise the
                    // value is inserted with no parent.
                    pcrParent = Convert.ToString(row[3]);
                    if (!string.IsNullOrEmpty(pcrParent) && pcrValNew.ContainsKey(pcrParent))
                        pcrParent = Convert.ToString(pcrValNew[pcrParent]);
                    else
                        pcrParent = "";
                    // Built in the loadRcatVals order, for example "QA|4|111|37|Quality", with the
                    // type id already resolved.
                    codeData = Convert.ToString(row[1]) + "|" + pcrTypeId + "|" + seqNum + "|" + pcrParent + "|" + Convert.ToString(row[0]);
                    // Empty maps are passed so addRcatVal writes the type and parent ids
                    // unchanged.
                    errStr = addRcatVal(nextId, codeData, emptyMap, emptyMap, conn, dbType);
                    if (string.IsNullOrEmpty(errStr))
                    {
                        pcatValues.Add(nextId, codeData);
                        // Recording the code here lets later rows name this value as their parent
                        // through row[3].
                        pcrValNew.Add(Convert.ToString(row[1]), nextId);
                        nextId++;
                        seqNum++;
                    }
                    else
                        Common.writeLog("add Resource Code Value error: \r\n" + Convert.ToString(row[1]) + "[" + Convert.ToString(row[2]) + "]\r\n" + errStr, "AddResourceCodeValue");
                }//if prcId<1
                else if(!pcrValNew.ContainsKey(Convert.ToString(row[1])))
                    pcrValNew.Add(Convert.ToString(row[1]), pcrId);
            }
            // Returns the result of the last insert attempted, or an empty string when every row
            // was found or skipped.
            return errStr;
        }//addResourceCodes

        /// <summary>
        /// Returns the first cached type id whose string starts with the name and a pipe, or 0 when
        /// none matches; callers test for less than 1.
        /// </summary>
        private static int getTypeId(string rsrc_catg_type, Dictionary<int, string> pcatTypes) {
            int pcrTypeId = 0;
            foreach (int key in pcatTypes.Keys)
            {
                if (pcatTypes[key].StartsWith(rsrc_catg_type + "|"))
                {
                    pcrTypeId = key;
                    break;
                }
            }//for each pcatTypes
            return pcrTypeId;
        }//getTypeId

        private static int getValueId(int rsrc_catg_type_id, string rsrc_catg_short_name, Dictionary<int, string> rcatVals) {
            int pcrValId = 0;
            foreach (int key in rcatVals.Keys)
            {
                // Matches short name and type id, for example prefix "QA|4|" finds
                // "QA|4|111||Quality", so the same code under another type is not matched.
                if (rcatVals[key].StartsWith(rsrc_catg_short_name + "|" + rsrc_catg_type_id + "|"))
                {
                    pcrValId = key;
                    break;
                }
            }//for each rcatVals
            return pcrValId;
        }//getValueId
    }//class RcatVal
}//namespace
