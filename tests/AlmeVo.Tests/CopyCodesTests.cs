/*
 * Copies accounts, base types, activity code types and activity codes from one SQLite file into
 * another and checks the old-to-new id maps that each step returns. The destination already holds
 * account B, base type Update and the global Phase type; these map to their existing ids, and
 * everything else gets ids above the current maximum. The type map from the type copy is the input
 * for the code copy, so the two must run in that order.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using AlmeVo.Shares;
using Xunit;

namespace AlmeVo.Tests
{
    public class CopyCodesTests
    {
        [Fact]
        public void AccountsBaseTypesAndActivityCodesAreCopiedWithIdsRemapped()
        {
            string src = TestUtil.NewDb("src"), dest = TestUtil.NewDb("dest");
            TestUtil.Exec(src, "INSERT INTO ACCOUNT(acct_id,parent_acct_id,acct_short_name,acct_name,acct_seq_num,acct_descr) VALUES(5,null,'A','Root',1,'d'),(6,5,'A.1','Child',2,null),(7,5,'B','Kept',3,null);"
                + "INSERT INTO BASETYPE(base_type_id,seq_num,base_type) VALUES(3,1,'Initial'),(4,2,'Update');"
                + "INSERT INTO ACTVTYPE(actv_code_type_id,actv_code_type,actv_code_type_scope,proj_id,seq_num) VALUES(8,'Phase','AS_Global',null,1),(9,'Area','AS_Project',77,2);"
                + "INSERT INTO ACTVCODE(actv_code_id,actv_code_type_id,parent_actv_code_id,seq_num,short_name,actv_code_name) VALUES(21,8,null,1,'D','Design'),(22,8,21,2,'D1','Detail'),(23,9,null,1,'N','North');");
            TestUtil.Exec(dest, "INSERT INTO ACCOUNT(acct_id,acct_short_name,acct_name) VALUES(50,'B','Existing');"
                + "INSERT INTO BASETYPE(base_type_id,seq_num,base_type) VALUES(10,1,'Update');"
                + "INSERT INTO ACTVTYPE(actv_code_type_id,actv_code_type,actv_code_type_scope) VALUES(30,'Phase','AS_Global');");
            // sbDestConn is static, so its value stays set for any later test in the same process.
            Common.sbDestConn = new StringBuilder(TestUtil.ConnStr(dest));
            using (SQLiteConnection connSrc = new SQLiteConnection(TestUtil.ConnStr(src)), connDest = new SQLiteConnection(TestUtil.ConnStr(dest)))
            {
                connSrc.Open(); connDest.Open();
                Dictionary<int, int> accts = Account.addAccountsFromSrcToDest(connSrc, "SQLite", connDest, "SQLite");
                // Account 7 'B' matches the existing 50. Accounts 5 and 6 get 51 and 52, counting
                // up from the maximum of 50, and 6's parent is rewritten to 51.
                Assert.Equal(new Dictionary<int, int> { { 5, 51 }, { 6, 52 }, { 7, 50 } }, accts);
                // Update maps to the existing 10, and Initial gets the next id, 11.
                Assert.Equal(new Dictionary<int, int> { { 3, 11 }, { 4, 10 } }, BaseType.addBaseTypesFromSrcToDest(connSrc, "SQLite", connDest, "SQLite"));

                // Phase matches the existing global type 30. Area is new and becomes 31, moved
                // from project 77 to project 500.
                Dictionary<int, int> types = ActvCode.addActvTypesFromSrcToDest(77, 500, new Dictionary<int, int>(), connSrc, "SQLite", connDest, "SQLite");
                Assert.Equal(new Dictionary<int, int> { { 8, 30 }, { 9, 31 } }, types);
                Dictionary<int, int> codes = ActvCode.addActvCodesFromSrcToDest(types, connSrc, "SQLite", connDest, "SQLite");
                // The destination has no codes, so ids start at 1. Code 22's parent 21 is
                // rewritten to 1.
                Assert.Equal(new Dictionary<int, int> { { 21, 1 }, { 22, 2 }, { 23, 3 } }, codes);
                // A second project's copy finds what the first inserted.
                Assert.Equal(codes, ActvCode.addActvCodesFromSrcToDest(ActvCode.addActvTypesFromSrcToDest(77, 500, new Dictionary<int, int>(), connSrc, "SQLite", connDest, "SQLite"), connSrc, "SQLite", connDest, "SQLite"));
            }
            // The acct_id filter leaves out the existing row 50. Account 51 has a null parent,
            // shown empty.
            Assert.Equal("51||A|Root|d,52|51|A.1|Child|", string.Join(",", TestUtil.Rows(dest, "SELECT acct_id,parent_acct_id,acct_short_name,acct_name,acct_descr FROM ACCOUNT WHERE acct_id>50 ORDER BY acct_id")));
            Assert.Equal("31|Area|AS_Project|500", string.Join(",", TestUtil.Rows(dest, "SELECT actv_code_type_id,actv_code_type,actv_code_type_scope,proj_id FROM ACTVTYPE WHERE actv_code_type_id=31")));
            Assert.Equal("1|30||D,2|30|1|D1,3|31||N", string.Join(",", TestUtil.Rows(dest, "SELECT actv_code_id,actv_code_type_id,parent_actv_code_id,short_name FROM ACTVCODE ORDER BY 1")));
        }
    }
}
