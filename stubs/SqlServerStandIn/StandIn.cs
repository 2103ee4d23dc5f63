// SqlServerStandIn: a stand-in for a Microsoft SQL Server instance, used because no SQL Server can be had
// here. A console program listening on 127.0.0.1:<port> that speaks the part of TDS 7.4 that Mono's
// System.Data.SqlClient uses (pre-login without encryption, LOGIN7, SQL batches, RPC sp_executesql with
// parameters, MARS over SMP, result sets, errors) and runs each statement through System.Data.SQLite on
// <dataFolder>/<database>.db, one SQLite file per database. The T-SQL the program sends is carried over
// plainly; the server statements (BACKUP/RESTORE, USE, ALTER DATABASE, DISABLE/ENABLE TRIGGER, the
// procedures) do their work on the files. Logins are not checked: there are no server logins here.
// A key clash comes back as SQL Server's error 2627 ("… Cannot insert duplicate key …").
// Usage: mono SqlServerStandIn.exe <port> <dataFolder>   (settings: hostname "127.0.0.1,<port>",
// instance "MSSQLServer").
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Server
    {
        internal static string Dir;
        internal static readonly object Gate = new object(); // all statements run one at a time
        static readonly Dictionary<string, SQLiteConnection> open = new Dictionary<string, SQLiteConnection>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, string> DisabledTriggers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public static readonly HashSet<string> SingleUser = new HashSet<string>(StringComparer.OrdinalIgnoreCase); // databases set SINGLE_USER
        internal const string Version = "SqlServerStandIn - 15.0 on SQLite ";

        public static void Main(string[] a)
        {
            Start(int.Parse(a[0]), a[1]);
            Console.WriteLine("SqlServerStandIn on 127.0.0.1," + a[0] + " serving " + Dir);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Listens on 127.0.0.1:port on background threads; Stop() the listener to end.</summary>
        public static TcpListener Start(int port, string dataFolder)
        {
            Dir = Path.GetFullPath(dataFolder);
            SQLiteFunction.RegisterFunction(typeof(CharIndex));
            var l = new TcpListener(IPAddress.Loopback, port);
            l.Start();
            new Thread(() => {
                try { while (true) { var c = l.AcceptTcpClient(); new Thread(() => new Connection(c).Run()) { IsBackground = true }.Start(); } }
                catch (Exception) { } // listener stopped
            }) { IsBackground = true }.Start();
            return l;
        }

        internal static string File(string db) { return Path.Combine(Dir, db + ".db"); }
        internal static bool Exists(string db) { return db.Equals("master", StringComparison.OrdinalIgnoreCase) || System.IO.File.Exists(File(db)); }

        internal static SQLiteConnection Db(string db)
        {
            SQLiteConnection c;
            if (!open.TryGetValue(db, out c))
            {
                // master holds no tables here, but runs plain queries such as SELECT @@version.
                c = new SQLiteConnection(db.Equals("master", StringComparison.OrdinalIgnoreCase) ? "Data Source=:memory:" : "Data Source=" + File(db) + ";FailIfMissing=True");
                c.Open();
                open[db] = c;
            }
            return c;
        }

        internal static void Close(string db)
        {
            SQLiteConnection c;
            if (open.TryGetValue(db, out c)) { c.Close(); open.Remove(db); }
        }
    }

    // charindex(find, text) as T-SQL has it (SQLite's instr takes the arguments the other way round).
    [SQLiteFunction(Name = "charindex", Arguments = 2, FuncType = FunctionType.Scalar)]
    class CharIndex : SQLiteFunction
    {
        public override object Invoke(object[] a)
        {
            return a[0] is DBNull || a[1] is DBNull ? (object)DBNull.Value : Convert.ToString(a[1]).IndexOf(Convert.ToString(a[0]), StringComparison.OrdinalIgnoreCase) + 1;
        }
    }

    class SqlError : Exception
    {
        public int Number;
        public SqlError(int n, string m) : base(m) { Number = n; }
    }

    // Response token stream (little-endian).
    class Tokens : BinaryWriter
    {
        public int LastDone = -1, LastStatus;
        public Tokens() : base(new MemoryStream()) { }
        public byte[] Bytes { get { return ((MemoryStream)BaseStream).ToArray(); } }
        public void BVar(string s) { Write((byte)s.Length); Write(Encoding.Unicode.GetBytes(s)); }
        public void UsVar(string s) { Write((ushort)s.Length); Write(Encoding.Unicode.GetBytes(s)); }
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public void Env(byte type, string nv, string ov)
        {
            Write((byte)0xE3); Write((ushort)(3 + 2 * (nv.Length + ov.Length))); Write(type); BVar(nv); BVar(ov);
        }

        // DONE (0xFD), DONEPROC (0xFE), DONEINPROC (0xFF); status 1 MORE, 2 ERROR, 0x10 COUNT, 0x20 ATTN.
        public void Done(byte token, int status, int curCmd, long count)
        {
            Write(token); LastDone = (int)BaseStream.Position; LastStatus = status; Write((ushort)status); Write((ushort)curCmd); Write(count);
        }

        public void Error(int number, string msg)
        {
            var t = new Tokens();
            // The token always carries state 1, severity class 16 and line number 1, whatever the
            // error; SQL Server sends each error's own severity, state and the line in the batch
            // where it was raised.
            t.Write(number); t.Write((byte)1); t.Write((byte)16); t.UsVar(msg); t.BVar("SqlServerStandIn"); t.BVar(""); t.Write(1);
            Write((byte)0xAA); Write((ushort)t.Bytes.Length); Write(t.Bytes);
        }

        // A result set: COLMETADATA then ROWs. Column kinds: I int, L bigint, D decimal(38,s),
        // T datetime, B varbinary(max), S nvarchar(max).
        public void Result(string[] names, string[] decl, List<object[]> rows)
        {
            int n = names.Length;
            var kind = new char[n]; var scale = new byte[n];
            for (int i = 0; i < n; i++)
            {
                char k = '\0';
                foreach (var r in rows)
                {
                    object v = r[i];
                    if (v == null) continue;
                    char c = v is long ? ((long)v >= int.MinValue && (long)v <= int.MaxValue ? 'I' : 'L') : v is double ? 'D' : v is DateTime ? 'T' : v is byte[] ? 'B' : 'S';
                    k = k == '\0' || k == c ? c : "IL".IndexOf(k) >= 0 && "IL".IndexOf(c) >= 0 ? 'L' : "ILD".IndexOf(k) >= 0 && "ILD".IndexOf(c) >= 0 ? 'D' : 'S';
                }
                string d = decl[i] ?? "";
                if (k == '\0') k = Regex.IsMatch(d, "INT", RegexOptions.IgnoreCase) ? 'I' : Regex.IsMatch(d, "REAL|FLOA|DOUB|NUM|DEC", RegexOptions.IgnoreCase) ? 'D'
                    : Regex.IsMatch(d, "DATE|TIME", RegexOptions.IgnoreCase) ? 'T' : Regex.IsMatch(d, "BLOB", RegexOptions.IgnoreCase) ? 'B' : 'S';
                kind[i] = k;
                if (k == 'D')
                    foreach (var r in rows) if (r[i] != null) { r[i] = Convert.ToDecimal(r[i], CultureInfo.InvariantCulture); scale[i] = (byte)Math.Min(18, Math.Max(scale[i], (decimal.GetBits((decimal)r[i])[3] >> 16) & 0xFF)); }
            }
            Write((byte)0x81); Write((ushort)n);
            for (int i = 0; i < n; i++)
            {
                // Every column is sent with user type 0 and the nullable flag, and its type is
                // inferred from the values read back (any text becomes nvarchar(max), any
                // fractional number decimal(38,s)); SQL Server reports each column's declared type
                // and real nullability.
                Write(0); Write((ushort)1); // user type, flags: nullable
                switch (kind[i])
                {
                    case 'I': Write((byte)0x26); Write((byte)4); break;
                    case 'L': Write((byte)0x26); Write((byte)8); break;
                    case 'D': Write((byte)0x6A); Write((byte)17); Write((byte)38); Write(scale[i]); break;
                    case 'T': Write((byte)0x6F); Write((byte)8); break;
                    case 'B': Write((byte)0xA5); Write((ushort)0xFFFF); break;
                    default: Write((byte)0xE7); Write((ushort)0xFFFF); Write(Collation); break;
                }
                BVar(names[i]);
            }
            foreach (var r in rows)
            {
                Write((byte)0xD1);
                for (int i = 0; i < n; i++)
                {
                    object v = r[i];
                    switch (kind[i])
                    {
                        case 'I': if (v == null) Write((byte)0); else { Write((byte)4); Write(Convert.ToInt32(v)); } break;
                        case 'L': if (v == null) Write((byte)0); else { Write((byte)8); Write(Convert.ToInt64(v)); } break;
                        case 'D':
                            if (v == null) { Write((byte)0); break; }
                            decimal m = Math.Round((decimal)v, scale[i]);
                            int[] bits = decimal.GetBits(m);
                            var mant = (new BigInteger((uint)bits[2]) << 64 | new BigInteger((uint)bits[1]) << 32 | (uint)bits[0]) * BigInteger.Pow(10, scale[i] - ((bits[3] >> 16) & 0xFF));
                            var b = mant.ToByteArray();
                            Write((byte)17); Write((byte)(m < 0 ? 0 : 1)); Write(b, 0, Math.Min(16, b.Length)); Write(new byte[16 - Math.Min(16, b.Length)]);
                            break;
                        case 'T':
                            if (v == null) { Write((byte)0); break; }
                            var t = (DateTime)v;
                            Write((byte)8); Write((int)(t.Date - new DateTime(1900, 1, 1)).TotalDays); Write((uint)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3));
                            break;
                        default:
                            if (v == null) { Write(ulong.MaxValue); break; }
                            byte[] data = kind[i] == 'B' ? (v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture)))
                                : Encoding.Unicode.GetBytes(v is byte[] ? Encoding.UTF8.GetString((byte[])v) : v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(v, CultureInfo.InvariantCulture));
                            Write((ulong)data.Length);
                            if (data.Length > 0) { Write(data.Length); Write(data); }
                            Write(0);
                            break;
                    }
                }
            }
        }
    }

    // One client socket: TDS packets, bare or inside SMP (MARS) sessions.
    class Connection
    {
        class Session { public int Received, Seq; public byte Status; public MemoryStream Msg = new MemoryStream(); }
        readonly TcpClient tcp;
        Stream s;
        readonly Dictionary<int, Session> sessions = new Dictionary<int, Session>();
        string db = "master", loginDb = "master";
        byte packetId;

        public Connection(TcpClient c) { tcp = c; }

        byte[] Read(int n)
        {
            var b = new byte[n];
            for (int got = 0, k; got < n; got += k)
                if ((k = s.Read(b, got, n - got)) <= 0) throw new EndOfStreamException();
            return b;
        }

        public void Run()
        {
            try
            {
                using (tcp)
                {
                    s = tcp.GetStream();
                    while (true)
                    {
                        var h = Read(8);
                        if (h[0] == 0x53) // SMP: SYN 1, ACK 2, FIN 4, DATA 8
                        {
                            h = h.Concat(Read(8)).ToArray();
                            int sid = BitConverter.ToUInt16(h, 2), len = BitConverter.ToInt32(h, 4);
                            if (h[1] == 1) sessions[sid] = new Session();
                            else if (h[1] == 4) sessions.Remove(sid);
                            else if (h[1] == 8)
                            {
                                var p = Read(len - 16);
                                var se = sessions[sid];
                                se.Received++;
                                Smp(sid, 2, new byte[0]); // ACK: widen the client's send window
                                Packet(sid, p);
                            }
                        }
                        else Packet(-1, h.Concat(Read(((h[2] << 8) | h[3]) - 8)).ToArray());
                    }
                }
            }
            catch (Exception) { } // client gone
        }

        void Smp(int sid, byte flags, byte[] payload)
        {
            var se = sessions[sid];
            var w = new BinaryWriter(new MemoryStream());
            w.Write((byte)0x53); w.Write(flags); w.Write((ushort)sid); w.Write(16 + payload.Length);
            w.Write(flags == 8 ? ++se.Seq : se.Seq); w.Write(se.Received + 4); w.Write(payload);
            var b = ((MemoryStream)w.BaseStream).ToArray();
            s.Write(b, 0, b.Length);
        }

        void Packet(int sid, byte[] p)
        {
            Session se;
            if (!sessions.TryGetValue(sid, out se)) sessions[sid] = se = new Session();
            if (se.Msg.Length == 0) se.Status = p[1];
            se.Msg.Write(p, 8, p.Length - 8);
            if ((p[1] & 1) == 0) return;
            var m = se.Msg.ToArray();
            se.Msg = new MemoryStream();
            var t = new Tokens();
            // A reset here only switches back to the login database and sends the reset ENVCHANGE;
            // SQL Server's connection reset also clears session state such as temporary tables,
            // SET options and open transactions.
            if ((se.Status & 0x18) != 0) { db = loginDb; t.Write((byte)0xE3); t.Write((ushort)3); t.Write((byte)18); t.Write((ushort)0); } // reset connection
            switch (p[0])
            {
                case 0x12: Send(sid, PreLogin(m)); return;
                case 0x10: Login(m, t); break;
                case 0x01: case 0x03: Requests.Run(this, m, p[0] == 3, t); break;
                case 0x06: t.Done(0xFD, 0x20, 0, 0); break; // attention: every request is already answered
                default: t.Error(50000, "Unsupported TDS message type " + p[0]); t.Done(0xFD, 2, 0, 0); break;
            }
            Send(sid, t.Bytes);
        }

        void Send(int sid, byte[] data)
        {
            // Replies are cut into 4096-byte packets whatever size LOGIN7 asked for; SQL Server
            // uses the packet size the client requests.
            const int size = 4096;
            for (int off = 0; off == 0 || off < data.Length; off += size - 8)
            {
                int n = Math.Min(size - 8, data.Length - off);
                var pk = new byte[n + 8];
                pk[0] = 4; pk[1] = (byte)(off + n >= data.Length ? 1 : 0); pk[2] = (byte)((n + 8) >> 8); pk[3] = (byte)(n + 8);
                pk[5] = 51; pk[6] = ++packetId;
                Array.Copy(data, off, pk, 8, n);
                if (sid < 0) s.Write(pk, 0, pk.Length); else Smp(sid, 8, pk);
                if (n == 0) break;
            }
        }

        static byte[] PreLogin(byte[] m)
        {
            bool mars = false;
            for (int i = 0; m[i] != 0xFF; i += 5)
                if (m[i] == 4) mars = m[(m[i + 1] << 8) | m[i + 2]] == 1;
            // VERSION 15.0, ENCRYPTION 2 (not supported), INSTOPT 0, MARS as asked.
            return new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 15, 0, 0, 0, 0, 0, 2, 0, (byte)(mars ? 1 : 0) };
        }

        void Login(byte[] m, Tokens t)
        {
            int off = BitConverter.ToUInt16(m, 68), len = BitConverter.ToUInt16(m, 70);
            string name = len == 0 ? "master" : Encoding.Unicode.GetString(m, off, 2 * len);
            if (!Server.Exists(name))
            {
                t.Error(4060, "Cannot open database \"" + name + "\" requested by the login. The login failed.");
                t.Done(0xFD, 2, 0, 0);
                return;
            }
            db = loginDb = name;
            t.Env(1, name, "master");
            t.Write((byte)0xE3); t.Write((ushort)8); t.Write((byte)7); t.Write((byte)5); t.Write(Tokens.Collation); t.Write((byte)0);
            // The packet size change always reports 4096 as both new and old value, so a client
            // asking for another size is held to 4096 here.
            t.Env(4, "4096", "4096");
            var prog = "SqlServerStandIn";
            t.Write((byte)0xAD); t.Write((ushort)(10 + 2 * prog.Length)); t.Write((byte)1);
            t.Write(new byte[] { 0x74, 0, 0, 4 }); t.BVar(prog); t.Write(new byte[] { 15, 0, 0, 0 });
            t.Done(0xFD, 0, 0, 0);
        }

        internal string Database { get { return db; } set { db = value; } }
    }
}

namespace SqlServerStandIn
{
    // SQL batches and RPC sp_executesql: split into statements, carry T-SQL over to SQLite, run the
    // server statements on the files.
    static class Requests
    {
        const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        const string Name = @"(\[(?:[^\]]|\]\])+\]|[^\s;]+)", Disk = @"disk\s*=\s*(N?'(?:[^']|'')*'|@\w+)";

        public static void Run(Connection c, byte[] m, bool rpc, Tokens t)
        {
            var ps = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            var r = new BinaryReader(new MemoryStream(m));
            r.ReadBytes(r.ReadInt32() - 4); // ALL_HEADERS
            string sql = null;
            byte done = rpc ? (byte)0xFF : (byte)0xFD;
            bool failed = false;
            lock (Server.Gate)
                try
                {
                    if (!rpc) sql = Encoding.Unicode.GetString(r.ReadBytes(m.Length - (int)r.BaseStream.Position));
                    else
                    {
                        int n = r.ReadUInt16();
                        string proc = n == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "?") : Encoding.Unicode.GetString(r.ReadBytes(2 * n));
                        // Any RPC other than sp_executesql fails with 2812 here, while SQL Server
                        // runs whichever stored procedure the RPC names.
                        if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) throw new SqlError(2812, "Could not find stored procedure '" + proc + "'.");
                        r.ReadUInt16(); // option flags
                        for (int i = 0; r.BaseStream.Position < m.Length; i++)
                        {
                            string pn = Encoding.Unicode.GetString(r.ReadBytes(2 * r.ReadByte()));
                            r.ReadByte(); // status flags
                            object v = Value(r);
                            if (i == 0) sql = (string)v; else if (i > 1) ps[pn] = v; // i == 1: the parameter declarations
                        }
                    }
                    // The first failing statement ends the whole batch, so later statements never
                    // run; SQL Server, with XACT_ABORT off, goes on after statement-level errors
                    // such as a duplicate key.
                    foreach (var st in Split(sql)) Statement(c, st, ps, t, done);
                }
                catch (Exception e)
                {
                    var se = e as SqlError;
                    // Every SQLite UNIQUE failure, a unique index included, comes back as 2627,
                    // where SQL Server reports a unique index violation as 2601.
                    if (se == null && e.Message.Contains("UNIQUE constraint failed")) se = new SqlError(2627, "Violation of PRIMARY KEY constraint. Cannot insert duplicate key (" + e.Message + ").");
                    t.Error(se != null ? se.Number : 50000, Regex.Replace((se ?? e).Message, @"\r?\n", ": "));
                    t.Done(done, 2, 0, 0);
                    failed = true;
                }
            if (rpc) { t.Write((byte)0x79); t.Write(failed ? -6 : 0); t.Done(0xFE, failed ? 2 : 0, 0, 0); }
            else if (t.LastDone < 0) t.Done(0xFD, 0, 0, 0);
            else { t.Seek(t.LastDone, SeekOrigin.Begin); t.Write((ushort)(t.LastStatus & ~1)); t.Seek(0, SeekOrigin.End); } // last DONE: no MORE
        }

        // A parameter value: TYPE_INFO then the value (the types SqlParameter sends for .NET values).
        static object Value(BinaryReader r)
        {
            byte t = r.ReadByte();
            switch (t)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: // INTN, BITN, FLTN, DATETIMN
                    {
                        r.ReadByte();
                        int n = r.ReadByte();
                        if (n == 0) return null;
                        var b = r.ReadBytes(n);
                        if (t == 0x68) return b[0] != 0;
                        if (t == 0x6D) return n == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                        if (t == 0x6F) return n == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2))
                                : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
                        return n == 1 ? b[0] : n == 2 ? BitConverter.ToInt16(b, 0) : n == 4 ? BitConverter.ToInt32(b, 0) : (object)BitConverter.ToInt64(b, 0);
                    }
                case 0x6A: case 0x6C: // DECIMALN, NUMERICN
                    {
                        r.ReadBytes(2);
                        int scale = r.ReadByte(), n = r.ReadByte();
                        if (n == 0) return null;
                        bool pos = r.ReadByte() == 1;
                        var v = (decimal)new BigInteger(r.ReadBytes(n - 1).Concat(new byte[] { 0 }).ToArray()) / (decimal)BigInteger.Pow(10, scale);
                        return (double)(pos ? v : -v); // SQLite keeps numbers as REAL
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD: // n/var/char, var/binary
                    {
                        int max = r.ReadUInt16();
                        if (t != 0xA5 && t != 0xAD) r.ReadBytes(5);
                        byte[] b;
                        if (max != 0xFFFF) { int n = r.ReadUInt16(); b = n == 0xFFFF ? null : r.ReadBytes(n); }
                        else if (r.ReadUInt64() == ulong.MaxValue) b = null;
                        else { var ms = new MemoryStream(); for (int n; (n = r.ReadInt32()) > 0;) ms.Write(r.ReadBytes(n), 0, n); b = ms.ToArray(); }
                        return b == null ? null : t == 0xA5 || t == 0xAD ? b : t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(b) : (object)Encoding.Default.GetString(b);
                    }
                case 0x63: case 0x23: case 0x22: // NTEXT, TEXT, IMAGE
                    {
                        r.ReadInt32();
                        if (t != 0x22) r.ReadBytes(5);
                        int n = r.ReadInt32();
                        if (n == -1) return null;
                        var b = r.ReadBytes(n);
                        return t == 0x22 ? b : t == 0x63 ? Encoding.Unicode.GetString(b) : (object)Encoding.Default.GetString(b);
                    }
            }
            throw new SqlError(8016, "Parameter type 0x" + t.ToString("X2") + " is not supported by the stand-in.");
        }

        // Statements split at ';' outside quotes and brackets.
        static IEnumerable<string> Split(string sql)
        {
            var sb = new StringBuilder();
            char q = '\0';
            foreach (char ch in sql)
            {
                if (q != '\0') { if (ch == q) q = '\0'; }
                else if (ch == '\'' || ch == '"') q = ch;
                else if (ch == '[') q = ']';
                else if (ch == ';') { yield return sb.ToString(); sb.Clear(); continue; }
                sb.Append(ch);
            }
            yield return sb.ToString();
        }

        static string Unquote(string name)
        {
            return name.StartsWith("[") ? name.Substring(1, name.Length - 2).Replace("]]", "]") : name;
        }

        static string Path(string v, Dictionary<string, object> ps)
        {
            string p = v.StartsWith("@") ? Convert.ToString(ps.ContainsKey(v) ? ps[v] : null) : Regex.Replace(v, "^N?'|'$", "", I).Replace("''", "'");
            return p.Replace('\\', '/'); // the program joins paths with '\'
        }

        static string Backup(string v, Dictionary<string, object> ps)
        {
            string p = Path(v, ps);
            if (!File.Exists(p)) throw new SqlError(3201, "Cannot open backup device '" + p + "'. Operating system error 2(The system cannot find the file specified.).");
            var head = new byte[16];
            using (var f = File.OpenRead(p)) f.Read(head, 0, 16);
            if (Encoding.ASCII.GetString(head) != "SQLite format 3\0") throw new SqlError(3241, "The media family on device '" + p + "' is incorrectly formed. SQL Server cannot process this media family.");
            return p;
        }

        static string Existing(string name)
        {
            name = Unquote(name);
            if (!Server.Exists(name)) throw new SqlError(911, "Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            return name;
        }

        static void Statement(Connection c, string st, Dictionary<string, object> ps, Tokens t, byte done)
        {
            st = st.Trim();
            Match m;
            if ((m = Regex.Match(st, @"^begin\s+(?!tran)(.*)$", I)).Success) st = m.Groups[1].Value.Trim(); // "Begin USE x;...;end;"
            if (st.Length == 0 || st.Equals("end", StringComparison.OrdinalIgnoreCase)) return;
            if ((m = Regex.Match(st, @"^use\s+" + Name + "$", I)).Success)
            {
                string old = c.Database;
                c.Database = Existing(m.Groups[1].Value);
                t.Env(1, c.Database, old);
            }
            else if ((m = Regex.Match(st, @"^exec(?:ute)?\s+(?:dbo\.)?(\w+)(.*)$", I)).Success)
            {
                switch (m.Groups[1].Value.ToLowerInvariant())
                {
                    case "sp_change_users_login":
                        // Reports database users whose server login is missing. The stand-in has no server
                        // logins or database users, so the report is empty and 'update_one' has nothing to relink.
                        if (Regex.IsMatch(m.Groups[2].Value, "report", I))
                        {
                            t.Result(new[] { "UserName", "UserSID" }, new[] { "TEXT", "BLOB" }, new List<object[]>());
                            t.Done(done, 0x11, 0xC1, 0);
                            return;
                        }
                        break;
                    case "system_monitor": case "data_monitor": case "initialize_background_procs":
                        // The database's background procedures (monitoring, scheduled clean-up jobs). The SQLite
                        // schema holds no job queue, monitor or audit tables (SETTINGS' USESSAUD keep interval has
                        // no USESSAUD table to clean), so they succeed doing nothing.
                        Server.Db(c.Database);
                        break;
                    default: throw new SqlError(2812, "Could not find stored procedure '" + m.Groups[1].Value + "'.");
                }
            }
            else if ((m = Regex.Match(st, @"^(disable|enable)\s+trigger\s+" + Name + @"\s+on\s+" + Name + "$", I)).Success)
            {
                // SQLite cannot disable a trigger: drop it and keep its SQL until it is enabled again.
                // A database without the trigger has nothing to disable.
                var db = Server.Db(c.Database);
                string name = Unquote(m.Groups[2].Value), key = c.Database + "." + name, sql;
                if (m.Groups[1].Value.ToLowerInvariant() == "disable")
                {
                    using (var cmd = new SQLiteCommand("SELECT sql FROM sqlite_master WHERE type='trigger' AND name=@n COLLATE NOCASE", db))
                    {
                        cmd.Parameters.AddWithValue("@n", name);
                        if ((sql = cmd.ExecuteScalar() as string) != null)
                        {
                            Server.DisabledTriggers[key] = sql;
                            cmd.CommandText = "DROP TRIGGER \"" + name.Replace("\"", "\"\"") + "\"";
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                else if (Server.DisabledTriggers.TryGetValue(key, out sql))
                {
                    using (var cmd = new SQLiteCommand(sql, db)) cmd.ExecuteNonQuery();
                    Server.DisabledTriggers.Remove(key);
                }
            }
            else if ((m = Regex.Match(st, @"^alter\s+database\s+" + Name + @"\s+set\s+(single_user|multi_user)\b", I)).Success)
            {
                // Statements run one at a time here: single/multi user is only recorded.
                string name = Existing(m.Groups[1].Value);
                if (m.Groups[2].Value.ToLowerInvariant() == "single_user") Server.SingleUser.Add(name); else Server.SingleUser.Remove(name);
            }
            else if ((m = Regex.Match(st, @"^backup\s+database\s+" + Name + @"\s+to\s+" + Disk, I)).Success)
            {
                string name = Existing(m.Groups[1].Value), p = Path(m.Groups[2].Value, ps);
                // The backup device receives a plain copy of the SQLite file rather than SQL
                // Server backup media, so only this program's RESTORE, which checks for the SQLite
                // header, can read it back.
                File.Copy(Server.File(name), p, true); // WITH INIT or not, the file holds this one backup
            }
            else if ((m = Regex.Match(st, @"^restore\s+filelistonly\s+from\s+" + Disk, I)).Success)
            {
                // The backup is a copy of one SQLite file; its log file is SQLite's rollback journal.
                string p = Backup(m.Groups[1].Value, ps), name = System.IO.Path.GetFileNameWithoutExtension(p);
                t.Result(new[] { "LogicalName", "PhysicalName", "Type" }, new[] { "TEXT", "TEXT", "TEXT" }, new List<object[]> {
                    new object[] { name, Server.File(name), "D" }, new object[] { name + "_log", Server.File(name) + "-journal", "L" } });
                t.Done(done, 0x11, 0xC1, 2);
                return;
            }
            else if ((m = Regex.Match(st, @"^restore\s+database\s+" + Name + @"\s+from\s+" + Disk, I)).Success)
            {
                // Database X always lives in <dataFolder>/X.db, so MOVE clauses only need their folder to exist.
                string name = Unquote(m.Groups[1].Value), p = Backup(m.Groups[2].Value, ps);
                if (name.Equals(c.Database, StringComparison.OrdinalIgnoreCase))
                    throw new SqlError(3102, "RESTORE cannot process database '" + name + "' because it is in use by this session. It is recommended that the master database be used when performing this operation.");
                foreach (Match mv in Regex.Matches(st, @"\bmove\s+\S+\s+to\s+(N?'(?:[^']|'')*'|@\w+)", I))
                    if (!Directory.Exists(System.IO.Path.GetDirectoryName(Path(mv.Groups[1].Value, ps))))
                        throw new SqlError(5133, "Directory lookup for the file \"" + Path(mv.Groups[1].Value, ps) + "\" failed with the operating system error 3(The system cannot find the path specified.).");
                Server.Close(name);
                // The data file is replaced only after Close drops any cached connection to it; a
                // RESTORE of a database that another connection is using succeeds here, where SQL
                // Server refuses it while the database is in use.
                File.Copy(p, Server.File(name), true);
            }
            else { Sqlite(c, st, ps, t, done); return; }
            t.Done(done, 1, 0, 0);
        }

        static void Sqlite(Connection c, string st, Dictionary<string, object> ps, Tokens t, byte done)
        {
            using (var cmd = new SQLiteCommand(Translate(st), Server.Db(c.Database)))
            {
                foreach (var p in ps) cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                // The statement runs as written after Translate, so T-SQL that SQLite does not
                // accept fails with SQLite's message under number 50000 instead of the SQL Server
                // error number for it.
                using (var r = cmd.ExecuteReader())
                {
                    if (r.FieldCount == 0) { r.Close(); t.Done(done, 0x11, 0xC3, Math.Max(0, r.RecordsAffected)); return; }
                    var names = new string[r.FieldCount]; var decl = new string[r.FieldCount];
                    for (int i = 0; i < names.Length; i++) { names[i] = r.GetName(i); decl[i] = r.GetDataTypeName(i); }
                    var rows = new List<object[]>();
                    while (r.Read())
                    {
                        var row = new object[names.Length];
                        for (int i = 0; i < row.Length; i++)
                            switch (r.GetFieldAffinity(i))
                            {
                                case TypeAffinity.Null: break;
                                case TypeAffinity.Int64: row[i] = r.GetInt64(i); break;
                                case TypeAffinity.Double: row[i] = r.GetDouble(i); break;
                                // CALENDAR.clndr_data is text on SQL Server: the program reads it with GetString.
                                case TypeAffinity.Blob: var b = new byte[r.GetBytes(i, 0, null, 0, 0)]; r.GetBytes(i, 0, b, 0, b.Length);
                                    row[i] = names[i].Equals("clndr_data", StringComparison.OrdinalIgnoreCase) ? Encoding.UTF8.GetString(b) : (object)b; break;
                                default:
                                    string s = r.GetString(i);
                                    DateTime d;
                                    row[i] = Regex.IsMatch(decl[i] ?? "", "DATE|TIME", I) && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : (object)s;
                                    break;
                            }
                        rows.Add(row);
                    }
                    t.Result(names, decl, rows);
                    t.Done(done, 0x11, 0xC1, rows.Count);
                }
            }
        }

        // T-SQL carried over to SQLite: [names] -> "names", N'..' -> '..', OPTION(MAXRECURSION n) dropped
        // (SQLite's recursive CTEs have no limit), @@version, DELETE without FROM.
        static string Translate(string st)
        {
            var sb = new StringBuilder();
            char q = '\0';
            for (int i = 0; i < st.Length; i++)
            {
                char ch = st[i];
                if (q == ']')
                {
                    if (ch != ']') sb.Append(ch == '"' ? "\"\"" : ch.ToString());
                    else if (i + 1 < st.Length && st[i + 1] == ']') { sb.Append(']'); i++; }
                    else { sb.Append('"'); q = '\0'; }
                    continue;
                }
                if (q != '\0') { if (ch == q) q = '\0'; }
                else if (ch == '[') { sb.Append('"'); q = ']'; continue; }
                else if (ch == '\'' || ch == '"')
                {
                    q = ch;
                    if (ch == '\'' && sb.Length > 0 && (sb[sb.Length - 1] == 'N' || sb[sb.Length - 1] == 'n') && (sb.Length == 1 || !(char.IsLetterOrDigit(sb[sb.Length - 2]) || sb[sb.Length - 2] == '_')))
                        sb.Length--;
                }
                sb.Append(ch);
            }
            string s = Regex.Replace(sb.ToString(), @"\bOPTION\s*\(\s*MAXRECURSION\s+\d+\s*\)", "", I);
            s = Regex.Replace(s, @"@@version\b", "'" + Server.Version + SQLiteConnection.SQLiteVersion + "'", I);
            // ORDER BY a bare name takes the select list's column of that name, as the server does.
            if (Regex.IsMatch(s, @"\bORDER\s+BY\s+\w+\s*$", I))
                s = Regex.Replace(s, @"^(\s*SELECT\b(?:(?!\bFROM\b).)*?\b(\w+\.)(\w+)\b.*\bORDER\s+BY\s+)\3\s*$", "$1$2$3", I);
            return Regex.Replace(s, @"^\s*DELETE\s+(?!FROM\b)", "DELETE FROM ", I);
        }
    }
}
