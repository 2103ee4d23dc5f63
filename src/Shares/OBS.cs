/*
 * Reads and writes an OBS hierarchy, rows of the obs table linked through parent_obs_id, over
 * Oracle, SQLite or SQL Server connections. The SQL dialect comes from a dbType string: "Oracle"
 * is matched in any case, "sqlite" is matched after lowercasing, and any other value is treated as
 * SQL Server. The loading methods walk the tree from its root rows with CONNECT BY or a recursive
 * CTE and return id-to-name dictionaries. addOBSFromSrcToDest copies a source tree into a
 * destination database. It reuses destination nodes whose name and parent match, inserts the rest
 * with fresh ids, and returns a source-to-destination id map of the kind addObsProj takes to
 * rebuild obsproj rows. Failures are logged through Common.writeLog and mostly swallowed, so
 * callers receive partial results or an error string instead of exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;
using Oracle.ManagedDataAccess.Client;

namespace AlmeVo.Shares
{
    /// <summary>
    /// All members are static and the class has no fields, so each call is independent and takes
    /// its connection, dialect string and ids from the caller. No method here opens or closes a
    /// connection, so the one passed in must already be usable for ExecuteReader and ExecuteScalar.
    /// </summary>
    class OBS
    {
        /// <summary>
        /// load all OBS values to a dictionary
        /// </summary>
        /// <param name="conn">obs connection</param>
        /// <param name="dbType">db type, Oracle/SQL Server</param>
        /// <param name="loadAll">if it is true, load all obs info</param>
        /// <returns> return a Dictionary </returns>
        public static Dictionary<int, string> loadOBS(dynamic conn, string dbType, bool loadAll)
        {
            StringBuilder sbSql;
            // cmd is dynamic so the finally block can release whichever provider command was
            // built. It stays null when conn is null, and Common.destroyObject then receives null.
            dynamic cmd = null;
            // Keys are obs_id values. The dictionary is returned even when empty, for example for
            // a null conn or a failed query.
            Dictionary<int, string> myDic = new Dictionary<int, string>();
            try
            {
                if (conn != null)
                {
                    // Dialect choice: "Oracle" matches in any letter case, "sqlite" matches after
                    // lowercasing, and every other value, including a misspelled one, goes to the
                    // SQL Server branch.
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        sbSql = new StringBuilder("SELECT obs_id,parent_obs_id, seq_num, obs_name,guid, obs_descr, update_date, update_user,create_date, create_user ");
                        // The delete_date test sits inside START WITH, so it selects which root
                        // rows the walk begins from. CONNECT BY PRIOR then follows each row's
                        // children in hierarchical order, with every parent before its children.
                        sbSql.Append(" FROM obs start with delete_date is null AND parent_obs_id is null ").Append(" connect by prior obs_id=parent_obs_id");
                        // conn is dynamic, so the constructor overload is bound at run time. A
                        // connection of another provider type fails here with a binder exception,
                        // which the catch below logs.
                        cmd = new OracleCommand(sbSql.ToString(), conn);
                        OracleDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            // With loadAll the value packs three fields joined by '^': name,
                            // obs_descr and parent_obs_id. DBNull concatenates as an empty string,
                            // so a root named Eng with no description becomes "Eng^^", and a child
                            // of 3 described as X becomes "Eng^X^3".
                            if (loadAll == true)
                            {
                                // GetString(3) needs a non-null name. A NULL obs_name, or an
                                // obs_id already added, throws here; the catch logs it and the
                                // rows added so far are still returned.
                                myDic.Add(reader.GetInt32(0),
                                    reader.GetString(3) + "^" + reader.GetValue(5) + "^"+ reader.GetValue(1));
                            }
                            else
                                myDic.Add(reader.GetInt32(0), reader.GetString(3));
                        }
                        reader.Close();
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        // The recursive CTE reproduces the Oracle walk. The anchor picks undeleted
                        // roots and the recursive part joins children to rows already found, also
                        // requiring child.delete_date to be null. A deleted node is therefore left
                        // out together with its whole subtree.
                        sbSql = new StringBuilder("WITH RECURSIVE parent_obs (obs_id,parent_obs_id, seq_num, obs_name,guid, obs_descr, update_date, update_user,create_date, create_user) AS ( ");
                        sbSql.Append("SELECT obs_id,parent_obs_id, seq_num, obs_name,guid, obs_descr, update_date, update_user,create_date, create_user FROM obs AS parent_obs WHERE delete_date is null AND parent_obs_id is null ")
                            .Append(" UNION ALL ")
                            .Append("SELECT child.obs_id,child.parent_obs_id, child.seq_num, child.obs_name,child.guid, child.obs_descr, child.update_date, child.update_user,child.create_date, child.create_user ")
                            .Append("FROM obs AS child, parent_obs where child.delete_date is null and child.parent_obs_id= parent_obs.obs_id ")
                            .Append(")SELECT * FROM parent_obs ");
                        // The values built below use the same format as the Oracle branch, so
                        // callers see one shape whatever the dialect.
                        cmd = new SQLiteCommand(sbSql.ToString(), conn);
                        SQLiteDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            if (loadAll == true)
                            {
                                myDic.Add(reader.GetInt32(0),
                                    reader.GetString(3) + "^" + reader.GetValue(5) + "^" + reader.GetValue(1));
                            }
                            else
                                myDic.Add(reader.GetInt32(0), reader.GetString(3));
                        }
                        reader.Close();
                    }
                    else
                    {
                        // In this SQL Server CTE the delete_date test appears only in the anchor,
                        // and the recursive member joins every child of a row already in
                        // Hierarchy.
                        sbSql = new StringBuilder("WITH Hierarchy(obs_id,parent_obs_id, seq_num, obs_name,[guid], obs_descr, update_date, update_user,create_date, create_user) AS ( ");
                        sbSql.Append("SELECT obs_id,parent_obs_id, seq_num, obs_name,[guid], obs_descr, update_date, update_user,create_date, create_user FROM obs AS first WHERE delete_date is null AND parent_obs_id is null ")
                            .Append(" UNION ALL ")
                            .Append("SELECT child.obs_id,child.parent_obs_id, child.seq_num, child.obs_name,child.[guid], child.obs_descr, child.update_date, child.update_user,child.create_date, child.create_user FROM obs AS child ")
                            .Append("INNER JOIN Hierarchy AS parent ON child.parent_obs_id= parent.obs_id ")
                            .Append(")SELECT * FROM Hierarchy OPTION(MAXRECURSION 32767) ");
                        cmd = new SqlCommand(sbSql.ToString(), conn);
                        SqlDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            if (loadAll == true)
                            {
                                myDic.Add(reader.GetInt32(0),
                                    reader.GetString(3) + "^" + reader.GetValue(5) + "^" + reader.GetValue(1));
                            }
                            else
                                myDic.Add(reader.GetInt32(0), reader.GetString(3));
                        }
                        reader.Close();
                    }
                }
            }
            catch (Exception exp)
            {
                // Only the message is logged and the exception does not propagate. To the caller a
                // failure looks like a shorter or empty dictionary.
                Common.writeLog(exp.Message, "LoadOBS");
            }
            finally
            {
                Common.destroyObject(cmd);
            }

            return myDic;
        }

        /// <summary>
        /// load all children's obs value to a dictionary
        /// </summary>
        /// <param name="obsId">parent obs Id</param>
        /// <param name="conn">obs connection</param>
        /// <param name="dbType">db type, Oracle/SQL Server</param>
        /// <returns> return a Dictionary </returns>
        public static Dictionary<int, string> loadOBSChildren(int obsId, dynamic conn, string dbType)
        {
            StringBuilder sbSql;
            dynamic cmd = null;
            // Keys are obs_id values of the rows found below the start point; values are names,
            // never null.
            Dictionary<int, string> myDic = new Dictionary<int, string>();
            try
            {
                if (conn != null)
                {
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        sbSql = new StringBuilder("SELECT obs_id,parent_obs_id, seq_num, obs_name,guid, obs_descr, update_date, update_user,create_date, create_user ");
                        // obsId 0 means "no parent": parent_obs_id is null starts from the roots,
                        // so the whole tree comes back. Any other value starts from the direct
                        // children of obsId, giving all its descendants but not obsId itself. For
                        // a tree 1→2→3, obsId 1 yields {2,3} and obsId 0 yields {1,2,3}. In this
                        // branch obsId is written into the SQL text as an integer.
                        sbSql.Append(" FROM obs start with parent_obs_id ")
                            .Append(obsId == 0 ? "is null" : "=" + obsId.ToString())
                            .Append(" connect by prior obs_id=parent_obs_id");
                        cmd = new OracleCommand(sbSql.ToString(), conn);
                        OracleDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            // A NULL obs_name is stored as an empty string, so every value can
                            // safely have Equals called on it in findOBS.
                            myDic.Add(reader.GetInt32(0),
                                reader.GetValue(3) == DBNull.Value ? "" : reader.GetString(3));
                        }
                        reader.Close();
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        // The anchor is chosen the same way as in the Oracle branch, but a
                        // non-zero obsId is bound as @obs_id. Neither part of this CTE tests
                        // delete_date, so deleted rows are included.
                        sbSql = new StringBuilder("WITH recursive Hierarchy(obs_id,parent_obs_id, seq_num, obs_name,guid, obs_descr, update_date, update_user,create_date, create_user) AS ( ");
                        sbSql.Append("SELECT obs_id,parent_obs_id, seq_num, obs_name,[guid], obs_descr, update_date, update_user,create_date, create_user FROM obs AS first WHERE parent_obs_id ")
                            .Append(obsId == 0 ? "is null" : "= @obs_id")
                            .Append(" UNION ALL ")
                            .Append("SELECT child.obs_id,child.parent_obs_id, child.seq_num, child.obs_name,child.guid, child.obs_descr, child.update_date, child.update_user,child.create_date, child.create_user FROM obs AS child ")
                            .Append("INNER JOIN Hierarchy AS parent ON child.parent_obs_id= parent.obs_id ")
                            .Append(") SELECT * FROM Hierarchy ");
                        cmd = new SQLiteCommand(sbSql.ToString(), conn);
                        cmd.Parameters.AddWithValue("@obs_id", obsId);
                        SQLiteDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            myDic.Add(reader.GetInt32(0),
                                reader.GetValue(3) == DBNull.Value ? "" : reader.GetString(3));
                        }
                        reader.Close();
                    }
                    else
                    {
                        sbSql = new StringBuilder("WITH Hierarchy(obs_id,parent_obs_id, seq_num, obs_name,[guid], obs_descr, update_date, update_user,create_date, create_user) AS ( ");
                        sbSql.Append("SELECT obs_id,parent_obs_id, seq_num, obs_name,[guid], obs_descr, update_date, update_user,create_date, create_user FROM obs AS first WHERE parent_obs_id ")
                            .Append(obsId == 0 ? "is null" : "= @obs_id")
                            .Append(" UNION ALL ")
                            .Append("SELECT child.obs_id,child.parent_obs_id, child.seq_num, child.obs_name,child.[guid], child.obs_descr, child.update_date, child.update_user,child.create_date, child.create_user FROM obs AS child ")
                            .Append("INNER JOIN Hierarchy AS parent ON child.parent_obs_id= parent.obs_id ")
                            .Append(")SELECT * FROM Hierarchy OPTION(MAXRECURSION 32767) ");
                        // Apart from the MAXRECURSION hint, this is the same query as the SQLite
                        // branch, including the bound @obs_id and the absence of a delete_date
                        // test.
                        cmd = new SqlCommand(sbSql.ToString(), conn);
                        cmd.Parameters.AddWithValue("@obs_id", obsId);
                        SqlDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            myDic.Add(reader.GetInt32(0),
                                reader.GetValue(3) == DBNull.Value ? "" : reader.GetString(3));
                        }
                        reader.Close();
                    }
                }
            }
            catch (Exception exp)
            {
                // Errors are handled as in loadOBS, under a different log tag; the caller gets the
                // rows read before the failure.
                Common.writeLog(exp.Message, "LoadOBSChildren");
            }
            finally
            {
                Common.destroyObject(cmd);
            }

            return myDic;
        }

        /// <summary>
        /// add OBS data
        /// </summary>
        /// <param name="obsId">parent OBS Id</param>
        /// <param name="obsData">obs data array, object[0]=name, object[1]=descr</param>
        /// <param name="conn">conn object</param>
        /// <param name="dbType">Oracle/Ms Sql</param>
        public static string addOBSData(int obsId, List<object[]> obsData, dynamic conn, string dbType)
        {
            string guid;
            string parentName ="";
            string errMsg = "";
            StringBuilder sbSql;
            // Maps each inserted name to the obs_id it received, so a later item whose item[2]
            // names it is placed under that new row. Items must list a parent before its children;
            // otherwise the child falls back to obsId.
            Dictionary<string, int> obsSeqMap = new Dictionary<string, int>();
            int nextId = 0;
            try
            {
                if (conn != null)
                {
                    // obsId 0 attaches top-level items under the destination's root row, the one
                    // whose parent_obs_id is null. If no root is found, getRootObsId returns 0 as
                    // well.
                    if (obsId == 0)
                        obsId = getRootObsId(conn, dbType);
                    // The first new id comes from Common.getNextId, which is given the connection
                    // string held in Common.sbDestConn rather than conn. After that, ids are
                    // assigned in memory, one per successful insert.
                    nextId = Common.getNextId("obs_id", "OBS", Common.sbDestConn.ToString(), dbType);
                    // seq counts across all items, not per parent. Three items under two different
                    // parents get seq_num 1, 2 and 3.
                    int seq = 1;
                    foreach (object[] item in obsData)
                    {
                        // Guid.ToString() gives 36 characters; removing the four dashes leaves 32
                        // hex digits. The length check is therefore always true, and the value is
                        // cut to its first 20 characters.
                        guid = Guid.NewGuid().ToString().Replace("-", "");
                        if (guid.Length > 20)
                            guid = guid.Substring(0, 20);
                        // A null item[2] becomes the marker "NoOBS". It is only looked up in
                        // obsSeqMap, so the item goes under obsId unless an earlier item was
                        // itself named NoOBS.
                        parentName = item[2] == null ? "NoOBS" : item[2].ToString();
                        sbSql = new StringBuilder("INSERT INTO OBS (obs_id,parent_obs_id,seq_num,obs_name,obs_descr,guid) VALUES(");
                        // The parent id is the new id of an earlier item with the parent's name,
                        // or else obsId. Example with obsId 5 and nextId 100: item A with no
                        // parent gets id 100 under 5, and item B with parent A gets id 101 under
                        // 100.
                        sbSql.Append(nextId).Append(",").
                            Append(obsSeqMap.ContainsKey(parentName)? obsSeqMap[parentName]: obsId).Append(",")
                            .Append(seq++).Append(",")
                            .Append(Common.addEscape(item[0].ToString(), dbType)).Append(",")
                            .Append("@obs_descr,'").Append(guid).Append("')");
                        // The description is bound separately, and Convert.ToString turns a null
                        // item[1] into an empty string. A non-empty result from createObject is
                        // treated as a failed insert.
                        errMsg = Common.createObject(sbSql.ToString(), conn, dbType, "@obs_descr",  Convert.ToString(item[1]), null);
                        if (!string.IsNullOrEmpty(errMsg))
                        {
                            Common.writeLog(errMsg, "Create OBS");
                            // A failed insert stops the loop and returns its message. Later items
                            // are not inserted, and rows already inserted are not undone here.
                            break;
                        }
                        // Only the first item with a given name is recorded. If names repeat,
                        // children that name that parent attach to the first one.
                        if (!obsSeqMap.ContainsKey(item[0].ToString()))
                                obsSeqMap.Add(item[0].ToString(), nextId);
                            // nextId advances only after a successful insert, so the ids used are
                            // consecutive with no gaps.
                            nextId++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as an item with fewer than three elements or a null name, are
                // logged and their message returned, the same way as an insert error.
                errMsg = ex.Message;
                Common.writeLog(ex.Message, "addOBS");
            }
            // An empty string means every item was inserted, or that obsData was empty, or that
            // conn was null so nothing was done.
            return errMsg;
        }

        /// <summary>
        /// find new obs Id by obs Name
        /// </summary>
        /// <param name="obsMap">obs map</param>
        /// <param name="OBSName">obs name</param>
        /// <returns>found obs id, if not found return 0</returns>
        private static int findOBS(Dictionary<int, string> obsMap, string OBSName)
        {

            // Linear scan comparing names with string.Equals, which is ordinal and case-sensitive.
            // The first matching key in enumeration order wins, so with duplicate names the name
            // alone does not decide which id comes back.
            foreach (var key in obsMap.Keys)
            {
                if (obsMap[key].Equals(OBSName))
                {
                    return key;
                }
            }
            // 0 doubles as "not found", so callers test for a value greater than 0. A row whose
            // real obs_id is 0 cannot be told apart from a miss.
            return 0;

        }

        /// <summary>
        ///  this function is very important and complicated in order to keep right hierarchy under OBS.(Feb 2,2017)
        ///  1: copy root obs id, if destination database has same root id, disgard
        ///  2: copy first level obs, if destination database has same obs name and same obs root id, disgard
        ///  3: copy second level obs, if destination database has same obs name and same obs parent id, disgard
        /// </summary>
        /// <param name="root_obs_id">copy from this OBS id</param>
        /// <param name="connSrc">source database connection</param>
        /// <param name="dbType">source database type as Oracle/SQL Server</param>
        /// <param name="connDest">destination database connection</param>
        /// <param name="destDBType">destination database type as Oracle/SQL Server</param>
        /// <returns></returns>
        public static Dictionary<int, int> addOBSFromSrcToDest(int root_obs_id, dynamic connSrc, string dbType, 
            dynamic connDest, string destDBType)
        {
            // Carries the current row's description into the @obs_descr parameter; it is reset to
            // empty at the start of each row.
            string obs_descr;
            string errMsg = "";
            dynamic cmd = null;
            StringBuilder sb = new StringBuilder();
            // seq_num here is the next destination obs_id to assign, not the seq_num column, which
            // is copied unchanged from the source row.
            int seq_num, destObs, parentObsId;
            int rootObsSeqId = 1; /* this is root OBS number in the source database*/
            // Destination names are loaded before root_obs_id is replaced below. With root_obs_id
            // 0 this holds every destination node, roots included; with another value it holds
            // only the descendants of that node.
            Dictionary<int, string> destOBSDic = loadOBSChildren(root_obs_id, connDest, destDBType);
            // Source id to name for every row read so far, used to find the name of a row's
            // parent.
            Dictionary<int, string> srcOBSMap = new Dictionary<int, string>();
            // Result map from source obs_id to destination obs_id, plus key 0 for the destination
            // root. This is the form addObsProj takes as obsIdMap.
            Dictionary<int, int> obsMap = new Dictionary<int, int>();
            try{
                if (connSrc != null)
                {
                    // Next free id in the destination OBS table, read through the connection
                    // string in Common.sbDestConn rather than connDest.
                    seq_num = Common.getNextId("obs_id", "OBS", Common.sbDestConn.ToString(), destDBType);
                    // obsMap was just created and is empty, so this block runs on every call.
                    // root_obs_id becomes the destination root's id, or 0 if none is found, and
                    // source parent 0 is mapped to it.
                    if (root_obs_id == 0 || obsMap.Count <1)
                    {
                        root_obs_id = getRootObsId(connDest, destDBType);
                        if (!obsMap.ContainsKey(0))
                            obsMap.Add(0, root_obs_id);

                    }

                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        sb = new StringBuilder("SELECT obs_id,parent_obs_id, seq_num, obs_name,guid, obs_descr, update_date, update_user,create_date, create_user ");
                        // The source is read as one hierarchical walk from undeleted roots.
                        // Because CONNECT BY returns a parent before its children, the parent's
                        // destination id is normally already in obsMap when the child is handled.
                        sb.Append(" FROM obs start with delete_date is null and parent_obs_id is null ")
                            .Append(" connect by prior obs_id=parent_obs_id");
                        cmd = new OracleCommand(sb.ToString(), connSrc);
                        OracleDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            obs_descr = "";
                            // Recorded before any skip or insert, so later children can find this
                            // row's name through its id.
                            srcOBSMap.Add(reader.GetInt32(0), reader.GetValue(3) == DBNull.Value? "": reader.GetString(3));
                            // A NULL or 0 parent marks a source root. It is not inserted but
                            // mapped onto the destination root, so several source roots all merge
                            // into that one row.
                            if (reader.GetValue(1) == DBNull.Value || reader.GetValue(1) == null || reader.GetInt32(1) == 0)
                            {
                                rootObsSeqId = reader.GetInt32(0);
                                obsMap.Add(reader.GetInt32(0), root_obs_id);

                            }
                            else
                            {
                                // First reuse test: a destination node with the same name must
                                // exist anywhere in destOBSDic.
                                destObs = findOBS(destOBSDic, reader.GetString(3));
                                if (destObs > 0)
                                {
                                    parentObsId = reader.GetValue(1) == DBNull.Value ? 0 : reader.GetInt32(1);
                                    if (parentObsId > 0 && srcOBSMap.ContainsKey(parentObsId))
                                    {
                                        // Second reuse test: the destination node carrying the
                                        // source parent's name must be exactly the node that
                                        // parent was mapped to. Example: source root 10 named R
                                        // with child 11 Eng; destination root 1 named R with child
                                        // 2 Eng. Row 10 maps to 1. For row 11, destObs is 2, R
                                        // finds 1 and obsMap[10] is 1, so 11 maps to 2 and nothing
                                        // is inserted. If the destination root had another name,
                                        // Eng would be inserted again under 1.
                                        parentObsId = findOBS(destOBSDic, srcOBSMap[parentObsId]);
                                        if (parentObsId > 0 && parentObsId == obsMap[reader.GetInt32(1)])
                                        {
                                            if (!obsMap.ContainsKey(reader.GetInt32(0)))
                                                obsMap.Add(reader.GetInt32(0), destObs);
                                            continue;
                                        }
                                    }else if(parentObsId ==0)
                                    {
                                        if (!obsMap.ContainsKey(reader.GetInt32(0)))
                                            obsMap.Add(reader.GetInt32(0), destObs);
                                        continue;
                                    }
                                }

                                // A row that reaches this point gets a fresh id. The INSERT starts
                                // with obs_id set to seq_num, and the column list and value list
                                // come from two passes over the same reader fields.
                                sb = new StringBuilder("INSERT INTO OBS(obs_id");

                                //generate fields
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                        // && binds tighter than ||: a column is listed when its
                                        // value is not NULL and it is not obs_id, or when it is
                                        // parent_obs_id, which is always listed so that a null can
                                        // be written for it. The value pass applies the same test,
                                        // keeping names and values aligned in field order.
                                        if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).ToLower().Equals("obs_id") || reader.GetName(i).ToLower().Equals("parent_obs_id"))
                                        sb.Append(",").Append(reader.GetName(i));
                                }

                                sb.Append(") VALUES(").Append(seq_num);
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    {
                                        // Same selection as the column pass, with obs_id dropped
                                        // by the continue below instead of inside the condition.
                                        if (reader.GetValue(i) != DBNull.Value || reader.GetName(i).ToLower().Equals("parent_obs_id"))
                                        {
                                            if (reader.GetName(i).ToLower().Equals("obs_id"))
                                                continue;
                                            if (reader.GetName(i).ToLower().Equals("parent_obs_id"))
                                            {
                                                // Parent translation: a mapped source parent becomes
                                                // its destination id, and an unmapped one, such as a
                                                // parent whose row has not been read yet, falls back
                                                // to root_obs_id. The result 0, possible only when
                                                // the destination has no root, is written as SQL
                                                // null.
                                                parentObsId = reader.GetValue(1) == DBNull.Value? 0: reader.GetInt32(1);
                                                if (root_obs_id == 0 && parentObsId == 0)
                                                    parentObsId = 0;
                                                else if (obsMap.ContainsKey(parentObsId))
                                                    parentObsId = obsMap[parentObsId];
                                                else
                                                    parentObsId = root_obs_id;

                                                sb.Append(",").Append(parentObsId == 0? "null": parentObsId.ToString());
                                            }
                                            else if (reader.GetValue(i) is int)
                                                sb.Append(",").Append(reader.GetValue(i));
                                            else if (reader.GetValue(i) is double || reader.GetValue(i) is decimal)
                                                sb.Append(",").Append(Math.Round(reader.GetDecimal(i),2));
                                            else if (reader.GetValue(i) is DateTime)
                                            {
                                                if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                                    sb.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss"))
                                                        .Append("', 'yyyy-mm-dd HH24:mi:ss')");
                                                else
                                                    sb.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                            }
                                            else if ("obs_name,guid, create_user, update_user".Contains(reader.GetName(i).ToLower()))
                                                sb.Append(",").Append(Common.addEscape(reader.GetString(i), destDBType));
                                            else if ("obs_descr".Equals(reader.GetName(i).ToLower()))
                                            {
                                                // From an Oracle source the description is read as a
                                                // BLOB and its bytes decoded as UTF-8. The text is
                                                // bound as @obs_descr instead of being placed in the
                                                // SQL.
                                                obs_descr = Encoding.UTF8.GetString(reader.GetOracleBlob(i).Value);
                                                
                                                sb.Append(",@obs_descr");
                                            }
                                            else
                                                sb.Append(",'").Append(reader.GetValue(i)).Append("'");
                                        }
                                    }
                                }

                                sb.Append(")");
                                // The INSERT runs on the destination connection with obs_descr as
                                // the @obs_descr value. That value is passed even when the
                                // description column was left out because it was NULL.
                                errMsg = Common.createObject(sb.ToString(), connDest, destDBType, "@obs_descr", obs_descr, null);
                                if (!string.IsNullOrEmpty(errMsg))
                                {
                                    Common.writeLog(errMsg, "Create OBS");
                                    // The first failed insert ends the loop. Later rows are not
                                    // copied, the error is only logged, and the returned map
                                    // covers only what was handled before it.
                                    break;
                                }
                                // Recording the new id lets children read later attach to this row
                                // through the parent lookup.
                                if (!obsMap.ContainsKey(reader.GetInt32(0)))
                                {
                                    obsMap.Add(reader.GetInt32(0), seq_num);
                                }
                                // Ids are consumed only by successful inserts, so new rows get
                                // consecutive ids.
                                seq_num++;
                            }
                        }
                        reader.Close();
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        // Same mapping and insert logic as the Oracle branch. Here the source tree
                        // comes from a recursive CTE starting at undeleted roots, with no
                        // delete_date test on the children.
                        sb = new StringBuilder("WITH Recursive Hierarchy(obs_id,parent_obs_id, seq_num, obs_name,[guid], obs_descr, update_date, update_user,create_date, create_user) AS ( ");
                        sb.Append("SELECT obs_id,parent_obs_id, seq_num, obs_name,[guid], obs_descr, update_date, update_user,create_date, create_user FROM obs AS first WHERE  delete_date is null and parent_obs_id is null ")
                            .Append(" UNION ALL ")
                            .Append("SELECT child.obs_id,child.parent_obs_id, child.seq_num, child.obs_name,child.[guid], child.obs_descr, child.update_date, child.update_user,child.create_date, child.create_user FROM obs AS child ")
                            .Append("INNER JOIN Hierarchy AS parent ON child.parent_obs_id= parent.obs_id ")
                            .Append(")SELECT * FROM Hierarchy ");
                        cmd = new SQLiteCommand(sb.ToString(), connSrc);
                        SQLiteDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            obs_descr = "";
                            srcOBSMap.Add(reader.GetInt32(0), reader.GetValue(3) == DBNull.Value ? "" : reader.GetString(3));
                            if (reader.GetValue(1) == DBNull.Value || reader.GetValue(1) == null || reader.GetInt32(1) == 0)
                            {
                                rootObsSeqId = reader.GetInt32(0);
                                obsMap.Add(rootObsSeqId, root_obs_id);

                            }
                            else
                            {
                                destObs = findOBS(destOBSDic, reader.GetString(3));
                                if (destObs > 0)
                                {
                                    parentObsId = reader.GetValue(1) == DBNull.Value ? 0 : reader.GetInt32(1);
                                    if (parentObsId > 0 && srcOBSMap.ContainsKey(parentObsId))
                                    {
                                        parentObsId = findOBS(destOBSDic, srcOBSMap[parentObsId]);
                                        // This check confirms the source parent is in obsMap
                                        // before indexing it. An unmapped parent therefore leads
                                        // to an insert instead of a reuse.
                                        if (parentObsId > 0 && obsMap.ContainsKey(reader.GetInt32(1)) &&  parentObsId == obsMap[reader.GetInt32(1)])
                                        {
                                            if (!obsMap.ContainsKey(reader.GetInt32(0)))
                                                obsMap.Add(reader.GetInt32(0), destObs);
                                            continue;
                                        }
                                    }
                                    else if (parentObsId == 0)
                                    {
                                        if (!obsMap.ContainsKey(reader.GetInt32(0)))
                                            obsMap.Add(reader.GetInt32(0), destObs);
                                        continue;
                                    }
                                }

                                sb = new StringBuilder("INSERT INTO OBS(obs_id");

                                //generate fields
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).ToLower().Equals("obs_id") || reader.GetName(i).ToLower().Equals("parent_obs_id"))
                                        sb.Append(",").Append(reader.GetName(i));
                                }

                                sb.Append(") VALUES(").Append(seq_num);
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    {
                                        if (reader.GetValue(i) != DBNull.Value || reader.GetName(i).ToLower().Equals("parent_obs_id"))
                                        {
                                            if (reader.GetName(i).ToLower().Equals("obs_id"))
                                                continue;
                                            if (reader.GetName(i).ToLower().Equals("parent_obs_id"))
                                            {
                                                parentObsId = reader.GetValue(1) == DBNull.Value ? 0 : reader.GetInt32(1);
                                                if (root_obs_id == 0 && parentObsId == 0)
                                                    parentObsId = 0;
                                                else if (obsMap.ContainsKey(parentObsId))
                                                    parentObsId = obsMap[parentObsId];
                                                else
                                                    parentObsId = root_obs_id;

                                                sb.Append(",").Append(parentObsId == 0 ? "null" : parentObsId.ToString());
                                            }
                                            else if (reader.GetValue(i) is int)
                                                sb.Append(",").Append(reader.GetValue(i));
                                            else if (reader.GetValue(i) is double || reader.GetValue(i) is decimal)
                                                sb.Append(",").Append(Math.Round(reader.GetDecimal(i), 2));
                                            else if (reader.GetValue(i) is DateTime)
                                            {
                                                if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                                    sb.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss"))
                                                        .Append("', 'yyyy-mm-dd HH24:mi:ss')");
                                                else
                                                    sb.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                            }
                                            else if ("obs_name,guid, create_user, update_user".Contains(reader.GetName(i).ToLower()))
                                                sb.Append(",").Append(Common.addEscape(reader.GetString(i), destDBType));
                                            else if ("obs_descr".Equals(reader.GetName(i).ToLower()))
                                            {
                                                // From this source the description is read as a
                                                // string, not as a BLOB.
                                                obs_descr = reader.GetValue(i) == DBNull.Value ? "" : reader.GetString(i);

                                                sb.Append(",@obs_descr");
                                            }
                                            else
                                                sb.Append(",'").Append(reader.GetValue(i)).Append("'");
                                        }
                                    }
                                }

                                sb.Append(")");
                                errMsg = Common.createObject(sb.ToString(), connDest, destDBType, "@obs_descr", obs_descr, null);
                                if (!string.IsNullOrEmpty(errMsg))
                                {
                                    Common.writeLog(errMsg, "Create OBS");
                                    break;
                                }
                                if (!obsMap.ContainsKey(reader.GetInt32(0)))
                                {
                                    obsMap.Add(reader.GetInt32(0), seq_num);
                                }
                                seq_num++;
                            }
                        }
                        reader.Close();

                    }
                    else
                    {
                        // SQL Server source: same CTE shape as in loadOBS, so only the anchor rows
                        // are tested on delete_date.
                        sb = new StringBuilder("WITH Hierarchy(obs_id,parent_obs_id, seq_num, obs_name,[guid], obs_descr, update_date, update_user,create_date, create_user) AS ( ");
                        sb.Append("SELECT obs_id,parent_obs_id, seq_num, obs_name,[guid], obs_descr, update_date, update_user,create_date, create_user FROM obs AS first WHERE delete_date is null and parent_obs_id is null ")
                       .Append(" UNION ALL ")
                       .Append("SELECT child.obs_id,child.parent_obs_id, child.seq_num, child.obs_name,child.[guid], child.obs_descr, child.update_date, child.update_user,child.create_date, child.create_user FROM obs AS child ")
                       .Append("INNER JOIN Hierarchy AS parent ON child.parent_obs_id= parent.obs_id ")
                       .Append(")SELECT * FROM Hierarchy OPTION(MAXRECURSION 32767) ");

                        cmd = new SqlCommand(sb.ToString(), connSrc);
                        SqlDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            obs_descr = "";
                            srcOBSMap.Add(reader.GetInt32(0), reader.GetValue(3) == DBNull.Value ? "" : reader.GetString(3));
                            if (reader.GetValue(1) == DBNull.Value || reader.GetValue(1) == null || reader.GetInt32(1) == 0)
                            {
                                rootObsSeqId = reader.GetInt32(0);
                                obsMap.Add(rootObsSeqId, root_obs_id);

                            }
                            else
                            {
                                destObs = findOBS(destOBSDic, reader.GetString(3));
                                if (destObs > 0)
                                {
                                    parentObsId = reader.GetValue(1) == DBNull.Value ? 0 : reader.GetInt32(1);
                                    if (parentObsId > 0 && srcOBSMap.ContainsKey(parentObsId))
                                    {
                                        parentObsId = findOBS(destOBSDic, srcOBSMap[parentObsId]);
                                        // As in the SQLite branch, the parent must already be in
                                        // obsMap before its mapping is compared.
                                        if (parentObsId > 0 && obsMap.ContainsKey(reader.GetInt32(1)) && parentObsId == obsMap[reader.GetInt32(1)])
                                        {
                                            if (!obsMap.ContainsKey(reader.GetInt32(0)))
                                                obsMap.Add(reader.GetInt32(0), destObs);
                                            continue;
                                        }
                                    }
                                    else if (parentObsId == 0)
                                    {
                                        if (!obsMap.ContainsKey(reader.GetInt32(0)))
                                            obsMap.Add(reader.GetInt32(0), destObs);
                                        continue;
                                    }
                                }

                                sb = new StringBuilder("INSERT INTO OBS(obs_id");

                                //generate fields
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).ToLower().Equals("obs_id") || reader.GetName(i).ToLower().Equals("parent_obs_id"))
                                        sb.Append(",").Append(reader.GetName(i));
                                }

                                sb.Append(") VALUES(").Append(seq_num);
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    {
                                        if (reader.GetValue(i) != DBNull.Value || reader.GetName(i).ToLower().Equals("parent_obs_id"))
                                        {
                                            if (reader.GetName(i).ToLower().Equals("obs_id"))
                                                continue;
                                            if (reader.GetName(i).ToLower().Equals("parent_obs_id"))
                                            {
                                                parentObsId = reader.GetValue(1) == DBNull.Value ? 0 : reader.GetInt32(1);
                                                if (root_obs_id == 0 && parentObsId == 0)
                                                    parentObsId = 0;
                                                else if (obsMap.ContainsKey(parentObsId))
                                                    parentObsId = obsMap[parentObsId];
                                                else
                                                    parentObsId = root_obs_id;

                                                sb.Append(",").Append(parentObsId == 0 ? "null" : parentObsId.ToString());
                                            }
                                            else if (reader.GetValue(i) is int)
                                                sb.Append(",").Append(reader.GetValue(i));
                                            else if (reader.GetValue(i) is double || reader.GetValue(i) is decimal)
                                                sb.Append(",").Append(Math.Round(reader.GetDecimal(i), 2));
                                            else if (reader.GetValue(i) is DateTime)
                                            {
                                                if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                                    sb.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss"))
                                                        .Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                                else
                                                    sb.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                            }
                                            else if ("obs_name,guid, create_user, update_user".Contains(reader.GetName(i).ToLower()))
                                                sb.Append(",").Append(Common.addEscape(reader.GetString(i), destDBType));
                                            else if ("obs_descr".Equals(reader.GetName(i).ToLower()))
                                            {
                                                obs_descr = reader.GetValue(i) == DBNull.Value ? "" : reader.GetString(i);

                                                sb.Append(",@obs_descr");
                                            }
                                            else
                                                sb.Append(",'").Append(reader.GetValue(i)).Append("'");
                                        }
                                    }
                                }

                                sb.Append(")");
                                errMsg = Common.createObject(sb.ToString(), connDest, destDBType, "@obs_descr", obs_descr, null);
                                if (!string.IsNullOrEmpty(errMsg))
                                {
                                    Common.writeLog(errMsg, "Create OBS");
                                    break;
                                }
                                if (!obsMap.ContainsKey(reader.GetInt32(0)))
                                {
                                    obsMap.Add(reader.GetInt32(0), seq_num);
                                }
                                seq_num++;
                            }
                        }
                        reader.Close();
                    }
                }
                
            }
            catch (Exception exp){
                errMsg = exp.Message;
                // The log entry includes the SQL text being built when the exception occurred,
                // which points to the row that failed. errMsg is not returned, because the method
                // returns only obsMap.
                Common.writeLog(errMsg+"\r\n"+ sb.ToString(), "transferOBS");
            }
            finally
            {
                Common.destroyObject(cmd);
            }
            // Returned in every case, holding the mappings made before any stop or exception.
            return obsMap;
        }
        /// <summary>
        /// get root OBS Id (parent_obs_id is null)
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="dbType"></param>
        /// <returns></returns>
        private static int getRootObsId(dynamic conn, string dbType)
        {
            // 0 is returned when no root exists, when the id read is NULL, or after an error.
            int rootObsId = 0;
            object dbObj;
            dynamic cmd = null;
            try
            {
                if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                {
                    cmd = new OracleCommand("select obs_id from OBS where parent_obs_id is null", conn);
                    // ExecuteScalar returns the first column of the first row. With several root
                    // rows, the one returned depends on the database's row order. With no rows it
                    // returns null, which passes the DBNull test and becomes 0 through
                    // Convert.ToInt32.
                    dbObj = cmd.ExecuteScalar();
                    if (dbObj != DBNull.Value)
                        rootObsId = Convert.ToInt32(dbObj);
                }
                else if (dbType.ToLower().Equals("sqlite"))
                {
                    cmd = new SQLiteCommand("select obs_id from OBS where parent_obs_id is null", conn);
                    dbObj = cmd.ExecuteScalar();
                    if (dbObj != DBNull.Value)
                        rootObsId = Convert.ToInt32(dbObj);
                }
                else
                {
                    cmd = new SqlCommand("select obs_id from OBS where parent_obs_id is null", conn);
                    dbObj = cmd.ExecuteScalar();
                    if (dbObj != DBNull.Value)
                        rootObsId = Convert.ToInt32(dbObj);
                }
            }
            catch (Exception exp)
            {
                Common.writeLog("getRootOBSId error:\r\n " + exp.Message, "getRootObsId");
                // MessageBox.Show is modal, so the call waits until the user dismisses the box,
                // then returns 0.
                MessageBox.Show("getObsId error:\r\n " + exp.Message);
            }
                // Placed after the try/catch rather than in a finally; because the catch does not
                // rethrow, it runs on both paths.
                Common.destroyObject(cmd);
            return  rootObsId;
        }

        /// <summary>
        /// get obs Id by obs name
        /// </summary>
        /// <param name="obsName"></param>
        /// <param name="conn"></param>
        /// <param name="dbType"></param>
        /// <returns></returns>
        public static int getObsIdByName(string obsName, dynamic conn, string dbType)
        {
            int obsId = 0;
            object dbObj;
            dynamic cmd = null;
            try
            {
                // The name is embedded as a literal with each single quote doubled, e.g. Dept's
                // becomes 'Dept''s'. The match is on the whole name under the database's own
                // comparison rules. A null obsName throws here and ends in the catch, giving 0.
                string strSql = "select obs_id from OBS where obs_name='" + obsName.Replace("'", "''")+"'";
                if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                {
                    cmd = new OracleCommand(strSql, conn);
                    dbObj = cmd.ExecuteScalar();
                    // Same 0-for-missing rule as getRootObsId; with duplicate names, the first row
                    // returned wins.
                    if (dbObj != DBNull.Value)
                        obsId = Convert.ToInt32(dbObj);
                }
                else if (dbType.ToLower().Equals("sqlite"))
                {
                    cmd = new SQLiteCommand(strSql, conn);
                    dbObj = cmd.ExecuteScalar();
                    if (dbObj != DBNull.Value)
                        obsId = Convert.ToInt32(dbObj);
                }
                else
                {
                    cmd = new SqlCommand(strSql, conn);
                    dbObj = cmd.ExecuteScalar();
                    if (dbObj != DBNull.Value)
                        obsId = Convert.ToInt32(dbObj);
                }
            }
            catch (Exception exp)
            {
                Common.writeLog("getOBSIdByName error:\r\n " + exp.Message, "getOBSIdByName");
                // Shown to the user as well as logged; the caller still receives 0.
                MessageBox.Show("getOBSIdByName error:\r\n " + exp.Message);
            }
            Common.destroyObject(cmd);
            return obsId;
        }

        /// <summary>
        /// add obsproj, there is no obsproj table in SQLite version
        /// </summary>
        /// <param name="obsIdMap">obs map</param>
        /// <param name="proj_id">original project Id</param>
        /// <param name="new_proj_id">new project Id</param>
        /// <param name="wbsIdMap">wbs map</param>
        /// <param name="connSrc">source database connection</param>
        /// <param name="dbType">source database type</param>
        /// <param name="connDest">destination databse connection</param>
        /// <param name="destDBType">destination database type</param>
        /// <returns></returns>
        public static string addObsProj(Dictionary<int, int> obsIdMap, int proj_id, int new_proj_id, Hashtable wbsIdMap, dynamic connSrc, string dbType, dynamic connDest, string destDBType)
        {
            string errMsg = "";
            StringBuilder sb = new StringBuilder();
            dynamic cmd = null;
            try
            {
                if (connSrc != null)
                {
                    // proj_id is an int appended directly to the query text.
                    sb.Append("SELECT obs_id,wbs_id FROM obsproj  WHERE proj_id=").Append(proj_id);
                    // These hold destination ids taken from the two maps; 0 means the row has no
                    // mapping.
                    int old_obs_id=0, old_wbs_id=0;


                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        cmd = new OracleCommand(sb.ToString(), connSrc);
                        OracleDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            // A NULL obs_id, or one missing from obsIdMap, yields 0.
                            if (reader.GetValue(0) != DBNull.Value && obsIdMap.ContainsKey(reader.GetInt32(0)))
                                old_obs_id = obsIdMap[reader.GetInt32(0)];
                            else
                                old_obs_id =0;

                            old_wbs_id = 0;
                            // wbsIdMap is looked up with the boxed value the reader returns.
                            // Hashtable compares keys with Equals, so its keys must have that same
                            // runtime type (a boxed int does not equal a boxed decimal). The
                            // stored value is unboxed with a cast to int.
                            if (reader.GetValue(1) != DBNull.Value && wbsIdMap.ContainsKey(reader.GetValue(1)))
                                old_wbs_id = (int)wbsIdMap[reader.GetValue(1)];

                            // Rows whose OBS or WBS was not carried over are skipped, so no row is
                            // written with a missing link.
                            if (old_wbs_id == 0|| old_obs_id ==0)
                                continue;
                            sb = new StringBuilder("INSERT INTO OBSPROJ(obs_id,proj_id,wbs_id) VALUES(");

                            sb.Append(old_obs_id).Append(",").Append(new_proj_id).Append(",")
                                .Append(old_wbs_id).Append(")");
                            // errMsg is overwritten by each insert and a failure does not stop the
                            // loop, so after the loop errMsg reflects only the last insert.
                            errMsg = Common.createObject(sb.ToString(), connDest, destDBType);
                        }
                        reader.Close();
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        // For a SQLite source nothing is copied and the empty errMsg is returned.
                        Common.writeLog("There is no OBSPROJ table in SQLite version, do nothing!", "addObsProj");
                    }
                    else
                    {
                        cmd = new SqlCommand(sb.ToString(), connSrc);
                        SqlDataReader reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            if (reader.GetValue(0) != DBNull.Value && obsIdMap.ContainsKey(reader.GetInt32(0)))
                                old_obs_id = obsIdMap[reader.GetInt32(0)];
                            else
                                old_obs_id = 0;

                            old_wbs_id = 0;
                            if (reader.GetValue(1) != DBNull.Value && wbsIdMap.ContainsKey(reader.GetValue(1)))
                                old_wbs_id = (int)wbsIdMap[reader.GetValue(1)];

                            if (old_wbs_id == 0 || old_obs_id == 0)
                                continue;
                            sb = new StringBuilder("INSERT INTO OBSPROJ(obs_id,proj_id,wbs_id) VALUES(");

                            sb.Append(old_obs_id).Append(",").Append(new_proj_id).Append(",")
                                .Append(old_wbs_id).Append(")");
                            errMsg = Common.createObject(sb.ToString(), connDest, destDBType);
                        }
                        reader.Close();
                    }
                }
            }
            catch(Exception exp){
                // An exception, for example a type mismatch in the int cast, ends the copy. Its
                // message is returned and logged with the last SQL text built.
                errMsg = exp.Message;
                Common.writeLog(errMsg+", sql:"+sb, "add obsproj");
            }

            // Returns either the last insert's result or the caught exception's message; it is
            // empty when connSrc is null.
            return errMsg;
        }

        /// <summary>
        /// get wbs-obs map data by one project
        /// </summary>
        /// <param name="conn">database connection</param>
        /// <param name="dbType">database type</param>
        /// <returns>key is wbs Id, value is obs name</returns>
        public static Dictionary<int, string> getOBSProj(dynamic conn, string dbType)
        {
            StringBuilder sb;
            dynamic cmd = null;
            Dictionary<int, string> obsMap = new Dictionary<int, string>();
            try
            {
                if (conn != null)
                {
                    // WHERE 1=1 adds no filter, so every obsproj row in the database is read, each
                    // joined to its obs row for the name.
                    sb = new StringBuilder("SELECT a.wbs_id,b.obs_name FROM obsproj a INNER JOIN obs b ON a.obs_id=b.obs_id WHERE 1=1 ");
             
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        cmd = new OracleCommand(sb.ToString(), conn);
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        Common.writeLog("There is no OBSPROJ table in SQLite version, do nothing!", "getOBSProj");
                        // SQLite returns the empty map here; the finally block still runs with cmd
                        // still null.
                        return obsMap;
                    }
                    else
                    {
                        cmd = new SqlCommand(sb.ToString(), conn);
                    }
                    // reader is dynamic because cmd is, so Read, GetInt32 and GetString are bound
                    // at run time to the provider's reader.
                    var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // Keyed by wbs_id. A second obsproj row with the same wbs_id makes Add
                        // throw, and so does a NULL obs_name in GetString. In both cases the catch
                        // leaves the rows read so far in the returned map.
                        obsMap.Add(reader.GetInt32(0), reader.GetString(1));
                    }
                    reader.Close();
                }
            }
            catch (Exception exp)
            {
                Common.writeLog(exp.Message,"getOBSProj");
            }
            finally
            {
                Common.destroyObject(cmd);
            }
            return obsMap;
        }
    }
}
