// Stand-in for the Oracle managed ADO.NET driver (Oracle.ManagedDataAccess) and its server, used
// because neither an Oracle server nor an Oracle driver for .NET Framework can be had here. Only the
// members the program calls exist; the SQL is carried over to System.Data.SQLite on files standing
// for the Oracle service.
//
// Layout (folder = appSettings "OracleDataFolder" of the running program, else its own folder):
//   <folder>/<SERVICE>.db           the service named by SERVICE_NAME or SID in the descriptor
//                                   (HOST must be this machine). Holds the server's tables:
//     dba_users(username TEXT, password TEXT, account_status TEXT)  logins: password checked,
//        'LOCKED…' refused (ORA-28000), 'EXPIRED' refused (ORA-28001); no table = any login.
//        SYSTEM etc. need rows too. ALTER USER … ACCOUNT UNLOCK / IDENTIFIED BY update it.
//     dba_directories(directory_name, directory_path)  made by CREATE OR REPLACE DIRECTORY.
//     dba_profiles(profile, resource_name, "limit")     made by ALTER PROFILE … LIMIT ….
//   <folder>/<SERVICE>.<SCHEMA>.db  one file per schema, ATTACHed under the schema's name (the
//                                   login user's first), so ADMUSER.PREFER and unqualified names work.
// Oracle syntax the program sends is rewritten: TO_DATE('text','mask') -> the text as
// 'yyyy-MM-dd HH:mm:ss', nvl2(a,b,c), DELETE without FROM, START WITH … CONNECT BY PRIOR … (walked
// here), :name binds. DBMS_DATAPUMP blocks: EXPORT writes each filtered schema (an image of its
// file) into the dump file of the directory (an existing one only with reusefile=>1), plus a log;
// IMPORT reads it back into the remapped schema with TABLE_EXISTS_ACTION. Errors come back as
// OracleException "ORA-nnnnn: … (SQLite text)".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Types;

namespace Oracle.ManagedDataAccess.Client
{
    /// <summary>
    /// OracleDbType has a single member here. The real driver's enum names many more Oracle types,
    /// so code using any other value will not build against this stub.
    /// </summary>
    public enum OracleDbType { Blob }

    /// <summary>
    /// Only the message is kept. The real OracleException also exposes the error Number and an
    /// Errors collection, so here the ORA number can only be read from the start of the message
    /// text.
    /// </summary>
    public class OracleException : Exception { public OracleException(string m) : base(m) { } }

    public class OracleParameter : DbParameter
    {
        public OracleParameter() { }
        public OracleParameter(string name, object value) { ParameterName = name; Value = value; }
        public OracleParameter(string name, OracleDbType t) { ParameterName = name; OracleDbType = t; }
        public OracleParameter(string name, OracleDbType t, object value, ParameterDirection d) { ParameterName = name; OracleDbType = t; Value = value; Direction = d; }
        public OracleDbType OracleDbType { get; set; }
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { }
    }

    public class OracleParameterCollection : DbParameterCollection
    {
        internal readonly List<OracleParameter> L = new List<OracleParameter>();
        public OracleParameter Add(OracleParameter p) { L.Add(p); return p; }
        public OracleParameter Add(string name, object value) { return Add(new OracleParameter(name, value)); }
        public override int Add(object p) { L.Add((OracleParameter)p); return L.Count - 1; }
        public override void AddRange(Array a) { foreach (var p in a) Add(p); }
        public override void Clear() { L.Clear(); }
        public override bool Contains(object p) { return L.Contains(p); }
        public override bool Contains(string n) { return IndexOf(n) >= 0; }
        public override void CopyTo(Array a, int i) { ((ICollection)L).CopyTo(a, i); }
        public override int Count { get { return L.Count; } }
        public override object SyncRoot { get { return L; } }
        public override IEnumerator GetEnumerator() { return L.GetEnumerator(); }
        public override int IndexOf(object p) { return L.IndexOf((OracleParameter)p); }
        public override int IndexOf(string n) { return L.FindIndex(p => p.ParameterName == n); }
        public override void Insert(int i, object p) { L.Insert(i, (OracleParameter)p); }
        public override void Remove(object p) { L.Remove((OracleParameter)p); }
        public override void RemoveAt(int i) { L.RemoveAt(i); }
        public override void RemoveAt(string n) { L.RemoveAt(IndexOf(n)); }
        protected override DbParameter GetParameter(int i) { return L[i]; }
        protected override DbParameter GetParameter(string n) { return L[IndexOf(n)]; }
        protected override void SetParameter(int i, DbParameter p) { L[i] = (OracleParameter)p; }
        protected override void SetParameter(string n, DbParameter p) { L[IndexOf(n)] = (OracleParameter)p; }
    }

    public class OracleConnection : DbConnection
    {
        internal SQLiteConnection Db;
        internal string Folder, Service;
        public OracleConnection(string cs) { ConnectionString = cs; }
        public override string ConnectionString { get; set; }
        public override string Database { get { return ""; } }
        public override string DataSource { get { return Service; } }
        /// <summary>
        /// This reports the SQLite library version, whereas the real driver reports the Oracle
        /// server's version, so any check that parses this string sees a different format.
        /// </summary>
        public override string ServerVersion { get { return "SQLite " + Db.ServerVersion; } }
        public override ConnectionState State { get { return Db == null ? ConnectionState.Closed : ConnectionState.Open; } }
        /// <summary>
        /// Transactions are refused with NotSupportedException, while the real
        /// OracleConnection.BeginTransaction starts a server transaction. Every statement sent
        /// through this class therefore commits on its own.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel l) { throw new NotSupportedException(); }
        public override void ChangeDatabase(string n) { throw new NotSupportedException(); }
        protected override DbCommand CreateDbCommand() { return new OracleCommand(null, this); }
        protected override void Dispose(bool d) { if (d) Close(); base.Dispose(d); }
        public override void Close() { if (Db != null) Db.Dispose(); Db = null; }

        static string Part(string cs, string rx) { var m = Regex.Match(cs, rx, RegexOptions.IgnoreCase); return m.Success ? m.Groups[1].Value.Trim() : ""; }

        public override void Open() { Guard(() => { OpenFile(); return 0; }); }

        void OpenFile()
        {
            string cs = ConnectionString, host = Part(cs, @"HOST\s*=\s*([^)\s]+)"), user = Part(cs, @"User Id\s*=\s*([^;]*)").Trim('"');
            string pw = Part(cs, @"Password\s*=\s*([^;]*)");
            Service = Part(cs, @"(?:SERVICE_NAME|SID)\s*=\s*([^)\s]+)");
            // The real driver connects to any reachable host named in the descriptor. Here only
            // this machine's own names pass, and any other host fails at once with ORA-12545.
            if (!new[] { "localhost", "127.0.0.1", "::1", Environment.MachineName }.Contains(host, StringComparer.OrdinalIgnoreCase))
                throw new OracleException("ORA-12545: Connect failed because target host or object does not exist");
            Folder = ConfigurationManager.AppSettings["OracleDataFolder"];
            if (string.IsNullOrEmpty(Folder)) Folder = AppDomain.CurrentDomain.BaseDirectory;
            var files = Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.db") : new string[0];
            string main = files.FirstOrDefault(f => Path.GetFileName(f).Equals(Service + ".db", StringComparison.OrdinalIgnoreCase));
            if (Service == "" || main == null)
                throw new OracleException("ORA-12514: TNS:listener does not currently know of service requested in connect descriptor");
            Service = Path.GetFileNameWithoutExtension(main);   // schema files follow the file's own spelling
            var db = new SQLiteConnection("Data Source=" + main + ";Pooling=False");
            db.Open();
            try
            {
                Db = db;
                Run("PRAGMA busy_timeout=30000");
                if (Has("main", "dba_users"))
                {
                    var row = Rows("SELECT password, account_status FROM main.dba_users WHERE upper(username)=upper(@p0)", user).FirstOrDefault();
                    if (row == null || !pw.Equals(Convert.ToString(row[0])))
                        throw new OracleException("ORA-01017: invalid username/password; logon denied");
                    string st = Convert.ToString(row[1]).ToUpper();
                    if (st.Contains("LOCKED")) throw new OracleException("ORA-28000: the account is locked");
                    if (st.Contains("EXPIRED") && !st.Contains("GRACE")) throw new OracleException("ORA-28001: the password has expired");
                }
                string pre = Service + ".";
                foreach (var f in files.Select(Path.GetFileName).Where(f => f.Length > pre.Length + 3 && f.StartsWith(pre, StringComparison.OrdinalIgnoreCase))
                         .OrderBy(f => f.Equals(pre + user + ".db", StringComparison.OrdinalIgnoreCase) ? 0 : 1).ThenBy(f => f))
                    Attach(f.Substring(pre.Length, f.Length - pre.Length - 3));
            }
            catch { Close(); throw; }
        }

        internal static T Guard<T>(Func<T> f)
        {
            try { return f(); }
            catch (SQLiteException e)
            {
                // The ORA code is picked from the SQLite message text, so "no such table: X"
                // becomes ORA-00942. The real driver gets its error numbers from the server. Any
                // SQLite error not in this list shows up here as ORA-00604.
                string m = e.Message.Replace("\r", "").Replace("\n", " "), code = "ORA-00604: error occurred at recursive SQL level 1";
                if (m.Contains("no such table")) code = "ORA-00942: table or view does not exist";
                else if (m.Contains("no such column")) code = "ORA-00904: invalid identifier";
                else if (m.Contains("UNIQUE constraint")) code = "ORA-00001: unique constraint violated";
                else if (m.Contains("NOT NULL constraint")) code = "ORA-01400: cannot insert NULL";
                else if (m.Contains("syntax error")) code = "ORA-00900: invalid SQL statement";
                else if (m.Contains("locked") || m.Contains("busy")) code = "ORA-00054: resource busy";
                throw new OracleException(code + " (" + m + ")");
            }
            catch (IOException e) { throw new OracleException("ORA-29283: invalid file operation (" + e.Message + ")"); }
        }

        internal string SchemaFile(string schema) { return Path.Combine(Folder, Service + "." + schema + ".db"); }
        internal void Attach(string schema) { Run("ATTACH DATABASE @p0 AS \"" + schema + "\"", SchemaFile(schema)); }
        internal bool Has(string schema, string table)
        {
            if (table == null) return Convert.ToInt32(Rows("SELECT count(*) FROM pragma_database_list WHERE name=@p0 COLLATE NOCASE", schema)[0][0]) > 0;
            return Convert.ToInt32(Rows("SELECT count(*) FROM \"" + schema + "\".sqlite_master WHERE type='table' AND name=@p0 COLLATE NOCASE", table)[0][0]) > 0;
        }

        internal SQLiteCommand Cmd(string sql, object[] args)
        {
            var c = new SQLiteCommand(sql, Db);
            for (int i = 0; i < args.Length; i++) c.Parameters.AddWithValue("@p" + i, args[i]);
            return c;
        }
        internal int Run(string sql, params object[] args) { using (var c = Cmd(sql, args)) return c.ExecuteNonQuery(); }
        internal List<object[]> Rows(string sql, params object[] args) { using (var c = Cmd(sql, args)) return new OracleDataReader(c).Rows; }
    }

    public class OracleCommand : DbCommand
    {
        public OracleCommand() { }
        public OracleCommand(string sql) { CommandText = sql; }
        public OracleCommand(string sql, OracleConnection c) { CommandText = sql; Connection = c; }
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return Parameters; } }
        protected override DbTransaction DbTransaction { get; set; }
        /// <summary>
        /// Cancel does nothing in this stub. The real command tries to stop a statement that is
        /// running on the server.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new OracleParameter(); }
        /// <summary>
        /// The CommandBehavior argument is ignored, so flags such as CloseConnection or SingleRow
        /// have no effect here, unlike in the real driver.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior b) { return ExecuteReader(); }
        public new OracleConnection Connection { get { return (OracleConnection)DbConnection; } set { DbConnection = value; } }
        public new OracleParameterCollection Parameters { get; } = new OracleParameterCollection();
        public bool BindByName { get; set; }

        OracleConnection Conn()
        {
            if (Connection == null || Connection.Db == null) throw new InvalidOperationException("Connection must be open for this operation");
            return Connection;
        }

        SQLiteCommand Sq(string sql)
        {
            var c = new SQLiteCommand(Translate(sql), Conn().Db);
            // Every parameter is bound by name, whatever BindByName says. The real driver binds by
            // position while BindByName is false, which is its default. A command that relies on
            // parameter order can therefore bind differently there than here.
            foreach (var p in Parameters.L) c.Parameters.AddWithValue(":" + p.ParameterName.TrimStart(':'), p.Value ?? DBNull.Value);
            return c;
        }

        // Oracle-only syntax the program sends, rewritten for SQLite.
        static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"TO_DATE\s*\(\s*'([^']*)'\s*,\s*'(?:[^']|'')*'\s*\)", m =>
            {
                DateTime d;
                return DateTime.TryParse(m.Groups[1].Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)
                    ? "'" + d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'" : "'" + m.Groups[1].Value + "'";
            }, RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bnvl2\s*\(([^,()]+),([^,()]+),([^,()]+)\)", "(CASE WHEN $1 IS NOT NULL THEN $2 ELSE $3 END)", RegexOptions.IgnoreCase);
            // ORDER BY a bare name takes the select list's column of that name, as the server does.
            if (Regex.IsMatch(sql, @"\bORDER\s+BY\s+\w+\s*$", RegexOptions.IgnoreCase))
                sql = Regex.Replace(sql, @"^(\s*SELECT\b(?:(?!\bFROM\b).)*?\b(\w+\.)(\w+)\b.*\bORDER\s+BY\s+)\3\s*$", "$1$2$3", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return Regex.Replace(sql, @"^\s*DELETE\s+(?!FROM\b)", "DELETE FROM ", RegexOptions.IgnoreCase);
        }

        public override object ExecuteScalar()
        {
            var r = ExecuteReader();
            return r.Rows.Count > 0 && r.FieldCount > 0 ? r.Rows[0][0] : null;
        }

        public new OracleDataReader ExecuteReader()
        {
            return OracleConnection.Guard(() =>
            {
                var m = Regex.Match(CommandText, @"^\s*SELECT\s+(?<cols>.*?)\s+FROM\s+(?<from>.*?)\s+START\s+WITH\s+(?<start>.*?)\s+CONNECT\s+BY\s+PRIOR\s+(?<p>[\w.]+)\s*=\s*(?<c>[\w.]+)(?:\s+AND\s+(?<x>.*?))?(?:\s+ORDER\s+(?<sib>SIBLINGS\s+)?BY\s+(?<ord>.*?))?\s*$",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (!m.Success) using (var c = Sq(CommandText)) return new OracleDataReader(c);
                return Hierarchy(m);
            });
        }

        // START WITH … CONNECT BY PRIOR p = c [AND x] [ORDER [SIBLINGS] BY …]: the rows of the FROM
        // clause are read once with the key, root and condition values, then walked depth first as
        // Oracle does; ORDER SIBLINGS BY orders the rows under each parent, ORDER BY the whole result.
        OracleDataReader Hierarchy(Match m)
        {
            string x = m.Groups["x"].Success ? m.Groups["x"].Value : "1=1";
            OracleDataReader r;
            using (var c = Sq("SELECT " + m.Groups["cols"].Value + ", " + m.Groups["p"].Value + ", " + m.Groups["c"].Value + ", (" + m.Groups["start"].Value + "), (" + x + ") FROM " + m.Groups["from"].Value))
                r = new OracleDataReader(c);
            int n = r.FieldCount - 4;
            Func<object, bool> yes = v => v != DBNull.Value && Convert.ToDouble(v) != 0;
            var kids = r.Rows.Where(row => row[n + 1] != DBNull.Value && yes(row[n + 3])).ToLookup(row => row[n + 1]);
            Func<IEnumerable<object[]>, IEnumerable<object[]>> order = rows =>
            {
                if (!m.Groups["ord"].Success) return rows;
                IOrderedEnumerable<object[]> o = null;
                foreach (var key in m.Groups["ord"].Value.Split(','))
                {
                    var w = key.Trim().Split(' ');
                    string name = w[0].Substring(w[0].IndexOf('.') + 1).ToUpperInvariant();
                    int i = Array.IndexOf(r.Names, name);
                    bool desc = w.Last().Equals("DESC", StringComparison.OrdinalIgnoreCase);
                    Func<object[], object> sel = row => row[i];
                    var cmp = new OrderComparer(desc);
                    o = o == null ? rows.OrderBy(sel, cmp) : o.ThenBy(sel, cmp);
                }
                return o;
            };
            Func<IEnumerable<object[]>, IEnumerable<object[]>> siblings = rows => m.Groups["sib"].Success ? order(rows) : rows;
            var outRows = new List<object[]>();
            var path = new HashSet<object[]>();
            Action<object[]> walk = null;
            walk = row =>
            {
                if (!path.Add(row)) throw new OracleException("ORA-01436: CONNECT BY loop in user data");
                outRows.Add(row);
                if (row[n] != DBNull.Value) foreach (var k in siblings(kids[row[n]])) walk(k);
                path.Remove(row);
            };
            foreach (var row in siblings(r.Rows.Where(row => yes(row[n + 2])))) walk(row);
            IEnumerable<object[]> res = m.Groups["sib"].Success ? outRows : order(outRows);
            return new OracleDataReader(r.Names.Take(n).ToArray(), res.Select(row => row.Take(n).ToArray()).ToList());
        }

        class OrderComparer : IComparer<object>
        {
            readonly bool desc;
            public OrderComparer(bool d) { desc = d; }
            public int Compare(object a, object b)
            {
                int c = a == DBNull.Value || b == DBNull.Value ? (a == b ? 0 : a == DBNull.Value ? 1 : -1)   // NULL sorts high, as in Oracle
                      : a is string || b is string ? string.CompareOrdinal(a.ToString(), b.ToString())
                      : a is DateTime ? ((DateTime)a).CompareTo(b) : Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
                return desc ? -c : c;
            }
        }

        public override int ExecuteNonQuery()
        {
            return OracleConnection.Guard(() =>
            {
                string s = CommandText.Trim();
                var c = Conn();
                Match m;
                if ((m = Regex.Match(s, @"^CREATE\s+OR\s+REPLACE\s+DIRECTORY\s+(\w+)\s+AS\s+'((?:[^']|'')*)'$", RegexOptions.IgnoreCase)).Success)
                {
                    c.Run("CREATE TABLE IF NOT EXISTS main.dba_directories(directory_name TEXT PRIMARY KEY, directory_path TEXT)");
                    return c.Run("INSERT OR REPLACE INTO main.dba_directories VALUES(@p0, @p1)", m.Groups[1].Value.ToUpper(), m.Groups[2].Value.Replace("''", "'"));
                }
                if ((m = Regex.Match(s, @"^ALTER\s+PROFILE\s+(\w+)\s+LIMIT\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
                {
                    c.Run("CREATE TABLE IF NOT EXISTS main.dba_profiles(profile TEXT, resource_name TEXT, \"limit\" TEXT, PRIMARY KEY(profile, resource_name))");
                    var w = m.Groups[2].Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i + 1 < w.Length; i += 2)
                        c.Run("INSERT OR REPLACE INTO main.dba_profiles VALUES(@p0, @p1, @p2)", m.Groups[1].Value.ToUpper(), w[i].ToUpper(), w[i + 1].ToUpper());
                    return 0;
                }
                if ((m = Regex.Match(s, @"^ALTER\s+USER\s+(""[^""]+""|\w+)\s+(ACCOUNT\s+UNLOCK|IDENTIFIED\s+BY\s+(""[^""]*""|\S+))$", RegexOptions.IgnoreCase)).Success)
                {
                    string u = m.Groups[1].Value.StartsWith("\"") ? m.Groups[1].Value.Trim('"') : m.Groups[1].Value.ToUpper();
                    var row = c.Rows("SELECT account_status FROM main.dba_users WHERE username=@p0", u).FirstOrDefault();
                    if (row == null) throw new OracleException("ORA-01918: user '" + u + "' does not exist");
                    string st = Convert.ToString(row[0]).ToUpper();
                    if (m.Groups[3].Success)   // new password: expiry ends, a lock stays
                        return c.Run("UPDATE main.dba_users SET password=@p1, account_status=@p2 WHERE username=@p0", u, m.Groups[3].Value.Trim('"'), st.Contains("LOCKED") ? "LOCKED" : "OPEN");
                    return c.Run("UPDATE main.dba_users SET account_status=@p1 WHERE username=@p0", u,
                        st.Contains("EXPIRED(GRACE)") ? "EXPIRED(GRACE)" : st.Contains("EXPIRED") ? "EXPIRED" : "OPEN");
                }
                if (Regex.IsMatch(s, @"^(DECLARE|BEGIN)\b.*\bDBMS_DATAPUMP\.", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    // A WHEN OTHERS handler without RAISE ends the block quietly, as on the server.
                    try { DataPump.Run(c, s); }
                    catch (Exception) when (Regex.IsMatch(s, @"\bWHEN\s+OTHERS\b(?!.*\bRAISE\b)", RegexOptions.IgnoreCase | RegexOptions.Singleline)) { }
                    return -1;
                }
                using (var q = Sq(s)) return q.ExecuteNonQuery();
            });
        }
    }

    public class OracleDataReader : DbDataReader
    {
        internal string[] Names;
        internal List<object[]> Rows;
        int pos = -1;
        bool closed;

        internal OracleDataReader(string[] names, List<object[]> rows) { Names = names; Rows = rows; }

        // Reads the whole result at once, so no SQLite statement stays open on the file.
        internal OracleDataReader(SQLiteCommand c)
        {
            Rows = new List<object[]>();
            using (var r = c.ExecuteReader())
            {
                Names = Enumerable.Range(0, r.FieldCount).Select(i => r.GetName(i).ToUpperInvariant()).ToArray();
                while (r.Read())
                {
                    var row = new object[r.FieldCount];
                    for (int i = 0; i < row.Length; i++)
                    {
                        object v;
                        try { v = r.GetValue(i); } catch (FormatException) { v = DBNull.Value; }   // '' in a date column reads as NULL, as Oracle stores it
                        // SQLite integers come back as int, or as long when they are too large for
                        // int, and SQLite reals come back as double. The real reader returns an
                        // Oracle NUMBER column as decimal, so casts that work here may fail
                        // against the real driver.
                        if (v is long && (long)v >= int.MinValue && (long)v <= int.MaxValue) v = (int)(long)v;
                        row[i] = v;
                    }
                    Rows.Add(row);
                }
            }
        }

        object V(int i) { if (pos < 0 || pos >= Rows.Count) throw new InvalidOperationException("Operation is not valid due to the current state of the object"); return Rows[pos][i]; }
        T NotNull<T>(int i, Func<object, T> f) { var v = V(i); if (v == DBNull.Value) throw new InvalidCastException("Column contains NULL data"); return f(v); }

        /// <summary>
        /// Read only steps through a list that was filled when the reader was built. The real
        /// reader fetches rows from the server as it goes, so here nothing is read from the file
        /// after construction.
        /// </summary>
        public override bool Read() { return !closed && ++pos < Rows.Count; }
        public override int FieldCount { get { return Names.Length; } }
        public override bool IsClosed { get { return closed; } }
        public override void Close() { closed = true; }
        public override bool HasRows { get { return Rows.Count > 0; } }
        public override int Depth { get { return 0; } }
        /// <summary>
        /// This is always -1. The real reader reports rows changed when it was produced by a
        /// data-changing statement.
        /// </summary>
        public override int RecordsAffected { get { return -1; } }
        public override bool NextResult() { return false; }
        public override object this[int i] { get { return V(i); } }
        public override object this[string n] { get { return V(GetOrdinal(n)); } }
        public override object GetValue(int i) { return V(i); }
        public override int GetValues(object[] a) { int n = Math.Min(a.Length, FieldCount); Array.Copy(Rows[pos], a, n); return n; }
        public override string GetName(int i) { return Names[i]; }
        public override int GetOrdinal(string n) { return Array.FindIndex(Names, x => x.Equals(n, StringComparison.OrdinalIgnoreCase)); }
        public override bool IsDBNull(int i) { return V(i) == DBNull.Value; }
        public override string GetDataTypeName(int i) { return GetFieldType(i).Name; }
        /// <summary>
        /// The type is guessed from the first non-NULL value in the column, and is object when
        /// every value is NULL. The real reader takes it from the column's declared Oracle type.
        /// Here the answer can therefore change with the data, for example int in one result and
        /// double in another for the same column.
        /// </summary>
        public override Type GetFieldType(int i) { var v = Rows.Select(r => r[i]).FirstOrDefault(x => x != DBNull.Value); return v == null ? typeof(object) : v.GetType(); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        public override int GetInt32(int i) { return NotNull(i, v => Convert.ToInt32(v, CultureInfo.InvariantCulture)); }
        public override long GetInt64(int i) { return NotNull(i, v => Convert.ToInt64(v, CultureInfo.InvariantCulture)); }
        public override short GetInt16(int i) { return NotNull(i, v => Convert.ToInt16(v, CultureInfo.InvariantCulture)); }
        public override decimal GetDecimal(int i) { return NotNull(i, v => Convert.ToDecimal(v, CultureInfo.InvariantCulture)); }
        public override double GetDouble(int i) { return NotNull(i, v => Convert.ToDouble(v, CultureInfo.InvariantCulture)); }
        public override float GetFloat(int i) { return NotNull(i, v => Convert.ToSingle(v, CultureInfo.InvariantCulture)); }
        public override bool GetBoolean(int i) { return NotNull(i, v => Convert.ToBoolean(v, CultureInfo.InvariantCulture)); }
        public override byte GetByte(int i) { return NotNull(i, v => Convert.ToByte(v, CultureInfo.InvariantCulture)); }
        public override char GetChar(int i) { return NotNull(i, v => Convert.ToChar(v, CultureInfo.InvariantCulture)); }
        public override Guid GetGuid(int i) { return NotNull(i, v => new Guid(v.ToString())); }
        public override string GetString(int i) { return NotNull(i, v => Convert.ToString(v, CultureInfo.InvariantCulture)); }
        public override DateTime GetDateTime(int i) { return NotNull(i, v => v is DateTime ? (DateTime)v : DateTime.Parse(v.ToString(), CultureInfo.InvariantCulture)); }
        public OracleBlob GetOracleBlob(int i) { var v = V(i); return new OracleBlob(v is byte[] ? (byte[])v : v == DBNull.Value ? new byte[0] : System.Text.Encoding.UTF8.GetBytes(v.ToString())); }
        public override long GetBytes(int i, long off, byte[] buf, int bufOff, int len) { return GetOracleBlob(i).Read(buf, (int)off, bufOff, len); }
        public override long GetChars(int i, long off, char[] buf, int bufOff, int len)
        {
            string s = GetString(i); int n = Math.Max(0, Math.Min(len, s.Length - (int)off));
            if (buf != null && n > 0) s.CopyTo((int)off, buf, bufOff, n);
            return buf == null ? s.Length : n;
        }
    }

    // DBMS_DATAPUMP blocks as FrmOracle and the -backup switch build them.
    static class DataPump
    {
        public static void Run(OracleConnection c, string block)
        {
            string body = Regex.Split(block, @"\bEXCEPTION\b", RegexOptions.IgnoreCase)[0], mode = null, dump = null, log = null, action = "SKIP";
            var schemas = new List<string>();
            var remap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match m in Regex.Matches(body, @"DBMS_DATAPUMP\.(\w+)\s*\(([^;]*)\)\s*;", RegexOptions.IgnoreCase))
            {
                var a = Regex.Matches(m.Groups[2].Value, "'((?:[^']|'')*)'").Cast<Match>().Select(x => x.Groups[1].Value.Replace("''", "'")).ToList();
                switch (m.Groups[1].Value.ToUpper())
                {
                    case "OPEN": mode = a[0].ToUpper(); break;
                    case "ADD_FILE":
                        string f = Path.Combine(Dir(c, a[1]), a[0]);
                        if (m.Groups[2].Value.ToLower().Contains("log_file")) log = f; else dump = f;
                        if (mode == "EXPORT" && dump == f && File.Exists(f) && !Regex.IsMatch(m.Groups[2].Value, @"reusefile\s*=>\s*1", RegexOptions.IgnoreCase))
                            throw new OracleException("ORA-39001: invalid argument value\nORA-39000: bad dump file specification\nORA-31641: unable to create dump file \"" + f + "\"\nORA-27038: created file already exists");
                        break;
                    case "METADATA_FILTER": schemas.AddRange(Regex.Matches(a[1], "'([^']*)'").Cast<Match>().Select(x => x.Groups[1].Value.ToUpper())); break;
                    case "METADATA_REMAP": remap[a[1]] = a[2].ToUpper(); break;
                    case "SET_PARAMETER": if (a[0].ToUpper() == "TABLE_EXISTS_ACTION") action = a[1].ToUpper(); break;
                    case "START_JOB":
                        if (dump == null) throw new OracleException("ORA-39002: invalid operation (no dump file)");
                        var lines = new List<string> { "Job started " + DateTime.Now.ToString("u") + ": " + mode + " " + dump };
                        try
                        {
                            if (mode == "EXPORT") Export(c, dump, schemas, lines);
                            else if (mode == "IMPORT") Import(c, dump, schemas, remap, action, lines);
                            else throw new OracleException("ORA-39001: invalid argument value (" + mode + ")");
                            lines.Add("Job successfully completed at " + DateTime.Now.ToString("u"));
                        }
                        catch (Exception e) { lines.Add(e.Message); throw; }
                        finally { if (log != null) File.WriteAllLines(log, lines); }
                        break;
                }
            }
        }

        static string Dir(OracleConnection c, string name)
        {
            var row = c.Has("main", "dba_directories") ? c.Rows("SELECT directory_path FROM main.dba_directories WHERE directory_name=@p0", name.ToUpper()).FirstOrDefault() : null;
            if (row == null) throw new OracleException("ORA-39002: invalid operation\nORA-39087: directory name " + name + " is invalid");
            string p = Convert.ToString(row[0]).Replace('\\', '/');
            if (Path.DirectorySeparatorChar == '/') p = Regex.Replace(p, "^[A-Za-z]:", "");
            if (!Directory.Exists(p)) throw new OracleException("ORA-39002: invalid operation\nORA-29283: invalid file operation (" + p + ")");
            return p;
        }

        static string TableList(OracleConnection c, string s)
        {
            return string.Join(", ", c.Rows("SELECT name FROM \"" + s + "\".sqlite_master WHERE type='table' AND name NOT LIKE 'sqlite%' ORDER BY name")
                .Select(r => s + "." + r[0] + " " + c.Rows("SELECT count(*) FROM \"" + s + "\".\"" + r[0] + "\"")[0][0] + " rows"));
        }

        // The dump: per schema its name, byte count and an image of its SQLite file.
        static void Export(OracleConnection c, string dump, List<string> schemas, List<string> log)
        {
            using (var w = new BinaryWriter(File.Create(dump)))
                foreach (var s in schemas.Distinct())
                {
                    if (!c.Has(s, null)) { log.Add("ORA-39165: Schema " + s + " was not found."); continue; }
                    string tmp = Path.GetTempFileName();
                    File.Delete(tmp);
                    c.Run("VACUUM \"" + s + "\" INTO @p0", tmp);
                    byte[] b = File.ReadAllBytes(tmp);
                    File.Delete(tmp);
                    w.Write(s); w.Write(b.Length); w.Write(b);
                    log.Add(". . exported schema " + s + ": " + TableList(c, s));
                }
        }

        static void Import(OracleConnection c, string dump, List<string> schemas, Dictionary<string, string> remap, string action, List<string> log)
        {
            if (!File.Exists(dump)) throw new OracleException("ORA-39002: invalid operation\nORA-31640: unable to open dump file \"" + dump + "\" for read");
            using (var r = new BinaryReader(File.OpenRead(dump)))
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    string s = r.ReadString(), t;
                    byte[] b = r.ReadBytes(r.ReadInt32());
                    if (schemas.Count > 0 && !schemas.Contains(s)) continue;
                    if (!remap.TryGetValue(s, out t)) t = s;
                    if (!c.Has(t, null)) c.Attach(t);
                    if (c.Has("main", "dba_users"))
                        c.Run("INSERT INTO main.dba_users(username, password, account_status) SELECT @p0, password, account_status FROM main.dba_users WHERE username=@p1 AND NOT EXISTS(SELECT 1 FROM main.dba_users WHERE username=@p0)", t, s);
                    string tmp = Path.GetTempFileName();
                    File.WriteAllBytes(tmp, b);
                    c.Run("ATTACH DATABASE @p0 AS dump_src", tmp);
                    try
                    {
                        var done = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        using (var tx = c.Db.BeginTransaction())
                        {
                            foreach (var o in c.Rows("SELECT type, name, tbl_name, sql FROM dump_src.sqlite_master WHERE sql IS NOT NULL AND name NOT LIKE 'sqlite%' ORDER BY type='index'"))
                            {
                                string name = (string)o[1], q = "\"" + t + "\".\"" + name + "\"";
                                string ddl = Regex.Replace((string)o[3], @"^CREATE\s+(UNIQUE\s+)?(TABLE|INDEX|VIEW|TRIGGER)\s+", x => x.Value + "\"" + t + "\".", RegexOptions.IgnoreCase);
                                if ((string)o[0] != "table") { if (done.Contains((string)o[2])) c.Run(ddl); continue; }
                                if (c.Has(t, name) && action != "REPLACE") { log.Add("Table " + t + "." + name + " exists and has been skipped"); continue; }
                                c.Run("DROP TABLE IF EXISTS " + q);
                                c.Run(ddl);
                                log.Add(". . imported " + t + "." + name + " " + c.Run("INSERT INTO " + q + " SELECT * FROM dump_src.\"" + name + "\"") + " rows");
                                done.Add(name);
                            }
                            tx.Commit();
                        }
                    }
                    finally { c.Run("DETACH DATABASE dump_src"); File.Delete(tmp); }
                }
        }
    }
}

namespace Oracle.ManagedDataAccess.Types
{
    public class OracleBlob
    {
        public OracleBlob(byte[] v) { Value = v; }
        public byte[] Value { get; private set; }
        public long Length { get { return Value.Length; } }
        /// <summary>
        /// The real OracleBlob is a Stream whose Read continues from its current Position. This one
        /// always copies from the start of the blob, so repeated calls return the same first bytes.
        /// The off argument here is the offset in buf, not in the blob.
        /// </summary>
        public int Read(byte[] buf, int off, int count) { return Read(buf, 0, off, count); }
        internal int Read(byte[] buf, int src, int off, int count)
        {
            int n = Math.Max(0, Math.Min(count, Value.Length - src));
            if (buf != null) Array.Copy(Value, src, buf, off, n);
            return n;
        }
    }
}
