/*
 * Maps source baseline types to destination ones by name in a single pass over the source rows.
 * Names the destination lacks are inserted with ids counted up from the destination maximum.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace AlmeVo.Shares
{
    class BaseType
    {
        /// <summary>
        /// Maps each source baseline type to the destination one of the same name; missing ones
        /// are inserted with consecutive new ids.
        /// </summary>
        public static Dictionary<int, int> addBaseTypesFromSrcToDest(Object connSrc, string dbType, Object connDest, string destDBType)
        {
            Dictionary<int, int> baseTypes = new Dictionary<int, int>();
            string sql = "SELECT base_type_id,seq_num,base_type FROM BASETYPE WHERE delete_date is null";
            List<object[]> destTypes = ActvCode.loadRows(sql, connDest);
            int nextId = Common.getNextId("base_type_id", "BASETYPE", Common.sbDestConn.ToString(), destDBType);
            foreach (object[] type in ActvCode.loadRows(sql, connSrc))
            {
                int destId = 0;
                foreach (object[] dest in destTypes)
                {
                    // Names are compared exactly, so any difference in case or spacing produces a
                    // new row.
                    if (Convert.ToString(dest[2]).Equals(Convert.ToString(type[2])))
                    {
                        destId = Convert.ToInt32(dest[0]);
                        break;
                    }
                }
                if (destId == 0)
                {
                    StringBuilder sb = new StringBuilder("INSERT INTO BASETYPE(base_type_id,seq_num,base_type) VALUES(");
                    // A null seq_num is written as null; any other value is copied as an integer.
                    sb.Append(nextId).Append(",").Append(type[1] == DBNull.Value ? "null" : Convert.ToInt32(type[1]).ToString()).Append(",").Append(Common.addEscape(Convert.ToString(type[2]), destDBType)).Append(")");
                    string rtn = Common.createObject(sb.ToString(), connDest, destDBType);
                    if (!string.IsNullOrEmpty(rtn))
                    {
                        Common.writeLog("addBaseTypesFromSrcToDest error: \r\n" + type[2] + "\r\n" + rtn, "addBaseType");
                        // Nothing is mapped for a failed type and nextId stays the same, so the
                        // next insert tries the same id.
                        continue;
                    }
                    destId = nextId++;
                    // Appending the new row lets a second source type with the same name map to it
                    // instead of being inserted again.
                    destTypes.Add(new object[] { destId, type[1], type[2] });
                }
                baseTypes.Add(Convert.ToInt32(type[0]), destId);
            }
            return baseTypes;
        }
    }
}
