/*
 * Evaluates a rule made of up to two comparisons against a SystemTimes record. When the rule
 * holds, it runs one instruction that rewrites either an amount entry in T.ACK or the intervals of
 * one destination code in T.S02. Each side of a comparison adds up to three optional parts: a list
 * or scalar picked from T by a numeric source code, the lengths of matching T.S02 intervals
 * clipped to a window, and matching amounts in T.ACKTCLS. The text "9999" marks any part as
 * unused. The Ack table maps row numbers to ids and carries per-code multipliers, and the Tcls
 * table supplies the PARTOFWORKEDTIME flag. After an interval write, S14, S15, ACKTCLS and S03 are
 * rebuilt from S02; the Condition and Instruction fields collect a readable trace.
 */
using System;
using System.Collections;
using System.Data;

namespace Fcalc {
    partial class Algoritm {
        /// <summary>
        /// Cond1 decides whether a rule is tested at all, and Cond2's COND column decides how the
        /// two results combine. Instr describes the write. Ack and Tcls are lookup tables. T is
        /// returned on every path, and the helpers called here (Update_S23, SortAck, SortTCLS,
        /// BalanceStart, BalanceEnd) reassign it, so callers should keep the returned value rather
        /// than the argument. When the rule fails, or neither destination is set, T comes back
        /// without an instruction applied.
        /// </summary>
        public SystemTimes HandleInstruction(SystemTimes T, DataRow Instr, DataRow Cond1, DataRow Cond2, DataTable Ack, DataTable Tcls) {
            // Both trace strings are cleared first, so after each call they describe only this
            // rule and its instruction.
            Condition = "";
            Instruction = "";
            // All three flags start false. An unknown operation code or an unknown combining code
            // therefore counts as not fulfilled rather than raising an error.
            Boolean C1 = false;
            Boolean C2 = false;
            Boolean Cond = false;
            String S;
            String B;
            String V;
            int a_start;
            int a_stop;
            String O;
            String T_S;
            String T_B;
            String T_V;
            int t_start;
            int t_stop;
            DataRow[] Rows;
            ArrayList Times_List;
            int Times_Value;

            // Check Condition1
            if (Cond1["COND"].ToString() == "1")
            {
                // Condition1 is a default True
                C1 = true;
                // With COND "1" the two comparison blocks and the combining block below are all
                // skipped. Cond stays true, so the instruction runs unconditionally and the
                // Condition trace stays empty.
                C2 = true;
                Cond = true;
            }
            else
            {
                // Condition fields                        
                S = Cond1["SOURCE1S"].ToString();
                // Each side of the first comparison has three sources: S/T_S picks a list or
                // scalar from T, B/T_B names a code whose intervals in T.S02 are measured, and
                // V/T_V names an amount row. Any of them may be "9999" to leave it out.
                B = Cond1["SOURCE1TCLS"].ToString();
                V = Cond1["SOURCE1ACK"].ToString();
                // The window bounds are converted with Convert.ToInt32, which throws on text that
                // is not an integer. Unlike the TryParse calls in the instruction part, a
                // malformed bound stops the call here.
                a_start = Convert.ToInt32(Cond1["START1"].ToString());
                a_stop = Convert.ToInt32(Cond1["STOP1"].ToString());

                // Operation codes 0 to 5 mean equal, not equal, greater, less, greater-or-equal
                // and less-or-equal, applied as left op right.
                O = Cond1["OPERATION"].ToString();

                // The right side reads the same kind of fields with suffix 2 and has its own
                // window, t_start to t_stop, which may differ from the left window.
                T_S = Cond1["SOURCE2S"].ToString();
                T_B = Cond1["SOURCE2TCLS"].ToString();
                T_V = Cond1["SOURCE2ACK"].ToString();
                t_start = Convert.ToInt32(Cond1["START2"].ToString());
                t_stop = Convert.ToInt32(Cond1["STOP2"].ToString());

                // Bezeichnung to id
                Rows = Ack.Select("ROWNR = " + V);
                // The ack columns hold a row number in the Ack table, and Select turns it into
                // that row's ID, which is what Ack.Id holds. When no row matches, V keeps its
                // original text, which is how "9999" reaches the checks below when no row carries
                // that number.
                if (Rows.Length > 0) {
                    V = Rows[0]["ID"].ToString();
                }
                Rows = Ack.Select("ROWNR = " + T_V);
                if (Rows.Length > 0) {
                    T_V = Rows[0]["ID"].ToString();
                }

                // Left side
                float RowA = 0;
                // The left value starts at 0. Each enabled part then adds to it, so a side with
                // every source set to "9999" compares as 0.
                if (S != "9999") {
                    Times_List = null;
                    Times_Value = 0;
                    // Source codes for interval lists (1–12, 22, 23, 28, 29) set Times_List. Codes
                    // for scalars (13–16, 26, 27, 31–33) set Times_Value. Any other code leaves
                    // Times_List null and Times_Value 0, so that part contributes 0.
                    switch (S) {
                        case "1":
                            Times_List = T.S01; break;
                        case "2":
                            Times_List = T.S02; break;
                        case "3":
                            Times_List = T.S03; break;
                        case "4":
                            Times_List = T.S04; break;
                        case "5":
                            Times_List = T.S05; break;
                        case "6":
                            Times_List = T.S06; break;
                        case "7":
                            Times_List = T.S07; break;
                        case "8":
                            Times_List = T.S08; break;
                        case "9":
                            Times_List = T.S09; break;
                        case "10":
                            Times_List = T.S10; break;
                        case "11":
                            Times_List = T.S11; break;
                        case "12":
                            Times_List = T.S12; break;
                        case "13":
                            Times_Value = T.S13;
                            break;
                        case "14":
                            Times_Value = T.S14;
                            break;
                        case "15":
                            Times_Value = T.S15;
                            break;
                        case "16":
                            Times_Value = T.S16;
                            break;
                        case "22":
                            Times_List = T.S22; break;
                        case "23":
                            // Update_S23 runs before S23 is read so the list measured below
                            // reflects the update. It takes T by reference, so T can change even
                            // when the rule ends up false.
                            Update_S23(ref T, ref Tcls);
                            Times_List = T.S23; // Unknown Times
                            break;
                        case "26":
                            Times_Value = T.S26;
                            break;
                        case "27":
                            Times_Value = T.S27;
                            break;
                        case "28":
                            Times_List = T.S28; 
                            break;
                        case "29":
                            Times_List = T.S29; // Earlyexit
                            break;
                        case "31":
                            Times_Value = T.S31;
                            break;
                        case "32":
                            Times_Value = T.S32;
                            break;
                        case "33":
                            Times_Value = T.S33; break;
                    }
                    // Each interval is clipped to the window a_start..a_stop and its overlap is
                    // added. The four tests are mutually exclusive. For window 60–120: interval
                    // 30–90 adds 30 (starts before, ends inside); 30–150 adds 60 (covers the
                    // window); 70–100 adds 30 (inside); 100–150 adds 20 (starts inside, ends
                    // after). Intervals entirely before or after the window, or touching it only
                    // at an end, add nothing.
                    if (Times_List != null) {
                        foreach (Times t in Times_List) {
                            if (t.start < a_start && t.stop > a_start && t.stop <= a_stop) {
                                RowA += t.stop - a_start;
                            }
                            if (t.start < a_start && t.stop > a_start && t.stop > a_stop) {
                                RowA += a_stop - a_start;
                            }
                            if (t.start >= a_start && t.stop <= a_stop) {
                                RowA += t.stop - t.start;
                            }
                            if (t.start >= a_start && t.start < a_stop && t.stop > a_stop) {
                                RowA += a_stop - t.start;
                            }
                        }
                    } else {
                        // A scalar source is taken as is, without any window clipping. Because
                        // RowA is still 0 at this point, the assignment works as an addition.
                        RowA = Times_Value;
                    }
                }

                // Left from system
                if (B != "9999") {
                    // This part scans every interval in T.S02 and keeps only those whose code
                    // matches B. It uses the same four-case clipping to the left window, so it can
                    // add to an amount already taken from S.
                    foreach (Times t in T.S02) {
                        // Codes in S02 carry a one-character prefix, and new intervals are written
                        // as "T" + number further down. Dropping the first character leaves the
                        // number to compare with B, so "T5" matches B "5".
                        if ((t.Code.Substring(1)) == B) {
                            if (t.start < a_start && t.stop > a_start && t.stop <= a_stop) {
                                RowA += t.stop - a_start;
                            }
                            if (t.start < a_start && t.stop > a_start && t.stop > a_stop) {
                                RowA += a_stop - a_start;
                            }
                            if (t.start >= a_start && t.stop <= a_stop) {
                                RowA += t.stop - t.start;
                            }
                            if (t.start >= a_start && t.start < a_stop && t.stop > a_stop) {
                                RowA += a_stop - t.start;
                            }
                        }
                    }
                }

                // Left Ack
                if (V != "9999") {
                    // Every ACKTCLS entry with this id is added, so duplicate ids add up rather
                    // than one replacing another.
                    foreach (Ack ack in T.ACKTCLS) {
                        if (ack.Id == V) {
                            RowA += ack.amount;
                        }
                    }
                }
                // The trace records each side's total before the comparison, so a false result can
                // be followed back to its numbers.
                Condition += "Row1: " + RowA.ToString() + " ";

                // Rigth side                
                float RowB = 0;
                // The right side repeats the left side's steps: the source switch, S02 clipping
                // and ack sum. It uses t_start/t_stop as the window and fills RowB.
                if (T_S != "9999") {
                    Times_List = null;
                    Times_Value = 0;
                    switch (T_S) {
                        case "1":
                            Times_List = T.S01; break;
                        case "2":
                            Times_List = T.S02; break;
                        case "3":
                            Times_List = T.S03; break;
                        case "4":
                            Times_List = T.S04; break;
                        case "5":
                            Times_List = T.S05; break;
                        case "6":
                            Times_List = T.S06; break;
                        case "7":
                            Times_List = T.S07; break;
                        case "8":
                            Times_List = T.S08; break;
                        case "9":
                            Times_List = T.S09; break;
                        case "10":
                            Times_List = T.S10; break;
                        case "11":
                            Times_List = T.S11; break;
                        case "12":
                            Times_List = T.S12; break;
                        case "13":
                            Times_Value = T.S13; 
                            break;
                        case "14":
                            Times_Value = T.S14;
                            break;
                        case "15":
                            Times_Value = T.S15;
                            break;
                        case "16":
                            Times_Value = T.S16;
                            break;
                        case "22":
                            Times_List = T.S22; break;
                        case "23":
                            Update_S23(ref T, ref Tcls);
                            Times_List = T.S23; // Unkown Times
                            break;
                        case "26":
                            Times_Value = T.S26;
                            break;
                        case "27":
                            Times_Value = T.S27;
                            break;
                        case "28":
                            Times_List = T.S28; 
                            break;
                        case "29":
                            Times_List = T.S29; // Earlyexit
                            break;
                        case "31":
                            Times_Value = T.S31;
                            break;
                        case "32":
                            Times_Value = T.S32;
                            break;
                        case "33":
                            Times_Value = T.S33; break;
                    }
                    // Same four-case clipping as on the left, against t_start..t_stop. For window
                    // 0–60, intervals 10–20 and 50–90 add 10 and 10, so RowB becomes 20.
                    if (Times_List != null) {
                        foreach (Times t in Times_List) {
                            if (t.start < t_start && t.stop > t_start && t.stop <= t_stop) {
                                RowB += t.stop - t_start;
                            }
                            if (t.start < t_start && t.stop > t_start && t.stop > t_stop) {
                                RowB += t_stop - t_start;
                            }
                            if (t.start >= t_start && t.stop <= t_stop) {
                                RowB += t.stop - t.start;
                            }
                            if (t.start >= t_start && t.start < t_stop && t.stop > t_stop) {
                                RowB += t_stop - t.start;
                            }
                        }
                    } else {
                        RowB = Times_Value;
                    }
                }

                // Right from system
                if (T_B != "9999") {
                    // As on the left side, only S02 intervals whose code after the prefix equals
                    // T_B are clipped and added.
                    foreach (Times t in T.S02) {
                        if ((t.Code.Substring(1)) == T_B) {
                            if (t.start < t_start && t.stop > t_start && t.stop <= t_stop) {
                                RowB += t.stop - t_start;
                            }
                            if (t.start < t_start && t.stop > t_start && t.stop > t_stop) {
                                RowB += t_stop - t_start;
                            }
                            if (t.start >= t_start && t.stop <= t_stop) {
                                RowB += t.stop - t.start;
                            }
                            if (t.start >= t_start && t.start < t_stop && t.stop > t_stop) {
                                RowB += t_stop - t.start;
                            }
                        }
                    }
                }

                // Right Ack
                if (T_V != "9999") {
                    // Amounts for T_V are summed over all matching ACKTCLS entries.
                    foreach (Ack ack in T.ACKTCLS) {
                        if (ack.Id == T_V) {
                            RowB += ack.amount;
                        }
                    }
                }
                Condition += "Row2: " + RowB.ToString() + " ";

                // Operation
                switch (O) {
                    // Comparisons are on float totals, so equality holds only for an exact match.
                    // For example, RowA 90 and RowB 90 with code "0" set C1; with code "2" C1
                    // stays false.
                    case "0":
                        // Equal
                        if (RowA == RowB) { C1 = true; }
                        break;
                    case "1":
                        // Not Equal
                        if (RowA != RowB) { C1 = true; }
                        break;
                    case "2":
                        // Greater Than
                        if (RowA > RowB) { C1 = true; }
                        break;
                    case "3":
                        // Less Than
                        if (RowA < RowB) { C1 = true; }
                        break;
                    case "4":
                        // Greater Than or Equal
                        if (RowA >= RowB) { C1 = true; }
                        break;
                    case "5":
                        // Less Than or Equal
                        if (RowA <= RowB) { C1 = true; }
                        break;
                }
                // The verdict is appended after the two totals, giving a trace such as "Row1: 90
                // Row2: 60 True ".
                if (C1) { Condition += "True "; } else { Condition += "False "; }
            }

            // Condition2
            if (Cond1["COND"].ToString() != "1")
            {
                // Condition fields                        
                S = Cond2["SOURCE1S"].ToString();
                // The second comparison is evaluated whenever the first one was, even when Cond2's
                // COND of "2" later makes its result irrelevant. A case "23" source here can
                // therefore still run Update_S23.
                B = Cond2["SOURCE1TCLS"].ToString();
                V = Cond2["SOURCE1ACK"].ToString();
                a_start = Convert.ToInt32(Cond2["START1"].ToString());
                a_stop = Convert.ToInt32(Cond2["STOP1"].ToString());

                O = Cond2["OPERATION"].ToString();

                T_S = Cond2["SOURCE2S"].ToString();
                T_B = Cond2["SOURCE2TCLS"].ToString();
                T_V = Cond2["SOURCE2ACK"].ToString();
                t_start = Convert.ToInt32(Cond2["START2"].ToString());
                t_stop = Convert.ToInt32(Cond2["STOP2"].ToString());

                // The row-number-to-ID mapping works as for the first comparison; unmatched values
                // pass through unchanged.
                Rows = Ack.Select("ROWNR = " + V);
                if (Rows.Length > 0) {
                    V = Rows[0]["ID"].ToString();
                }
                Rows = Ack.Select("ROWNR = " + T_V);
                if (Rows.Length > 0) {
                    T_V = Rows[0]["ID"].ToString();
                }

                // Left side
                float RowA = 0;
                // The left side of the second comparison uses the same source codes and clipping
                // as the first. Its total is traced as Row3.
                if (S != "9999") {
                    Times_List = null;
                    Times_Value = 0;
                    switch (S) {
                        case "1":
                            Times_List = T.S01; break;
                        case "2":
                            Times_List = T.S02; break;
                        case "3":
                            Times_List = T.S03; break;
                        case "4":
                            Times_List = T.S04; break;
                        case "5":
                            Times_List = T.S05; break;
                        case "6":
                            Times_List = T.S06; break;
                        case "7":
                            Times_List = T.S07; break;
                        case "8":
                            Times_List = T.S08; break;
                        case "9":
                            Times_List = T.S09; break;
                        case "10":
                            Times_List = T.S10; break;
                        case "11":
                            Times_List = T.S11; break;
                        case "12":
                            Times_List = T.S12; break;
                        case "13":
                            Times_Value = T.S13;
                            break;
                        case "14":
                            Times_Value = T.S14;
                            break;
                        case "15":
                            Times_Value = T.S15;
                            break;
                        case "16":
                            Times_Value = T.S16;
                            break;
                        case "22":
                            Times_List = T.S22; break;
                        case "23":
                            Update_S23(ref T, ref Tcls);
                            Times_List = T.S23; // Unknown Times
                            break;
                        case "26":
                            Times_Value = T.S26;
                            break;
                        case "27":
                            Times_Value = T.S27;
                            break;
                        case "28":
                            Times_List = T.S28; 
                            break;
                        case "29":
                            Times_List = T.S29; // Earlyexit
                            break;
                        case "31":
                            Times_Value = T.S31;
                            break;
                        case "32":
                            Times_Value = T.S32;
                            break;
                        case "33":
                            Times_Value = T.S33; break;
                    }
                    // Clipping to Cond2's own left window; the four cases add overlap exactly as
                    // described for the first comparison.
                    if (Times_List != null) {
                        foreach (Times t in Times_List) {
                            if (t.start < a_start && t.stop > a_start && t.stop <= a_stop) {
                                RowA += t.stop - a_start;
                            }
                            if (t.start < a_start && t.stop > a_start && t.stop > a_stop) {
                                RowA += a_stop - a_start;
                            }
                            if (t.start >= a_start && t.stop <= a_stop) {
                                RowA += t.stop - t.start;
                            }
                            if (t.start >= a_start && t.start < a_stop && t.stop > a_stop) {
                                RowA += a_stop - t.start;
                            }
                        }
                    } else {
                        RowA = Times_Value;
                    }
                }

                // Left from system
                if (B != "9999") {
                    // Cond2's left tcls part scans S02 for codes matching its SOURCE1TCLS.
                    foreach (Times t in T.S02) {
                        if ((t.Code.Substring(1)) == B) {
                            if (t.start < a_start && t.stop > a_start && t.stop <= a_stop) {
                                RowA += t.stop - a_start;
                            }
                            if (t.start < a_start && t.stop > a_start && t.stop > a_stop) {
                                RowA += a_stop - a_start;
                            }
                            if (t.start >= a_start && t.stop <= a_stop) {
                                RowA += t.stop - t.start;
                            }
                            if (t.start >= a_start && t.start < a_stop && t.stop > a_stop) {
                                RowA += a_stop - t.start;
                            }
                        }
                    }
                }

                // Left Ack
                if (V != "9999") {
                    foreach (Ack ack in T.ACKTCLS) {
                        if (ack.Id == V) {
                            RowA += ack.amount;
                        }
                    }
                }
                // Row3 and Row4 label the second comparison's totals, so the trace keeps the two
                // comparisons apart.
                Condition += "Row3: " + RowA.ToString() + " ";

                // Rigth side                
                float RowB = 0;
                // The right side of the second comparison fills a fresh RowB from Cond2's SOURCE2
                // fields and window.
                if (T_S != "9999") {
                    Times_List = null;
                    Times_Value = 0;
                    switch (T_S) {
                        case "1":
                            Times_List = T.S01; break;
                        case "2":
                            Times_List = T.S02; break;
                        case "3":
                            Times_List = T.S03; break;
                        case "4":
                            Times_List = T.S04; break;
                        case "5":
                            Times_List = T.S05; break;
                        case "6":
                            Times_List = T.S06; break;
                        case "7":
                            Times_List = T.S07; break;
                        case "8":
                            Times_List = T.S08; break;
                        case "9":
                            Times_List = T.S09; break;
                        case "10":
                            Times_List = T.S10; break;
                        case "11":
                            Times_List = T.S11; break;
                        case "12":
                            Times_List = T.S12; break;
                        case "13":
                            Times_Value = T.S13;
                            break;
                        case "14":
                            Times_Value = T.S14;
                            break;
                        case "15":
                            Times_Value = T.S15;
                            break;
                        case "16":
                            Times_Value = T.S16;
                            break;
                        case "22":
                            Times_List = T.S22; break;
                        case "23":
                            Update_S23(ref T, ref Tcls);
                            Times_List = T.S23; // Unknown Times
                            break;
                        case "26":
                            Times_Value = T.S26;
                            break;
                        case "27":
                            Times_Value = T.S27;
                            break;
                        case "28":
                            Times_List = T.S28; 
                            break;
                        case "29":
                            Times_List = T.S29; // Earlyexit
                            break;
                        case "31":
                            Times_Value = T.S31;
                            break;
                        case "32":
                            Times_Value = T.S32;
                            break;
                        case "33":
                            Times_Value = T.S33; break;
                    }                    
                    // Same clipping against Cond2's right window.
                    if (Times_List != null) {
                        foreach (Times t in Times_List) {
                            if (t.start < t_start && t.stop > t_start && t.stop <= t_stop) {
                                RowB += t.stop - t_start;
                            }
                            if (t.start < t_start && t.stop > t_start && t.stop > t_stop) {
                                RowB += t_stop - t_start;
                            }
                            if (t.start >= t_start && t.stop <= t_stop) {
                                RowB += t.stop - t.start;
                            }
                            if (t.start >= t_start && t.start < t_stop && t.stop > t_stop) {
                                RowB += t_stop - t.start;
                            }
                        }
                    } else {
                        RowB = Times_Value;
                    }
                }

                // Right from system
                if (T_B != "9999") {
                    // Cond2's right tcls part adds matching S02 intervals clipped to
                    // t_start..t_stop.
                    foreach (Times t in T.S02) {
                        if ((t.Code.Substring(1)) == T_B) {
                            if (t.start < t_start && t.stop > t_start && t.stop <= t_stop) {
                                RowB += t.stop - t_start;
                            }
                            if (t.start < t_start && t.stop > t_start && t.stop > t_stop) {
                                RowB += t_stop - t_start;
                            }
                            if (t.start >= t_start && t.stop <= t_stop) {
                                RowB += t.stop - t.start;
                            }
                            if (t.start >= t_start && t.start < t_stop && t.stop > t_stop) {
                                RowB += t_stop - t.start;
                            }
                        }
                    }
                }

                // Right Ack
                if (T_V != "9999") {
                    foreach (Ack ack in T.ACKTCLS) {
                        if (ack.Id == T_V) {
                            RowB += ack.amount;
                        }
                    }
                }
                // The total is traced as Row4.
                Condition += "Row4: " + RowB.ToString() + " ";

                // Operation
                switch (O) {
                    // C2 is set only by a matching operation. An unknown code leaves it false,
                    // which fails an AND and is neutral in an OR.
                    case "0":
                        // Equal
                        if (RowA == RowB) { C2 = true; }
                        break;
                    case "1":
                        // Not Equal
                        if (RowA != RowB) { C2 = true; }
                        break;
                    case "2":
                        // Greater Than
                        if (RowA > RowB) { C2 = true; }
                        break;
                    case "3":
                        // Less Than
                        if (RowA < RowB) { C2 = true; }
                        break;
                    case "4":
                        // Greater Than or Equal
                        if (RowA >= RowB) { C2 = true; }
                        break;
                    case "5":
                        // Less Than or Equal
                        if (RowA <= RowB) { C2 = true; }
                        break;
                }
                if (C2) { Condition += "True "; } else { Condition += "False "; }
            }

            // Condition 1 and 2
            if (Cond1["COND"].ToString() != "1")
            {
                // Cond2's COND column picks the combination: "2" uses only the first result, "0"
                // needs both, "1" needs either. Any other value leaves Cond false. For example, C1
                // true and C2 false give true for "2" and "1" and false for "0".
                if (Cond2["COND"].ToString() == "2")
                {
                    Cond = C1;
                }
                if (Cond2["COND"].ToString() == "0")
                {
                    if (C1 && C2) { Cond = true; } else { Cond = false; }
                }
                if (Cond2["COND"].ToString() == "1")
                {
                    if (C1 || C2) { Cond = true; } else { Cond = false; }
                }
                // The final verdict closes the Condition trace. With the default-true path this
                // text is never added.
                if (Cond) { Condition += "Condition Fullfilled"; } else { Condition += "Condition Not Fullfilled"; }
            }

            // Everything below runs only when the rule holds. The destination ack takes priority:
            // when it is set, the interval destination is ignored.
            if (Cond == true)
            {
                // Do Exec
                B = Instr["DESTINATIONACK"].ToString();
                // T_DEST holds the destination interval code, compared later with S02 codes
                // without their prefix.
                String T_DEST = Instr["DESTINATIONTCLS"].ToString();
                // The destination ack is given as a row number and mapped to the Ack ID used in
                // T.ACK. An unmatched value stays as given, so "9999" selects the interval branch.
                Rows = Ack.Select("ROWNR = " + B);
                if (Rows.Length > 0) {
                    B = Rows[0]["ID"].ToString();
                }
                // Arit chooses how the two sources combine: arithmetic codes 0–2 in the ack
                // branch, or interval operations 0 and 3–11 in the interval branch.
                String Arit = Instr["ARIT"].ToString();
                int DESTMIN = 0;
                // TryParse leaves 0 when the text is not an integer, so a missing minimum means no
                // amount is held back.
                Int32.TryParse(Instr["DESTMIN"].ToString(), out DESTMIN);
                int DESTMAX = 0;
                Int32.TryParse(Instr["DESTMAX"].ToString(), out DESTMAX);
                // A maximum of 0, or one that does not parse, is replaced by 4320 so that an unset
                // limit does not zero every result.
                if (DESTMAX == 0) { DESTMAX = 4320; }
                int DESTFROMCLK = 0;
                Int32.TryParse(Instr["DESTFROMCLK"].ToString(), out DESTFROMCLK);
                // The window start is a fixed clock value unless DESTFROMSYSTEM names a scalar of
                // T.
                t_start = DESTFROMCLK;
                T_S = Instr["DESTFROMSYSTEM"].ToString();
                // For a recognised system code the start becomes that scalar of T. For an unknown
                // code other than "9999" it stays DESTFROMCLK, and the offset is still added in
                // both cases.
                if (T_S != "9999") {
                    switch (T_S) {
                        case "18":
                            t_start = T.S18;
                            break;
                        case "19":
                            t_start = T.S19; 
                            break;
                        case "20":
                            t_start = T.S20; 
                            break;
                        case "21":
                            t_start = T.S21; 
                            break;
                        case "26":
                            t_start = T.S26;
                            break;
                        case "27":
                            t_start = T.S27;
                            break;
                        case "31":
                            t_start = T.S31;
                            break;
                        case "32":
                            t_start = T.S32;
                            break;
                        case "33":
                            t_start = T.S33; break;
                    }
                    // The offset shifts the system-derived start, for example S18 = 480 with
                    // offset -30 gives a window start of 450. A non-numeric offset counts as 0.
                    int from_offset = 0;
                    Int32.TryParse(Instr["DESTFROMOFFSET"].ToString(), out from_offset);
                    t_start = t_start + from_offset;
                }
                int DESTTOCLK = 0;
                Int32.TryParse(Instr["DESTTOCLK"].ToString(), out DESTTOCLK);
                // The window end is resolved the same way from DESTTOCLK, DESTTOSYSTEM and
                // DESTTOOFFSET.
                t_stop = DESTTOCLK;
                T_S = Instr["DESTTOSYSTEM"].ToString();
                if (T_S != "9999") {
                    switch (T_S) {
                        case "18":
                            t_stop = T.S18;
                            break;
                        case "19":
                            t_stop = T.S19; 
                            break;
                        case "20":
                            t_stop = T.S20; 
                            break;
                        case "21":
                            t_stop = T.S21; 
                            break;
                        case "26":
                            t_stop = T.S26;
                            break;
                        case "27":
                            t_stop = T.S27;
                            break;
                        case "31":
                            t_stop = T.S31;
                            break;
                        case "32":
                            t_stop = T.S32;
                            break;
                        case "33":
                            t_stop = T.S33; break;
                    }
                    int to_offset = 0;
                    Int32.TryParse(Instr["DESTTOOFFSET"].ToString(), out to_offset);
                    t_stop = t_stop + to_offset;
                }

                // Ack branch: two source amounts are computed inside the destination window,
                // combined, limited by DESTMIN and DESTMAX, and stored as the single T.ACK entry
                // for id B.
                if (B != "9999")
                {
                    float CountA = 0;
                    float CountB = 0;
                    float Res = 0;

                    S = Instr["SOURCE1SYSTEM"].ToString();
                    String Src_B = Instr["SOURCE1TCLS"].ToString();
                    V = Instr["SOURCE1ACK"].ToString();

                    O = Instr["SOURCE1OP"].ToString();
                    int Oper1 = 1;
                    // An operand that does not parse becomes 1, which leaves the amount unchanged
                    // under multiplication or division.
                    if (!Int32.TryParse(Instr["SOURCE1OPERAND"].ToString(), out Oper1)) Oper1 = 1;

                    Rows = Ack.Select("ROWNR = " + V);
                    if (Rows.Length > 0) {
                        V = Rows[0]["ID"].ToString();
                    }
                    // Source 1 adds every enabled part: the amount for ack V, the lengths of
                    // intervals GetTcls returns for code Src_B in the window, and both the
                    // intervals and the amount the system source S yields.
                    if (V != "9999") { 
                        CountA += GetAck(T, V);
                    }
                    if (Src_B != "9999") { 
                        ArrayList Res1 = GetTcls(T, Src_B, t_start, t_stop);
                        foreach (Times t in Res1) {
                            CountA += t.stop - t.start;
                        }
                    }
                    if (S != "9999") {
                        ArrayList Res1 = GetSystemTcls(T, S, t_start, t_stop, ref Tcls);
                        foreach (Times t in Res1) {
                            CountA += t.stop - t.start;
                        }
                        CountA += GetSystemAck(T, S);
                    }
                    // Operator codes on the source amount: 0 multiply, 1 divide, 2 add, 3
                    // subtract, 4 whole quotient, 5 remainder. Division and both integer forms
                    // give 0 for a zero operand instead of dividing by zero; an unknown code
                    // leaves the amount as is.
                    switch(O){
                        case "0":
                            CountA = CountA * Oper1; // Multiplication
                            break;
                        case "1":  // Division
                            if (Oper1 != 0) {                                
                                CountA = CountA / Oper1; 
                            } else {
                                CountA = 0;
                            }
                            break;
                        case "2":
                            CountA = CountA + Oper1; // Addition
                            break;
                        case "3":
                            CountA = CountA - Oper1; // Substraction
                            break;
                        case "4":
                            // The quotient is counted by repeated subtraction. For CountA 130 and
                            // Oper1 60: 130 becomes 70 (count 1), then 10 (count 2), and the loop
                            // stops because 10 < 60, so CountA becomes 2.
                            if (Oper1 == 0) {
                                CountA = 0;
                            } else {
                                float Dbl_Cnt = CountA;
                                int Dbl_Res = 0;
                                while (Dbl_Cnt >= Oper1) {
                                    Dbl_Res++;
                                    Dbl_Cnt -= Oper1;                                    
                                }
                                CountA = Dbl_Res; // Quotient
                            }
                            break;
                        case "5":
                            if (Oper1 == 0) {
                                CountA = 0;
                            } else {
                                float Dbl_Cnt = CountA;
                                int Dbl_Res = 0;
                                while (Dbl_Cnt >= Oper1) {
                                    Dbl_Res++;
                                    Dbl_Cnt -= Oper1;
                                }
                                // With the same inputs the remainder branch ends with Dbl_Cnt 10,
                                // so CountA becomes 10.
                                CountA = Dbl_Cnt; // Rest
                            }
                            break;
                     }

                    T_S = Instr["SOURCE2SYSTEM"].ToString();
                    T_B = Instr["SOURCE2TCLS"].ToString();
                    T_V = Instr["SOURCE2ACK"].ToString();
                    // T_DEST is reused here to hold the second source's operator code. This branch
                    // always returns, so the interval destination it held is not read again.
                    T_DEST = Instr["SOURCE2OP"].ToString();
                    int Oper2 = 1;
                    if (!Int32.TryParse(Instr["SOURCE2OPERAND"].ToString(), out Oper2)) Oper2 = 1;

                    Rows = Ack.Select("ROWNR = " + T_V);
                    if (Rows.Length > 0) {
                        T_V = Rows[0]["ID"].ToString();
                    }
                    // Source 2 is gathered the same way as source 1 within the destination window,
                    // into CountB.
                    if (T_V != "9999")
                    {
                        CountB += GetAck(T, T_V);
                    }
                    if (T_B != "9999")
                    {
                        ArrayList Res2 = GetTcls(T, T_B, t_start, t_stop);
                        foreach (Times t in Res2)
                        {
                            CountB += t.stop - t.start;
                        }
                    }
                    if (T_S != "9999")
                    {
                        ArrayList Res2 = GetSystemTcls(T, T_S, t_start, t_stop, ref Tcls);
                        foreach (Times t in Res2)
                        {
                            CountB += t.stop - t.start;
                        }
                        CountB += GetSystemAck(T, T_S);
                    }
                    // The same six operator codes apply to the second source with its own operand.
                    switch (T_DEST)
                    {
                        case "0":
                            CountB = CountB * Oper2; // Multiplication
                            break;
                        case "1":  // Division
                            if (Oper2 != 0) {
                                CountB = CountB / Oper2; 
                            } else {
                                CountB = 0;
                            }
                            break;
                        case "2":
                            CountB = CountB + Oper2; // Addition
                            break;
                        case "3":
                            CountB = CountB - Oper2; // Substraction
                            break;
                        case "4":
                            if (Oper2 == 0) {
                                CountB = 0;
                            } else {
                                float Dbl_Cnt = CountB;
                                int Dbl_Res = 0;
                                while (Dbl_Cnt >= Oper2) {
                                    Dbl_Res++;
                                    Dbl_Cnt -= Oper2; 
                                }
                                CountB = Dbl_Res; // Quotient
                            }
                            break;
                        case "5":
                            if (Oper2 == 0) {
                                CountB = 0;
                            } else {                                
                                float Dbl_Cnt = CountB;
                                int Dbl_Res = 0;
                                while (Dbl_Cnt >= Oper2) {
                                    Dbl_Res++;
                                    Dbl_Cnt -= Oper2;
                                }
                                CountB = Dbl_Cnt; // Rest
                            }
                            break;
                    }
                    // Code 0 uses source 1 alone, 1 adds the sources, 2 subtracts source 2. Any
                    // other code leaves Res at 0, which removes the destination entry below and
                    // adds nothing.
                    switch (Arit)
                    {
                        case "0":
                            Res = CountA;
                            break;
                        case "1":
                            Res = CountA + CountB;
                            break;
                        case "2":
                            Res = CountA - CountB;
                            break;
                    }
                    // DESTMIN is taken off first and DESTMAX caps the rest. For Res 500, DESTMIN
                    // 60 and DESTMAX 300: 500 becomes 440, then 300. A Res below DESTMIN drops to
                    // 0.
                    if (DESTMIN > Res) { Res = 0; } else { Res = Res - DESTMIN; }
                    if (DESTMAX < Res) { Res = DESTMAX; }

                    // Every existing entry for B is removed, walking backwards so that RemoveAt
                    // does not shift entries not yet checked. The instruction therefore replaces
                    // the amount rather than adding to it.
                    for (int i = T.ACK.Count - 1; i >= 0; i--)
                    {
                        Ack a = (Ack)T.ACK[i];
                        if (a.Id == B)
                        {
                            T.ACK.RemoveAt(i);
                        }
                    }
                    // Only a positive result is stored; a result of 0 or less leaves no entry for
                    // B, and Instruction keeps the empty text set at the start.
                    if (Res > 0)
                    {
                        Ack a = new Ack();
                        a.Id = B;
                        a.amount = Res;
                        T.ACK.Add(a);
                        Instruction = "A" + a.Id + " = " + a.amount.ToString();
                    }
                    // Adjust Tcls
                    T.ACKTCLS = new ArrayList();
                    // ACKTCLS is rebuilt from scratch. For each S02 interval, the Ack rows whose
                    // TCLS_ID equals the interval's code number supply an id, and the amount is
                    // the interval length times that row's MULTIPEL.
                    foreach (Times t in T.S02) {
                        Ack a = new Ack();
                        float cnt = t.stop - t.start;
                        String Tclsnr = t.Code.Substring(1);
                        DataRow[] Rows1 = Ack.Select("TCLS_ID = " + Tclsnr);
                        foreach (DataRow row in Rows1)
                        {
                            float Res1 = 1;
                            // A MULTIPEL that does not parse as a float counts as 1, so the amount
                            // equals the interval length.
                            if (!float.TryParse(row["MULTIPEL"].ToString(), out Res1)) Res1 = 1;
                            a.amount = cnt * Res1;
                            a.Id = row["ID"].ToString();
                            T.ACKTCLS.Add(a);
                        }
                    }
                    // The directly stored amounts in T.ACK are appended after the interval-derived
                    // ones, so conditions that read ACKTCLS see both kinds.
                    foreach (Ack a in T.ACK) {
                        T.ACKTCLS.Add(a);
                    }
                    // SortAck runs on the rebuilt list, and its returned record is what this
                    // branch returns.
                    T = SortAck(T);
                    return T;
                } else if (T_DEST != "9999") {
                    ArrayList tcls_1 = new ArrayList();

                    S = Instr["SOURCE1SYSTEM"].ToString();
                    B = Instr["SOURCE1TCLS"].ToString();
                    // Source 1 intervals come from a code via GetTcls, or from a system source via
                    // GetSystemTcls. If both are set, the system result replaces the code result
                    // because it is assigned last.
                    if (B != "9999") {
                        tcls_1 = GetTcls(T, B, t_start, t_stop);
                    }
                    if (S != "9999") {
                        tcls_1 = GetSystemTcls(T, S, t_start, t_stop, ref Tcls);
                    }
                    ArrayList tcls_2 = new ArrayList();

                    T_S = Instr["SOURCE2SYSTEM"].ToString();
                    T_B = Instr["SOURCE2TCLS"].ToString();
                    // Source 2 is chosen the same way, with the system source overriding the code
                    // when both are given.
                    if (T_B != "9999") {
                        tcls_2 = GetTcls(T, T_B, t_start, t_stop);
                    }
                    if (T_S != "9999") {
                        tcls_2 = GetSystemTcls(T, T_S, t_start, t_stop, ref Tcls);
                    }

                    // The intervals are copied into s_times values, which the combining helpers
                    // and the trimming steps work on. Only start and stop are kept; codes and
                    // other fields are dropped.
                    ArrayList X_tcls_1 = new ArrayList();
                    ArrayList X_tcls_2 = new ArrayList();
                    ArrayList X_tcls_3 = new ArrayList();

                    foreach(Times t in tcls_1) {
                        s_times s_t;
                        s_t.start = t.start;
                        s_t.stop = t.stop;
                        X_tcls_1.Add(s_t);
                    }
                    foreach (Times t in tcls_2) {
                         s_times s_t;
                        s_t.start = t.start;
                        s_t.stop = t.stop;
                        X_tcls_2.Add(s_t);
                    }

                    // Do_More stays true for the set operations. The balance cases clear it
                    // because they update T themselves and skip the trim-and-write steps.
                    bool Do_More = true;
                    switch (Arit) {
                        case "0": // Source 1
                            // For code 0 the result is the same list object as source 1. Later
                            // edits change X_tcls_1 too, which nothing reads again.
                            X_tcls_3 = X_tcls_1;
                            break;
                        case "3": // OR
                            X_tcls_3 = or_Times(X_tcls_1, X_tcls_2, t_start, t_stop);
                            break;
                        case "4": // OR NOT
                            X_tcls_3 = or_Times(X_tcls_1, X_tcls_2, t_start, t_stop);
                            // The NOT variants pass the combined set and the window to Invert, so
                            // the result is built within t_start..t_stop.
                            X_tcls_3 = Invert(X_tcls_3, t_start, t_stop);
                            break;
                        case "5": // AND
                            X_tcls_3 = and_Times(X_tcls_1, X_tcls_2, t_start, t_stop);
                            break;
                        case "6": // AND NOT
                            X_tcls_3 = and_Times(X_tcls_1, X_tcls_2, t_start, t_stop);
                            X_tcls_3 = Invert(X_tcls_3, t_start, t_stop);
                            break;
                        case "7": // XOR
                            X_tcls_3 = xor_Times(X_tcls_1, X_tcls_2, t_start, t_stop);
                            break;
                        case "8": // XOR NOT
                            X_tcls_3 = xor_Times(X_tcls_1, X_tcls_2, t_start, t_stop);
                            X_tcls_3 = Invert(X_tcls_3, t_start, t_stop);
                            break;
                        case "9":
                            // Here B holds source 1's interval code and T_DEST the destination
                            // code; BalanceStart receives both and returns the updated record.
                            T = BalanceStart(T, B, T_DEST);
                            Do_More = false;

                            // Instead of the written set, the trace lists the source and
                            // destination intervals as they stand in S02 after the balance step.
                            Instruction = "Source T" + B + " :";
                            foreach (Times t in T.S02) {
                                if (t.Code.Substring(1) == B)
                                {                                    
                                    Instruction += (t.start + " - " + t.stop + " ");
                                }
                            }
                            Instruction += "Dest T" + T_DEST + " :";
                            foreach (Times t in T.S02) {
                                if (t.Code.Substring(1) == T_DEST)
                                {
                                    Instruction += (t.start + " - " + t.stop + " ");
                                }
                            }
                            break;
                        case "10":
                            // BalanceEnd is the end-side counterpart call, with the same arguments
                            // and the same trace.
                            T = BalanceEnd(T, B, T_DEST);
                            Do_More = false;

                            Instruction = "Source T" + B + " :";
                            foreach (Times t in T.S02) {
                                if (t.Code.Substring(1) == B)
                                {
                                    Instruction += (t.start + " - " + t.stop + " ");
                                }
                            }
                            Instruction += "Dest T" + T_DEST + " :";
                            foreach (Times t in T.S02) {
                                if (t.Code.Substring(1) == T_DEST)
                                {
                                    Instruction += (t.start + " - " + t.stop + " ");
                                }
                            }
                            break;
                        case "11":
                            // Code 11 passes both sets and the window to RemSource2 and uses its
                            // result as the new set. An Arit outside the listed codes leaves
                            // X_tcls_3 empty, so the destination's intervals are removed and none
                            // written.
                            X_tcls_3 = RemSource2(X_tcls_1, X_tcls_2, t_start, t_stop);
                            break;
                    }
                    if (Do_More)
                    {
                        // Adjust times to limitations
                        for (int i = 0; i < X_tcls_3.Count; i++)
                        {
                            // DESTMIN is consumed from the intervals in list order, shortening
                            // each from its start. For intervals 100–130 and 200–260 with DESTMIN
                            // 40: the first shrinks to 130–130 and DESTMIN becomes 10; the second
                            // becomes 210–260 and DESTMIN becomes 0.
                            s_times t = (s_times)X_tcls_3[i];
                            if (DESTMIN >= (t.stop - t.start))
                            {
                                DESTMIN = DESTMIN - (t.stop - t.start);
                                t.start = t.stop;
                                // s_times is a value type, so the edited copy has to be stored
                                // back into the list or the change would be lost.
                                X_tcls_3[i] = t;
                            }
                            // This test runs after the one above. When the first test used up
                            // exactly the interval, DESTMIN and the length are both 0, so this one
                            // does nothing. Once DESTMIN is 0, later intervals pass through
                            // unchanged.
                            if (DESTMIN < (t.stop - t.start))
                            {
                                t.start = t.start + DESTMIN;
                                DESTMIN = 0;
                                X_tcls_3[i] = t;
                            }
                        }
                        // Zero-length intervals left by the trimming are removed, walking
                        // backwards so indexes stay valid.
                        for (int i = X_tcls_3.Count - 1; i >= 0; i--)
                        {
                            s_times t = (s_times)X_tcls_3[i];
                            if (t.start == t.stop)
                            {
                                X_tcls_3.RemoveAt(i);
                            }
                        }
                        // MyCnt keeps the running total. An interval that would push it past
                        // DESTMAX loses the excess from its start, keeping its later part. With
                        // DESTMAX 50, intervals 210–260 (50) and 300–340 (40): the first fits, and
                        // the second needs dif 40, so it becomes 340–340.
                        int MyCnt = 0;
                        for(int i = 0; i < X_tcls_3.Count; i++) 
                        {
                            s_times t = (s_times)X_tcls_3[i];
                            if (MyCnt + (t.stop - t.start) > DESTMAX)
                            {
                                // After a partial cut MyCnt equals DESTMAX exactly, so every later
                                // interval is cut down to zero length.
                                int dif = MyCnt + (t.stop - t.start) - DESTMAX;
                                if (dif > (t.stop - t.start))
                                {
                                    t.start = t.stop;
                                    X_tcls_3[i] = t;
                                } else {
                                    t.start = t.start + dif;
                                    MyCnt += (t.stop - t.start);
                                    X_tcls_3[i] = t;
                                }
                            } else {
                                MyCnt += (t.stop - t.start);
                            }
                        }                        
                        // The intervals emptied by the cap are dropped the same way.
                        for (int i = X_tcls_3.Count - 1; i >= 0; i--)
                        {
                            s_times t = (s_times)X_tcls_3[i];
                            if (t.start == t.stop)
                            {
                                X_tcls_3.RemoveAt(i);
                            }
                        }
                        // Remove Old Tcls
                        for (int i = T.S02.Count - 1; i >= 0; i--)
                        {
                            // Every existing interval with the destination code is removed before
                            // the new set is added, so the instruction replaces that code's
                            // intervals in S02.
                            Times t = (Times)T.S02[i];
                            if ((t.Code.Substring(1)) == T_DEST)
                            {
                                T.S02.RemoveAt(i);
                            }
                        }
                        // Write T
                        Instruction = "T" + T_DEST + " = ";
                        // The trace lists the final intervals, for example "T7 = 130 - 160 210 -
                        // 260 ".
                        foreach (s_times t in X_tcls_3)
                        {
                            Instruction += (t.start + " - " + t.stop + " ");
                        }

                        foreach (s_times t in X_tcls_3)
                        {
                            Times new_t = new Times();

                            // The code is written with the "T" prefix so that the Substring(1)
                            // comparisons elsewhere find these intervals by number.
                            new_t.Code = "T" + T_DEST;
                            new_t.start = t.start;
                            new_t.stop = t.stop;
                            
                            // Abs is set to true on every written interval.
                            new_t.Abs = true;
                            // Only intervals of positive length are added, which also keeps out
                            // any whose start ended past their stop.
                            if(new_t.start < new_t.stop) {
                                T.S02.Add(new_t);	
                            }
                        }
                    }

                    // Adjust Start & Stop
                    T = SortTCLS(T, Tcls);
                    // Adjust S14 & S15
                    T.S14 = T.S16;
                    // S14 and S15 are recomputed from scratch after any interval change, including
                    // the balance cases. S15 adds up the lengths of intervals whose Tcls row has
                    // PARTOFWORKEDTIME "1", and S14 is S16 minus that, floored at 0. For example,
                    // S16 480 with counted intervals of 60 and 30 gives S15 90 and S14 390.
                    T.S15 = 0;
                    foreach (Times t in T.S02)
                    {
                        String Tclsnr = t.Code.Substring(1);
                        DataRow[] Rows2 = Tcls.Select("ID = " + Tclsnr);
                        if (Rows2.Length > 0) {
                            // Intervals whose code has no Tcls row, or a flag other than "1",
                            // leave both totals unchanged.
                            if (Rows2[0]["PARTOFWORKEDTIME"].ToString() == "1")
                            {
                                T.S15 = T.S15 + (t.stop - t.start);
                                T.S14 = T.S16 - T.S15;
                                if (T.S14 < 0) { T.S14 = 0; }
                            }
                        }
                    }
                    // Adjust Tcls
                    T.ACKTCLS = new ArrayList();
                    // ACKTCLS is rebuilt from the changed S02 in the same way as in the ack
                    // branch: interval length times each matching row's MULTIPEL.
                    foreach (Times t in T.S02)
                    {
                        Ack a= new Ack();
                        float cnt = t.stop - t.start;
                        String Tclsnr = t.Code.Substring(1);
                        DataRow[] Rows1 = Ack.Select("TCLS_ID = " + Tclsnr);
                        foreach (DataRow row in Rows1)
                        {
                            float Res1 = 1;
                            if (!float.TryParse(row["MULTIPEL"].ToString(), out Res1)) Res1 = 1;
                            a.amount = cnt * Res1;
                            a.Id = row["ID"].ToString();
                            T.ACKTCLS.Add(a);
                        }
                    }
                    // Stored amounts from T.ACK are appended unchanged.
                    foreach (Ack a in T.ACK)
                    {
                        T.ACKTCLS.Add(a);
                    }                    
                    // SortAck runs before S03 is rebuilt, and the reassigned T is the one S03 is
                    // filled on.
                    T = SortAck(T);
                    // S03 is rebuilt as all of S01 followed by all of S02. It holds the same Times
                    // objects, so conditions with source code 3 see the new intervals.
                    T.S03 = new ArrayList();
                    // Adjust S03
                    foreach (Times t in T.S01)
                    {
                        T.S03.Add(t);
                    }
                    foreach (Times t in T.S02)
                    {
                        T.S03.Add(t);
                    }
                    // This branch returns the updated record.
                    return T;
                }
            }
            // Reached when the rule fails, or when the ack destination and the interval
            // destination are both "9999".
            return T;
        }
    }
}
