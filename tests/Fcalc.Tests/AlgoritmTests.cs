/*
 * Builds small inputs by hand and checks the numbers Algoritm produces. CountDay is given punches
 * made by P and schedules in the seven-slot order that Schedule assembles. HandleInstruction is
 * given a fixed SystemTimes together with instruction and condition rows made by Row. The TCLS and
 * ACK tables are in-memory DataTables with three and two rows. Each Fact asserts rounded punch
 * times, exception bits, band text or a pay amount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Xunit;

namespace Fcalc.Tests {
    /// <summary>The rules of the Algoritm files that the calculation rests on. Times are minutes after midnight.</summary>
    public class AlgoritmTests {
        readonly Algoritm algoritm = new Algoritm();

        /// <summary>
        /// Only Type, Time and Tcls are set; RoundedTime and Exc stay 0 until CountDay fills them.
        /// </summary>
        static Calculate.Punch P(int type, int time, int tcls = 0) {
            Calculate.Punch p = new Calculate.Punch();
            p.Type = type;
            p.Time = time;
            p.Tcls = tcls;
            return p;
        }

        static ArrayList List(params object[] items) {
            return new ArrayList(items);
        }

        /// <summary>
        /// The slot order follows how Calculate builds it: day, arrival, exit, three breaks of
        /// which only the first can be set here, then other punches. Parts that are left out are
        /// default structs with every flag false.
        /// </summary>
        static ArrayList Schedule(Algoritm.Daydef d, Algoritm.ArrivalWindow a, Algoritm.ExitWindow e, Algoritm.Break b = default(Algoritm.Break), Algoritm.OtherPunches o = default(Algoritm.OtherPunches)) {
            return List(d, a, e, b, new Algoritm.Break(), new Algoritm.Break(), o);
        }

        static Algoritm.Daydef Day() {
            Algoritm.Daydef d = new Algoritm.Daydef();
            d.Total = 480;
            return d;
        }

        static Algoritm.ArrivalWindow In(int time) {
            Algoritm.ArrivalWindow a = new Algoritm.ArrivalWindow();
            a.Active = true;
            a.In = time;
            return a;
        }

        static Algoritm.ExitWindow Out(int time) {
            Algoritm.ExitWindow e = new Algoritm.ExitWindow();
            e.Active = true;
            e.Out = time;
            return e;
        }

        /// <summary>
        /// The break may fall between 720 and 780.
        /// </summary>
        static Algoritm.Break Lunch(int length) {
            Algoritm.Break b = new Algoritm.Break();
            b.Active = true;
            b.Breakmaystart = 720;
            b.Breakmayend = 780;
            b.Length = length;
            return b;
        }

        // TCLS 7 an absence, 8 worked time; pay category 20 is 1.5 x TCLS 8, pay category 10 (row 1) has no TCLS
        static DataTable Tcls() {
            DataTable t = new DataTable();
            // All columns are int: 7 is an absence, 8 is part of worked time, and 9 is neither.
            foreach (string c in new[] { "ID", "PARTOFWORKEDTIME", "ABSENCE", "OVERNIGHT", "INSIDEINOUT" }) t.Columns.Add(c, typeof(int));
            t.Rows.Add(7, 0, 1, 0, 0);
            t.Rows.Add(8, 1, 0, 0, 0);
            t.Rows.Add(9, 0, 0, 0, 0);
            return t;
        }

        static DataTable Ack() {
            DataTable t = new DataTable();
            foreach (string c in new[] { "ID", "TCLS_ID", "ROWNR", "PRIM_KEY" }) t.Columns.Add(c, typeof(int));
            t.Columns.Add("MULTIPEL", typeof(double));
            t.Rows.Add(20, 8, 2, 0, 1.5);
            t.Rows.Add(10, 0, 1, 0, 1.0);
            return t;
        }

        /// <summary>
        /// A fresh contAbs is used each time, so no absence runs on from a previous day.
        /// </summary>
        Algoritm.SystemTimes Count(ArrayList punches, ArrayList schedule) {
            Calculate.contAbs abs = new Calculate.contAbs();
            return algoritm.CountDay(punches, schedule, Tcls(), Ack(), ref abs);
        }

        static int Sum(ArrayList times) {
            int sum = 0;
            foreach (Algoritm.Times t in times) sum += t.stop - t.start;
            return sum;
        }

        /// <summary>
        /// Bands are sorted as text, which gives time order for the bands in these tests, and are
        /// joined by spaces.
        /// </summary>
        static string Bands(ArrayList times, string code = null) {
            List<string> s = new List<string>();
            foreach (Algoritm.Times t in times) {
                if (code == null || t.Code == code) s.Add(t.start + "-" + t.stop);
            }
            s.Sort();
            return string.Join(" ", s);
        }

        /// <summary>
        /// Reads the ArrayList elements after counting, so it sees the rounded times CountDay wrote
        /// back.
        /// </summary>
        static int[] Rounded(ArrayList punches) {
            List<int> r = new List<int>();
            foreach (Calculate.Punch p in punches) r.Add(p.RoundedTime);
            return r.ToArray();
        }

        [Fact]
        public void ArrivalExitBreakAndOtherPunchesAreRounded() {
            Algoritm.ArrivalWindow a = In(480);
            a.Rounding_Active = true;
            a.Roundingperiod = 15;
            a.Roundingbreakpoint = 1;
            Algoritm.ExitWindow e = Out(960);
            e.Rounding_Active = true;
            e.Roundingperiod = 15;
            e.Roundingbreakpoint = 15;
            Algoritm.Break b = Lunch(30);
            b.Addforward_active = true;
            b.Addforward = 5;
            b.Roundback_active = true;
            b.Roundback = 5;
            Algoritm.OtherPunches o = new Algoritm.OtherPunches();
            o.Active = true;
            o.PunchesInActive = true;
            o.PunchesInPeriod = 15;
            // 622 is 7 minutes past the quarter 615, under breakpoint 8, so it goes down; the
            // out-punch 605 keeps its time because only in-punch rounding is active.
            o.PunchesInBreakpoint = 8;
            ArrayList punches = List(P(1, 478), P(2, 605), P(1, 622), P(2, 722), P(1, 748), P(2, 967));
            Count(punches, Schedule(Day(), a, e, b, o));
            // arrival up to the quarter, other in-punch to the nearer quarter (breakpoint 8), break start 5 later,
            // break end 5 earlier, exit down to the quarter
            Assert.Equal(new[] { 480, 605, 615, 727, 743, 960 }, Rounded(punches));
        }

        [Fact]
        public void ArrivalAndExitWindowRules() {
            Algoritm.ArrivalWindow a = In(480);
            a.Startpay_Active = true;
            a.Startpay = 470;
            a.Roundforward_Active = true;
            a.Roundforward = 475;
            Algoritm.ExitWindow e = Out(960);
            e.Roundback_Active = true;
            e.Roundback = 970;
            e.Lateout_Active = true;
            e.Lateout = 965;
            // 450 is before Startpay 470, so it becomes 470; 968 is within Roundback 970, so it
            // goes back to 960.
            ArrayList early = List(P(1, 450), P(2, 968));
            Count(early, Schedule(Day(), a, e));
            // 476 is past Roundforward 475 and goes to 480; 980 is beyond Roundback, so it is kept
            // and flagged as beyond Lateout 965.
            ArrayList near = List(P(1, 476), P(2, 980));
            Algoritm.SystemTimes s = Count(near, Schedule(Day(), a, e));
            Assert.Equal(new[] { 470, 960 }, Rounded(early));
            Assert.Equal(new[] { 480, 980 }, Rounded(near));
            Assert.Equal(0x20, s.Exception & 0x20); // late exit

            a = In(480);
            a.Latein_Active = true;
            a.Latein = 485;
            a.Addlatein_Active = true;
            a.Addlatein = 10;
            a.Earlyin_Active = true;
            a.Earlyin = 450;
            // 490 is past Latein 485, so Addlatein adds 10 to give 500, and the punch gets flag 8.
            ArrayList late = List(P(1, 490), P(2, 960));
            Count(late, Schedule(Day(), a, Out(960)));
            Assert.Equal(500, ((Calculate.Punch)late[0]).RoundedTime);
            Assert.Equal(8, ((Calculate.Punch)late[0]).Exc);
            // 440 is before Earlyin 450, so of the bits 4 and 8 only 4 is set.
            ArrayList tooEarly = List(P(1, 440), P(2, 960));
            Assert.Equal(4, Count(tooEarly, Schedule(Day(), a, Out(960))).Exception & 0x0C);

            // end of pay caps a late exit only; an early exit loses the minutes to remove, a late one keeps its time
            e = Out(960);
            e.Endpay_Active = true;
            e.Endpay = 970;
            e.Earlyout_Active = true;
            e.Earlyout = 950;
            e.Lateout_Active = true;
            e.Lateout = 965;
            e.Removeearlyexit_Active = true;
            e.Removeearlyexit = 10;
            // 940 is before Earlyout 950 and loses Removeearlyexit's 10 minutes to become 930; 990
            // is past Endpay 970 and is cut to 970.
            ArrayList exits = List(P(1, 480), P(2, 940));
            Count(exits, Schedule(Day(), In(480), e));
            ArrayList lateExit = List(P(1, 480), P(2, 990));
            Count(lateExit, Schedule(Day(), In(480), e));
            Assert.Equal(930, ((Calculate.Punch)exits[1]).RoundedTime);
            Assert.Equal(970, ((Calculate.Punch)lateExit[1]).RoundedTime);
        }

        [Fact]
        public void BreakIsDeductedPunchedUnpunchedAndPaid() {
            // punched 26 of 30 minutes: 4 more are deducted, and it is a short break
            Algoritm.SystemTimes s = Count(List(P(1, 480), P(2, 722), P(1, 748), P(2, 960)), Schedule(Day(), In(480), Out(960), Lunch(30)));
            // Worked time is 242 + 212 = 454 minutes; less the 4 missing minutes of the 30-minute
            // break, that is 450, while S09 holds the whole 30.
            Assert.Equal(450, Sum(s.S01));
            Assert.Equal(30, Sum(s.S09));
            Assert.Equal(0x200, s.Exception);

            // worked through a break that must be punched: 30 minutes deducted in the window
            Algoritm.Break b = Lunch(30);
            b.puncbreak = true;
            s = Count(List(P(1, 480), P(2, 960)), Schedule(Day(), In(480), Out(960), b));
            // The deduction is the last 30 minutes of the 720-780 window, that is 750-780.
            Assert.Equal("480-750 780-960", Bands(s.S01));
            Assert.Equal(0x80 | 0x200, s.Exception);

            // an unpunched break of its own length
            b.Length_unpunched_break_active = true;
            b.Length_unpunched_break = 45;
            s = Count(List(P(1, 480), P(2, 960)), Schedule(Day(), In(480), Out(960), b));
            // 480 − 45 = 435, so the unpunched length replaces Length 30.
            Assert.Equal(435, Sum(s.S01));

            // a paid break counts as worked
            b = Lunch(30);
            b.paidbreak = true;
            s = Count(List(P(1, 480), P(2, 720), P(1, 750), P(2, 960)), Schedule(Day(), In(480), Out(960), b));
            // 240 + 210 worked minutes plus the 30-minute paid break gives 480.
            Assert.Equal(480, Sum(s.S01));

            // a paid break taken out of an absence (7) that covers the window's start: its end is paid as worked
            s = Count(List(P(1, 480), P(4, 700, 7), P(1, 760), P(2, 960)), Schedule(Day(), In(480), Out(960), b));
            // The absence 700-760 keeps only 700-730 as T7, so S01 is 220 + 200 + 30 = 450.
            Assert.Equal("700-730", Bands(s.S02, "T7"));
            Assert.Equal(450, Sum(s.S01));
        }

        [Fact]
        public void FlexInAndOut() {
            Algoritm.Daydef d = Day();
            d.FlexIn = true;
            d.FlexOut = true;
            Algoritm.ArrivalWindow a = In(480);
            a.Earlyin_Active = true;
            a.Earlyin = 450;
            a.Latein_Active = true;
            a.Latein = 510;
            Algoritm.ExitWindow e = Out(960);
            e.Earlyout_Active = true;
            e.Earlyout = 930;
            e.Lateout_Active = true;
            e.Lateout = 1020;

            // In 20 minutes early and out 30 minutes late: both stretches are in S11, S13 is 20 +
            // 30 = 50, and S01 still sums to 480.
            Algoritm.SystemTimes s = Count(List(P(1, 460), P(2, 990)), Schedule(d, a, e));
            Assert.Equal("460-480 960-990", Bands(s.S11));
            Assert.Empty(s.S12);
            Assert.Equal(50, s.S13);
            Assert.Equal(480, Sum(s.S01));

            // In 10 minutes late and out 20 minutes early: the missing stretches are in S12, S13
            // is −30, and S01 holds 940 − 490 = 450.
            s = Count(List(P(1, 490), P(2, 940)), Schedule(d, a, e));
            Assert.Equal("480-490 940-960", Bands(s.S12));
            Assert.Equal(-30, s.S13);
            Assert.Equal(450, Sum(s.S01));
        }

        [Fact]
        public void AbsencePunchTypesAndAContinuingAbsence() {
            // out on absence 7 at 10:00, in on time class 8 at 11:00
            Algoritm.SystemTimes s = Count(List(P(1, 480), P(4, 600, 7), P(5, 660, 8), P(2, 960)), Schedule(Day(), In(480), Out(960)));
            Assert.Equal("480-600", Bands(s.S01));
            Assert.Equal("600-660", Bands(s.S02, "T7"));
            Assert.Equal("660-960", Bands(s.S02, "T8"));
            Assert.Equal(300, s.S15);
            Assert.Equal(180, s.S14);
            // Pay category 20 is 1.5 × the 300 minutes of T8, which is 450.
            Algoritm.Ack ack = (Algoritm.Ack)s.ACKTCLS[0];
            Assert.Equal("20", ack.Id);
            Assert.Equal(450f, ack.amount);

            // start of day at 09:00 after absence 7
            s = Count(List(P(3, 540, 7), P(2, 960)), Schedule(Day(), In(480), Out(960)));
            Assert.Equal("480-540", Bands(s.S02, "T7"));
            // Type 3 starts the day at 540 on absence 7, so 480-540 of the arrival time becomes
            // T7.
            Assert.Equal("540-960", Bands(s.S01));

            // start of day, then out on absence after the exit window's end: no absence after the day
            s = Count(List(P(3, 540, 7), P(4, 1000, 7)), Schedule(Day(), In(480), Out(960)));
            Assert.Equal("480-540", Bands(s.S02, "T7"));

            // no punches: yesterday's absence runs on over the day and its break
            Calculate.contAbs abs = new Calculate.contAbs();
            abs.yesterdayAbs = "7";
            // With no punches and yesterdayAbs 7, the absence goes on: it is active, handed on as
            // toDayAbs, and S02 covers all 480 minutes with the lunch window included.
            s = algoritm.CountDay(new ArrayList(), Schedule(Day(), In(480), Out(960), Lunch(30)), Tcls(), Ack(), ref abs);
            Assert.True(abs.Active);
            Assert.Equal("7", abs.toDayAbs);
            Assert.Equal(480, Sum(s.S02));
        }

        // Instructions and conditions as the database rows hold them; 9999 is no source
        static DataRow Row(DataTable t, Dictionary<string, object> values) {
            DataRow r = t.NewRow();
            foreach (DataColumn c in t.Columns) {
                string n = c.ColumnName;
                // Source, destination and system columns get 9999 and all others get 0;
                // SOURCE1OPERAND contains OP and so defaults to 0. Every value is stored as text.
                r[c] = (n.Contains("SOURCE") && !n.Contains("OP")) || n.Contains("DESTINATION") || n.Contains("SYSTEM") ? "9999" : "0";
            }
            foreach (KeyValuePair<string, object> v in values) r[v.Key] = v.Value.ToString();
            t.Rows.Add(r);
            return r;
        }

        static DataRow Condition(Dictionary<string, object> values) {
            DataTable t = new DataTable();
            foreach (string c in new[] { "COND", "SOURCE1S", "SOURCE1TCLS", "SOURCE1ACK", "START1", "STOP1", "OPERATION", "SOURCE2S", "SOURCE2TCLS", "SOURCE2ACK", "START2", "STOP2" }) t.Columns.Add(c);
            return Row(t, values);
        }

        static DataRow Instruction(Dictionary<string, object> values) {
            DataTable t = new DataTable();
            foreach (string c in new[] { "ARIT", "DESTINATIONACK", "DESTINATIONTCLS", "DESTMIN", "DESTMAX", "DESTFROMCLK", "DESTFROMSYSTEM", "DESTFROMOFFSET",
                "DESTTOCLK", "DESTTOSYSTEM", "DESTTOOFFSET", "SOURCE1SYSTEM", "SOURCE1TCLS", "SOURCE1ACK", "SOURCE1OP", "SOURCE1OPERAND",
                "SOURCE2SYSTEM", "SOURCE2TCLS", "SOURCE2ACK", "SOURCE2OP", "SOURCE2OPERAND" }) t.Columns.Add(c);
            // DESTFROMCLK defaults to 0, so an instruction covers 0-1440 unless a window is given.
            if (!values.ContainsKey("DESTTOCLK")) values["DESTTOCLK"] = 1440;
            return Row(t, values);
        }

        /// <summary>
        /// A COND 1 row with every source at 9999; the combination checks show that such a row
        /// holds.
        /// </summary>
        static DataRow Always() {
            return Condition(new Dictionary<string, object> { { "COND", 1 } });
        }

        /// <summary>
        /// S13 is as given, S16 is 480, S01 is one band 480-600, S02 holds the given bands, and
        /// every other list is empty.
        /// </summary>
        static Algoritm.SystemTimes Times(int s13, params Algoritm.Times[] s02) {
            Algoritm.SystemTimes T = new Algoritm.SystemTimes();
            T.S13 = s13;
            T.S16 = 480;
            T.S01 = List(T2("S0", 480, 600));
            T.S02 = new ArrayList(s02);
            T.S03 = new ArrayList();
            T.ACK = new ArrayList();
            T.ACKTCLS = new ArrayList();
            return T;
        }

        static Algoritm.Times T2(string code, int start, int stop) {
            Algoritm.Times t = new Algoritm.Times();
            t.Code = code;
            t.start = start;
            t.stop = stop;
            return t;
        }

        // pay category row 1 = S13 when the conditions hold
        float PaidWhen(int s13, DataRow cond1, DataRow cond2) {
            // System value 13 times 1 goes to pay row 1; when no ACK entry is written, the result
            // is 0.
            DataRow instr = Instruction(new Dictionary<string, object> { { "DESTINATIONACK", 1 }, { "SOURCE1SYSTEM", 13 }, { "SOURCE1OPERAND", 1 } });
            Algoritm.SystemTimes T = algoritm.HandleInstruction(Times(s13), instr, cond1, cond2, Ack(), Tcls());
            return T.ACK.Count == 0 ? 0 : ((Algoritm.Ack)T.ACK[0]).amount;
        }

        /// <summary>
        /// Compares S13 as source 1 with S16 as source 2.
        /// </summary>
        DataRow Compare(int operation, int cond = 2) {
            return Condition(new Dictionary<string, object> { { "COND", cond }, { "SOURCE1S", 13 }, { "OPERATION", operation }, { "SOURCE2S", 16 } });
        }

        [Fact]
        public void ConditionOperatorsAndTheirCombination() {
            // S13 against S16 (480) for =, <>, >, <, >=, <=
            bool[][] expected = {
                new[] { false, true, false }, new[] { true, false, true }, new[] { false, false, true },
                new[] { true, false, false }, new[] { false, true, true }, new[] { true, true, false } };
            // expected has a row per operation and a column per S13 value; for example, operation
            // 4 holds for 480 and 490 but not for 470.
            int[] s13 = { 470, 480, 490 };
            for (int op = 0; op <= 5; op++) {
                for (int i = 0; i < 3; i++) {
                    // Every S13 here is above 0, so a positive amount means the condition held.
                    Assert.True(expected[op][i] == (PaidWhen(s13[i], Compare(op), Compare(0)) > 0), "operation " + op + " with " + s13[i]);
                }
            }
            // row 1 true (490 > 480), row 2 false (490 = 480): only row 1, and, or
            Assert.Equal(490f, PaidWhen(490, Compare(2), Compare(0, 2)));
            Assert.Equal(0f, PaidWhen(490, Compare(2), Compare(0, 0)));
            Assert.Equal(490f, PaidWhen(490, Compare(2), Compare(0, 1)));
            Assert.Equal(0f, PaidWhen(490, Compare(3), Compare(0, 1)));
            // With row 2 at COND 2 only row 1 counts, and a COND 1 row without sources holds.
            Assert.Equal(490f, PaidWhen(490, Condition(new Dictionary<string, object> { { "COND", 1 } }), Compare(3)));

            // a time source counts inside its window: S01 480-600 from 540 on is 60
            DataRow window = Condition(new Dictionary<string, object> { { "COND", 2 }, { "SOURCE1S", 1 }, { "START1", 540 }, { "STOP1", 1440 }, { "OPERATION", 0 }, { "SOURCE2S", 13 } });
            // The part of 480-600 inside 540-1440 is 60 minutes, so the equality holds for S13 60
            // and fails for 61.
            Assert.Equal(60f, PaidWhen(60, window, Compare(0)));
            Assert.Equal(0f, PaidWhen(61, window, Compare(0)));
        }

        /// <summary>
        /// Both conditions hold and S13 defaults to 90; a result of 0 means nothing was written.
        /// </summary>
        float Paid(Dictionary<string, object> instr, int s13 = 90) {
            instr["DESTINATIONACK"] = 1;
            Algoritm.SystemTimes T = algoritm.HandleInstruction(Times(s13), Instruction(instr), Always(), Always(), Ack(), Tcls());
            return T.ACK.Count == 0 ? 0 : ((Algoritm.Ack)T.ACK[0]).amount;
        }

        [Fact]
        public void InstructionArithmetic() {
            // S13 = 90 by *, /, +, -, quotient and rest with 60 (2 for *)
            int[] operands = { 2, 60, 60, 60, 60, 60 };
            // For SOURCE1OP 0 to 5: 90 × 2 = 180, 90 / 60 = 1.5, 90 + 60 = 150, 90 − 60 = 30, 90
            // div 60 = 1 and 90 mod 60 = 30.
            float[] results = { 180, 1.5f, 150, 30, 1, 30 };
            for (int op = 0; op <= 5; op++) {
                Assert.Equal(results[op], Paid(new Dictionary<string, object> { { "SOURCE1SYSTEM", 13 }, { "SOURCE1OP", op }, { "SOURCE1OPERAND", operands[op] } }));
            }
            // source 1 plus and minus source 2 (S16 = 480), then less DESTMIN and at most DESTMAX
            Assert.Equal(570f, Paid(new Dictionary<string, object> { { "ARIT", 1 }, { "SOURCE1SYSTEM", 13 }, { "SOURCE1OPERAND", 1 }, { "SOURCE2SYSTEM", 16 }, { "SOURCE2OPERAND", 1 } }));
            // ARIT 1 gave 90 + 480 = 570; ARIT 2 takes source 2 from source 1, giving 480 − 90 =
            // 390.
            Assert.Equal(390f, Paid(new Dictionary<string, object> { { "ARIT", 2 }, { "SOURCE1SYSTEM", 16 }, { "SOURCE1OPERAND", 1 }, { "SOURCE2SYSTEM", 13 }, { "SOURCE2OPERAND", 1 } }));
            // 90 − 30 = 60; with DESTMIN 100 the amount is 0, not negative.
            Assert.Equal(60f, Paid(new Dictionary<string, object> { { "SOURCE1SYSTEM", 13 }, { "SOURCE1OPERAND", 1 }, { "DESTMIN", 30 } }));
            Assert.Equal(0f, Paid(new Dictionary<string, object> { { "SOURCE1SYSTEM", 13 }, { "SOURCE1OPERAND", 1 }, { "DESTMIN", 100 } }));
            Assert.Equal(45f, Paid(new Dictionary<string, object> { { "SOURCE1SYSTEM", 13 }, { "SOURCE1OPERAND", 1 }, { "DESTMAX", 45 } }));
            // a time source counts inside the instruction's window: S01 480-600 from 540 on
            Assert.Equal(60f, Paid(new Dictionary<string, object> { { "SOURCE1SYSTEM", 1 }, { "SOURCE1OPERAND", 1 }, { "DESTFROMCLK", 540 } }));
        }

        /// <summary>
        /// Source 1 is T7 480-600 and source 2 is T8 540-720, and the two can be swapped; the
        /// result goes into T9 over 0-1440, and for ARIT 9 and 10 the remainder of T7 is appended.
        /// </summary>
        string Set(int arit, int s14 = 0, int source1 = 7, int source2 = 8) {
            DataRow instr = Instruction(new Dictionary<string, object> { { "ARIT", arit }, { "DESTINATIONTCLS", 9 }, { "SOURCE1TCLS", source1 }, { "SOURCE2TCLS", source2 } });
            Algoritm.SystemTimes T = Times(0, T2("T7", 480, 600), T2("T8", 540, 720));
            T.S14 = s14;
            T = algoritm.HandleInstruction(T, instr, Always(), Always(), Ack(), Tcls());
            return Bands(T.S02, "T9") + (arit == 9 || arit == 10 ? " T7 " + Bands(T.S02, "T7") : "");
        }

        /// <summary>
        /// ARIT 0 copies source 1, 3 unites, 4 is outside the union, 5 intersects, 6 is outside the
        /// intersection, 7 is in exactly one, 8 is outside that, and 11 is source 1 less source 2,
        /// so with the sources swapped T8 less T7 is 600-720.
        /// </summary>
        [Fact]
        public void TimeSetOperations() {
            // T7 480-600 with T8 540-720 into T9, over the day 0-1440
            Assert.Equal("480-600", Set(0));
            Assert.Equal("480-720", Set(3));
            Assert.Equal("0-480 720-1440", Set(4));
            Assert.Equal("540-600", Set(5));
            Assert.Equal("0-540 600-1440", Set(6));
            Assert.Equal("480-540 600-720", Set(7));
            Assert.Equal("0-480 540-600 720-1440", Set(8));
            Assert.Equal("480-540", Set(11));
            Assert.Equal("600-720", Set(11, 0, 8, 7));
            // balance: S14 (30) minutes of T7 from its start or its end go to T9
            Assert.Equal("480-510 T7 510-600", Set(9, 30));
            // ARIT 9 moves T7's first 30 minutes, 480-510, into T9; ARIT 10 moves its last 30
            // minutes, 570-600.
            Assert.Equal("570-600 T7 480-570", Set(10, 30));
        }
    }
}
