/*
 * Keeps a hidden settings window in the tray for a Firebird connection and drives a timed worker
 * loop. The constructor loads saved settings through Crypt, builds the FireBirdSql object, fills
 * the text boxes, tests the connection, loads the language list from the database, records the
 * running state and starts timer1. Each tick checks for a newer software version about once a
 * minute and polls the info table about every two seconds for a sleep flag. When not sleeping, it
 * hands control to Calculate.Tick, whose return value becomes the next timer interval. Editing the
 * boxes enables Save and Reload, and Save, Reload and Test each replace the shared sql object.
 */
using System;
using System.Data;
using System.Windows.Forms;
using VelraNix;

namespace Fcalc {
    public partial class Form1 : Form {
        /// <summary>
        /// Query templates whose %1, %2 and similar markers are filled by plain string Replace
        /// before execution.
        /// </summary>
        public SQL_strings SQL_strings;
        private string Hostname = "localhost";
        /// <summary>
        /// These connection values are the defaults kept when no settings are loaded; load_setting
        /// overwrites them through ref parameters.
        /// </summary>
        private string Portnr = "3050";
        private string SqlPath = "VELRANIX";
        private string SqlUser = "FCALC";
        private string SqlPass = "YOUR_DB_PASSWORD";
        public string Id = "1";
        /// <summary>
        /// Stored as text, exactly as typed in txtBoxBal, whose control limits it to 0..100.
        /// </summary>
        public string load = "50";
        public DEBUG.Debug_to_file debug = null;
        /// <summary>
        /// Early start values make the first tick run both the update check and the info poll at
        /// once.
        /// </summary>
        private DateTime LastUpdateCheck = Convert.ToDateTime("2009-01-01");
        private DateTime LastInfo = Convert.ToDateTime("2009-01-01");
        private Calculate calc = null;
        /// <summary>
        /// Default messages for the connection test; language rows 63 to 66 replace them.
        /// </summary>
        private string msg_DB_OK = "Database Connection OK";
        private string msg_DB_Not_OK = "No Database Connection";
        private string msg_DB_ID = "Database Conn. Ok, Id wrong";
        private string msg_DB_Hdr = "Database Connection Test";
        private string ApplicationPath = "";
        private string CryptFile = "";
        private string lang = "1";
        /// <summary>
        /// Stays true while load_txt_boxes fills the boxes in the constructor, so textChanged does
        /// not enable Save and Reload then.
        /// </summary>
        private bool loading = true;
        /// <summary>
        /// Replaced by Save, Reload and Test; the timer always uses whichever instance was assigned
        /// last.
        /// </summary>
        public SQL sql = null;
        /// <summary>
        /// Passed by ref to Calculate.Tick, which may change it; a value of 5 makes the awake info
        /// update report 1 instead of 0.
        /// </summary>
        private int state = 0;
        private bool sleeping = false;


        public Form1() {
            InitializeComponent();
            state = 0;

            ApplicationPath = Application.StartupPath;
            // Adds a trailing separator so that file names can simply be appended.
            if (!ApplicationPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) ApplicationPath += System.IO.Path.DirectorySeparatorChar;

            debug = new DEBUG.Debug_to_file(this, ApplicationPath + "debug.txt", 1, true, true);
            debug.remove_old_debug_files(2);

            SQL_strings = new SQL_strings();

            CryptFile = ApplicationPath + "setting.txt";
            Crypt crypt = new Crypt();
            // If no settings are loaded, the port stays 3050. If the port text is not numeric,
            // int.TryParse sets p to 0.
            int p = 3050;
            if (crypt.load_setting(CryptFile, ref Hostname, ref Portnr, ref SqlPath, ref SqlUser, ref SqlPass, ref Id, ref load, ref lang)) {
                int.TryParse(Portnr, out p);
                sql = new FireBirdSql(this, Hostname, SqlPath, SqlUser, SqlPass, p, false);
            } else {
                sql = new FireBirdSql(this, Hostname, SqlPath, SqlUser, SqlPass, p, false);
            }


            // Boxes are filled while loading is still true; clearing the flag afterwards lets
            // later edits mark the form as changed.
            load_txt_boxes();
            loading = false;

            // Must run before loadCmbItems, which reads StripConn.Visible to decide whether the
            // database can be queried.
            Test_Connection();

            loadCmbItems();
            // The handler is attached only after the list is filled. The selection below does fire
            // it, which loads the language texts and enables Save and Reload.
            cmbLang.SelectedIndexChanged += new EventHandler(cmbLang_SelectedIndexChanged);
            for (int i = 0; i < cmbLang.Items.Count; i++) {
                string t = cmbLang.Items[i].ToString();

                // Items read "id name". Matching on lang plus a space means lang "1" matches "1
                // English" but not "12 …".
                if (t.StartsWith(lang + " ")) {
                    cmbLang.SelectedIndex = i;
                    break;
                }
            }



            // Turned off again because selecting the saved language above enabled them.
            btnSAve.Enabled = false;
            btnReload.Enabled = false;

            calc = new Calculate(this);
            // Writes pause value 0 for this Id before the first tick.
            Set_Running_State();
            timer1.Start();
            Visible = false;
        }

        void cmbLang_SelectedIndexChanged(object sender, EventArgs e) {
            // SelectedIndex is -1 when nothing is selected or the list was cleared.
            if (cmbLang.SelectedIndex < 0) return;

            btnSAve.Enabled = true;
            btnReload.Enabled = true;

            string t1 = cmbLang.SelectedItem.ToString();


            // Keeps the text before the first space. Items built by loadCmbItems always contain
            // one, and lang changes only if that prefix is numeric.
            t1 = t1.Substring(0, t1.IndexOf(" "));
            int tmp;
            if (int.TryParse(t1, out tmp)) {
                lang = t1;
            }

            // Each returned row pairs a TABNR with a TEXT. Known numbers set one caption, tooltip
            // or message, unknown numbers are ignored, and texts with no row keep their current
            // value.
            string SQL = SQL_strings.LoadLang;
            SQL = SQL.Replace("%1", lang);
            DataTable dt = sql.get_data_singel_command(SQL);

            foreach (DataRow a in dt.Select()) {
                string tabnr = a["TABNR"].ToString();
                string text = a["TEXT"].ToString();

                switch (tabnr) {
                    case "40":
                        this.Text = text;
                        notifyIcon1.Text = text;
                        break;
                    case "41":
                        groupBox1.Text = text;
                        break;
                    case "42":
                        btnSAve.ToolTipText = text;
                        break;
                    case "43":
                        btnReload.ToolTipText = text;
                        break;
                    case "44":
                        lblLang.Text = text;
                        break;
                    case "45":
                        Setting.Text = text;
                        break;
                    case "46":
                        exitToolStripMenuItem.Text = text;
                        break;
                    case "47":
                        label_hostname.Text = text;
                        break;
                    case "48":
                        toolTip1.SetToolTip(label_hostname, text);
                        break;
                    case "49":
                        label_portnr.Text = text;
                        break;
                    case "50":
                        toolTip1.SetToolTip(label_portnr, text);
                        break;
                    case "51":
                        label_User_name.Text = text;
                        break;
                    case "52":
                        toolTip1.SetToolTip(label_User_name, text);
                        break;
                    case "53":
                        lblId.Text = text;
                        break;
                    case "54":
                        toolTip1.SetToolTip(lblId, text);
                        break;
                    case "55":
                        Label_password.Text = text;
                        break;
                    case "56":
                        toolTip1.SetToolTip(Label_password, text);
                        break;
                    case "57":
                        label_Path.Text = text;
                        break;
                    case "58":
                        toolTip1.SetToolTip(label_Path, text);
                        break;
                    case "59":
                        lblBalance.Text = text;
                        break;
                    case "60":
                        toolTip1.SetToolTip(lblBalance, text);
                        break;
                    case "61":
                        btn_Test.Text = text;
                        break;
                    case "62":
                        toolTip1.SetToolTip(btn_Test, text);
                        break;
                    case "63":
                        msg_DB_Hdr = text;
                        break;
                    case "64":
                        msg_DB_OK = text;
                        break;
                    case "65":
                        msg_DB_ID = text;
                        break;
                    case "66":
                        msg_DB_Not_OK = text;
                        break;
                    case "67":
                        StripConn.Text = text;
                        break;
                    case "68":
                        StripId.Text = text;
                        break;
                }


            }


        }

        protected override void OnFormClosing(FormClosingEventArgs e) {

            // Unsaved edits are either saved or reverted from the file before the close is
            // handled.
            if (btnSAve.Enabled) {
                DialogResult res = MessageBox.Show("Save Changes first?", "Save Changes", MessageBoxButtons.YesNo);
                if (res == DialogResult.Yes) {
                    btnSave_Click(null, null);
                } else {
                    btnReload_Click(null, null);
                }
            }

            // A user close while the window is visible only hides it, so the program stays in the
            // tray. A user close while hidden, or any other close reason, writes the terminated
            // state and lets the form close.
            if (e.CloseReason == CloseReason.UserClosing) {
                if (Visible == true) {
                    Visible = false;
                    e.Cancel = true;
                    return;
                } else {
                    Set_Term_State();
                    base.OnFormClosing(e);
                    return;
                }
            } else {
                Set_Term_State();
                base.OnFormClosing(e);
            }
        }

        private void Set_Running_State() {

            // Errors are swallowed so startup continues without a database; the pause value is 0
            // here and 2 in Set_Term_State.
            try {
                string SQL = SQL_strings.St0SetPause;
                SQL = SQL.Replace("%1", Id);
                SQL = SQL.Replace("%2", "0");

                sql.data_command_initial(SQL);
                sql.data_command_execute();
            } catch (Exception) {
            }
        }

        private void Set_Term_State() {
            try {
                // Same template as Set_Running_State, but with pause value 2.
                string SQL = SQL_strings.St0SetPause;
                SQL = SQL.Replace("%1", Id);
                SQL = SQL.Replace("%2", "2");

                sql.data_command_initial(SQL);
                sql.data_command_execute();
            } catch (Exception) {
            }
            notifyIcon1.Visible = false; // Mono hangs at exit on a tray icon left to the finalizer
            debug.Exit();
        }

        private void Form1_Shown(object sender, EventArgs e) {
            // Hides the window again once it is first shown, so the program starts in the tray
            // only.
            Visible = false;
        }

        private void Setting_Click(object sender, EventArgs e) {
            // A second click on Setting only brings the open window forward.
            if (Visible == true) {
                Focus();
                return;
            }
            Visible = true;
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e) {
            Application.Exit();
        }

        private void load_txt_boxes() {
            txt_Hostname.Text = Hostname;
            txtBoxPort.Text = Portnr;
            txt_Password.Text = SqlPass;
            txt_Path.Text = SqlPath;
            txt_User_Name.Text = SqlUser;
            txtId.Text = Id;
            txtBoxBal.Text = load;

        }

        private void btnSave_Click(object sender, EventArgs e) {
            // Copies every box into the fields, so the saved file, the fields and the new sql
            // object all hold the same values.
            Hostname = txt_Hostname.Text;
            Portnr = txtBoxPort.Text;
            SqlPass = txt_Password.Text;
            SqlPath = txt_Path.Text;
            SqlUser = txt_User_Name.Text;
            Id = txtId.Text;
            load = txtBoxBal.Text;

            Crypt crypt = new Crypt();
            bool saved = crypt.Save_Setting(CryptFile, Hostname, Portnr, SqlPath, SqlUser, SqlPass, Id, load, lang);
            if (!saved) debug.Add_text("ERROR: Settings not saved to " + CryptFile);

            // If saving fails, both buttons stay enabled so that the user can try again.
            btnSAve.Enabled = !saved;
            btnReload.Enabled = !saved;
            int p = 3050;
            int.TryParse(Portnr, out p);
            sql = new FireBirdSql(this, Hostname, SqlPath, SqlUser, SqlPass, p, false);

        }

        private void btnReload_Click(object sender, EventArgs e) {
            Crypt crypt = new Crypt();
            int p = 3050;
            // The return value is ignored; any field that load_setting does not set keeps its
            // current value.
            crypt.load_setting(CryptFile, ref Hostname, ref Portnr, ref SqlPath, ref SqlUser, ref SqlPass, ref Id, ref load, ref lang);

            // Because loading is false here, refilling the boxes fires textChanged and enables
            // both buttons; disabling them must come after this call.
            load_txt_boxes();

            btnReload.Enabled = false;
            btnSAve.Enabled = false;
            int.TryParse(Portnr, out p);
            sql = new FireBirdSql(this, Hostname, SqlPath, SqlUser, SqlPass, p, false);
        }

        /// <summary>
        /// Shared TextChanged handler for every settings box.
        /// </summary>
        private void textChanged(object sender, EventArgs e) {
            if (loading) return;

            btnSAve.Enabled = true;
            btnReload.Enabled = true;
        }

        /// <summary>
        /// TextBoxNr raises its own delegate, which passes only the sender; this forwards it to the
        /// shared handler.
        /// </summary>
        private void txtBoxBal_textChange(object sender) {
            textChanged(null, null);
        }

        private void btn_Test_Click(object sender, EventArgs e) {
            int p = 3050;
            int.TryParse(txtBoxPort.Text, out p);
            // Tests the unsaved box values and keeps this new sql object, so later ticks use these
            // values even if they are never saved.
            sql = new FireBirdSql(this, txt_Hostname.Text, txt_Path.Text, txt_User_Name.Text, txt_Password.Text, p, false);

            bool DB_OK = Test_Connection();

            if (DB_OK) {
                MessageBox.Show(msg_DB_OK, msg_DB_Hdr);
            } else {
                // A visible StripConn means the ID query also failed, so no connection was made. A
                // hidden StripConn means the database answered but the Id row is missing.
                if (StripConn.Visible) {
                    MessageBox.Show(msg_DB_Not_OK, msg_DB_Hdr);
                } else {
                    MessageBox.Show(msg_DB_ID, msg_DB_Hdr);
                }
            }
        }

        private bool Test_Connection() {
            // Both status labels act as error markers: shown means the check failed, hidden means
            // it passed.
            StripConn.Visible = true;
            StripId.Visible = true;

            // SetInfo succeeds only when its update changes exactly one row, which proves both the
            // connection and the Id.
            bool DB_OK = SetInfo(0);
            if (DB_OK == false) {
                string SQL = SQL_strings.IdTest;
                SQL = SQL.Replace("%1", txtId.Text);
                DataTable dt = sql.get_data_singel_command(SQL);

                // A result with columns shows the query ran, so the connection works; any returned
                // row shows the Id exists. Note that this check uses txtId.Text, not the saved Id.
                if (dt.Columns.Count > 0) StripConn.Visible = false;
                if (dt.Rows.Count > 0) StripId.Visible = false;


            } else {
                StripConn.Visible = false;
                StripId.Visible = false;
            }

            // Closes the connection after every test, pass or fail.
            sql.close_connection();
            return DB_OK;
        }

        private void timer1_Tick(object sender, EventArgs e) {
            DateTime now = DateTime.Now;
            try {
                // The timer is stopped while a tick runs so that slow database work cannot overlap
                // the next tick. Every path restarts it, except the exit after an update.
                timer1.Stop();
                if ((now - LastUpdateCheck).TotalMinutes >= 1) {
                    LastUpdateCheck = now;

                    // A successful upgrade has already swapped the executable, so the program
                    // exits.
                    if (UpdateSW() == true) {
                        Application.Exit();
                        return;
                    }
                }


                if ((now - LastInfo).TotalSeconds >= 2) {
                    LastInfo = now;

                    string SQL = SQL_strings.GetInfo;

                    DataTable dt = sql.get_data_singel_command(SQL);

                    bool sleep = sleeping;
                    int interval = 1;
                    if (dt.Rows.Count > 0) {
                        // STATE "1" means sleep. TIMEINTERVALL is the sleep interval in seconds,
                        // and 0 becomes 1. With no row, the program stays awake.
                        if (dt.Rows[0]["STATE"].ToString() == "1") {
                            sleep = true;
                        } else {
                            sleep = false;
                        }
                        interval = Convert.ToInt32(dt.Rows[0]["TIMEINTERVALL"].ToString());
                    } else {
                        sleep = false;
                    }


                    if (interval == 0) interval = 1;
                    // Logs only the change into or out of sleep, not every poll.
                    if (sleeping == false) {
                        if (sleep == true) {
                            debug.Add_text("INFO: Sleep for time: " + interval);
                            sleeping = true;
                        }
                    }
                    if (sleeping == true && sleep == false) {
                        debug.Add_text("INFO: Wakeup from Sleep");
                        sleeping = false;
                    }


                    if (sleeping == true) {
                        SetInfo(1);

                        // Timer intervals are in milliseconds, so a TIMEINTERVALL of 30 gives
                        // 30000. While sleeping, the window is hidden, the tray menu is disabled
                        // and Calculate is skipped.
                        timer1.Interval = interval * 1000;
                        timer1.Start();

                        if (Visible) Visible = false;
                        contextMenuStrip1.Enabled = false;
                        return;
                    } else {
                        contextMenuStrip1.Enabled = true;
                        if (state != 5) {
                            SetInfo(0);
                        } else {
                            SetInfo(1);
                        }
                    }
                }
                // While the settings window is open, Calculate is skipped and the timer keeps its
                // current interval.
                if (Visible == true) {
                    timer1.Start();
                    return;
                }
                // Calculate decides the next interval in milliseconds and may update state.
                int i = calc.Tick(ref state);

                timer1.Interval = i;
                timer1.Start();
            } catch (Exception ex) {
                // The timer restarts with the last interval it had.
                debug.Add_text("ERROR: Exception " + ex.Message);
                timer1.Start();
            }
        }

        private void loadCmbItems() {
            cmbLang.Items.Clear();


            // Runs only when Test_Connection hid StripConn. Without a connection the list stays
            // empty, and the constructor selects nothing.
            if (StripConn.Visible == false) {
                string SQL = SQL_strings.Languages;
                DataTable dt = sql.get_data_singel_command(SQL);

                foreach (DataRow dr in dt.Select()) {
                    cmbLang.Items.Add(dr["LANG_ID"].ToString() + " " + dr["LANGUAGE"].ToString());
                }
            }

        }

        private bool UpdateSW() {
            string SQL = SQL_strings.GetInstVer;
            DataTable dt = sql.get_data_singel_command(SQL);
            // Any row whose VERSIONSW differs from this program's version triggers a download of
            // that version.
            foreach (DataRow dr in dt.Select()) {
                string ver = dr["VERSIONSW"].ToString();
                if (ver != Application.ProductVersion) {

                    string ap = Application.StartupPath;
                    if (!ap.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) ap += System.IO.Path.DirectorySeparatorChar;

                    string repl_app = ap + "Fcalc_repl.exe";
                    string org_app = ap + Application.ProductName + ".exe";
                    string Old_app = ap + "Fcalc_old.exe";

                    SQL = SQL_strings.DownLoadSW;
                    SQL = SQL.Replace("%1", ver);
                    debug.Add_text("INFO: Upgrading");
                    // The old backup is removed first because File.Move throws when the target
                    // already exists.
                    if (System.IO.File.Exists(Old_app)) System.IO.File.Delete(Old_app);


                    // Only after the download succeeds is the current executable renamed to the
                    // backup and the download moved into its place. If the download fails, the
                    // next row is tried.
                    if (sql.Read_BLOB_to_file(SQL, repl_app) == true) {
                        System.IO.File.Move(org_app, Old_app);
                        System.IO.File.Move(repl_app, org_app);
                        return true;
                    }



                }
            }
            return false;
        }

        private bool SetInfo(int State) {
            bool retOK = false;
            try {
                // Update Info table
                DateTime dateTime = DateTime.Now;
                // Zero-padded "yyyy-MM-dd HH:mm:ss" text; for example, month 3 becomes "03".
                string time = dateTime.Year.ToString() + "-" + dateTime.Month.ToString().PadLeft(2, '0') + "-" + dateTime.Day.ToString().PadLeft(2, '0') + " " + dateTime.Hour.ToString().PadLeft(2, '0') + ":" + dateTime.Minute.ToString().PadLeft(2, '0') + ":" + dateTime.Second.ToString().PadLeft(2, '0');

                // Looks up the machine name through "localhost", then resolves that name to get
                // its addresses.
                System.Net.IPHostEntry ipEntry = System.Net.Dns.GetHostEntry("localhost");
                string name = ipEntry.HostName;
                ipEntry = System.Net.Dns.GetHostEntry(name);

                string localIP = "";
                string ip = "";

                // Takes the first address that is not IPv6 link-local. If only link-local
                // addresses exist, "IPV6" is reported instead.
                foreach (System.Net.IPAddress ipAddress in ipEntry.AddressList) {
                    ip = ipAddress.ToString();
                    if (!ipAddress.IsIPv6LinkLocal) {
                        localIP = ipAddress.ToString();
                        break;
                    }
                }
                if (localIP == "" && ip != "") {
                    localIP = "IPV6";
                }

                string SQL = SQL_strings.SetInfo;
                SQL = SQL.Replace("%6", txtId.Text);
                SQL = SQL.Replace("%1", Application.ProductVersion);
                SQL = SQL.Replace("%2", time);
                SQL = SQL.Replace("%3", localIP);
                SQL = SQL.Replace("%4", name);
                SQL = SQL.Replace("%5", State.ToString());


                sql.data_command_initial(SQL);
                int i = sql.data_command_execute();
                // True only when exactly one row changed; any exception also yields false.
                if (i == 1) retOK = true;
            } catch (Exception) {
            }
            return retOK;
        }

        /// <summary>
        /// Returns "yyyy-MM-dd" with month and day padded, so July 4 gives "-07-04" after the year.
        /// </summary>
        public string DateToString(DateTime Date) {
            string DateString;

            DateString = Date.Year + "-";

            DateString += Date.Month.ToString().PadLeft(2, '0') + "-";
            DateString += Date.Day.ToString().PadLeft(2, '0');
            return DateString;
        }
    }
}
