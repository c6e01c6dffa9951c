/*
 * Drives the program's calculation round against the test database. Each test writes a small rule
 * set, an employee's schedule and contract, and raw punches, then ticks the window's timer until
 * the round reaches state 5. Results are read back from CALCDAILY and from the rounded time,
 * exception bits and counted mark written onto each PUNCHES row.
 */
using System;
using System.Data;
using Xunit;

namespace Fcalc.Tests {
    /// <summary>The calculation (J8) through the program's timer, on the test database.</summary>
    public class CalculateTests {
        /// <summary>
        /// xUnit makes a new instance for every test, so the database is emptied before each one.
        /// </summary>
        public CalculateTests() {
            Db.Reset();
        }

        // An employee with a day type whose one instruction puts the worked time in hours into pay category 10
        static void Employee(int empnr, string date) {
            // The schedule row names shift 3 and PASS 1 from Rules, and the contract row points at
            // contract 1, so the CALCDAILY row carries PASS 1, SHIFT 3 and the contract's AGRNO 7.
            Db.Exec("INSERT INTO EMP (ID, EMPNR) VALUES (" + empnr + ", " + empnr + ")",
                "INSERT INTO SCHEDULE (EMPNR, P_DATE, SHIFT, SHIFTNR, PASS) VALUES (" + empnr + ", '" + date + "', 3, 1, 1)",
                "INSERT INTO EMPL_CONTRACT (EMPNR, FROMDATE, CONTRACT) VALUES (" + empnr + ", '2020-01-01', 1)");
        }

        /// <summary>
        /// One chain of rules: contract 1 leads through CONTRACT_INSTR to subcontract 5, and
        /// CONTRACT_DAYTYPE 30 ties subcontract 5 to calendar day type 2. The instruction and
        /// conditions of day type 30 then write pay category 10. CALENDERINFO gives the three days
        /// the tests use day type 2, and TCLS 7 is the absence class outside worked time.
        /// </summary>
        static void Rules() {
            Db.Exec("INSERT INTO TCLS (ID, PARTOFWORKEDTIME, ABSENCE) VALUES (7, 0, 1)",
                "INSERT INTO PCAT (ID, TCLS_ID, MULTIPEL, ROWNR) VALUES (10, 0, 1, 1)",
                // 08:00-16:30, arrival rounded up and exit down to the quarter, a 30 minute break 12:00-13:00
                "INSERT INTO PASS (NR, TOTAL_ACTIVE, TOTAL, A_ACTIVE, A_IN, A_ROUNDING_ACTIVE, A_ROUNDINGPERIOD, A_ROUNDINGBREAKPOINT, E_ACTIVE, E_OUT, "
                + "E_ROUNDING_ACTIVE, E_ROUNDINGPERIOD, E_ROUNDINGBREAKPOINT, BREAK1) VALUES (1, 1, 480, 1, 480, 1, 15, 1, 1, 990, 1, 15, 15, 4)",
                "INSERT INTO BREAK (NR, ACTIVE, BREAKMAYSTART, BREAKMAYEND, LENGTH) VALUES (4, 1, 720, 780, 30)",
                "INSERT INTO CONTRACT (NR, CALENDER, AGRNO) VALUES (1, 1, 7)",
                "INSERT INTO CALENDERINFO (CALENDER, CALDATE, DAYTYPE) SELECT 1, DATEADD(DAY, N, DATE '2026-03-01'), 2 "
                + "FROM (SELECT 1 N FROM RDB$DATABASE UNION SELECT 2 FROM RDB$DATABASE UNION SELECT 3 FROM RDB$DATABASE)",
                "INSERT INTO CONTRACT_INSTR (CONTRACT, INSTR_NR, SUBCONTRACT) VALUES (1, 1, 5)",
                "INSERT INTO CONTRACT_DAYTYPE (NR, SUBCONTRACT, DAYTYPE) VALUES (30, 5, 2)",
                // pay category row 1 = worked time (S01) 00:00-24:00 divided by 60, when worked time > 0
                "INSERT INTO DAYTYPE_INSTR (CONTROL_DAYTYPENR, INSTR_NR, DESTINATIONACK, DESTTOCLK, SOURCE1SYSTEM, SOURCE1OP, SOURCE1OPERAND) "
                + "VALUES (30, 1, 1, 1440, 1, 1, 60)",
                "INSERT INTO DAYTYPE_CONDITION (DAYTYPE, INSTR_NR, ROWNR, COND, SOURCE1S, STOP1, OPERATION) VALUES (30, 1, 1, 2, 1, 1440, 2)",
                "INSERT INTO DAYTYPE_CONDITION (DAYTYPE, INSTR_NR, ROWNR, COND) VALUES (30, 1, 2, 2)");
        }

        static void Punch(int empnr, string date, string time, int type, int tcls = 0) {
            Db.Exec("INSERT INTO PUNCHES (EMP, P_DATE, P_TIME, P_TYPE, P_TCLS) VALUES (" + empnr + ", '" + date + "', '" + time + "', " + type + ", " + tcls + ")");
        }

        static void RunRound(Form1 f) {
            // Stops as soon as the private state field reads 5. The assertion fails a round that
            // has not finished within 20 ticks instead of ticking forever.
            for (int i = 0; i < 20 && Db.Get<int>(f, "state") != 5; i++) {
                Db.Tick(f);
            }
            Assert.Equal(5, Db.Get<int>(f, "state"));
        }

        [Fact]
        public void RoundCalculatesTheDayIntoCalcDailyAndPunches() {
            Rules();
            Employee(501, "2026-03-02");
            Punch(501, "2026-03-02", "07:58", 1);
            Punch(501, "2026-03-02", "12:02", 2);
            Punch(501, "2026-03-02", "12:28", 1);
            Punch(501, "2026-03-02", "16:07", 2);
            using (Form1 f = Db.NewForm()) {
                RunRound(f);
            }
            // 08:00-12:02 and 12:28-16:00, less the 4 minutes that the 26 minute break lacks: 450 minutes
            DataTable calc = Db.Table("SELECT * FROM CALCDAILY WHERE EMPNR = 501 AND CODETYPE = 'AC'");
            Assert.Equal(1, calc.Rows.Count);
            Assert.Equal("10", calc.Rows[0]["CODENR"].ToString());
            // The instruction divides the 450 worked minutes by its operand 60, giving 7.5 hours.
            Assert.Equal(7.5, (double)calc.Rows[0]["VAL1"]);
            Assert.Equal(new object[] { 1, 3, 7 }, new[] { calc.Rows[0]["PASS"], calc.Rows[0]["SHIFT"], calc.Rows[0]["AGRNO"] });
            DataTable punches = Db.Table("SELECT P_ROUNDED_TIME, P_EXC, COUNTED FROM PUNCHES WHERE EMP = 501 ORDER BY P_TIME");
            // Values are minutes after midnight. 07:58 rounds up to 480 on the 15 minute arrival
            // period and 16:07 rounds down to 960, while the break punches keep 722 and 748.
            Assert.Equal(new object[] { 480, 722, 748, 960 }, new[] { punches.Rows[0][0], punches.Rows[1][0], punches.Rows[2][0], punches.Rows[3][0] });
            foreach (DataRow r in punches.Rows) {
                Assert.Equal("512", r["P_EXC"].ToString()); // short break
                Assert.Equal(SQL_strings.ACKCounted, r["COUNTED"].ToString());
            }
        }

        [Fact]
        public void MissedPunchAndAbsenceThatRunsOnToTheNextDay() {
            Rules();
            Employee(502, "2026-03-03");
            // Employee schedules one day only, so this row gives 502 the same shift and PASS on
            // the day the absence runs into.
            Db.Exec("INSERT INTO SCHEDULE (EMPNR, P_DATE, SHIFT, SHIFTNR, PASS) VALUES (502, '2026-03-04', 3, 1, 1)");
            Punch(502, "2026-03-03", "08:00", 1);
            Punch(502, "2026-03-03", "10:00", 4, 7);
            Punch(502, "2026-03-04", "00:00", 0);
            Employee(503, "2026-03-03");
            Punch(503, "2026-03-03", "08:00", 1);
            using (Form1 f = Db.NewForm()) {
                RunRound(f);
            }
            // 502 left on absence 7 at 10:00: absent to the exit at 16:30 and the next day from 08:00 for the day's
            // 480 minutes and its break, less the 30 minute break each day
            DataTable tc = Db.Table("SELECT P_DATE, MIN(CODENR), MIN(VAL1), MAX(VAL2), SUM(VAL3) FROM CALCDAILY WHERE EMPNR = 502 AND CODETYPE = 'TC' GROUP BY P_DATE ORDER BY P_DATE");
            Assert.Equal(2, tc.Rows.Count);
            // On the first day, absence runs from 600 (10:00) to 990 (16:30): 390 minutes less the
            // 30 minute break gives 360, with class 7 as CODENR.
            Assert.Equal(new object[] { 7, 600.0, 990.0, 360.0 }, new[] { tc.Rows[0][1], tc.Rows[0][2], tc.Rows[0][3], tc.Rows[0][4] });
            // On the second day, 480 to 990 is 510 minutes, and less 30 that gives 480.
            Assert.Equal(new object[] { 7, 480.0, 990.0, 480.0 }, new[] { tc.Rows[1][1], tc.Rows[1][2], tc.Rows[1][3], tc.Rows[1][4] });
            // BIN_AND masks only the Absence bit, so "0" means that bit is clear whatever other
            // bits are set.
            Assert.Equal("0", Db.Value("SELECT BIN_AND(P_EXC, " + Algoritm.Absence + ") FROM PUNCHES WHERE EMP = 502 AND P_TYPE = 0"));
            Assert.Equal(Algoritm.MissedPunch.ToString(), Db.Value("SELECT BIN_AND(P_EXC, " + Algoritm.MissedPunch + ") FROM PUNCHES WHERE EMP = 503"));
            Assert.Equal("0", Db.Value("SELECT COUNT(*) FROM PUNCHES WHERE COUNTED = 1"));
        }
    }
}
