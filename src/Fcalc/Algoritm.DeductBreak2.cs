/*
 * Applies one configured break to a day's time band and returns the changed band. DeductBreak2
 * reads the break from Sch[brknr+2] and the day definition from Sch[0]. It fills the break's
 * result lists, sets break exception flags on the day definition, and writes both back into Sch.
 * The band is edited as a DataTable of From/To/Type/ABS/NR rows, where Type is the first character
 * of each entry's Code and NR is the rest. Missing break time is cut from the latest minutes
 * inside the break window, taking T rows with ABS set first, then other T rows, then S rows.
 */
using System;
using System.Data;
using System.Collections;

namespace Fcalc
{
	internal partial class Algoritm
	{
		/// <summary>
		/// TimeBand holds Times entries. Sch must hold a Daydef at index 0 and this break's Break
		/// at index brknr+2. The returned list replaces the band only when the break is active;
		/// otherwise the same TimeBand object comes back untouched.
		/// </summary>
		private ArrayList DeductBreak2(ArrayList TimeBand,ArrayList Sch,int brknr)
				{
				Break CurBreak = (Break)Sch[brknr+2];
				// All six result lists are reset before the Active check and written back at once,
				// so even an inactive break leaves Sch with empty lists rather than results from
				// an earlier call.
				CurBreak.Breakdeducted = new ArrayList();
				CurBreak.Programdeductedbreak= new ArrayList();
				CurBreak.Punchedbreak= new ArrayList();
				CurBreak.Breakpaid= new ArrayList();
				CurBreak.FlexPlus= new ArrayList();
				CurBreak.FlexMinus= new ArrayList();
				Sch[brknr+2]=CurBreak;
			bool NoDeduction=false;
				if (!CurBreak.Active)
				{
					return TimeBand;
				}
				Daydef Tdef = (Daydef)Sch[0];
				// FlexBr decides whether FlexPlus and FlexMinus are computed below; when it is
				// false both stay 0 and their passes are skipped.
				bool FreeBreakdef=Tdef.FlexBr;


				// Every clipping step below works against this window, and freestop-freestart is
				// the upper bound for every break length derived from it.
				int freestart		=CurBreak.Breakmaystart;
				int freestop		=CurBreak.Breakmayend;

				s_times NewTime;
				NewTime.start=freestart;
				NewTime.stop=freestop;
			
				// A one-interval list holding the window, used as the second operand of both
				// xor_Times and and_Times.
				ArrayList stbl = new ArrayList();
				ArrayList Tbl ;
				stbl.Add(NewTime);	
				Tbl = new ArrayList();
				// Only start and stop are copied into s_times, so codes play no part in the
				// xor_Times result.
				for (int c=0;c<TimeBand.Count;c++)
				{
					Times tm=(Times)TimeBand[c];
					s_times nt;
					nt.start=tm.start;
					nt.stop=tm.stop;
					Tbl.Add(nt);
				}
				// Whatever xor_Times returns for the band against the window becomes the punched
				// break, each piece coded P0 with Abs false.
				Tbl= xor_Times(Tbl,stbl,freestart,freestop); 
				CurBreak.Punchedbreak= new ArrayList();
				foreach (s_times s in Tbl)
				{
					Times tms = new Times();
					tms.start=s.start;
					tms.stop=s.stop;
					tms.Code="P0";
					tms.Abs=false;
					CurBreak.Punchedbreak.Add(tms);
				}
				{
					
					// l starts as the total length of the punched-break pieces and is later raised
					// by every program-deducted, FlexPlus and FlexMinus piece.
					int l=0;
					foreach (Times tms in CurBreak.Punchedbreak)
					{
						l=l+tms.stop-tms.start;
					}
					// When the punched pieces add up to the whole window, NoDeduction later skips
					// the paid-break and FlexMinus steps.
					if (l==NewTime.stop-NewTime.start)
					{
						NoDeduction=true;
					}
				{
				int MinBreakLength = CurBreak.Length;
				Tbl= new ArrayList();
				// This time only entries coded exactly S0 are collected, to test whether such
				// entries cover the window.
				for (int c=0;c<TimeBand.Count;c++)
				{
					Times tm=(Times)TimeBand[c];
					s_times nt;
					nt.start=tm.start;
					nt.stop=tm.stop;
					if (tm.Code=="S0")
					{
						Tbl.Add(nt);
					}
				}
				Tbl= and_Times(Tbl,stbl,freestart,freestop); 
				int m=0;
				foreach (s_times tms in Tbl)
				{
					m=m+tms.stop-tms.start;
				}
				// If the S0 overlap totals the full window length, UnpunchedBreak is flagged when
				// puncbreak is set. The minimum length is also swapped for Length_unpunched_break
				// when that option is active.
				if (m==freestop-freestart)
				{
					if (CurBreak.puncbreak)
						Tdef.Brexc=Tdef.Brexc | UnpunchedBreak;
					if (CurBreak.Length_unpunched_break_active)
					{
						MinBreakLength=CurBreak.Length_unpunched_break ;
					}
				}		
				// Clamps MinBreakLength into 0..window length; with a 60-minute window, a length
				// of 75 becomes 60 and -5 becomes 0.
				if (MinBreakLength<0)
				{
					MinBreakLength=0;
				}
				if (MinBreakLength>freestop-freestart)
				{
					MinBreakLength=freestop-freestart;
				}
				int PaidBreak=0;
				// A paid break returns MinBreakLength minutes to the band in the paid step further
				// down, and it forces FlexPlus to 0.
				if (CurBreak.paidbreak)
					PaidBreak=MinBreakLength;
				// MinBreakPaid can only be lowered, never raised above MinBreakLength. With Length
				// 30 and active Length_min 20, it is 20; without Length_min it equals 30.
				int MinBreakPaid=MinBreakLength;
				if (CurBreak.Length_min_active)
				{
					if (CurBreak.Length_min<MinBreakPaid)
						MinBreakPaid=CurBreak.Length_min;
					if (MinBreakPaid<0)
					{
						MinBreakPaid=0;
					}
					if (MinBreakPaid>MinBreakLength)
					{
						MinBreakPaid=MinBreakLength;
					}
				}
				// MaxBreakPaid can only be raised, bounded by the window. With Length 30, active
				// Length_max 45 and a 60-minute window, it is 45; if Length_max were 90 it would
				// become 60.
				int MaxBreakPaid=MinBreakLength;
				if (CurBreak.Length_max_active) 
				{
					if (CurBreak.Length_max>MaxBreakPaid)
						MaxBreakPaid=CurBreak.Length_max;
					if (MaxBreakPaid>freestop-freestart)
					{
						MaxBreakPaid=freestop-freestart;
					}
					if (MaxBreakPaid<MinBreakLength)
					{
						MaxBreakPaid=MinBreakLength;
					}
				}
		    	// Short and long break flags compare the punched length alone with the bounds,
		    	// before any deduction is added to l.
		    	if (l<MinBreakPaid)
				{
					Tdef.Brexc=Tdef.Brexc | Shortbreak;
				}
				if (l>MaxBreakPaid)
				{
					Tdef.Brexc=Tdef.Brexc | Longbreak;
				}
				int FlexPlus=0;
				int FlexMinus=0;
				// Worked case with MinBreakLength 30, MinBreakPaid 20 and MaxBreakPaid 45. For
				// l=15, FlexPlus is 15 capped at 10. For l=50, FlexMinus is 20 capped at 15.
				// Without the active min or max options, both caps are 0.
				if (FreeBreakdef)
					{
					  if (l <MinBreakLength) 
					  {
						  FlexPlus= MinBreakLength-l;
					  }
					if (FlexPlus>MinBreakLength-MinBreakPaid) 
						FlexPlus=MinBreakLength-MinBreakPaid;
					  if (PaidBreak>0)
						  FlexPlus=0;
					  if (l>MinBreakLength) 
						  FlexMinus=l-MinBreakLength;
					  if (FlexMinus>MaxBreakPaid-MinBreakLength) 
					  	FlexMinus=MaxBreakPaid-MinBreakLength;
					}
				// DataTable column lookups by name ignore case when names are unique, so "FROM",
				// "From" and "from" all refer to the same column.
				DataTable Deductions=new DataTable();
				Deductions.Columns.Add("From",typeof(int));
				Deductions.Columns.Add("To",typeof(int));
				Deductions.Columns.Add("Type",typeof(string));
				Deductions.Columns.Add("ABS",typeof(bool));
				Deductions.Columns.Add("NR",typeof(int));
				{
					foreach (Times tm in TimeBand)
					{
						DataRow rw = Deductions.NewRow();
						rw["FROM"]=tm.start;
						rw["TO"]=tm.stop;
						// Each Code needs at least one character. Its remainder goes into the
						// integer NR column, so it has to convert to a number.
						rw["TYPE"]=tm.Code.Substring(0,1);
						rw["ABS"]=tm.Abs;
						rw["NR"]=tm.Code.Substring(1);
						Deductions.Rows.Add(rw);
					}
				}
				// First pass: deducts from the band until the break reaches MinBreakPaid. With l=5
				// and MinBreakPaid 20, 15 minutes are taken.
				if (l<MinBreakPaid)
				{
					int ib_minflex = MinBreakPaid-l;
					// Select returns a snapshot array, so tails split off during the loop are not
					// revisited. They start at freestop and match none of the four cases in later
					// passes either.
					DataRow[] incbreaks = Deductions.Select("TYPE = 'T' and ABS = TRUE","FROM DESC");
					foreach (DataRow rw in incbreaks)
					{
						if (ib_minflex<=0)
							break;
						int RowIndx =Deductions.Rows.IndexOf(rw);
						int RowStart=Convert.ToInt32(rw["FROM"]);
						int RowStop=Convert.ToInt32(rw["TO"]);
						bool RowAbs=Convert.ToBoolean(rw["ABS"]);
						string RowTp=rw["Type"].ToString();
						string RowNr=rw["NR"].ToString();
						// Case where the row spans the whole window: the row is cut at
						// freestop-INR_min, and a new row carries the part after freestop. For a
						// row 480-1020, window 720-780 and 10 minutes needed, this gives rows
						// 480-770 and 780-1020, with 770-780 deducted.
						if (RowStart<freestart && RowStop>freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>freestop-freestart)
								INR_min=freestop-freestart;
							int nstop=freestop-INR_min;
							rw["TO"]=nstop;
							DataRow newrw=Deductions.NewRow();
							newrw["FROM"]=freestop;
							newrw["TO"]=RowStop;
							newrw["TYPE"]=RowTp;
							newrw["ABS"]=RowAbs;
							newrw["NR"]=RowNr;
							Deductions.Rows.Add(newrw);
							Times  bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=nstop;
							bt.stop=freestop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}	
						else if (RowStart<freestart && RowStop>freestart && RowStop<=freestop)
						{
							// Row ends inside the window: its last INR_min minutes, at most the
							// part after freestart, are cut off and recorded as deducted.
							int INR_min = ib_minflex;
							if (INR_min>RowStop-freestart)
								INR_min=RowStop-freestart;
							rw["TO"]=RowStop-INR_min;
							Times  bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=RowStop-INR_min;
							bt.stop=RowStop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
						else if (RowStart>=freestart && RowStart<freestop && RowStop>freestop)
						{
							// Row starts inside the window and runs past it: its part before
							// freestop loses up to INR_min minutes at the end, and the part after
							// freestop becomes a new row.
							int INR_min = ib_minflex;
							if (INR_min>freestop-RowStart)
								INR_min=freestop-RowStart;
							rw["TO"]=freestop-INR_min;
							DataRow newrw=Deductions.NewRow();
							newrw["FROM"]=freestop;
							newrw["TO"]=RowStop;
							newrw["TYPE"]=RowTp;
							newrw["ABS"]=RowAbs;
							newrw["NR"]=RowNr;
							Deductions.Rows.Add(newrw);
							Times  bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=freestop-INR_min;
							bt.stop=freestop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
						else if (RowStart>=freestart && RowStop<=freestop)
						{
							// Row lies wholly in the window: up to its whole length is cut from
							// its end. A row cut to zero length is removed after the pass.
							int INR_min = ib_minflex;
							if (INR_min>RowStop-RowStart)
								INR_min=RowStop-RowStart;
							rw["TO"]=RowStop-INR_min;
							Times  bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=RowStop-INR_min;
							bt.stop=RowStop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
					}
					// Once T rows with ABS set are used up, the same four cases are applied to T
					// rows without ABS, latest first.
					DataRow[] breaks = Deductions.Select("TYPE = 'T' and ABS = FALSE","FROM DESC");
					foreach (DataRow rw in breaks)
					{
						if (ib_minflex<=0)
							break;
						int RowIndx =Deductions.Rows.IndexOf(rw);
						int RowStart=Convert.ToInt32(rw["FROM"]);
						int RowStop=Convert.ToInt32(rw["TO"]);
						bool RowAbs=Convert.ToBoolean(rw["ABS"]);
						string RowTp=rw["Type"].ToString();
						string RowNr=rw["NR"].ToString();
						if (RowStart<freestart && RowStop>freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>freestop-freestart)
								INR_min=freestop-freestart;
							int nstop=freestop-INR_min;
							rw["TO"]=nstop;
							DataRow newrw=Deductions.NewRow();
							newrw["FROM"]=freestop;
							newrw["TO"]=RowStop;
							newrw["TYPE"]=RowTp;
							newrw["ABS"]=RowAbs;
							newrw["NR"]=RowNr;
							Deductions.Rows.Add(newrw);
							Times  bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=nstop;
							bt.stop=freestop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}	
						else if (RowStart<freestart && RowStop>freestart && RowStop<=freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>RowStop-freestart)
								INR_min=RowStop-freestart;
							rw["TO"]=RowStop-INR_min;
							Times  bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=RowStop-INR_min;
							bt.stop=RowStop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
						else if (RowStart>=freestart && RowStart<freestop && RowStop>freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>freestop-RowStart)
								INR_min=freestop-RowStart;
							rw["TO"]=freestop-INR_min;
							DataRow newrw=Deductions.NewRow();
							newrw["FROM"]=freestop;
							newrw["TO"]=RowStop;
							newrw["TYPE"]=RowTp;
							newrw["ABS"]=RowAbs;
							newrw["NR"]=RowNr;
							Deductions.Rows.Add(newrw);
							Times bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=freestop-INR_min;
							bt.stop=freestop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
						else if (RowStart>=freestart && RowStop<=freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>RowStop-RowStart)
								INR_min=RowStop-RowStart;
							rw["TO"]=RowStop-INR_min;
							Times bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=RowStop-INR_min;
							bt.stop=RowStop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
					}

					// Last resort for the MinBreakPaid shortfall: S rows without ABS, latest
					// first.
					breaks = Deductions.Select("TYPE = 'S' and ABS = FALSE","FROM DESC");
					foreach (DataRow rw in breaks)
					{
						if(ib_minflex<=0)
							break;
						int RowIndx =Deductions.Rows.IndexOf(rw);
						int RowStart=Convert.ToInt32(rw["FROM"]);
						int RowStop=Convert.ToInt32(rw["TO"]);
						bool RowAbs=Convert.ToBoolean(rw["ABS"]);
						string RowTp=rw["Type"].ToString();
						string RowNr=rw["NR"].ToString();
						if (RowStart<freestart && RowStop>freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>freestop-freestart)
								INR_min=freestop-freestart;
							int nstop=freestop-INR_min;
							rw["TO"]=nstop;
							DataRow newrw=Deductions.NewRow();
							newrw["FROM"]=freestop;
							newrw["TO"]=RowStop;
							newrw["TYPE"]=RowTp;
							newrw["ABS"]=RowAbs;
							newrw["NR"]=RowNr;
							Deductions.Rows.Add(newrw);
							Times bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=nstop;
							bt.stop=freestop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}	
						else if (RowStart<freestart && RowStop>freestart && RowStop<=freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>RowStop-freestart)
								INR_min=RowStop-freestart;
							rw["TO"]=RowStop-INR_min;
							Times bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=RowStop-INR_min;
							bt.stop=RowStop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
						else if (RowStart>=freestart && RowStart<freestop && RowStop>freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>freestop-RowStart)
								INR_min=freestop-RowStart;
							rw["TO"]=freestop-INR_min;
							DataRow newrw=Deductions.NewRow();
							newrw["FROM"]=freestop;
							newrw["TO"]=RowStop;
							newrw["TYPE"]=RowTp;
							newrw["ABS"]=RowAbs;
							newrw["NR"]=RowNr;
							Deductions.Rows.Add(newrw);
							Times  bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=freestop-INR_min;
							bt.stop=freestop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
						else if (RowStart>=freestart && RowStop<=freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>RowStop-RowStart)
								INR_min=RowStop-RowStart;
							rw["TO"]=RowStop-INR_min;
							Times  bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=RowStop-INR_min;
							bt.stop=RowStop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
					}
				}
				// Rows trimmed to zero length are dropped. Equal integers give equal strings, so
				// the string comparison tests FROM==TO.
				for (int a=Deductions.Rows.Count-1;a>=0;a--)
				{
					DataRow a_row = Deductions.Rows[a];
					if (a_row["FROM"].ToString()==a_row["TO"].ToString())
						Deductions.Rows.RemoveAt(a);
				}
				// Walking backwards keeps RemoveAt from skipping entries. Each surviving deduction
				// is added to l, so l now counts punched plus deducted minutes.
				for (int a=CurBreak.Programdeductedbreak.Count-1;a>=0;a--)
				{
					Times NewTm=(Times)CurBreak.Programdeductedbreak[a];
					if (NewTm.start==NewTm.stop)
						CurBreak.Programdeductedbreak.RemoveAt(a);
					else l = l+NewTm.stop-NewTm.start;
				}
				// FlexPlus takes only S rows without ABS, using the same four cases as above, and
				// records the pieces in CurBreak.FlexPlus instead of Programdeductedbreak.
				if (FlexPlus > 0)
				{
					DataRow[] Fbreaks1 = Deductions.Select("TYPE = 'S' and ABS = FALSE","FROM DESC");
					foreach (DataRow rw in Fbreaks1)
					{
						if (FlexPlus<=0)
							break;
						int RowIndx =Deductions.Rows.IndexOf(rw);
						int RowStart=Convert.ToInt32(rw["FROM"]);
						int RowStop=Convert.ToInt32(rw["TO"]);
						bool RowAbs=Convert.ToBoolean(rw["ABS"]);
						string RowTp=rw["Type"].ToString();
						string RowNr=rw["NR"].ToString();
						if (RowStart<freestart && RowStop>freestop)
						{
							int INR_min = FlexPlus;
							if (INR_min>freestop-freestart)
								INR_min=freestop-freestart;
							int nstop=freestop-INR_min;
							rw["TO"]=nstop;
							DataRow newrw=Deductions.NewRow();
							newrw["FROM"]=freestop;
							newrw["TO"]=RowStop;
							newrw["TYPE"]=RowTp;
							newrw["ABS"]=RowAbs;
							newrw["NR"]=RowNr;
							Deductions.Rows.Add(newrw);
							Times  bt = new Times();
							bt.start=nstop;
							bt.stop=freestop	;
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							CurBreak.FlexPlus.Add(bt);
							FlexPlus=FlexPlus-INR_min;
						}	
						else if (RowStart<freestart && RowStop>freestart && RowStop<=freestop)
						{
							int INR_min = FlexPlus;
							if (INR_min>RowStop-freestart)
								INR_min=RowStop-freestart;
							rw["TO"]=RowStop-INR_min;
							Times  bt = new Times();
							bt.Abs=false;
							bt.Code=RowTp+RowNr;
							bt.start=RowStop-INR_min;
							bt.stop=RowStop	;
							CurBreak.FlexPlus.Add(bt);
							FlexPlus=FlexPlus-INR_min;
						}
						else if (RowStart>=freestart && RowStart<freestop && RowStop>freestop)
						{
							int INR_min = FlexPlus;
							if (INR_min>freestop-RowStart)
								INR_min=freestop-RowStart;
							rw["TO"]=freestop-INR_min;
							DataRow newrw=Deductions.NewRow();
							newrw["FROM"]=freestop;
							newrw["TO"]=RowStop;
							newrw["TYPE"]=RowTp;
							newrw["ABS"]=RowAbs;
							newrw["NR"]=RowNr;
							Deductions.Rows.Add(newrw);
							Times bt = new Times();
							bt.start=freestop-INR_min;
							bt.stop=freestop	;
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							CurBreak.FlexPlus.Add(bt);
							FlexPlus=FlexPlus-INR_min;
						}
						else if (RowStart>=freestart && RowStop<=freestop)
						{
							int INR_min = FlexPlus;
							if (INR_min>RowStop-RowStart)
								INR_min=RowStop-RowStart;
							rw["TO"]=RowStop-INR_min;
							Times  bt = new Times();
							bt.start=RowStop-INR_min;
							bt.stop=RowStop	;
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							CurBreak.FlexPlus.Add(bt);
							FlexPlus=FlexPlus-INR_min;
						}
					}
					for (int a=Deductions.Rows.Count-1;a>=0;a--)
					{
						DataRow a_row = Deductions.Rows[a];
						if (a_row["FROM"].ToString()==a_row["TO"].ToString())
							Deductions.Rows.RemoveAt(a);
					}
					// FlexPlus pieces count toward l, so the next shortfall check only covers what
					// remains. With l=20 after the first pass and FlexPlus 10, l reaches 30.
					for (int a=CurBreak.FlexPlus.Count-1;a>=0;a--)
					{
						Times NewTm=(Times)CurBreak.FlexPlus[a];
						if (NewTm.start==NewTm.stop)
							CurBreak.FlexPlus.RemoveAt(a);
						else l = l+NewTm.stop-NewTm.start;
					}
				}
				// now mindflex free times if any
				if (l<MinBreakLength)
				{
					// Final pass tops the break up to MinBreakLength with the same category order.
					// Example without FlexBr: Length 30, MinBreakPaid 20 and l=5 give 15 minutes
					// in the first pass and 10 here.
					int ib_minflex = MinBreakLength-l;
					DataRow[] incbreaks = Deductions.Select("TYPE = 'T' and ABS = TRUE","FROM DESC");
					foreach (DataRow rw in incbreaks)
					{
						if (ib_minflex<=0)
							break;
						int RowIndx =Deductions.Rows.IndexOf(rw);
						int RowStart=Convert.ToInt32(rw["FROM"]);
						int RowStop=Convert.ToInt32(rw["TO"]);
						bool RowAbs=Convert.ToBoolean(rw["ABS"]);
						string RowTp=rw["Type"].ToString();
						string RowNr=rw["NR"].ToString();
						if (RowStart<freestart && RowStop>freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>freestop-freestart)
								INR_min=freestop-freestart;
							int nstop=freestop-INR_min;
							rw["TO"]=nstop;
							DataRow newrw=Deductions.NewRow();
							newrw["FROM"]=freestop;
							newrw["TO"]=RowStop;
							newrw["TYPE"]=RowTp;
							newrw["ABS"]=RowAbs;
							newrw["NR"]=RowNr;
							Deductions.Rows.Add(newrw);
							Times  bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=nstop;
							bt.stop=freestop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}	
						else if (RowStart<freestart && RowStop>freestart && RowStop<=freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>RowStop-freestart)
								INR_min=RowStop-freestart;
							rw["TO"]=RowStop-INR_min;
							Times  bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=RowStop-INR_min;
							bt.stop=RowStop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
						else if (RowStart>=freestart && RowStart<freestop && RowStop>freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>freestop-RowStart)
								INR_min=freestop-RowStart;
							rw["TO"]=freestop-INR_min;
							DataRow newrw=Deductions.NewRow();
							newrw["FROM"]=freestop;
							newrw["TO"]=RowStop;
							newrw["TYPE"]=RowTp;
							newrw["ABS"]=RowAbs;
							newrw["NR"]=RowNr;
							Deductions.Rows.Add(newrw);
							Times bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=freestop-INR_min;
							bt.stop=freestop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
						else if (RowStart>=freestart && RowStop<=freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>RowStop-RowStart)
								INR_min=RowStop-RowStart;
							rw["TO"]=RowStop-INR_min;
							Times bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=RowStop-INR_min;
							bt.stop=RowStop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
					}
					DataRow[] breaks = Deductions.Select("TYPE = 'T' and ABS = FALSE","FROM DESC");
					foreach (DataRow rw in breaks)
					{
						if (ib_minflex<=0)
							break;
						int RowIndx =Deductions.Rows.IndexOf(rw);
						int RowStart=Convert.ToInt32(rw["FROM"]);
						int RowStop=Convert.ToInt32(rw["TO"]);
						bool RowAbs=Convert.ToBoolean(rw["ABS"]);
						string RowTp=rw["Type"].ToString();
						string RowNr=rw["NR"].ToString();
						if (RowStart<freestart && RowStop>freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>freestop-freestart)
								INR_min=freestop-freestart;
							int nstop=freestop-INR_min;
							rw["TO"]=nstop;
							DataRow newrw=Deductions.NewRow();
							newrw["FROM"]=freestop;
							newrw["TO"]=RowStop;
							newrw["TYPE"]=RowTp;
							newrw["ABS"]=RowAbs;
							newrw["NR"]=RowNr;
							Deductions.Rows.Add(newrw);
							Times  bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=nstop;
							bt.stop=freestop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}	
						else if (RowStart<freestart && RowStop>freestart && RowStop<=freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>RowStop-freestart)
								INR_min=RowStop-freestart;
							rw["TO"]=RowStop-INR_min;
							Times  bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=RowStop-INR_min;
							bt.stop=RowStop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
						else if (RowStart>=freestart && RowStart<freestop && RowStop>freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>freestop-RowStart)
								INR_min=freestop-RowStart;
							rw["TO"]=freestop-INR_min;
							DataRow newrw=Deductions.NewRow();
							newrw["FROM"]=freestop;
							newrw["TO"]=RowStop;
							newrw["TYPE"]=RowTp;
							newrw["ABS"]=RowAbs;
							newrw["NR"]=RowNr;
							Deductions.Rows.Add(newrw);
							Times bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=freestop-INR_min;
							bt.stop=freestop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
						else if (RowStart>=freestart && RowStop<=freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>RowStop-RowStart)
								INR_min=RowStop-RowStart;
							rw["TO"]=RowStop-INR_min;
							Times bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=RowStop-INR_min;
							bt.stop=RowStop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
					}

					breaks = Deductions.Select("TYPE = 'S' and ABS = FALSE","FROM DESC");
					foreach (DataRow rw in breaks)
					{
						if(ib_minflex<=0)
							break;
						int RowIndx =Deductions.Rows.IndexOf(rw);
						int RowStart=Convert.ToInt32(rw["FROM"]);
						int RowStop=Convert.ToInt32(rw["TO"]);
						bool RowAbs=Convert.ToBoolean(rw["ABS"]);
						string RowTp=rw["Type"].ToString();
						string RowNr=rw["NR"].ToString();
						if (RowStart<freestart && RowStop>freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>freestop-freestart)
								INR_min=freestop-freestart;
							int nstop=freestop-INR_min;
							rw["TO"]=nstop;
							DataRow newrw=Deductions.NewRow();
							newrw["FROM"]=freestop;
							newrw["TO"]=RowStop;
							newrw["TYPE"]=RowTp;
							newrw["ABS"]=RowAbs;
							newrw["NR"]=RowNr;
							Deductions.Rows.Add(newrw);
							Times bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=nstop;
							bt.stop=freestop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}	
						else if (RowStart<freestart && RowStop>freestart && RowStop<=freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>RowStop-freestart)
								INR_min=RowStop-freestart;
							rw["TO"]=RowStop-INR_min;
							Times bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=RowStop-INR_min;
							bt.stop=RowStop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
						else if (RowStart>=freestart && RowStart<freestop && RowStop>freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>freestop-RowStart)
								INR_min=freestop-RowStart;
							rw["TO"]=freestop-INR_min;
							DataRow newrw=Deductions.NewRow();
							newrw["FROM"]=freestop;
							newrw["TO"]=RowStop;
							newrw["TYPE"]=RowTp;
							newrw["ABS"]=RowAbs;
							newrw["NR"]=RowNr;
							Deductions.Rows.Add(newrw);
							Times  bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=freestop-INR_min;
							bt.stop=freestop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
						else if (RowStart>=freestart && RowStop<=freestop)
						{
							int INR_min = ib_minflex;
							if (INR_min>RowStop-RowStart)
								INR_min=RowStop-RowStart;
							rw["TO"]=RowStop-INR_min;
							Times  bt = new Times();
							bt.Abs=RowAbs;
							bt.Code=RowTp+RowNr;
							bt.start=RowStop-INR_min;
							bt.stop=RowStop	;
							CurBreak.Programdeductedbreak.Add(bt);
							ib_minflex=ib_minflex-INR_min;
						}
					}
				}
				// Paid break: up to PaidBreak minutes of punched and program-deducted time are
				// handed back to the band as S0 rows. This is skipped when the punched break fills
				// the window.
				if (PaidBreak>0 && !NoDeduction)
				{
					DataTable Deductionssorted =new DataTable();
					Deductionssorted.Columns.Add("From",typeof(int));
					Deductionssorted.Columns.Add("To",typeof(int));
					Deductionssorted.Columns.Add("Type",typeof(string));
					Deductionssorted.Columns.Add("ABS",typeof(bool));
					Deductionssorted.Columns.Add("NR",typeof(int));
					// ONR sets the hand-back order: S deductions 0, punched 1, T without ABS 2, T
					// with ABS 3. Time within each group is ordered by From.
					Deductionssorted.Columns.Add("ONR",typeof(int));
					foreach(Times tms in CurBreak.Punchedbreak)
					{
						DataRow rw = Deductionssorted.NewRow();
						rw["From"]=tms.start;
						rw["To"]=tms.stop;
						rw["Type"]="P";
						rw["ABS"]=false;
						rw["Nr"]="0";
						rw["ONR"]=1;
						if (tms.start<tms.stop)
							Deductionssorted.Rows.Add(rw);

					}
					foreach(Times tms in CurBreak.Programdeductedbreak)
					{
						DataRow rw = Deductionssorted.NewRow();
						rw["From"]=tms.start;
						rw["To"]=tms.stop;
						rw["Type"]=tms.Code.Substring(0,1);
						rw["ABS"]=tms.Abs;
						rw["Nr"]=tms.Code.Substring(1);

						if (tms.Code.StartsWith("S"))
						{
							rw["ONR"]=0;
						}
						if (tms.Code.StartsWith("T") && !tms.Abs)
						{
							rw["ONR"]=2;
						}
						if (tms.Code.StartsWith("T") && tms.Abs)
						{
							rw["ONR"]=3;
						}
						if (tms.start<tms.stop)
							Deductionssorted.Rows.Add(rw);
					}
					// The loop consumes PaidBreak row by row, in ONR order and then by start time.
					DataRow[] Deductionssortedx=Deductionssorted.Select("","ONR ASC, From Asc");
					foreach (DataRow rw in Deductionssortedx)
					{
						if (PaidBreak<=0)
							break;
						int RowStart=Convert.ToInt32(rw["FROM"]);
						int RowStop=Convert.ToInt32(rw["TO"]);
						bool RowAbs=Convert.ToBoolean(rw["ABS"]);
						string RowTp=rw["Type"].ToString();
						string RowNr=rw["NR"].ToString();
						int RowNrx=Convert.ToInt32(rw["ONR"]);
						// A row longer than what is left is split. With PaidBreak 5 and a row
						// 720-740, 720-725 goes to the band as S0 and the row keeps 725-740.
						if ((RowStop-RowStart)>PaidBreak)
						{
							DataRow newrw=Deductions.NewRow();
							newrw["from"]=RowStart;
							newrw["To"]=RowStart+PaidBreak;
							newrw["Type"]="S";
							newrw["Nr"]="0";
							newrw["Abs"]=false;
							Deductions.Rows.Add(newrw);
							rw["From"]=RowStart+PaidBreak;
							PaidBreak=0;
						}
						else 
						{
							DataRow newrw=Deductions.NewRow();
							newrw["from"]=RowStart;
							newrw["To"]=RowStop;
							newrw["Type"]="S";
							newrw["Nr"]="0";
							newrw["Abs"]=false;
							Deductions.Rows.Add(newrw);
							// Rows handed back in full are removed here, so the rebuild below only
							// keeps time that still counts as break.
							Deductionssorted.Rows.Remove(rw);
							PaidBreak=PaidBreak-(RowStop-RowStart);
						}
						
					}
					// Both lists are rebuilt from the remaining rows. P rows get code P0, and all
					// other rows become program deductions again.
					CurBreak.Programdeductedbreak = new ArrayList();
					CurBreak.Punchedbreak= new ArrayList();
					DataRow[] DeductionsN = Deductionssorted.Select("","ONR ASC, From Asc");
					foreach (DataRow rw in DeductionsN)
					{
						Times nw =new Times();
						nw.start =Convert.ToInt32(rw["FROM"]);
						nw.stop =Convert.ToInt32(rw["TO"]);
						nw.Abs =Convert.ToBoolean(rw["ABS"]);
						nw.Code=rw["Type"].ToString();
						nw.Code=nw.Code+rw["NR"].ToString();
						// The else belongs to the inner if. Positive-length P rows go to
						// Punchedbreak, and every other positive-length row goes to
						// Programdeductedbreak.
						if (nw.stop>nw.start)
							if (nw.Code.StartsWith("P"))
							CurBreak.Punchedbreak.Add(nw);
						else
							CurBreak.Programdeductedbreak.Add(nw);
					}
				}

				// FlexMinus marks the latest punched minutes as S12 pieces in CurBreak.FlexMinus.
				// The Deductions table, and so the returned band, is not changed by this step.
				if (FlexMinus>0 && !NoDeduction) // flexible break
				{
					DataTable Deductionssorted=new DataTable();
					Deductionssorted.Columns.Add("From",typeof(int));
					Deductionssorted.Columns.Add("To",typeof(int));
					Deductionssorted.Columns.Add("Type",typeof(string));
					Deductionssorted.Columns.Add("ABS",typeof(bool));
					Deductionssorted.Columns.Add("NR",typeof(int));
					foreach(Times tms in CurBreak.Punchedbreak)
					{
						DataRow rw =  Deductionssorted.NewRow();
						rw["From"]=tms.start;
						rw["To"]=tms.stop;
						rw["Type"]=tms.Code.Substring(0,1);
						rw["ABS"]=tms.Abs;
						rw["NR"]=tms.Code.Substring(1);
						Deductionssorted.Rows.Add(rw);

					}
					DataRow[] Deductionssortedx=Deductionssorted.Select("","FROM DESC");
					foreach (DataRow rw in Deductionssortedx)
					{
						if (FlexMinus<=0)
							break;
						int RowStart=Convert.ToInt32(rw["From"]);
						int RowStop=Convert.ToInt32(rw["To"]);
						string RowTp=rw["TYPE"].ToString();
						string RowNr=rw["NR"].ToString();
						bool RowAbs=Convert.ToBoolean(rw["ABS"]);

						// A row shorter than the remainder is taken whole, otherwise only its
						// tail. With FlexMinus 15 and punched pieces 720-730 and 760-770, the
						// result is 760-770, then 725-730.
						if (FlexMinus>(RowStop-RowStart))
						{
							Times w= new Times();
							w.Abs=false;
							w.Code="S"+"12";
							w.start=RowStart;
							w.stop=RowStop;
							CurBreak.FlexMinus.Add(w);
							l=l+RowStop-RowStart;
							FlexMinus=FlexMinus-(RowStop-RowStart);
						}
						else 
						{
							Times w= new Times();
							w.Abs=false;
							w.Code="S"+"12";
							w.start=RowStop-FlexMinus;
							w.stop=RowStop;
							CurBreak.FlexMinus.Add(w);
							l=l+FlexMinus;
							FlexMinus=0;
						}
					}
				
				}
				// The band is rebuilt from every remaining row in From order, keeping only
				// positive-length entries and joining Type and NR back into the code.
				DataRow[] Deductionsx=Deductions.Select("","FROM ASC");
				TimeBand = new ArrayList();
				foreach (DataRow rw in Deductionsx)
				{
					Times nw=new Times();
					nw.Abs= Convert.ToBoolean(rw["ABS"]);
					nw.Code=rw["TYPE"].ToString() + rw["NR"].ToString();
					nw.start=Convert.ToInt32(rw["FROM"]);
					nw.stop=Convert.ToInt32(rw["TO"]);
					if (nw.start<nw.stop)
						TimeBand.Add(nw);
				}
				TimeBand = SortTimesInStartOrder(TimeBand);
				// Both the break with its filled lists and the day definition with its updated
				// Brexc flags are stored back into Sch for the caller.
				Sch[brknr+2]=CurBreak;
				Sch[0]=Tdef;
				return TimeBand;
				}
				}
			}
	}
}
