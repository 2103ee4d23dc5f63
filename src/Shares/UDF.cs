/*
 * Reads, copies and repairs rows of the UDFTYPE, UDFCODE and UDFVALUE tables over Oracle, SQLite
 * or SQL Server connections that arrive as untyped objects. In every method the dbType string
 * picks the branch: "Oracle" or "sqlite" in any letter case, and anything else is treated as SQL
 * Server. The loaders pack each row into a pipe-joined string keyed by its id.
 * addUDFTypesFromSrcToDest and then addUDFCodesFromSrcToDest match source strings against
 * destination strings, insert the unmatched rows with ids from Common.getNextId, and return maps
 * from source ids to destination ids; the code copy consumes the type map, so the type copy must
 * run first. The import methods create missing types from spreadsheet or task rows and write
 * UDFVALUE text values, building SQL by concatenation with single quotes doubled.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Text;
using System.Collections.Generic;
namespace AlmeVo.Shares
{
    /// <summary>
    /// Stateless holder of static methods; all shared context comes in through the connection and
    /// dbType arguments or through Common.
    /// </summary>
    class UDF
    {
        /// <summary>
        /// Returns undeleted UDFTYPE rows keyed by udf_type_id, each value being columns 1 to 12
        /// joined by "|" in select order: table_name, udf_type_name, udf_type_label,
        /// logical_data_type, super_flag, udf_code_short_len, formula, indicator_expression,
        /// disp_data_flag, disp_indicator_flag, summary_indicator_expression, summary_method.
        /// addUDFType expects exactly this 12-segment layout, and addUDFTypesFromSrcToDest and
        /// getUDFTypeId index into it by position.
        /// </summary>
        public static Dictionary<int, string> loadUDFTypes(string udfList, object conn, string dbType)
        {
            Dictionary<int, string> udfTypes = new Dictionary<int, string>();
            // Holds whichever provider's command the branch creates, so the single
            // Common.destroyObject call at the end can release it.
            object comm = null;
            StringBuilder sb = new StringBuilder("SELECT udf_type_id,table_name,udf_type_name,udf_type_label,logical_data_type,super_flag,udf_code_short_len");
            sb.Append(",formula,indicator_expression,disp_data_flag,disp_indicator_flag,summary_indicator_expression, summary_method");
            // A null or empty udfList loads every undeleted type; otherwise udfList is pasted
            // verbatim into IN (...), so it must be a comma-separated id list such as the one
            // getUDFTypeList returns.
            if (string.IsNullOrEmpty(udfList))
                sb.Append(" FROM UDFTYPE WHERE delete_date is null ");
            else
                sb.Append(" FROM UDFTYPE WHERE delete_date is null AND udf_type_id IN (").Append(udfList).Append(")");
            // Oracle is matched case-insensitively here and SQLite through ToLower below; any
            // other dbType value falls through to the SQL Server branch.
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                comm = new Oracle.ManagedDataAccess.Client.OracleCommand(sb.ToString(), (Oracle.ManagedDataAccess.Client.OracleConnection)conn);
                Oracle.ManagedDataAccess.Client.OracleDataReader dr = ((Oracle.ManagedDataAccess.Client.OracleCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    // GetString needs a non-null table_name in column 1, while the later columns
                    // go through GetValue, where a null arrives as DBNull and appends as an empty
                    // segment. Example: row
                    // (5,'TASK','user_field_1','Cost','FT_TEXT','N',7,null,null,'Y','Y',null,'')
                    // gives "TASK|user_field_1|Cost|FT_TEXT|N|7|||Y|Y||".
                    sb = new StringBuilder(dr.GetString(1));
                    for (int i = 2; i < dr.FieldCount; i++)
                        sb.Append("|").Append(dr.GetValue(i));
                    // Dictionary.Add throws if the query returns the same udf_type_id twice.
                    udfTypes.Add(dr.GetInt32(0), sb.ToString());
                }
                dr.Close();
            }
            else if(dbType.ToLower().Equals("sqlite"))
            {
                // For SQLite, four columns are replaced by constants (7, 'Y', 'Y' and an empty
                // string), each aliased back to its own column name; the column count stays at 13,
                // so the packed value still has 12 segments in the same order.
                sb = sb.Replace("udf_code_short_len", "7 as  udf_code_short_len")
                    .Replace("disp_data_flag", " 'Y' as disp_data_flag")
                    .Replace("disp_indicator_flag", " 'Y' as disp_indicator_flag")
                    .Replace("summary_method", " '' as summary_method");
                comm = new SQLiteCommand(sb.ToString(), (SQLiteConnection)conn);
                SQLiteDataReader dr = ((SQLiteCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    sb = new StringBuilder(dr.GetString(1));
                    for (int i = 2; i < dr.FieldCount; i++)
                        sb.Append("|").Append(dr.GetValue(i));
                    udfTypes.Add(dr.GetInt32(0), sb.ToString());
                }
                dr.Close();
            }
            else
            {
                comm = new SqlCommand(sb.ToString(), (SqlConnection)conn);
                SqlDataReader dr = ((SqlCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    sb = new StringBuilder(dr.GetString(1));
                    for (int i = 2; i < dr.FieldCount; i++)
                        sb.Append("|").Append(dr.GetValue(i));
                    udfTypes.Add(dr.GetInt32(0), sb.ToString());
                }
                dr.Close();
            }
            // Only the command is handed to destroyObject; each reader was already closed in its
            // branch.
            Common.destroyObject(comm);
            return udfTypes;
        }

        /// <summary>
        /// Builds a comma-separated list of the distinct udf_type_id values used in undeleted
        /// UDFCODE rows, followed by those in undeleted UDFVALUE rows that are not already listed.
        /// Example: UDFCODE yields 3,7 and UDFVALUE yields 7,9, so the result is "3,7,9". With no
        /// rows in either table the result is empty, and loadUDFTypes then loads every type.
        /// </summary>
        public static string getUDFTypeList(object conn, string dbType)
        {
            object comm = null;
            StringBuilder sb = new StringBuilder("SELECT distinct udf_type_id FROM UDFCODE WHERE delete_date is null ");
            string list;
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                comm = new Oracle.ManagedDataAccess.Client.OracleCommand(sb.ToString(), (Oracle.ManagedDataAccess.Client.OracleConnection)conn);
                Oracle.ManagedDataAccess.Client.OracleDataReader dr = ((Oracle.ManagedDataAccess.Client.OracleCommand)comm).ExecuteReader();
                sb = new StringBuilder();
                while (dr.Read())
                {
                    if (sb.Length == 0)
                        sb.Append(dr.GetValue(0));
                    else
                        sb.Append(",").Append(dr.GetValue(0));
                }
                // The first reader is closed before the same command gets new CommandText and runs
                // again, since a connection serves one open reader at a time unless the provider
                // is set up otherwise.
                dr.Close();
                ((Oracle.ManagedDataAccess.Client.OracleCommand)comm).CommandText = "SELECT distinct udf_type_id FROM UDFVALUE WHERE delete_date is null order by udf_type_id";
                dr = ((Oracle.ManagedDataAccess.Client.OracleCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    if (sb.Length == 0)
                        sb.Append(dr.GetValue(0));
                    else
                    {
                        // Wrapping the list and the candidate in commas makes the test match whole
                        // ids only: with list "17", ",17," does not contain ",7,", so 7 is still
                        // appended.
                        list = "," + sb + ",";
                        if (!list.Contains("," + dr.GetValue(0) + ","))
                            sb.Append(",").Append(dr.GetValue(0));
                    }
                }
                dr.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                comm = new SQLiteCommand(sb.ToString(), (SQLiteConnection)conn);
                SQLiteDataReader dr = ((SQLiteCommand)comm).ExecuteReader();
                sb = new StringBuilder();
                while (dr.Read())
                {
                    if (sb.Length == 0)
                        sb.Append(dr.GetValue(0));
                    else
                        sb.Append(",").Append(dr.GetValue(0));
                }
                dr.Close();
                ((SQLiteCommand)comm).CommandText = "SELECT distinct udf_type_id FROM UDFVALUE WHERE delete_date is null order by udf_type_id";
                dr = ((SQLiteCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    if (sb.Length == 0)
                        sb.Append(dr.GetValue(0));
                    else
                    {
                        list = "," + sb + ",";
                        if (!list.Contains("," + dr.GetValue(0) + ","))
                            sb.Append(",").Append(dr.GetValue(0));
                    }
                }
                dr.Close();
            }
            else
            {
                comm = new SqlCommand(sb.ToString(), (SqlConnection)conn);
                SqlDataReader dr = ((SqlCommand)comm).ExecuteReader();
                sb = new StringBuilder();
                while (dr.Read())
                {
                    if (sb.Length == 0)
                        sb.Append(dr.GetValue(0));
                    else
                        sb.Append(",").Append(dr.GetValue(0));
                }
                dr.Close();

                ((SqlCommand)comm).CommandText = "SELECT distinct udf_type_id FROM UDFVALUE WHERE delete_date is null order by udf_type_id";
                dr = ((SqlCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    if (sb.Length == 0)
                        sb.Append(dr.GetValue(0));
                    else
                    {
                        list = "," + sb + ",";
                        if (!list.Contains("," + dr.GetValue(0) + ","))
                            sb.Append(",").Append(dr.GetValue(0));
                    }
                }
                dr.Close();
            }
            Common.destroyObject(comm);
            return sb.ToString();
        }

        /// <summary>
        /// Returns undeleted UDFCODE rows keyed by udf_code_id, each value packed as
        /// short_name|udf_type_id|seq_num|parent_udf_code_id|udf_code_name, which addUDFCode splits
        /// by position. Example: (40,12,3,'HIGH',null,'High') becomes "HIGH|12|3||High", because a
        /// null parent arrives as DBNull and appends as an empty segment.
        /// </summary>
        public static Dictionary<int, string> loadUDFCodes(object conn, string dbType)
        {
            Dictionary<int, string> udfCodes = new Dictionary<int, string>();
            object comm = null;
            string sql = "SELECT udf_code_id,udf_type_id,seq_num,short_name,parent_udf_code_id,udf_code_name from UDFCODE WHERE delete_date is null ";
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                comm = new Oracle.ManagedDataAccess.Client.OracleCommand(sql, (Oracle.ManagedDataAccess.Client.OracleConnection)conn);
                Oracle.ManagedDataAccess.Client.OracleDataReader dr = ((Oracle.ManagedDataAccess.Client.OracleCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    // GetString on columns 3 and 5 needs non-null short_name and udf_code_name
                    // here and in the SQLite branch; the SQL Server branch reads the name through
                    // GetValue instead.
                    udfCodes.Add(dr.GetInt32(0), dr.GetString(3) + "|" + dr.GetValue(1) + "|" + dr.GetValue(2) + "|" + dr.GetValue(4) + "|" + dr.GetString(5));
                }
                dr.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                // For SQLite, seq_num becomes the constant 17 and the parent becomes null, so
                // every code read this way has an empty parent segment and seq_num 17.
                sql = sql.Replace("seq_num", " 17 as seq_num")
                    .Replace("parent_udf_code_id", " null as parent_udf_code_id");
                comm = new SQLiteCommand(sql, (SQLiteConnection)conn);
                SQLiteDataReader dr = ((SQLiteCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    udfCodes.Add(dr.GetInt32(0), dr.GetString(3) + "|" + dr.GetValue(1) + "|" + dr.GetValue(2) + "|" + dr.GetValue(4) + "|" + dr.GetString(5));
                }
                dr.Close();
            }
            else
            {
                comm = new SqlCommand(sql, (SqlConnection)conn);
                SqlDataReader dr = ((SqlCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    udfCodes.Add(dr.GetInt32(0), dr.GetString(3) + "|" + dr.GetValue(1) + "|" + dr.GetValue(2) + "|" + dr.GetValue(4) + "|" + dr.GetValue(5));
                }
                dr.Close();
            }
            Common.destroyObject(comm);
            return udfCodes;
        }

        /// <summary>
        /// 导入UDF代码
        /// </summary>
        /// <param name="udf_code_id">新UDF代码的ID</param>
        /// <param name="udfTypes">在数据库里udfType与目标udfType的对应表</param>
        /// <returns>返回错误信息</returns>
        public static string addUDFCode(int udf_code_id, string codeData, Dictionary<int, int> udfTypes, Dictionary<int, int> udfCodes, object conn, string dbType)
        {
            // Inserts one destination UDFCODE row with the given udf_code_id from a packed string
            // in loadUDFCodes layout, remapping the type and the parent through the
            // source-to-destination maps. Example: codeData "HIGH|12|3|40|High", udfTypes {12→30},
            // udfCodes {40→88} gives VALUES(id,30,3,'HIGH',88,'High'). Returns
            // Common.createObject's result, which addUDFCodesFromSrcToDest treats as success when
            // null or empty.
            int udfTypeId,parentId;
            string[] codes = codeData.Split('|');
            udfTypeId = Convert.ToInt32(codes[1]);
            if (udfTypes.ContainsKey(udfTypeId))
                udfTypeId = udfTypes[udfTypeId];
            else
            {
                // A type id missing from the map falls back to the first value the map enumerates;
                // if the map is empty, the unmapped source id is written as it stands.
                foreach (int v in new List<int>(udfTypes.Values))
                {
                    udfTypeId = v;
                    break;
                }
            }
            // An empty parent segment means no parent, which is written as SQL null below.
            if (string.IsNullOrEmpty(codes[3]))
                parentId = 0;
            else
                parentId = Convert.ToInt32(codes[3]);
            // A parent found in the map takes its destination id. If that id is still 0 because
            // the parent has not been matched or inserted yet, the row gets a null parent. A
            // parent missing from the map keeps its source id.
            if (parentId>0 && udfCodes.ContainsKey(parentId))
            {
                parentId = udfCodes[parentId];
            }
            StringBuilder sbCmd = new StringBuilder("INSERT INTO UDFCODE(udf_code_id,udf_type_id,seq_num,short_name,parent_udf_code_id,udf_code_name");
            // codes[2] must parse as an integer, or Convert.ToInt32 throws; short_name and the
            // name are quoted with embedded single quotes doubled.
            sbCmd.Append(") VALUES(").Append(udf_code_id).Append(",").Append(udfTypeId).Append(",")
                .Append(Convert.ToInt32(codes[2])).Append(",'").Append(codes[0].Replace("'", "''")).Append("',");
            if (parentId == 0)
                sbCmd.Append("null,'").Append(codes[4].Replace("'", "''")).Append("')");
            else
                sbCmd.Append(parentId).Append(",'").Append(codes[4].Replace("'", "''")).Append("')");
            return Common.createObject(sbCmd.ToString(), conn, dbType);
        }

        /// <summary>
        /// Inserts one UDFTYPE row from a 12-segment packed string in loadUDFTypes layout. The
        /// first five segments are always written as quoted text, and each of the remaining seven
        /// adds its column and value only when non-empty. Example:
        /// "TASK|user_field_3|Notes|FT_TEXT|N|||||||" produces INSERT INTO
        /// UDFTYPE(udf_type_id,table_name,udf_type_name,udf_type_label,logical_data_type,super_flag)
        /// VALUES(id,'TASK','user_field_3','Notes','FT_TEXT','N'). Returns an error text, or
        /// Common.createObject's result.
        /// </summary>
        public static string addUDFType(int udf_type_id, string typeData, object conn, string dbType)
        {
            string field;
            string[] udfTypeFields = new string[] { "udf_code_short_len", "formula", "indicator_expression", "disp_data_flag", "disp_indicator_flag", "summary_indicator_expression", "summary_method" };
            string[] typeDetail = typeData.Split('|');
            StringBuilder sbCmd = new StringBuilder("INSERT INTO UDFTYPE(udf_type_id,table_name,udf_type_name,udf_type_label,logical_data_type,super_flag");
            // Anything other than exactly 12 segments is rejected before any SQL is built, so
            // segment i always lines up with udfTypeFields[i-5].
            if (typeDetail.Length != (udfTypeFields.Length + 5))
            {
                return "The given data count is not match the field count, insert UDFType failed.";
            }
            int i = 5;
            // This loop builds the column list, and the loop after VALUES builds the values. Both
            // must skip the same segments (empty ones, plus the four columns SQLite leaves out),
            // or the column count and the value count would differ.
            for (; i < typeDetail.Length; i++)
            {
                field = udfTypeFields[i - 5].ToLower();
                if (dbType.ToLower().Equals("sqlite") && (field.Equals("udf_code_short_len")
                    || field.Equals("disp_data_flag") || field.Equals("disp_indicator_flag")
                    || field.Equals("summary_method")))
                    continue;
                if (!string.IsNullOrEmpty(typeDetail[i]))
                    sbCmd.Append(",").Append(udfTypeFields[i - 5]);
            }
            sbCmd.Append(") VALUES(").Append(udf_type_id).Append(",'").Append(typeDetail[0].Replace("'", "''")).Append("','").Append(typeDetail[1].Replace("'", "''")).Append("','")
                .Append(typeDetail[2].Replace("'", "''")).Append("','").Append(typeDetail[3].Replace("'", "''")).Append("','").Append(typeDetail[4].Replace("'", "''")).Append("'");
            for (i = 5; i < typeDetail.Length; i++)
            {
                if (!string.IsNullOrEmpty(typeDetail[i]))
                {
                    field = udfTypeFields[i - 5].ToLower();
                    // udf_code_short_len is the only optional column written unquoted, so its
                    // segment must parse as an integer or Convert.ToInt32 throws.
                    if (field.Equals("udf_code_short_len"))
                    {
                        if (dbType.ToLower().Equals("sqlite"))
                            continue;
                        else
                            sbCmd.Append(",").Append(Convert.ToInt32(typeDetail[i]));
                    }
                    else
                    {
                        if (dbType.ToLower().Equals("sqlite") && (field.Equals("disp_data_flag") || field.Equals("disp_indicator_flag") || field.Equals("summary_method")))
                            continue;
                        else
                            sbCmd.Append(",'").Append(typeDetail[i].Replace("'", "''")).Append("'");
                    }
                }
            }
            sbCmd.Append(")");
            return Common.createObject(sbCmd.ToString(), conn, dbType);
        }

        /// <summary>
        /// 把源数据的UDF类型叠加到目标数据库上
        /// </summary>
        /// <param name="connSrc">源数据库连接</param>
        /// <param name="dbType">源数据库类型</param>
        /// <param name="connDest">目标数据库连接</param>
        /// <param name="destDBType">目标数据库类型</param>
        /// <returns>
        /// 以源数据库udfTypeId为key, 目标数据库udfTypeId为value的字典
        /// </returns>
        public static Dictionary<int, int> addUDFTypesFromSrcToDest(object connSrc, string dbType, object connDest, string destDBType)
        {
            // Loads the source types referenced by UDFCODE or UDFVALUE and all destination types,
            // then pairs them. A destination type matches when its packed string starts with the
            // source's first four segments. Unmatched source types are inserted with new ids.
            // Returns a source-to-destination id map in which 0 marks a type that neither matched
            // nor could be inserted.
            int udfTypeId, maxTypeId;
            string udf, err;
            string[] srcFields;
            Dictionary<int, int> udfTypes = new Dictionary<int, int>();
            udf = getUDFTypeList(connSrc, dbType);
            Dictionary<int, string> srcUdfTypes = loadUDFTypes(udf, connSrc, dbType);
            Dictionary<int, string> destUdfTypes = loadUDFTypes("", connDest, destDBType);
            foreach (int srcTypeId in srcUdfTypes.Keys)
            {
                udfTypeId = 0;
                srcFields = srcUdfTypes[srcTypeId].Split('|');
                // Example: the source value "TASK|user_field_1|Cost|FT_TEXT|N|7|..." gives the
                // match prefix "TASK|user_field_1|Cost|FT_TEXT", covering table_name,
                // udf_type_name, udf_type_label and logical_data_type.
                udf = srcFields[0] + "|" + srcFields[1] + "|" + srcFields[2] + "|" + srcFields[3];
                foreach (int destTypeId in new List<int>(destUdfTypes.Keys))
                {
                    // The first destination type in enumeration order that carries the prefix
                    // wins; the break stops further checks.
                    if (destUdfTypes[destTypeId].StartsWith(udf))
                    {
                        udfTypeId = destTypeId;
                        break;
                    }
                }
                udfTypes.Add(srcTypeId, udfTypeId);
            }
            // The next free id is read through Common.sbDestConn rather than connDest, so that
            // shared connection string must point at the same destination database.
            maxTypeId = Common.getNextId("udf_type_id", "UDFTYPE", Common.sbDestConn.ToString(), destDBType);
            // The keys are copied to a list because the loop writes udfTypes[k], and changing a
            // dictionary while enumerating its live key collection throws.
            foreach (int k in new List<int>(udfTypes.Keys))
            {
                if (udfTypes[k] == 0)
                {
                    err = UDF.addUDFType(maxTypeId, srcUdfTypes[k], connDest, destDBType);
                    if (string.IsNullOrEmpty(err))
                    {
                        // The id is advanced only after a successful insert, so a failed insert
                        // leaves its id to the next unmatched type and keeps 0 in the map for this
                        // one.
                        udfTypes[k] = maxTypeId;
                        maxTypeId++;
                    }
                    else
                    {
                        Common.writeLog(err, "addUDFType");
                        System.Windows.Forms.MessageBox.Show("addUDFTypesFromSrcToDest error: \r\n" + srcUdfTypes[k] + "\r\n" + err);
                    }
                }
            }
            return udfTypes;
        }

        /// <summary>
        /// Pairs every source UDFCODE row with a destination row, using the type map from
        /// addUDFTypesFromSrcToDest. Unmatched codes are inserted with consecutive ids from
        /// Common.getNextId through addUDFCode. Returns a source-to-destination code id map in
        /// which 0 marks a code that neither matched nor could be inserted.
        /// </summary>
        public static Dictionary<int, int> addUDFCodesFromSrcToDest(Dictionary<int, int> udfTypes, object connSrc, string dbType, object connDest, string destDBType)
        {
            int udfCodeId, maxCodeId;
            string codeData,name,err;
            Dictionary<int, int> udfCodes = new Dictionary<int, int>();
            Dictionary<int, string> srcUdfCodes = UDF.loadUDFCodes(connSrc, dbType);
            Dictionary<int, string> destUdfCodes = UDF.loadUDFCodes(connDest, destDBType);
            foreach (int srcCodeId in srcUdfCodes.Keys)
            {
                udfCodeId = 0;
                codeData = srcUdfCodes[srcCodeId];
                // Example: "HIGH|12|3||High" gives name "HIGH|" (short_name with its separator)
                // and, below, codeData "|High" (the text from the last pipe on). A destination
                // code matches when it starts with the first and ends with the second.
                name = codeData.Substring(0,codeData.IndexOf("|")+1);
                codeData = codeData.Substring(codeData.LastIndexOf("|"));
                foreach (int destCodeId in destUdfCodes.Keys)
                {
                    if (destUdfCodes[destCodeId].StartsWith(name) && destUdfCodes[destCodeId].EndsWith(codeData))
                    {
                        udfCodeId = destCodeId;
                        break;
                    }
                }
                udfCodes.Add(srcCodeId, udfCodeId);
            }
            maxCodeId = Common.getNextId("udf_code_id", "UDFCODE", Common.sbDestConn.ToString(), destDBType);
            foreach (int k in new List<int>(udfCodes.Keys))
            {
                if (udfCodes[k] == 0)
                {
                    // The map being filled is passed in, so a parent resolves to a matched code or
                    // to a code inserted earlier in this loop; a parent still at 0 ends up as null
                    // in addUDFCode.
                    err = UDF.addUDFCode(maxCodeId, srcUdfCodes[k], udfTypes, udfCodes, connDest, destDBType);
                    if (string.IsNullOrEmpty(err))
                    {
                        udfCodes[k] = maxCodeId;
                        maxCodeId++;
                    }
                    else
                        System.Windows.Forms.MessageBox.Show("addUDFCodesFromSrcToDest error: \r\n" + srcUdfCodes[k] + "\r\n" + err);
                }
            }
            return udfCodes;
        }

        /// <summary>
        /// Moves UDFVALUE rows whose type id is above 21 onto a type with id below 22 that has the
        /// same table_name and udf_type_name. For each distinct (type, fk_id) pair it deletes the
        /// existing value of the target type for that fk_id and then updates the row's type, so the
        /// pair cannot appear twice. Example: value (25,100), where 25 and 3 are both
        /// "TASK^user_field_1", gives DELETE for type 3 and fk 100, then UPDATE 25→3 for fk 100.
        /// </summary>
        public static void checkUDFValues(object conn, string dbType)
        {
            ///只检测UDF_TYPE_ID>21的
            string udfName;
            Dictionary<string, string> typeDetails = new Dictionary<string, string>();
            object comm = null;
            Dictionary<string, int> udfTypes = new Dictionary<string, int>();
            StringBuilder sb = new StringBuilder("SELECT udf_type_id,table_name,udf_type_name FROM UDFTYPE WHERE delete_date is null AND udf_type_id<22");
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                comm = new Oracle.ManagedDataAccess.Client.OracleCommand(sb.ToString(), (Oracle.ManagedDataAccess.Client.OracleConnection)conn);
                Oracle.ManagedDataAccess.Client.OracleDataReader dr = ((Oracle.ManagedDataAccess.Client.OracleCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    sb = new StringBuilder(dr.GetString(1));
                    sb.Append("^").Append(dr.GetString(2));
                    // The key is "table_name^udf_type_name"; two low-id types with the same pair
                    // would make Add throw.
                    udfTypes.Add(sb.ToString(), dr.GetInt32(0));
                }
                dr.Close();
                sb = new StringBuilder("SELECT a.udf_type_id,b.table_name, b.udf_type_name, a.fk_id FROM UDFVALUE a");
                sb.Append(" left join UDFTYPE b on a.udf_type_id=b.udf_type_id where a.udf_type_id>21 order by udf_type_id");
                ((Oracle.ManagedDataAccess.Client.OracleCommand)comm).CommandText = sb.ToString();
                dr = ((Oracle.ManagedDataAccess.Client.OracleCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    // Through the left join, a value whose type row is missing yields a null
                    // table_name, and GetString then throws.
                    sb = new StringBuilder(dr.GetString(1));
                    sb.Append("^").Append(dr.GetString(2));
                    // The key "typeId^fkId", for example "25^100", is split back apart below, and
                    // the ContainsKey check keeps one entry per pair.
                    udfName = dr.GetInt32(0).ToString() + "^" + dr.GetInt32(3).ToString();
                    if (!typeDetails.ContainsKey(udfName))
                        typeDetails.Add(udfName, sb.ToString());
                }
                dr.Close();
                foreach (string k in typeDetails.Keys)
                {
                    udfName = k;
                    int oldTypeId = Convert.ToInt32(udfName.Substring(0, udfName.IndexOf("^")));
                    int fkId = Convert.ToInt32(udfName.Substring(udfName.IndexOf("^") + 1));
                    udfName = typeDetails[udfName];
                    if (udfTypes.ContainsKey(udfName))
                    {
                        //先删除目标数据库里已存在的数据，再更改类型
                        ((Oracle.ManagedDataAccess.Client.OracleCommand)comm).CommandText = "DELETE UDFVALUE WHERE udf_type_id=" + udfTypes[udfName] + " AND fk_id=" + fkId;
                        ((Oracle.ManagedDataAccess.Client.OracleCommand)comm).ExecuteNonQuery();
                        ((Oracle.ManagedDataAccess.Client.OracleCommand)comm).CommandText = "UPDATE UDFVALUE set udf_type_id=" + udfTypes[udfName] + " WHERE udf_type_id=" + oldTypeId + " AND fk_id=" + fkId;
                        ((Oracle.ManagedDataAccess.Client.OracleCommand)comm).ExecuteNonQuery();
                    }
                }
                // The reader was already closed after the second query, so this check leaves it as
                // is.
                if(!dr.IsClosed)
                    dr.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                comm = new SQLiteCommand(sb.ToString(), (SQLiteConnection)conn);
                SQLiteDataReader dr = ((SQLiteCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    sb = new StringBuilder(dr.GetString(1));
                    sb.Append("^").Append(dr.GetString(2));
                    udfTypes.Add(sb.ToString(), dr.GetInt32(0));
                }
                dr.Close();
                sb = new StringBuilder("SELECT a.udf_type_id,b.table_name, b.udf_type_name, a.fk_id FROM UDFVALUE a");
                sb.Append(" left join UDFTYPE b on a.udf_type_id=b.udf_type_id where a.udf_type_id>21 order by a.udf_type_id");
                ((SQLiteCommand)comm).CommandText = sb.ToString();
                dr = ((SQLiteCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    sb = new StringBuilder(dr.GetString(1));
                    sb.Append("^").Append(dr.GetString(2));
                    udfName = dr.GetInt32(0).ToString() + "^" + dr.GetInt32(3).ToString();
                    if (!typeDetails.ContainsKey(udfName))
                        typeDetails.Add(udfName, sb.ToString());
                }
                dr.Close();
                foreach (string k in typeDetails.Keys)
                {
                    udfName = k;
                    int oldTypeId = Convert.ToInt32(udfName.Substring(0, udfName.IndexOf("^")));
                    int fkId = Convert.ToInt32(udfName.Substring(udfName.IndexOf("^") + 1));
                    udfName = typeDetails[udfName];
                    // This branch writes DELETE FROM, the form SQLite requires; the Oracle and SQL
                    // Server branches use DELETE without FROM, which both accept.
                    if (udfTypes.ContainsKey(udfName))
                    {
                        //先删除目标数据库里已存在的数据，再更改类型
                        ((SQLiteCommand)comm).CommandText = "DELETE FROM UDFVALUE WHERE udf_type_id=" + udfTypes[udfName] + " AND fk_id=" + fkId;
                        ((SQLiteCommand)comm).ExecuteNonQuery();
                        ((SQLiteCommand)comm).CommandText = "UPDATE UDFVALUE set udf_type_id=" + udfTypes[udfName] + " WHERE udf_type_id=" + oldTypeId + " AND fk_id=" + fkId;
                        ((SQLiteCommand)comm).ExecuteNonQuery();
                    }
                }
                if (!dr.IsClosed)
                    dr.Close();
            }
            else
            {
                comm = new SqlCommand(sb.ToString(), (SqlConnection)conn);
                SqlDataReader dr = ((SqlCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    sb = new StringBuilder(dr.GetString(1));
                    sb.Append("^").Append(dr.GetString(2));
                    udfTypes.Add(sb.ToString(), dr.GetInt32(0));
                }
                dr.Close();
                sb = new StringBuilder("SELECT a.udf_type_id,b.table_name, b.udf_type_name, a.fk_id FROM UDFVALUE a");
                sb.Append(" left join UDFTYPE b on a.udf_type_id=b.udf_type_id where a.udf_type_id>21 order by udf_type_id");
                ((SqlCommand)comm).CommandText = sb.ToString();
                dr = ((SqlCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    sb = new StringBuilder(dr.GetString(1));
                    sb.Append("^").Append(dr.GetString(2));
                    udfName = dr.GetInt32(0).ToString() + "^" + dr.GetInt32(3).ToString();
                    if (!typeDetails.ContainsKey(udfName))
                        typeDetails.Add(udfName, sb.ToString());
                }
                dr.Close();
                foreach (string k in typeDetails.Keys)
                {
                    udfName = k;
                    int oldTypeId = Convert.ToInt32(udfName.Substring(0, udfName.IndexOf("^")));
                    int fkId = Convert.ToInt32(udfName.Substring(udfName.IndexOf("^") + 1));
                    udfName = typeDetails[udfName];
                    if (udfTypes.ContainsKey(udfName))
                    {
                        //先删除目标数据库里已存在的数据，再更改类型
                        ((SqlCommand)comm).CommandText = "DELETE UDFVALUE WHERE udf_type_id=" + udfTypes[udfName] + " AND fk_id=" + fkId;
                        ((SqlCommand)comm).ExecuteNonQuery();
                        ((SqlCommand)comm).CommandText = "UPDATE UDFVALUE set udf_type_id=" + udfTypes[udfName] + " WHERE udf_type_id=" + oldTypeId + " AND fk_id=" + fkId;
                        ((SqlCommand)comm).ExecuteNonQuery();
                    }
                }
                if (!dr.IsClosed)
                    dr.Close();
            }
            Common.destroyObject(comm);
        }

        /// <summary>
        /// Returns the id of the first cached type whose udf_type_name (segment 1) equals the given
        /// name, or 0 when none matches. When the label (segment 2) differs, the database label is
        /// updated in place, but the cached string in udfTypes keeps the old label.
        /// </summary>
        private static int getUDFTypeId(string udf_type_name, string udf_type_label, Dictionary<int, string> udfTypes, object conn, string dbType)
        {
            int udf_type_id = 0;
            string[] typeDetail;
            foreach (int l in new List<int>(udfTypes.Keys))
            {
                typeDetail = udfTypes[l].Split('|');
                if (typeDetail[1].Equals(udf_type_name))
                {
                    udf_type_id = l;
                    if (!typeDetail[2].Equals(udf_type_label))
                    {
                        //存在名称相同,但标签不同的情况,这种情况下修改当前UDF的标签
                        Common.createObject("UPDATE UDFTYPE SET udf_type_label='" + udf_type_label.Replace("'", "''") + "' WHERE udf_type_id=" + l, conn, dbType);
                    }
                    break;
                }
            }

            return udf_type_id;
        }

        /// <summary>
        /// For each spreadsheet row, looks up a type whose name equals the "UDF Type" cell and
        /// creates one with the next id when none exists. The "UDF Name" cell serves as the label.
        /// Every header used must be a key of fields, or the lookup throws KeyNotFoundException.
        /// Returns the result of the last addUDFType call, or an empty string when no row needed
        /// one.
        /// </summary>
        public static string importUDFFromExcel(Dictionary<string, int> fields, List<object[]> udfData, object conn, string dbType)
        {
            int fieldValue, maxId;
            string udfId = "";
            Dictionary<int, string> udfTypes = loadUDFTypes("", conn, dbType);
            maxId = Common.getNextId("udf_type_id", "UDFTYPE", Common.sbDestConn.ToString(), dbType);
            foreach (object[] t in udfData)
            {
                fieldValue = getUDFTypeId(Convert.ToString(t[fields["UDF Type"]]),Convert.ToString(t[fields["UDF Name"]]), udfTypes, conn, dbType);
                if (fieldValue < 1)
                {
                    // Example: the cells TASK, user_field_5, Risk, FT_TEXT, N give
                    // "TASK|user_field_5|Risk|FT_TEXT|N|||||||", which has the 12 segments
                    // addUDFType demands.
                    udfId = t[fields["Subject Area"]] + "|" + t[fields["UDF Type"]] + "|" + t[fields["UDF Name"]] + "|"
                        + t[fields["Data Type"]] + "|" + t[fields["Secure Code"]] + "|||||||";
                    udfId = addUDFType(maxId, udfId, conn, dbType);
                    if (string.IsNullOrEmpty(udfId))
                    {
                        fieldValue = maxId;
                        maxId++;
                    }
                }
            }
            return udfId;
        }

        /// <summary>
        /// Reads column keys shaped "user_…^label" as value columns. For each one it finds or
        /// creates a FT_TEXT type on the given table. Then, for every row with a non-null cell, it
        /// resolves the target record's "projId|fkId" and inserts or updates that record's
        /// udf_text. Returns the result of the last value write, or an empty string if none ran.
        /// </summary>
        public static string importUDFFromTask(Dictionary<string, int> fields, string table, List<object[]> udfData, object conn, string dbType)
        {
            int fieldValue, maxId, colIndex, rsrcId;
            string udfName, libName, sql, projId, fkId;
            string udfId = "", result = "";
            List<string> idList;
            DateTime now;
            Dictionary<int, string> udfTypes = loadUDFTypes("", conn, dbType);
            maxId = Common.getNextId("udf_type_id", "UDFTYPE", Common.sbDestConn.ToString(), dbType);
            foreach (string k in fields.Keys)
            {
                // A key counts only when it starts with "user_" and has "^" after position 0; the
                // part before the caret is the type name and the part after it is the label.
                if (k.StartsWith("user_") && k.IndexOf("^") > 0)
                {
                    udfName = k.Substring(0, k.IndexOf("^"));
                    libName = k.Substring(k.IndexOf("^") + 1);
                    fieldValue = getUDFTypeId(udfName, libName, udfTypes, conn, dbType);
                    if (fieldValue < 1)
                    {
                        udfId = table + "|" + udfName + "|" + libName + "|FT_TEXT|N|||||||";
                        udfId = addUDFType(maxId, udfId, conn, dbType);
                        if (string.IsNullOrEmpty(udfId))
                        {
                            fieldValue = maxId;
                            maxId++;
                        }
                    }
                    if (fieldValue < 0)
                        continue;
                    colIndex = fields[k];
                    idList = null;
                    foreach (object[] row in udfData)
                    {
                        if (row[colIndex] == null || row[colIndex] == DBNull.Value)
                            continue;
                        // Rows are written only when the columns that identify the record exist:
                        // rsrc_short_name for RSRC, task_id with rsrc_id for TASKRSRC, and
                        // task_code (plus an optional wbs_id) otherwise.
                        if (fields.ContainsKey("task_code") || fields.ContainsKey("rsrc_short_name") || (fields.ContainsKey("task_id") && fields.ContainsKey("rsrc_id")))
                        {
                            if (table.Equals("RSRC"))
                            {
                                udfId = System.Convert.ToString(row[fields["rsrc_short_name"]]) + "^" + (fields.ContainsKey("rsrc_name") ? System.Convert.ToString(row[fields["rsrc_name"]]) : "");
                                rsrcId = Resource.getRsrcIdByName(udfId, conn, dbType);
                                idList = new List<string>();
                                // Resources carry no project, so the entry uses "0" as projId,
                                // which becomes a null proj_id in the insert.
                                idList.Add("0|" + rsrcId);
                            }
                            else if (table.Equals("TASKRSRC"))
                            {
                                udfId = System.Convert.ToString(row[fields["task_id"]]) + "^" + System.Convert.ToString(row[fields["rsrc_id"]]);
                                idList = Task.getProjTaskRsrcId(udfId, conn, dbType);
                            }
                            else
                            {
                                udfId = System.Convert.ToString(row[fields["task_code"]]) + "^" + (fields.ContainsKey("wbs_id") ? System.Convert.ToString(row[fields["wbs_id"]]) : "");
                                idList = Task.getProjTaskId(udfId, conn, dbType);
                            }
                            now = DateTime.Now;
                            if (idList != null && idList.Count > 0)
                            {
                                foreach (string s in idList)
                                {
                                    projId = s.Substring(0, s.IndexOf('|'));
                                    fkId = s.Substring(s.IndexOf('|') + 1);
                                    // Prepending 0 to the id turns fkId "57" into the numeric
                                    // literal 057, which the database reads as 57; an empty fkId
                                    // becomes plain 0.
                                    sql = "SELECT udf_text FROM UDFVALUE WHERE delete_date is null AND fk_id =0" + fkId + " AND udf_type_id=0" + fieldValue;
                                    object p = Common.getScalarValue(sql, conn, dbType);
                                    // udf_text comes from the cell's ToString with single quotes
                                    // doubled, so it can sit inside the quoted SQL literal.
                                    udfId = row[colIndex].ToString().Replace("'", "''");
                                    if (p == null || p == DBNull.Value)
                                    {
                                        sql = "INSERT INTO UDFVALUE(udf_type_id,fk_id,proj_id,udf_date,udf_number,udf_text,create_date, create_user) VALUES("
                                         + fieldValue + "," + fkId + "," + (string.IsNullOrEmpty(projId) || projId.Equals("0") ? "null" : projId) + ",null,null,'" + udfId + "',";
                                        // Oracle gets the timestamp through TO_DATE with a
                                        // matching format mask; the other databases receive the
                                        // same "yyyy-MM-dd HH:mm:ss" text as a quoted literal.
                                        if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            sql += "TO_DATE('" + now.ToString("yyyy-MM-dd HH:mm:ss") + "', 'yyyy-MM-dd HH24:mi:ss'),'admin')";
                                        else
                                            sql += "'" + now.ToString("yyyy-MM-dd HH:mm:ss") + "','admin')";
                                    }
                                    else
                                    {
                                        sql = "UPDATE UDFVALUE SET udf_text='" + udfId + "' WHERE fk_id=0" + fkId + " AND udf_type_id=0" + fieldValue;
                                    }
                                    result = Common.createObject(sql, conn, dbType);
                                    // Only the first id the lookup returns gets the value; the
                                    // break skips the rest of idList.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 加载所有已存在的UDF值
        /// </summary>
        /// <param name="connSrc">源数据库连接</param>
        /// <param name="dbType">源数据库类型</param>
        /// <returns>udfTypeId与fk_id,用-隔开,存储返回值序列中</returns>
        public static List<string> loadUDFValue(object connSrc, string dbType)
        {
            // Returns one "udf_type_id-fk_id" string per undeleted UDFVALUE row, for example
            // "25-100", so callers can test whether a value exists with List.Contains. Duplicates
            // are kept as read, and the order is whatever the database returns.
            List<string> udfValue = new List<string>();
            object comm = null;
            string type;
            string sql = "SELECT udf_type_id, fk_id from UDFVALUE WHERE delete_date is null";
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                comm = new Oracle.ManagedDataAccess.Client.OracleCommand(sql, (Oracle.ManagedDataAccess.Client.OracleConnection)connSrc);
                Oracle.ManagedDataAccess.Client.OracleDataReader dr = ((Oracle.ManagedDataAccess.Client.OracleCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    type = dr.GetValue(0) + "-" + dr.GetValue(1);
                    udfValue.Add(type);
                }
                dr.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                comm = new SQLiteCommand(sql, (SQLiteConnection)connSrc);
                SQLiteDataReader dr = ((SQLiteCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    type = dr.GetValue(0) + "-" + dr.GetValue(1);
                    udfValue.Add(type);
                }
                dr.Close();
            }
            else
            {
                comm = new SqlCommand(sql, (SqlConnection)connSrc);
                SqlDataReader dr = ((SqlCommand)comm).ExecuteReader();
                while (dr.Read())
                {
                    type = dr.GetValue(0) + "-" + dr.GetValue(1);
                    udfValue.Add(type);
                }
                dr.Close();
            }
            Common.destroyObject(comm);
            return udfValue;
        }
    }
}
