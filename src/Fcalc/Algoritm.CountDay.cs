/*
 * Turns one day's punches and schedule into a SystemTimes record of time intervals and totals.
 * CountDay first pairs the rounded punches into intervals, or builds one interval for an absence
 * carried over from the previous day. Each interval is coded "S0" for worked time or "T" plus a
 * time-class id. It then sets each class interval's absence flag from the TCLS table, clips
 * classes flagged INSIDEINOUT to the arrival–exit window, and passes the list through the break
 * and flex routines. The final list is split into early, late and in-window lists, flex and break
 * lists are copied from the schedule objects, and ACK rows turn class intervals into amounts
 * merged by id. Schedule must hold a Daydef at index 0, an ArrivalWindow at 1, an ExitWindow at 2
 * and Break objects at 3 to 5.
 */
using System;
using System.Data;
using System.Collections;

namespace Fcalc
{
    partial class Algoritm
    {
        /// <summary>
        /// Each flag is a single bit, so several can be combined in one integer mask.
        /// </summary>
        public const int Absence = 1;
        public const int MissedPunch = 2;
        const int EarlyEntrance = 4;
        const int LateEntrance = 8;
        const int EarlyExit = 0x10;
        const int LateExit = 0x20;
        const int UnpunchedBreak = 0x80;
        const int Longbreak = 0x100;
        const int Shortbreak = 0x200;
        public string Condition;
        public string Instruction;

        /// <summary>
        /// Abs is passed by reference so that a carried-over absence recorded here reaches the
        /// caller. The ordering pass below also rewrites entries of Punches in place.
        /// </summary>
        public SystemTimes CountDay(ArrayList Punches, ArrayList Schedule, DataTable TCLS, DataTable ACK, ref Calculate.contAbs Abs)
        {
            // The lists are created before anything else so the Add calls below always have a list
            // to write into, and the totals start at zero.
            SystemTimes s = new SystemTimes();
            s.Exception = 0;
            s.S01 = new ArrayList();
            s.S02 = new ArrayList();
            s.S03 = new ArrayList();
            s.S04 = new ArrayList();
            s.S05 = new ArrayList();
            s.S06 = new ArrayList();
            s.S07 = new ArrayList();
            s.S08 = new ArrayList();
            s.S09 = new ArrayList();
            s.S10 = new ArrayList();
            s.S11 = new ArrayList();
            s.S12 = new ArrayList();
            s.S13 = 0;
            s.S14 = 0;
            s.S15 = 0;
            s.S16 = 0;
            s.S17 = 0;
            s.S18 = 0;
            s.S19 = 0;
            s.S20 = 0;
            s.S21 = 0;
            s.S22 = new ArrayList();
            s.S23 = new ArrayList();
            s.S26 = 0;
            s.S27 = 0;
            s.S28 = new ArrayList();
            s.S29 = new ArrayList();
            s.S31 = 0;
            s.S32 = 0;
            s.S33 = 0;
            s.ACK = new ArrayList();
            s.ACKTCLS = new ArrayList();
            // s1 is the working list of intervals. Each Times carries start, stop, an Abs flag and
            // a Code that is "S0" or "T" followed by a class id.
            ArrayList s1 = new ArrayList();
            // With no punches and an absence carried from yesterday, the absence continues today
            // as one interval from the arrival time lasting the day's Total. It is lengthened by
            // each active break lying inside it, and because stop grows, a later break can qualify
            // through an earlier extension. Example: In 480 and Total 480 give 480–960; an active
            // break allowed 720–760 with Length 40 stretches it to 1000.
            if (Punches.Count == 0 & Abs.yesterdayAbs != null)
            {
                Abs.toDayAbs = Abs.yesterdayAbs;
                Abs.Active = true;
                Daydef D = (Daydef)Schedule[0];
                Times time = new Times();
                time.Abs = true;
                time.Code = "T" + Abs.yesterdayAbs;
                ArrivalWindow Arr = (ArrivalWindow)Schedule[1];
                time.start = Arr.In;
                time.stop = time.start + D.Total;
                for (int i = 0; i < 3; i++)
                {
                    Break B = (Break)Schedule[i + 3];
                    if (B.Active && B.Breakmaystart >= time.start && B.Breakmayend <= time.stop)
                    {
                        time.stop = time.stop + B.Length;
                    }
                }
                s1.Add(time);
            }
            // After rounding, each punch's rounded time is raised to at least its predecessor's so
            // no interval built below runs backwards. For example, rounded times 485 then 480
            // become 485, 485. The raised punch is stored back into the list.
            RoundPunches(Punches, Schedule);
            for (int i = 0; i < Punches.Count - 1; i++)
            {
                Calculate.Punch P = (Calculate.Punch)Punches[i];
                Calculate.Punch P2 = (Calculate.Punch)Punches[i + 1];
                if (P.RoundedTime > P2.RoundedTime)
                {
                    P2.RoundedTime = P.RoundedTime;
                }
                Punches[i + 1] = P2;
            }

            // Punches are read two at a time: the first punch's Type decides what the pair
            // produces and the second closes it. The list is therefore expected to hold an even
            // count. Only types 1, 3 and 5 produce intervals here.
            for (int i = 0; i < Punches.Count; i += 2)
            {
                Times t = new Times();
                Calculate.Punch P = (Calculate.Punch)Punches[i];
                Calculate.Punch P2 = (Calculate.Punch)Punches[i + 1];
                // A type 1 punch closed by a type 2 or 4 punch gives one worked "S0" interval.
                // Only a type 4 closer also adds a gap interval after it.
                if (P.Type == 1)
                {
                    if (P2.Type == 2)
                    {
                        t.start = P.RoundedTime;
                        t.stop = P2.RoundedTime;
                        t.Code = "S0";
                        t.Abs = false;
                        s1.Add(t);
                    }
                    if (P2.Type == 4)
                    {
                        t.start = P.RoundedTime;
                        t.stop = P2.RoundedTime;
                        t.Code = "S0";
                        t.Abs = false;
                        s1.Add(t);
                        // The gap after a type 4 punch is booked under that punch's class only
                        // when the next punch is type 1 or 5. A following type 3 punch gets its
                        // gap from the type 3 branch instead, coded with the type 3 punch's class.
                        if ((i + 2) < Punches.Count)
                        {
                            Calculate.Punch P3 = (Calculate.Punch)Punches[i + 2];
                            if (P3.Type == 1 | P3.Type == 5)
                            {
                                t = new Times();
                                t.start = P2.RoundedTime;
                                t.stop = P3.RoundedTime;
                                t.Code = "T" + P2.Tcls;
                                t.Abs = true;
                                s1.Add(t);
                            }
                        }
                        else
                        {
                            // With no punch after the type 4 punch, the gap runs to the exit
                            // window's Out, but only when the worked interval ended before Out.
                            ExitWindow Ex = (ExitWindow)Schedule[2];
                            if (t.stop < Ex.Out)
                            {
                                t = new Times();
                                t.start = P2.RoundedTime;
                                t.stop = Ex.Out;
                                t.Code = "T" + P2.Tcls;
                                t.Abs = true;
                                s1.Add(t);
                            }
                        }
                    }
                }
                // A type 3 punch books the time missing before it under its own class. When it is
                // the first punch and later than In, that time runs from the arrival time.
                // Otherwise it runs from the previous punch when that was type 2 or 4. The pair
                // then produces worked time as in the type 1 case.
                if (P.Type == 3)
                {
                    if (i == 0)
                    {
                        ArrivalWindow Arr = (ArrivalWindow)Schedule[1];
                        if (P.RoundedTime > Arr.In)
                        {
                            t.start = Arr.In;
                            t.stop = P.RoundedTime;
                            t.Code = "T" + P.Tcls;
                            t.Abs = true;
                            s1.Add(t);
                        }
                    }
                    else
                    {
                        Calculate.Punch Prev = (Calculate.Punch)Punches[i - 1];
                        if (Prev.Type == 2 | Prev.Type == 4)
                        {
                            t.start = Prev.RoundedTime;
                            t.stop = P.RoundedTime;
                            t.Code = "T" + P.Tcls;
                            t.Abs = true;
                            s1.Add(t);
                        }
                    }
                    if (P2.Type == 2)
                    {
                        t.start = P.RoundedTime;
                        t.stop = P2.RoundedTime;
                        t.Code = "S0";
                        t.Abs = false;
                        s1.Add(t);
                    }
                    if (P2.Type == 4)
                    {
                        t.start = P.RoundedTime;
                        t.stop = P2.RoundedTime;
                        t.Code = "S0";
                        t.Abs = false;
                        s1.Add(t);
                        if ((i + 2) < Punches.Count)
                        {
                            Calculate.Punch P3 = (Calculate.Punch)Punches[i + 2];
                            if (P3.Type == 1 | P3.Type == 5)
                            {
                                t = new Times();
                                t.start = P2.RoundedTime;
                                t.stop = P3.RoundedTime;
                                t.Code = "T" + P2.Tcls;
                                t.Abs = true;
                                s1.Add(t);
                            }
                        }
                        else
                        {
                            ExitWindow Ex = (ExitWindow)Schedule[2];
                            if (t.stop < Ex.Out)
                            {
                                t = new Times();
                                t.start = P2.RoundedTime;
                                t.stop = Ex.Out;
                                t.Code = "T" + P2.Tcls;
                                t.Abs = true;
                                s1.Add(t);
                            }
                        }
                    }
                }
                // A type 5 punch opens an interval coded with its own class rather than "S0".
                // Followed by a type 0 punch, it runs to the exit window's Out when it starts
                // earlier; followed by type 2 or 4, it ends at that punch. The Abs values set here
                // for class codes are replaced after the loop.
                if (P.Type == 5)
                {
                    if (P2.Type == 0)
                    {
                        ExitWindow Ex = (ExitWindow)Schedule[2];
                        if (P.RoundedTime < Ex.Out)
                        {
                            t.start = P.RoundedTime;
                            t.stop = Ex.Out;
                            t.Code = "T" + P.Tcls;
                            t.Abs = false;
                            s1.Add(t);
                        }
                    }
                    if (P2.Type == 2 | (P2.Type == 4))
                    {
                        t.start = P.RoundedTime;
                        t.stop = P2.RoundedTime;
                        t.Code = "T" + P.Tcls;
                        t.Abs = false;
                        s1.Add(t);
                    }
                    if (P2.Type == 4)
                    {
                        if ((i + 2) < Punches.Count)
                        {
                            Calculate.Punch P3 = (Calculate.Punch)Punches[i + 2];
                            if (P3.Type == 1 | (P3.Type == 5))
                            {
                                t = new Times();
                                t.start = P2.RoundedTime;
                                t.stop = P3.RoundedTime;
                                t.Code = "T" + P2.Tcls;
                                t.Abs = true;
                                s1.Add(t);
                            }
                        }
                        else
                        {
                            ExitWindow Ex = (ExitWindow)Schedule[2];
                            // This test uses the type 5 punch's time, so the check below still
                            // drops the gap when the type 4 punch is at or past Out. Example:
                            // start 900, type 4 at 1030, Out 1020 gives no gap.
                            if (t.start < Ex.Out)
                            {
                                t = new Times();
                                t.start = P2.RoundedTime;
                                t.stop = Ex.Out;
                                t.Code = "T" + P2.Tcls;
                                t.Abs = true;
                                if (t.start < t.stop)
                                {
                                    s1.Add(t);
                                }
                            }
                        }
                    }
                }
            }
            // Every class interval now takes its absence flag from Is_TCLS_Absence for its id,
            // overriding the values set while pairing. "S0" intervals keep theirs, and d is stored
            // back so the list holds the new flag.
            for (int i = 0; i < s1.Count; i++)
            {
                Times d = (Times)s1[i];
                if (d.Code.StartsWith("T"))
                {
                    d.Abs = Is_TCLS_Absence(d.Code.Substring(1), ref TCLS);
                }
                s1[i] = d;
            }
            // A class whose TCLS row has INSIDEINOUT "1" may only cover the arrival–exit window.
            // Parts before In or after Out are split off as new "S0" intervals appended to s1, and
            // an interval wholly before In becomes "S0". The loop re-reads s1.Count, so appended
            // pieces are visited, but being "S0" they are passed over. Any exception ends this
            // pass and is discarded, leaving later intervals unclipped.
            try
            {
                for (int i = 0; i < s1.Count; i++)
                {
                    Times d = (Times)s1[i];
                    if (d.Code.StartsWith("T"))
                    {
                        string tcls_pk = d.Code.Substring(1);
                        DataRow[] rows = TCLS.Select("ID = " + tcls_pk);
                        foreach (DataRow r in rows)
                        {
                            if (!(r.IsNull("INSIDEINOUT")))
                            {

                                if (r["INSIDEINOUT"].ToString() == "1")
                                {
                                    ArrivalWindow Arr = (ArrivalWindow)Schedule[1];
                                    ExitWindow Ex = (ExitWindow)Schedule[2];
                                    // With In 480 and Out 1020: 450–600 gives "S0" 450–480 plus
                                    // the class interval 480–600, and 450–1100 gives "S0" 450–480
                                    // and 1020–1100 plus the class interval 480–1020.
                                    if (d.start < Arr.In & d.stop >= Arr.In & d.stop <= Ex.Out)
                                    {
                                        Times tmp1 = new Times();
                                        tmp1.Code = "S0";
                                        tmp1.Abs = false;
                                        tmp1.start = d.start;
                                        tmp1.stop = Arr.In;
                                        s1.Add(tmp1);
                                        d.start = Arr.In;
                                        s1[i] = d;
                                    }
                                    if (d.start < Arr.In & d.stop >= Arr.In & d.stop > Ex.Out)
                                    {
                                        Times tmp1 = new Times();
                                        tmp1.Code = "S0";
                                        tmp1.Abs = false;
                                        tmp1.start = d.start;
                                        tmp1.stop = Arr.In;
                                        s1.Add(tmp1);
                                        tmp1 = new Times();
                                        tmp1.Code = "S0";
                                        tmp1.Abs = false;
                                        tmp1.start = Ex.Out;
                                        tmp1.stop = d.stop;
                                        s1.Add(tmp1);
                                        d.start = Arr.In;
                                        d.stop = Ex.Out;
                                        s1[i] = d;
                                    }
                                    if (d.start < Arr.In & d.stop < Arr.In)
                                    {
                                        d.Abs = false;
                                        d.Code = "S0";
                                        s1[i] = d;
                                    }
                                    // An interval starting inside the window and ending after Out
                                    // keeps its class up to Out. For example, 900–1100 gives the
                                    // class interval 900–1020 and "S0" 1020–1100.
                                    if (d.start >= Arr.In & d.stop > Ex.Out)
                                    {
                                        Times tmp1 = new Times();
                                        tmp1.Code = "S0";
                                        tmp1.Abs = false;
                                        tmp1.start = Ex.Out;
                                        tmp1.stop = d.stop;
                                        s1.Add(tmp1);
                                        d.stop = Ex.Out;
                                        s1[i] = d;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Breaks one to three are deducted in turn, then flex arrival and flex exit run, each
            // call returning the list that replaces s1. The schedule objects' flex and break lists
            // are read only after these calls.
            for (int i = 1; i <= 3; i++)
            {
                s1 = DeductBreak3(s1, Schedule, i);
            }
            s1 = CountFlexArrival(s1, Schedule);
            s1 = CountFlexExit(s1, Schedule);

            // The day's Brexc bits are OR-ed into the mask, keeping any bits already set.
            s.Exception = s.Exception | ((Daydef)Schedule[0]).Brexc;
            // S31 takes the unrounded Time of the first punch of type 1, 3 or 5, and S32 below the
            // unrounded Time of the last punch of type 2 or 4. Either stays 0 when no such punch
            // exists.
            foreach (Calculate.Punch P in Punches)
            {
                if (P.Type == 1 | P.Type == 3 | P.Type == 5)
                {
                    s.S31 = P.Time;
                    break;
                }
            }
            for (int i = Punches.Count - 1; i >= 0; i--)
            {
                Calculate.Punch P = (Calculate.Punch)Punches[i];
                if (P.Type == 2 | P.Type == 4)
                {
                    s.S32 = P.Time;
                    break;
                }
            }
            // S11 gathers the FlexPlus intervals and S12 the FlexMinus intervals from the arrival
            // window, the three breaks and the exit window, in that order.
            ArrivalWindow aw = (ArrivalWindow)Schedule[1];
            foreach (Times t in aw.FlexPlus)
            {
                s.S11.Add(t);
            }
            foreach (Times t in aw.FlexMinus)
            {
                s.S12.Add(t);
            }
            Break br = (Break)Schedule[3];
            foreach (Times t in br.FlexPlus)
            {
                s.S11.Add(t);
            }
            foreach (Times t in br.FlexMinus)
            {
                s.S12.Add(t);
            }
            br = (Break)Schedule[4];
            foreach (Times t in br.FlexPlus)
            {
                s.S11.Add(t);
            }
            foreach (Times t in br.FlexMinus)
            {
                s.S12.Add(t);
            }
            br = (Break)Schedule[5];
            foreach (Times t in br.FlexPlus)
            {
                s.S11.Add(t);
            }
            foreach (Times t in br.FlexMinus)
            {
                s.S12.Add(t);
            }
            ExitWindow ew = (ExitWindow)Schedule[2];
            foreach (Times t in ew.FlexPlus)
            {
                s.S11.Add(t);
            }
            foreach (Times t in ew.FlexMinus)
            {
                s.S12.Add(t);
            }
            // From each break, S09 collects program-deducted, deducted and valid punched break
            // intervals. S22 gets only the program-deducted ones and S10 the paid ones.
            for (int i = 3; i < 6; i++)
            {
                Break B = (Break)Schedule[i];
                foreach (Times t in B.Programdeductedbreak)
                {
                    s.S09.Add(t);
                    s.S22.Add(t);
                }
                foreach (Times t in B.Breakdeducted)
                {
                    s.S09.Add(t);
                }
                foreach (Times t in B.ValidPunchedBreaktime)
                {
                    s.S09.Add(t);
                }
                foreach (Times t in B.Breakpaid)
                {
                    s.S10.Add(t);
                }
            }
            // S03 keeps every final interval. Those whose code starts with "S" go to S01, and all
            // others, the class intervals, to S02.
            foreach (Times t in s1)
            {
                s.S03.Add(t);
                if (t.Code.StartsWith("S")) { s.S01.Add(t); }
                else s.S02.Add(t);
            }
            // S04 receives the part of each S01 interval before In, and S06, when early arrival is
            // active, the part before Earlyin. An interval ending exactly at In goes in whole; one
            // crossing In is cut there, so 450–600 with In 480 gives 450–480.
            foreach (Times t in s.S01)
            {
                if (t.start < aw.In & t.stop > aw.In)
                {
                    Times t1 = new Times();
                    t1.start = t.start;
                    t1.stop = aw.In;
                    t1.Abs = t.Abs;
                    t1.Code = t.Code;
                    s.S04.Add(t1);
                }
                if (t.start < aw.In & t.stop <= aw.In)
                {
                    s.S04.Add(t);
                }
                if (aw.Earlyin_Active)
                {
                    if (t.start < aw.Earlyin & t.stop > aw.Earlyin)
                    {
                        Times t1 = new Times();
                        t1.start = t.start;
                        t1.stop = aw.Earlyin;
                        t1.Abs = t.Abs;
                        t1.Code = t.Code;
                        s.S06.Add(t1);
                    }
                    if (t.start < aw.Earlyin & t.stop <= aw.Earlyin)
                    {
                        s.S06.Add(t);
                    }
                }
            }
            // S05 and, when late exit is active, S07 mirror this after Out and after Lateout. An
            // interval crossing the limit is cut to start there.
            foreach (Times t in s.S01)
            {
                if (t.start < ew.Out & t.stop > ew.Out)
                {
                    Times t1 = new Times();
                    t1.start = ew.Out;
                    t1.stop = t.stop;
                    t1.Abs = t.Abs;
                    t1.Code = t.Code;
                    s.S05.Add(t1);
                }
                if (t.start >= ew.Out & t.stop > ew.Out)
                {
                    s.S05.Add(t);
                }
                if (ew.Lateout_Active)
                {
                    if (t.start < ew.Lateout & t.stop > ew.Lateout)
                    {
                        Times t1 = new Times();
                        t1.start = ew.Lateout;
                        t1.stop = t.stop;
                        t1.Abs = t.Abs;
                        t1.Code = t.Code;
                        s.S07.Add(t1);
                    }
                    if (t.start >= ew.Lateout & t.stop > ew.Lateout)
                    {
                        s.S07.Add(t);
                    }
                }
            }
            // S08 takes the part of every interval in s1 that lies inside In..Out, class intervals
            // included. The four cases cover an interval inside the window, crossing In, crossing
            // Out, or spanning both. For example, 450–1100 with In 480 and Out 1020 yields
            // 480–1020. Intervals wholly outside add nothing.
            foreach (Times p in s1)
            {
                if (p.stop > aw.In & p.stop <= ew.Out & p.start < aw.In)
                {
                    Times t = new Times();
                    t.start = aw.In;
                    t.stop = p.stop;
                    t.Abs = p.Abs;
                    t.Code = p.Code;
                    s.S08.Add(t);
                }
                if (p.stop > aw.In & p.stop <= ew.Out & p.start >= aw.In)
                {
                    s.S08.Add(p);
                }
                if (p.stop > ew.Out & p.start < ew.Out & p.start >= aw.In)
                {
                    Times t = new Times();
                    t.start = p.start;
                    t.stop = ew.Out;
                    t.Abs = p.Abs;
                    t.Code = p.Code;
                    s.S08.Add(t);
                }
                if (p.stop > ew.Out & p.start < aw.In)
                {
                    Times t = new Times();
                    t.start = aw.In;
                    t.stop = ew.Out;
                    t.Abs = p.Abs;
                    t.Code = p.Code;
                    s.S08.Add(t);
                }
            }


            // S13 is the net flex balance: FlexPlus lengths minus FlexMinus lengths. For example,
            // plus 30 and 15 against minus 20 gives 25.
            s.S13 = 0;
            foreach (Times t in s.S11)
            {
                s.S13 = s.S13 + (t.stop - t.start);
            }
            foreach (Times t in s.S12)
            {
                s.S13 = s.S13 - (t.stop - t.start);
            }
            // S16 and S17 keep the day's Total and Fulltime. S15 sums the lengths of class
            // intervals whose TCLS row has PARTOFWORKEDTIME "1", and S14 is Total less that sum.
            // Total 480 with one such interval of length 60 gives S15 60 and S14 420. Classes with
            // no TCLS row are ignored.
            Daydef day = (Daydef)Schedule[0];
            s.S14 = day.Total;
            s.S15 = 0;
            s.S16 = day.Total;
            s.S17 = day.Fulltime;
            foreach (Times t in s.S02)
            {
                string tcls_pk = t.Code.Substring(1);
                DataRow[] rows = TCLS.Select("ID = " + tcls_pk);
                if (rows.Length > 0 && rows[0]["PARTOFWORKEDTIME"].ToString() == "1")
                {
                    s.S15 = s.S15 + (t.stop - t.start);
                    s.S14 = s.S16 - s.S15;
                }
            }

            // S18 to S21 are the effective arrival and exit bounds: the early or late limit when
            // it is active, otherwise In or Out. S26 and S27 keep plain In and Out.
            s.S18 = aw.In;
            if (aw.Earlyin_Active)
            {
                s.S18 = aw.Earlyin;
            }
            s.S19 = aw.In;
            if (aw.Latein_Active)
            {
                s.S19 = aw.Latein;
            }
            s.S20 = ew.Out;
            if (ew.Earlyout_Active)
            {
                s.S20 = ew.Earlyout;
            }
            s.S21 = ew.Out;
            if (ew.Lateout_Active)
            {
                s.S21 = ew.Lateout;
            }
            s.S26 = aw.In;
            s.S27 = ew.Out;

            Times c = new Times();
            c.start = -1440;
            c.stop = 1439;
            s.S28.Add(c);
            s.S33 = 0;

            // Each class interval is priced by every ACK row whose TCLS_ID matches its id. The
            // amount is MULTIPEL, parsed as a float, times the interval length, so "1.5" over
            // length 60 gives 90. When float.TryParse cannot read the value, the multiplier is 0
            // and the entry is still added with amount 0.
            foreach (Times t in s.S02)
            {
                string TCLS_PK = t.Code.Substring(1);
                int TCLS_Len = t.stop - t.start;
                DataRow[] ACK_Rows = ACK.Select("TCLS_ID = " + TCLS_PK);

                foreach (DataRow r in ACK_Rows)
                {
                    string ack_id = r["ID"].ToString();
                    string ack_mult = r["MULTIPEL"].ToString();
                    float Mult = 0;
                    float.TryParse(ack_mult, out Mult);
                    Mult = Mult * TCLS_Len;
                    Ack a = new Ack();
                    a.Id = ack_id;
                    a.amount = Mult;
                    s.ACKTCLS.Add(a);
                }
            }
            // Entries sharing an Id are merged by walking from the end. Each entry is added into
            // the nearest earlier one with the same Id and then removed, so one entry per Id
            // remains at its first position. Example: A 30, B 10, A 20 becomes A 50, B 10.
            for (int i = s.ACKTCLS.Count - 1; i >= 0; i--)
            {
                Ack a = (Ack)s.ACKTCLS[i];
                for (int j = i - 1; j >= 0; j--)
                {
                    Ack a1 = (Ack)s.ACKTCLS[j];
                    if (a.Id == a1.Id)
                    {
                        a1.amount = a1.amount + a.amount;
                        s.ACKTCLS.RemoveAt(i);
                        s.ACKTCLS[j] = a1;
                        break;
                    }
                }
            }
            return s;
        }
    }
}
