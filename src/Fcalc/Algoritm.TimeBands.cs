/*
 * Splits a day's registered time bands against arrival and exit flex windows, and provides
 * interval arithmetic over lists of start/stop pairs plus helpers that clip, sort, merge and
 * relabel the time lists held in SystemTimes. CountFlexArrival and CountFlexExit read a schedule
 * list whose entry 0 is the day definition, entry 1 the arrival window and entry 2 the exit
 * window. They set entrance or exit flags on the day, move band parts that fall inside a flex
 * window into FlexPlus, and record uncovered window parts as S11 entries in FlexMinus. Those
 * uncovered parts come from xor_Times, which is built from Invert, and_Times and or_Times; these
 * sample every integer point of a range, so cost grows with range length times list sizes. Several
 * helpers change the lists they are given, and SortTimesInStartOrder empties its input, so callers
 * must keep the returned lists.
 */
using System;

using System.Collections;
using System.Data;

namespace Fcalc
{
    partial class Algoritm
    {

        /// <summary>
        /// Returns the band with early-arrival flex parts taken out, and stores those parts and the
        /// late-arrival gaps in the arrival window, which is written back to Sch[1]. Sch[0] must be
        /// a Daydef and Sch[1] an ArrivalWindow. When the day has no flex arrival, only the flags
        /// are set and the band is returned as passed, unsorted.
        /// </summary>
        private ArrayList CountFlexArrival(ArrayList TimeBand, ArrayList Sch)
        {
            // Fresh flex lists are installed and written back at once, so a call that returns
            // early at the FlexIn check still leaves empty lists instead of whatever lists the
            // window held before.
            ArrivalWindow In = (ArrivalWindow)Sch[1];
            In.FlexMinus = new ArrayList();
            In.FlexPlus = new ArrayList();
            Sch[1] = In;

            Daydef D = (Daydef)Sch[0];
            int originalW = In.In;
            int W1 = originalW;
            if (In.Earlyin_Active) W1 = In.Earlyin;
            int W2 = originalW;
            if (In.Latein_Active) W2 = In.Latein;

            int brexc = 0;

            // Finds the earliest start in the band. For an empty band hit stays false and no flag
            // is set. Example: Earlyin 420 and Latein 540 with an earliest start of 400 give
            // EarlyEntrance, 560 gives LateEntrance, and 500 gives neither.
            int minstart = 1440;
            bool hit = false;
            foreach (Times l in TimeBand)
            {
                hit = true;
                if (l.start < minstart) minstart = l.start;
            }
            if (hit)
            {
                if (In.Earlyin_Active)
                {
                    if (minstart < W1)
                    {
                        brexc |= EarlyEntrance;
                    }
                }
                if (In.Latein_Active)
                {
                    if (minstart > W2)
                    {
                        brexc |= LateEntrance;
                    }
                }
            }

            // The flags are OR-ed in, so bits already on Brexc survive, and D is written back so
            // that Sch holds the updated day.
            D.Brexc |= brexc;
            Sch[0] = D;

            if (!D.FlexIn) return TimeBand;

            // The early window runs from Earlyin up to In. Only entries whose code begins with S0
            // are split.
            if (In.Earlyin_Active)
            {
                int Wbegin = In.Earlyin;
                int Wstop = In.In;
                // The loop runs backwards because entries are removed and tails are appended: an
                // appended tail lands beyond tn and is not visited again. The four conditions
                // below exclude each other, and an entry lying wholly outside the window is left
                // as it is.
                for (int tn = TimeBand.Count - 1; tn >= 0; tn--)
                {
                    Times t = (Times)TimeBand[tn];
                    if (t.Code.StartsWith("S0"))
                    {
                        // Case where the entry starts before the window and ends inside it.
                        // Example: window 420–480 and entry 400–450 give FlexPlus 420–450, and the
                        // band keeps 400–420 in place.
                        if (t.start < Wbegin & t.stop > Wbegin & t.stop <= Wstop)
                        {
                            Times tnew = new Times();
                            tnew.start = Wbegin;
                            tnew.stop = t.stop;
                            tnew.Abs = t.Abs;
                            tnew.Code = t.Code;
                            In.FlexPlus.Add(tnew);
                            tnew.start = t.start;
                            tnew.stop = Wbegin;
                            TimeBand[tn] = tnew;
                        }

                        // Case where the entry starts inside the window and ends after it.
                        // Example: window 420–480 and entry 450–500 give FlexPlus 450–480, and the
                        // band keeps 480–500.
                        if (t.start >= Wbegin & t.start < Wstop & t.stop > Wstop)
                        {
                            Times tnew = new Times();
                            tnew.start = t.start;
                            tnew.stop = Wstop;
                            tnew.Abs = t.Abs;
                            tnew.Code = t.Code;
                            In.FlexPlus.Add(tnew);
                            tnew.start = Wstop;
                            tnew.stop = t.stop;
                            TimeBand[tn] = tnew;
                        }

                        // Case where the entry lies wholly inside the window: it moves whole to
                        // FlexPlus. Remove deletes the first element equal in value to t.
                        if (t.start >= Wbegin & t.stop <= Wstop)
                        {
                            In.FlexPlus.Add(t);
                            TimeBand.Remove(t);
                        }

                        // Case where the entry spans the whole window. Example: window 420–480 and
                        // entry 400–500 give FlexPlus 420–480; the band keeps 400–420 in place and
                        // appends 480–500 at the end.
                        if (t.start < Wbegin & t.stop > Wstop)
                        {
                            Times tnew = new Times();
                            tnew.start = Wbegin;
                            tnew.stop = Wstop;
                            tnew.Abs = t.Abs;
                            tnew.Code = t.Code;
                            In.FlexPlus.Add(tnew);
                            tnew.start = t.start;
                            tnew.stop = Wbegin;
                            TimeBand[tn] = tnew;
                            tnew.start = Wstop;
                            tnew.stop = t.stop;
                            TimeBand.Add(tnew);
                        }
                    }
                }
            }

            // The late part collects into FlexMinus the stretches of [In, Latein] that no band
            // entry covers. The check below widens the range back to Earlyin when early arrival is
            // active.
            if (In.Latein_Active)
            {
                int W1lt = In.In;
                int W2lt = In.Latein;
                int W3lt = In.In;
                if (In.Earlyin_Active) W3lt = In.Earlyin;
                int shouldAddLate = 0;
                // shouldAddLate is set if any entry starts, ends or spans within [W3lt, W2lt]. A
                // band lying wholly outside that range, such as an arrival after Latein, leaves
                // FlexMinus empty.
                foreach (Times t in TimeBand)
                {
                    if (t.start >= W3lt & t.start< W2lt) shouldAddLate=1;
                    if (t.stop>W3lt & t.stop<=W2lt) shouldAddLate=1;
                    if (t.start<W3lt & t.stop>W2lt) shouldAddLate=1;
                }


                if (shouldAddLate==1)
                {
                    s_times a;
                    a.start = W1lt;
                    a.stop = W2lt;
                    ArrayList AA = new ArrayList();
                    AA.Add(a);
                    ArrayList BB = new ArrayList();
                    foreach (Times t in TimeBand)
                    {
                        s_times b;
                        b.start = t.start;
                        b.stop = t.stop;
                        BB.Add(b);
                    }
                    // The xor runs over exactly [In, Latein]. The window covers that whole range,
                    // so its inverse is empty and the result is the window minus the band.
                    // Example: In 480, Latein 540 and band 500–600 give one S11 entry, 480–500.
                    ArrayList OO = xor_Times(AA, BB, W1lt, W2lt);
                    foreach (s_times r in OO)
                    {
                        Times rnew = new Times();
                        rnew.start = r.start;
                        rnew.stop = r.stop;
                        rnew.Abs = false;
                        rnew.Code = "S11";

                        In.FlexMinus.Add(rnew);
                    }
                }
            }

            //adjust timeband
            TimeBand = SortTimesInStartOrder(TimeBand);

            // Writes the window back with its filled FlexPlus and FlexMinus lists.
            Sch[1] = In;

            // This is a new list ordered by start; sorting has emptied the list the caller passed
            // in.
            return TimeBand;
        }

        /// <summary>
        /// The exit counterpart of CountFlexArrival, working on the ExitWindow in Sch[2]. It flags
        /// exits by the latest stop, moves band parts inside [Out, Lateout) to FlexPlus, and
        /// records the gaps in [Earlyout, Out] as S11 entries in FlexMinus.
        /// </summary>
        private ArrayList CountFlexExit(ArrayList TimeBand, ArrayList Sch)
        {
            ExitWindow Ut = (ExitWindow)Sch[2];
            Ut.FlexMinus = new ArrayList();
            Ut.FlexPlus = new ArrayList();
            Sch[2] = Ut;

            Daydef D = (Daydef)Sch[0];
            int originalW = Ut.Out;
            int W1 = originalW;
            if (Ut.Earlyout_Active) W1 = Ut.Earlyout;
            int W2 = originalW;
            if (Ut.Lateout_Active) W2 = Ut.Lateout;

            int brexc = 0;

            // minstart here keeps the latest stop in the band. Example: Earlyout 960 and Lateout
            // 1080 with a latest stop of 1100 give LateExit, 900 gives EarlyExit, and 1000 gives
            // neither.
            int minstart = -1;
            bool hit = false;
            foreach (Times l in TimeBand)
            {
                hit = true;
                if (l.stop > minstart) minstart = l.stop;
            }

            if (hit)
            {

                if (Ut.Lateout_Active)
                {
                    if (minstart > W2)
                    {
                        brexc |= LateExit;
                    }
                }
                if (Ut.Earlyout_Active)
                {
                    if (minstart < W1)
                    {
                        brexc |= EarlyExit;
                    }
                }
            }
            D.Brexc |= brexc;
            Sch[0] = D;

            // Without flex exit, only the flags are set and the band is returned unsorted.
            if (!D.FlexOut) return TimeBand;



            // The late-exit window runs from Out up to Lateout, and the same four mutually
            // exclusive split cases as on arrival apply.
            if (Ut.Lateout_Active)
            {
                int Wbegin = Ut.Out;
                int Wstop = Ut.Lateout;
                for (int tn = TimeBand.Count - 1; tn >= 0; tn--)
                {
                    Times t = (Times)TimeBand[tn];
                    // Only codes exactly equal to S0 are split here, while the arrival side
                    // accepts any code that begins with S0.
                    if (t.Code == "S0")
                    {
                        if (t.start < Wbegin & t.stop > Wbegin & t.stop <= Wstop)
                        {
                            Times tnew = new Times();
                            tnew.start = Wbegin;
                            tnew.stop = t.stop;
                            tnew.Abs = t.Abs;
                            tnew.Code = t.Code;
                            Ut.FlexPlus.Add(tnew);
                            tnew.start = t.start;
                            tnew.stop = Wbegin;
                            TimeBand[tn] = tnew;
                        }

                        if (t.start >= Wbegin & t.start < Wstop & t.stop > Wstop)
                        {
                            Times tnew = new Times();
                            tnew.start = t.start;
                            tnew.stop = Wstop;
                            tnew.Abs = t.Abs;
                            tnew.Code = t.Code;
                            Ut.FlexPlus.Add(tnew);
                            tnew.start = Wstop;
                            tnew.stop = t.stop;
                            TimeBand[tn] = tnew;
                        }

                        if (t.start >= Wbegin & t.stop <= Wstop)
                        {
                            Ut.FlexPlus.Add(t);
                            TimeBand.Remove(t);
                        }

                        if (t.start < Wbegin & t.stop > Wstop)
                        {
                            Times tnew = new Times();
                            tnew.start = Wbegin;
                            tnew.stop = Wstop;
                            tnew.Abs = t.Abs;
                            tnew.Code = t.Code;
                            Ut.FlexPlus.Add(tnew);
                            tnew.start = t.start;
                            tnew.stop = Wbegin;
                            TimeBand[tn] = tnew;
                            tnew.start = Wstop;
                            tnew.stop = t.stop;
                            TimeBand.Add(tnew);
                        }
                    }
                }
            }


            // The range checked for the presence of band entries reaches on to Lateout when late
            // exit is active, but the gaps themselves are taken only from [Earlyout, Out].
            if (Ut.Earlyout_Active)
            {
                int Wbeginet = Ut.Earlyout;
                int Wstopet = Ut.Out;
                int W2et = Ut.Out;
                if (Ut.Lateout_Active) W2et = Ut.Lateout;
                int shouldAddEarly = 0;
                foreach (Times t in TimeBand)
                {
                    if (t.start >= Wbeginet & t.start< W2et) shouldAddEarly=1;
                    if (t.stop>Wbeginet & t.stop<=W2et) shouldAddEarly=1;
                    if (t.start<Wbeginet & t.stop>W2et) shouldAddEarly=1;
                }


                if (shouldAddEarly==1)
                {
                    s_times a;
                    a.start = Wbeginet;
                    a.stop = Wstopet;
                    ArrayList AA = new ArrayList();
                    AA.Add(a);
                    ArrayList BB = new ArrayList();
                    foreach (Times t in TimeBand)
                    {
                        s_times b;
                        b.start = t.start;
                        b.stop = t.stop;
                        BB.Add(b);
                    }
                    // The window covers the whole xor range, so the result is the window minus the
                    // band. Example: Earlyout 960, Out 1020 and band 900–990 give one S11 entry,
                    // 990–1020.
                    ArrayList OO = xor_Times(AA, BB, Wbeginet, Wstopet);
                    foreach (s_times r in OO)
                    {
                        Times rnew = new Times();
                        rnew.start = r.start;
                        rnew.stop = r.stop;
                        rnew.Abs = false;
                        rnew.Code = "S11";
                        Ut.FlexMinus.Add(rnew);
                    }
                }
            }

            //adjust timeband
            TimeBand = SortTimesInStartOrder(TimeBand);

            Sch[2] = Ut;

            return TimeBand;
        }


        /// <summary>
        /// Uses the smallest start and largest stop of both lists as the range. With both lists
        /// empty the range is inverted (start above stop), so the result is empty.
        /// </summary>
        public ArrayList xor_Times(ArrayList In1, ArrayList In2)
        {

            int start = 1440;
            int stop = -1380;
            for (int i = 0; i < In1.Count; i++)
            {
                s_times t1 = (s_times)In1[i];
                if (t1.start < start) start = t1.start;
                if (t1.stop > stop) stop = t1.stop;
            }
            for (int i = 0; i < In2.Count; i++)
            {
                s_times t2 = (s_times)In2[i];
                if (t2.start < start) start = t2.start;
                if (t2.stop > stop) stop = t2.stop;
            }
            return xor_Times(In1, In2, start, stop);
        }

        /// <summary>
        /// Computes (In1 and not In2) or (not In1 and In2), limited to [start, stop]; parts of
        /// either list outside that range are ignored. Each step samples every point of the range.
        /// </summary>
        public ArrayList xor_Times(ArrayList In1, ArrayList In2, int start, int stop)
        {

            ArrayList OO1 = new ArrayList();
            ArrayList OO2 = new ArrayList();

            ArrayList In1inv = Invert(In1, start, stop);
            ArrayList In2inv = Invert(In2, start, stop);

            OO1 = and_Times(In1, In2inv, start, stop);
            OO2 = and_Times(In1inv, In2, start, stop);

            OO1 = or_Times(OO1, OO2, start, stop);

            return OO1;
        }

        /// <summary>
        /// Derives the range from the two lists the same way xor_Times does, so two empty lists
        /// give an empty result.
        /// </summary>
        public ArrayList and_Times(ArrayList In1, ArrayList In2)
        {

            int start = 1440;
            int stop = -1380;
            for (int i = 0; i < In1.Count; i++)
            {
                s_times t1 = (s_times)In1[i];
                if (t1.start < start) start = t1.start;
                if (t1.stop > stop) stop = t1.stop;
            }
            for (int i = 0; i < In2.Count; i++)
            {
                s_times t2 = (s_times)In2[i];
                if (t2.start < start) start = t2.start;
                if (t2.stop > stop) stop = t2.stop;
            }
            return and_Times(In1, In2, start, stop);
        }

        /// <summary>
        /// Intersects the two lists point by point over [start, stop] and returns runs as s_times.
        /// Example: In1 10–20 and In2 15–30 over 10–30 give 15–20.
        /// </summary>
        public ArrayList and_Times(ArrayList In1, ArrayList In2, int start, int stop)
        {

            ArrayList OO = new ArrayList();
            bool prev = false;
            // At each point, found means the point lies within the closed span of some entry. Edge
            // stays true unless the point lies inside some half-open span [start, stop), so a
            // point that is only a stop is an edge.
            for (int i = start; i <= stop; i++)
            {
                bool in1_found = false;
                bool in2_found = false;
                bool in1_edge = true;
                bool in2_edge = true;
                for (int tn = 0; tn < In1.Count; tn++)
                {
                    s_times t = (s_times)In1[tn];
                    if (i >= t.start & i < t.stop)
                    {
                        in1_found = true;
                        in1_edge = false;
                    }
                    if (i >= t.start & i == t.stop)
                    {
                        in1_found = true;
                    }
                }

                for (int tn = 0; tn < In2.Count; tn++)
                {
                    s_times t = (s_times)In2[tn];
                    if (i >= t.start & i < t.stop)
                    {
                        in2_found = true;
                        in2_edge = false;
                    }
                    if (i >= t.start & i == t.stop)
                    {
                        in2_found = true;
                    }

                }
                // A new run begins as a single point. An open run is extended to i, and it closes
                // once either list reaches a bare stop, so the run ends on that stop. Stretches
                // that only touch, such as 10–20 and 20–30 within one list, do not close the run
                // at 20, because 20 lies inside the second one.
                if (in1_found & in2_found)
                {
                    if (prev == false)
                    {
                        prev = true;
                        s_times toptimes;
                        toptimes.start = i;
                        toptimes.stop = i;
                        OO.Add(toptimes);
                    }
                    else
                    {
                        s_times t = (s_times)OO[OO.Count - 1];
                        t.stop = i;
                        OO[OO.Count - 1] = t;
                        if (in1_edge == true || in2_edge == true) prev = false;
                    }
                }
                else
                {
                    if (prev == true) prev = false;
                }
            }

            return OO;
        }

        public ArrayList or_Times(ArrayList In1, ArrayList In2)
        {

            int start = 1440;
            int stop = -1380;
            for (int i = 0; i < In1.Count; i++)
            {
                s_times t1 = (s_times)In1[i];
                if (t1.start < start) start = t1.start;
                if (t1.stop > stop) stop = t1.stop;
            }
            for (int i = 0; i < In2.Count; i++)
            {
                s_times t2 = (s_times)In2[i];
                if (t2.start < start) start = t2.start;
                if (t2.stop > stop) stop = t2.stop;
            }
            return or_Times(In1, In2, start, stop);
        }

        /// <summary>
        /// Unions the two lists point by point over [start, stop]. Example: 10–20 with 25–30 gives
        /// 10–20 and 25–30, while 10–20 with 20–30 gives 10–30.
        /// </summary>
        public ArrayList or_Times(ArrayList In1, ArrayList In2, int start, int stop)
        {

            ArrayList OO = new ArrayList();
            bool prev = false;
            for (int i = start; i <= stop; i++)
            {
                bool in1_found = false;
                bool in2_found = false;
                bool in1_edge = true;
                bool in2_edge = true;
                for (int tn = 0; tn < In1.Count; tn++)
                {
                    s_times t = (s_times)In1[tn];
                    if (i >= t.start & i < t.stop)
                    {
                        in1_found = true;
                        in1_edge = false;
                    }
                    if (i >= t.start & i == t.stop)
                    {
                        in1_found = true;
                    }
                }
                for (int tn = 0; tn < In2.Count; tn++)
                {
                    s_times t = (s_times)In2[tn];
                    if (i >= t.start & i < t.stop)
                    {
                        in2_found = true;
                        in2_edge = false;
                    }
                    if (i >= t.start & i == t.stop)
                    {
                        in2_found = true;
                    }

                }
                if (in1_found || in2_found)
                {
                    if (prev == false)
                    {
                        prev = true;
                        s_times toptimes;
                        toptimes.start = i;
                        toptimes.stop = i;
                        OO.Add(toptimes);
                    }
                    else
                    {
                        s_times t = (s_times)OO[OO.Count - 1];
                        t.stop = i;
                        OO[OO.Count - 1] = t;
                    }
                    // The run closes only when neither list has the point inside a half-open span.
                    // A list that does not cover the point at all counts as an edge here.
                    if (in1_edge == true)
                    {
                        if (in2_edge == true)
                        {
                            prev = false;
                        }
                    }
                }
                else
                {
                    if (prev == true) prev = false;
                }
            }

            return OO;
        }

        /// <summary>
        /// Returns In1 minus In2, with In2 entries first clipped to [start, stop], merged and
        /// sorted through Remove_Overlap. Example: In1 100–200 and In2 120–150 give 100–120 and
        /// 150–200.
        /// </summary>
        public ArrayList RemSource2(ArrayList In1, ArrayList In2, int start, int stop)
        {

            ArrayList OO = new ArrayList();

            for (int t1n = 0; t1n < In1.Count; t1n++)
            {
                s_times t1 = (s_times)In1[t1n];

                for (int t2n = 0; t2n < In2.Count; t2n++)
                {
                    s_times t2 = (s_times)In2[t2n];

                    // t2 is a copy, so clipping it does not alter In2. Clipped entries of zero or
                    // negative length are skipped.
                    if (t2.start < start) t2.start = start;
                    if (t2.stop > stop) t2.stop = stop;

                    if (t2.stop > t2.start)
                    {

                        if (t1.start <= t2.start)
                        {
                            if (t1.stop <= t2.stop & t1.stop > t2.start)
                            {
                                t1.stop = t2.start;
                            }
                            if (t1.stop > t2.stop)
                            {
                                s_times t1new;
                                t1new.start = t2.stop;
                                t1new.stop = t1.stop;
                                // The tail is appended to In1 itself, so the caller's list grows.
                                // Because the outer loop rereads In1.Count, the tail is later
                                // trimmed against every In2 entry.
                                In1.Add(t1new);
                                t1.stop = t2.start;
                            }
                        }

                        if (t1.start > t2.start)
                        {
                            if (t1.start < t2.stop & t1.stop <= t2.stop)
                            {
                                // An entry lying wholly inside t2 shrinks to zero length and is
                                // not kept.
                                t1.stop = t1.start;
                            }
                            if (t1.start < t2.stop & t1.stop > t2.stop)
                            {
                                t1.start = t2.stop;
                            }
                        }
                    }
                }
                // Only the remainder with positive length is kept; t1 is a local copy, so the
                // original In1 entries stay unchanged.
                if (t1.stop > t1.start) OO.Add(t1);
            }
            OO = Remove_Overlap(OO);
            return OO;
        }

        /// <summary>
        /// Moves T.S14 worth of time from S02 entries whose code after its first character equals
        /// TclsSource over to code T plus Tclsdest, using the earliest entries first. Whole entries
        /// are relabeled and keep their Abs flag; a split-off part is new and has Abs false.
        /// </summary>
        private SystemTimes BalanceStart(SystemTimes T, string TclsSource, string Tclsdest)
        {

            int timeToTransfer = T.S14;

            ArrayList arr = T.S02;
            // The sort empties the list T.S02 referred to, and the returned list is stored back at
            // the end.
            arr = SortTimesInStartOrder(arr);
            int count = arr.Count;

            // The bound is fixed at the starting count, so split-off parts appended during the
            // loop are not visited.
            for (int tn = 0; tn < count; tn++)
            {
                Times i = (Times)arr[tn];
                // Substring(1) skips the code's first letter and throws on an empty code, so every
                // code needs at least one character.
                if (i.Code.Substring(1) == TclsSource)
                {
                    // Example: S14 90 with source entries 480–540 and 600–700: the first is
                    // relabeled whole (60 used); the second is split into a new destination entry
                    // 600–630, and 630–700 stays source.
                    if (timeToTransfer >= i.stop - i.start)
                    {
                        i.Code = "T" + Tclsdest;
                        arr[tn] = i;
                        timeToTransfer -= (i.stop - i.start);
                    }
                    else
                    {
                        Times inew = new Times();
                        inew.start = i.start;
                        inew.stop = i.start + timeToTransfer;
                        inew.Abs = false;
                        inew.Code = "T" + Tclsdest;
                        arr.Add(inew);
                        i.start += timeToTransfer;
                        arr[tn] = i;
                        timeToTransfer = 0;
                    }
                }
                if (timeToTransfer <= 0) break;
            }
            T.S02 = arr;
            return T;
        }

        /// <summary>
        /// Same transfer as BalanceStart, but it consumes source entries from the latest backwards
        /// and splits off the end of an entry.
        /// </summary>
        private SystemTimes BalanceEnd(SystemTimes T, string TclsSource, string Tclsdest)
        {

            int timeToTransfer = T.S14;

            ArrayList arr = T.S02;
            arr = SortTimesInStartOrder(arr);
            int count = arr.Count;


            for (int tn = count; tn > 0; tn--)
            {
                Times i = (Times)arr[tn - 1];
                if (i.Code.Substring(1) == TclsSource)
                {
                    if (timeToTransfer >= i.stop - i.start)
                    {
                        i.Code = "T" + Tclsdest;
                        arr[tn - 1] = i;
                        timeToTransfer -= (i.stop - i.start);
                    }
                    else
                    {
                        Times inew = new Times();
                        // Example: 90 left against a source entry 600–700 gives a new destination
                        // entry 610–700, and 600–610 stays source.
                        inew.start = i.stop - timeToTransfer;
                        inew.stop = i.stop;
                        inew.Abs = false;
                        inew.Code = "T" + Tclsdest;
                        arr.Add(inew);
                        i.stop -= timeToTransfer;
                        arr[tn - 1] = i;
                        timeToTransfer = 0;
                    }
                }
                if (timeToTransfer <= 0) break;
            }
            T.S02 = arr;
            return T;
        }


        /// <summary>
        /// Sorts the list in place by start, merges entries that overlap or touch, and drops
        /// zero-length entries, including any that were zero-length on input. The same list object
        /// is returned.
        /// </summary>
        public ArrayList Remove_Overlap(ArrayList In1)
        {
            if (In1 == null) return In1;
            // Selection sort: for each position it finds the smallest later start that lies below
            // the current one and swaps it in.
            for (int t1n = 0; t1n < In1.Count; t1n++)
            {
                s_times t1 = (s_times)In1[t1n];
                int maximum = t1.start;
                int counter = -1;
                for (int t2n = t1n + 1; t2n < In1.Count; t2n++)
                {
                    s_times t2 = (s_times)In1[t2n];
                    if (t2.start < maximum)
                    {
                        counter = t2n;
                        maximum = t2.start;
                    }
                }

                if (counter != -1)
                {
                    object tmp;
                    tmp = In1[t1n];
                    In1[t1n] = In1[counter];
                    In1[counter] = tmp;
                }
            }

            // Each overlapping pair is folded forward: the next entry takes the union and the
            // current one collapses to zero length. Example: 10–30, 20–40, 50–60 become 10–10,
            // 10–40, 50–60, and then 10–40, 50–60 after the cleanup.
            for (int t1n = 0; t1n < In1.Count; t1n++)
            {
                if (t1n + 1 < In1.Count)
                {
                    s_times tOne = (s_times)In1[t1n];
                    s_times tTwo = (s_times)In1[t1n + 1];
                    if (tTwo.start <= tOne.stop && tTwo.start >= tOne.start)
                    {
                        if (tTwo.stop <= tOne.stop)
                        {
                            tTwo.start = tOne.start;
                            tTwo.stop = tOne.stop;
                        }
                        else
                        {
                            tTwo.start = tOne.start;
                        }
                        tOne.stop = tOne.start;

                        In1[t1n] = tOne;
                        In1[t1n + 1] = tTwo;
                    }
                }
            }
            // Runs backwards so that RemoveAt does not shift entries still to be checked.
            for (int t1n = In1.Count - 1; t1n >= 0; t1n--)
            {
                s_times t1 = (s_times)In1[t1n];
                if (t1.start == t1.stop)
                {
                    In1.RemoveAt(t1n);
                }
            }


            return In1;
        }

        /// <summary>
        /// Returns the stretches of [from, to] not covered by In. Example: In 10–20 over 0–30 gives
        /// 0–10 and 20–30.
        /// </summary>
        private ArrayList Invert(ArrayList In, int from, int to)
        {

            ArrayList OO = new ArrayList();

            bool prev = false;
            for (int i = from; i <= to; i++)
            {
                bool value = false;
                foreach (s_times tim in In)
                {
                    // Coverage is half-open, so an entry's stop point counts as uncovered.
                    if (tim.start <= i && tim.stop > i)
                    {
                        value = true;
                    }
                }
                if (value == true)
                {
                    // A gap closes at the first covered point, so its stop equals the start of the
                    // entry that covers that point.
                    if (prev == true)
                    {
                        s_times temp = (s_times)OO[OO.Count - 1];
                        temp.stop = i;
                        OO[OO.Count - 1] = temp;
                        prev = false;
                    }
                }
                else
                {
                    if (prev == false)
                    {
                        s_times a;
                        a.start = i;
                        a.stop = i;
                        OO.Add(a);
                        prev = true;
                    }
                    else
                    {
                        s_times temp = (s_times)OO[OO.Count - 1];
                        temp.stop = i;
                        OO[OO.Count - 1] = temp;
                    }
                }

            }

            // Drops zero-length gaps, such as the single point at to that is left when coverage
            // runs right up to it.
            for (int i = OO.Count - 1; i >= 0; i--)
            {
                s_times temp = (s_times)OO[i];
                if (temp.start == temp.stop) OO.Remove(temp);
            }
            return OO;
        }
        /// <summary>
        /// Builds a new list by moving the entry with the smallest start over each time. Ties keep
        /// their earlier order, and entries whose start is not below 1440 come last in their
        /// existing order. The input list is left empty.
        /// </summary>
        private ArrayList SortTimesInStartOrder(ArrayList TimeBand)
        {
            ArrayList ArrOut = new ArrayList();
            int z = 1440;
            for (int i = TimeBand.Count - 1; i >= 0; i--)
            {
                int lowestnr = 0;
                for (int j = 0; j < TimeBand.Count; j++)
                {
                    Times t = (Times)TimeBand[j];
                    if (t.start < z)
                    {
                        lowestnr = j;
                        z = t.start;
                    }
                }
                ArrOut.Add(TimeBand[lowestnr]);
                TimeBand.RemoveAt(lowestnr);
                z = 1440;
            }
            return ArrOut;
        }

        /// <summary>
        /// Picks the S list named by Snr and returns its entries clipped to [from, to]. An Snr with
        /// no matching case, or a list that is null, yields a single placeholder entry 0–0 with
        /// code S plus Snr and Abs true.
        /// </summary>
        private ArrayList GetSystemTcls(SystemTimes T, string Snr, int from, int to, ref DataTable Tcls)
        {

            ArrayList OO = new ArrayList();
            ArrayList timeIn = null;
            switch (Snr)
            {
                case "1": timeIn = T.S01; break;
                case "2": timeIn = T.S02; break;
                case "3": timeIn = T.S03; break;
                case "4": timeIn = T.S04; break;
                case "5": timeIn = T.S05; break;
                case "6": timeIn = T.S06; break;
                case "7": timeIn = T.S07; break;
                case "8": timeIn = T.S08; break;
                case "9": timeIn = T.S09; break;
                case "10": timeIn = T.S10; break;
                case "11": timeIn = T.S11; break;
                case "12": timeIn = T.S12; break;
                case "22": timeIn = T.S22; break;
                // Update_S23 runs before S23 is read and gets T and Tcls by reference.
                case "23": Update_S23(ref T, ref Tcls); timeIn = T.S23; break;
                case "28": timeIn = T.S28; break;
                case "29": timeIn = T.S29; break;
            }
            if (timeIn != null)
            {
                foreach (Times i in timeIn)
                {
                    // Four exclusive clipping cases. Example for 480–600: 450–500 becomes 480–500,
                    // 450–700 becomes 480–600, 500–550 is kept whole, 550–700 becomes 550–600, and
                    // 400–480 is dropped because its stop is not past from.
                    if (i.start < from & i.stop > from & i.stop <= to)
                    {
                        Times toptimes = new Times();
                        toptimes.Abs = i.Abs;
                        toptimes.Code = i.Code;
                        toptimes.start = from;
                        toptimes.stop = i.stop;
                        OO.Add(toptimes);
                    }
                    if (i.start < from & i.stop > from & i.stop > to)
                    {
                        Times toptimes = new Times();
                        toptimes.Abs = i.Abs;
                        toptimes.Code = i.Code;
                        toptimes.start = from;
                        toptimes.stop = to;
                        OO.Add(toptimes);
                    }
                    if (i.start >= from & i.stop <= to)
                    {
                        OO.Add(i);
                    }
                    if (i.start >= from & i.start < to & i.stop > to)
                    {
                        Times toptimes = new Times();
                        toptimes.Abs = i.Abs;
                        toptimes.Code = i.Code;
                        toptimes.start = i.start;
                        toptimes.stop = to;
                        OO.Add(toptimes);
                    }
                }
            }
            else
            {
                Times toptimes;
                toptimes.start = 0;
                toptimes.stop = 0;
                toptimes.Code = "S" + Snr;
                toptimes.Abs = true;
                OO.Add(toptimes);
            }
            return OO;
        }
        /// <summary>
        /// Returns the counter S13 to S16 named by Snr, and 0 for any other value.
        /// </summary>
        private int GetSystemAck(SystemTimes T, string Snr)
        {
            int OO = 0;
            switch (Snr)
            {
                case "13": OO = T.S13; break;
                case "14": OO = T.S14; break;
                case "15": OO = T.S15; break;
                case "16": OO = T.S16; break;
            }
            return OO;
        }

        /// <summary>
        /// Returns the S02 entries whose code after its first character equals Tcls, clipped to
        /// [from, to] with the same four cases as GetSystemTcls. Codes must have at least one
        /// character.
        /// </summary>
        private ArrayList GetTcls(SystemTimes T, string Tcls, int from, int to)
        {
            ArrayList OO = new ArrayList();
            foreach (Times i in T.S02)
            {
                if (i.Code.Substring(1) == Tcls)
                {
                    if (i.start < from & i.stop > from & i.stop <= to)
                    {
                        Times toptimes = new Times();
                        toptimes.Abs = i.Abs;
                        toptimes.Code = i.Code;
                        toptimes.start = from;
                        toptimes.stop = i.stop;
                        OO.Add(toptimes);
                    }
                    if (i.start < from & i.stop > from & i.stop > to)
                    {
                        Times toptimes = new Times();
                        toptimes.Abs = i.Abs;
                        toptimes.Code = i.Code;
                        toptimes.start = from;
                        toptimes.stop = to;
                        OO.Add(toptimes);
                    }
                    if (i.start >= from & i.stop <= to)
                    {
                        OO.Add(i);
                    }
                    if (i.start >= from & i.start < to & i.stop > to)
                    {
                        Times toptimes = new Times();
                        toptimes.Abs = i.Abs;
                        toptimes.Code = i.Code;
                        toptimes.start = i.start;
                        toptimes.stop = to;
                        OO.Add(toptimes);
                    }
                }
            }
            return OO;
        }
        /// <summary>
        /// Sums amount over every ACKTCLS entry with the given Id; with no match the result is 0.
        /// </summary>
        private float GetAck(SystemTimes T, string Acknr)
        {
            float OO = 0;
            foreach (Ack i in T.ACKTCLS)
            {
                if (i.Id == Acknr)
                {
                    OO += i.amount;
                }
            }
            return OO;
        }

        /// <summary>
        /// Merges entries with the same Id in ACK and in ACKTCLS. Each later duplicate is added to
        /// the nearest earlier one and removed, so the first occurrence holds the total and keeps
        /// its place. Example: A5, B2, A3 becomes A8, B2.
        /// </summary>
        private SystemTimes SortAck(SystemTimes T)
        {
            // Walking from the end means RemoveAt(r) only shifts entries that have already been
            // handled.
            for (int r = T.ACK.Count - 1; r >= 0; r--)
            {
                Ack In = (Ack)T.ACK[r];
                for (int r2 = r - 1; r2 >= 0; r2--)
                {
                    Ack In2 = (Ack)T.ACK[r2];
                    if (In2.Id == In.Id)
                    {
                        In2.amount = In2.amount + In.amount;
                        T.ACK[r2] = In2;
                        T.ACK.RemoveAt(r);
                        break;
                    }
                }
            }

            for (int r = T.ACKTCLS.Count - 1; r >= 0; r--)
            {
                Ack In = (Ack)T.ACKTCLS[r];

                for (int r2 = r - 1; r2 >= 0; r2--)
                {
                    Ack In2 = (Ack)T.ACKTCLS[r2];
                    if (In2.Id == In.Id)
                    {
                        In2.amount = In2.amount + In.amount;
                        T.ACKTCLS[r2] = In2;
                        T.ACKTCLS.RemoveAt(r);
                        break;
                    }
                }
            }


            return T;
        }

        /// <summary>
        /// Regroups S02 by ascending number: for each number in turn it pulls out that number's
        /// entries, merges overlaps, and emits them with code T plus the number and the ABSENCE
        /// flag looked up in TCLS. The loop ends only when S02 is empty.
        /// </summary>
        private SystemTimes SortTCLS(SystemTimes T, DataTable TCLS)
        {
            ArrayList ArrOut = new ArrayList();
            while (T.S02.Count > 0)
            {
                int TCLSnr = 10000;
                for (int i = 0; i < T.S02.Count; i++)
                {
                    Times S = (Times)T.S02[i];
                    int nr = 10000;
                    // Each code's text after its first character must be the plain decimal form of
                    // its number. Otherwise the string comparison below matches nothing, no entry
                    // is removed, and the loop never advances.
                    int.TryParse(S.Code.Substring(1), out nr);
                    if (nr < TCLSnr)
                    {
                        TCLSnr = nr;
                    }
                }

                //TCLSnr is tcls with lowest nr

                //make list of times with tcls TCLSnr with starts and stops
                ArrayList ArrIn = new ArrayList();
                foreach (Times TM in T.S02)
                {
                    if (TM.Code.Substring(1) == TCLSnr.ToString())
                    {
                        s_times stim;
                        stim.start = TM.start;
                        stim.stop = TM.stop;
                        ArrIn.Add(stim);
                    }
                }

                for (int i = T.S02.Count - 1; i >= 0; i--)
                {
                    Times S = (Times)T.S02[i];
                    if (S.Code.Substring(1) == TCLSnr.ToString())
                    {
                        T.S02.RemoveAt(i);
                    }
                }

                // Merged spans come back sorted by start, so each group is ordered in time.
                ArrIn = Remove_Overlap(ArrIn);
                // The number is put straight into the filter expression. A missing row, or an
                // ABSENCE value other than 1, leaves abs false.
                DataRow[] dr = TCLS.Select("ID = " + TCLSnr.ToString());

                bool abs = false;
                if (dr.Length > 0 && dr[0]["ABSENCE"].ToString() == "1")
                {
                    abs = true;
                }

                foreach (s_times stim in ArrIn)
                {
                    Times rTime;
                    rTime.start = stim.start;
                    rTime.stop = stim.stop;
                    rTime.Abs = abs;
                    // The output code always starts with T, whatever letter the input codes had.
                    rTime.Code = "T" + TCLSnr.ToString();
                    ArrOut.Add(rTime);
                }

            }

            // The loop has emptied S02; it is replaced by the regrouped list.
            T.S02 = ArrOut;

            return T;
        }
    }
}
