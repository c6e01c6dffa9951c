/*
 * Declares the value types the time calculation passes around, and three routines that work on
 * lists of Times intervals. DeductfromTimeBand copies a band list into a DataTable and cuts a
 * requested amount out of the bands that overlap a break window, latest band first. It records
 * each removed piece in the Break's Programdeductedbreak and rebuilds the list in start order.
 * Update_S23 collects the intervals from S02 and S09 of a SystemTimes, then sorts and merges them.
 * When the worked total from S02 falls short of S16, it fills the gaps from S26 onward with M1
 * intervals written to S23; both routines change the ref arguments in place.
 */
using System;
using System.Collections;
using System.Data;

namespace Fcalc{
    partial class Algoritm {

        /// <summary>
        /// Update_S23 reads S02 and S09 as lists of Times, S16 as the norm and S26 as the point gap
        /// filling starts from, and replaces S23.
        /// </summary>
        public struct SystemTimes {
            public int Exception;
            public ArrayList S01;
            public ArrayList S02;
            public ArrayList S03;
            public ArrayList S04;
            public ArrayList S05;
            public ArrayList S06;
            public ArrayList S07;
            public ArrayList S08;
            public ArrayList S09;
            public ArrayList S10;
            public ArrayList S11;
            public ArrayList S12;
            public int S13;
            public int S14;
            public int S15;
            public int S16;
            public int S17;
            public int S18;
            public int S19;
            public int S20;
            public int S21;
            public ArrayList S22;
            public ArrayList S23;
            public int S26;
            public int S27;
            public ArrayList S28;
            public ArrayList S29;
            public int S31;
            public int S32;
            public int S33;

            public ArrayList ACK; //Fraværsdata
            public ArrayList ACKTCLS;
        }

        public struct s_times
        {
            public int start;
            public int stop;
        }

        /// <summary>
        /// DeductfromTimeBand splits Code into its first character, a type letter matched against
        /// 'T' or 'S', and the remainder, which goes into an int column there; Update_S23 uses the
        /// same remainder as a TCLS ID. Bands rebuilt with start &gt;= stop are dropped.
        /// </summary>
        public struct Times {
            public int start;
            public int stop;
            public string Code;
            public bool Abs;
        }

        public struct ArrivalWindow {
            public bool Active;
            public int In;
            public bool Earlyin_Active;
            public int Earlyin;
            public bool Latein_Active;
            public int Latein;
            public bool Startpay_Active;
            public int Startpay;
            public bool Roundforward_Active;
            public int Roundforward;
            public bool Roundback_Active;
            public int Roundback;
            //Add Late In
            public bool Addlatein_Active;
            public int Addlatein;
            //Rounding
            public bool Rounding_Active;
            public int Roundingstartpoint;
            public int Roundingperiod;
            public int Roundingbreakpoint;
            //Flex
            public ArrayList FlexPlus;
            public ArrayList FlexMinus;

        }

        public struct ExitWindow {
            public bool Active;
            public int Out;
            public bool Earlyout_Active;
            public int Earlyout;
            public bool Lateout_Active;
            public int Lateout;
            public bool Endpay_Active;
            public int Endpay;
            public bool Roundback_Active;
            public int Roundback;
            public bool Roundforward_Active;
            public int Roundforward;
            //Remove earlyexit
            public bool Removeearlyexit_Active;
            public int Removeearlyexit;
            //Rounding
            public bool Rounding_Active;
            public int Roundingstartpoint;
            public int Roundingperiod;
            public int Roundingbreakpoint;
            //Flex
            public ArrayList FlexPlus;
            public ArrayList FlexMinus;

        }

        /// <summary>
        /// DeductfromTimeBand treats Breakmaystart to Breakmayend as the window deductions are cut
        /// from, and appends every cut piece to Programdeductedbreak, so that list has to exist
        /// before the call.
        /// </summary>
        public struct Break {
            public bool Active;
            public int Breaktime;
            public int Breakmaystart;
            public int Breakmayend;
            public int Length;
            //parameters
            public bool Length_min_active;
            public int Length_min;
            public bool Length_max_active;
            public int Length_max;
            public bool Length_unpunched_break_active;
            public int Length_unpunched_break;
            public bool Addforward_active;
            public int Addforward;
            public bool Roundback_active;
            public int Roundback;
            public bool paidbreak;
            public bool puncbreak;
            //Break rounding
            public bool round_punch_active;
            public int round_punch_period;
            public int round_punch_breakstart_point;
            public int round_punch_breakstart_start;
            public int round_punch_breakstop_point;
            public int round_punch_breakstop_start;
            //punch_round
            public bool round_break_active;
            public int round_break_period;
            public int round_break_point;
            //BreakReducer
            public ArrayList Breakdeducted;
            public ArrayList Punchedbreak;
            public ArrayList Programdeductedbreak;
            //Flex
            public ArrayList FlexPlus;
            public ArrayList FlexMinus;

            public ArrayList Breakpaid;
            public ArrayList ValidPunchedBreaktime;
        }

        public struct Daydef {
            public bool Total_active;
            public int Total;
            public bool Fulltime_active;
            public int Fulltime;
            public int shiftnr;
            public int pass;
            public int Brexc;
            public bool FlexIn;
            public bool FlexOut;
            public bool FlexBr;
        }

        public struct OtherPunches
        {
            public bool Active;
            public bool PunchesInActive;
            public int PunchesInPeriod;
            public int PunchesInStartpoint;
            public int PunchesInBreakpoint;
            public bool PunchesOutActive;
            public int PunchesOutPeriod;
            public int PunchesOutStartpoint;
            public int PunchesOutBreakpoint;
        }

        /// <summary>
        /// Returns the amount actually placed, deduct minus the unplaced countDown, which falls
        /// short of deduct when eligible bands overlap the window too little. Returns 0 without
        /// touching TimeBand for deduct &lt;= 0 or a type other than 0, 1 or 2. type selects
        /// eligible bands by code letter and Abs flag.
        /// </summary>
        int DeductfromTimeBand(int deduct, ref ArrayList TimeBand, ref Break Br, int type) {
            if (deduct <= 0) {
                return 0;
            }

            string command = "";

            //typer af timeband der skal trækkes fra i.
            if (type == 0) //brug først dem der ikke tæller med
            {
                command = "TYPE = 'T' and ABS = TRUE";
            }
            if (type == 1) //brug først dem der tæller med
            {
                command = "TYPE = 'T' and ABS = FALSE";
            }
            if (type == 2) //brug ikke team dagstyper
            {
                command = "TYPE = 'S' and ABS = FALSE";
            }
            if (command == "") {
                return 0;
            }
            //Lav den aktuelle timeliste om til en datatable
            DataTable T = new DataTable();
            // Column lookups ignore case, so the "FROM", "TO" and "TYPE" indexers below reach
            // these columns. A code whose text after the first character is not a number cannot be
            // stored in NR, and the resulting exception is not caught here.
            T.Columns.Add("From", typeof (int));
            T.Columns.Add("To", typeof (int));
            T.Columns.Add("Type", typeof (string));
            T.Columns.Add("ABS", typeof (bool));
            T.Columns.Add("NR", typeof (int));
            foreach (Times t2 in TimeBand) {
                DataRow row = T.NewRow();
                row["FROM"] = t2.start;
                row["TO"] = t2.stop;
                row["TYPE"] = t2.Code.Substring(0, 1);
                row["ABS"] = t2.Abs;
                row["NR"] = t2.Code.Substring(1);
                T.Rows.Add(row);
            }


            int break_start = Br.Breakmaystart;
            int break_stop = Br.Breakmayend;

            int countDown = deduct;
            DataRow[] SortedRows;

            //define query string
            SortedRows = T.Select(command, "FROM DESC");

            // Bands are visited latest start first, so deductions come from the latest eligible
            // bands. SortedRows is a fixed array, so rows added inside the loop are not visited.
            // The loop goes on after countDown reaches 0; later matches get deduct_now 0 but can
            // still be split at break_stop.
            foreach (DataRow drow in SortedRows) {
                int index = T.Rows.IndexOf(drow);


                int from = Convert.ToInt32(drow["FROM"]);
                int to = Convert.ToInt32(drow["TO"]);
                bool ABS = Convert.ToBoolean(drow["ABS"]);
                string type2 = drow["Type"].ToString();
                string nr = drow["NR"].ToString();
                Times t;

                //hvis timebandet dækker hele pausen
                if (from < break_start && to > break_stop) {
                    //st trækkes der fra i denne set
                    int deduct_now = countDown;
                    //hvis der skal trækkes mere end der er til rådighed pga. fast! break
                    if (deduct_now > break_stop - break_start) {
                        deduct_now = break_stop - break_start;
                    }

                    // The band covers the whole window: the deduction is taken from the window's
                    // end and the band is split around it. Example: band 400-900, window 600-660,
                    // deduct 45 gives end_time 615, the row becomes 400-615, a new row 660-900 is
                    // added and 615-660 is recorded.
                    int end_time = break_stop - deduct_now;
                    drow["TO"] = end_time;

                    DataRow row = T.NewRow();
                    row["FROM"] = break_stop;
                    row["TO"] = to;
                    row["TYPE"] = type2;
                    row["ABS"] = ABS;
                    row["NR"] = nr;
                    T.Rows.Add(row);

                    t = new Times();
                    t.Abs = ABS;
                    t.Code = type2 + nr;
                    t.start = end_time;
                    t.stop = break_stop;
                    Br.Programdeductedbreak.Add(t);


                    countDown = countDown - deduct_now;
                }
                //hvis timebandet er begyndende før pausen og slutter inde i pausen

                if (from < break_start && to > break_start && to <= break_stop) {
                    // The band starts before the window and ends inside it, so at most to -
                    // break_start is cut from its end. Example: band 400-630, window 600-660,
                    // countDown 45 is capped at 30, leaving 400-600, recording 600-630 and leaving
                    // countDown 15.
                    int deduct_now = countDown;

                    //hvis der skal trækkes mere end der er til rådighed pga. fast! break
                    if (deduct_now > to - break_start) {
                        deduct_now = to - break_start;
                    }

                    drow["TO"] = to - deduct_now;

                    t = new Times();
                    t.Abs = ABS;
                    t.Code = type2 + nr;
                    t.start = to - deduct_now;
                    t.stop = to;
                    Br.Programdeductedbreak.Add(t);

                    countDown = countDown - deduct_now;
                }
                //hvis timebandet er begyndende inde i pausen og slutter efter pausen er slut
                if (from >= break_start && from < break_stop && to > break_stop) {
                    int deduct_now = countDown;

                    //hvis der skal trækkes mere end der er til rådighed pga. fast! break
                    if (deduct_now > break_stop - from) {
                        deduct_now = break_stop - from;
                    }

                    drow["TO"] = break_stop - deduct_now;

                    DataRow row = T.NewRow();
                    row["FROM"] = break_stop;
                    row["TO"] = to;
                    row["TYPE"] = type2;
                    row["ABS"] = ABS;
                    row["NR"] = nr;
                    T.Rows.Add(row);

                    t = new Times();
                    t.Abs = ABS;
                    t.Code = type2 + nr;
                    t.start = break_stop - deduct_now;
                    t.stop = break_stop;
                    Br.Programdeductedbreak.Add(t);

                    countDown = countDown - deduct_now;
                }

                //timebandet er hele indenfor pausen.
                if (from >= break_start && to <= break_stop) {
                    // The band lies wholly inside the window, so at most its whole length is cut
                    // from its end. The four tests exclude each other, so each band is cut at most
                    // once.
                    int deduct_now;
                    deduct_now = countDown;

                    //hvis der skal trækkes mere end der er til rådighed pga. fast! break
                    if (deduct_now > to - from) {
                        deduct_now = to - from;
                    }

                    drow["TO"] = to - deduct_now;

                    t = new Times();
                    t.Abs = ABS;
                    t.Code = type2 + nr;
                    t.start = to - deduct_now;
                    t.stop = to;

                    Br.Programdeductedbreak.Add(t);

                    countDown = countDown - deduct_now;
                }
            }

            // All rows are read back in start order, including split rows and rows the filter
            // skipped, so the new TimeBand is sorted by start.
            SortedRows = T.Select("", "FROM ASC");

            TimeBand = new ArrayList();
            //regenerate TimeBand
            foreach (DataRow drow in SortedRows) {
                Times t = new Times();
                t.Abs = Convert.ToBoolean(drow["ABS"]);
                t.Code = drow["TYPE"].ToString() + drow["NR"].ToString();
                t.start = Convert.ToInt32(drow["FROM"]);
                t.stop = Convert.ToInt32(drow["TO"]);
                if (t.start < t.stop) {
                    TimeBand.Add(t);
                }
            }
            return deduct - countDown;
        }

        /// <summary>
        /// Returns true only when the first TCLS row whose ID equals Tclsnr has ABSENCE "1"; no
        /// matching row gives false. Tclsnr goes into the filter text unchanged, so a value that is
        /// not a valid filter literal makes Select throw.
        /// </summary>
        bool Is_TCLS_Absence(string Tclsnr, ref DataTable TCLS) {
            DataRow[] foundrows = TCLS.Select("ID = " + Tclsnr);

            foreach (DataRow row in foundrows) {
                return row["ABSENCE"].ToString() == "1";
            }
            return false;
        }

        /// <summary>
        /// S23 is cleared first and NewM1 is assigned only at the end, so after a caught exception
        /// S23 stays an empty list. It also stays empty when S02's worked time already meets S16.
        /// </summary>
        void Update_S23(ref SystemTimes ST, ref DataTable TCLS) {
            try {
                ST.S23 = new ArrayList();

                int Basistime = ST.S26;
                int TimeNorm = ST.S16;
                int ReceivedTime = 0;

                ArrayList ALL = new ArrayList();
                string Type;
                //input
                foreach (Times t in ST.S02) {
                    // Only TCLS rows with PARTOFWORKEDTIME "1" add to ReceivedTime. The interval
                    // joins ALL once for each row with a matching ID, whatever that flag: an ID
                    // with no row leaves it out, and duplicate rows add it twice, which the merge
                    // folds together.
                    Type = t.Code.Substring(1);
                    DataRow[] Dboftcls;
                    Dboftcls = TCLS.Select("ID = " + Type);


                    foreach (DataRow row in Dboftcls) {
                        if (row["PARTOFWORKEDTIME"].ToString() == "1") {
                            ReceivedTime = ReceivedTime + (t.stop - t.start);
                        }

                        ALL.Add(t);
                    }
                }
                foreach (Times t in ST.S09) {
                    ALL.Add(t);
                }

                //sorter all tider
                Times x;
                // Exchange sort by start: after each inner loop, ALL[s] holds the smallest start
                // among the remaining entries, which the merge below relies on.
                for (int s = 0; s < ALL.Count; s++) {
                    x = (Times) ALL[s];

                    for (int i = s + 1; i < ALL.Count; i++) {
                        Times y = (Times) ALL[i];
                        if (x.start > y.start) {
                            ALL[s] = y;
                            ALL[i] = x;
                            x = y;
                        }
                    }
                }
                //fjern overlappende tider.
                Times X;
                Times Y;

                for (int i1 = 0; i1 < ALL.Count; i1++) {
                    X = (Times) ALL[i1];

                    for (int j = i1 + 1; j < ALL.Count; j++) {
                        Y = (Times) ALL[j];

                        //hvad nu hvis X er bagud og Y er kort efter
                        if (X.start <= Y.start && X.stop >= Y.start && X.stop <= Y.stop) {
                            // Y starts inside or right at the end of X and reaches at least as
                            // far, so X is stretched to Y's stop and Y is removed. j steps back,
                            // so the entry shifted into j is checked against the grown X. Example:
                            // X 100-200 and Y 200-300 give X 100-300.
                            X.stop = Y.stop;
                            ALL[i1] = X;
                            ALL.RemoveAt(j);
                            j = j - 1;
                        } else if (X.start <= Y.start && X.stop >= Y.start && X.stop > Y.stop) {
                            // Y lies inside X and ends before it, so Y is removed.
                            ALL.RemoveAt(j);
                            j = j - 1;
                        } else if (X.start >= Y.start && X.stop <= Y.stop) {
                            // Y covers X, so X takes Y's bounds and Y is removed.
                            X.start = Y.start;
                            X.stop = Y.stop;
                            ALL[i1] = X;
                            ALL.RemoveAt(j);
                            j = j - 1;
                        }
                    }
                }

                //fjern start = stop
                for (int i = 0; i < ALL.Count; i++) {
                    // i steps back after RemoveAt so the entry moved into the slot is not skipped.
                    Times Z = (Times) ALL[i];

                    if (Z.stop <= Z.start) {
                        ALL.RemoveAt(i);
                        i = i - 1;
                    }
                }
                //overholdund normtimer
                if (ReceivedTime < TimeNorm) {
                    // The shortfall is filled by walking the merged entries from Basistime,
                    // placing Abs M1 intervals in the gaps before each entry until toget runs out.
                    // Example: Basistime 480, toget 180, entries 600-720 and 750-900 give M1
                    // 480-600 and 720-780, and toget ends at 0.
                    int toget = TimeNorm - ReceivedTime;


                    int Startpoint = Basistime;

                    ArrayList NewM1 = new ArrayList();

                    for (int i = 0; i < ALL.Count; i++) {
                        Times Z = (Times) ALL[i];

                        if (Startpoint < Z.start) {
                            Times M1 = new Times();
                            M1.start = Startpoint;
                            M1.stop = Z.start;
                            M1.Code = "M1";
                            M1.Abs = true;
                            if (M1.stop - M1.start > toget) {
                                M1.stop = M1.start + toget;
                            }

                            if (M1.stop - M1.start > 0) {
                                NewM1.Add(M1);
                                toget = toget - (M1.stop - M1.start);
                            }

                            // Startpoint passes the entry even when toget is already 0 and no M1
                            // was added. An entry that ends before Startpoint leaves it unchanged.
                            Startpoint = Z.stop;
                        }

                        if (Startpoint >= Z.start && Startpoint <= Z.stop) {
                            Startpoint = Z.stop;
                        }
                    }
                    // Any shortfall the gaps could not hold becomes one M1 interval after the last
                    // entry reached, or at Basistime when ALL is empty.
                    if (toget > 0) {
                        Times T = new Times();
                        T.start = Startpoint;
                        T.stop = Startpoint + toget;
                        T.Code = "M1";
                        T.Abs = true;
                        NewM1.Add(T);
                    }

                    ST.S23 = NewM1;
                }
            } catch (Exception) {
            }
        }

        public struct Ack
        {
            public float amount;
            public string Id;
        }
   }

}
