/*
 * Shared helpers for the tests. Exec and Table open their own Firebird connection from environment
 * variables each time. Get, Call and Tick reach the window's private fields and handlers by
 * reflection. NewForm writes setting.txt beside the test program before constructing Form1, which
 * reads it. All tests share one database and one setting file, and parallel runs are switched off
 * by the assembly attribute.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Fcalc;
using FirebirdSql.Data.FirebirdClient;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Fcalc.Tests {
    /// <summary>The test database (made by db/setup.sh, see tests/run) and the program as it starts on it.</summary>
    static class Db {
        /// <summary>
        /// Alias and user fall back to a fixed name when their variables are unset; Password has no
        /// fallback and is then null.
        /// </summary>
        public static readonly string Alias = Environment.GetEnvironmentVariable("FCALC_TEST_DB") ?? "FCALCTEST";
        public static readonly string User = Environment.GetEnvironmentVariable("FCALC_TEST_USER") ?? "FCALCTEST";
        public static readonly string Password = Environment.GetEnvironmentVariable("FCALC_PASSWORD");

        static string ConnectionString() {
            FbConnectionStringBuilder csb = new FbConnectionStringBuilder();
            csb.DataSource = "localhost";
            csb.Database = Alias;
            csb.UserID = User;
            csb.Password = Password;
            return csb.ToString();
        }

        /// <summary>
        /// Statements run in the given order on one connection; an exception from one stops those
        /// after it.
        /// </summary>
        public static void Exec(params string[] sql) {
            using (FbConnection conn = new FbConnection(ConnectionString())) {
                conn.Open();
                foreach (string s in sql) {
                    new FbCommand(s, conn).ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Fill opens the closed connection itself and closes it again when done.
        /// </summary>
        public static DataTable Table(string sql) {
            DataTable dt = new DataTable();
            using (FbDataAdapter da = new FbDataAdapter(sql, new FbConnection(ConnectionString()))) {
                da.Fill(dt);
            }
            return dt;
        }

        /// <summary>
        /// Returns null for no rows and "" for a DBNull cell, and numbers as their text, so callers
        /// compare strings such as "0".
        /// </summary>
        public static string Value(string sql) {
            DataTable dt = Table(sql);
            return dt.Rows.Count == 0 ? null : dt.Rows[0][0].ToString();
        }

        /// <summary>Empties the data tables and sets the rows the program starts with.</summary>
        public static void Reset() {
            // SYSTEMSTATE and FCALC keep their rows and are only set back. The heartbeat test
            // shows TIMEINTERVALL read as seconds (7 becomes 7000 ms).
            foreach (string t in new[] { "PUNCHES", "EMP", "CALCDAILY", "TCLS", "PCAT", "SCHEDULE", "PASS", "BREAK",
                "PUNCHESROUNDING", "CONTRACT", "EMPL_CONTRACT", "CONTRACT_INSTR", "CALENDERINFO", "CONTRACT_DAYTYPE",
                "DAYTYPE_INSTR", "DAYTYPE_CONDITION", "FCALCSW", "LANGUAGE", "TRANSLATION" }) {
                Exec("DELETE FROM " + t);
            }
            Exec("UPDATE SYSTEMSTATE SET STATE = 0, TIMEINTERVALL = 10", "UPDATE FCALC SET STATECURRENT = NULL, REVISION = NULL");
        }

        public static string Setting(string dir) {
            return Path.Combine(dir, "setting.txt");
        }

        public static void SaveSetting(string dir, string password, string id) {
            new Crypt().Save_Setting(Setting(dir), "localhost", "3050", Alias, User, password, id, "50", "1");
        }

        /// <summary>The program's window as Program.Main makes and shows it (its Shown hides it to the tray),
        /// from the setting.txt beside the program; its timer is stopped so that a test runs its ticks itself.</summary>
        public static Form1 NewForm(string password = null, string id = "1") {
            // Form1 reads its setting from Application.StartupPath, so the file is written there
            // first. The timer is stopped before Show, so only Tick runs rounds.
            SaveSetting(Application.StartupPath, password ?? Password, id);
            Form1 f = new Form1();
            Get<Timer>(f, "timer1").Stop();
            f.Show();
            return f;
        }

        /// <summary>Opens the settings window from the tray menu, as the user does.</summary>
        public static void OpenSettings(Form1 f) {
            Get<ToolStripMenuItem>(f, "Setting").PerformClick();
        }

        public static T Get<T>(object o, string field) {
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// The TargetInvocationException is unwrapped so a test sees the handler's own exception.
        /// </summary>
        public static object Call(object o, string method, params object[] args) {
            try {
                return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(o, args);
            } catch (TargetInvocationException e) {
                throw e.InnerException;
            }
        }

        public static void Tick(Form1 f) {
            Call(f, "timer1_Tick", null, EventArgs.Empty);
        }

        /// <summary>Runs action; answers the message box it opens with answer and returns the box's text.</summary>
        public static string MessageBox(Action action, DialogResult answer) {
            // A Windows Forms timer ticks only while a message loop runs, which the modal box
            // opened by action supplies. The first visible form other than Form1 gives its
            // msgbox_text field, or its caption if it has none. Setting DialogResult then closes
            // it. The text stays null if no box opened.
            string text = null;
            Timer watch = new Timer();
            watch.Interval = 100;
            watch.Tick += delegate {
                foreach (Form box in Application.OpenForms) {
                    if (box is Form1 || !box.Visible) continue;
                    FieldInfo msg = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    text = msg == null ? box.Text : msg.GetValue(box).ToString();
                    watch.Stop();
                    box.DialogResult = answer;
                    return;
                }
            };
            watch.Start();
            action();
            watch.Stop();
            return text;
        }
    }
}
