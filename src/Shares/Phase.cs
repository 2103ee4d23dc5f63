/*
 * Copies the rows of the PHASE table from a source database into a destination database and
 * returns a map from each source phase_id to the phase_id it has in the destination.
 * transferPhases reads the source rows one by one. For each row it first asks checkPhaseInTarget
 * whether the destination already has a phase with that name; if so, the row maps to that id and
 * nothing is inserted. Otherwise it builds a literal INSERT with a new id, counted up from
 * Common.getNextId, and runs it through Common.createObject. Oracle, SQLite and SQL Server are
 * handled in three parallel branches that differ only in provider types.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Text;
using System.Windows.Forms;
using Oracle.ManagedDataAccess.Client;
namespace AlmeVo.Shares
{
    class Phase
    {
        /// <summary>
        /// Both connections are cast directly to the provider named by dbType and destDBType, so
        /// they must be of that type and already open. A null source connection yields an empty
        /// map. A failed insert stops the copy at that row, and an exception is shown in a message
        /// box; in both cases the map built so far is returned.
        /// </summary>
        public static Dictionary<int, int> transferPhases(Object connSrc, String dbType, Object connDest, String destDBType)
        {
            String msgError = "";
            Object cmd = null;
            int dst;
            Dictionary<int, int> dhPhases = new Dictionary<int, int>();
            try
            {
                if (connSrc != null)
                {
                    // dst is the id for the next inserted row and only advances after a successful
                    // insert. For example, say it starts at 50 and source rows 3, 4 and 7 are
                    // read, and row 4's name already exists in the destination as id 12. The map
                    // then becomes 3 to 50, 4 to 12 and 7 to 51.
                    dst = Common.getNextId("phase_id", "PHASE", Common.sbDestConn.ToString(), destDBType);
                    StringBuilder sb;
                    // Column order matters below: index 0 is read as phase_id and index 2 as
                    // phase_name.
                    sb = new StringBuilder("SELECT phase_id,seq_num,phase_name from PHASE WHERE 1=1 ");
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {//Oracle
                        cmd = new OracleCommand(sb.ToString(), (OracleConnection)connSrc);
                        OracleDataReader rdr = ((OracleCommand)cmd).ExecuteReader();
                        while (rdr.Read())
                        {
                            // A result above zero means a phase with this name already exists, so
                            // the source id maps to it and no row is inserted. Dictionary.Add
                            // throws on a repeated source phase_id, which ends the copy through
                            // the catch below.
                            int existPhase = checkPhaseInTarget(rdr.GetValue(2), connDest, destDBType);
                            if (existPhase > 0)
                            {
                                dhPhases.Add(rdr.GetInt32(0), existPhase);
                                continue;
                            }
                            // The column list and the value list come from two loops that must
                            // skip exactly the same columns (NULLs and phase_id), so that names
                            // and values stay paired. The new id dst always fills the first slot,
                            // under phase_id.
                            sb = new StringBuilder("INSERT INTO PHASE(phase_id");
                            for (int i = 0; i < rdr.FieldCount; i++)
                            {
                                if (rdr.GetValue(i) != DBNull.Value && !rdr.GetName(i).ToLower().Equals("phase_id"))
                                sb.Append(",").Append(rdr.GetName(i));
                            }
                            sb.Append(") VALUES(").Append(dst);
                            for (int i = 0; i < rdr.FieldCount; i++)
                            {
                                // NULL columns are left out of both lists, so the destination
                                // fills them itself.
                                if (rdr.GetValue(i) == DBNull.Value)
                                    continue;
                                // Values become SQL literals by type. Ints go in raw. Doubles and
                                // decimals are rounded to two places with banker's rounding, so
                                // 2.345 becomes 2.34. Dates are formatted per destination.
                                // Everything else is quoted with single quotes doubled, so it's
                                // becomes 'it''s'.
                                if (rdr.GetName(i).ToLower().Equals("phase_id"))
                                {
                                    // The mapping is recorded before the insert runs, which is why
                                    // a failed insert must remove it again.
                                    dhPhases.Add(rdr.GetInt32(i), dst);
                                }
                                else if (rdr.GetValue(i) is int)
                                    sb.Append(",").Append(rdr.GetValue(i));
                                else if (rdr.GetValue(i) is double || rdr.GetValue(i) is decimal)
                                    sb.Append(",").Append(Math.Round(rdr.GetDecimal(i), 2));
                                else if (rdr.GetValue(i) is DateTime)
                                {
                                    // Oracle needs TO_DATE with a matching format mask; other
                                    // destinations take the plain quoted yyyy-MM-dd HH:mm:ss
                                    // string.
                                    if(destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                        sb.Append(",TO_DATE('").Append(rdr.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                    else
                                    {
                                        sb.Append(",'").Append(rdr.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }                                        
                                }
                                else if ("phase_name".Equals(rdr.GetName(i).ToLower()))
                                    sb.Append(",'").Append(rdr.GetString(i).Replace("'", "''")).Append("'");
                                else
                                    sb.Append(",'").Append(rdr.GetValue(i).ToString().Replace("'", "''")).Append("'");
                            }

                            sb.Append(")");
                            // Only a non-empty message from createObject counts as a failed
                            // insert.
                            msgError = Common.createObject(sb.ToString(), connDest, destDBType);
                            if (!String.IsNullOrEmpty(msgError))
                            {
                                Common.writeLog(msgError, "transferPhases", true);
                                // The first failed insert stops the loop, so neither it nor the
                                // rows after it are mapped.
                                dhPhases.Remove(rdr.GetInt32(0));
                                break;
                            }
                            // Rows matched by name never reach this line, so they use up no id and
                            // the inserted ids stay consecutive.
                            dst++;
                        }
                        rdr.Close();
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        // Same steps as the Oracle branch with SQLite provider types; a failed
                        // insert drops that row's mapping and stops the loop, without writing to
                        // the log.
                        cmd = new SQLiteCommand(sb.ToString(), (SQLiteConnection)connSrc);
                        SQLiteDataReader rdr = ((SQLiteCommand)cmd).ExecuteReader();
                        while (rdr.Read())
                        {
                            int existPhase = checkPhaseInTarget(rdr.GetValue(2), connDest, destDBType);
                            if (existPhase > 0)
                            {
                                dhPhases.Add(rdr.GetInt32(0), existPhase);
                                continue;
                            }

                            sb = new StringBuilder("INSERT INTO PHASE(phase_id");
                            for (int i = 0; i < rdr.FieldCount; i++)
                            {
                                if (rdr.GetValue(i) != DBNull.Value && !rdr.GetName(i).ToLower().Equals("phase_id"))
                                    sb.Append(",").Append(rdr.GetName(i));
                            }
                            sb.Append(") VALUES(").Append(dst);
                            for (int i = 0; i < rdr.FieldCount; i++)
                            {
                                if (rdr.GetValue(i) == DBNull.Value)
                                    continue;
                                if (rdr.GetName(i).ToLower().Equals("phase_id"))
                                {
                                    dhPhases.Add(rdr.GetInt32(i), dst);
                                }
                                else if (rdr.GetValue(i) is int)
                                    sb.Append(",").Append(rdr.GetValue(i));
                                else if (rdr.GetValue(i) is double || rdr.GetValue(i) is decimal)
                                    sb.Append(",").Append(Math.Round(rdr.GetDecimal(i), 2));
                                else if (rdr.GetValue(i) is DateTime)
                                {
                                    if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                        sb.Append(",TO_DATE('").Append(rdr.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                    else
                                    {
                                        sb.Append(",'").Append(rdr.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                }
                                else if ("phase_name".Equals(rdr.GetName(i).ToLower()))
                                    sb.Append(",'").Append(rdr.GetString(i).Replace("'", "''")).Append("'");
                                else
                                    sb.Append(",'").Append(rdr.GetValue(i).ToString().Replace("'", "''")).Append("'");
                            }

                            sb.Append(")");
                            msgError = Common.createObject(sb.ToString(), connDest, destDBType);
                            if (!String.IsNullOrEmpty(msgError))
                            {
                                dhPhases.Remove(rdr.GetInt32(0));
                                break;
                            }
                            dst++;
                        }
                        rdr.Close();
                    }
                    else
                    {
                        // Any dbType other than Oracle or sqlite falls through to SQL Server
                        // types. The steps match the Oracle branch, and a failed insert is not
                        // logged here either.
                        cmd = new SqlCommand(sb.ToString(), (SqlConnection)connSrc);
                        SqlDataReader rdr = ((SqlCommand)cmd).ExecuteReader();
                        while (rdr.Read())
                        {
                            int existPhase = checkPhaseInTarget(rdr.GetValue(2), connDest, destDBType);
                            if (existPhase > 0)
                            {
                                dhPhases.Add(rdr.GetInt32(0), existPhase);
                                continue;
                            }
                            sb = new StringBuilder("INSERT INTO PHASE(phase_id");
                            for (int i = 0; i < rdr.FieldCount; i++)
                            {
                                if (rdr.GetValue(i) != DBNull.Value && !rdr.GetName(i).ToLower().Equals("phase_id"))
                                    sb.Append(",").Append(rdr.GetName(i));
                            }
                            sb.Append(") VALUES(").Append(dst);
                            for (int i = 0; i < rdr.FieldCount; i++)
                            {
                                if (rdr.GetValue(i) == DBNull.Value)
                                    continue;
                                if (rdr.GetName(i).ToLower().Equals("phase_id"))
                                {
                                    dhPhases.Add(rdr.GetInt32(i), dst);
                                }
                                else if (rdr.GetValue(i) is int)
                                    sb.Append(",").Append(rdr.GetValue(i));
                                else if (rdr.GetValue(i) is double || rdr.GetValue(i) is decimal)
                                    sb.Append(",").Append(Math.Round(rdr.GetDecimal(i), 2));
                                else if (rdr.GetValue(i) is DateTime)
                                {
                                    if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                        sb.Append(",TO_DATE('").Append(rdr.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                    else
                                    {
                                        sb.Append(",'").Append(rdr.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                }
                                else if ("phase_name".Equals(rdr.GetName(i).ToLower()))
                                    sb.Append(",'").Append(rdr.GetString(i).Replace("'", "''")).Append("'");
                                else
                                    sb.Append(",'").Append(rdr.GetValue(i).ToString().Replace("'", "''")).Append("'");
                            }

                            sb.Append(")");
                            msgError = Common.createObject(sb.ToString(), connDest, destDBType);
                            if (!String.IsNullOrEmpty(msgError))
                            {
                                dhPhases.Remove(rdr.GetInt32(0));
                                break;
                            }
                            dst++;
                        }
                        rdr.Close();
                    }
                }
            }
            catch (Exception err)
            {
                // Provider errors, bad casts and duplicate keys all end up here, and the partial
                // map is still returned.
                MessageBox.Show("transferUsers error: " + err.Message);
            }
            finally
            {
                // Only the command from the branch that ran is released here; checkPhaseInTarget
                // releases its own command.
                Common.destroyObject(cmd);
            }
            return dhPhases;
        }

        /// <summary>
        /// Looks up the destination phase_id for the given phase_name, binding the name as a
        /// parameter instead of splicing it into the SQL. It returns 0 for a null or DBNull name
        /// and when no row matches. If several rows match, ExecuteScalar takes the first one the
        /// database returns.
        /// </summary>
        public static int checkPhaseInTarget(Object phase_name, Object conn, String dbType)
        {
            int res = 0;
            if (phase_name == null || phase_name == DBNull.Value)
                return res;
            Object _readerCheck = null;
            Object _cmdCheck = null;
            String _sqlCheck = "SELECT phase_id FROM PHASE WHERE phase_name=";
            // The Oracle provider binds by :name, while SQLite and SQL Server bind by @name; any
            // other dbType goes to SQL Server.
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            { //Oracle
                _cmdCheck = new OracleCommand(_sqlCheck + ":phase_name", (OracleConnection)conn);
                ((OracleCommand)_cmdCheck).Parameters.Add(new OracleParameter("phase_name", phase_name.ToString()));
                _readerCheck = ((OracleCommand)_cmdCheck).ExecuteScalar();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                _cmdCheck = new SQLiteCommand(_sqlCheck + "@phase_name", (SQLiteConnection)conn);
                ((SQLiteCommand)_cmdCheck).Parameters.AddWithValue("@phase_name", phase_name.ToString());
                _readerCheck = ((SQLiteCommand)_cmdCheck).ExecuteScalar();
            }
            else
            {
                _cmdCheck = new SqlCommand(_sqlCheck + "@phase_name", (SqlConnection)conn);
                ((SqlCommand)_cmdCheck).Parameters.AddWithValue("@phase_name", phase_name.ToString());
                _readerCheck = ((SqlCommand)_cmdCheck).ExecuteScalar();
            }
            // ExecuteScalar gives null when no row matches, which leaves res at 0. Callers treat
            // only a positive result as a match.
            if (_readerCheck != null)
                res = Convert.ToInt32(_readerCheck);
            Common.destroyObject(_cmdCheck);
            return res;
        }
    }
}
