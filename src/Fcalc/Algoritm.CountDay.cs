using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Collections;

namespace Fcalc
{
    partial class Algoritm
    {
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

        public SystemTimes CountDay(ArrayList Punches, ArrayList Schedule, DataTable TCLS, DataTable ACK, ref Calculate.contAbs Abs)
        {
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
            ArrayList s1 = new ArrayList();
            if (Punches.Count == 0 & Abs.yesterdayAbs != null)
            {
                Abs.toDayAbs = Abs.yesterdayAbs;
                Abs.Active = true;
                Fcalc.Algoritm.Daydef d = (Fcalc.Algoritm.Daydef)Schedule[0];
                int Total = d.Total;
                Fcalc.Algoritm.Times time = new Times();
                time.Abs = true;
                time.Code = "T" + Abs.yesterdayAbs;
                Fcalc.Algoritm.ArrivalWindow d1 = (Fcalc.Algoritm.ArrivalWindow)Schedule[1];
                time.start = d1.In;
                Fcalc.Algoritm.ExitWindow d2 = (Fcalc.Algoritm.ExitWindow)Schedule[2];
                time.stop = time.start + Total;
                for (int i = 0; i < 3; i++)
                {
                    Fcalc.Algoritm.Break d3 = (Fcalc.Algoritm.Break)Schedule[i + 3];
                    if (d3.Active && d3.Breakmaystart >= time.start && d3.Breakmayend <= time.stop)
                    {
                        time.stop = time.stop + d3.Length;
                    }
                }
                s1.Add(time);
            }
            RoundPunches(Punches, Schedule);
            for (int i = 0; i < Punches.Count - 1; i++)
            {
                Calculate.Punch d4 = (Calculate.Punch)Punches[i];
                Calculate.Punch d5 = (Calculate.Punch)Punches[i + 1];
                if (d4.RoundedTime > d5.RoundedTime)
                {
                    d5.RoundedTime = d4.RoundedTime;
                }
                Punches[i + 1] = d5;
            }

            for (int i = 0; i < Punches.Count; i += 2)
            {
                Fcalc.Algoritm.Times d1 = new Times();
                Calculate.Punch d2 = (Calculate.Punch)Punches[i];
                Calculate.Punch d3 = (Calculate.Punch)Punches[i + 1];
                if (d2.Type == 1)
                {
                    if (d3.Type == 2)
                    {
                        d1.start = d2.RoundedTime;
                        d1.stop = d3.RoundedTime;
                        d1.Code = "S0";
                        d1.Abs = false;
                        s1.Add(d1);
                    }
                    if (d3.Type == 4)
                    {
                        d1.start = d2.RoundedTime;
                        d1.stop = d3.RoundedTime;
                        d1.Code = "S0";
                        d1.Abs = false;
                        s1.Add(d1);
                        if ((i + 2) < Punches.Count)
                        {
                            Calculate.Punch d4 = (Calculate.Punch)Punches[i + 2];
                            if (d4.Type == 1 | d4.Type == 5)
                            {
                                d1 = new Fcalc.Algoritm.Times();
                                d1.start = d3.RoundedTime;
                                d1.stop = d4.RoundedTime;
                                d1.Code = "T" + d3.Tcls;
                                d1.Abs = true;
                                s1.Add(d1);
                            }
                        }
                        else
                        {
                            Fcalc.Algoritm.ExitWindow d5 = (Fcalc.Algoritm.ExitWindow)Schedule[2];
                            if (d1.stop < d5.Out)
                            {
                                d1 = new Fcalc.Algoritm.Times();
                                d1.start = d3.RoundedTime;
                                d1.stop = d5.Out;
                                d1.Code = "T" + d3.Tcls;
                                d1.Abs = true;
                                s1.Add(d1);
                            }
                        }
                    }
                }
                if (d2.Type == 3)
                {
                    if (i == 0)
                    {
                        Fcalc.Algoritm.ArrivalWindow d4 = (Fcalc.Algoritm.ArrivalWindow)Schedule[1];
                        if (d2.RoundedTime > d4.In)
                        {
                            d1.start = d4.In;
                            d1.stop = d2.RoundedTime;
                            d1.Code = "T" + d2.Tcls;
                            d1.Abs = true;
                            s1.Add(d1);
                        }
                    }
                    else
                    {
                        Calculate.Punch d5 = (Fcalc.Calculate.Punch)Punches[i - 1];
                        if (d5.Type == 2 | d5.Type == 4)
                        {
                            d1.start = d5.RoundedTime;
                            d1.stop = d2.RoundedTime;
                            d1.Code = "T" + d2.Tcls;
                            d1.Abs = true;
                            s1.Add(d1);
                        }
                    }
                    if (d3.Type == 2)
                    {
                        d1.start = d2.RoundedTime;
                        d1.stop = d3.RoundedTime;
                        d1.Code = "S0";
                        d1.Abs = false;
                        s1.Add(d1);
                    }
                    if (d3.Type == 4)
                    {
                        d1.start = d2.RoundedTime;
                        d1.stop = d3.RoundedTime;
                        d1.Code = "S0";
                        d1.Abs = false;
                        s1.Add(d1);
                        if ((i + 2) < Punches.Count)
                        {
                            Calculate.Punch d4 = (Calculate.Punch)Punches[i + 2];
                            if (d4.Type == 1 | d4.Type == 5)
                            {
                                d1 = new Fcalc.Algoritm.Times();
                                d1.start = d3.RoundedTime;
                                d1.stop = d4.RoundedTime;
                                d1.Code = "T" + d3.Tcls;
                                d1.Abs = true;
                                s1.Add(d1);
                            }
                        }
                        else
                        {
                            Fcalc.Algoritm.ExitWindow d5 = (Fcalc.Algoritm.ExitWindow)Schedule[2];
                            if (d1.stop < d5.Out)
                            {
                                d1 = new Fcalc.Algoritm.Times();
                                d1.start = d3.RoundedTime;
                                d1.stop = d5.Out;
                                d1.Code = "T" + d3.Tcls;
                                d1.Abs = true;
                                s1.Add(d1);
                            }
                        }
                    }
                }
                if (d2.Type == 5)
                {
                    if (d3.Type == 0)
                    {
                        Fcalc.Algoritm.ExitWindow d4 = (Fcalc.Algoritm.ExitWindow)Schedule[2];
                        if (d2.RoundedTime < d4.Out)
                        {
                            d1.start = d2.RoundedTime;
                            d1.stop = d4.Out;
                            d1.Code = "T" + d2.Tcls;
                            d1.Abs = false;
                            s1.Add(d1);
                        }
                    }
                    if (d3.Type == 2 | (d3.Type == 4))
                    {
                        d1.start = d2.RoundedTime;
                        d1.stop = d3.RoundedTime;
                        d1.Code = "T" + d2.Tcls;
                        d1.Abs = false;
                        s1.Add(d1);
                    }
                    if (d3.Type == 4)
                    {
                        if ((i + 2) < Punches.Count)
                        {
                            Calculate.Punch d4 = (Calculate.Punch)Punches[i + 2];
                            if (d4.Type == 1 | (d4.Type == 5))
                            {
                                d1 = new Fcalc.Algoritm.Times();
                                d1.start = d3.RoundedTime;
                                d1.stop = d4.RoundedTime;
                                d1.Code = "T" + d3.Tcls;
                                d1.Abs = true;
                                s1.Add(d1);
                            }
                        }
                        else
                        {
                            Fcalc.Algoritm.ExitWindow d5 = (Fcalc.Algoritm.ExitWindow)Schedule[2];
                            if (d1.start < d5.Out)
                            {
                                d1 = new Fcalc.Algoritm.Times();
                                d1.start = d3.RoundedTime;
                                d1.stop = d5.Out;
                                d1.Code = "T" + d3.Tcls;
                                d1.Abs = true;
                                if (d1.start < d1.stop)
                                {
                                    s1.Add(d1);
                                }
                            }
                        }
                    }
                }
            }
            for (int i = 0; i < s1.Count; i++)
            {
                Fcalc.Algoritm.Times d = (Fcalc.Algoritm.Times)s1[i];
                if (d.Code.StartsWith("T"))
                {
                    d.Abs = Is_TCLS_Absence(d.Code.Substring(1), ref TCLS);
                }
                s1[i] = d;
            }
            try
            {
                for (int i = 0; i < s1.Count; i++)
                {
                    Fcalc.Algoritm.Times d = (Fcalc.Algoritm.Times)s1[i];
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
                                    Fcalc.Algoritm.ArrivalWindow d1 = (Fcalc.Algoritm.ArrivalWindow)Schedule[1];
                                    Fcalc.Algoritm.ExitWindow d2 = (Fcalc.Algoritm.ExitWindow)Schedule[2];
                                    if (d.start < d1.In & d.stop >= d1.In & d.stop <= d2.Out)
                                    {
                                        Fcalc.Algoritm.Times tmp1 = new Fcalc.Algoritm.Times();
                                        tmp1.Code = "S0";
                                        tmp1.Abs = false;
                                        tmp1.start = d.start;
                                        tmp1.stop = d1.In;
                                        s1.Add(tmp1);
                                        d.start = d1.In;
                                        s1[i] = d;
                                    }
                                    if (d.start < d1.In & d.stop >= d1.In & d.stop > d2.Out)
                                    {
                                        Fcalc.Algoritm.Times tmp1 = new Fcalc.Algoritm.Times();
                                        tmp1.Code = "S0";
                                        tmp1.Abs = false;
                                        tmp1.start = d.start;
                                        tmp1.stop = d1.In;
                                        s1.Add(tmp1);
                                        tmp1 = new Fcalc.Algoritm.Times();
                                        tmp1.Code = "S0";
                                        tmp1.Abs = false;
                                        tmp1.start = d2.Out;
                                        tmp1.stop = d.stop;
                                        s1.Add(tmp1);
                                        d.start = d1.In;
                                        d.stop = d2.Out;
                                        s1[i] = d;
                                    }
                                    if (d.start < d1.In & d.stop < d1.In)
                                    {
                                        d.Abs = false;
                                        d.Code = "S0";
                                        s1[i] = d;
                                    }
                                    if (d.start >= d1.In & d.stop > d2.Out)
                                    {
                                        Fcalc.Algoritm.Times tmp1 = new Fcalc.Algoritm.Times();
                                        tmp1.Code = "S0";
                                        tmp1.Abs = false;
                                        tmp1.start = d2.Out;
                                        tmp1.stop = d.stop;
                                        s1.Add(tmp1);
                                        d.stop = d2.Out;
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
            for (int i = 1; i <= 3; i++)
            {
                s1 = DeductBreak3(s1, Schedule, i);
            }
            s1 = CountFlexArrival(s1, Schedule);
            s1 = CountFlexExit(s1, Schedule);

            s.Exception = s.Exception | ((Fcalc.Algoritm.Daydef)Schedule[0]).Brexc;
            foreach (Calculate.Punch d1 in Punches)
            {
                if (d1.Type == 1 | d1.Type == 3 | d1.Type == 5)
                {
                    s.S31 = d1.Time;
                    break;
                }
            }
            for (int i = Punches.Count - 1; i >= 0; i--)
            {
                Calculate.Punch d1 = (Calculate.Punch)Punches[i];
                if (d1.Type == 2 | d1.Type == 4)
                {
                    s.S32 = d1.Time;
                    break;
                }
            }
            Fcalc.Algoritm.ArrivalWindow aw = (Fcalc.Algoritm.ArrivalWindow)Schedule[1];
            foreach (Times t in aw.FlexPlus)
            {
                s.S11.Add(t);
            }
            foreach (Times t in aw.FlexMinus)
            {
                s.S12.Add(t);
            }
            Fcalc.Algoritm.Break br = (Fcalc.Algoritm.Break)Schedule[3];
            foreach (Times t in br.FlexPlus)
            {
                s.S11.Add(t);
            }
            foreach (Times t in br.FlexMinus)
            {
                s.S12.Add(t);
            }
            br = (Fcalc.Algoritm.Break)Schedule[4];
            foreach (Times t in br.FlexPlus)
            {
                s.S11.Add(t);
            }
            foreach (Times t in br.FlexMinus)
            {
                s.S12.Add(t);
            }
            br = (Fcalc.Algoritm.Break)Schedule[5];
            foreach (Times t in br.FlexPlus)
            {
                s.S11.Add(t);
            }
            foreach (Times t in br.FlexMinus)
            {
                s.S12.Add(t);
            }
            Fcalc.Algoritm.ExitWindow ew = (Fcalc.Algoritm.ExitWindow)Schedule[2];
            foreach (Times t in ew.FlexPlus)
            {
                s.S11.Add(t);
            }
            foreach (Times t in ew.FlexMinus)
            {
                s.S12.Add(t);
            }
            for (int i = 3; i < 6; i++)
            {
                Fcalc.Algoritm.Break d2 = (Fcalc.Algoritm.Break)Schedule[i];
                foreach (Times t in d2.Programdeductedbreak)
                {
                    s.S09.Add(t);
                    s.S22.Add(t);
                }
                foreach (Times t in d2.Breakdeducted)
                {
                    s.S09.Add(t);
                }
                foreach (Times t in d2.ValidPunchedBreaktime)
                {
                    s.S09.Add(t);
                }
                foreach (Times t in d2.Breakpaid)
                {
                    s.S10.Add(t);
                }
            }
            foreach (Times t in s1)
            {
                s.S03.Add(t);
                if (t.Code.StartsWith("S")) { s.S01.Add(t); }
                else s.S02.Add(t);
            }
            aw = (Fcalc.Algoritm.ArrivalWindow)Schedule[1];
            foreach (Times t in s.S01)
            {
                if (t.start < aw.In & t.stop > aw.In)
                {
                    Fcalc.Algoritm.Times t1 = new Times();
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
                        Fcalc.Algoritm.Times t1 = new Fcalc.Algoritm.Times();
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
            ew = (Fcalc.Algoritm.ExitWindow)Schedule[2];
            foreach (Times t in s.S01)
            {
                if (t.start < ew.Out & t.stop > ew.Out)
                {
                    Fcalc.Algoritm.Times t1 = new Fcalc.Algoritm.Times();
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
                        Fcalc.Algoritm.Times t1 = new Fcalc.Algoritm.Times();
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
            aw = (Fcalc.Algoritm.ArrivalWindow)Schedule[1];
            ew = (Fcalc.Algoritm.ExitWindow)Schedule[2];
            foreach (Times p in s1)
            {
                if (p.stop > aw.In & p.stop <= ew.Out & p.start < aw.In)
                {
                    Fcalc.Algoritm.Times t = new Times();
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
                    Fcalc.Algoritm.Times t = new Times();
                    t.start = p.start;
                    t.stop = ew.Out;
                    t.Abs = p.Abs;
                    t.Code = p.Code;
                    s.S08.Add(t);
                }
                if (p.stop > ew.Out & p.start < aw.In)
                {
                    Fcalc.Algoritm.Times t = new Times();
                    t.start = aw.In;
                    t.stop = ew.Out;
                    t.Abs = p.Abs;
                    t.Code = p.Code;
                    s.S08.Add(t);
                }
            }


            s.S13 = 0;
            foreach (Fcalc.Algoritm.Times t in s.S11)
            {
                s.S13 = s.S13 + (t.stop - t.start);
            }
            foreach (Fcalc.Algoritm.Times t in s.S12)
            {
                s.S13 = s.S13 - (t.stop - t.start);
            }
            Fcalc.Algoritm.Daydef day = (Fcalc.Algoritm.Daydef)Schedule[0];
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

            aw = (Fcalc.Algoritm.ArrivalWindow)Schedule[1];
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
            ew = (Fcalc.Algoritm.ExitWindow)Schedule[2];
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
            aw = (Fcalc.Algoritm.ArrivalWindow)Schedule[1];
            s.S26 = aw.In;
            ew = (Fcalc.Algoritm.ExitWindow)Schedule[2];
            s.S27 = ew.Out;

            Fcalc.Algoritm.Times c = new Fcalc.Algoritm.Times();
            c.start = -1440;
            c.stop = 1439;
            s.S28.Add(c);
            s.S33 = 0;

            foreach (Fcalc.Algoritm.Times t in s.S02)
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
                    Fcalc.Algoritm.Ack a = new Ack();
                    a.Id = ack_id;
                    a.amount = Mult;
                    s.ACKTCLS.Add(a);
                }
            }
            for (int i = s.ACKTCLS.Count - 1; i >= 0; i += -1)
            {
                Fcalc.Algoritm.Ack a = (Fcalc.Algoritm.Ack)s.ACKTCLS[i];
                for (int j = i - 1; j >= 0; j += -1)
                {
                    Fcalc.Algoritm.Ack a1 = (Fcalc.Algoritm.Ack)s.ACKTCLS[j];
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
