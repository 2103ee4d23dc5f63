/*
 * Reads the live ACCOUNT rows of both databases and reuses any destination account that has the
 * same short name. The remaining accounts are inserted under ids counted up from the destination's
 * current maximum. Passes repeat until one maps nothing, so each parent is mapped before its
 * children.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace AlmeVo.Shares
{
    class Account
    {
        /// <summary>
        /// Copies the cost accounts, parents before children, matched by acct_short_name. Returns
        /// source acct_id mapped to destination acct_id.
        /// </summary>
        public static Dictionary<int, int> addAccountsFromSrcToDest(Object connSrc, string dbType, Object connDest, string destDBType)
        {
            Dictionary<int, int> acctMap = new Dictionary<int, int>();
            string sql = "SELECT acct_id,parent_acct_id,acct_short_name,acct_name,acct_seq_num,acct_descr FROM ACCOUNT WHERE delete_date is null";
            List<object[]> srcAccts = ActvCode.loadRows(sql, connSrc);
            List<object[]> destAccts = ActvCode.loadRows(sql, connDest);
            // The maximum is read through a separate connection from Common.sbDestConn. nextId
            // advances only after a successful insert, so a failed insert leaves its id for the
            // next account.
            int nextId = Common.getNextId("acct_id", "ACCOUNT", Common.sbDestConn.ToString(), destDBType);
            // Each pass copies the accounts whose parent is already mapped, so parents come first.
            bool added = true;
            // For source rows listed as 2 (parent 3), 1 (no parent) and 3 (parent 1), pass one
            // maps 1 and 3, pass two maps 2, and pass three maps nothing and stops.
            while (added)
            {
                added = false;
                foreach (object[] acct in srcAccts)
                {
                    int srcId = Convert.ToInt32(acct[0]);
                    if (acctMap.ContainsKey(srcId)) continue;
                    // If an account's parent failed to insert or is absent from the source rows,
                    // the account is skipped on every pass and never enters the map.
                    if (acct[1] != DBNull.Value && !acctMap.ContainsKey(Convert.ToInt32(acct[1]))) continue;

                    int destId = 0;
                    foreach (object[] dest in destAccts)
                    {
                        if (Convert.ToString(dest[2]).Equals(Convert.ToString(acct[2])))
                        {
                            destId = Convert.ToInt32(dest[0]);
                            break;
                        }
                    }
                    if (destId == 0)
                    {
                        StringBuilder sb = new StringBuilder("INSERT INTO ACCOUNT(acct_id,parent_acct_id,acct_short_name,acct_name,acct_seq_num,acct_descr) VALUES(");
                        sb.Append(nextId).Append(",").Append(acct[1] == DBNull.Value ? "null" : acctMap[Convert.ToInt32(acct[1])].ToString())
                            .Append(",").Append(Common.addEscape(Convert.ToString(acct[2]), destDBType)).Append(",").Append(Common.addEscape(Convert.ToString(acct[3]), destDBType))
                            .Append(",").Append(acct[4] == DBNull.Value ? "null" : Convert.ToInt32(acct[4]).ToString()).Append(",@acct_descr)");
                        // The description is passed as a bound parameter rather than an inline
                        // literal, as text or as bytes depending on what the source provider
                        // returned.
                        string result = Common.createObject(sb.ToString(), connDest, destDBType, "@acct_descr", acct[5] as string, acct[5] as byte[]);
                        if (!string.IsNullOrEmpty(result))
                        {
                            Common.writeLog("addAccountsFromSrcToDest error: \r\n" + sb.ToString() + "\r\n" + result, "addAccount");
                            continue;
                        }
                        destId = nextId++;
                        // The new row joins the lookup list, so a later source account with the
                        // same short name reuses it instead of inserting a duplicate.
                        destAccts.Add(new object[] { destId, acct[1], acct[2] });
                    }
                    acctMap.Add(srcId, destId);
                    added = true;
                }
            }
            return acctMap;
        }
    }
}
