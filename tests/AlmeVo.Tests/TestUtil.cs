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
            // Settings_Util takes a SQLite file only when its name holds "PPMDBSQLite.db".
            string path = Path.Combine(Folder, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "-PPMDBSQLite.db");
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "P6Schema.sql"));
            Exec(path, schema + "INSERT INTO PREFER(prefer_id,database_version) VALUES(1,'8.3.0');");
            return path;
        }

        /// <summary>
        /// Points the program's settings at a database, as the connection windows save them.
        /// </summary>
        public static void UseDatabase(string dbType, string database)
        {
            Settings_Util settings = new Settings_Util();
            settings.saveSetting("database_type", dbType);
            settings.saveSetting("database", database);
        }

        /// <summary>
        /// Clicks a button or menu item held in a private field of a form, as the user does.
        /// </summary>
        public static void Click(Form form, string field)
        {
            object item = form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(form);
            if (item is ToolStripItem) ((ToolStripItem)item).PerformClick();
            else ((Button)item).PerformClick();
        }

        public static T Field<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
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
    /// Answers the modal windows the program shows while it runs. A message box is recorded in
    /// Messages and answered with the next of Answers, else with its first button; an open or
    /// save dialog gets the next of Files, else Cancel; any other window shown goes to the first
    /// of Handlers that returns true for it, once.
    /// </summary>
    class Dialogs : IDisposable
    {
        public List<string> Messages = new List<string>();
        public Queue<DialogResult> Answers = new Queue<DialogResult>();
        public Queue<string> Files = new Queue<string>();
        public List<Func<Form, bool>> Handlers = new List<Func<Form, bool>>();
        private HashSet<Form> handled = new HashSet<Form>();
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
                        if (!f.Visible || handled.Contains(f)) continue;
                        Form box = f;
                        if (f.GetType().FullName.Contains("MessageBoxForm")) box.Invoke((Action)(() => Answer(box)));
                        else if (f.GetType().FullName.Contains("DialogForm")) box.Invoke((Action)(() => AnswerFile(box)));
                        else
                        {
                            foreach (Func<Form, bool> handler in Handlers)
                            {
                                if ((bool)box.Invoke((Func<bool>)(() => running && handler(box))))
                                {
                                    handled.Add(box);
                                    break;
                                }
                            }
                            continue;
                        }
                        break;
                    }
                }
                catch (InvalidOperationException) { }
            }
        }

        // The answers run on the window's thread, which is the test's: once Dispose has run there,
        // they do nothing.
        private void Answer(Form box)
        {
            if (!running || !box.Visible) return;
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

        private void AnswerFile(Form dialog)
        {
            if (!running || !dialog.Visible) return;
            List<Control> controls = new List<Control>();
            controls.Add(dialog);
            for (int i = 0; i < controls.Count; i++) foreach (Control c in controls[i].Controls) controls.Add(c);
            string file = Files.Count > 0 ? Files.Dequeue() : null;
            foreach (Control c in controls)
            {
                if (file != null && c.GetType() == typeof(ComboBox) && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown) c.Text = file;
            }
            foreach (Control c in controls)
            {
                if (c is Button && (file == null ? c.Text == "Cancel" : c.Text == "Save" || c.Text == "Open" || c.Text == "OK"))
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
