/*
 * Each test resets the database, builds the tray window with Db.NewForm and works its menus,
 * buttons and timer by reflection. It then checks controls, the FCALC row for id 1, setting.txt
 * and the log. The update test runs the real program under mono in a copied folder. The exit test
 * runs the window on its own thread and checks only the database, log and setting file afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Fcalc.Tests {
    /// <summary>The jobs of the tray program and its settings window, on the test database.</summary>
    public class ProgramTests {
        public ProgramTests() {
            Db.Reset();
        }

        [Fact]
        public void StartsInTheTrayConnected() {
            // Shown hides the window, so only the tray icon is visible. Both warning labels stay
            // hidden while the connection and id 1 are good.
            using (Form1 f = Db.NewForm()) {
                Assert.True(Db.Get<NotifyIcon>(f, "notifyIcon1").Visible);
                Assert.False(f.Visible);
                Assert.False(Db.Get<ToolStripStatusLabel>(f, "StripConn").Available);
                Assert.False(Db.Get<ToolStripStatusLabel>(f, "StripId").Available);
                Assert.Equal("0", Db.Value("SELECT STATECURRENT FROM FCALC WHERE ID = 1"));
                Assert.True(File.Exists(Path.Combine(Application.StartupPath, "debug_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt")));
            }
        }

        [Fact]
        public void SettingMenuShowsTheSettingsAndClosingHidesThem() {
            using (Form1 f = Db.NewForm()) {
                Assert.False(f.Visible);
                Db.OpenSettings(f);
                Assert.True(f.Visible);
                Assert.Equal("localhost", Db.Get<TextBox>(f, "txt_Hostname").Text);
                Assert.Equal("3050", Db.Get<TextBox>(f, "txtBoxPort").Text);
                Assert.Equal(Db.Alias, Db.Get<TextBox>(f, "txt_Path").Text);
                Assert.Equal(Db.User, Db.Get<TextBox>(f, "txt_User_Name").Text);
                Assert.Equal(Db.Password, Db.Get<TextBox>(f, "txt_Password").Text);
                Assert.Equal("1", Db.Get<TextBox>(f, "txtId").Text);
                Assert.Equal("50", Db.Get<VelraNix.TextBoxNr>(f, "txtBoxBal").Text);
                // Closing only hides the window; it is not disposed, so the menu can show it
                // again.
                f.Close();
                Assert.False(f.Visible);
                Assert.False(f.IsDisposed);
            }
        }

        [Fact]
        public void SaveWritesTheSettingAndUndoReloadsIt() {
            using (Form1 f = Db.NewForm()) {
                // A changed field enables Save. Saving writes setting.txt and load and disables
                // the button until the next change.
                Db.Get<VelraNix.TextBoxNr>(f, "txtBoxBal").Text = "70";
                Assert.True(Db.Get<ToolStripButton>(f, "btnSAve").Enabled);
                Db.Get<ToolStripButton>(f, "btnSAve").PerformClick();
                Assert.False(Db.Get<ToolStripButton>(f, "btnSAve").Enabled);
                Assert.Equal("70", f.load);

                Db.Get<TextBox>(f, "txt_Hostname").Text = "elsewhere";
                Db.Get<ToolStripButton>(f, "btnReload").PerformClick();
                Assert.Equal("localhost", Db.Get<TextBox>(f, "txt_Hostname").Text);
            }
            // A fresh Form1 reads setting.txt again, which proves 70 reached the file.
            using (Form1 f = new Form1()) {
                Assert.Equal("70", f.load);
                Assert.Equal("70", Db.Get<VelraNix.TextBoxNr>(f, "txtBoxBal").Text);
            }
        }

        [Fact]
        public void CryptReadsWhatItSavedAndKeepsTheDefaultsOtherwise() {
            string dir = Path.Combine(Path.GetTempPath(), "fcalc-crypt-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try {
                Crypt crypt = new Crypt();
                string host = "h", port = "p", path = "d", user = "u", pass = "w", id = "i", load = "l", lang = "g";
                // A missing file gives false and leaves every ref value as passed in.
                Assert.False(crypt.load_setting(Db.Setting(dir), ref host, ref port, ref path, ref user, ref pass, ref id, ref load, ref lang));
                Assert.Equal("h", host);

                crypt.Save_Setting(Db.Setting(dir), "db.example", "3051", "ALIAS", "USER", "pass", "7", "30", "2");
                Assert.DoesNotContain("db.example", File.ReadAllText(Db.Setting(dir)));
                Assert.True(crypt.load_setting(Db.Setting(dir), ref host, ref port, ref path, ref user, ref pass, ref id, ref load, ref lang));
                Assert.Equal(new[] { "db.example", "3051", "ALIAS", "USER", "7", "30", "2" }, new[] { host, port, path, user, id, load, lang });

                // a password may hold '=' and ';'
                crypt.Save_Setting(Db.Setting(dir), "db.example", "3051", "ALIAS", "USER", "a=b;c", "7", "30", "2");
                Assert.True(crypt.load_setting(Db.Setting(dir), ref host, ref port, ref path, ref user, ref pass, ref id, ref load, ref lang));
                Assert.Equal(new[] { "ALIAS", "a=b;c", "7" }, new[] { path, pass, id });

                // A file that does not decode gives false and keeps the defaults.
                File.WriteAllText(Db.Setting(dir), "SQLServer=plain;broken");
                string host2 = "default";
                Assert.False(crypt.load_setting(Db.Setting(dir), ref host2, ref port, ref path, ref user, ref pass, ref id, ref load, ref lang));
                Assert.Equal("default", host2);
            } finally {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void TestConnectionGivesItsThreeAnswers() {
            using (Form1 f = Db.NewForm()) {
                Db.OpenSettings(f);
                // The three answers are told apart by message text: all good, connection good but
                // id 99 refused, and no connection. The last two also show their warning label.
                Action test = delegate { Db.Call(f, "btn_Test_Click", null, EventArgs.Empty); };
                Assert.Equal("Database Connection OK", Db.MessageBox(test, DialogResult.OK));

                // a failed statement shows on the connection the program holds
                Assert.False(f.sql.command("SELECT NOTHING FROM NOWHERE"));
                Assert.False(f.sql.Database_OK);
                Assert.NotEqual("", f.sql.message);

                Db.Get<TextBox>(f, "txtId").Text = "99";
                Assert.Equal("Database Conn. Ok, Id wrong", Db.MessageBox(test, DialogResult.OK));
                Assert.True(Db.Get<ToolStripStatusLabel>(f, "StripId").Visible);

                Db.Get<TextBox>(f, "txt_Password").Text = "wrong";
                Assert.Equal("No Database Connection", Db.MessageBox(test, DialogResult.OK));
                Assert.True(Db.Get<ToolStripStatusLabel>(f, "StripConn").Visible);
            }
        }

        [Fact]
        public void LanguageBoxListsLanguagesAndRelabelsTheWindow() {
            // LANGUAGE rows list as "id name". Translations are keyed by language, section and
            // number. A control without a CALC_SETUP row keeps its English text, as groupBox1
            // shows.
            Db.Exec("INSERT INTO LANGUAGE VALUES (1, 'English')", "INSERT INTO LANGUAGE VALUES (2, 'Svenska')",
                "INSERT INTO TRANSLATION VALUES (2, 'CALC_SETUP', 40, 'Fcalc inställningar')",
                "INSERT INTO TRANSLATION VALUES (2, 'CALC_SETUP', 61, 'Testa anslutning')",
                "INSERT INTO TRANSLATION VALUES (2, 'CALC_SETUP', 64, 'Anslutning OK')",
                "INSERT INTO TRANSLATION VALUES (2, 'OTHER', 41, 'Fel skärm')");
            using (Form1 f = Db.NewForm()) {
                ToolStripComboBox box = Db.Get<ToolStripComboBox>(f, "cmbLang");
                Assert.Equal(new object[] { "1 English", "2 Svenska" }, new System.Collections.ArrayList(box.Items).ToArray());
                Assert.Equal(0, box.SelectedIndex);

                Db.OpenSettings(f);
                box.SelectedIndex = 1;
                Assert.Equal("Fcalc inställningar", f.Text);
                Assert.Equal("Testa anslutning", Db.Get<Button>(f, "btn_Test").Text);
                Assert.Equal("Database Setting", Db.Get<GroupBox>(f, "groupBox1").Text);
                Assert.Equal("Anslutning OK", Db.MessageBox(delegate { Db.Call(f, "btn_Test_Click", null, EventArgs.Empty); }, DialogResult.OK));
            }
        }

        [Fact]
        public void HeartbeatWritesTheRowAndSystemStateSleepsAndWakes() {
            // The first tick writes the heartbeat row and moves the private state to 1.
            using (Form1 f = Db.NewForm()) {
                Db.Tick(f);
                var row = Db.Table("SELECT * FROM FCALC WHERE ID = 1").Rows[0];
                Assert.Equal(Application.ProductVersion, row["REVISION"]);
                Assert.True((DateTime.Now - (DateTime)row["LASTRUN"]).TotalMinutes < 1);
                Assert.NotEqual("", row["IPADRESS"].ToString());
                Assert.NotEqual("", row["COMPUTER"].ToString());
                Assert.Equal("0", row["STATECURRENT"].ToString());
                Assert.Equal(1, Db.Get<int>(f, "state"));

                // On the next tick, sleep state 1 disables the menu, sets the timer to 7 seconds
                // and writes STATECURRENT 1, while state stays at 1.
                Db.Exec("UPDATE SYSTEMSTATE SET STATE = 1, TIMEINTERVALL = 7");
                Thread.Sleep(2100);
                Db.Tick(f);
                Assert.False(Db.Get<ContextMenuStrip>(f, "contextMenuStrip1").Enabled);
                Assert.Equal(7000, Db.Get<System.Windows.Forms.Timer>(f, "timer1").Interval);
                Assert.Equal("1", Db.Value("SELECT STATECURRENT FROM FCALC WHERE ID = 1"));
                Assert.Equal(1, Db.Get<int>(f, "state"));

                // Back at state 0, one tick enables the menu again and carries the round to state
                // 5.
                Db.Exec("UPDATE SYSTEMSTATE SET STATE = 0");
                Thread.Sleep(2100);
                Db.Tick(f);
                Assert.True(Db.Get<ContextMenuStrip>(f, "contextMenuStrip1").Enabled);
                Assert.Equal(5, Db.Get<int>(f, "state"));
            }
        }

        [Fact]
        public void SameVersionIsNoUpdate() {
            // An FCALCSW row with the running version makes UpdateSW return false.
            Db.Exec("INSERT INTO FCALCSW VALUES ('" + Application.ProductVersion + "', x'00')");
            using (Form1 f = Db.NewForm()) {
                Assert.False((bool)Db.Call(f, "UpdateSW"));
            }
        }

        [Fact]
        public void AnotherVersionReplacesTheProgramWhichExits() {
            // The program's dll and exe files are copied into a new folder. A fixed Random seed
            // gives the same 1000 update bytes each run, stored under a different version.
            string dir = Path.Combine(Path.GetTempPath(), "fcalc-update-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try {
                string from = Path.GetDirectoryName(typeof(Form1).Assembly.Location);
                foreach (string file in Directory.GetFiles(from)) {
                    if (file.EndsWith(".dll") || file.EndsWith(".exe")) File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
                }
                byte[] original = File.ReadAllBytes(Path.Combine(dir, "Fcalc.exe"));
                byte[] update = new byte[1000];
                new Random(3).NextBytes(update);
                Db.Exec("INSERT INTO FCALCSW VALUES ('9.9.9', x'" + BitConverter.ToString(update).Replace("-", "") + "')");
                Db.SaveSetting(dir, Db.Password, "1");

                Process p = Process.Start(new ProcessStartInfo("mono", "Fcalc.exe") { WorkingDirectory = dir, UseShellExecute = false });
                // The program gets 60 seconds to replace itself and exit; it is killed otherwise
                // so the folder can be deleted.
                bool exited = p.WaitForExit(60000);
                if (!exited) p.Kill();
                Assert.True(exited);
                Assert.Equal(update, File.ReadAllBytes(Path.Combine(dir, "Fcalc.exe")));
                Assert.Equal(original, File.ReadAllBytes(Path.Combine(dir, "Fcalc_old.exe")));
            } finally {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ExitOffersToSaveSetsTheStateAndClosesTheLog() {
            // An assertion failing on the other thread is caught here and checked on the test
            // thread, so it fails this test.
            Exception error = null;
            Thread ui = new Thread(delegate () {
                try {
                    Form1 f = Db.NewForm();
                    Db.Get<VelraNix.TextBoxNr>(f, "txtBoxBal").Text = "60";
                    string asked = Db.MessageBox(delegate { Db.Get<ToolStripMenuItem>(f, "exitToolStripMenuItem").PerformClick(); }, DialogResult.Yes);
                    Assert.Equal("Save Changes first?", asked);
                } catch (Exception e) {
                    error = e;
                }
            });
            // Windows Forms windows expect a single-threaded apartment thread.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ui.Join();
            Assert.Null(error);
            // After Exit, answered Yes to saving, STATECURRENT is 2, the log ends with the exit
            // line and load holds the saved 60.
            Assert.Equal("2", Db.Value("SELECT STATECURRENT FROM FCALC WHERE ID = 1"));
            string log = Path.Combine(Application.StartupPath, "debug_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt");
            string[] lines = File.ReadAllLines(log);
            Assert.EndsWith("INFO: Exit", lines[lines.Length - 1]);
            using (Form1 f = new Form1()) {
                Assert.Equal("60", f.load);
            }
        }
    }
}
