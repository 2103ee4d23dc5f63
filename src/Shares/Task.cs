/*
 * Copies one project's task data from a source database into a destination database, giving every
 * copied row a new id and rewriting its foreign keys through id maps. The source and destination
 * can each be Oracle, SQLite or, for any other type string, SQL Server. transferTasks drives the
 * copy. It inserts the TASK rows and fills the tasks map of source to destination task ids. It
 * then calls the assignment, link, memo, activity-code and UDF copies, which read that map, and
 * finally the project cost copy. Each copier selects live source rows, builds a literal INSERT one
 * non-null column at a time and runs it through Common.createObject, whose returned text counts as
 * an error when it is not empty. Maps filled by an earlier step are read by later ones, so the
 * call order inside transferTasks matters; the remaining helpers read lookup sets or find tasks
 * and assignments by code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using System.Data;
using System.Data.SQLite;
using System.Data.SqlClient;
using Oracle.ManagedDataAccess.Client;


namespace AlmeVo.Shares
{
    /// <summary>
    /// Has only static members. projIdMap is the one piece of state the class keeps between calls;
    /// every other value moves between methods as parameters and as the dictionaries those methods
    /// fill.
    /// </summary>
    class Task
    {
        /// <summary>
        /// Read only by transferTaskActv, which passes it to ActvCode.addActvTypesFromSrcToDest.
        /// Nothing in this class assigns it, so it stays null unless a caller sets it before that
        /// copy runs.
        /// </summary>
        public static Dictionary<int, int> projIdMap = null;

        /// <summary>
        /// Copies the source project's live TASK rows into project nextProjId, then copies
        /// everything that hangs off those tasks. tasks and calendars are in-out maps: each task
        /// that inserts adds sourceId→newId, and each calendar met for the first time is created
        /// and added. The result is the text of the last step that ran, which is normally
        /// ProjCost.copyProjCost's result or an exception message. Task insert errors are only
        /// logged, and link, memo, activity and UDF errors are shown in a message box, so none of
        /// them reach the return value.
        /// </summary>
        public static string transferTasks(int proj_id, int nextProjId, int epsId, Dictionary<int, int> tasks, Dictionary<int, int> calendars, Dictionary<string, int> calendarMap, Dictionary<int, int> rsrcMap, Hashtable wbsMap, object connSrc, string dbType, object connDest, string destDBType, string sbConnSrc, string sbConnDest)
        {
            string msg = "";
            object cmdSrc = null;
            StringBuilder cmdInsert;
            int nTaskNextId;
            int nTaskId = 0;
            int nCalendarId;
            string strCalendarKey;
            // Holds the two review column names. The Oracle and SQL Server branches test each
            // column name against this string with Contains, which is a substring match; with the
            // current SELECT only these two names match, so they are left out of the INSERT.
            string strQcrv_review_types = "review_type,review_end_date,";

            try
            {
                // With no source connection the task loop is skipped, but the follow-up copies
                // below still run, and each of them checks connSrc itself.
                if (connSrc != null)
                {
                    // The names the reader returns for these columns become the INSERT column
                    // names unchanged, so every column listed here must exist under the same name
                    // in the destination TASK table.
                    cmdInsert = new StringBuilder("SELECT task_id,wbs_id,clndr_id,phys_complete_pct,rev_fdbk_flag,lock_plan_flag,auto_compute_act_flag,complete_pct_type,task_type,duration_type,");
                    // The SQLite branch below does not filter the review names. A SQLite source
                    // therefore has the literal RV_OK written into review_type on the destination,
                    // while the null review_end_date is skipped like any other null.
                    if (dbType.ToLower().Equals("sqlite")) // sqlite has not Qcrv attributes
                        cmdInsert.Append("'RV_OK' as review_type, null as review_end_date,");
                    else
                        cmdInsert.Append(strQcrv_review_types);
                    // Appending the id after proj_id=0 gives a literal with a leading zero: for
                    // proj_id 42 the filter reads proj_id=042, which the database evaluates as 42.
                    // Rows that have a delete_date are left out, and rows are read in source task
                    // id order.
                    cmdInsert.Append("status_code,task_code,task_name,rsrc_id,total_float_hr_cnt,free_float_hr_cnt,remain_drtn_hr_cnt,act_work_qty,remain_work_qty,target_work_qty,target_drtn_hr_cnt,")
                        .Append("target_equip_qty,act_equip_qty,remain_equip_qty,cstr_date,act_start_date,act_end_date,late_start_date,late_end_date,expect_end_date,early_start_date,early_end_date,restart_date,")
                        .Append("reend_date,target_start_date,target_end_date,rem_late_start_date,rem_late_end_date,cstr_type,priority_type,suspend_date,resume_date,float_path,float_path_order,")
                        .Append("guid,tmpl_guid,driving_path_flag,act_this_per_work_qty,act_this_per_equip_qty,create_date")
                        .Append(" from TASK WHERE delete_date is null AND proj_id=0").Append(proj_id)
                        .Append(" ORDER BY task_id");

                    // dbType selects the driver. Oracle is matched ignoring case and sqlite after
                    // ToLower; any other value goes to the SQL Server branch, which casts connSrc
                    // to SqlConnection.
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        cmdSrc = new OracleCommand(cmdInsert.ToString(), (OracleConnection)connSrc);
                        OracleDataReader oraReader = ((OracleCommand)cmdSrc).ExecuteReader();
                        while (oraReader.Read())
                        {
                            // A fresh id is requested for every row. The request uses the
                            // connection string in Common.sbDestConn, while the insert below runs
                            // on the open connDest.
                            nTaskNextId = Common.getNextId("task_id", "TASK", Common.sbDestConn.ToString(), destDBType);
                            // The statement always starts with the new task_id, the target project
                            // and est_wt, which is set to 1 for every copied task. The reader's
                            // own task_id is kept out of the column list so the id column is not
                            // named twice.
                            cmdInsert.Clear().Append("INSERT INTO TASK(task_id,proj_id, est_wt");
                            // The first pass writes column names and the second writes values.
                            // Both passes apply the same skip rules (review columns, nulls,
                            // task_id in the names), which keeps names and values paired; changing
                            // a skip test in one loop but not the other shifts every later value
                            // into the wrong column.
                            for (int col = 0; col < oraReader.FieldCount; col++)
                            {
                                if (strQcrv_review_types.Contains(oraReader.GetName(col).ToLower()))
                                { // QCRV not implemented yet
                                }
                                else if (oraReader.GetValue(col) != DBNull.Value && !oraReader.GetName(col).ToLower().Equals("task_id"))
                                    cmdInsert.Append(",").Append(oraReader.GetName(col));
                            }
                            // The values open with the three fixed columns. For new id 5001 and
                            // project 77 the text so far ends in ") VALUES(5001,77,1".
                            cmdInsert.Append(") VALUES(").Append(nTaskNextId).Append(",").Append(nextProjId).Append(",1");
                            for (int col = 0; col < oraReader.FieldCount; col++)
                            {
                                if (strQcrv_review_types.Contains(oraReader.GetName(col).ToLower()))
                                { // QCRV not implemented yet
                                }
                                else if (oraReader.GetValue(col) != DBNull.Value)
                                {
                                    // Columns are handled by name. task_id is remembered rather
                                    // than written. wbs_id goes through wbsMap and falls back to
                                    // epsId when the source WBS is unmapped. clndr_id and rsrc_id
                                    // go through their maps, and everything else is formatted by
                                    // its runtime type. wbsMap is a Hashtable keyed by the boxed
                                    // reader value, and a boxed Int32 12 and a boxed Decimal 12
                                    // are different keys, so the map's key type must match what
                                    // this driver returns.
                                    if (oraReader.GetName(col).ToLower().Equals("task_id"))
                                        nTaskId = oraReader.GetInt32(col);
                                    else if (oraReader.GetName(col).ToLower().Equals("wbs_id"))
                                        cmdInsert.Append(",").Append(wbsMap.ContainsKey(oraReader.GetValue(col)) ? wbsMap[oraReader.GetValue(col)] : epsId);
                                    else if (oraReader.GetName(col).ToLower().Equals("clndr_id"))
                                    {
                                        // Calendars are created lazily. The first task that uses a
                                        // source calendar creates it on the destination, and later
                                        // tasks reuse the stored id, so a calendar that no copied
                                        // task uses is not created here.
                                        int nSourceClndrId = oraReader.GetInt32(col);
                                        if (!calendars.ContainsKey(nSourceClndrId))
                                        {
                                            // createCalendar receives the connection strings, not
                                            // the open connections, and its result is stored as
                                            // the destination calendar id.
                                            nCalendarId = Calendar.createCalendar(nSourceClndrId, sbConnSrc, dbType, sbConnDest, destDBType);
                                            calendars.Add(nSourceClndrId, nCalendarId);
                                            // If getCalendarKey finds an entry in calendarMap for
                                            // this source calendar, that entry is repointed to the
                                            // new id, so other users of calendarMap see the copy.
                                            // A null or empty key leaves calendarMap unchanged.
                                            strCalendarKey = Common.getCalendarKey(calendarMap, nSourceClndrId);
                                            if (!String.IsNullOrEmpty(strCalendarKey))
                                                calendarMap[strCalendarKey] = nCalendarId;
                                        }
                                        // This is reached for new and already known calendars
                                        // alike; by this point calendars always holds the source
                                        // id.
                                        cmdInsert.Append(",").Append(calendars[nSourceClndrId]);
                                    }
                                    else if (oraReader.GetName(col).ToLower().Equals("rsrc_id"))
                                    {
                                        // An unmapped resource is written as null here and in the
                                        // SQLite branch, whereas the SQL Server branch writes 1
                                        // instead.
                                        if (rsrcMap.ContainsKey(oraReader.GetInt32(col)))
                                            cmdInsert.Append(",").Append(rsrcMap[oraReader.GetInt32(col)]);
                                        else
                                            cmdInsert.Append(",null");
                                    }
                                    else if (oraReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(oraReader.GetValue(col));
                                    else if (oraReader.GetValue(col) is double || oraReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(oraReader.GetDecimal(col), 2));
                                    else if (oraReader.GetValue(col) is System.DateTime)
                                    {
                                        // The numeric branch just above rounds double and decimal
                                        // values to two places with banker's rounding, so 12.345
                                        // becomes 12.34 and 12.355 becomes 12.36. Dates are
                                        // written as year-month-day text with a 24-hour time and
                                        // no fractional seconds. An Oracle destination wraps that
                                        // text in TO_DATE with the matching mask; the other
                                        // destinations get the bare quoted string.
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(oraReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(oraReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else if ("task_name,guid,tmpl_guid".Contains(oraReader.GetName(col).ToLower()))
                                        cmdInsert.Append(",").Append(Common.addEscape(oraReader.GetString(col), destDBType));
                                    else
                                        cmdInsert.Append(",'").Append(oraReader.GetValue(col).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            // Values that are neither numbers nor dates are quoted as text, with
                            // each apostrophe doubled so it's becomes 'it''s'. The exceptions are
                            // task_name, guid and tmpl_guid, which Common.addEscape formats for
                            // the destination type; that name test is a substring match against
                            // one comma list.
                            cmdInsert.Append(")");
                            // The INSERT runs on connDest, and a non-empty result is treated as a
                            // failure.
                            msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                            // A failed task is logged and not added to tasks. Later steps then
                            // skip the rows that refer to it, or, for memos and activity codes,
                            // write task id 1 in its place.
                            if (!String.IsNullOrEmpty(msg))
                            {
                                Common.writeLog(msg, "transferTasks - "+ destDBType);
                            }
                            else
                            {
                                // Only the first mapping for a source id is kept, so a source id
                                // that repeats keeps the id of its first copy.
                                if (!tasks.ContainsKey(nTaskId))
                                    tasks.Add(nTaskId, nTaskNextId);
                                nTaskNextId++;
                            }
                        }
                        oraReader.Close();
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        // The SQLite branch differs from the Oracle one in that it applies no
                        // review filter, so every non-null column the SELECT returns is copied,
                        // including the RV_OK literal.
                        cmdSrc = new SQLiteCommand(cmdInsert.ToString(), (SQLiteConnection)connSrc);
                        SQLiteDataReader sqlReader = ((SQLiteCommand)cmdSrc).ExecuteReader();
                        while (sqlReader.Read())
                        {
                            // As in the other branches, the id comes from getNextId on each pass,
                            // not from a counter carried between rows.
                            nTaskNextId = Common.getNextId("task_id", "TASK", Common.sbDestConn.ToString(), destDBType);
                            cmdInsert.Clear().Append("INSERT INTO TASK(task_id,proj_id, est_wt");
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                // With no review filter, review_type is listed whenever it is
                                // non-null, which with this SELECT means on every row.
                                if (sqlReader.GetValue(col) != DBNull.Value && !sqlReader.GetName(col).ToLower().Equals("task_id"))
                                    cmdInsert.Append(",").Append(sqlReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nTaskNextId).Append(",").Append(nextProjId).Append(",1");
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value)
                                {
                                    if (sqlReader.GetName(col).ToLower().Equals("task_id"))
                                        nTaskId = sqlReader.GetInt32(col);
                                    else if (sqlReader.GetName(col).ToLower().Equals("wbs_id"))
                                        cmdInsert.Append(",").Append(wbsMap.ContainsKey(sqlReader.GetValue(col)) ? wbsMap[sqlReader.GetValue(col)] : epsId);
                                    else if (sqlReader.GetName(col).ToLower().Equals("clndr_id"))
                                    {
                                        int nSourceClndrId = sqlReader.GetInt32(col);
                                        if (!calendars.ContainsKey(nSourceClndrId))
                                        {
                                            nCalendarId = Calendar.createCalendar(nSourceClndrId, sbConnSrc, dbType, sbConnDest, destDBType);
                                            calendars.Add(nSourceClndrId, nCalendarId);
                                            strCalendarKey = Common.getCalendarKey(calendarMap, nSourceClndrId);
                                            if (!String.IsNullOrEmpty(strCalendarKey))
                                                calendarMap[strCalendarKey] = nCalendarId;
                                        }
                                        cmdInsert.Append(",").Append(calendars[nSourceClndrId]);
                                    }
                                    else if (sqlReader.GetName(col).ToLower().Equals("rsrc_id"))
                                    {
                                        // An unmapped resource becomes null, matching the Oracle
                                        // branch.
                                        if (rsrcMap.ContainsKey(sqlReader.GetInt32(col)))
                                            cmdInsert.Append(",").Append(rsrcMap[sqlReader.GetInt32(col)]);
                                        else
                                            cmdInsert.Append(",null");
                                    }
                                    else if (sqlReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(sqlReader.GetValue(col));
                                    else if (sqlReader.GetValue(col) is double || sqlReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(sqlReader.GetDecimal(col), 2));
                                    else if (sqlReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else if ("task_name,guid,tmpl_guid".Contains(sqlReader.GetName(col).ToLower()))
                                        cmdInsert.Append(",").Append(Common.addEscape(sqlReader.GetString(col), destDBType));
                                    else
                                        cmdInsert.Append(",'").Append(sqlReader.GetValue(col).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            cmdInsert.Append(")");
                            msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                            if (!String.IsNullOrEmpty(msg))
                            {
                                Common.writeLog(msg, "transferTasks - " + destDBType);
                            }
                            else
                            {
                                if (!tasks.ContainsKey(nTaskId))
                                    tasks.Add(nTaskId, nTaskNextId);
                                nTaskNextId++;
                            }
                        }
                        sqlReader.Close();
                    }
                    else
                    {
                        // The SQL Server branch compares column names as the reader returns them,
                        // without lowering them. task_id, wbs_id, rsrc_id and clndr_id get their
                        // special handling only while they come back in lower case, as the SELECT
                        // spells them.
                        cmdSrc = new SqlCommand(cmdInsert.ToString(), (SqlConnection)connSrc);
                        SqlDataReader sqlReader = ((SqlCommand)cmdSrc).ExecuteReader();
                        while (sqlReader.Read())
                        {
                            nTaskNextId = Common.getNextId("task_id", "TASK", Common.sbDestConn.ToString(), destDBType);
                            cmdInsert.Clear().Append("INSERT INTO TASK(task_id,proj_id, est_wt");
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                // The review columns are skipped here as in the Oracle branch, but
                                // the task_id test that follows uses the exact case.
                                if (strQcrv_review_types.Contains(sqlReader.GetName(col).ToLower()))
                                { // QCRV not implemented yet
                                }
                                else if (sqlReader.GetValue(col) != DBNull.Value && !sqlReader.GetName(col).Equals("task_id"))
                                    cmdInsert.Append(",").Append(sqlReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nTaskNextId).Append(",").Append(nextProjId).Append(",1");
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (strQcrv_review_types.Contains(sqlReader.GetName(col).ToLower()))
                                { // QCRV not implemented yet
                                }
                                else if (sqlReader.GetValue(col) != DBNull.Value)
                                {
                                    if (sqlReader.GetName(col).Equals("task_id"))
                                        nTaskId = sqlReader.GetInt32(col);
                                    else if (sqlReader.GetName(col).Equals("wbs_id"))
                                        cmdInsert.Append(",").Append(wbsMap.ContainsKey(sqlReader.GetValue(col)) ? wbsMap[sqlReader.GetValue(col)] : epsId);
                                    else if (sqlReader.GetName(col).Equals("rsrc_id"))
                                        cmdInsert.Append(",").Append(rsrcMap.ContainsKey(sqlReader.GetInt32(col)) ? rsrcMap[sqlReader.GetInt32(col)] : 1); // 1 - No Resource
                                    else if (sqlReader.GetName(col).Equals("clndr_id"))
                                    {
                                        // This is the same lazy calendar creation as in the other
                                        // branches. calendars belongs to the caller, so a calendar
                                        // created during one call is reused by later calls that
                                        // pass the same map.
                                        int nSourceClndrId = sqlReader.GetInt32(col);
                                        if (!calendars.ContainsKey(nSourceClndrId))
                                        {
                                            nCalendarId = Calendar.createCalendar(nSourceClndrId, sbConnSrc, dbType, sbConnDest, destDBType);
                                            calendars.Add(nSourceClndrId, nCalendarId);
                                            strCalendarKey = Common.getCalendarKey(calendarMap, nSourceClndrId);
                                            if (!String.IsNullOrEmpty(strCalendarKey))
                                                calendarMap[strCalendarKey] = nCalendarId;
                                        }
                                        cmdInsert.Append(",").Append(calendars[nSourceClndrId]);
                                    }
                                    else if (sqlReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(sqlReader.GetValue(col));
                                    else if (sqlReader.GetValue(col) is double || sqlReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(sqlReader.GetDecimal(col), 2));
                                    else if (sqlReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else if ("task_name,guid,tmpl_guid".Contains(sqlReader.GetName(col)))
                                        cmdInsert.Append(",").Append(Common.addEscape(sqlReader.GetString(col), destDBType));
                                    else
                                        cmdInsert.Append(",'").Append(sqlReader.GetValue(col).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            cmdInsert.Append(")");
                            msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                            if (!String.IsNullOrEmpty(msg))
                            {
                                Common.writeLog(msg, "transferTasks - " + destDBType);
                            }
                            else
                            {
                                if (!tasks.ContainsKey(nTaskId))
                                    tasks.Add(nTaskId, nTaskNextId);
                                nTaskNextId++;
                            }
                        }
                        sqlReader.Close();
                    }
                }

                // for swapping task resource assignment
                Dictionary<int, int> taskRsrcMap = new Dictionary<int, int>();
                // transferTaskRsrcs fills taskRsrcMap, and transferUDFValue reads it below to
                // resolve UDF values attached to assignments, so the assignment copy has to run
                // first.
                msg = transferTaskRsrcs(proj_id, nextProjId, tasks, taskRsrcMap, rsrcMap, connSrc, dbType, connDest, destDBType);
                // An assignment failure is the only follow-up error that stops the chain. The
                // exception is caught below, so links, memos, activity codes, UDF values and costs
                // are not copied, and its text is returned.
                if (!String.IsNullOrEmpty(msg))
                    throw new Exception("transferTaskRsrc failed: " + msg);

                // Link errors are both logged and shown to the user; memo, activity and UDF errors
                // below are only shown.
                msg = transferTaskPred(proj_id, nextProjId, tasks, connSrc, dbType, connDest, destDBType);
                if (!String.IsNullOrEmpty(msg))
                {
                    Common.writeLog(msg, "transferTaskPred");
                    // MessageBox.Show blocks until the user closes it, so an unattended run stops
                    // here until someone responds.
                    MessageBox.Show("transferTaskPred error:" + msg);
                }

                msg = transferTaskMemo(proj_id, nextProjId, tasks, connSrc, dbType, connDest, destDBType);
                if (!String.IsNullOrEmpty(msg))
                    MessageBox.Show("transferTaskMemo error:" + msg);

                msg = transferTaskActv(proj_id, nextProjId, tasks, connSrc, dbType, connDest, destDBType);
                if (!String.IsNullOrEmpty(msg))
                    MessageBox.Show("transferTaskActv error:" + msg);
                
                // The UDF copy needs every id map built so far (wbsMap, rsrcMap, tasks and
                // taskRsrcMap), plus the connection strings it uses to read database versions.
                msg = transferUDFValue(proj_id, nextProjId, wbsMap, rsrcMap, tasks, taskRsrcMap, connSrc, dbType, connDest, destDBType, sbConnSrc, sbConnDest);
                if (!String.IsNullOrEmpty(msg))
                    MessageBox.Show("transferUDFValue error:" + msg);
                
                // Add Actuals and project costs
                msg = ProjCost.copyProjCost(proj_id, nextProjId, tasks, connSrc, dbType, connDest, destDBType);
            }
            catch (Exception ex)
            {
                // An exception from the task copy or from any follow-up step ends the method with
                // its message, and the steps not yet reached are skipped.
                msg = ex.Message;
            }
            finally
            {
                // cmdSrc holds whichever driver command was created, or null when connSrc was
                // null; destroyObject receives it in either case.
                Common.destroyObject(cmdSrc);
            }
            // Each step reassigns msg, so the returned text comes from the last step that ran,
            // which on a normal run is the project cost copy.
            return msg;
        }

        /* *
         * ref T_taskrsrc_05.sql 
         * */
        public static string transferTaskRsrcs(int proj_id, int nextProjId, Dictionary<int, int> tasks, Dictionary<int, int> taskRsrcMap, Dictionary<int, int> rsrcMap, object connSrc, string dbType, object connDest, string destDBType)
        {
            // Copies the project's live TASKRSRC assignment rows. Task, resource, role, account
            // and curve ids are remapped, and each source assignment id is recorded with its new
            // id in taskRsrcMap. An assignment whose task is not in tasks is logged and left out.
            // Returns the most recent insert error, an exception message, or empty.
            string msg = "", strError;
            object cmdSrc = null;
            StringBuilder cmdInsert;
            int nTask_rsrc_id;
            // These are the fallback ids for source ids that have no mapping; each stays 0 when
            // its map comes back empty.
            int nRoleId = 0;
            int nRsrcId = 0;
            int nAcctId = 0;
            int nCurvId = 0;

            Dictionary<int, int> roleIdMap, acctIdMap, rscrCurvIdMap;

            try
            {
                if (connSrc != null)
                {
                    // Roles, accounts and curves are copied to the destination before any
                    // assignment is read. Each call returns a map of source id to destination id,
                    // so the lookups below work against complete maps.
                    roleIdMap = Role.addRolesFromSrcToDest(connSrc, dbType, connDest, destDBType);
                    if (roleIdMap.Count > 0)
                    {
                        // The fallback is the first value the dictionary enumerates, not the
                        // smallest id. For a map filled as 7→101 then 3→102, enumeration normally
                        // yields 101 first.
                        foreach (int nSrc in roleIdMap.Values)
                        {
                            nRoleId = nSrc;
                            break;
                        }
                    }

                    acctIdMap = Account.addAccountsFromSrcToDest(connSrc, dbType, connDest, destDBType);
                    if (acctIdMap.Count > 0)
                    {
                        foreach (int nSrc in acctIdMap.Values)
                        {
                            nAcctId = nSrc;
                            break;
                        }
                    }

                    // rsrcMap comes from the caller and is not rebuilt here; its first value
                    // becomes the resource for assignments whose resource is unmapped.
                    if (rsrcMap.Count > 0)
                    {
                        foreach (int nSrc in rsrcMap.Values)
                        {
                            nRsrcId = nSrc;
                            break;
                        }
                    }

                    rscrCurvIdMap = RsrcCurv.addRsrcCurvsFromSrcToDest(connSrc, dbType, connDest, destDBType);
                    if (rscrCurvIdMap.Count > 0)
                    {
                        foreach (int nSrc in rscrCurvIdMap.Values)
                        {
                            nCurvId = nSrc;
                            break;
                        }
                    }

                    // taskrsrc_id comes before task_id in this list. A source assignment id is
                    // therefore entered in taskRsrcMap while the INSERT is being built, before the
                    // task check runs and before the insert itself.
                    cmdInsert = new StringBuilder("SELECT taskrsrc_id,task_id,cost_qty_link_flag,role_id,acct_id,rsrc_id,pobs_id,skill_level,pend_complete_pct,");
                    cmdInsert.Append("remain_qty,pend_remain_qty,target_qty,remain_qty_per_hr,target_lag_drtn_hr_cnt,target_qty_per_hr,act_ot_qty,")
                    .Append("act_reg_qty,relag_drtn_hr_cnt,ot_factor,cost_per_qty,target_cost,act_reg_cost,act_ot_cost,remain_cost,act_start_date,")
                    .Append("act_end_date,restart_date,reend_date,target_start_date,target_end_date,rem_late_start_date,rem_late_end_date,rollup_dates_flag,")
                    .Append("ts_pend_act_end_flag,guid,rate_type,act_this_per_cost,act_this_per_qty,curv_id,rsrc_type,cost_per_qty_source_type")
                    .Append(" from TASKRSRC WHERE delete_date is null AND proj_id=0").Append(proj_id)
                    .Append(" ORDER BY taskrsrc_id ");

                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        cmdSrc = new OracleCommand(cmdInsert.ToString(), (OracleConnection)connSrc);
                        OracleDataReader oraReader = ((OracleCommand)cmdSrc).ExecuteReader();
                        while (oraReader.Read())
                        {
                            // cmdInsert is replaced by a new builder here; the open reader keeps
                            // running the SELECT it was started with.
                            nTask_rsrc_id = Common.getNextId("taskrsrc_id", "TASKRSRC", Common.sbDestConn.ToString(), destDBType);
                            cmdInsert = new StringBuilder("INSERT INTO TASKRSRC(taskrsrc_id,proj_id");
                            for (int col = 0; col < oraReader.FieldCount; col++)
                            {
                                // For a SQLite destination the pend_ columns are left out of both
                                // the names and the values, because the two loops share this test.
                                if (destDBType.ToLower().Equals("sqlite") && oraReader.GetName(col).ToLower().StartsWith("pend_"))
                                { // pend_complete_pct, pend_remain_qty 
                                }
                                else if (oraReader.GetValue(col) != DBNull.Value && !oraReader.GetName(col).ToLower().Equals("taskrsrc_id"))
                                    cmdInsert.Append(",").Append(oraReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nTask_rsrc_id).Append(",").Append(nextProjId);
                            for (int col = 0; col < oraReader.FieldCount; col++)
                            {
                                if (destDBType.ToLower().Equals("sqlite") && oraReader.GetName(col).ToLower().StartsWith("pend_"))
                                { // pend_complete_pct, pend_remain_qty 
                                }
                                else if (oraReader.GetValue(col) != DBNull.Value)
                                {
                                    // The source assignment id is not written. It keys taskRsrcMap
                                    // with the new id, and the first occurrence wins.
                                    if (oraReader.GetName(col).ToLower().Equals("taskrsrc_id"))
                                    {
                                        if (!taskRsrcMap.ContainsKey(oraReader.GetInt32(col)))
                                            taskRsrcMap.Add(oraReader.GetInt32(col), nTask_rsrc_id);
                                    }
                                    else if (oraReader.GetName(col).ToLower().Equals("task_id"))
                                    {
                                        // When the task is unmapped, the builder is cleared and
                                        // the column loop is left. The closing parenthesis added
                                        // after the loop gives the statement a length of 1, and
                                        // the length test below then skips the insert.
                                        if (tasks.ContainsKey(oraReader.GetInt32(col)))
                                            cmdInsert.Append(",").Append(tasks[oraReader.GetInt32(col)]);
                                        else
                                        {
                                            // The log reads the source assignment id by column
                                            // name; that id has already been placed in taskRsrcMap
                                            // for this row.
                                            Common.writeLog("Source Task Id " + oraReader.GetInt32(col) + " not found in the target DB, resource assignment (id:" + oraReader["taskrsrc_id"] + " ) not transferred!", "transferTaskRsrcs", true);
                                            cmdInsert.Clear();
                                            break;
                                        }
                                    }
                                    else if (oraReader.GetName(col).ToLower().Equals("rsrc_id"))
                                        cmdInsert.Append(",").Append(rsrcMap.ContainsKey(oraReader.GetInt32(col)) ? rsrcMap[oraReader.GetInt32(col)] : nRsrcId);
                                    else if (oraReader.GetName(col).ToLower().Equals("role_id"))
                                        cmdInsert.Append(",").Append(roleIdMap.ContainsKey(oraReader.GetInt32(col)) ? roleIdMap[oraReader.GetInt32(col)] : nRoleId);
                                    else if (oraReader.GetName(col).ToLower().Equals("acct_id"))
                                        cmdInsert.Append(",").Append(acctIdMap.ContainsKey(oraReader.GetInt32(col)) ? acctIdMap[oraReader.GetInt32(col)] : nAcctId);
                                    else if (oraReader.GetName(col).ToLower().Equals("curv_id"))
                                        cmdInsert.Append(",").Append(rscrCurvIdMap.ContainsKey(oraReader.GetInt32(col)) ? rscrCurvIdMap[oraReader.GetInt32(col)] : nCurvId);
                                    else if (oraReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(oraReader.GetValue(col));
                                    else if (oraReader.GetValue(col) is double || oraReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(oraReader.GetDecimal(col), 2));
                                    else if (oraReader.GetValue(col) is System.DateTime)
                                    {
                                        // The mapped columns above fall back to the first-value
                                        // ids set at the top of the method, so an unknown role 9
                                        // is written as nRoleId rather than dropping the row; a
                                        // fallback of 0 is written as 0.
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(oraReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(oraReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else if ("guid".Equals(oraReader.GetName(col).ToLower()))
                                        cmdInsert.Append(",'").Append(oraReader.GetString(col).Replace("'", "''")).Append("'");
                                    else
                                        cmdInsert.Append(",'").Append(oraReader.GetValue(col).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            cmdInsert.Append(")");
                            // Any built statement is far longer than 10 characters, so this test
                            // only separates the emptied builder, whose whole text is ")", from a
                            // real INSERT.
                            if (cmdInsert.Length > 10)
                            {
                                strError = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                                if (!String.IsNullOrEmpty(strError))
                                {
                                    // A failed insert is not logged. The loop simply moves to the
                                    // next row, and msg keeps the failure text, so a later row
                                    // that succeeds does not hide it.
                                    msg = strError;
                                    continue;
                                }
                                nTask_rsrc_id++;
                            }
                        }
                        oraReader.Close();

                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        // For a SQLite source the pend_ columns are selected as the constant 0. A
                        // copy from SQLite to another database type therefore writes 0 for both
                        // columns, while a SQLite destination drops them anyway.
                        cmdInsert = cmdInsert.Replace("pend_complete_pct", "0 as pend_complete_pct").Replace("pend_remain_qty", "0 as pend_remain_qty");
                        cmdSrc = new SQLiteCommand(cmdInsert.ToString(), (SQLiteConnection)connSrc);
                        SQLiteDataReader sqlReader = ((SQLiteCommand)cmdSrc).ExecuteReader();
                        while (sqlReader.Read())
                        {
                            // The per-row flow matches the Oracle branch: a new id is requested,
                            // the builder is replaced, and names and values are built under the
                            // same skip rules.
                            nTask_rsrc_id = Common.getNextId("taskrsrc_id", "TASKRSRC", Common.sbDestConn.ToString(), destDBType);
                            cmdInsert = new StringBuilder("INSERT INTO TASKRSRC(taskrsrc_id,proj_id");
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (destDBType.ToLower().Equals("sqlite") && sqlReader.GetName(col).ToLower().StartsWith("pend_"))
                                { // pend_complete_pct, pend_remain_qty 
                                }
                                else if (sqlReader.GetValue(col) != DBNull.Value && !sqlReader.GetName(col).ToLower().Equals("taskrsrc_id"))
                                    cmdInsert.Append(",").Append(sqlReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nTask_rsrc_id).Append(",").Append(nextProjId);
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (destDBType.ToLower().Equals("sqlite") && sqlReader.GetName(col).ToLower().StartsWith("pend_"))
                                { // pend_complete_pct, pend_remain_qty 
                                }
                                else if (sqlReader.GetValue(col) != DBNull.Value)
                                {
                                    if (sqlReader.GetName(col).ToLower().Equals("taskrsrc_id"))
                                    {
                                        if (!taskRsrcMap.ContainsKey(sqlReader.GetInt32(col)))
                                            taskRsrcMap.Add(sqlReader.GetInt32(col), nTask_rsrc_id);
                                    }
                                    else if (sqlReader.GetName(col).ToLower().Equals("task_id"))
                                    {
                                        if (tasks.ContainsKey(sqlReader.GetInt32(col)))
                                            cmdInsert.Append(",").Append(tasks[sqlReader.GetInt32(col)]);
                                        else
                                        {
                                            Common.writeLog("Source Task Id " + sqlReader.GetInt32(col) + " not found in the target DB, resource assignment (id:" + sqlReader["taskrsrc_id"] + " ) not transferred!", "transferTaskRsrcs", true);
                                            cmdInsert.Clear();
                                            break;
                                        }
                                    }
                                    else if (sqlReader.GetName(col).ToLower().Equals("rsrc_id"))
                                        cmdInsert.Append(",").Append(rsrcMap.ContainsKey(sqlReader.GetInt32(col)) ? rsrcMap[sqlReader.GetInt32(col)] : nRsrcId);
                                    else if (sqlReader.GetName(col).ToLower().Equals("role_id"))
                                        cmdInsert.Append(",").Append(roleIdMap.ContainsKey(sqlReader.GetInt32(col)) ? roleIdMap[sqlReader.GetInt32(col)] : nRoleId);
                                    else if (sqlReader.GetName(col).ToLower().Equals("acct_id"))
                                        cmdInsert.Append(",").Append(acctIdMap.ContainsKey(sqlReader.GetInt32(col)) ? acctIdMap[sqlReader.GetInt32(col)] : nAcctId);
                                    else if (sqlReader.GetName(col).ToLower().Equals("curv_id"))
                                        cmdInsert.Append(",").Append(rscrCurvIdMap.ContainsKey(sqlReader.GetInt32(col)) ? rscrCurvIdMap[sqlReader.GetInt32(col)] : nCurvId);
                                    else if (sqlReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(sqlReader.GetValue(col));
                                    else if (sqlReader.GetValue(col) is double || sqlReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(sqlReader.GetDecimal(col), 2));
                                    else if (sqlReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else if ("guid".Equals(sqlReader.GetName(col).ToLower()))
                                        cmdInsert.Append(",'").Append(sqlReader.GetString(col).Replace("'", "''")).Append("'");
                                    else
                                        cmdInsert.Append(",'").Append(sqlReader.GetValue(col).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            cmdInsert.Append(")");
                            if (cmdInsert.Length > 10)
                            {
                                strError = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                                if (!String.IsNullOrEmpty(strError))
                                {
                                    msg = strError;
                                    continue;
                                }
                                nTask_rsrc_id++;
                            }
                        }
                        sqlReader.Close();
                    }
                    else
                    {
                        // In the SQL Server branch the name loop skips taskrsrc_id by exact case,
                        // while the value loop lowers the names first. The two agree only while
                        // the reader returns that name in lower case.
                        cmdSrc = new SqlCommand(cmdInsert.ToString(), (SqlConnection)connSrc);
                        SqlDataReader sqlReader = ((SqlCommand)cmdSrc).ExecuteReader();
                        while (sqlReader.Read())
                        {
                            nTask_rsrc_id = Common.getNextId("taskrsrc_id", "TASKRSRC", Common.sbDestConn.ToString(), destDBType);
                            cmdInsert = new StringBuilder("INSERT INTO TASKRSRC(taskrsrc_id,proj_id");
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (destDBType.ToLower().Equals("sqlite") && sqlReader.GetName(col).ToLower().StartsWith("pend_"))
                                { // pend_complete_pct, pend_remain_qty 
                                }
                                else if (sqlReader.GetValue(col) != DBNull.Value && !sqlReader.GetName(col).Equals("taskrsrc_id"))
                                    cmdInsert.Append(",").Append(sqlReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nTask_rsrc_id).Append(",").Append(nextProjId);
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (destDBType.ToLower().Equals("sqlite") && sqlReader.GetName(col).ToLower().StartsWith("pend_"))
                                { // pend_complete_pct, pend_remain_qty 
                                }
                                else if (sqlReader.GetValue(col) != DBNull.Value)
                                {
                                    if (sqlReader.GetName(col).ToLower().Equals("taskrsrc_id"))
                                    {
                                        if (!taskRsrcMap.ContainsKey(sqlReader.GetInt32(col)))
                                            taskRsrcMap.Add(sqlReader.GetInt32(col), nTask_rsrc_id);
                                    }
                                    else if (sqlReader.GetName(col).ToLower().Equals("task_id"))
                                    {
                                        if (tasks.ContainsKey(sqlReader.GetInt32(col)))
                                            cmdInsert.Append(",").Append(tasks[sqlReader.GetInt32(col)]);
                                        else
                                        {
                                            Common.writeLog("Source Task Id " + sqlReader.GetInt32(col) + " not found in the target DB, resource assignment (id:" + sqlReader["taskrsrc_id"] + " ) not transferred!", "transferTaskRsrcs", true);
                                            cmdInsert.Clear();
                                            break;
                                        }
                                    }
                                    else if (sqlReader.GetName(col).ToLower().Equals("rsrc_id"))
                                        cmdInsert.Append(",").Append(rsrcMap.ContainsKey(sqlReader.GetInt32(col)) ? rsrcMap[sqlReader.GetInt32(col)] : nRsrcId);
                                    else if (sqlReader.GetName(col).ToLower().Equals("role_id"))
                                        cmdInsert.Append(",").Append(roleIdMap.ContainsKey(sqlReader.GetInt32(col)) ? roleIdMap[sqlReader.GetInt32(col)] : nRoleId);
                                    else if (sqlReader.GetName(col).ToLower().Equals("acct_id"))
                                        cmdInsert.Append(",").Append(acctIdMap.ContainsKey(sqlReader.GetInt32(col)) ? acctIdMap[sqlReader.GetInt32(col)] : nAcctId);
                                    else if (sqlReader.GetName(col).ToLower().Equals("curv_id"))
                                        cmdInsert.Append(",").Append(rscrCurvIdMap.ContainsKey(sqlReader.GetInt32(col)) ? rscrCurvIdMap[sqlReader.GetInt32(col)] : nCurvId);
                                    else if (sqlReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(sqlReader.GetValue(col));
                                    else if (sqlReader.GetValue(col) is double || sqlReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(sqlReader.GetDecimal(col), 2));
                                    else if (sqlReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else if ("guid".Equals(sqlReader.GetName(col).ToLower()))
                                        cmdInsert.Append(",'").Append(sqlReader.GetString(col).Replace("'", "''")).Append("'");
                                    else
                                        cmdInsert.Append(",'").Append(sqlReader.GetValue(col).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            cmdInsert.Append(")");
                            if (cmdInsert.Length > 10)
                            {
                                strError = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                                if (!String.IsNullOrEmpty(strError))
                                {
                                    msg = strError;
                                    continue;
                                }
                                nTask_rsrc_id++;
                            }
                        }
                        sqlReader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            finally
            {
                Common.destroyObject(cmdSrc);
                acctIdMap = null;
                roleIdMap = null;
                rscrCurvIdMap = null;
            }            
            return msg;
        }

        /// <summary>
        /// Copies the project's live RSRCHOUR rows into nextProjId. rsrc_id is rewritten through
        /// rsrcMap and taskrsrc_id through taskRsrcMap, so this has to run after transferTaskRsrcs
        /// has filled that map; transferTasks does not call it. Unmapped resource or assignment ids
        /// are written as 0, and other columns such as ts_id and nonwork_type_id are copied as
        /// read. A failed row is skipped without logging.
        /// </summary>
        public static string transferRsrcHours(int proj_id, int nextProjId, Dictionary<int, int> taskRsrcMap, Dictionary<int, int> rsrcMap, object connSrc, string dbType, object connDest, string destDBType)
        {
            string msg = "";
            object cmdSrc = null;
            StringBuilder cmdInsert;
            int nRsrc_hr_id = 0;

            try
            {
                if (connSrc != null)
                {
                    // The pend_ columns are selected and copied for every destination type, unlike
                    // in the assignment copy, which drops them for SQLite.
                    cmdInsert = new StringBuilder("SELECT rsrc_hr_id,rsrc_id,ts_id,task_ts_flag,taskrsrc_id,nonwork_type_id,pend_hr_cnt,hr_cnt,pend_ot_hr_cnt,ot_hr_cnt,work_date,status_code");
                    cmdInsert.Append(" from RSRCHOUR WHERE delete_date is null AND proj_id=0").Append(proj_id)
                        .Append(" ORDER BY rsrc_hr_id ");

                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        cmdSrc = new OracleCommand(cmdInsert.ToString(), (OracleConnection)connSrc);
                        OracleDataReader oraReader = ((OracleCommand)cmdSrc).ExecuteReader();
                        while (oraReader.Read())
                        {
                            nRsrc_hr_id = Common.getNextId("rsrc_hr_id", "RSRCHOUR", Common.sbDestConn.ToString(), destDBType);
                            cmdInsert = new StringBuilder("INSERT INTO RSRCHOUR(rsrc_hr_id,proj_id");
                            for (int col = 0; col < oraReader.FieldCount; col++)
                            {
                                if (oraReader.GetValue(col) != DBNull.Value && !oraReader.GetName(col).ToLower().Equals("rsrc_hr_id"))
                                    cmdInsert.Append(",").Append(oraReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nRsrc_hr_id).Append(",").Append(nextProjId);
                            for (int col = 0; col < oraReader.FieldCount; col++)
                            {
                                if (oraReader.GetValue(col) != DBNull.Value)
                                {
                                    // rsrc_hr_id is skipped in the value loop, matching its
                                    // absence from the name list; the new id was already written
                                    // first.
                                    if (oraReader.GetName(col).ToLower().Equals("rsrc_hr_id"))
                                        continue;
                                    else if (oraReader.GetName(col).ToLower().Equals("rsrc_id"))
                                        cmdInsert.Append(",").Append(rsrcMap.ContainsKey(oraReader.GetInt32(col)) ? rsrcMap[oraReader.GetInt32(col)] : 0);
                                    else if (oraReader.GetName(col).ToLower().Equals("taskrsrc_id"))
                                        cmdInsert.Append(",").Append(taskRsrcMap.ContainsKey(oraReader.GetInt32(col)) ? taskRsrcMap[oraReader.GetInt32(col)] : 0);
                                    else if (oraReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(oraReader.GetValue(col));
                                    else if (oraReader.GetValue(col) is double || oraReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(oraReader.GetDecimal(col), 2));
                                    else if (oraReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(oraReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(oraReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                        cmdInsert.Append(",'").Append(oraReader.GetValue(col).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            cmdInsert.Append(")");
                            // msg is overwritten by every row. If row 1 fails and row 2 succeeds,
                            // the method returns empty, so only a failure on the last row reaches
                            // the caller.
                            msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                            if (!String.IsNullOrEmpty(msg))
                            {
                                continue;
                            }
                            nRsrc_hr_id++;
                        }
                        oraReader.Close();

                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        // A SQLite source is queried with the pend_ columns as stored, so that
                        // source table needs them, whereas the assignment copy selects 0 in their
                        // place.
                        cmdSrc = new SQLiteCommand(cmdInsert.ToString(), (SQLiteConnection)connSrc);
                        SQLiteDataReader sqlReader = ((SQLiteCommand)cmdSrc).ExecuteReader();
                        while (sqlReader.Read())
                        {
                            nRsrc_hr_id = Common.getNextId("rsrc_hr_id", "RSRCHOUR", Common.sbDestConn.ToString(), destDBType);
                            cmdInsert = new StringBuilder("INSERT INTO RSRCHOUR(rsrc_hr_id,proj_id");
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value && !sqlReader.GetName(col).ToLower().Equals("rsrc_hr_id"))
                                    cmdInsert.Append(",").Append(sqlReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nRsrc_hr_id).Append(",").Append(nextProjId);
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value)
                                {
                                    if (sqlReader.GetName(col).ToLower().Equals("rsrc_hr_id"))
                                        continue;
                                    else if (sqlReader.GetName(col).ToLower().Equals("rsrc_id"))
                                        cmdInsert.Append(",").Append(rsrcMap.ContainsKey(sqlReader.GetInt32(col)) ? rsrcMap[sqlReader.GetInt32(col)] : 0);
                                    else if (sqlReader.GetName(col).ToLower().Equals("taskrsrc_id"))
                                        cmdInsert.Append(",").Append(taskRsrcMap.ContainsKey(sqlReader.GetInt32(col)) ? taskRsrcMap[sqlReader.GetInt32(col)] : 0);
                                    else if (sqlReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(sqlReader.GetValue(col));
                                    else if (sqlReader.GetValue(col) is double || sqlReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(sqlReader.GetDecimal(col), 2));
                                    else if (sqlReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                        cmdInsert.Append(",'").Append(sqlReader.GetValue(col).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            cmdInsert.Append(")");
                            msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                            if (!String.IsNullOrEmpty(msg))
                            {
                                continue;
                            }
                            nRsrc_hr_id++;
                        }
                        sqlReader.Close();
                    }
                    else
                    {
                        // The SQL Server branch matches rsrc_hr_id, rsrc_id and taskrsrc_id by
                        // exact case; a name returned in another case would be copied unmapped.
                        cmdSrc = new SqlCommand(cmdInsert.ToString(), (SqlConnection)connSrc);
                        SqlDataReader sqlReader = ((SqlCommand)cmdSrc).ExecuteReader();
                        while (sqlReader.Read())
                        {
                            nRsrc_hr_id = Common.getNextId("rsrc_hr_id", "RSRCHOUR", Common.sbDestConn.ToString(), destDBType);
                            cmdInsert = new StringBuilder("INSERT INTO RSRCHOUR(rsrc_hr_id,proj_id");
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value && !sqlReader.GetName(col).Equals("rsrc_hr_id"))
                                    cmdInsert.Append(",").Append(sqlReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nRsrc_hr_id).Append(",").Append(nextProjId);
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value)
                                {
                                    if (sqlReader.GetName(col).Equals("rsrc_hr_id"))
                                        continue;
                                    else if (sqlReader.GetName(col).Equals("rsrc_id"))
                                        cmdInsert.Append(",").Append(rsrcMap.ContainsKey(sqlReader.GetInt32(col)) ? rsrcMap[sqlReader.GetInt32(col)] : 0);
                                    else if (sqlReader.GetName(col).Equals("taskrsrc_id"))
                                        cmdInsert.Append(",").Append(taskRsrcMap.ContainsKey(sqlReader.GetInt32(col)) ? taskRsrcMap[sqlReader.GetInt32(col)] : 0);
                                    else if (sqlReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(sqlReader.GetValue(col));
                                    else if (sqlReader.GetValue(col) is double || sqlReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(sqlReader.GetDecimal(col), 2));
                                    else if (sqlReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                        cmdInsert.Append(",'").Append(sqlReader.GetValue(col).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            cmdInsert.Append(")");
                            msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                            if (!String.IsNullOrEmpty(msg))
                            {
                                continue;
                            }
                            nRsrc_hr_id++;
                        }
                        sqlReader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            finally
            {
                Common.destroyObject(cmdSrc);
            }
            return msg;
        }

        /* *
         * ref T_taskpred_07.sql 
         * */
        public static string transferTaskPred(int proj_id, int nextProjId, Dictionary<int, int> tasks, object connSrc, string dbType, object connDest, string destDBType)
        {
            // Copies the project's live TASKPRED links. Both ends of each link are rewritten
            // through tasks, so a link is copied only when both its task and its predecessor are
            // mapped; any other link is logged as not found. pred_proj_id is replaced by
            // nextProjId on every copied link. Returns the last insert's result or an exception
            // message.
            string msg = "";
            object cmdSrc = null;
            StringBuilder cmdInsert;
            int nTask_pred_id;

            try
            {
                if (connSrc != null)
                {
                    // The column order lets the mapping see task_id and then pred_task_id; if
                    // either one is unmapped, the link is dropped.
                    cmdInsert = new StringBuilder("SELECT task_pred_id,task_id,pred_task_id,pred_proj_id,pred_type,lag_hr_cnt");
                    cmdInsert.Append(" from TASKPRED WHERE delete_date is null AND proj_id=0").Append(proj_id)
                        .Append(" ORDER BY task_pred_id ");

                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        cmdSrc = new OracleCommand(cmdInsert.ToString(), (OracleConnection)connSrc);
                        OracleDataReader oraReader = ((OracleCommand)cmdSrc).ExecuteReader();
                        while (oraReader.Read())
                        {
                            nTask_pred_id = Common.getNextId("task_pred_id", "TASKPRED", Common.sbDestConn.ToString(), destDBType);
                            cmdInsert = new StringBuilder("INSERT INTO TASKPRED(task_pred_id,proj_id");
                            for (int col = 0; col < oraReader.FieldCount; col++)
                            {
                                if (oraReader.GetValue(col) != DBNull.Value && !oraReader.GetName(col).ToLower().Equals("task_pred_id"))
                                    cmdInsert.Append(",").Append(oraReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nTask_pred_id).Append(",").Append(nextProjId);
                            for (int col = 0; col < oraReader.FieldCount; col++)
                            {
                                if (oraReader.GetValue(col) != DBNull.Value)
                                {
                                    if (oraReader.GetName(col).ToLower().Equals("task_pred_id"))
                                        continue;
                                    else if (oraReader.GetName(col).ToLower().Equals("task_id") || oraReader.GetName(col).ToLower().Equals("pred_task_id"))
                                    {
                                        // Example: a link from task 10 to predecessor 9, with
                                        // tasks holding 10→2010 and 9→2009, becomes task_id 2010
                                        // and pred_task_id 2009. If 9 were missing, the builder
                                        // would be replaced by an empty one.
                                        if (tasks.ContainsKey(oraReader.GetInt32(col)))
                                            cmdInsert.Append(",").Append(tasks[oraReader.GetInt32(col)]);
                                        else
                                        {
                                            cmdInsert = new StringBuilder();
                                            // The Oracle branch keeps the unmapped source task id
                                            // so the log names it. The other branches log the next
                                            // link id instead.
                                            nTask_pred_id = oraReader.GetInt32(col);
                                            break;
                                        }
                                    }
                                    else if (oraReader.GetName(col).ToLower().Equals("pred_proj_id"))
                                        cmdInsert.Append(",").Append(nextProjId);
                                    else if (oraReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(oraReader.GetValue(col));
                                    else if (oraReader.GetValue(col) is double || oraReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(oraReader.GetDecimal(col), 2));
                                    else if (oraReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(oraReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(oraReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                        cmdInsert.Append(",'").Append(oraReader.GetValue(col).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            // An emptied builder fails this length test, so the link is only
                            // logged. Unlike in the assignment copy, the closing parenthesis is
                            // appended only to a statement that will actually run.
                            if (cmdInsert.Length > 10)
                            {
                                cmdInsert.Append(")");
                                msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                                // A failure here is not logged; msg holds its text until a later
                                // row overwrites it.
                                if (!String.IsNullOrEmpty(msg))
                                {
                                    continue;
                                }
                                nTask_pred_id++;
                            }
                            else
                                Common.writeLog("the task id " + nTask_pred_id + " is not found, the relationship not insert into TaskPred ", "addToTaskPred");
                        }
                        oraReader.Close();

                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        // The SQLite branch applies the same mapping. The source pred_proj_id
                        // value is never read, only replaced by nextProjId.
                        cmdSrc = new SQLiteCommand(cmdInsert.ToString(), (SQLiteConnection)connSrc);
                        SQLiteDataReader sqlReader = ((SQLiteCommand)cmdSrc).ExecuteReader();
                        while (sqlReader.Read())
                        {
                            nTask_pred_id = Common.getNextId("task_pred_id", "TASKPRED", Common.sbDestConn.ToString(), destDBType);
                            cmdInsert = new StringBuilder("INSERT INTO TASKPRED(task_pred_id,proj_id");
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value && !sqlReader.GetName(col).ToLower().Equals("task_pred_id"))
                                    cmdInsert.Append(",").Append(sqlReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nTask_pred_id).Append(",").Append(nextProjId);
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value)
                                {
                                    if (sqlReader.GetName(col).ToLower().Equals("task_pred_id"))
                                        continue;
                                    else if (sqlReader.GetName(col).ToLower().Equals("task_id") || sqlReader.GetName(col).ToLower().Equals("pred_task_id"))
                                    {
                                        if (tasks.ContainsKey(sqlReader.GetInt32(col)))
                                            cmdInsert.Append(",").Append(tasks[sqlReader.GetInt32(col)]);
                                        else
                                        {
                                            cmdInsert = new StringBuilder();
                                            break;
                                        }
                                    }
                                    else if (sqlReader.GetName(col).ToLower().Equals("pred_proj_id"))
                                        cmdInsert.Append(",").Append(nextProjId);
                                    else if (sqlReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(sqlReader.GetValue(col));
                                    else if (sqlReader.GetValue(col) is double || sqlReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(sqlReader.GetDecimal(col), 2));
                                    else if (sqlReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                        cmdInsert.Append(",'").Append(sqlReader.GetValue(col).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            if (cmdInsert.Length > 10)
                            {
                                cmdInsert.Append(")");
                                msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                                if (!String.IsNullOrEmpty(msg))
                                {
                                    continue;
                                }
                                nTask_pred_id++;
                            }
                            else
                                Common.writeLog("the task id " + nTask_pred_id + " is not found, the relationship not insert into TaskPred ", "addToTaskPred");
                        }
                        sqlReader.Close();
                    }
                    else
                    {
                        // The SQL Server branch matches task_id, pred_task_id and pred_proj_id by
                        // exact case, so it depends on the reader returning lower-case names.
                        cmdSrc = new SqlCommand(cmdInsert.ToString(), (SqlConnection)connSrc);
                        SqlDataReader sqlReader = ((SqlCommand)cmdSrc).ExecuteReader();
                        while (sqlReader.Read())
                        {
                            nTask_pred_id = Common.getNextId("task_pred_id", "TASKPRED", Common.sbDestConn.ToString(), destDBType);
                            cmdInsert = new StringBuilder("INSERT INTO TASKPRED(task_pred_id,proj_id");
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value && !sqlReader.GetName(col).Equals("task_pred_id"))
                                    cmdInsert.Append(",").Append(sqlReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nTask_pred_id).Append(",").Append(nextProjId);
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value)
                                {
                                    if (sqlReader.GetName(col).Equals("task_pred_id"))
                                        continue;
                                    else if (sqlReader.GetName(col).Equals("task_id") || sqlReader.GetName(col).Equals("pred_task_id"))
                                    {
                                        if (tasks.ContainsKey(sqlReader.GetInt32(col)))
                                            cmdInsert.Append(",").Append(tasks[sqlReader.GetInt32(col)]);
                                        else
                                        {
                                            cmdInsert = new StringBuilder();
                                            break;
                                        }
                                    }
                                    else if (sqlReader.GetName(col).Equals("pred_proj_id"))
                                        cmdInsert.Append(",").Append(nextProjId);
                                    else if (sqlReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(sqlReader.GetValue(col));
                                    else if (sqlReader.GetValue(col) is double || sqlReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(sqlReader.GetDecimal(col), 2));
                                    else if (sqlReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                        cmdInsert.Append(",'").Append(sqlReader.GetValue(col).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            if (cmdInsert.Length > 10)
                            {
                                cmdInsert.Append(")");
                                msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                                if (!String.IsNullOrEmpty(msg))
                                {
                                    continue;
                                }
                                nTask_pred_id++;
                            }
                            else
                                Common.writeLog("the task id " + nTask_pred_id + " is not found, the relationship not insert into TaskPred ", "addToTaskPred");
                        }
                        sqlReader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            finally
            {
                Common.destroyObject(cmdSrc);
            }
            return msg;
        }

        public static string transferTaskMemo(int proj_id, int nextProjId, Dictionary<int, int> tasks, object connSrc, string dbType, object connDest, string destDBType)
        {
            string msg = "";
            object cmdSrc = null;
            StringBuilder cmdInsert;
            int nMemoId;
            int nMemoTypeId;
            // nMemoTypeId_default is set at most once per call. It takes the first destination
            // type key met during a name search and is kept for all later rows.
            int nMemoTypeId_dest = 0;
            int nMemoTypeId_default = 0;
            byte[] memoBlob = new byte[1]; // For cannot null column
            string strMemoType;
            Dictionary<int, string> memoTypesSrc, memoTypesDest;

            try
            {
                if (connSrc != null)
                {
                    // Both maps hold live memo types flagged for tasks, keyed by id with the type
                    // name as the value; memoTypesDest also gains each type this method creates.
                    memoTypesSrc = loadMemoTypes(connSrc, dbType);
                    memoTypesDest = loadMemoTypes(connDest, destDBType);

                    // task_memo is the fourth column (index 3), and the Oracle branch reads the
                    // blob by that index, so the column order here must not change.
                    cmdInsert = new StringBuilder("SELECT memo_id,task_id,memo_type_id,task_memo");
                    cmdInsert.Append(" from TASKMEMO WHERE proj_id=0").Append(proj_id)
                        .Append(" ORDER BY memo_id ");
                    
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        cmdSrc = new OracleCommand(cmdInsert.ToString(), (OracleConnection)connSrc);
                        OracleDataReader oraReader = ((OracleCommand)cmdSrc).ExecuteReader();
                        while (oraReader.Read())
                        {
                            // A memo id and a candidate memo type id are fetched for every row,
                            // even when the row's type already exists; the type id is used only
                            // when a type has to be created.
                            nMemoId = Common.getNextId("memo_id", "TASKMEMO", Common.sbDestConn.ToString(), destDBType);
                            nMemoTypeId = Common.getNextId("memo_type_id", "MEMOTYPE", Common.sbDestConn.ToString(), destDBType);

                            cmdInsert = new StringBuilder("INSERT INTO TASKMEMO(memo_id,proj_id");
                            for (int col = 0; col < oraReader.FieldCount; col++)
                            {
                                if (oraReader.GetValue(col) != DBNull.Value && !oraReader.GetName(col).ToLower().Equals("memo_id"))
                                    cmdInsert.Append(",").Append(oraReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nMemoId).Append(",").Append(nextProjId);
                            for (int col = 0; col < oraReader.FieldCount; col++)
                            {
                                if (oraReader.GetValue(col) != DBNull.Value)
                                {
                                    if (oraReader.GetName(col).ToLower().Equals("memo_id"))
                                        continue;
                                    else if (oraReader.GetName(col).ToLower().Equals("task_id"))
                                        cmdInsert.Append(",").Append(tasks.ContainsKey(oraReader.GetInt32(col)) ? tasks[oraReader.GetInt32(col)] : 1);
                                    else if (oraReader.GetName(col).ToLower().Equals("memo_type_id"))
                                    {
                                        // The type is resolved from source id to source name to
                                        // the first destination id with the same name, using an
                                        // ordinal, case-sensitive compare. Example: source 5 named
                                        // Notes, with destination types 3 General and 8 Notes,
                                        // resolves to 8 and sets the default to 3.
                                        nMemoTypeId_dest = 0;
                                        strMemoType = "";
                                        if (memoTypesSrc.ContainsKey(oraReader.GetInt32(col)))
                                        {
                                            strMemoType = memoTypesSrc[oraReader.GetInt32(col)];
                                            foreach (int memo_type_id in memoTypesDest.Keys)
                                            {
                                                if (nMemoTypeId_default == 0)
                                                    nMemoTypeId_default = memo_type_id;
                                                if (memoTypesDest[memo_type_id].Equals(strMemoType))
                                                {
                                                    nMemoTypeId_dest = memo_type_id;
                                                    break;
                                                }
                                            }
                                        }
                                        // A source type id missing from memoTypesSrc leaves the
                                        // name empty, so no type is created and the default is
                                        // used.
                                        if (nMemoTypeId_dest == 0 && !String.IsNullOrEmpty(strMemoType))
                                        {
                                            // A missing type is created under the fetched id; for
                                            // next id 9 and name Notes, MEMOTYPE 9 is inserted and
                                            // this memo gets 9. Adding it to memoTypesDest lets
                                            // later memos of the same type find it by name instead
                                            // of creating it again.
                                            msg = addMemoTypes(nMemoTypeId, strMemoType, connDest, destDBType);
                                            if (String.IsNullOrEmpty(msg))
                                            { // the srcDB max(memo_type_id) is increase on the destDB
                                                nMemoTypeId_dest = nMemoTypeId;
                                                memoTypesDest.Add(nMemoTypeId, strMemoType);
                                                nMemoTypeId++;
                                            }
                                        }
                                        // If creation failed or no name was known, the memo falls
                                        // back to the default. When no name search has run yet in
                                        // this call, the default is still 0, and 0 is written.
                                        if (nMemoTypeId_dest == 0)
                                            nMemoTypeId_dest = nMemoTypeId_default;

                                        cmdInsert.Append(",").Append(nMemoTypeId_dest);
                                    }
                                    else if (oraReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(oraReader.GetValue(col));
                                    else if (oraReader.GetValue(col) is double || oraReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(oraReader.GetDecimal(col), 2));
                                    else if (oraReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(oraReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(oraReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else if (oraReader.GetName(col).ToLower().Equals("task_memo"))
                                    {
                                        // The blob is read by index 3 whatever col is; with the
                                        // current SELECT that is this same column. The INSERT
                                        // holds only the @task_memo placeholder, and the bytes
                                        // travel separately.
                                        memoBlob = oraReader.GetValue(3) != DBNull.Value ? oraReader.GetOracleBlob(3).Value : new byte[1]; // For cannot null column
                                        cmdInsert.Append(",@task_memo");
                                    }
                                    else
                                    {
                                        cmdInsert.Append(",").Append(Common.addEscape(oraReader.GetString(col), destDBType));
                                    }
                                }
                            }
                            cmdInsert.Append(")");
                            // createObject receives the parameter name, a null and the bytes. Its
                            // result overwrites msg without a check, so a failed memo is reported
                            // only if it is the last row.
                            msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType, "@task_memo", null, memoBlob);
                            nMemoId++;
                        }
                        oraReader.Close();
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        // In the SQLite branch the memo comes back as text, and the task_memo test
                        // sits before the DateTime test.
                        cmdSrc = new SQLiteCommand(cmdInsert.ToString(), (SQLiteConnection)connSrc);
                        SQLiteDataReader sqlReader = ((SQLiteCommand)cmdSrc).ExecuteReader();
                        while (sqlReader.Read())
                        {
                            nMemoId = Common.getNextId("memo_id", "TASKMEMO", Common.sbDestConn.ToString(), destDBType);
                            nMemoTypeId = Common.getNextId("memo_type_id", "MEMOTYPE", Common.sbDestConn.ToString(), destDBType);

                            cmdInsert = new StringBuilder("INSERT INTO TASKMEMO(memo_id,proj_id");
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value && !sqlReader.GetName(col).ToLower().Equals("memo_id"))
                                    cmdInsert.Append(",").Append(sqlReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nMemoId).Append(",").Append(nextProjId);
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value)
                                {
                                    if (sqlReader.GetName(col).ToLower().Equals("memo_id"))
                                        continue;
                                    else if (sqlReader.GetName(col).ToLower().Equals("task_id"))
                                        cmdInsert.Append(",").Append(tasks.ContainsKey(sqlReader.GetInt32(col)) ? tasks[sqlReader.GetInt32(col)] : 1);
                                    else if (sqlReader.GetName(col).ToLower().Equals("memo_type_id"))
                                    {
                                        nMemoTypeId_dest = 0;
                                        strMemoType = "";
                                        if (memoTypesSrc.ContainsKey(sqlReader.GetInt32(col)))
                                        {
                                            strMemoType = memoTypesSrc[sqlReader.GetInt32(col)];
                                            foreach (int memo_type_id in memoTypesDest.Keys)
                                            {
                                                if (nMemoTypeId_default == 0)
                                                    nMemoTypeId_default = memo_type_id; 
                                                if (memoTypesDest[memo_type_id].Equals(strMemoType))
                                                {
                                                    nMemoTypeId_dest = memo_type_id;
                                                    break;
                                                }
                                            }
                                        }
                                        if (nMemoTypeId_dest == 0 && !String.IsNullOrEmpty(strMemoType))
                                        {
                                            msg = addMemoTypes(nMemoTypeId, strMemoType, connDest, destDBType);
                                            if (String.IsNullOrEmpty(msg))
                                            { // the srcDB max(memo_type_id) is increase on the destDB
                                                nMemoTypeId_dest = nMemoTypeId;
                                                memoTypesDest.Add(nMemoTypeId, strMemoType);
                                                nMemoTypeId++;
                                            }
                                        }
                                        if (nMemoTypeId_dest == 0)
                                            nMemoTypeId_dest = nMemoTypeId_default;
                                        cmdInsert.Append(",").Append(nMemoTypeId_dest);
                                    }
                                    else if (sqlReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(sqlReader.GetValue(col));
                                    else if (sqlReader.GetValue(col) is double || sqlReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(sqlReader.GetDecimal(col), 2));
                                    else if (sqlReader.GetName(col).ToLower().Equals("task_memo"))
                                    {
                                        // In this branch the memo arrives as text and is turned
                                        // into bytes with UTF-8 encoding, which createObject reads
                                        // back, so "café" is stored as "café".
                                        UTF8Encoding encoding = new UTF8Encoding();
                                        memoBlob = sqlReader.GetValue(col) != DBNull.Value ? encoding.GetBytes(sqlReader.GetString(col)) : new byte[1]; // For cannot null column
                                        cmdInsert.Append(",@task_memo");
                                    }
                                    else if (sqlReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                    {
                                        // Other text values are quoted here with doubled
                                        // apostrophes, whereas the Oracle and SQL Server branches
                                        // pass them through Common.addEscape.
                                        cmdInsert.Append(",'").Append(sqlReader.GetString(col).Replace("'", "''")).Append("'");
                                    }
                                }
                            }
                            cmdInsert.Append(")");
                            msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType, "@task_memo", null, memoBlob);
                            nMemoId++;
                        }
                        sqlReader.Close();
                    }
                    else
                    {
                        // The SQL Server branch matches memo_id, task_id and memo_type_id by exact
                        // case, but lowers the name for task_memo.
                        cmdSrc = new SqlCommand(cmdInsert.ToString(), (SqlConnection)connSrc);
                        SqlDataReader sqlReader = ((SqlCommand)cmdSrc).ExecuteReader();
                        while (sqlReader.Read())
                        {
                            nMemoId = Common.getNextId("memo_id", "TASKMEMO", Common.sbDestConn.ToString(), destDBType);
                            nMemoTypeId = Common.getNextId("memo_type_id", "MEMOTYPE", Common.sbDestConn.ToString(), destDBType);

                            cmdInsert = new StringBuilder("INSERT INTO TASKMEMO(memo_id,proj_id");
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value && !sqlReader.GetName(col).Equals("memo_id"))
                                    cmdInsert.Append(",").Append(sqlReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nMemoId).Append(",").Append(nextProjId);
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value)
                                {
                                    if (sqlReader.GetName(col).Equals("memo_id"))
                                        continue;
                                    else if (sqlReader.GetName(col).Equals("task_id"))
                                        cmdInsert.Append(",").Append(tasks.ContainsKey(sqlReader.GetInt32(col)) ? tasks[sqlReader.GetInt32(col)] : 1);
                                    else if (sqlReader.GetName(col).Equals("memo_type_id"))
                                    {
                                        nMemoTypeId_dest = 0;
                                        strMemoType = "";
                                        if (memoTypesSrc.ContainsKey(sqlReader.GetInt32(col)))
                                        {
                                            strMemoType = memoTypesSrc[sqlReader.GetInt32(col)];
                                            foreach (int memo_type_id in memoTypesDest.Keys)
                                            {
                                                if (nMemoTypeId_default == 0)
                                                    nMemoTypeId_default = memo_type_id;
                                                if (memoTypesDest[memo_type_id].Equals(strMemoType))
                                                {
                                                    nMemoTypeId_dest = memo_type_id;
                                                    break;
                                                }
                                            }
                                        }
                                        if (nMemoTypeId_dest == 0 && !String.IsNullOrEmpty(strMemoType))
                                        {
                                            msg = addMemoTypes(nMemoTypeId, strMemoType, connDest, destDBType);
                                            if (String.IsNullOrEmpty(msg))
                                            { // the srcDB max(memo_type_id) is increase on the destDB
                                                nMemoTypeId_dest = nMemoTypeId;
                                                memoTypesDest.Add(nMemoTypeId, strMemoType);
                                                nMemoTypeId++;
                                            }
                                        }
                                        if (nMemoTypeId_dest == 0)
                                            nMemoTypeId_dest = nMemoTypeId_default;

                                        cmdInsert.Append(",").Append(nMemoTypeId_dest);
                                    }
                                    else if (sqlReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(sqlReader.GetValue(col));
                                    else if (sqlReader.GetValue(col) is double || sqlReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(sqlReader.GetDecimal(col), 2));
                                    else if (sqlReader.GetName(col).ToLower().Equals("task_memo"))
                                    {
                                        // As in the SQLite branch, the memo is sent as UTF-8
                                        // bytes: "ab" becomes 2 bytes, and the single character
                                        // "é" also becomes 2.
                                        UTF8Encoding encoding = new UTF8Encoding();
                                        memoBlob = sqlReader.GetValue(col) != DBNull.Value ? encoding.GetBytes(sqlReader.GetString(col)) : new byte[1]; // For cannot null column
                                        cmdInsert.Append(",@task_memo");
                                    }
                                    else if (sqlReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                    {
                                        // Remaining text values go through Common.addEscape for
                                        // the destination type.
                                        cmdInsert.Append(",").Append(Common.addEscape(sqlReader.GetString(col), destDBType));
                                    }
                                }
                            }
                            cmdInsert.Append(")");
                            msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType, "@task_memo", null, memoBlob);
                            nMemoId++;
                        }
                        sqlReader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            finally
            {
                Common.destroyObject(cmdSrc);
            }
            return msg;
        }

        /// <summary>
        /// Copies the project's live TASKACTV rows, which attach an activity code to a task. Code
        /// types and codes are copied first through ActvCode, which return source-to-destination id
        /// maps. Each row's task is mapped through tasks and falls back to 1. A row is skipped when
        /// its destination task and code type pair is already present on the destination or was
        /// added earlier in this call.
        /// </summary>
        public static string transferTaskActv(int proj_id, int nextProjId, Dictionary<int, int> tasks, object connSrc, string dbType, object connDest, string destDBType)
        {
            string hashKey;
            string msg = "";
            object cmdSrc = null;
            StringBuilder cmdInsert = null;
            int nTask_id = 0;
            int nActv_code_type_id = 0;
            int nActv_code_type_id_dest = 0;
            int nActv_code_id_dest = 0;
            List<string> taskActvSet;
            Dictionary<int, int> actvTypesIdMap, actvCodesIdMap;

            try
            {
                if (connSrc != null)
                {
                    // The static projIdMap is passed through here, together with the source and
                    // new project ids.
                    actvTypesIdMap = ActvCode.addActvTypesFromSrcToDest(proj_id, nextProjId, projIdMap, connSrc, dbType, connDest, destDBType);
                    actvCodesIdMap = ActvCode.addActvCodesFromSrcToDest(actvTypesIdMap, connSrc, dbType, connDest, destDBType);
                    // The dedupe list covers the whole destination table, not only nextProjId,
                    // because loadTaskActv does not filter by project.
                    taskActvSet = loadTaskActv(connDest, destDBType); // prevent dup key

                    // Each fallback is the first value its map enumerates, or 0 when the map is
                    // empty.
                    if (actvTypesIdMap.Count > 0)
                    {
                        foreach (int nSrc in actvTypesIdMap.Values)
                        {
                            nActv_code_type_id_dest = nSrc;
                            break;
                        }
                    }

                    if (actvCodesIdMap.Count > 0)
                    {
                        foreach (int nSrc in actvCodesIdMap.Values)
                        {
                            nActv_code_id_dest = nSrc;
                            break;
                        }
                    }

                    // The columns are task_id, actv_code_id and actv_code_type_id. proj_id is not
                    // selected because nextProjId takes its place. Sorting by code id sets the
                    // order in which duplicates are met: the first row for a task and type wins.
                    cmdInsert = new StringBuilder("SELECT task_id,actv_code_id,actv_code_type_id from TASKACTV WHERE delete_date is null AND proj_id=0")
                        .Append(proj_id)
                        .Append(" ORDER BY actv_code_id ");
                    
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        cmdSrc = new OracleCommand(cmdInsert.ToString(), (OracleConnection)connSrc);
                        OracleDataReader oraReader = ((OracleCommand)cmdSrc).ExecuteReader();
                        while (oraReader.Read())
                        {
                            // No id column is generated here; the INSERT lists proj_id plus
                            // whichever of the three selected columns are non-null.
                            cmdInsert = new StringBuilder("INSERT INTO TASKACTV(proj_id");
                            for (int col = 0; col < oraReader.FieldCount; col++)
                            {
                                if (oraReader.GetValue(col) != DBNull.Value)
                                    cmdInsert.Append(",").Append(oraReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nextProjId);
                            for (int col = 0; col < oraReader.FieldCount; col++)
                            {
                                if (oraReader.GetValue(col) != DBNull.Value)
                                {
                                    if (oraReader.GetName(col).ToLower().Equals("task_id"))
                                    {
                                        // An unmapped task is written as 1, and nTask_id keeps the
                                        // value actually written, so the dedupe key matches the
                                        // inserted row.
                                        nTask_id = oraReader.GetInt32(col);
                                        nTask_id = tasks.ContainsKey(nTask_id) ? tasks[nTask_id] : 1; // mapping task_id
                                        cmdInsert.Append(",").Append(nTask_id);
                                    }
                                    else if (oraReader.GetName(col).ToLower().Equals("actv_code_id"))
                                        cmdInsert.Append(",").Append(actvCodesIdMap.ContainsKey(oraReader.GetInt32(col)) ? actvCodesIdMap[oraReader.GetInt32(col)] : nActv_code_id_dest);
                                    else if (oraReader.GetName(col).ToLower().Equals("actv_code_type_id"))
                                    {
                                        // Example: source type 14 mapped to 52, on a task mapped
                                        // to 2010, gives the key "2010-52".
                                        nActv_code_type_id = oraReader.GetInt32(col);
                                        nActv_code_type_id = actvTypesIdMap.ContainsKey(nActv_code_type_id) ? actvTypesIdMap[nActv_code_type_id] : nActv_code_type_id_dest;
                                        cmdInsert.Append(",").Append(nActv_code_type_id);
                                    }
                                    else if (oraReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(oraReader.GetValue(col));
                                    else if (oraReader.GetValue(col) is double || oraReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(oraReader.GetDecimal(col), 2));
                                    else if (oraReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(oraReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(oraReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                        cmdInsert.Append(",'").Append(oraReader.GetString(col).Replace("'", "''")).Append("'");
                                }
                            }
                            cmdInsert.Append(")");
                            hashKey = nTask_id + "-" + nActv_code_type_id; // prevent dup key
                            // A pair already in the list is skipped without a log entry. After a
                            // successful insert the key is added only when both ids are positive.
                            // A failure is logged under the name transferTastActv and its key is
                            // not added, so a later row with the same pair tries again.
                            if (!taskActvSet.Contains(hashKey))
                            {
                                msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                                if (!String.IsNullOrEmpty(msg))
                                    Common.writeLog(msg, "transferTastActv");
                                else if (nTask_id > 0 && nActv_code_type_id > 0)
                                { // prevent dup key
                                    taskActvSet.Add(hashKey);
                                }
                            }
                        }
                        oraReader.Close();

                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        cmdSrc = new SQLiteCommand(cmdInsert.ToString(), (SQLiteConnection)connSrc);
                        SQLiteDataReader sqlReader = ((SQLiteCommand)cmdSrc).ExecuteReader();
                        while (sqlReader.Read())
                        {
                            cmdInsert = new StringBuilder("INSERT INTO TASKACTV(proj_id");
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value)
                                    cmdInsert.Append(",").Append(sqlReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nextProjId);
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value)
                                {
                                    if (sqlReader.GetName(col).ToLower().Equals("task_id"))
                                    {
                                        nTask_id = sqlReader.GetInt32(col);
                                        nTask_id = tasks.ContainsKey(nTask_id) ? tasks[nTask_id] : 1; // mapping task_id
                                        cmdInsert.Append(",").Append(nTask_id);
                                    }
                                    else if (sqlReader.GetName(col).ToLower().Equals("actv_code_id"))
                                        cmdInsert.Append(",").Append(actvCodesIdMap.ContainsKey(sqlReader.GetInt32(col)) ? actvCodesIdMap[sqlReader.GetInt32(col)] : nActv_code_id_dest);
                                    else if (sqlReader.GetName(col).ToLower().Equals("actv_code_type_id"))
                                    {
                                        nActv_code_type_id = sqlReader.GetInt32(col);
                                        nActv_code_type_id = actvTypesIdMap.ContainsKey(nActv_code_type_id) ? actvTypesIdMap[nActv_code_type_id] : nActv_code_type_id_dest;
                                        cmdInsert.Append(",").Append(nActv_code_type_id);
                                    }
                                    else if (sqlReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(sqlReader.GetValue(col));
                                    else if (sqlReader.GetValue(col) is double || sqlReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(sqlReader.GetDecimal(col), 2));
                                    else if (sqlReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                        cmdInsert.Append(",'").Append(sqlReader.GetString(col).Replace("'", "''")).Append("'");
                                }
                            }
                            cmdInsert.Append(")");
                            hashKey = nTask_id + "-" + nActv_code_type_id; // prevent dup key
                            if (!taskActvSet.Contains(hashKey))
                            {
                                msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                                if (!String.IsNullOrEmpty(msg))
                                    Common.writeLog(msg, "transferTastActv");
                                else if (nTask_id > 0 && nActv_code_type_id > 0)
                                { // prevent dup key
                                    taskActvSet.Add(hashKey);
                                }
                            }
                        }
                        sqlReader.Close();
                    }
                    else
                    {
                        // The SQL Server branch matches the three mapped column names by exact
                        // case.
                        cmdSrc = new SqlCommand(cmdInsert.ToString(), (SqlConnection)connSrc);
                        SqlDataReader sqlReader = ((SqlCommand)cmdSrc).ExecuteReader();
                        while (sqlReader.Read())
                        {
                            cmdInsert = new StringBuilder("INSERT INTO TASKACTV(proj_id");
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value)
                                    cmdInsert.Append(",").Append(sqlReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nextProjId);
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value)
                                {
                                    if (sqlReader.GetName(col).Equals("task_id"))
                                    {
                                        nTask_id = sqlReader.GetInt32(col);
                                        nTask_id = tasks.ContainsKey(nTask_id) ? tasks[nTask_id] : 1; // mapping task_id
                                        cmdInsert.Append(",").Append(nTask_id);
                                    }
                                    else if (sqlReader.GetName(col).Equals("actv_code_id"))
                                        cmdInsert.Append(",").Append(actvCodesIdMap.ContainsKey(sqlReader.GetInt32(col)) ? actvCodesIdMap[sqlReader.GetInt32(col)] : nActv_code_id_dest);
                                    else if (sqlReader.GetName(col).Equals("actv_code_type_id"))
                                    {
                                        nActv_code_type_id = sqlReader.GetInt32(col);
                                        nActv_code_type_id = actvTypesIdMap.ContainsKey(nActv_code_type_id) ? actvTypesIdMap[nActv_code_type_id] : nActv_code_type_id_dest;
                                        cmdInsert.Append(",").Append(nActv_code_type_id);
                                    }
                                    else if (sqlReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(sqlReader.GetValue(col) == null ? 0 : sqlReader.GetValue(col));
                                    else if (sqlReader.GetValue(col) is double || sqlReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(sqlReader.GetValue(col) == null ? 0 : Math.Round(sqlReader.GetDecimal(col), 2));
                                    else if (sqlReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                        cmdInsert.Append(",'").Append(sqlReader.GetValue(col) == null ? "" : sqlReader.GetString(col).Replace("'", "''")).Append("'");
                                }
                            }
                            cmdInsert.Append(")");
                            hashKey = nTask_id + "-" + nActv_code_type_id; // prevent dup key
                            if (!taskActvSet.Contains(hashKey))
                            {
                                msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                                if (!String.IsNullOrEmpty(msg))
                                    Common.writeLog(msg, "transferTastActv");
                                else if (nTask_id > 0 && nActv_code_type_id > 0)
                                { // prevent dup key
                                    taskActvSet.Add(hashKey);
                                }
                            }
                        }
                        sqlReader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // The message ends with the last SQL text built. That is the INSERT being built
                // when the failure happened inside the row loop, the SELECT if it happened when
                // the query was opened, and empty if it happened before the SELECT was built.
                msg = ex.Message + ", sql: " + (cmdInsert == null ? "" : cmdInsert.ToString());
            }
            finally
            {
                Common.destroyObject(cmdSrc);
                actvCodesIdMap = null;
                actvTypesIdMap = null;
            }
            return msg;
        }

        /// <summary>
        /// Copies the project's live UDFVALUE rows. Each value belongs to a UDF type and points
        /// through fk_id at a project, WBS element, task, resource or assignment. Types and codes
        /// are copied first, the source types give the table each type belongs to, and fk_id is
        /// then mapped through that table's map. Rows whose fk_id cannot be mapped, or whose
        /// destination type and object pair already exists, are skipped silently. Returns the last
        /// insert's result or an exception message.
        /// </summary>
        public static string transferUDFValue(int proj_id, int nextProjId, Hashtable wbsMap, Dictionary<int, int> rsrcMap, Dictionary<int, int> tasks, Dictionary<int, int> taskRsrc, object connSrc, string dbType, object connDest, string destDBType, string sbConnSrc, string sbConnDest)
        {
            string uniqueKey;
            string msg = "";
            object cmdSrc = null;
            StringBuilder cmdInsert;
            Dictionary<int, int> udfTypesIdMap;
            Dictionary<int, int> udfCodesIdMap;
            Dictionary<int, string> udfTypesSrc;
            string strTable;

            List<string> udfValueSet;
            // nUdf_type_id and nUdf_code_id_dest are the fallbacks, taken from the first value
            // each map enumerates. nFk_id_dest and nUdf_type_id_dest are rebuilt for every row.
            int nFk_id, nFk_id_dest = 0, nUdf_type_id = 0, nUdf_type_id_dest = 0, nUdf_code_id_dest = 0;
            int nMajorSrc = 0;
            int nMajorDST = 0;
            try
            {
                if (connSrc != null)
                {
                    udfTypesIdMap = UDF.addUDFTypesFromSrcToDest(connSrc, dbType, connDest, destDBType);
                    udfCodesIdMap = UDF.addUDFCodesFromSrcToDest(udfTypesIdMap, connSrc, dbType, connDest, destDBType);
                    // The source type's table_name tells which table fk_id points into.
                    udfTypesSrc = UDF.loadUDFTypes("", connSrc, dbType);
                    // Rows are checked against keys of the form destType-destFk, so the entries
                    // returned by loadUDFValue must use that same form.
                    udfValueSet = UDF.loadUDFValue(connDest, destDBType); // prevent dup key
                    if (udfTypesIdMap.Count > 0)
                    {
                        foreach (int nSrc in udfTypesIdMap.Values)
                        {
                            nUdf_type_id = nSrc;
                            break;
                        }
                    }

                    if (udfCodesIdMap.Count > 0)
                    {
                        foreach (int nSrc in udfCodesIdMap.Values)
                        {
                            nUdf_code_id_dest = nSrc;
                            break;
                        }
                    }
                    // table_name is selected only when both databases report a major version of at
                    // least 700 and neither is SQLite; otherwise the destination row gets no
                    // table_name column.
                    nMajorSrc = Common.getDBversion(sbConnSrc, dbType);
                    nMajorDST = Common.getDBversion(sbConnDest, destDBType);
                    if (nMajorSrc >= 700 && nMajorDST >= 700 && !dbType.ToLower().Equals("sqlite") && !destDBType.ToLower().Equals("sqlite"))
                        cmdInsert = new StringBuilder("SELECT udf_type_id,fk_id,udf_date,udf_number,udf_text,udf_code_id,table_name from UDFVALUE WHERE delete_date is null AND proj_id=0").Append(proj_id)
                            .Append(" ORDER BY udf_type_id ");
                    else
                        cmdInsert = new StringBuilder("SELECT udf_type_id,fk_id,udf_date,udf_number,udf_text,udf_code_id from UDFVALUE WHERE delete_date is null AND proj_id=0").Append(proj_id)
                            .Append(" ORDER BY udf_type_id ");

                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        cmdSrc = new OracleCommand(cmdInsert.ToString(), (OracleConnection)connSrc);
                        OracleDataReader oraReader = ((OracleCommand)cmdSrc).ExecuteReader();
                        while (oraReader.Read())
                        {
                            cmdInsert = new StringBuilder("INSERT INTO UDFVALUE(proj_id");
                            // Both ids are reset for every row, so a row that stops early keeps fk
                            // 0 and is skipped by the check after the loop.
                            nFk_id_dest = nUdf_type_id_dest = 0;
                            for (int col = 0; col < oraReader.FieldCount; col++)
                            {
                                if (oraReader.GetValue(col) != DBNull.Value)
                                    cmdInsert.Append(",").Append(oraReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nextProjId);
                            for (int col = 0; col < oraReader.FieldCount; col++)
                            {
                                // The whole else-if chain hangs off this null test, which has no
                                // braces; a null column produces nothing.
                                if (oraReader.GetValue(col) != DBNull.Value)
                                    if (oraReader.GetName(col).ToLower().Equals("udf_type_id"))
                                    {
                                        // An unmapped type falls back to the first mapped type id.
                                        // The destination type written here forms the first half
                                        // of the dedupe key.
                                        nUdf_type_id_dest = udfTypesIdMap.ContainsKey(oraReader.GetInt32(col)) ? udfTypesIdMap[oraReader.GetInt32(col)] : nUdf_type_id;
                                        cmdInsert.Append(",").Append(nUdf_type_id_dest);
                                    }
                                    else if (oraReader.GetName(col).ToLower().Equals("fk_id"))
                                    {
                                        // Each branch below needs both that the map holds the id
                                        // and that the type's table matches. A number found in
                                        // tasks but belonging to a RSRC type is therefore not
                                        // taken for a task.
                                        nFk_id = oraReader.GetInt32(col);
                                        // The table is looked up with the source type id from
                                        // column 0, not the mapped one, so udf_type_id must stay
                                        // first in the SELECT. The text before the first "|" is
                                        // the table name, so a value like "TASK|x" gives TASK. A
                                        // type missing from udfTypesSrc gives an empty table, and
                                        // the row is skipped.
                                        strTable = udfTypesSrc.ContainsKey(oraReader.GetInt32(0)) ? udfTypesSrc[oraReader.GetInt32(0)].Split('|')[0] : "";
                                        // fk_id is resolved in the map of the table the value's
                                        // type belongs to (project, WBS, task, resource or
                                        // assignment), since ids of different tables overlap.
                                        if (nFk_id == proj_id && strTable.Equals("PROJECT"))
                                        { // StaticDB Type 0
                                            // A PROJECT value is copied only when fk_id equals
                                            // proj_id itself, and it then points at nextProjId.
                                            nFk_id_dest = nextProjId;
                                        }
                                        else if (wbsMap.ContainsKey(oraReader.GetValue(col)) && strTable.Equals("PROJWBS"))
                                        { // StaticDB Type 1
                                            // The WBS lookup uses the boxed reader value as the
                                            // Hashtable key, and Convert.ToInt32 turns the stored
                                            // object into an int.
                                            nFk_id_dest = Convert.ToInt32(wbsMap[oraReader.GetValue(col)]);
                                        }
                                        else if (tasks.ContainsKey(nFk_id) && strTable.Equals("TASK"))
                                        { // StaticDB Type 2
                                            nFk_id_dest = tasks[nFk_id];
                                        }
                                        else if (rsrcMap.ContainsKey(nFk_id) && strTable.Equals("RSRC"))
                                        { // StaticDB Type 3
                                            nFk_id_dest = rsrcMap[nFk_id];
                                        }
                                        else if (taskRsrc.ContainsKey(nFk_id) && strTable.Equals("TASKRSRC"))
                                        { // StaticDB Type 4
                                            nFk_id_dest = taskRsrc[nFk_id];
                                        }
                                        else
                                        { // not found 
                                            // break leaves the column loop at fk_id with fk 0, so
                                            // no later values are appended and the check below
                                            // skips the whole row.
                                            nFk_id_dest = 0;
                                            break;
                                        }
                                        cmdInsert.Append(",").Append(nFk_id_dest);
                                    }
                                    else if (oraReader.GetName(col).ToLower().Equals("udf_code_id"))
                                        cmdInsert.Append(",").Append(udfCodesIdMap.ContainsKey(oraReader.GetInt32(col)) ? udfCodesIdMap[oraReader.GetInt32(col)] : nUdf_code_id_dest);
                                    else if (oraReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(oraReader.GetValue(col));
                                    else if (oraReader.GetValue(col) is double || oraReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(oraReader.GetDecimal(col), 2));
                                    else if (oraReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(oraReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(oraReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                        cmdInsert.Append(",").Append(Common.addEscape(oraReader.GetString(col), destDBType));
                            }
                            // Example: destination type 55 and fk 9012 give the key "55-9012".
                            uniqueKey = nUdf_type_id_dest + "-" + nFk_id_dest;
                            // The closing parenthesis is appended only to rows that will run. The
                            // key is added whether or not the insert succeeded, so a later row
                            // with the same pair is not tried.
                            if (nFk_id_dest > 0 && !udfValueSet.Contains(uniqueKey))
                            {
                                cmdInsert.Append(")");
                                msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                                udfValueSet.Add(uniqueKey);
                            }
                        }
                        oraReader.Close();

                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        cmdInsert = cmdInsert.Replace(",table_name", "");
                        cmdSrc = new SQLiteCommand(cmdInsert.ToString(), (SQLiteConnection)connSrc);
                        SQLiteDataReader sqlReader = ((SQLiteCommand)cmdSrc).ExecuteReader();
                        while (sqlReader.Read())
                        {
                            cmdInsert = new StringBuilder("INSERT INTO UDFVALUE(proj_id");
                            nFk_id_dest = nUdf_type_id_dest = 0;
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value)
                                    cmdInsert.Append(",").Append(sqlReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nextProjId);
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value)
                                    if (sqlReader.GetName(col).ToLower().Equals("udf_type_id"))
                                    {
                                        nUdf_type_id_dest = udfTypesIdMap.ContainsKey(sqlReader.GetInt32(col)) ? udfTypesIdMap[sqlReader.GetInt32(col)] : nUdf_type_id;
                                        cmdInsert.Append(",").Append(nUdf_type_id_dest);
                                    }
                                    else if (sqlReader.GetName(col).ToLower().Equals("fk_id"))
                                    {
                                        nFk_id = sqlReader.GetInt32(col);
                                        // The same table test as in the Oracle branch; the source
                                        // type id is read from column 0 as an Int32.
                                        strTable = udfTypesSrc.ContainsKey(sqlReader.GetInt32(0)) ? udfTypesSrc[sqlReader.GetInt32(0)].Split('|')[0] : "";
                                        if (nFk_id == proj_id && strTable.Equals("PROJECT"))
                                        { // StaticDB Type 0
                                            nFk_id_dest = nextProjId;
                                        }
                                        else if (wbsMap.ContainsKey(sqlReader.GetValue(col)) && strTable.Equals("PROJWBS"))
                                        { // StaticDB Type 1
                                            nFk_id_dest = Convert.ToInt32(wbsMap[sqlReader.GetValue(col)]);
                                        }
                                        else if (tasks.ContainsKey(nFk_id) && strTable.Equals("TASK"))
                                        { // StaticDB Type 2
                                            nFk_id_dest = tasks[nFk_id];
                                        }
                                        else if (rsrcMap.ContainsKey(nFk_id) && strTable.Equals("RSRC"))
                                        { // StaticDB Type 3
                                            nFk_id_dest = rsrcMap[nFk_id];
                                        }
                                        else if (taskRsrc.ContainsKey(nFk_id) && strTable.Equals("TASKRSRC"))
                                        { // StaticDB Type 4
                                            nFk_id_dest = taskRsrc[nFk_id];
                                        }
                                        else
                                        { // not found 
                                            nFk_id_dest = 0;
                                            break;
                                        }
                                        cmdInsert.Append(",").Append(nFk_id_dest);
                                    }
                                    else if (sqlReader.GetName(col).ToLower().Equals("udf_code_id"))
                                        cmdInsert.Append(",").Append(udfCodesIdMap.ContainsKey(sqlReader.GetInt32(col)) ? udfCodesIdMap[sqlReader.GetInt32(col)] : nUdf_code_id_dest);
                                    else if (sqlReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(sqlReader.GetValue(col));
                                    else if (sqlReader.GetValue(col) is double || sqlReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(sqlReader.GetDecimal(col), 2));
                                    else if (sqlReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                        cmdInsert.Append(",").Append(Common.addEscape(sqlReader.GetString(col), destDBType));
                            }
                            uniqueKey = nUdf_type_id_dest + "-" + nFk_id_dest;
                            if (nFk_id_dest > 0 && !udfValueSet.Contains(uniqueKey))
                            {
                                cmdInsert.Append(")");
                                msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                                udfValueSet.Add(uniqueKey);
                            }
                        }
                        sqlReader.Close();
                    }
                    else
                    {
                        cmdSrc = new SqlCommand(cmdInsert.ToString(), (SqlConnection)connSrc);
                        SqlDataReader sqlReader = ((SqlCommand)cmdSrc).ExecuteReader();
                        while (sqlReader.Read())
                        {
                            cmdInsert = new StringBuilder("INSERT INTO UDFVALUE(proj_id");
                            nFk_id_dest = nUdf_type_id_dest = 0;
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                if (sqlReader.GetValue(col) != DBNull.Value)
                                    cmdInsert.Append(",").Append(sqlReader.GetName(col));
                            }
                            cmdInsert.Append(") VALUES(").Append(nextProjId);
                            for (int col = 0; col < sqlReader.FieldCount; col++)
                            {
                                // The SQL Server branch matches udf_type_id, fk_id and udf_code_id
                                // by exact case, so those names must come back in lower case for
                                // mapping to happen.
                                if (sqlReader.GetValue(col) != DBNull.Value)
                                    if (sqlReader.GetName(col).Equals("udf_type_id"))
                                    {
                                        nUdf_type_id_dest = udfTypesIdMap.ContainsKey(sqlReader.GetInt32(col)) ? udfTypesIdMap[sqlReader.GetInt32(col)] : nUdf_type_id;
                                        cmdInsert.Append(",").Append(nUdf_type_id_dest);
                                    }
                                    else if (sqlReader.GetName(col).Equals("fk_id"))
                                    {
                                        nFk_id = sqlReader.GetInt32(col);
                                        strTable = udfTypesSrc.ContainsKey(sqlReader.GetInt32(0)) ? udfTypesSrc[sqlReader.GetInt32(0)].Split('|')[0] : "";
                                        if (nFk_id == proj_id && strTable.Equals("PROJECT"))
                                        { // StaticDB Type 0
                                            nFk_id_dest = nextProjId;
                                        }
                                        else if (wbsMap.ContainsKey(sqlReader.GetValue(col)) && strTable.Equals("PROJWBS"))
                                        { // StaticDB Type 1
                                            nFk_id_dest = Convert.ToInt32(wbsMap[sqlReader.GetValue(col)]);
                                        }
                                        else if (tasks.ContainsKey(nFk_id) && strTable.Equals("TASK"))
                                        { // StaticDB Type 2
                                            nFk_id_dest = tasks[nFk_id];
                                        }
                                        else if (rsrcMap.ContainsKey(nFk_id) && strTable.Equals("RSRC"))
                                        { // StaticDB Type 3
                                            nFk_id_dest = rsrcMap[nFk_id];
                                        }
                                        else if (taskRsrc.ContainsKey(nFk_id) && strTable.Equals("TASKRSRC"))
                                        { // StaticDB Type 4
                                            nFk_id_dest = taskRsrc[nFk_id];
                                        }
                                        else
                                        { // not found 
                                            nFk_id_dest = 0;
                                            break;
                                        }
                                        cmdInsert.Append(",").Append(nFk_id_dest);
                                    }
                                    else if (sqlReader.GetName(col).Equals("udf_code_id"))
                                        cmdInsert.Append(",").Append(udfCodesIdMap.ContainsKey(sqlReader.GetInt32(col)) ? udfCodesIdMap[sqlReader.GetInt32(col)] : nUdf_code_id_dest);
                                    else if (sqlReader.GetValue(col) is int)
                                        cmdInsert.Append(",").Append(sqlReader.GetValue(col));
                                    else if (sqlReader.GetValue(col) is double || sqlReader.GetValue(col) is decimal)
                                        cmdInsert.Append(",").Append(Math.Round(sqlReader.GetDecimal(col), 2));
                                    else if (sqlReader.GetValue(col) is System.DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            cmdInsert.Append(",TO_DATE('").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            cmdInsert.Append(",'").Append(sqlReader.GetDateTime(col).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                        cmdInsert.Append(",").Append(Common.addEscape(sqlReader.GetString(col), destDBType));
                            }
                            uniqueKey = nUdf_type_id_dest + "-" + nFk_id_dest;
                            if (nFk_id_dest > 0 && !udfValueSet.Contains(uniqueKey))
                            {
                                cmdInsert.Append(")");
                                msg = Common.createObject(cmdInsert.ToString(), connDest, destDBType);
                                udfValueSet.Add(uniqueKey);
                            }
                        }
                        sqlReader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            finally
            {
                Common.destroyObject(cmdSrc);
                udfCodesIdMap = null;
                udfTypesIdMap = null;
            }
            return msg;
        }

        /// <summary>
        /// Returns id to name for the live memo types flagged for tasks on the given connection.
        /// Rows with a null name are left out, and Dictionary.Add throws if an id comes back twice.
        /// Exceptions are not caught here, so in transferTaskMemo they land in that method's catch.
        /// </summary>
        public static Dictionary<int, string> loadMemoTypes(object conn, string dbType)
        {
            Dictionary<int, string> memoTypeSet = new Dictionary<int, string>();
            object cmdSrc = null;
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                cmdSrc = new OracleCommand("SELECT memo_type_id,memo_type from MEMOTYPE WHERE delete_date is null AND task_flag='Y' ", (OracleConnection)conn);
                OracleDataReader reader = ((OracleCommand)cmdSrc).ExecuteReader();
                while (reader.Read())
                {
                    if (reader.GetValue(1) != DBNull.Value)
                        memoTypeSet.Add(reader.GetInt32(0), reader.GetString(1));
                }
                reader.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                cmdSrc = new SQLiteCommand("SELECT memo_type_id,memo_type from MEMOTYPE WHERE delete_date is null AND task_flag='Y' ", (SQLiteConnection)conn);
                SQLiteDataReader reader = ((SQLiteCommand)cmdSrc).ExecuteReader();
                while (reader.Read())
                {
                    if (reader.GetValue(1) != DBNull.Value)
                        memoTypeSet.Add(reader.GetInt32(0), reader.GetString(1));
                }
                reader.Close();
            }
            else
            {
                cmdSrc = new SqlCommand("SELECT memo_type_id,memo_type from MEMOTYPE WHERE delete_date is null AND task_flag='Y' ", (SqlConnection)conn);
                SqlDataReader reader = ((SqlCommand)cmdSrc).ExecuteReader();
                while (reader.Read())
                {
                    if (reader.GetValue(1) != DBNull.Value)
                        memoTypeSet.Add(reader.GetInt32(0), reader.GetString(1));
                }
                reader.Close();
            }
            Common.destroyObject(cmdSrc);
            return memoTypeSet; 
        }

        /// <summary>
        /// Inserts a memo type for tasks only (eps, project and WBS flags N, task flag Y) with
        /// sequence number 300 under the given id. Apostrophes in the name are doubled so it's is
        /// stored intact. Returns createObject's text, which callers treat as an error when it is
        /// not empty.
        /// </summary>
        public static string addMemoTypes(int memo_type_id, string memo_type, object conn, string dbType)
        {
            StringBuilder cmdInsert = new StringBuilder("INSERT INTO MEMOTYPE(memo_type_id,seq_num,eps_flag,proj_flag,wbs_flag,task_flag,memo_type)VALUES(");
            cmdInsert.Append(memo_type_id).Append(",300,'N','N','N','Y','").Append(memo_type.Replace("'", "''")).Append("')");
            return Common.createObject(cmdInsert.ToString(), conn, dbType); // Assume that all with same order number
        }

        /// <summary>
        /// Finds tasks by code, optionally narrowed to a WBS short name, and returns a
        /// "proj_id|task_id" string for every match in any project, such as "12|3401". The values
        /// are bound as parameters rather than placed in the SQL text.
        /// </summary>
        public static List<string> getProjTaskId(string task_code, object conn, string dbType)
        {
            object cmdSrc = null;
            List<string> recordSet = new List<string>();
            string taskCode;
            string wbs;
            // IndexOf returns -1 when there is no caret and 0 for a leading one, and both go to
            // the else branch, so "^W2" is searched whole as a code. "A1000^W2^X" splits at the
            // first caret into code A1000 and WBS W2^X.
            if (task_code.IndexOf("^") > 0)
            {
                taskCode = task_code.Substring(0, task_code.IndexOf("^"));
                wbs = task_code.Substring(task_code.IndexOf("^") + 1);
            }
            else
            {
                taskCode = task_code;
                wbs = "";
            }
            StringBuilder cmdSrcSelect;
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                cmdSrcSelect = new StringBuilder("SELECT proj_id, task_id from TASK WHERE task_code=:task_code");
                // The WBS filter accepts a WBS element with that short name in any project, so the
                // same code under equally named WBS elements in two projects returns both.
                if (!String.IsNullOrEmpty(wbs))
                    cmdSrcSelect.Append(" AND wbs_id IN (").Append("SELECT wbs_id FROM PROJWBS WHERE wbs_short_name=:wbs_short_name").Append(")");
                // BindByName makes the Oracle provider match parameters by name instead of by
                // position, which the optional second parameter relies on.
                cmdSrc = new OracleCommand(cmdSrcSelect.ToString(), (OracleConnection)conn);
                ((OracleCommand)cmdSrc).BindByName = true;
                ((OracleCommand)cmdSrc).Parameters.Add("task_code", taskCode);
                if (!String.IsNullOrEmpty(wbs))
                    ((OracleCommand)cmdSrc).Parameters.Add("wbs_short_name", wbs);
                OracleDataReader oraReader = ((OracleCommand)cmdSrc).ExecuteReader();
                while (oraReader.Read())
                {
                    recordSet.Add(oraReader.GetInt32(0) + "|" + oraReader.GetInt32(1));
                }
                oraReader.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                cmdSrcSelect = new StringBuilder("SELECT proj_id, task_id from TASK WHERE task_code=@task_code");
                if (!String.IsNullOrEmpty(wbs))
                    cmdSrcSelect.Append(" AND wbs_id IN (").Append("SELECT wbs_id FROM PROJWBS WHERE wbs_short_name=@wbs_short_name").Append(")");
                cmdSrc = new SQLiteCommand(cmdSrcSelect.ToString(), (SQLiteConnection)conn);
                ((SQLiteCommand)cmdSrc).Parameters.AddWithValue("@task_code", taskCode);
                if (!String.IsNullOrEmpty(wbs))
                    ((SQLiteCommand)cmdSrc).Parameters.AddWithValue("@wbs_short_name", wbs);
                SQLiteDataReader liteReader = ((SQLiteCommand)cmdSrc).ExecuteReader();
                while (liteReader.Read())
                {
                    recordSet.Add(liteReader.GetInt32(0) + "|" + liteReader.GetInt32(1));
                }
                liteReader.Close();
            }
            else
            {
                cmdSrcSelect = new StringBuilder("SELECT proj_id, task_id from TASK WHERE task_code=@task_code");
                if (!String.IsNullOrEmpty(wbs))
                    cmdSrcSelect.Append(" AND wbs_id IN (").Append("SELECT wbs_id FROM PROJWBS WHERE wbs_short_name=@wbs_short_name").Append(")");
                cmdSrc = new SqlCommand(cmdSrcSelect.ToString(), (SqlConnection)conn);
                ((SqlCommand)cmdSrc).Parameters.AddWithValue("@task_code", taskCode);
                if (!String.IsNullOrEmpty(wbs))
                    ((SqlCommand)cmdSrc).Parameters.AddWithValue("@wbs_short_name", wbs);
                SqlDataReader sqlReader = ((SqlCommand)cmdSrc).ExecuteReader();
                while (sqlReader.Read())
                {
                    recordSet.Add(sqlReader.GetInt32(0) + "|" + sqlReader.GetInt32(1));
                }
                sqlReader.Close();
            }
            Common.destroyObject(cmdSrc);
            return recordSet;
        }

        /// <summary>
        /// Finds assignments by task code, optionally narrowed to a resource short name, and
        /// returns "proj_id|taskrsrc_id" strings. The input "code^rsrc" is split at the first caret
        /// as in getProjTaskId, and deleted rows are not filtered out here.
        /// </summary>
        public static List<string> getProjTaskRsrcId(string task_rsrc_code, object conn, string dbType)
        {
            object cmdSrc = null;
            List<string> recordSet = new List<string>();
            string taskCode;
            string rsrcSN;
            if (task_rsrc_code.IndexOf("^") > 0)
            {
                taskCode = task_rsrc_code.Substring(0, task_rsrc_code.IndexOf("^"));
                rsrcSN = task_rsrc_code.Substring(task_rsrc_code.IndexOf("^") + 1);
            }
            else
            {
                taskCode = task_rsrc_code;
                rsrcSN = "";
            }
            StringBuilder cmdSrcSelect;
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                // The task code is matched across all projects, so the result can mix projects;
                // each string carries its proj_id so the caller can tell them apart.
                cmdSrcSelect = new StringBuilder("SELECT proj_id, taskrsrc_id from TASKRSRC WHERE task_id IN (");
                cmdSrcSelect.Append("SELECT task_id FROM TASK WHERE task_code=:task_code").Append(") ");
                if (!String.IsNullOrEmpty(rsrcSN))
                    cmdSrcSelect.Append(" AND rsrc_id IN (").Append("SELECT rsrc_id FROM RSRC WHERE rsrc_short_name=:rsrc_short_name)");
                cmdSrc = new OracleCommand(cmdSrcSelect.ToString(), (OracleConnection)conn);
                ((OracleCommand)cmdSrc).BindByName = true;
                ((OracleCommand)cmdSrc).Parameters.Add("task_code", taskCode);
                if (!String.IsNullOrEmpty(rsrcSN))
                    ((OracleCommand)cmdSrc).Parameters.Add("rsrc_short_name", rsrcSN);
                OracleDataReader oraReader = ((OracleCommand)cmdSrc).ExecuteReader();
                while (oraReader.Read())
                {
                    recordSet.Add(oraReader.GetInt32(0) + "|" + oraReader.GetInt32(1));
                }
                oraReader.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                cmdSrcSelect = new StringBuilder("SELECT proj_id, taskrsrc_id from TASKRSRC WHERE task_id IN (");
                cmdSrcSelect.Append("SELECT task_id FROM TASK WHERE task_code=@task_code").Append(") ");
                if (!String.IsNullOrEmpty(rsrcSN))
                    cmdSrcSelect.Append(" AND rsrc_id IN (").Append("SELECT rsrc_id FROM RSRC WHERE rsrc_short_name=@rsrc_short_name)");
                cmdSrc = new SQLiteCommand(cmdSrcSelect.ToString(), (SQLiteConnection)conn);
                ((SQLiteCommand)cmdSrc).Parameters.AddWithValue("@task_code", taskCode);
                if (!String.IsNullOrEmpty(rsrcSN))
                    ((SQLiteCommand)cmdSrc).Parameters.AddWithValue("@rsrc_short_name", rsrcSN);
                SQLiteDataReader sqlReader = ((SQLiteCommand)cmdSrc).ExecuteReader();
                while (sqlReader.Read())
                {
                    recordSet.Add(sqlReader.GetInt32(0) + "|" + sqlReader.GetInt32(1));
                }
                sqlReader.Close();
            }
            else
            {
                cmdSrcSelect = new StringBuilder("SELECT proj_id, taskrsrc_id from TASKRSRC WHERE task_id IN (");
                cmdSrcSelect.Append("SELECT task_id FROM TASK WHERE task_code=@task_code").Append(") ");
                if (!String.IsNullOrEmpty(rsrcSN))
                    cmdSrcSelect.Append(" AND rsrc_id IN (").Append("SELECT rsrc_id FROM RSRC WHERE rsrc_short_name=@rsrc_short_name)");
                cmdSrc = new SqlCommand(cmdSrcSelect.ToString(), (SqlConnection)conn);
                ((SqlCommand)cmdSrc).Parameters.AddWithValue("@task_code", taskCode);
                if (!String.IsNullOrEmpty(rsrcSN))
                    ((SqlCommand)cmdSrc).Parameters.AddWithValue("@rsrc_short_name", rsrcSN);
                SqlDataReader sqlReader = ((SqlCommand)cmdSrc).ExecuteReader();
                while (sqlReader.Read())
                {
                    recordSet.Add(sqlReader.GetInt32(0) + "|" + sqlReader.GetInt32(1));
                }
                sqlReader.Close();
            }
            Common.destroyObject(cmdSrc);
            return recordSet;
        }

        /// <summary>
        /// Returns a "task_id-actv_code_type_id" key for every live TASKACTV row on the given
        /// connection, across all projects. Duplicates are kept because a List is used, and
        /// transferTaskActv compares these keys with text it builds from ints, such as "2010-52".
        /// </summary>
        public static List<string> loadTaskActv(object connSrc, string dbType)
        {
            List<string> taskActvSet = new List<string>();
            object cmdSrc = null;
            string hashKey;
            string strSQL = "SELECT task_id, actv_code_type_id from TASKACTV WHERE delete_date is null";

            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                cmdSrc = new OracleCommand(strSQL, (OracleConnection)connSrc);
                OracleDataReader reader = ((OracleCommand)cmdSrc).ExecuteReader();
                while (reader.Read())
                {
                    // Each value is formatted with its own ToString, so a whole number read as a
                    // decimal gives the same digits as an int. A null side formats as empty, so a
                    // null task_id with type 52 gives "-52".
                    hashKey = reader.GetValue(0) + "-" + reader.GetValue(1);
                    taskActvSet.Add(hashKey);
                }
                reader.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                cmdSrc = new SQLiteCommand(strSQL, (SQLiteConnection)connSrc);
                SQLiteDataReader reader = ((SQLiteCommand)cmdSrc).ExecuteReader();
                while (reader.Read())
                {
                    hashKey = reader.GetValue(0) + "-" + reader.GetValue(1);
                    taskActvSet.Add(hashKey);
                }
                reader.Close();
            }
            else
            {
                cmdSrc = new SqlCommand(strSQL, (SqlConnection)connSrc);
                SqlDataReader reader = ((SqlCommand)cmdSrc).ExecuteReader();
                while (reader.Read())
                {
                    hashKey = reader.GetValue(0) + "-" + reader.GetValue(1);
                    taskActvSet.Add(hashKey);
                }
                reader.Close();
            }
            Common.destroyObject(cmdSrc);
            return taskActvSet;
        }
    }
}
