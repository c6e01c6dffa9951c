/*
 * Works out how one scheduled break is taken out of a day's time bands and records every piece of
 * the result on that break. The break window and its length rules are read from Sch[brknr + 2] and
 * the day settings from Sch[0]. The punched break is whatever xor_Times returns for the bands
 * against the window, and any shortfall up to the required length is cut from bands overlapping
 * the window: T bands with ABS set, then the other T bands, then S bands. If the day allows
 * flexible breaks, the break may then give time back as FlexPlus or turn surplus punched time into
 * S0 bands as FlexMinus, within the minimum and maximum lengths. For a paid break, up to Length of
 * the deducted time then moves into Breakpaid and back into the bands as S0, and the bands are
 * returned after SortTimesInStartOrder.
 */
using System;
using System.Collections;
using System.Data;

namespace Fcalc
{
    internal partial class Algoritm
    {
        #region " Deduct Break "

        /// <summary> Deduct the break from the time bands.</summary>
        private ArrayList DeductBreak(ArrayList TimeBand, ArrayList Sch, int brknr)
        {
            // The schedule list holds the day definition at index 0 and break number brknr at
            // brknr + 2, so the cast fails if that slot holds anything else. All seven result
            // lists are replaced with new empty ones, so nothing from an earlier run on the same
            // break survives, whether or not the break turns out to be active.
            Break br = (Break) Sch[brknr + 2];
            br.Breakdeducted = new ArrayList();
            br.Programdeductedbreak = new ArrayList();
            br.Punchedbreak = new ArrayList();
            br.Breakpaid = new ArrayList();
            br.FlexPlus = new ArrayList();
            br.FlexMinus = new ArrayList();
            br.ValidPunchedBreaktime = new ArrayList();
            // The break is written back before the active check, so even when the method returns
            // at once the schedule slot holds the emptied result lists.
            Sch[brknr + 2] = br;
            // An inactive break hands back the very list it was given, with no band changed and no
            // exception flag set.
            if (!br.Active)
            {
                //Vi har bare aktive rullpauser
                return TimeBand;
            }
            // Brexc gathers break exception flags by bitwise OR further down, so flags already set
            // on the day definition are kept and only new ones are added.
            var dayDef = (Daydef) Sch[0];
            // FlexBr decides whether the FlexPlus and FlexMinus stages near the end run at all; it
            // also changes how an unpunched break length is used when there is no punch.
            bool flexbreak = dayDef.FlexBr;
            int breakmaystart = br.Breakmaystart;
            int breakmayend = br.Breakmayend;
            // pbrk is the allowed break window from Breakmaystart to Breakmayend. The same two
            // bounds come back later as breakstart and breakstop, and every overlap test in the
            // deduction passes measures against them.
            var pbrk = new s_times
                {
                    start = breakmaystart,
                    stop = breakmayend
                };
            var paidBreakTime = new ArrayList();
            paidBreakTime.Add(pbrk);
            var punchedList = new ArrayList();
            // Only start and stop of each band are copied into punchedList, so band codes and
            // absence flags play no part in finding the punched break.
            for (int i = 0; i < TimeBand.Count; i++)
            {
                var t = (Times) TimeBand[i];
                var time = new s_times
                    {
                        start = t.start,
                        stop = t.stop
                    };
                punchedList.Add(time);
            }
            // xor_Times gets the bands and the one-item window list, with the window edges passed
            // as bounds, and whatever it returns is taken as the punched break. Each returned
            // interval becomes a P0 entry below, and their summed length drives the exception
            // flags and the amount still to deduct.
            punchedList = xor_Times(punchedList, paidBreakTime, breakmaystart, breakmayend);
            br.Punchedbreak = new ArrayList();
            foreach (s_times punchedBreak in punchedList)
            {
                // Every punched piece gets code P0 and no absence flag; the flex stages later
                // split this code into TYPE P and NR 0 and recognise punched pieces by that P
                // prefix.
                var breakRow = new Times
                    {
                        start = punchedBreak.start,
                        stop = punchedBreak.stop,
                        Code = "P0",
                        Abs = false
                    };
                br.Punchedbreak.Add(breakRow);
            }
            // actualbreaklength first holds the summed punched length; the branches below turn it
            // into the amount still to cut from the bands, and the deduction passes count it down
            // to 0 as they go.
            int actualbreaklength = 0;
            int useabreaklength;
            // An empty xor_Times result sums to 0 and takes the no-punch branch below.
            foreach (Times t in br.Punchedbreak)
            {
                actualbreaklength += t.stop - t.start;
            }
            //Check if there is any punched break
            if (actualbreaklength == 0)
            {
                // When the break must be punched, an empty punch raises UnpunchedBreak; only when
                // it need not be punched does an active, positive minimum raise Shortbreak
                // instead, so this branch raises at most one of the two.
                if (br.puncbreak)
                {
                    //No punched break, and unpunched is not allowed
                    dayDef.Brexc = dayDef.Brexc | UnpunchedBreak;
                }
                else
                {
                    if (br.Length_min_active && br.Length_min > 0)
                    {
                        //No punched break, there is a minimum, and no punched break, then we must have some breaklength
                        dayDef.Brexc = dayDef.Brexc | Shortbreak;
                    }
                }
                // With no punch, the amount to deduct starts as the full Length. An active
                // unpunched length replaces it, except when flex is on and the unpunched length is
                // shorter than Length. Example: Length 30 with unpunched length 20 gives 20
                // without flex and 30 with flex; an unpunched length of 40 gives 40 either way.
                useabreaklength = br.Length;
                if (br.Length_unpunched_break_active)
                {
                    if (flexbreak && br.Length_unpunched_break < br.Length)
                    {
                        // We have flexible breaks, activate the unpunched break but it is lower than Length
                        // We deduct/flex according to Length not Length_break
                        useabreaklength = br.Length;
                    }
                    else
                    {
                        // We do not have flexible break, and unpunched length cover our break length
                        // We deduct/flex according to unpunched length
                        useabreaklength = br.Length_unpunched_break;
                    }
                }
                // actualbreaklength is 0 in this branch, so the subtraction simply sets it to
                // useabreaklength; a zero or negative length leaves nothing to deduct.
                if (useabreaklength > actualbreaklength)
                {
                    //If we have some required lenght on the break
                    actualbreaklength = useabreaklength - actualbreaklength;
                }
            }
            else
            {
                //We have a punched break, now we check if we are are outsize only allowed breakleghts.
                if (br.Length_min_active && br.Length_min > actualbreaklength)
                {
                    // With an active minimum the punch is measured against Length_min; the next
                    // test measures it against Length only when no minimum is active, so just one
                    // of the two can raise Shortbreak.
                    dayDef.Brexc = dayDef.Brexc | Shortbreak;
                }
                // The same fallback holds for the maximum: without an active Length_max the punch
                // is measured against Length, so with neither limit active any punch not exactly
                // Length raises a flag. Example: Length 30 and no limits, punched 25 gives
                // Shortbreak and punched 35 gives Longbreak; with Length_min 20 active, 25 gives
                // no flag.
                if (!br.Length_min_active && br.Length > actualbreaklength)
                {
                    dayDef.Brexc = dayDef.Brexc | Shortbreak;
                }
                // Longbreak only flags the day; the surplus punched time is not touched here,
                // though the FlexMinus stage may later turn part of it into S0.
                if (br.Length_max_active && br.Length_max < actualbreaklength)
                {
                    dayDef.Brexc = dayDef.Brexc | Longbreak;
                }
                if (!br.Length_max_active && br.Length < actualbreaklength)
                {
                    dayDef.Brexc = dayDef.Brexc | Longbreak;
                }
                //If we allow flexible break deduct we use desired breaklength to see if we have any break to be deduced.
                useabreaklength = br.Length;
                // Only the part of Length the punch does not cover is cut from the bands, whatever
                // the min and max limits are. Example: Length 30 with 20 punched leaves 10 to
                // deduct; 35 punched leaves 0.
                if (useabreaklength > actualbreaklength)
                {
                    //If we have som required lenght on the break
                    actualbreaklength = useabreaklength - actualbreaklength;
                }
                else
                {
                    //The punched break covers the break length: nothing more to deduct
                    actualbreaklength = 0;
                }
            }
            // A DataTable serves as scratch storage so bands can be filtered with Select
            // expressions and sorted by number or start. Lookups such as dr["FROM"] find the
            // columns declared as From, To and so on because a DataColumnCollection falls back to
            // a case-insensitive name match.
            var timesTable = new DataTable();
            timesTable.Columns.Add("From", typeof (int));
            timesTable.Columns.Add("To", typeof (int));
            timesTable.Columns.Add("Type", typeof (string));
            timesTable.Columns.Add("ABS", typeof (bool));
            timesTable.Columns.Add("NR", typeof (int));
            DataRow dr;
            foreach (Times t in TimeBand)
            {
                dr = timesTable.NewRow();
                dr["FROM"] = t.start;
                dr["TO"] = t.stop;
                // Each band code is split into its first letter, stored as TYPE, and the rest,
                // stored in the integer NR column; the rest is therefore expected to be numeric,
                // and the NR DESC and NR ASC sorts below compare numbers, not text.
                dr["TYPE"] = t.Code.Substring(0, 1);
                dr["ABS"] = t.Abs;
                dr["NR"] = t.Code.Substring(1);
                timesTable.Rows.Add(dr);
            }
            DataRow[] drr;
            //Start --Deduct deductable absence first
            int breakstart = br.Breakmaystart;
            int breakstop = br.Breakmayend;
            // Timeband is the working copy of the row being handled; it is rebuilt from the row at
            // the top of each iteration and reused through every pass and the rebuild after them.
            Times Timeband;
            DataRow dr1;
            //Deduct Absence with deduct and depedent on breaktime
            drr = timesTable.Select("TYPE = 'T' and ABS = TRUE", "NR DESC");
            // The selected rows are fixed before the loop, so rows split off by this pass are not
            // visited again in it. Higher NR pays first, and once nothing is owed the remaining
            // rows are passed over untouched.
            foreach (DataRow row in drr)
            {
                if (actualbreaklength > 0)
                {
                    // We deduct higher absense number first
                    Timeband = new Times
                        {
                            start = Convert.ToInt32(row["FROM"]),
                            stop = Convert.ToInt32(row["TO"]),
                            Code = row["Type"] + row["NR"].ToString(),
                            Abs = Convert.ToBoolean(row["ABS"])
                        };
                    //Check if start of timeband is before break and end is after break
                    if (Timeband.start < breakstart && Timeband.stop > breakstop)
                    {
                        // The band covers the whole window. Its part after the window is kept as a
                        // new row, and deduction works backward from breakstop. Example: window
                        // 720-780, band 480-960, 30 owed gives new row 780-960, deducted 750-780
                        // and band 480-750; with 90 owed the whole window 720-780 is deducted, 30
                        // stays owed and the band becomes 480-720.
                        int tl = breakstop - breakstart;
                        // Strictly greater: an amount equal to the window length goes to the else
                        // branch, which then deducts the whole window and leaves 0 owed.
                        if (actualbreaklength > tl)
                        {
                            //Only the break window is deducted, the band goes on after it
                            dr1 = timesTable.NewRow();
                            dr1["FROM"] = breakstop;
                            dr1["TO"] = Timeband.stop;
                            dr1["TYPE"] = row["TYPE"];
                            dr1["NR"] = row["NR"];
                            dr1["ABS"] = row["ABS"];
                            timesTable.Rows.Add(dr1);
                            Times t1 = new Times
                                {
                                    start = breakstart,
                                    stop = breakstop,
                                    Code = Timeband.Code,
                                    Abs = Timeband.Abs
                                };
                            // Zero-length pieces are never recorded. This matters because the
                            // later tests in the same iteration see the already trimmed band and
                            // can build empty pieces once nothing is owed.
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            actualbreaklength = actualbreaklength - tl;
                            // The band now ends at breakstart, so none of the three tests that
                            // follow match it again.
                            Timeband.stop = breakstart;
                        }
                        else
                        {
                            dr1 = timesTable.NewRow();
                            dr1["FROM"] = breakstop;
                            dr1["TO"] = Timeband.stop;
                            dr1["TYPE"] = row["TYPE"];
                            dr1["NR"] = row["NR"];
                            dr1["ABS"] = row["ABS"];
                            timesTable.Rows.Add(dr1);
                            var t1 = new Times
                                {
                                    start = breakstop - actualbreaklength,
                                    stop = breakstop,
                                    Code = Timeband.Code,
                                    Abs = Timeband.Abs
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            // When less than the window was owed, the trimmed band ends inside the
                            // window and the next test does match it, but with 0 owed it only
                            // builds an empty piece, which is dropped.
                            Timeband.stop = breakstop - actualbreaklength;
                            actualbreaklength = 0;
                        }
                    }
                    //Check if start of timeband is before break and end of timeband is inside break
                    if (Timeband.start < breakstart && Timeband.stop > breakstart && Timeband.stop <= breakstop)
                    {
                        // The band runs into the window from before it: only its part from
                        // breakstart to its stop may be deducted, and deduction takes its tail.
                        // Example: window 720-780, band 600-750, 20 owed gives 730-750 deducted
                        // and band 600-730; 40 owed deducts 720-750, leaves 10 owed and the band
                        // 600-720.
                        int tl = Timeband.stop - breakstart;
                        if (actualbreaklength > tl)
                        {
                            var t1 = new Times
                                {
                                    start = breakstart,
                                    stop = Timeband.stop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            actualbreaklength = actualbreaklength - tl;
                            Timeband.stop = breakstart;
                        }
                        else
                        {
                            var t1 = new Times
                                {
                                    start = Timeband.stop - actualbreaklength,
                                    stop = Timeband.stop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            Timeband.stop = Timeband.stop - actualbreaklength;
                            actualbreaklength = 0;
                        }
                    }
                    //Check if start of timeband is inside break and end of timeband is after break
                    if (Timeband.start >= breakstart && Timeband.start < breakstop && Timeband.stop > breakstop)
                    {
                        // The band starts inside the window and runs past it: its part from its
                        // start to breakstop may be deducted, taken from the front so the band
                        // keeps its end. Example: window 720-780, band 750-900, 20 owed gives
                        // 750-770 deducted and band 770-900.
                        int tl = breakstop - Timeband.start;
                        if (actualbreaklength > tl)
                        {
                            var t1 = new Times
                                {
                                    start = Timeband.start,
                                    stop = breakstop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            actualbreaklength = actualbreaklength - tl;
                            // Moving the start to breakstop makes the band begin at the window
                            // end, so the fully-inside test below does not match it.
                            Timeband.start = breakstop;
                        }
                        else
                        {
                            var t1 = new Times
                                {
                                    start = Timeband.start,
                                    stop = Timeband.start + actualbreaklength,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            // After a partial front cut the band still starts inside the window
                            // and ends past it, so the fully-inside test below does not match
                            // either.
                            Timeband.start = Timeband.start + actualbreaklength;
                            actualbreaklength = 0;
                        }
                    }
                    //Check if start and end of timeband is inside break
                    if (Timeband.start >= breakstart && Timeband.stop <= breakstop)
                    {
                        // The band lies wholly in the window: all of it is deducted when at least
                        // its length is owed, otherwise its tail. Example: band 730-760 with 10
                        // owed gives 750-760 deducted and band 730-750.
                        int tl = Timeband.stop - Timeband.start;
                        if (actualbreaklength > tl)
                        {
                            var t1 = new Times
                                {
                                    start = Timeband.start,
                                    stop = Timeband.stop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            actualbreaklength = actualbreaklength - tl;
                            // A fully used band is marked by start equal to stop, which makes the
                            // code below remove its row.
                            Timeband.start = Timeband.stop;
                        }
                        else
                        {
                            var t1 = new Times
                                {
                                    start = Timeband.stop - actualbreaklength,
                                    stop = Timeband.stop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            Timeband.stop = Timeband.stop - actualbreaklength;
                            actualbreaklength = 0;
                        }
                    }
                    // Emptied bands lose their row; any other band gets its trimmed bounds written
                    // back into the same row, so the next pass selects the trimmed version.
                    if (Timeband.start == Timeband.stop)
                    {
                        timesTable.Rows.Remove(row);
                    }
                    else
                    {
                        row["FROM"] = Timeband.start;
                        row["TO"] = Timeband.stop;
                        // TYPE and NR are split again from Timeband.Code, which was built as TYPE
                        // followed by NR, so they go back as they came.
                        row["TYPE"] = Timeband.Code.Substring(0, 1);
                        row["ABS"] = Timeband.Abs;
                        row["NR"] = Timeband.Code.Substring(1);
                        timesTable.Rows.IndexOf(row);
                    }
                }
            }
            //Deduct Absence with no deduct and depedent on breaktime
            drr = timesTable.Select("TYPE = 'T' and ABS = FALSE", "NR DESC");
            // Second pass: the same four overlap cases on T rows without the absence flag, again
            // highest NR first, taking only what the first pass left owed.
            foreach (DataRow row in drr)
            {
                if (actualbreaklength > 0)
                {
                    // We deduct higher absense number first
                    Timeband = new Times
                        {
                            start = Convert.ToInt32(row["FROM"]),
                            stop = Convert.ToInt32(row["TO"]),
                            Code = row["Type"] + row["NR"].ToString(),
                            Abs = Convert.ToBoolean(row["ABS"])
                        };
                    //Check if start of timeband is before break and end is after break
                    if (Timeband.start < breakstart && Timeband.stop > breakstop)
                    {
                        // As in the first pass, the band's tail after the window becomes its own
                        // row, and either the whole window or its last actualbreaklength units are
                        // deducted.
                        int tl = breakstop - breakstart;
                        if (actualbreaklength > tl)
                        {
                            //Only the break window is deducted, the band goes on after it
                            dr1 = timesTable.NewRow();
                            dr1["FROM"] = breakstop;
                            dr1["TO"] = Timeband.stop;
                            dr1["TYPE"] = row["TYPE"];
                            dr1["NR"] = row["NR"];
                            dr1["ABS"] = row["ABS"];
                            timesTable.Rows.Add(dr1);
                            var t1 = new Times
                                {
                                    start = breakstart,
                                    stop = breakstop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            actualbreaklength = actualbreaklength - tl;
                            // The band now ends at breakstart, so the following tests skip it.
                            Timeband.stop = breakstart;
                        }
                        else
                        {
                            dr1 = timesTable.NewRow();
                            dr1["FROM"] = breakstop;
                            dr1["TO"] = Timeband.stop;
                            dr1["TYPE"] = row["TYPE"];
                            dr1["NR"] = row["NR"];
                            dr1["ABS"] = row["ABS"];
                            timesTable.Rows.Add(dr1);
                            var t1 = new Times
                                {
                                    start = breakstop - actualbreaklength,
                                    stop = breakstop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            Timeband.stop = breakstop - actualbreaklength;
                            actualbreaklength = 0;
                        }
                    }
                    //Check if start of timeband is before break and end of timeband is inside break
                    if (Timeband.start < breakstart && Timeband.stop > breakstart && Timeband.stop <= breakstop)
                    {
                        // The in-window part from breakstart to the band's stop is deducted from
                        // its tail, as in the first pass.
                        int tl = Timeband.stop - breakstart;
                        if (actualbreaklength > tl)
                        {
                            var t1 = new Times
                                {
                                    start = breakstart,
                                    stop = Timeband.stop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            actualbreaklength = actualbreaklength - tl;
                            Timeband.stop = breakstart;
                        }
                        else
                        {
                            var t1 = new Times
                                {
                                    start = Timeband.stop - actualbreaklength,
                                    stop = Timeband.stop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            Timeband.stop = Timeband.stop - actualbreaklength;
                            actualbreaklength = 0;
                        }
                    }
                    //Check if start of timeband is inside break and end of timeband is after break
                    if (Timeband.start >= breakstart && Timeband.start < breakstop && Timeband.stop > breakstop)
                    {
                        // The in-window part from the band's start to breakstop is deducted from
                        // its front, as in the first pass.
                        int tl = breakstop - Timeband.start;
                        if (actualbreaklength > tl)
                        {
                            var t1 = new Times
                                {
                                    start = Timeband.start,
                                    stop = breakstop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            actualbreaklength = actualbreaklength - tl;
                            Timeband.start = breakstop;
                        }
                        else
                        {
                            var t1 = new Times
                                {
                                    start = Timeband.start,
                                    stop = Timeband.start + actualbreaklength,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            Timeband.start = Timeband.start + actualbreaklength;
                            actualbreaklength = 0;
                        }
                    }
                    //Check if start and end of timeband is inside break
                    if (Timeband.start >= breakstart && Timeband.stop <= breakstop)
                    {
                        // A band lying inside the window gives up all of its length or only its
                        // tail, as in the first pass.
                        int tl = Timeband.stop - Timeband.start;
                        if (actualbreaklength > tl)
                        {
                            var t1 = new Times
                                {
                                    start = Timeband.start,
                                    stop = Timeband.stop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            actualbreaklength = actualbreaklength - tl;
                            Timeband.start = Timeband.stop;
                        }
                        else
                        {
                            var t1 = new Times
                                {
                                    start = Timeband.stop - actualbreaklength,
                                    stop = Timeband.stop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            Timeband.stop = Timeband.stop - actualbreaklength;
                            actualbreaklength = 0;
                        }
                    }
                    // Emptied rows are removed and the others updated, exactly as in the first
                    // pass.
                    if (Timeband.start == Timeband.stop)
                    {
                        timesTable.Rows.Remove(row);
                    }
                    else
                    {
                        row["FROM"] = Timeband.start;
                        row["TO"] = Timeband.stop;
                        row["TYPE"] = Timeband.Code.Substring(0, 1);
                        row["ABS"] = Timeband.Abs;
                        row["NR"] = Timeband.Code.Substring(1);
                        timesTable.Rows.IndexOf(row);
                    }
                }
            }
            //Deduct/paid breaks inside break
            drr = timesTable.Select("TYPE = 'S'", "FROM DESC");
            // Third pass: S rows by descending FROM, so the S band that starts latest pays first
            // for whatever both T passes left owed.
            foreach (DataRow row in drr)
            {
                if (actualbreaklength > 0)
                {
                    // We deduct later number first
                    Timeband = new Times
                        {
                            start = Convert.ToInt32(row["FROM"]),
                            stop = Convert.ToInt32(row["TO"]),
                            Code = row["Type"] + row["NR"].ToString(),
                            Abs = Convert.ToBoolean(row["ABS"])
                        };
                    //Check if start of timeband is before break and end is after break
                    if (Timeband.start < breakstart && Timeband.stop > breakstop)
                    {
                        // As in the earlier passes, an S band spanning the window is split at
                        // breakstop so its part after the window survives the deduction.
                        int tl = breakstop - breakstart;
                        if (actualbreaklength > tl)
                        {
                            //Only the break window is deducted, the band goes on after it
                            dr1 = timesTable.NewRow();
                            dr1["FROM"] = breakstop;
                            dr1["TO"] = Timeband.stop;
                            dr1["TYPE"] = row["TYPE"];
                            dr1["NR"] = row["NR"];
                            dr1["ABS"] = row["ABS"];
                            timesTable.Rows.Add(dr1);
                            var t1 = new Times
                                {
                                    start = breakstart,
                                    stop = breakstop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            actualbreaklength = actualbreaklength - tl;
                            Timeband.stop = breakstart;
                        }
                        else
                        {
                            dr1 = timesTable.NewRow();
                            dr1["FROM"] = breakstop;
                            dr1["TO"] = Timeband.stop;
                            dr1["TYPE"] = row["TYPE"];
                            dr1["NR"] = row["NR"];
                            dr1["ABS"] = row["ABS"];
                            timesTable.Rows.Add(dr1);
                            var t1 = new Times
                                {
                                    start = breakstop - actualbreaklength,
                                    stop = breakstop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            Timeband.stop = breakstop - actualbreaklength;
                            actualbreaklength = 0;
                        }
                    }
                    //Check if start of timeband is before break and end of timeband is inside break
                    if (Timeband.start < breakstart && Timeband.stop > breakstart && Timeband.stop <= breakstop)
                    {
                        // Tail cut of the in-window part of an S band that starts before the
                        // window.
                        int tl = Timeband.stop - breakstart;
                        if (actualbreaklength > tl)
                        {
                            var t1 = new Times
                                {
                                    start = breakstart,
                                    stop = Timeband.stop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            actualbreaklength = actualbreaklength - tl;
                            Timeband.stop = breakstart;
                        }
                        else
                        {
                            var t1 = new Times
                                {
                                    start = Timeband.stop - actualbreaklength,
                                    stop = Timeband.stop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            Timeband.stop = Timeband.stop - actualbreaklength;
                            actualbreaklength = 0;
                        }
                    }
                    //Check if start of timeband is inside break and end of timeband is after break
                    if (Timeband.start >= breakstart && Timeband.start < breakstop && Timeband.stop > breakstop)
                    {
                        // Front cut of the in-window part of an S band that runs past the window.
                        int tl = breakstop - Timeband.start;
                        if (actualbreaklength > tl)
                        {
                            var t1 = new Times
                                {
                                    start = Timeband.start,
                                    stop = breakstop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            actualbreaklength = actualbreaklength - tl;
                            Timeband.start = breakstop;
                        }
                        else
                        {
                            var t1 = new Times
                                {
                                    start = Timeband.start,
                                    stop = Timeband.start + actualbreaklength,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            Timeband.start = Timeband.start + actualbreaklength;
                            actualbreaklength = 0;
                        }
                    }
                    //Check if start and end of timeband is inside break
                    if (Timeband.start >= breakstart && Timeband.stop <= breakstop)
                    {
                        // Whole or tail cut of an S band lying inside the window.
                        int tl = Timeband.stop - Timeband.start;
                        if (actualbreaklength > tl)
                        {
                            var t1 = new Times
                                {
                                    start = Timeband.start,
                                    stop = Timeband.stop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            actualbreaklength = actualbreaklength - tl;
                            Timeband.start = Timeband.stop;
                        }
                        else
                        {
                            var t1 = new Times
                                {
                                    start = Timeband.stop - actualbreaklength,
                                    stop = Timeband.stop,
                                    Abs = Timeband.Abs,
                                    Code = Timeband.Code
                                };
                            if (t1.start != t1.stop)
                            {
                                br.Programdeductedbreak.Add(t1);
                            }
                            Timeband.stop = Timeband.stop - actualbreaklength;
                            actualbreaklength = 0;
                        }
                    }
                    // Emptied S rows are removed; the others keep their trimmed bounds.
                    if (Timeband.start == Timeband.stop)
                    {
                        timesTable.Rows.Remove(row);
                    }
                    else
                    {
                        row["FROM"] = Timeband.start;
                        row["TO"] = Timeband.stop;
                        row["TYPE"] = Timeband.Code.Substring(0, 1);
                        row["ABS"] = Timeband.Abs;
                        row["NR"] = Timeband.Code.Substring(1);
                        timesTable.Rows.IndexOf(row);
                    }
                }
            }
            //We have now any overlapping problems, delete times table and create a new one
            TimeBand = new ArrayList();
            // TimeBand is rebuilt from the table in start order, which also brings in the rows
            // split off by the passes; each code is TYPE joined with the NR number. Any amount
            // still owed after the three passes is not carried any further.
            foreach (DataRow row in timesTable.Select("", "FROM ASC"))
            {
                Timeband = new Times
                    {
                        start = Convert.ToInt32(row["FROM"]),
                        stop = Convert.ToInt32(row["TO"]),
                        Code = row["Type"] + row["NR"].ToString(),
                        Abs = Convert.ToBoolean(row["ABS"])
                    };
                TimeBand.Add(Timeband);
            }
            //Now we check if we have any flex code we have now deducet all, the we have to flex different breaks
            br.FlexPlus = new ArrayList();
            // Both flex stages run only when the day definition allows flexible breaks; otherwise
            // FlexPlus and FlexMinus stay empty.
            if (flexbreak)
            {
                //is flex break order to the job
                if (!br.paidbreak && br.Length_min_active)
                {
                    //We may deduct breaks and there is a minimum breaktime
                    //We have no deducted time inside break
                    //Check how much we use between max and  min
                    int CurCount = 0;
                    // The punch is summed again because actualbreaklength now holds what the
                    // deduction passes still owed, not the punched length.
                    actualbreaklength = 0;
                    foreach (Times t in br.Punchedbreak)
                    {
                        actualbreaklength += t.stop - t.start;
                    }
                    // CurCount is how much of the break may flex back: the shortfall of the punch
                    // from Length, capped at the room between Length and Length_min and never
                    // negative. Example: Length 30, Length_min 20, punched 15 gives shortfall 15,
                    // capped to 10.
                    if (actualbreaklength < br.Length)
                    {
                        CurCount = br.Length - actualbreaklength;
                    }
                    if (CurCount > br.Length - br.Length_min)
                    {
                        CurCount = br.Length - br.Length_min;
                    }
                    if (CurCount < 0)
                    {
                        CurCount = 0;
                    }
                    if (actualbreaklength == 0)
                    {
                        //We have no punched break, check if there is any unpunched break handled
                        useabreaklength = br.Length;
                        if (br.Length_unpunched_break_active)
                        {
                            useabreaklength = br.Length_unpunched_break;
                        }
                        if (useabreaklength < br.Length)
                        {
                            //We only use something, but not the full unpunched break
                            CurCount = br.Length - useabreaklength;
                        }
                        if (CurCount > br.Length - br.Length_min)
                        {
                            CurCount = br.Length - br.Length_min;
                        }
                        if (CurCount < 0)
                        {
                            CurCount = 0;
                        }
                    }
                    // With CurCount at 0 nothing moves and the break's lists stay as the deduction
                    // passes left them.
                    if (CurCount > 0)
                    {
                        //We have a position in the break that may be used to flex
                        //Start with deducet breaktimes
                        timesTable.Rows.Clear();
                        foreach (Times t in br.Programdeductedbreak)
                        {
                            dr = timesTable.NewRow();
                            dr["FROM"] = t.start;
                            dr["TO"] = t.stop;
                            dr["TYPE"] = t.Code.Substring(0, 1);
                            dr["NR"] = t.Code.Substring(1);
                            dr["ABS"] = t.Abs;
                            timesTable.Rows.Add(dr);
                        }
                        //And the punched breaktimes
                        foreach (Times t in br.Punchedbreak)
                        {
                            dr = timesTable.NewRow();
                            dr["FROM"] = t.start;
                            dr["TO"] = t.stop;
                            dr["TYPE"] = t.Code.Substring(0, 1);
                            dr["NR"] = t.Code.Substring(1);
                            dr["ABS"] = t.Abs;
                            timesTable.Rows.Add(dr);
                        }
                        //Start --Deduct deductable absence first
                        //Deduct inside breaks first
                        drr = timesTable.Select("TYPE = 'S'", "FROM ASC");
                        // Flex-back order is S pieces from the earliest start, then T pieces
                        // without ABS by ascending NR, then punched pieces from the latest start;
                        // T pieces with ABS set are never selected, so they stay deducted.
                        foreach (DataRow row in drr)
                        {
                            if (CurCount > 0)
                            {
                                // We deduct earlier includeble first
                                Timeband = new Times
                                    {
                                        start = Convert.ToInt32(row["FROM"]),
                                        stop = Convert.ToInt32(row["TO"]),
                                        Code = row["TYPE"] + row["NR"].ToString(),
                                        Abs = Convert.ToBoolean(row["ABS"])
                                    };
                                // A piece no longer than CurCount moves into FlexPlus whole; a
                                // longer one gives up only its first CurCount units. Example:
                                // CurCount 10 and piece 740-760 give FlexPlus 740-750 and the
                                // piece 750-760.
                                if (CurCount >= Timeband.stop - Timeband.start)
                                {
                                    var t = new Times
                                        {
                                            start = Timeband.start,
                                            stop = Timeband.stop,
                                            Abs = Timeband.Abs,
                                            Code = Timeband.Code
                                        };
                                    if (t.start != t.stop)
                                    {
                                        br.FlexPlus.Add(t);
                                    }
                                    CurCount = CurCount - (Timeband.stop - Timeband.start);
                                    Timeband.start = Timeband.stop;
                                }
                                else
                                {
                                    var t = new Times
                                        {
                                            start = Timeband.start,
                                            stop = Timeband.start + CurCount,
                                            Abs = Timeband.Abs,
                                            Code = Timeband.Code
                                        };
                                    Timeband.start = Timeband.start + CurCount;
                                    CurCount = 0;
                                    if (t.start != t.stop)
                                    {
                                        br.FlexPlus.Add(t);
                                    }
                                }
                                // Rows that gave everything away are removed so they do not come
                                // back into Punchedbreak or Programdeductedbreak; for the others
                                // only FROM and TO change.
                                if (Timeband.start == Timeband.stop)
                                {
                                    timesTable.Rows.Remove(row);
                                }
                                else
                                {
                                    row["FROM"] = Timeband.start;
                                    row["TO"] = Timeband.stop;
                                }
                            }
                        }
                        //Deduct absence no deduct and punched break
                        drr = timesTable.Select("TYPE = 'T' and ABS = FALSE", "NR ASC");
                        // T pieces without ABS go next, lowest NR first, with the same
                        // whole-or-front split.
                        foreach (DataRow row in drr)
                        {
                            if (CurCount > 0)
                            {
                                // We deduct earlier includeble first
                                Timeband = new Times
                                    {
                                        start = Convert.ToInt32(row["FROM"]),
                                        stop = Convert.ToInt32(row["TO"]),
                                        Code = row["TYPE"] + row["NR"].ToString(),
                                        Abs = Convert.ToBoolean(row["ABS"])
                                    };
                                if (CurCount >= Timeband.stop - Timeband.start)
                                {
                                    var t = new Times
                                        {
                                            start = Timeband.start,
                                            stop = Timeband.stop,
                                            Abs = Timeband.Abs,
                                            Code = Timeband.Code
                                        };
                                    if (t.start != t.stop)
                                    {
                                        br.FlexPlus.Add(t);
                                    }
                                    CurCount = CurCount - (Timeband.stop - Timeband.start);
                                    Timeband.start = Timeband.stop;
                                }
                                else
                                {
                                    var t = new Times
                                        {
                                            start = Timeband.start,
                                            stop = Timeband.start + CurCount,
                                            Abs = Timeband.Abs,
                                            Code = Timeband.Code
                                        };
                                    Timeband.start = Timeband.start + CurCount;
                                    CurCount = 0;
                                    if (t.start != t.stop)
                                    {
                                        br.FlexPlus.Add(t);
                                    }
                                }
                                if (Timeband.start == Timeband.stop)
                                {
                                    timesTable.Rows.Remove(row);
                                }
                                else
                                {
                                    row["FROM"] = Timeband.start;
                                    row["TO"] = Timeband.stop;
                                }
                            }
                        }
                        //Deduct punched break
                        drr = timesTable.Select("TYPE = 'P'", "FROM DESC");
                        // Punched pieces go last, latest start first, but each still gives up time
                        // from its own start.
                        foreach (DataRow row in drr)
                        {
                            if (CurCount > 0)
                            {
                                // We deduct later punched break first
                                Timeband = new Times
                                    {
                                        start = Convert.ToInt32(row["FROM"]),
                                        stop = Convert.ToInt32(row["TO"]),
                                        Code = row["TYPE"] + row["NR"].ToString(),
                                        Abs = Convert.ToBoolean(row["ABS"])
                                    };
                                if (CurCount >= Timeband.stop - Timeband.start)
                                {
                                    var t = new Times
                                        {
                                            start = Timeband.start,
                                            stop = Timeband.stop,
                                            Abs = Timeband.Abs,
                                            Code = Timeband.Code
                                        };
                                    if (t.start != t.stop)
                                    {
                                        br.FlexPlus.Add(t);
                                    }
                                    CurCount = CurCount - (Timeband.stop - Timeband.start);
                                    Timeband.start = Timeband.stop;
                                }
                                else
                                {
                                    var t = new Times
                                        {
                                            start = Timeband.start,
                                            stop = Timeband.start + CurCount,
                                            Abs = Timeband.Abs,
                                            Code = Timeband.Code
                                        };
                                    Timeband.start = Timeband.start + CurCount;
                                    CurCount = 0;
                                    if (t.start != t.stop)
                                    {
                                        br.FlexPlus.Add(t);
                                    }
                                }
                                if (Timeband.start == Timeband.stop)
                                {
                                    timesTable.Rows.Remove(row);
                                }
                                else
                                {
                                    row["FROM"] = Timeband.start;
                                    row["TO"] = Timeband.stop;
                                }
                            }
                        }
                        //We have now any overlapping problems, delete times table and create a new one
                        br.Punchedbreak = new ArrayList();
                        br.Programdeductedbreak = new ArrayList();
                        // The break's two lists are rebuilt in start order from what is left in
                        // the table; a P code prefix marks punched pieces, and everything else
                        // goes back into Programdeductedbreak. TimeBand itself is not changed by
                        // FlexPlus.
                        foreach (DataRow row in timesTable.Select("", "FROM ASC"))
                        {
                            var t = new Times
                                {
                                    start = Convert.ToInt32(row["FROM"]),
                                    stop = Convert.ToInt32(row["TO"]),
                                    Code = row["TYPE"] + row["NR"].ToString(),
                                    Abs = Convert.ToBoolean(row["ABS"])
                                };
                            if (t.Code.ToString().StartsWith("P"))
                            {
                                br.Punchedbreak.Add(t);
                            }
                            else
                            {
                                br.Programdeductedbreak.Add(t);
                            }
                        }
                    }
                }
                // FlexMinus runs whenever a maximum is active, whether or not FlexPlus ran, and
                // works on the lists FlexPlus may just have shortened.
                br.FlexMinus = new ArrayList();
                if (br.Length_max_active)
                {
                    //We may deduct breaks and there is a maximum breaktime
                    //Then we check the deduct time and compare to the punched break
                    //If we can move some punched into s0 and we then have longer times than max, then inside the break we flex on the breaks and
                    //if there is not enough, on the unpunched s0
                    var breaktimes = new ArrayList();
                    var brk = new s_times();
                    // Only bands whose full code is S0 count here; their bounds are collected for
                    // the test against the window.
                    foreach (Times t in TimeBand)
                    {
                        //We have to have brks inside the existing S0 times,
                        if (t.Code == "S0")
                        {
                            brk = new s_times
                                {
                                    start = t.start,
                                    stop = t.stop
                                };
                            breaktimes.Add(brk);
                        }
                    }
                    //Find deducted breaktime inside breaktime outside punchd time
                    var SchBr = new ArrayList();
                    // The window is wrapped in a one-item list because and_Times takes interval
                    // lists; it is called with the S0 bands, this list and the window edges as
                    // bounds.
                    var sbr = new s_times
                        {
                            start = br.Breakmaystart,
                            stop = br.Breakmayend
                        };
                    SchBr.Add(sbr);
                    ArrayList Returncol = and_Times(breaktimes, SchBr, br.Breakmaystart, br.Breakmayend);
                    // The stage goes on only if and_Times returns at least one interval.
                    if (Returncol.Count > 0)
                    {
                        // We have found deducted breaktimes inside breaktime
                        int CurCount = 0;
                        // The break taken is now punched plus program deducted time. Its surplus
                        // over Length is capped at Length_max minus Length and never negative.
                        // Example: Length 30, Length_max 45, punched 40 and deducted 10 give
                        // surplus 20, capped to 15.
                        actualbreaklength = 0;
                        foreach (Times t in br.Punchedbreak)
                        {
                            actualbreaklength += t.stop - t.start;
                        }
                        foreach (Times t in br.Programdeductedbreak)
                        {
                            actualbreaklength += t.stop - t.start;
                        }
                        //Now we now how much we have in breaks
                        if (actualbreaklength > br.Length)
                        {
                            //We deduce more than should use to we can flex max
                            CurCount = actualbreaklength - br.Length;
                        }
                        if (CurCount > br.Length_max - br.Length)
                        {
                            //We use more time than we have to much flex for
                            CurCount = br.Length_max - br.Length;
                        }
                        if (CurCount < 0)
                        {
                            CurCount = 0;
                        }
                        if (CurCount > 0)
                        {
                            //We have a time to flex
                            for (int i = br.Punchedbreak.Count - 1; i >= 0 && CurCount > 0; i--)
                            {
                                //We start with the last punched break
                                var t = (Times) br.Punchedbreak[i];
                                // Walking punched pieces backward by index keeps Remove safe
                                // inside the loop and turns the latest punched time into S0 first;
                                // the loop stops as soon as CurCount reaches 0.
                                if (CurCount > t.stop - t.start)
                                {
                                    //We have to flex more that the whole punched break is long
                                    //Flex breakpattern is handldet by the start left ober times in break calculation
                                    var t1 = new Times
                                        {
                                            start = t.start,
                                            stop = t.stop,
                                            Abs = false,
                                            Code = "S0"
                                        };
                                    // The whole piece is appended to TimeBand as non-absence S0,
                                    // recorded in FlexMinus and taken out of Punchedbreak.
                                    TimeBand.Add(t1);
                                    br.FlexMinus.Add(t1);
                                    CurCount -= t.stop - t.start;
                                    br.Punchedbreak.Remove(t);
                                }
                                else
                                {
                                    //We just do part of punched breaktime
                                    var t1 = new Times
                                        {
                                            start = t.stop - CurCount,
                                            stop = t.stop,
                                            Abs = false,
                                            Code = "S0"
                                        };
                                    // Only the last CurCount units become S0. Example: piece
                                    // 720-760 with CurCount 15 gives S0 745-760 and leaves the
                                    // punched piece 720-745.
                                    TimeBand.Add(t1);
                                    br.FlexMinus.Add(t1);
                                    t.stop = t.stop - CurCount;
                                    // The shortened piece is stored back at index i so the list
                                    // holds its new stop.
                                    br.Punchedbreak[i] = t;
                                    CurCount = 0;
                                }
                            }
                        }
                    }
                }
            }
            // Breakdeducted is built from program deducted and punched pieces together, in start
            // order. Here the full code goes into TYPE and NR stays empty, so reading TYPE back
            // returns the code unchanged.
            timesTable.Rows.Clear();
            foreach (Times t in br.Programdeductedbreak)
            {
                dr = timesTable.NewRow();
                dr["FROM"] = t.start;
                dr["TO"] = t.stop;
                dr["ABS"] = t.Abs;
                dr["TYPE"] = t.Code;
                timesTable.Rows.Add(dr);
            }
            foreach (Times t in br.Punchedbreak)
            {
                dr = timesTable.NewRow();
                dr["FROM"] = t.start;
                dr["TO"] = t.stop;
                dr["ABS"] = t.Abs;
                dr["TYPE"] = t.Code;
                timesTable.Rows.Add(dr);
            }
            //Insert breaktime
            drr = timesTable.Select("", "FROM ASC");
            foreach (DataRow row in drr)
            {
                Timeband = new Times
                    {
                        start = Convert.ToInt32(row["FROM"]),
                        stop = Convert.ToInt32(row["TO"]),
                        Abs = Convert.ToBoolean(row["ABS"]),
                        Code = row["TYPE"].ToString()
                    };
                br.Breakdeducted.Add(Timeband);
            }
            // A paid break hands back up to Length from the front of Breakdeducted: each piece
            // taken goes to Breakpaid and is appended to TimeBand as S0. Example: Length 30 and
            // pieces 720-740 and 750-770 give 720-740 paid whole, then 750-760 paid, with 760-770
            // left deducted.
            if (br.paidbreak)
            {
                actualbreaklength = br.Length;
                // Iterating over a ToArray snapshot lets pieces be removed from Breakdeducted
                // inside the loop.
                foreach (Times t in br.Breakdeducted.ToArray())
                {
                    if (actualbreaklength == 0)
                    {
                        break;
                    }
                    // The index is looked up in the live list because earlier whole-piece removals
                    // shift positions.
                    int x = br.Breakdeducted.IndexOf(t);
                    // A piece shorter than what is still owed is paid whole; otherwise the else
                    // branch pays only its front.
                    if (actualbreaklength > t.stop - t.start)
                    {
                        br.Breakpaid.Add(t);
                        br.Breakdeducted.Remove(t);
                        var t1 = new Times
                            {
                                start = t.start,
                                stop = t.stop,
                                Code = "S0",
                                Abs = t.Abs
                            };
                        TimeBand.Add(t1);
                        actualbreaklength = actualbreaklength - (t.stop - t.start);
                    }
                    else
                    {
                        // Only the first actualbreaklength units are paid. t1 serves first as the
                        // paid piece, then as the S0 band, then is reset to the unpaid rest, which
                        // replaces the piece at index x.
                        var t1 = new Times
                            {
                                start = t.start,
                                stop = t.start + actualbreaklength,
                                Abs = t.Abs,
                                Code = t.Code
                            };
                        br.Breakpaid.Add(t1);
                        t1.Code = "S0";
                        TimeBand.Add(t1);
                        t1.Code = t.Code;
                        t1.start = t1.stop;
                        t1.stop = t.stop;
                        br.Breakdeducted[x] = t1;
                        actualbreaklength = 0;
                    }
                }
            }
            // SortTimesInStartOrder is applied to the whole list, including the S0 bands appended
            // at its end by FlexMinus and the paid step.
            TimeBand = SortTimesInStartOrder(TimeBand);
            // br goes back into its schedule slot so the slot holds all the lists built above.
            Sch[brknr + 2] = br;
            return TimeBand;
        }
        #endregion " Deduct Break "
    }
}
