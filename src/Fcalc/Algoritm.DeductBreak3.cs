/*
 * Takes one scheduled break out of a day's time band. It measures how much of the break window was
 * punched out and compares that with the break's normal, minimum and maximum lengths. It sets
 * break exception flags on the day definition and cuts any missing break time out of worked time
 * inside the window. Sch holds the day definition at index 0 and the break at brknr+2; the break's
 * result lists are rebuilt, filled and written back with the day definition. The band is edited as
 * DataTable rows, taking time from 'T' absolute, then 'T' non-absolute, then 'S' non-absolute
 * rows, latest first. Paid break time is returned as 'S0' rows, and the table becomes the sorted
 * band that is returned.
 */
using System;
using System.Collections;
using System.Data;

namespace Fcalc
{
		internal partial class Algoritm
	{
		/// <summary>
		/// Returns a new band built from the working table; an inactive break returns the input
		/// band as it is. Each TimeBand entry is a Times whose Code has a type letter first and a
		/// number after it, plus start, stop and an Abs flag. Sch[0] must be a Daydef, and
		/// Sch[brknr+2] must be a Break.
		/// </summary>
		private ArrayList DeductBreak3(ArrayList TimeBand,ArrayList Sch, int brknr)
		{
			// Set when punched-out time fills the whole window. It then blocks both the paid-break
			// give-back and the flex-minus step near the end.
			bool EntireBreakdeducted = false;
			// Breaks sit two places after the day definition, so brknr 0 reads Sch[2].
			Break CurBreak = (Break)Sch[brknr+2];
			// Every result list is replaced before the Active check, so no result from an earlier
			// call survives, even for an inactive break.
			CurBreak.Breakdeducted = new ArrayList();
			CurBreak.Programdeductedbreak = new ArrayList();
			CurBreak.Punchedbreak = new ArrayList();
			CurBreak.Breakpaid = new ArrayList();
			CurBreak.ValidPunchedBreaktime = new ArrayList();
			CurBreak.FlexPlus = new ArrayList();
			CurBreak.FlexMinus = new ArrayList();
			// Written back before the early return so the emptied lists reach Sch.
			Sch[brknr+2] = CurBreak;

			if (CurBreak.Active == false)
			{
				return TimeBand;
			}
			Daydef DayDef = (Daydef)Sch[0];
			bool Flexible;
			// FlexBr turns on the flexible rules: short and long reductions, and the
			// DeductfromTimeBand path for a break that was never punched.
			Flexible = DayDef.FlexBr;

			// The window the break may lie in; every cut made below falls between MyMin and MyMax.
			int MyMin = CurBreak.Breakmaystart;
			int MyMax = CurBreak.Breakmayend;
			s_times oneTime;
			oneTime.start = MyMin;
			oneTime.stop = MyMax;
			// One-interval list holding the window; it is the second operand of both xor_Times and
			// and_Times.
			ArrayList dedBreak = new ArrayList();
			dedBreak.Add(oneTime);

			ArrayList MyTimeBand = new ArrayList();
			for (int i = 0; i < TimeBand.Count; i++)
			{
				// Only start and stop are copied, because the set operations work on plain s_times
				// pairs.
				Times thisTime = (Times)TimeBand[i];
				// Important to keep absolute times here so that we can search for punched in an absolute time fram
				s_times MytmpTime;
				MytmpTime.start = thisTime.start;
				MytmpTime.stop = thisTime.stop;
				MyTimeBand.Add(MytmpTime);
			}
			// Preparation done, we need to find the part of the timeband where 
			// the employee is punched out
			MyTimeBand = xor_Times(MyTimeBand,dedBreak,MyMin,MyMax);
			CurBreak.Punchedbreak = new ArrayList();
			foreach(s_times TMT in MyTimeBand)
			{
				// Each interval left by xor_Times becomes a non-absolute 'P0' piece of punched
				// break.
				Times tmpTime = new Times();
				tmpTime.start = TMT.start;
				tmpTime.stop = TMT.stop;
				tmpTime.Code = "P0";
				tmpTime.Abs = false;
				CurBreak.Punchedbreak.Add(tmpTime);
			}
			// Starts as punched-out time in the window. Deducted and flex-plus time is added to it
			// later, so it ends up measuring how much break counts as taken.
			int PunchedLength = 0;
			foreach(Times ctmpt in CurBreak.Punchedbreak)
			{
				PunchedLength = PunchedLength + (ctmpt.stop-ctmpt.start);
			}
			// Equality means nothing worked remains in the window. For example, window 720–750
			// with no punch-in inside it gives 30 == 30.
			if (PunchedLength == oneTime.stop - oneTime.start)
			{
				EntireBreakdeducted = true;
			}
			// Before actually deducting the break, we must ensure that
			// the punched break is sorted wit the earliest first
			for (int i = 0; i < CurBreak.Punchedbreak.Count; i++)
			{
				// Exchange sort. Whenever a later piece starts earlier, it swaps into slot i and
				// becomes the new value to compare, so slot i ends holding the earliest remaining
				// start.
				Times cTime = (Times)CurBreak.Punchedbreak[i];
				for (int j = i + 1; j < CurBreak.Punchedbreak.Count; j++)
				{
					Times cTime2 = (Times)CurBreak.Punchedbreak[j];
				
					if (cTime2.start  < cTime.start)
					{
						CurBreak.Punchedbreak[j] = cTime;
						CurBreak.Punchedbreak[i] = cTime2;
						cTime = cTime2;
					}
				}
			}

			// Now create a break taken based on validBreaklength
			int ValidLength = CurBreak.Length;
			// Fills ValidPunchedBreaktime with the earliest punched time up to CurBreak.Length.
			// For example, Length 30 with pieces 600–620 and 640–660 keeps the first whole (10
			// left) and cuts the second to 640–650.
			for (int i = 0; i < CurBreak.Punchedbreak.Count; i++)
			{
				Times cTime = (Times)CurBreak.Punchedbreak[i];
				if (ValidLength >= cTime.stop - cTime.start)
				{
					CurBreak.ValidPunchedBreaktime.Add(cTime);
					ValidLength = ValidLength - (cTime.stop-cTime.start);
				}
				else
				{
					// Cuts the piece to the allowance that is left. Once that is zero the piece is
					// empty and is skipped.
					cTime.stop = cTime.start + ValidLength;
					if (cTime.stop > cTime.start)
					{
						CurBreak.ValidPunchedBreaktime.Add(cTime);
					}
					ValidLength = ValidLength - (cTime.stop-cTime.start);
				}
			}

			// The target break length. It may be replaced by the unpunched-break length and is
			// clamped to the window below.
			int BreakLength = CurBreak.Length;

			int UnpunchedLength = 0;
			MyTimeBand = new ArrayList();
			for (int i = 0; i < TimeBand.Count; i++)
			{
				// This second copy of the band is filtered, unlike the first one used for
				// xor_Times.
				Times thisTime = (Times)TimeBand[i];
				s_times MytmpTime;
				MytmpTime.start = thisTime.start;
				MytmpTime.stop = thisTime.stop;
				// Only non-absolute entries and the 'S0' code count as presence when checking
				// whether the employee stayed in through the window.
				if (thisTime.Abs == false || thisTime.Code == "S0")
				{
					MyTimeBand.Add(MytmpTime);
				}
			}
			// Intersection with the window, so Present sums the time spent present inside it.
			MyTimeBand = and_Times(MyTimeBand,dedBreak,MyMin,MyMax);
			int Present = 0;
			foreach(s_times TMT in MyTimeBand)
			{
				Present = Present + (TMT.stop-TMT.start);
			}
			// Present equal to the window length means no break was punched at all.
			if (Present == MyMax - MyMin)
			{
				if (CurBreak.puncbreak == true)
				{
					// We must respect they have not taken any break
					DayDef.Brexc = DayDef.Brexc | UnpunchedBreak;
				}
				// A configured unpunched-break length replaces the target length on non-flexible
				// days.
				if (CurBreak.Length_unpunched_break_active == true)
				{
					if (Flexible == false)
					{
						BreakLength = CurBreak.Length_unpunched_break;
					}
					else
					{
						// need to deduct flex pluss first and then calculate the missing break.
						
						UnpunchedLength = CurBreak.Length_unpunched_break;	
						// DeductfromTimeBand is called with modes 0, 1 and 2 in turn, each given
						// what is still missing, and each return value is subtracted. TimeBand and
						// CurBreak go by ref, so it may change both. PunchedLength then becomes
						// the total those three calls deducted.
						UnpunchedLength = UnpunchedLength - DeductfromTimeBand(UnpunchedLength,ref TimeBand,ref CurBreak,0);
						UnpunchedLength = UnpunchedLength - DeductfromTimeBand(UnpunchedLength,ref TimeBand,ref CurBreak,1);
						UnpunchedLength = UnpunchedLength - DeductfromTimeBand(UnpunchedLength,ref TimeBand,ref CurBreak,2);
						// Here we have calculated the minus flex that we have
						PunchedLength = CurBreak.Length_unpunched_break - UnpunchedLength;
					}
				}
			}

			// A negative target becomes 0, and one longer than the window is cut to MyMax-MyMin.
			// The minimum, maximum and cut sizes below rely on this range.
			if (BreakLength < 0) {BreakLength = 0;}
			if (BreakLength > MyMax-MyMin) {BreakLength = MyMax-MyMin;}
			
			int Breakpaid = 0;
			// For a paid break the whole clamped target is later returned to the band as 'S0'
			// time.
			if (CurBreak.paidbreak == true)
			{
				Breakpaid = BreakLength;
			}

			// LBreakLength is the shortest acceptable break. With Length_min active it is
			// min(Length_min, BreakLength), kept at 0 or above; otherwise it equals BreakLength.
			int LBreakLength = BreakLength;
			if (CurBreak.Length_min_active == true)
			{
				if (CurBreak.Length_min < LBreakLength)
				{
					LBreakLength = CurBreak.Length_min;
				}
				// Keeps the minimum non-negative when Length_min is below zero.
				if (LBreakLength < 0)
				{
					LBreakLength = 0;
				}
			
				if (LBreakLength > BreakLength)
				{
					LBreakLength = BreakLength;
				}
			}
			// HBreakLength is the longest acceptable break. With Length_max active it is
			// max(Length_max, BreakLength), capped at the window; otherwise it equals BreakLength.
			int HBreakLength = BreakLength;
			if (CurBreak.Length_max_active == true)
			{
				if (CurBreak.Length_max > HBreakLength)
				{
					HBreakLength = CurBreak.Length_max;
				}
				if (HBreakLength > MyMax-MyMin)
				{
					HBreakLength = MyMax-MyMin;
				}
				// BreakLength already fits the window, so this keeps the maximum at or above the
				// target.
				if (HBreakLength < BreakLength)
				{
					HBreakLength = BreakLength;
				}
			}
			// The flags are OR-ed into Brexc, which keeps any flags already set by other breaks of
			// the day.
			if (PunchedLength < LBreakLength)
			{
				DayDef.Brexc = DayDef.Brexc | Shortbreak;
			}
			if (PunchedLength > HBreakLength)
			{
				DayDef.Brexc = DayDef.Brexc | Longbreak;
			}

			int ShortReduction = 0;
			int LongReduction = 0;
			// On flexible days the gap from BreakLength becomes a reduction. A short break gives
			// ShortReduction up to BreakLength-LBreakLength, and a long one gives LongReduction up
			// to HBreakLength-BreakLength. For example, with BreakLength 30, minimum 20 and
			// maximum 45, punching 10 gives ShortReduction 10, and punching 60 gives LongReduction
			// 15.
			if (Flexible == true)
			{
                if (PunchedLength < BreakLength)
                {
                    ShortReduction = BreakLength - PunchedLength;
                }
                if (ShortReduction > BreakLength - LBreakLength)
                {
                    ShortReduction = BreakLength - LBreakLength;
                }
                // A paid break never gets a ShortReduction, so the flex-plus step is skipped for
                // it.
                if (Breakpaid > 0)
                {
                    ShortReduction = 0;
                }
                if (PunchedLength > BreakLength)
                {
                    LongReduction = PunchedLength - BreakLength;
                }
                if (LongReduction > HBreakLength - BreakLength)
                {
                    LongReduction = HBreakLength - BreakLength;
                }
			}

			// Working copy of the band. Names such as "FROM" and "TYPE" reach these columns
			// because DataTable looks up column names without regard to case.
			DataTable Flex = new DataTable();
			Flex.Columns.Add("From" ,typeof(Int32));
			Flex.Columns.Add("To",typeof(Int32));				
			Flex.Columns.Add("Type",typeof(string));
			Flex.Columns.Add("ABS",typeof(bool));
			Flex.Columns.Add("NR",typeof(int));
			foreach(Times TB in TimeBand)
			{
				DataRow R1;
				R1=Flex.NewRow();
				R1["FROM"]=TB.start;
				R1["TO"]=TB.stop;
				// TYPE holds the code's first character and NR the rest. NR is an int column, so
				// the tail of the code has to be numeric.
				R1["TYPE"]=TB.Code.Substring(0,1);
				R1["ABS"]=TB.Abs;
				R1["NR"]=TB.Code.Substring(1);
				Flex.Rows.Add(R1);
			}

			/* Here we need to deduct time from 
			 *	Lunch break, 
			 *	Flexible times and construct a breaktime(or several breaks) for 
			 *	punched break if breaktime not is valid
			 * Add the flexpluss and breakpaid afterwards
			 */
            if (PunchedLength < LBreakLength)
            {
                // The shortfall under the minimum length is cut out of worked time first. For
                // example, minimum 20 with 5 punched gives 15.
                int LInkrement = LBreakLength - PunchedLength;
                DataRow[] FoundRows;
                // The source order is fixed: 'T' absolute rows, then 'T' non-absolute, then 'S'
                // non-absolute, each latest first. Time is therefore removed from the end of the
                // window backward.
                FoundRows = Flex.Select("TYPE = 'T' and ABS = TRUE", "FROM DESC");
                foreach (DataRow MyR in FoundRows)
                {
                    // Select returns a snapshot array, so rows added inside this loop are never
                    // visited. The loop stops once the shortfall is covered.
                    if (LInkrement <= 0) { break; }
                    int I = Flex.Rows.IndexOf(MyR);
                    int RFROM = System.Convert.ToInt32(MyR["FROM"]);
                    int RTO = System.Convert.ToInt32(MyR["TO"]);
                    bool ABS = System.Convert.ToBoolean(MyR["ABS"]);
                    string RTYPE = MyR["Type"].ToString();
                    string RTNR = MyR["NR"].ToString();

                    // The row spans the whole window. For example, row 600–800 with window 720–750
                    // and 15 to cut becomes 600–735, a new row 750–800 of the same code is added,
                    // and 735–750 is recorded as the cut.
                    if (RFROM < MyMin && RTO > MyMax)
                    {
                        int dedLen = LInkrement;
                        if (dedLen > MyMax - MyMin) 
                        {
                            dedLen = MyMax - MyMin;
                        }
                        // dedLen is capped at the window length, so newTO never falls below MyMin.
                        int newTO = MyMax - dedLen;
                        MyR["TO"] = newTO;
                        DataRow NewRow;
                        NewRow = Flex.NewRow();
                        NewRow["FROM"] = MyMax;
                        NewRow["TO"] = RTO;
                        NewRow["TYPE"] = RTYPE;
                        NewRow["ABS"] = ABS;
                        NewRow["NR"] = RTNR;
                        Flex.Rows.Add(NewRow);

                        Times tempTime = new Times();
                        tempTime.Abs = ABS;
                        tempTime.Code = RTYPE + RTNR;
                        tempTime.start = newTO;
                        tempTime.stop = MyMax;
                        CurBreak.Programdeductedbreak.Add(tempTime);
                        LInkrement = LInkrement - dedLen;
                    }

                    // The row starts before the window and ends inside it. Its last dedLen, at
                    // most RTO-MyMin, is cut, so nothing before MyMin is taken.
                    if (RFROM < MyMin && RTO > MyMin && RTO <= MyMax)
                    {
                        int dedLen = LInkrement;
                        if (dedLen > RTO - MyMin)
                        {
                            dedLen = RTO - MyMin;
                        }
                        MyR["TO"] = RTO - dedLen;
                        Times tempTime = new Times();
                        tempTime.Abs = ABS;
                        tempTime.Code = RTYPE + RTNR;
                        tempTime.start = RTO - dedLen;
                        tempTime.stop = RTO;
                        CurBreak.Programdeductedbreak.Add(tempTime);
                        LInkrement = LInkrement - dedLen;
                    }

                    // The row starts inside the window and runs past it. The part after MyMax is
                    // split into a new row, and the cut ends at MyMax with a length of at most
                    // MyMax-RFROM.
                    if (RFROM >= MyMin && RFROM < MyMax && RTO > MyMax)
                    {
                        int dedLen = LInkrement;
                        if (dedLen > MyMax - RFROM)
                        {
                            dedLen = MyMax - RFROM;
                        }
                        MyR["TO"] = MyMax - dedLen;
                        DataRow NewRow;
                        NewRow = Flex.NewRow();
                        NewRow["FROM"] = MyMax;
                        NewRow["TO"] = RTO;
                        NewRow["TYPE"] = RTYPE;
                        NewRow["ABS"] = ABS;
                        NewRow["NR"] = RTNR;
                        Flex.Rows.Add(NewRow);
                        
                        Times tempTime = new Times();
                        tempTime.Abs = ABS;
                        tempTime.Code = RTYPE + RTNR;
                        tempTime.start = MyMax - dedLen;
                        tempTime.stop = MyMax;
                        CurBreak.Programdeductedbreak.Add(tempTime);
                        LInkrement = LInkrement - dedLen;
                    }

                    // The row lies within the window, so a tail up to its whole length is cut. The
                    // four tests read values taken before any change and cannot overlap; a row
                    // wholly outside the window matches none of them.
                    if (RFROM >= MyMin && RTO <= MyMax)
                    {
                        int dedLen = LInkrement;
                        if (dedLen > RTO - RFROM)
                        {
                            dedLen = RTO - RFROM;
                        }
                        MyR["TO"] = RTO - dedLen;
                        Times tempTime = new Times();
                        tempTime.Abs = ABS;
                        tempTime.Code = RTYPE + RTNR;
                        tempTime.start = RTO - dedLen;
                        tempTime.stop = RTO;
                        CurBreak.Programdeductedbreak.Add(tempTime);
                        LInkrement = LInkrement - dedLen;
                    }			
                }


                // Next come 'T' non-absolute rows, handled with the same four overlap cases.
                FoundRows = Flex.Select("TYPE = 'T' and ABS = FALSE", "FROM DESC");
                foreach (DataRow MyR in FoundRows)
                {
                    if (LInkrement <= 0) { break; }
                    int I = Flex.Rows.IndexOf(MyR);
                    int RFROM = System.Convert.ToInt32(MyR["FROM"]);
                    int RTO = System.Convert.ToInt32(MyR["TO"]);
                    bool ABS = System.Convert.ToBoolean(MyR["ABS"]);
                    string RTYPE = MyR["Type"].ToString();
                    string RTNR = MyR["NR"].ToString();

                    // Whole-window case again. The split-off row keeps this row's ABS and NR.
                    if (RFROM < MyMin && RTO > MyMax)
                    {
                        int dedLen = LInkrement;
                        if (dedLen > MyMax - MyMin)
                        {
                            dedLen = MyMax - MyMin;
                        }
                        int newTO = MyMax - dedLen;
                        MyR["TO"] = newTO;
                        DataRow NewRow;
                        NewRow = Flex.NewRow();
                        NewRow["FROM"] = MyMax;
                        NewRow["TO"] = RTO;
                        NewRow["TYPE"] = RTYPE;
                        NewRow["ABS"] = ABS;
                        NewRow["NR"] = RTNR;
                        Flex.Rows.Add(NewRow);

                        Times tempTime = new Times();
                        tempTime.Abs = ABS;
                        tempTime.Code = RTYPE + RTNR;
                        tempTime.start = newTO;
                        tempTime.stop = MyMax;
                        CurBreak.Programdeductedbreak.Add(tempTime);
                        LInkrement = LInkrement - dedLen;
                    }

                    if (RFROM < MyMin && RTO > MyMin && RTO <= MyMax)
                    {
                        int dedLen = LInkrement;
                        if (dedLen > RTO - MyMin)
                        {
                            dedLen = RTO - MyMin;
                        }
                        MyR["TO"] = RTO - dedLen;
                        Times tempTime = new Times();
                        tempTime.Abs = ABS;
                        tempTime.Code = RTYPE + RTNR;
                        tempTime.start = RTO - dedLen;
                        tempTime.stop = RTO;
                        CurBreak.Programdeductedbreak.Add(tempTime);
                        LInkrement = LInkrement - dedLen;
                    }

                    // Same split as before: the part after MyMax survives as a new row.
                    if (RFROM >= MyMin && RFROM < MyMax && RTO > MyMax)
                    {
                        int dedLen = LInkrement;
                        if (dedLen > MyMax - RFROM)
                        {
                            dedLen = MyMax - RFROM;
                        }
                        MyR["TO"] = MyMax - dedLen;
                        DataRow NewRow;
                        NewRow = Flex.NewRow();
                        NewRow["FROM"] = MyMax;
                        NewRow["TO"] = RTO;
                        NewRow["TYPE"] = RTYPE;
                        NewRow["ABS"] = ABS;
                        NewRow["NR"] = RTNR;
                        Flex.Rows.Add(NewRow);

                        Times tempTime = new Times();
                        tempTime.Abs = ABS;
                        tempTime.Code = RTYPE + RTNR;
                        tempTime.start = MyMax - dedLen;
                        tempTime.stop = MyMax;
                        CurBreak.Programdeductedbreak.Add(tempTime);
                        LInkrement = LInkrement - dedLen;
                    }

                    if (RFROM >= MyMin && RTO <= MyMax)
                    {
                        int dedLen = LInkrement;
                        if (dedLen > RTO - RFROM)
                        {
                            dedLen = RTO - RFROM;
                        }
                        MyR["TO"] = RTO - dedLen;

                        Times tempTime = new Times();
                        tempTime.Abs = ABS;
                        tempTime.Code = RTYPE + RTNR;
                        tempTime.start = RTO - dedLen;
                        tempTime.stop = RTO;
                        CurBreak.Programdeductedbreak.Add(tempTime);
                        LInkrement = LInkrement - dedLen;
                    }
                }

                // Last come 'S' non-absolute rows, so time already in that category is used only
                // after the 'T' rows.
                FoundRows = Flex.Select("TYPE = 'S' and ABS = FALSE", "FROM DESC");
                foreach (DataRow MyR in FoundRows)
                {
                    if (LInkrement <= 0) { break; }
                    int I = Flex.Rows.IndexOf(MyR);
                    int RFROM = System.Convert.ToInt32(MyR["FROM"]);
                    int RTO = System.Convert.ToInt32(MyR["TO"]);
                    bool ABS = System.Convert.ToBoolean(MyR["ABS"]);
                    string RTYPE = MyR["Type"].ToString();
                    string RTNR = MyR["NR"].ToString();
                    // Same four overlap cases as in the 'T' loops.
                    if (RFROM < MyMin && RTO > MyMax)
                    {
                        int dedLen = LInkrement;
                        if (dedLen > MyMax - MyMin)
                        {
                            dedLen = MyMax - MyMin;
                        }
                        int newTO = MyMax - dedLen;
                        MyR["TO"] = newTO;
                        DataRow NewRow;
                        NewRow = Flex.NewRow();
                        NewRow["FROM"] = MyMax;
                        NewRow["TO"] = RTO;
                        NewRow["TYPE"] = RTYPE;
                        NewRow["ABS"] = ABS;
                        NewRow["NR"] = RTNR;
                        Flex.Rows.Add(NewRow);

                        Times tempTime = new Times();
                        tempTime.Abs = ABS;
                        tempTime.Code = RTYPE + RTNR;
                        tempTime.start = newTO;
                        tempTime.stop = MyMax;
                        CurBreak.Programdeductedbreak.Add(tempTime);
                        LInkrement = LInkrement - dedLen;
                    }

                    if (RFROM < MyMin && RTO > MyMin && RTO <= MyMax)
                    {
                        int dedLen = LInkrement;
                        if (dedLen > RTO - MyMin)
                        {
                            dedLen = RTO - MyMin;
                        }
                        MyR["TO"] = RTO - dedLen;
                        Times tempTime = new Times();
                        tempTime.Abs = ABS;
                        tempTime.Code = RTYPE + RTNR;
                        tempTime.start = RTO - dedLen;
                        tempTime.stop = RTO;
                        CurBreak.Programdeductedbreak.Add(tempTime);
                        LInkrement = LInkrement - dedLen;
                    }

                    if (RFROM >= MyMin && RFROM < MyMax && RTO > MyMax)
                    {
                        int dedLen = LInkrement;
                        if (dedLen > MyMax - RFROM)
                        {
                            dedLen = MyMax - RFROM;
                        }
                        MyR["TO"] = MyMax - dedLen;
                        DataRow NewRow;
                        NewRow = Flex.NewRow();
                        NewRow["FROM"] = MyMax;
                        NewRow["TO"] = RTO;
                        NewRow["TYPE"] = RTYPE;
                        NewRow["ABS"] = ABS;
                        NewRow["NR"] = RTNR;
                        Flex.Rows.Add(NewRow);

                        Times tempTime = new Times();
                        tempTime.Abs = ABS;
                        tempTime.Code = RTYPE + RTNR;
                        tempTime.start = MyMax - dedLen;
                        tempTime.stop = MyMax;
                        CurBreak.Programdeductedbreak.Add(tempTime);
                        LInkrement = LInkrement - dedLen;
                    }

                    if (RFROM >= MyMin && RTO <= MyMax)
                    {
                        int dedLen = LInkrement;
                        if (dedLen > RTO - RFROM)
                        {
                            dedLen = RTO - RFROM;
                        }
                        MyR["TO"] = RTO - dedLen;


                        Times tempTime = new Times();
                        tempTime.Abs = ABS;
                        tempTime.Code = RTYPE + RTNR;
                        tempTime.start = RTO - dedLen;
                        tempTime.stop = RTO;
                        CurBreak.Programdeductedbreak.Add(tempTime);
                        LInkrement = LInkrement - dedLen;
                    }
                }
            }
				// This runs whatever the branch above did. Rows cut to zero length are removed by
				// comparing FROM and TO as strings.
				for(int i = Flex.Rows.Count-1; i >=0; i --)
				{
					DataRow MyR = Flex.Rows[i];
					if (MyR["FROM"].ToString() == MyR["TO"].ToString())
					{
						Flex.Rows.RemoveAt(i);
					}
				}
				// Drops empty cuts and adds the rest to PunchedLength, so the gap to BreakLength
				// measured later leaves out time already cut.
				for(int i = CurBreak.Programdeductedbreak.Count-1; i >=0; i --)
				{
					Times MyR = (Times)CurBreak.Programdeductedbreak[i];
					if(MyR.start == MyR.stop)
					{
						CurBreak.Programdeductedbreak.RemoveAt(i);
					}
					else
					{
						PunchedLength = PunchedLength + (MyR.stop-MyR.start);
					}
				}

				// Flex-plus step. ShortReduction is cut from 'S' non-absolute rows first, then 'T'
				// non-absolute rows, latest first, and the cuts go to FlexPlus instead of
				// Programdeductedbreak.
				if (ShortReduction > 0)
				{
					DataRow[] FoundRows;
					FoundRows = Flex.Select("TYPE = 'S' and ABS = FALSE", "FROM DESC");
					foreach(DataRow MyR in FoundRows)
					{
						if (ShortReduction <= 0) {break;}
						int I = Flex.Rows.IndexOf(MyR);
						int RFROM = System.Convert.ToInt32(MyR["FROM"]);
						int RTO = System.Convert.ToInt32(MyR["TO"]);
						bool ABS = System.Convert.ToBoolean(MyR["ABS"]);
						string RTYPE = MyR["Type"].ToString();
						string RTNR = MyR["NR"].ToString();

						// Whole-window case, now recorded in FlexPlus.
						if (RFROM < MyMin && RTO > MyMax)
						{
							int dedLen = ShortReduction;
							if (dedLen > MyMax-MyMin) {dedLen = MyMax-MyMin;}
							int newTO = MyMax-dedLen;
							MyR["TO"] = newTO;
							DataRow NewRow;
							NewRow=Flex.NewRow();
							NewRow["FROM"]=MyMax;
							NewRow["TO"]=RTO;
							NewRow["TYPE"]=RTYPE;
							NewRow["ABS"]=ABS;
							NewRow["NR"]=RTNR;
							Flex.Rows.Add(NewRow);

							Times tempTime = new Times();
							tempTime.Abs = ABS;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = newTO;
							tempTime.stop = MyMax;
							CurBreak.FlexPlus.Add(tempTime);
							ShortReduction = ShortReduction-dedLen;
						}

						if (RFROM < MyMin && RTO > MyMin && RTO <= MyMax)
						{
							int dedLen = ShortReduction;
							if (dedLen > RTO-MyMin) {dedLen = RTO-MyMin;}
							MyR["TO"] = RTO-dedLen;
							Times tempTime = new Times();
							// Abs is written as false here, matching the ABS = FALSE filter of
							// this select.
							tempTime.Abs = false;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = RTO-dedLen;
							tempTime.stop = RTO;
							CurBreak.FlexPlus.Add(tempTime);
							ShortReduction = ShortReduction-dedLen;
						}

						if (RFROM >= MyMin && RFROM < MyMax && RTO > MyMax)
						{
							int dedLen = ShortReduction;
							if (dedLen > MyMax-RFROM) {dedLen = MyMax-RFROM;}
							MyR["TO"] = MyMax-dedLen;
							DataRow NewRow;
							NewRow=Flex.NewRow();
							NewRow["FROM"]=MyMax;
							NewRow["TO"]=RTO;
							NewRow["TYPE"]=RTYPE;
							NewRow["ABS"]=ABS;
							NewRow["NR"]=RTNR;
							Flex.Rows.Add(NewRow);


							Times tempTime = new Times();
							tempTime.Abs = ABS;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = MyMax-dedLen;
							tempTime.stop = MyMax;
							CurBreak.FlexPlus.Add(tempTime);
							ShortReduction = ShortReduction-dedLen;
						}

						// Inner row: its tail is moved to FlexPlus.
						if (RFROM >= MyMin && RTO <= MyMax)
						{
							int dedLen = ShortReduction;
							if (dedLen > RTO-RFROM) {dedLen = RTO-RFROM;}
							MyR["TO"] = RTO-dedLen;

							Times tempTime = new Times();
							tempTime.Abs = false;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = RTO-dedLen;
							tempTime.stop = RTO;
							CurBreak.FlexPlus.Add(tempTime);
							ShortReduction = ShortReduction-dedLen;
						}
					}

					// Then 'T' non-absolute rows, with the same four cases.
					FoundRows = Flex.Select("TYPE = 'T' and ABS = FALSE", "FROM DESC");
					foreach(DataRow MyR in FoundRows)
					{
						if (ShortReduction <= 0) {break;}
						int I = Flex.Rows.IndexOf(MyR);
						int RFROM = System.Convert.ToInt32(MyR["FROM"]);
						int RTO = System.Convert.ToInt32(MyR["TO"]);
						bool ABS = System.Convert.ToBoolean(MyR["ABS"]);
						string RTYPE = MyR["Type"].ToString();
						string RTNR = MyR["NR"].ToString();
						if (RFROM < MyMin && RTO > MyMax)
						{
							int dedLen = ShortReduction;
							if (dedLen > MyMax-MyMin) {dedLen = MyMax-MyMin;}
							int newTO = MyMax-dedLen;
							MyR["TO"] = newTO;
							DataRow NewRow;
							NewRow=Flex.NewRow();
							NewRow["FROM"]=MyMax;
							NewRow["TO"]=RTO;
							NewRow["TYPE"]=RTYPE;
							NewRow["ABS"]=ABS;
							NewRow["NR"]=RTNR;
							Flex.Rows.Add(NewRow);

							Times tempTime = new Times();
							tempTime.Abs = ABS;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = newTO;
							tempTime.stop = MyMax;
							CurBreak.FlexPlus.Add(tempTime);
							ShortReduction = ShortReduction-dedLen;
						}

						if (RFROM < MyMin && RTO > MyMin && RTO <= MyMax)
						{
							int dedLen = ShortReduction;
							if (dedLen > RTO-MyMin) {dedLen = RTO-MyMin;}
							MyR["TO"] = RTO-dedLen;
							Times tempTime = new Times();
							tempTime.Abs = false;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = RTO-dedLen;
							tempTime.stop = RTO;
							CurBreak.FlexPlus.Add(tempTime);
							ShortReduction = ShortReduction-dedLen;
						}

						if (RFROM >= MyMin && RFROM < MyMax && RTO > MyMax)
						{
							int dedLen = ShortReduction;
							if (dedLen > MyMax-RFROM) {dedLen = MyMax-RFROM;}
							MyR["TO"] = MyMax-dedLen;
							DataRow NewRow;
							NewRow=Flex.NewRow();
							NewRow["FROM"]=MyMax;
							NewRow["TO"]=RTO;
							NewRow["TYPE"]=RTYPE;
							NewRow["ABS"]=ABS;
							NewRow["NR"]=RTNR;
							Flex.Rows.Add(NewRow);


							Times tempTime = new Times();
							tempTime.Abs = ABS;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = MyMax-dedLen;
							tempTime.stop = MyMax;
							CurBreak.FlexPlus.Add(tempTime);
							ShortReduction = ShortReduction-dedLen;
						}

						if (RFROM >= MyMin && RTO <= MyMax)
						{
							int dedLen = ShortReduction;
							if (dedLen > RTO-RFROM) {dedLen = RTO-RFROM;}
							MyR["TO"] = RTO-dedLen;

							Times tempTime = new Times();
							tempTime.Abs = false;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = RTO-dedLen;
							tempTime.stop = RTO;
							CurBreak.FlexPlus.Add(tempTime);
							ShortReduction = ShortReduction-dedLen;
						}
					}

					// Removes rows that the flex-plus cuts emptied.
					for(int i = Flex.Rows.Count-1; i >=0; i --)
					{
						DataRow MyR = Flex.Rows[i];
						if (MyR["FROM"].ToString() == MyR["TO"].ToString())
						{
							Flex.Rows.RemoveAt(i);
						}
					}
					//Calculate flexplus during deduction
					for(int i = CurBreak.FlexPlus.Count-1; i >=0; i --)
					{
						// FlexPlus time counts as taken break, so it lowers the BInkrement
						// computed next.
						Times MyR = (Times)CurBreak.FlexPlus[i];
						if(MyR.start == MyR.stop)
						{
							CurBreak.FlexPlus.RemoveAt(i);
						}
						else
						{
							PunchedLength = PunchedLength + (MyR.stop-MyR.start);
						}
					}
				}

				// Any gap still left to the full BreakLength is cut in the same source order as
				// the minimum step. For example, BreakLength 30, 5 punched and 15 cut for the
				// minimum leaves PunchedLength 20 and BInkrement 10.
				if (PunchedLength < BreakLength)
				{
					int BInkrement = BreakLength - PunchedLength;
					DataRow[] FoundRows;
					// 'T' absolute rows are used first, latest first.
					FoundRows = Flex.Select("TYPE = 'T' and ABS = TRUE", "FROM DESC");

					foreach(DataRow MyR in FoundRows)
					{
						if (BInkrement <= 0) {break;}
						int I = Flex.Rows.IndexOf(MyR);
						int RFROM = System.Convert.ToInt32(MyR["FROM"]);
						int RTO = System.Convert.ToInt32(MyR["TO"]);
						bool ABS = System.Convert.ToBoolean(MyR["ABS"]);
						string RTYPE = MyR["Type"].ToString();
						string RTNR = MyR["NR"].ToString();

						// Whole-window split, as in the minimum step.
						if (RFROM < MyMin && RTO > MyMax)
						{
							int dedLen = BInkrement;
							if (dedLen > MyMax-MyMin) {dedLen = MyMax-MyMin;}
							int newTO = MyMax-dedLen;
							MyR["TO"] = newTO;
							DataRow NewRow;
							NewRow=Flex.NewRow();
							NewRow["FROM"]=MyMax;
							NewRow["TO"]=RTO;
							NewRow["TYPE"]=RTYPE;
							NewRow["ABS"]=ABS;
							NewRow["NR"]=RTNR;
							Flex.Rows.Add(NewRow);
							
							Times tempTime = new Times();
							tempTime.Abs = ABS;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = newTO;
							tempTime.stop = MyMax;
							CurBreak.Programdeductedbreak.Add(tempTime);
							BInkrement = BInkrement-dedLen;
						}

						if (RFROM < MyMin && RTO > MyMin && RTO <= MyMax)
						{
							int dedLen = BInkrement;
							if (dedLen > RTO-MyMin) {dedLen = RTO-MyMin;}
							MyR["TO"] = RTO-dedLen;

							Times tempTime = new Times();
							tempTime.Abs = ABS;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = RTO-dedLen;
							tempTime.stop = RTO;
							CurBreak.Programdeductedbreak.Add(tempTime);
							BInkrement = BInkrement-dedLen;
						}

						if (RFROM >= MyMin && RFROM < MyMax && RTO > MyMax)
						{
							int dedLen = BInkrement;
							if (dedLen > MyMax-RFROM) {dedLen = MyMax-RFROM;}
							MyR["TO"] = MyMax-dedLen;
							DataRow NewRow;
							NewRow=Flex.NewRow();
							NewRow["FROM"]=MyMax;
							NewRow["TO"]=RTO;
							NewRow["TYPE"]=RTYPE;
							NewRow["ABS"]=ABS;
							NewRow["NR"]=RTNR;
							Flex.Rows.Add(NewRow);

							Times tempTime = new Times();
							tempTime.Abs = ABS;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = MyMax-dedLen;
							tempTime.stop = MyMax;
							CurBreak.Programdeductedbreak.Add(tempTime);
							BInkrement = BInkrement-dedLen;
						}

						if (RFROM >= MyMin && RTO <= MyMax)
						{
							int dedLen = BInkrement;
							if (dedLen > RTO-RFROM) {dedLen = RTO-RFROM;}
							MyR["TO"] = RTO-dedLen;
						
							Times tempTime = new Times();
							tempTime.Abs = ABS;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = RTO-dedLen;
							tempTime.stop = RTO;
							CurBreak.Programdeductedbreak.Add(tempTime);
							BInkrement = BInkrement-dedLen;
						}
					}

					// Then 'T' non-absolute rows.
					FoundRows = Flex.Select("TYPE = 'T' and ABS = FALSE", "FROM DESC");
					foreach(DataRow MyR in FoundRows)
					{
						if (BInkrement <= 0) {break;}
						int I = Flex.Rows.IndexOf(MyR);
						int RFROM = System.Convert.ToInt32(MyR["FROM"]);
						int RTO = System.Convert.ToInt32(MyR["TO"]);
						bool ABS = System.Convert.ToBoolean(MyR["ABS"]);
						string RTYPE = MyR["Type"].ToString();
						string RTNR = MyR["NR"].ToString();

						if (RFROM < MyMin && RTO > MyMax)
						{
							int dedLen = BInkrement;
							if (dedLen > MyMax-MyMin) {dedLen = MyMax-MyMin;}
							int newTO = MyMax-dedLen;
							MyR["TO"] = newTO;
							DataRow NewRow;
							NewRow=Flex.NewRow();
							NewRow["FROM"]=MyMax;
							NewRow["TO"]=RTO;
							NewRow["TYPE"]=RTYPE;
							NewRow["ABS"]=ABS;
							NewRow["NR"]=RTNR;
							Flex.Rows.Add(NewRow);

							Times tempTime = new Times();
							tempTime.Abs = ABS;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = newTO;
							tempTime.stop = MyMax;
							CurBreak.Programdeductedbreak.Add(tempTime);
							BInkrement = BInkrement-dedLen;
						}

						if (RFROM < MyMin && RTO > MyMin && RTO <= MyMax)
						{
							int dedLen = BInkrement;
							if (dedLen > RTO-MyMin) {dedLen = RTO-MyMin;}
							MyR["TO"] = RTO-dedLen;
							Times tempTime = new Times();
							tempTime.Abs = ABS;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = RTO-dedLen;
							tempTime.stop = RTO;
							CurBreak.Programdeductedbreak.Add(tempTime);
							BInkrement = BInkrement-dedLen;
						}

						if (RFROM >= MyMin && RFROM < MyMax && RTO > MyMax)
						{
							int dedLen = BInkrement;
							if (dedLen > MyMax-RFROM) {dedLen = MyMax-RFROM;}
							MyR["TO"] = MyMax-dedLen;
							DataRow NewRow;
							NewRow=Flex.NewRow();
							NewRow["FROM"]=MyMax;
							NewRow["TO"]=RTO;
							NewRow["TYPE"]=RTYPE;
							NewRow["ABS"]=ABS;
							NewRow["NR"]=RTNR;
							Flex.Rows.Add(NewRow);

							Times tempTime = new Times();
							tempTime.Abs = ABS;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = MyMax-dedLen;
							tempTime.stop = MyMax;
							CurBreak.Programdeductedbreak.Add(tempTime);
							BInkrement = BInkrement-dedLen;
						}

						if (RFROM >= MyMin && RTO <= MyMax)
						{
							int dedLen = BInkrement;
							if (dedLen > RTO-RFROM) {dedLen = RTO-RFROM;}
							MyR["TO"] = RTO-dedLen;
						
							Times tempTime = new Times();
							tempTime.Abs = ABS;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = RTO-dedLen;
							tempTime.stop = RTO;
							CurBreak.Programdeductedbreak.Add(tempTime);
							BInkrement = BInkrement-dedLen;
						}
					}


					// Finally 'S' non-absolute rows.
					FoundRows = Flex.Select("TYPE = 'S' and ABS = FALSE", "FROM DESC");
					foreach(DataRow MyR in FoundRows)
					{
						if (BInkrement <= 0) {break;}
						int I = Flex.Rows.IndexOf(MyR);
						int RFROM = System.Convert.ToInt32(MyR["FROM"]);
						int RTO = System.Convert.ToInt32(MyR["TO"]);
						bool ABS = System.Convert.ToBoolean(MyR["ABS"]);
						string RTYPE = MyR["Type"].ToString();
						string RTNR = MyR["NR"].ToString();

						if (RFROM < MyMin && RTO > MyMax)
						{
							int dedLen = BInkrement;
							if (dedLen > MyMax-MyMin) {dedLen = MyMax-MyMin;}
							int newTO = MyMax-dedLen;
							MyR["TO"] = newTO;
							DataRow NewRow;
							NewRow=Flex.NewRow();
							NewRow["FROM"]=MyMax;
							NewRow["TO"]=RTO;
							NewRow["TYPE"]=RTYPE;
							NewRow["ABS"]=ABS;
							NewRow["NR"]=RTNR;
							Flex.Rows.Add(NewRow);


							Times tempTime = new Times();
							tempTime.Abs = ABS;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = newTO;
							tempTime.stop = MyMax;
							CurBreak.Programdeductedbreak.Add(tempTime);
							BInkrement = BInkrement-dedLen;
						}

						if (RFROM < MyMin && RTO > MyMin && RTO <= MyMax)
						{
							int dedLen = BInkrement;
							if (dedLen > RTO-MyMin) {dedLen = RTO-MyMin;}
							MyR["TO"] = RTO-dedLen;
							Times tempTime = new Times();
							tempTime.Abs = ABS;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = RTO-dedLen;
							tempTime.stop = RTO;
							CurBreak.Programdeductedbreak.Add(tempTime);
							BInkrement = BInkrement-dedLen;
						}

						if (RFROM >= MyMin && RFROM < MyMax && RTO > MyMax)
						{
							int dedLen = BInkrement;
							if (dedLen > MyMax-RFROM) {dedLen = MyMax-RFROM;}
							MyR["TO"] = MyMax-dedLen;
							DataRow NewRow;
							NewRow=Flex.NewRow();
							NewRow["FROM"]=MyMax;
							NewRow["TO"]=RTO;
							NewRow["TYPE"]=RTYPE;
							NewRow["ABS"]=ABS;
							NewRow["NR"]=RTNR;
							Flex.Rows.Add(NewRow);


							Times tempTime = new Times();
							tempTime.Abs = ABS;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = MyMax-dedLen;
							tempTime.stop = MyMax;
							CurBreak.Programdeductedbreak.Add(tempTime);
							BInkrement = BInkrement-dedLen;
						}

						if (RFROM >= MyMin && RTO <= MyMax)
						{
							int dedLen = BInkrement;
							if (dedLen > RTO-RFROM) {dedLen = RTO-RFROM;}
							MyR["TO"] = RTO-dedLen;

							Times tempTime = new Times();
							tempTime.Abs = ABS;
							tempTime.Code = RTYPE + RTNR;
							tempTime.start = RTO-dedLen;
							tempTime.stop = RTO;
							CurBreak.Programdeductedbreak.Add(tempTime);
							BInkrement = BInkrement-dedLen;
						}
					}
				}

				// For a paid break, time equal to Breakpaid is returned to the band as 'S0' rows.
				// This is skipped when the whole window was punched out.
				if (Breakpaid > 0 && EntireBreakdeducted == false)
				{
		
					// Gathers punched and deducted pieces, each with an ONR rank that decides
					// which are returned first.
					DataTable Punched = new DataTable();
					Punched.Columns.Add("From" ,typeof(Int32));
					Punched.Columns.Add("To",typeof(Int32));				
					Punched.Columns.Add("Type",typeof(string));
					Punched.Columns.Add("ABS",typeof(bool));
					Punched.Columns.Add("NR",typeof(int));
					Punched.Columns.Add("ONR",typeof(int));

					foreach(Times TB in CurBreak.Punchedbreak)
					{
						DataRow R1;
						R1=Punched.NewRow();
						R1["From"]=TB.start;
						R1["To"]=TB.stop;
						R1["Type"]="P";
						R1["ABS"]=false;
						R1["Nr"]="0";
						// Punched pieces get rank 1. They come after 'S' cuts (0) and before 'T'
						// non-absolute (2) and 'T' absolute (3) cuts.
						R1["ONR"]=1;
						// Empty pieces are left out, so zero-length time is never returned.
						if (TB.start < TB.stop)
						{
							Punched.Rows.Add(R1);
						}									
					}

					foreach(Times TB in CurBreak.Programdeductedbreak)
					{
						DataRow R1;
						R1=Punched.NewRow();
						R1["From"]=TB.start;
						R1["To"]=TB.stop;
						R1["Type"]=TB.Code.Substring(0,1);
						R1["ABS"]=TB.Abs;
						R1["Nr"]=TB.Code.Substring(1);						

						// The rank follows the code's first letter and Abs.
						if(TB.Code.StartsWith("S"))
						{
							R1["ONR"]=0;
						}
						if(TB.Code.StartsWith("T") && TB.Abs == false)
						{
							R1["ONR"]=2;
						}
						if(TB.Code.StartsWith("T") && TB.Abs == true)
						{
							R1["ONR"]=3;
						}
						if (TB.start < TB.stop)
						{
							Punched.Rows.Add(R1);
						}
					}
				
					DataRow[] FoundRows;
					// Pieces are returned in rank order, earliest first. For example, with
					// Breakpaid 30, an 'S' piece 700–710 and a punched piece 720–760, the first
					// returns whole (20 left), then 720–740 returns and the punched piece shrinks
					// to 740–760.
					FoundRows = Punched.Select("", "ONR ASC, From Asc");
					foreach(DataRow MyR in FoundRows)
					{
						if (Breakpaid <= 0) {break;}
						int Rfrom = System.Convert.ToInt32(MyR["FROM"]);
						int Rto = System.Convert.ToInt32(MyR["TO"]);
						bool ABS = System.Convert.ToBoolean(MyR["ABS"]);
						string RTYPE = MyR["Type"].ToString();
						string RTNR = MyR["NR"].ToString();
						int RONR = System.Convert.ToInt32(MyR["ONR"]);
						// A piece longer than what remains is split: its front goes to the band
						// and the rest stays in Punched. An equal or shorter piece returns whole
						// and is removed.
						if (Rto - Rfrom > Breakpaid)
						{
							DataRow NewRow;
							NewRow=Flex.NewRow();
							NewRow["from"] = Rfrom;
							NewRow["To"] = Rfrom+Breakpaid;
							NewRow["Type"] = "S";
							NewRow["Nr"] = "0";
							NewRow["Abs"] = false;
							Flex.Rows.Add(NewRow);
							// Moves the piece's start so only the part not returned remains.
							MyR["From"] = Rfrom + Breakpaid;
							Breakpaid = 0;
						}
						else
						{
							DataRow NewRow;
							NewRow=Flex.NewRow();
							NewRow["from"] = Rfrom;
							NewRow["To"] = Rto;
							NewRow["Type"] = "S";
							NewRow["Nr"] = "0";
							NewRow["Abs"] = false;
							Flex.Rows.Add(NewRow);

							// FoundRows is an array, so removing the row here does not disturb the
							// loop.
							Punched.Rows.Remove(MyR);
							Breakpaid = Breakpaid - (Rto-Rfrom);
						}
					}
					// Both lists are rebuilt from what is left in Punched. 'P' codes go to
					// Punchedbreak and every other code goes to Programdeductedbreak.
					CurBreak.Programdeductedbreak = new ArrayList();
					CurBreak.Punchedbreak = new ArrayList();

					FoundRows = Punched.Select("", "ONR ASC, From Asc");
					foreach(DataRow MyR in FoundRows)
					{
						Times cTime = new Times();
						cTime.start = System.Convert.ToInt32(MyR["FROM"]);
						cTime.stop = System.Convert.ToInt32(MyR["TO"]);
						cTime.Abs = System.Convert.ToBoolean(MyR["ABS"]);
						cTime.Code = MyR["Type"].ToString();
						cTime.Code = cTime.Code + MyR["NR"].ToString();
						if (cTime.stop > cTime.start)
						{
							if(cTime.Code.StartsWith("P"))
							{
								CurBreak.Punchedbreak.Add(cTime);
							}
							else
							{
								CurBreak.Programdeductedbreak.Add(cTime);
							}
						}
					}
			}
			// Here we must deduct the flexminus countinuous workinghours
				if (LongReduction > 0 && EntireBreakdeducted == false)
				{
					// Flex-minus step. The last LongReduction of punched time, taken latest first,
					// is recorded in FlexMinus as non-absolute 'S12' pieces; Punchedbreak and the
					// band stay unchanged. For example, LongReduction 15 with pieces 600–610 and
					// 640–660 gives 645–660.
					DataTable Punched = new DataTable();
					Punched.Columns.Add("From" ,typeof(Int32));
					Punched.Columns.Add("To",typeof(Int32));				
					Punched.Columns.Add("Type",typeof(string));
					Punched.Columns.Add("ABS",typeof(bool));
					Punched.Columns.Add("NR",typeof(int));

					foreach(Times TB in CurBreak.Punchedbreak)
					{
						DataRow R1;
						R1=Punched.NewRow();
						R1["From"]=TB.start;
						R1["To"]=TB.stop;
						R1["Type"]=TB.Code.Substring(0,1);
						R1["ABS"]=TB.Abs;
						R1["NR"]=TB.Code.Substring(1);
						Punched.Rows.Add(R1);
					}

					DataRow[] FoundRows;
					FoundRows = Punched.Select("", "FROM DESC");
					foreach(DataRow MyR in FoundRows)
					{
						if (LongReduction <= 0) {break;}
						int Rfrom = System.Convert.ToInt32(MyR["FROM"]);
						int Rto = System.Convert.ToInt32(MyR["TO"]);
						string RTYPE = MyR["Type"].ToString();
						string RTNR = MyR["NR"].ToString();
						bool ABS = System.Convert.ToBoolean(MyR["ABS"]);
						// A piece shorter than the remainder is taken whole. Otherwise only a tail
						// of LongReduction is taken, which brings the remainder to zero.
						if (LongReduction > Rto - Rfrom)
						{
							Times tempTime = new Times();
							tempTime.Abs = false;
							tempTime.Code = "S12";
							tempTime.start = Rfrom;
							tempTime.stop = Rto;
							CurBreak.FlexMinus.Add(tempTime);							
							PunchedLength = PunchedLength + Rto - Rfrom;
							LongReduction = LongReduction - (Rto-Rfrom);
						}
						else
						{
							
							Times tempTime = new Times();
							tempTime.Abs = false;
							tempTime.Code = "S12";
							tempTime.start = Rto - LongReduction;
							tempTime.stop = Rto;
							CurBreak.FlexMinus.Add(tempTime);							
							PunchedLength = PunchedLength + LongReduction;
							LongReduction = 0;
						}
					}
				}

			// Turns the working table back into the band in FROM order. New and split rows take
			// their place by time, and empty rows are dropped.
			DataRow[] BandRows = Flex.Select("", "FROM ASC");
			TimeBand = new ArrayList();
			foreach(DataRow TDR in BandRows)
			{
				Times tmpTime = new Times();
				tmpTime.Abs = System.Convert.ToBoolean(TDR["ABS"]);
				// The code is rebuilt from the type letter and the number, the reverse of the
				// split made when the table was filled.
				tmpTime.Code = TDR["TYPE"].ToString()+TDR["NR"].ToString();
				tmpTime.start = System.Convert.ToInt32(TDR["FROM"]);
				tmpTime.stop = System.Convert.ToInt32(TDR["TO"]);
				if (tmpTime.start < tmpTime.stop)
				{
					TimeBand.Add(tmpTime);	
				}
			}
			// Final ordering is left to SortTimesInStartOrder.
			TimeBand = SortTimesInStartOrder(TimeBand);
			// The break and the day definition are stored back in Sch, so the caller sees the
			// filled lists and flags.
			Sch[brknr+2] = CurBreak;
			Sch[0] = DayDef;
			return TimeBand;
		}
	}
}
