/*
 * Runs the time calculation as a state machine that the caller drives with repeated Tick calls. A
 * load step reads the employee list and the TCLS and ACK tables, each later call counts one
 * employee's uncounted days, and after the last employee the machine idles until Pause has passed.
 * For each day CountDay turns punch and schedule rows into Algoritm structs by reflection, lets
 * algoritm.CountDay and HandleInstruction produce the system times, and writes back calculated
 * rows, rounded punches and exception flags. Tick returns the delay before its next call, derived
 * from its own run time and the load setting.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;

namespace Fcalc {
    /// <summary>
    /// Drives the calculation: state 0 reads what a round needs, state 1 calculates one employee a tick,
    /// state 5 waits before the next round.
    /// </summary>
    public class Calculate {
        /// <summary>
        /// RoundedTime and Exc are read back after algoritm.CountDay has run and are then saved;
        /// Tcls stays 0 when P_TCLS is not a number.
        /// </summary>
        public struct Punch {
            public int Type;
            public int Time;
            public int RoundedTime;
            public bool Rounded;
            public int Exc;
            public int Tcls;
        }

        /// <summary>
        /// CountEmployee moves toDayAbs into yesterdayAbs before each day, and CountDay sets
        /// toDayAbs when a day ends on an absence punch, so an absence can run on from one day to
        /// the next.
        /// </summary>
        public struct contAbs {
            public string yesterdayAbs;
            public string toDayAbs;
            public bool Active;
        }

        private const int Pause = 10000; // ms between two rounds
        private Form1 parent;
        private Algoritm algoritm = new Algoritm();
        private DataTable Emp = new DataTable();
        private DataTable TCLS = new DataTable();
        private DataTable ACK = new DataTable();
        private int EmpIndex = 0;
        private DateTime RoundEnd = DateTime.Now;

        public Calculate(Form1 p) {
            parent = p;
        }

        /// <summary>
        /// state is updated in place. An exception is logged and leaves state unchanged: state 0 is
        /// then retried, while in state 1 the failing employee is skipped because EmpIndex was
        /// already advanced.
        /// </summary>
        public int Tick(ref int state) {
            Stopwatch watch = Stopwatch.StartNew();
            try {
                switch (state) {
                    case 0:
                        Emp = parent.sql.get_data_singel_command(parent.SQL_strings.St0GetEmp);
                        TCLS = parent.sql.get_data_singel_command(parent.SQL_strings.St1_GetTCLS);
                        ACK = parent.sql.get_data_singel_command(parent.SQL_strings.St1_GetACK);
                        EmpIndex = 0;
                        state = 1;
                        break;
                    case 1:
                        // With an empty Emp the round ends on the first call in state 1.
                        if (EmpIndex < Emp.Rows.Count) {
                            EmpIndex++;
                            CountEmployee(Emp.Rows[EmpIndex - 1]["EMPNR"].ToString());
                        } else {
                            RoundEnd = DateTime.Now;
                            state = 5;
                        }
                        break;
                    default:
                        // Idle calls skip Interval and always ask for a one-second delay; once
                        // Pause has passed, state 0 starts a new round.
                        if ((DateTime.Now - RoundEnd).TotalMilliseconds >= Pause) state = 0;
                        return 1000;
                }
            } catch (Exception ex) {
                parent.debug.Add_text("ERROR: Calculate: " + ex.Message);
            }
            return Interval(watch.ElapsedMilliseconds);
        }

        // The wait that keeps the time spent calculating near the load setting (Max Average CPU Load [%])
        private int Interval(long busy) {
            int load = 50;
            // An unparsable setting means 50, and the clamp to 1..100 keeps the division below
            // from being by zero.
            if (!int.TryParse(parent.load, out load)) load = 50;
            if (load < 1) load = 1;
            if (load > 100) load = 100;
            // busy becomes load percent of busy plus wait: 200 ms busy gives 200 ms of wait at
            // load 50, 800 ms at load 20, and 0 raised to 1 at load 100.
            long wait = busy * (100 - load) / load;
            if (wait < 1) wait = 1;
            if (wait > int.MaxValue) wait = int.MaxValue;
            return (int)wait;
        }

        /// <summary>
        /// Placeholders are replaced from the highest number down, so with ten parameters %10 is
        /// filled before %1 could change its first two characters; the values go into the SQL text
        /// unchanged.
        /// </summary>
        private DataTable Get(string SQL, params string[] par) {
            for (int i = par.Length; i > 0; i--) {
                SQL = SQL.Replace("%" + i, par[i - 1]);
            }
            return parent.sql.get_data_singel_command(SQL);
        }

        /// <summary>
        /// Also fills the zero-padded form (%01 for 1) before the plain one, and throws when the
        /// command returns a negative result.
        /// </summary>
        private void Execute(string SQL, params string[] par) {
            for (int i = par.Length; i > 0; i--) {
                SQL = SQL.Replace("%" + i.ToString().PadLeft(2, '0'), par[i - 1]);
                SQL = SQL.Replace("%" + i, par[i - 1]);
            }
            parent.sql.data_command_initial(SQL);
            if (parent.sql.data_command_execute() < 0) {
                throw new Exception("SQL failed: " + SQL);
            }
        }

        private void CountEmployee(string Empnr) {
            contAbs Abs = new contAbs();
            DataTable days = Get(parent.SQL_strings.St1_GetUncounteddays, Empnr);
            foreach (DataRow day in days.Rows) {
                // An absence that runs on is carried from the employee's previous day
                Abs.yesterdayAbs = Abs.toDayAbs;
                Abs.toDayAbs = null;
                Abs.Active = false;
                CountDay(Empnr, Convert.ToDateTime(day["P_DATE"]), ref Abs);
            }
        }

        // Sets the struct's fields from the row's columns of the same name (with prefix); 1 is true
        private object Fill(object o, DataTable dt, string prefix) {
            // With no row, every field keeps its default of false or 0; only the first row is ever
            // read.
            if (dt.Rows.Count == 0) return o;
            DataRow r = dt.Rows[0];
            foreach (FieldInfo f in o.GetType().GetFields()) {
                // o is a boxed struct, so SetValue changes the box that is returned; for example,
                // field In with prefix A_ reads column A_IN. Fields that are neither bool nor int
                // are left alone.
                string col = prefix + f.Name.ToUpper();
                if (!dt.Columns.Contains(col) || r.IsNull(col)) continue;
                // Only the text 1 counts as true, so a column holding True gives false.
                if (f.FieldType == typeof(bool)) f.SetValue(o, r[col].ToString() == "1");
                if (f.FieldType == typeof(int)) f.SetValue(o, Convert.ToInt32(r[col]));
            }
            return o;
        }

        private void CountDay(string Empnr, DateTime Day, ref contAbs Abs) {
            string Date = parent.DateToString(Day);
            int exc = 0;

            // The punches in time order, in minutes after midnight
            ArrayList Punches = new ArrayList();
            ArrayList Nr = new ArrayList();
            foreach (DataRow r in Get(parent.SQL_strings.St1_GetPunches, Empnr, Date).Rows) {
                Punch P = new Punch();
                P.Type = Convert.ToInt32(r["P_TYPE"]);
                if (P.Type == 0) continue; // an empty record that only marks the day
                P.Time = (int)((TimeSpan)r["P_TIME"]).TotalMinutes;
                int.TryParse(r["P_TCLS"].ToString(), out P.Tcls);
                Punches.Add(P);
                // Nr keeps each read punch's NR at the same index as Punches, so the closing punch
                // added below is never saved.
                Nr.Add(r["NR"].ToString());
            }
            // An odd count leaves a punch without a partner: in 420, out 720, in 780 gets a type 0
            // punch at 780 and the MissedPunch flag.
            if (Punches.Count % 2 == 1) {
                Punch C = new Punch();
                C.Type = 0;
                C.Time = ((Punch)Punches[Punches.Count - 1]).Time;
                Punches.Add(C);
                exc |= Algoritm.MissedPunch;
            }

            // The schedule: [0] Daydef, [1] ArrivalWindow, [2] ExitWindow, [3] to [5] Break, [6] OtherPunches
            DataTable sch = Get(parent.SQL_strings.St1_GetSchedule, Empnr, Date);
            DataTable pass = new DataTable();
            // Without a schedule row, Shift stays 0 and pass stays empty, so every Fill below
            // keeps its struct at the defaults.
            string Shift = "0";
            if (sch.Rows.Count > 0) {
                Shift = sch.Rows[0]["SHIFT"].ToString();
                pass = Get(parent.SQL_strings.St1_GetPass, sch.Rows[0]["PASS"].ToString());
            }
            ArrayList Schedule = new ArrayList();
            // Daydef is filled from the schedule row and then from the pass row, so a non-null
            // pass column overrides the schedule's value.
            Schedule.Add(Fill(Fill(new Algoritm.Daydef(), sch, ""), pass, ""));
            Schedule.Add(Fill(new Algoritm.ArrivalWindow(), pass, "A_"));
            Schedule.Add(Fill(new Algoritm.ExitWindow(), pass, "E_"));
            for (int i = 1; i <= 3; i++) {
                DataTable br = new DataTable();
                if (pass.Rows.Count > 0) br = Get(parent.SQL_strings.St1_GetBreak, pass.Rows[0]["BREAK" + i].ToString());
                Schedule.Add(Fill(new Algoritm.Break(), br, ""));
            }
            DataTable oth = new DataTable();
            if (pass.Rows.Count > 0) oth = Get(parent.SQL_strings.St1_GetOtherPunches, pass.Rows[0]["ROUNDING"].ToString());
            Schedule.Add(Fill(new Algoritm.OtherPunches(), oth, ""));
            Algoritm.Daydef D = (Algoritm.Daydef)Schedule[0];

            // The day, then the day type's instructions
            Algoritm.SystemTimes T = algoritm.CountDay(Punches, Schedule, TCLS, ACK, ref Abs);
            // The algorithm works on Punches and Abs, so rounded times, per-punch flags and
            // Abs.Active are read after it has run. Absence is flagged for a day with no punches
            // unless a running absence covered it.
            if (Punches.Count == 0 && !Abs.Active) exc |= Algoritm.Absence;
            if (Punches.Count > 0) {
                Punch Last = (Punch)Punches[Punches.Count - 1];
                // A day that ends on a type 4 punch passes its time class on as the next day's
                // yesterdayAbs.
                if (Last.Type == 4) Abs.toDayAbs = Last.Tcls.ToString();
            }

            string Contract = "0";
            string Agrno = "0";
            DataTable contract = Get(parent.SQL_strings.St1_GetContract, Empnr, Date);
            if (contract.Rows.Count > 0) {
                Contract = contract.Rows[0]["CONTRACT"].ToString();
                Agrno = contract.Rows[0]["AGRNO"].ToString();
                string Daytype = "0";
                DataTable dtype = Get(parent.SQL_strings.St1_GetDaytype, contract.Rows[0]["CALENDER"].ToString(), Date);
                if (dtype.Rows.Count > 0) Daytype = dtype.Rows[0]["DAYTYPE"].ToString();
                // cond is an SQL fragment with the day type in %1; in the next query the
                // subcontract fills %2 first, and then cond fills %1.
                string cond = parent.SQL_strings.St1_GetContractDTcond.Replace("%1", Daytype);

                foreach (DataRow sub in Get(parent.SQL_strings.St1_GetSubcontracts, Contract).Rows) {
                    DataTable control = Get(parent.SQL_strings.St1_GetContractDaytypenr, cond, sub["SUBCONTRACT"].ToString());
                    if (control.Rows.Count == 0) continue;
                    string Controlnr = control.Rows[0]["NR"].ToString();
                    DataTable conditions = Get(parent.SQL_strings.St1_GetConditions, Controlnr);
                    foreach (DataRow Instr in Get(parent.SQL_strings.St1_GetInstructions, Controlnr).Rows) {
                        // Conditions are sorted by ROWNR, and only the first two go to
                        // HandleInstruction.
                        DataRow[] C = conditions.Select("INSTR_NR = " + Instr["INSTR_NR"], "ROWNR ASC");
                        if (C.Length < 2) {
                            parent.debug.Add_text("ERROR: Calculate: instruction " + Instr["INSTR_NR"] + " of day type " + Controlnr + " has not two conditions");
                            continue;
                        }
                        T = algoritm.HandleInstruction(T, Instr, C[0], C[1], ACK, TCLS);
                        parent.debug.Add_text("INFO: Condition: " + algoritm.Condition);
                        parent.debug.Add_text("INFO: Instruction: " + algoritm.Instruction);
                    }
                }
            }

            // Saving
            Execute(parent.SQL_strings.St1_DeleteDailyCalc, Empnr, Date);
            // rest fills parameters 8 to 13 of every insert: 0, the shift, Daydef's pass, the
            // agreement, the contract and Daydef's shift number.
            string[] rest = { "0", Shift, D.pass.ToString(), Agrno, Contract, D.shiftnr.ToString() };
            foreach (Algoritm.Ack a in T.ACK) {
                SaveCalcDaily(Empnr, Date, "AC", a.Id, a.amount, 0, 0, rest);
            }
            foreach (Algoritm.Times t in T.S02) {
                // The code's first character is dropped, so T7 is saved as 7, together with start,
                // stop and length, for example 600, 660 and 60.
                SaveCalcDaily(Empnr, Date, "TC", t.Code.Substring(1), t.start, t.stop, t.stop - t.start, rest);
            }
            for (int i = 0; i < Nr.Count; i++) {
                Punch P = (Punch)Punches[i];
                exc |= P.Exc;
                Execute(parent.SQL_strings.St1_SaveRoundedPunch, Empnr, Date, Nr[i].ToString(), P.RoundedTime.ToString());
            }
            // exc now combines the missed punch and absence flags, each punch's flags and the
            // algorithm's own flags.
            exc |= T.Exception;
            Execute(parent.SQL_strings.St1_SaveExceptions, Empnr, Date, exc.ToString());
            // Marking the punches counted comes last, so a day whose saving throws is left
            // unmarked.
            Get(parent.SQL_strings.St1_SetPunchesCalc, Empnr, Date, "1", SQL_strings.ACKCounted);
            parent.debug.Add_text("INFO: Calculate: employee " + Empnr + " day " + Date + " counted");
        }

        /// <summary>
        /// Values are written with the invariant culture, so 1.5 keeps its dot on any machine;
        /// Execute fills %13 down to %1, so %1 cannot break %10 to %13.
        /// </summary>
        private void SaveCalcDaily(string Empnr, string Date, string Codetype, string Codenr, float Val1, float Val2, float Val3, string[] rest) {
            string[] par = new string[13];
            par[0] = Empnr;
            par[1] = Date;
            par[2] = Codetype;
            par[3] = Codenr;
            par[4] = Val1.ToString(CultureInfo.InvariantCulture);
            par[5] = Val2.ToString(CultureInfo.InvariantCulture);
            par[6] = Val3.ToString(CultureInfo.InvariantCulture);
            rest.CopyTo(par, 7);
            Execute(parent.SQL_strings.St1_InsertCalcDaily, par);
        }
    }
}
