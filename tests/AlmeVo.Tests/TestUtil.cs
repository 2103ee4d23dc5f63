using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace AlmeVo.Tests
{
    /// <summary>
    /// SQLite databases made from the schema that ships with the program.
    /// </summary>
    static class TestUtil
    {
        public static string Folder = Path.Combine(Path.GetTempPath(), "almevo-tests");

        public static string NewDb(string name)
        {
            Directory.CreateDirectory(Folder);
            string path = Path.Combine(Folder, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".db");
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "P6Schema.sql"));
            Exec(path, schema + "INSERT INTO PREFER(prefer_id,database_version) VALUES(1,'8.3.0');");
            return path;
        }

        public static string ConnStr(string path)
        {
            return "Data Source=" + path + ";Version=3;";
        }

        public static void Exec(string path, string sql)
        {
            using (SQLiteConnection conn = new SQLiteConnection(ConnStr(path)))
            {
                conn.Open();
                new SQLiteCommand(sql, conn).ExecuteNonQuery();
            }
        }

        public static object Scalar(string path, string sql)
        {
            using (SQLiteConnection conn = new SQLiteConnection(ConnStr(path)))
            {
                conn.Open();
                return new SQLiteCommand(sql, conn).ExecuteScalar();
            }
        }

        public static List<string> Rows(string path, string sql)
        {
            List<string> rows = new List<string>();
            using (SQLiteConnection conn = new SQLiteConnection(ConnStr(path)))
            {
                conn.Open();
                SQLiteDataReader dr = new SQLiteCommand(sql, conn).ExecuteReader();
                while (dr.Read())
                {
                    object[] values = new object[dr.FieldCount];
                    dr.GetValues(values);
                    rows.Add(string.Join("|", values));
                }
            }
            return rows;
        }
    }

    /// <summary>
    /// Answers the message boxes the program shows while it runs, recording their texts. Each
    /// box is answered with the next of Answers, else with its first button.
    /// </summary>
    class Dialogs : IDisposable
    {
        public List<string> Messages = new List<string>();
        public Queue<DialogResult> Answers = new Queue<DialogResult>();
        private volatile bool running = true;

        public Dialogs()
        {
            Thread t = new Thread(Watch);
            t.IsBackground = true;
            t.Start();
        }

        private void Watch()
        {
            while (running)
            {
                Thread.Sleep(100);
                try
                {
                    foreach (Form f in Application.OpenForms)
                    {
                        if (!f.GetType().FullName.Contains("MessageBoxForm") || !f.Visible) continue;
                        Form box = f;
                        box.Invoke((Action)(() => Answer(box)));
                        break;
                    }
                }
                catch (InvalidOperationException) { }
            }
        }

        private void Answer(Form box)
        {
            if (!box.Visible) return;
            FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            lock (Messages) Messages.Add((string)text.GetValue(box));
            DialogResult answer = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.None;
            foreach (Control c in box.Controls)
            {
                if (c is Button && (answer == DialogResult.None || c.Text.Replace("&", "").Equals(answer.ToString())))
                {
                    ((Button)c).PerformClick();
                    return;
                }
            }
        }

        public string All()
        {
            lock (Messages) return string.Join("\n", Messages);
        }

        public void Dispose()
        {
            running = false;
        }
    }
}
