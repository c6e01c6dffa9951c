/*
 * Turns raw punch times into rounded times for one punch list, using a schedule whose slots 1 to 6
 * hold the arrival window, the exit window, three breaks and the settings for other punches.
 * RoundPunches runs four passes in order. It rounds one arrival punch near the start and one exit
 * punch near the end. It then rounds the punches inside each active break window. Last, it gives
 * every punch not yet marked Rounded a time from the other-punch rules or from its raw time. Each
 * helper starts from the raw Time, sets exception bits and RoundedTime, marks the punch Rounded
 * and returns it to be written back into the list; the break pass does not check Rounded, so it
 * can overwrite earlier passes.
 */
using System;
using System.Collections;

namespace Fcalc
{
    partial class Algoritm
    {
        /// <summary>
        /// Adjusts the punches according to the algoritm.
        /// </summary>
        /// <param name="Punches">
        /// The scanned punches to work with.
        /// </param>
        private void RoundPunches(ArrayList Punches, ArrayList Schedule)
        {
            //1: Adjust Arrival
            ArrivalWindow Arr = (ArrivalWindow)Schedule[1];
            int j;
            Calculate.Punch P;
            bool ok;
            Calculate.Punch P2;
            // Looks only at even indices and stops at the first punch that settles the arrival:
            // type 1 is rounded, type 0 ends the search with nothing rounded, type 3 is rounded
            // only when its time is before Arr.In, and other types except 5 are skipped.
            for (j = 0; j < Punches.Count; j += 2)
            {
                P = (Calculate.Punch)Punches[j];
                //IN.
                if (P.Type == 1)
                {
                    P = ArrivalRounding(P, Arr);
                    Punches[j] = P;
                    break;
                }
                //OUT.
                else if (P.Type == 0)
                {
                    break;
                }
                //STARTDAY
                else if (P.Type == 3 && P.Time < Arr.In)
                {
                    P = ArrivalRounding(P, Arr);
                    Punches[j] = P;
                    break;
                }
                //STARTDAY
                else if (P.Type == 3 && P.Time >= Arr.In)
                {
                    break;
                }
                //ENDDAY
                else if (P.Type == 5)
                {
                    ok = true;
                    if (j + 1 < Punches.Count)
                    {
                        P2 = (Calculate.Punch)Punches[j + 1];
                        // A type 5 punch before Arr.In that is followed by a type 2 punch also
                        // before Arr.In is not taken as the arrival, so the loop moves two places
                        // on to the next even punch.
                        if (P.Time < Arr.In && P2.Type == 2 && P2.Time < Arr.In)
                        {
                           ok = false;
                        }
                    }
                    if (ok)
                    {
                        P = ArrivalRounding(P, Arr);
                        Punches[j] = P;
                        break;
                    }
                }
            }

            //2: Adjust Exit

            int i;
            Calculate.Punch P1;
            ExitWindow Ex;
            Calculate.Punch P3;
            // Walks back from the last index in steps of two, so with an even count only odd
            // positions are checked. The first type 2 punch with a predecessor is rounded as the
            // exit unless that predecessor is type 5 and later than Ex.Out, in which case the
            // search goes on.
            for (i = Punches.Count - 1; i >= 0; i -= 2)
            {
                P1 = (Calculate.Punch)Punches[i];
                Ex = (ExitWindow)Schedule[2];
                if (P1.Type == 2 && i != 0)
                {
                    P3 = (Calculate.Punch)Punches[i - 1];
                    if (P3.Type != 5 || P3.Time <= Ex.Out)
                    {
                        P1 = ExitRounding(P1, Ex);
                        Punches[i] = P1;
                        break;
                    }
                }
            }

            //3
            Break B;
            int Kind;
            int breakMayStart, breakMayEnd;
            ArrayList breakOut;
            int k, l;
            Calculate.Punch TempP;
            bool bo;
            // Schedule slots 3, 4 and 5 hold the three breaks, and each active one works on the
            // list as the previous one left it.
            for (Kind = 3; Kind <= 5; Kind++)
            {
                B = (Break)Schedule[Kind];
                if (B.Active)
                {
                    breakMayStart = B.Breakmaystart;
                    breakMayEnd = B.Breakmayend;
                    // breakOut holds pairs in order, the list index and then the punch, for each
                    // punch whose raw Time lies inside the inclusive window.
                    breakOut = new ArrayList();
                    for (k = 0; k < Punches.Count; k++)
                    {
                        TempP = (Calculate.Punch)Punches[k];
                        if (TempP.Time >= breakMayStart && TempP.Time <= breakMayEnd)
                        {
                            breakOut.Add(k);
                            breakOut.Add(TempP);
                        }
                    }
                    for (l = 0; l < breakOut.Count; l+=2)
                    {
                        k = Convert.ToInt32(breakOut[l]);
                        TempP = (Calculate.Punch)breakOut[l + 1];
                        bo = false;
                        // Only the first punch in the window can be a break start and only the
                        // last can be a break end, and only when its type fits. With a single
                        // punch both tests run, but no type meets both. Every other punch in the
                        // window is rounded with neither adjustment.
                        if (l == 0)
                        {
                            if (TempP.Type == 2 || TempP.Type == 4)
                            {
                                TempP = this.BreakRounding(TempP, B, true, false);
                                bo = true;
                            }
                        }
                        if (l + 2 == breakOut.Count)
                        {
                            if (TempP.Type == 1 || TempP.Type == 3 || TempP.Type == 5)
                            {
                                TempP = this.BreakRounding(TempP, B, false, true);
                                bo = true;
                            }
                        }
                        if (!bo)
                            TempP = this.BreakRounding(TempP, B, false, false);
                        // BreakRounding starts again from the raw Time, so a punch already rounded
                        // as the arrival or the exit that falls inside a break window gets its
                        // RoundedTime replaced here.
                        Punches[k] = TempP;

                    }
                }
            }

            //4 Other punches
            OtherPunches Oth = (OtherPunches)Schedule[6];
            Calculate.Punch P4;
            // Only punches still not marked Rounded are changed here. With other-punch rounding
            // off they keep their raw time; with it on, OtherPunchRounding handles types 1 to 5.
            for (int kk = 0; kk < Punches.Count; kk++)
            {
                P4 = (Calculate.Punch)Punches[kk];
                if (!P4.Rounded)
                {
                    if (Oth.Active)
                    {
                        P4 = this.OtherPunchRounding(P4, Oth);
                    }
                    else
                    {
                        P4.RoundedTime = P4.Time;
                        P4.Rounded = true;
                    }
                    Punches[kk] = P4;
                }
            }

        }


        /// <summary>
        /// Rounds the In punch and implements stuff that has to do with it.
        /// </summary>
        /// <param name="P">
        /// The punch to round.
        /// </param>
        /// <param name="Arr">
        /// The Arrivalwindow to use.
        /// </param>
        /// <returns>
        /// Modified punch.
        /// </returns>
        private Calculate.Punch ArrivalRounding(Calculate.Punch P, ArrivalWindow Arr)
        {
            // Exception bits come from the raw time before any clamp or snap, so a punch later
            // moved to Startpay is still flagged early.
            int T = P.Time;
            if (Arr.Earlyin_Active && T < Arr.Earlyin)
            {
                P.Exc |= EarlyEntrance;
            }
            if (Arr.Latein_Active && T > Arr.Latein)
            {
                P.Exc |= LateEntrance;
            }
            // Anything before Startpay is counted as starting at Startpay.
            if (Arr.Startpay_Active && T < Arr.Startpay)
            {
                T = Arr.Startpay;
            }
            // Times from Roundforward up to just before In snap forward to In, and times after In
            // up to Roundback snap back to In; e.g. with In 480, Roundforward 470 and Roundback
            // 485, both 475 and 483 become 480.
            if (Arr.Roundforward_Active && T >= Arr.Roundforward && T < Arr.In)
            {
                T = Arr.In;
            }
            if (Arr.Roundback_Active && T <= Arr.Roundback && T > Arr.In)
            {
                T = Arr.In;
            }
            // Late arrivals get Addlatein minutes added after the snaps, so the extra time is
            // added to the adjusted value.
            if (Arr.Addlatein_Active && (P.Exc & LateEntrance) == LateEntrance)
            {
                T = T + Arr.Addlatein;
            }
            if (Arr.Rounding_Active)
            {
                // Adding a day keeps times down to -1440 non-negative, so integer division gives a
                // correct hour and minute; the day is taken off again after rounding.
                T = T + 1440;
                int h = T / 60;
                int m = T - h * 60;
                // A period of zero or less leaves T as it was, since the added day and the removed
                // day cancel out.
                if (Arr.Roundingperiod > 0)
                {
                    int OrigoMin = Arr.Roundingstartpoint;
                    int Period = Arr.Roundingperiod;
                    int StopMin = Arr.Roundingbreakpoint;
                    int Low = OrigoMin;
                    int High = OrigoMin + Period;
                    // When the minute is before the grid origin, an hour is borrowed so the window
                    // search only has to move forward.
                    if (m < Low)
                    {
                        m += 60;
                        h--;
                    }

                    // Steps the inclusive window Low to High forward by Period until it holds m; a
                    // minute on a boundary stays in the earlier window.
                    while (m < Low || m > High)
                    {
                        Low += Period;
                        High += Period;
                    }
                    // Minutes below Low + StopMin round down to Low and the rest round up to High.
                    // For example, raw 423 with origin 5, period 15 and breakpoint 10 gives T
                    // 1863, h 31, m 3, borrowed to h 30, m 63. The window becomes 50 to 65, 63 is
                    // not below 60, so m becomes 65 and the result is 1865 - 1440 = 425.
                    if (m < Low + StopMin)
                    {
                        m = Low;
                    }
                    else
                    {
                        m = High;
                    }
                    // m can be 60 or more here; multiplying the hour back in carries the extra
                    // minutes correctly.
                    T = (h * 60) + m;
                }
                T = T - 1440;
            }
            P.RoundedTime = T;
            P.Rounded = true;
            return P;
        }

        /// <summary>
        /// Rounds the exit punch and implements stuff that has to do with it.
        /// </summary>
        /// <param name="P">
        /// The punch to round.
        /// </param>
        /// <param name="Ex">
        /// The Exitwindow to use.
        /// </param>
        /// <returns>
        /// Modified punch.
        /// </returns>
        private Calculate.Punch ExitRounding(Calculate.Punch P, ExitWindow Ex)
        {
            // Mirrors ArrivalRounding for leaving: flags from the raw time, a clamp down to
            // Endpay, a snap to Out, then a Removeearlyexit reduction before grid rounding.
            int T = P.Time;
            if (Ex.Earlyout_Active && T < Ex.Earlyout)
            {
                P.Exc |= EarlyExit;
            }
            if (Ex.Lateout_Active && T > Ex.Lateout)
            {
                P.Exc |= LateExit;
            }
            if (Ex.Endpay_Active && T > Ex.Endpay)
            {
                T = Ex.Endpay;
            }
            if (Ex.Roundforward_Active && T >= Ex.Roundforward && T < Ex.Out)
            {
                T = Ex.Out;
            }
            if (Ex.Roundback_Active && T <= Ex.Roundback && T > Ex.Out)
            {
                T = Ex.Out;
            }


            // The reduction comes after the snaps, so an early exit inside the Roundforward band
            // is first snapped to Out and then reduced.
            if (Ex.Removeearlyexit_Active && (P.Exc & EarlyExit) == EarlyExit)
            {
                T = T - Ex.Removeearlyexit;
            }
            if (Ex.Rounding_Active)
            {
                // Uses the same day shift, hour borrow and window search as the arrival grid.
                T = T + 1440;
                int h = T / 60;
                int m = T - h * 60;
                if (Ex.Roundingperiod > 0)
                {
                    int OrigoMin = Ex.Roundingstartpoint;
                    int Period = Ex.Roundingperiod;
                    int StopMin = Ex.Roundingbreakpoint;
                    int Low = OrigoMin;
                    int High = OrigoMin + Period;
                    if (m < Low)
                    {
                        m += 60;
                        h--;
                    }

                    while (m < Low || m > High)
                    {
                        Low += Period;
                        High += Period;
                    }
                    if (m < Low + StopMin)
                    {
                        m = Low;
                    }
                    else
                    {
                        m = High;
                    }
                    T = (h * 60) + m;
                }
                T = T - 1440;
            }
            P.RoundedTime = T;
            P.Rounded = true;
            return P;
        }

        /// <summary>
        /// Rounds a break and modifies the punch according to the break.
        /// </summary>
        /// <param name="P">
        /// The punch to round.
        /// </param>
        /// <param name="B">
        /// The Breakobject to use.
        /// </param>
        /// <param name="BreakStart">
        /// The breaktype.
        /// </param>
        /// <param name="BreakEnd">
        /// The breaktype.
        /// </param>
        /// <returns>
        /// Modified punch.
        /// </returns>
        private Calculate.Punch BreakRounding(Calculate.Punch P,Break B, bool BreakStart, bool BreakEnd)
        {
            // BreakStart adds Addforward minutes and BreakEnd takes away Roundback minutes before
            // any grid rounding; RoundPunches sets at most one of the two flags.
            int T = P.Time;
            if (BreakStart && B.Addforward_active)
            {
                T = T + B.Addforward;
            }
            if (BreakEnd && B.Roundback_active)
            {
                T = T - B.Roundback;
            }
            
            // Types 1, 3 and 5 use the breakstop start and breakpoint, and types 2 and 4 use the
            // breakstart ones; both share round_punch_period. Other types keep the adjusted T
            // without grid rounding.
            if (B.round_punch_active)
            {
                if (P.Type == 1 || P.Type == 3 || P.Type == 5)
                {
                    T = T + 1440;
                    int h = T / 60;
                    int m = T - h * 60;
                    if (B.round_punch_period > 0)
                    {
                        int OrigoMin = B.round_punch_breakstop_start;
                        int Period = B.round_punch_period;
                        int StopMin = B.round_punch_breakstop_point;
                        int Low = OrigoMin;
                        int High = OrigoMin + Period;
                        if (m < Low)
                        {
                            m += 60;
                            h--;
                        }

                        // Same inclusive window search as the arrival grid, stepped by Period
                        // until the window holds m.
                        while (m < Low || m > High)
                        {
                            Low += Period;
                            High += Period;
                        }
                       if (m < Low + StopMin)
                        {
                            m = Low;
                        }
                        else
                        {
                            m = High;
                        }
                        T = (h * 60) + m;
                    }
                    T = T - 1440;
                }
                if (P.Type == 2 || P.Type == 4)
                {
                    T = T + 1440;
                    int h = T / 60;
                    int m = T - h * 60;
                    if (B.round_punch_period > 0)
                    {
                        int OrigoMin = B.round_punch_breakstart_start;
                        int Period = B.round_punch_period;
                        int StopMin = B.round_punch_breakstart_point;
                        int Low = OrigoMin;
                        int High = OrigoMin + Period;
                        if (m < Low)
                        {
                            m += 60;
                            h--;
                        }

                        while (m < Low || m > High)
                        {
                            Low += Period;
                            High += Period;
                        }
                        if (m < Low + StopMin)
                        {
                            m = Low;
                        }
                        else
                        {
                            m = High;
                        }
                        T = (h * 60) + m;
                    }
                    T = T - 1440;
                }
            }
            // RoundedTime is set and Rounded is marked for every type, even when no grid applied.
            P.RoundedTime = T;
            P.Rounded = true;
            return P;
        }

        /// <summary>
        /// Rounds the 'other' punches.
        /// </summary>
        private Calculate.Punch OtherPunchRounding(Calculate.Punch P, OtherPunches Oth)
        {
            // Types 1, 3 and 5 use the PunchesIn grid and types 2 and 4 the PunchesOut grid, with
            // no adjustments before rounding. A disabled grid keeps the raw time but still marks
            // the punch Rounded.
            if (P.Type == 1 || P.Type == 3 || P.Type == 5)
            {
                if (Oth.PunchesInActive)
                {
                    int T = P.Time;
                    T = T + 1440;
                    int h = T / 60;
                    int m = T - h * 60;
                    if (Oth.PunchesInPeriod > 0)
                    {
                        int OrigoMin = Oth.PunchesInStartpoint;
                        int Period = Oth.PunchesInPeriod;
                        int StopMin = Oth.PunchesInBreakpoint;
                        int Low = OrigoMin;
                        int High = OrigoMin + Period;
                        if (m < Low)
                        {
                            m += 60;
                            h--;
                        }

                        // Same inclusive window search as the arrival grid; a positive period
                        // guarantees the loop ends.
                        while (m < Low || m > High)
                        {
                            Low += Period;
                            High += Period;
                        }
                       if (m < Low + StopMin)
                        {
                            m = Low;
                        }
                        else
                        {
                            m = High;
                        }
                        T = (h * 60) + m;
                    }
                    T = T - 1440;
                    P.RoundedTime = T;
                    P.Rounded = true;
                }
                else
                {
                    P.RoundedTime = P.Time;
                    P.Rounded = true;
                }
            }
            if (P.Type == 2 || P.Type == 4)
            {
                if (Oth.PunchesOutActive)
                {
                    int T = P.Time;
                    T = T + 1440;
                    int h = T / 60;
                    int m = T - h * 60;
                    // A period of zero or less keeps the raw time, because the added day is
                    // removed again unchanged.
                    if (Oth.PunchesOutPeriod > 0)
                    {
                        int OrigoMin = Oth.PunchesOutStartpoint;
                        int Period = Oth.PunchesOutPeriod;
                        int StopMin = Oth.PunchesOutBreakpoint;
                        int Low = OrigoMin;
                        int High = OrigoMin + Period;
                        if (m < Low)
                        {
                            m += 60;
                            h--;
                        }

                        while (m < Low || m > High)
                        {
                            Low += Period;
                            High += Period;
                        }
                       if (m < Low + StopMin)
                        {
                            m = Low;
                        }
                        else
                        {
                            m = High;
                        }
                        T = (h * 60) + m;
                    }
                    T = T - 1440;
                    P.RoundedTime = T;
                    P.Rounded = true;
                }
                else
                {
                    P.RoundedTime = P.Time;
                    P.Rounded = true;
                }
            }

            

            // A punch of any type other than 1 to 5 comes back unchanged and so stays not Rounded.
            return P;
        }




        
    }
}
