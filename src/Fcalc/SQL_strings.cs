/*
 * Holds the SQL text sent to the database, arranged under comments for basic program information,
 * state 0, state 1 per-day calculation and state 2 period work. Parameters appear as %n tokens;
 * tokens for dates or text are wrapped in quotes and numeric ones are not. Tokens need not appear
 * in numeric order: LastRun has %2 and %3 before %1, and St2_GetEmplRate has %3 before %2. The
 * seven constants are strings of digits. Being const, they are compiled into each use, while the
 * other strings are instance fields that each SQL_strings object carries and may change.
 */
namespace Fcalc {
    public class SQL_strings {
        /// <summary>
        /// Read as SQL_strings.SicknessCounted and so on, with no instance needed.
        /// </summary>
        public const string SicknessCounted = "2";
        public const string OBCounted = "3";
        public const string ACKCounted = "4";
        public const string CC_Counted = "5";
        public const string PROJ_Counted = "6";
        public const string TB_COUNTED = "7";
        public const string COST_COUNTED = "8";
        // Basic software strings
        public string SetInfo = "Update FCALC set REVISION = '%1',LASTRUN = '%2', IPADRESS = '%3', COMPUTER = '%4', STATECURRENT = %5 where ID = %6;";
        public string GetInfo = "Select State, TimeIntervall from SYSTEMSTATE;";
        public string GetInstVer = "Select VERSIONSW from FCALCSW;";
        public string DownLoadSW = "Select Software from FCALCSW where VERSIONSW = '%1';";
        public string CheckPIP = "Execute Procedure INSERT_CHECKPIP(%1,'%2',%3);";
        public string Teststring = "Select * from FCALC;";
        public string IdTest = "Select * from FCALC where Id = %1;";
        public string Languages = "Select LANG_ID, LANGUAGE from LANGUAGE order by LANG_ID;";
        public string LoadLang = "Select TABNR,TEXT from TRANSLATION where SCREEN = 'CALC_SETUP' and LANGID = %1 order by TABNR;";
        public string LastRun = "Update FCALC Set LASTRUN = '%2', REVISION = '%3' where ID=%1;";
        public string GetSetting = "Select * from FCALC where ID=%1;";
        // State 0 strings
        public string St0GetSetting = "Select * from FCALC where ID=%1;";
        /// <summary>
        /// Lists only employees whose EMPNR is above zero, in ID order.
        /// </summary>
        public string St0GetEmp = "Select ID,EMPNR from EMP where EMPNR > 0 order by ID ASC;";
        public string St0SetPause = "Update FCALC SET STATECURRENT = %2 where ID=%1;";
        /// <summary>
        /// First(1) limits the result to at most one row of CALCCC, as in the CALCPROJ string
        /// below.
        /// </summary>
        public string St0_BuildCALCCC = "Select First(1) * from CALCCC;";
        public string St0_BuildCALCPROJECT = "Select First(1) * from CALCPROJ;";
        // State 1 strings
        public string St1_AnythingInCalcDaily = "Select DISTINCT P_DATE from CALCDAILY where EMPNR = %1 and COUNTED <> 0 order by P_DATE ASC;";
        /// <summary>
        /// COUNTED = 10 marks rows: St1_SetCalcDaily sets the mark for a day, this string reads the
        /// marked rows and St1_DeleteCalcDaily removes them.
        /// </summary>
        public string St1_GetCalcDaily = "Select * from CALCDAILY where COUNTED = 10 and EMPNR = %1 and P_DATE = '%2';";
        public string St1_SetCalcDaily = "Update CALCDAILY SET COUNTED = 10 where EMPNR = %1 and P_DATE = '%2';";
        public string St1_GetEmp = "Select EMPNR, ACTIVE_FROM, ACTIVE_TO from EMP where EMPNR = %1;";
        public string St1_CreateRecord = "Select RES from CREATE_EMPTYPUNCHRECORD(%1,'%2');";
        public string St1_GetUncounteddays = "Select Distinct P_DATE from PUNCHES where EMP = %1 and COUNTED = 1 order by P_DATE;";
        public string St1_GetPunches = "Select * from PUNCHES where EMP = %1 and P_DATE = '%2' order by P_TIME;";
        public string St1_GetPunchesFunc = "Select * from FCALC_GETUNCOUNTED_DAY(%1,'%2');";
        public string St1_GetTclsTransfer = "Select TCLSNR,PDATE from TCLSTRANSFER where EMPNR=%1 and PDATE >= '%2' and PDATE <='%3';";
        public string St1_DelTclsTransfer = "Delete from TCLSTRANSFER where EMPNR = %1 and PDATE = '%2';";
        public string St1_InsTclsTransfer = "Insert into TCLSTRANSFER (EMPNR,PDATE,TCLSNR) VALUES (%1,'%2',%3);";
        public string St1_SetPunchesCalc = "Select * from FCALC_SETCALCULATED_DAY(%1,'%2',%3,%4);";
        /// <summary>
        /// Rows with CODETYPE 'BS' survive this delete, so recalculating a day keeps them.
        /// </summary>
        public string St1_DeleteDailyCalc = "Delete from CALCDAILY where EMPNR = %1 and P_DATE = '%2' and CODETYPE <> 'BS';"; // Delete old calculation
        public string St1_GetSchedule = "Select * from GET_SCHEDULE(%1,'%2',1);";
        public string St1_GetTCLS = "Select ID, PARTOFWORKEDTIME, ABSENCE, OVERNIGHT, INSIDEINOUT from TCLS;";
        public string St1_GetACK = "Select ID,TCLS_ID, MULTIPEL, ROWNR, PRIM_KEY from PCAT order by ID,PRIM_KEY,ROWNR;";
        public string St1_GetPass = "Select * from GET_CALC_DAY_COMPLETE(%1);";
        public string St1_GetBreak = "Select * from BREAK where nr = %1;";
        public string St1_GetOtherPunches = "Select * from PUNCHESROUNDING where nr = %1;";
        // Handle contract for current punch
        public string St1_GetContract = "Select * from GET_EMPL_DAILY_CONTRACT(%1,'%2');";
        public string St1_GetSubcontracts = "Select * from CONTRACT_INSTR where CONTRACT = %1 order by INSTR_NR ASC;";
        public string St1_GetDaytype = "Select Daytype from CALENDERINFO where CALENDER=%1 and CALDATE='%2';";
        /// <summary>
        /// Here %1 is a whole condition, not a value; St1_GetContractDTcond fits it, so Daytype 3
        /// gives "where Daytype = 3 and Subcontract = ...". DESC order with First(1) picks the
        /// highest matching Daytype.
        /// </summary>
        public string St1_GetContractDaytypenr = "Select First(1) Nr from Contract_Daytype where %1 and Subcontract = %2 order by Daytype DESC;";
        public string St1_GetContractDTcond = "Daytype = %1";
        public string St1_GetInstructions = "Select * from DAYTYPE_INSTR where CONTROL_DAYTYPENR = %1 order by INSTR_NR;";
        public string St1_GetConditions = "Select * from DAYTYPE_CONDITION where DAYTYPE = %1 order by INSTR_NR, ROWNR;";
        // Handler instructions
        public string St1_Recalcday = "Select RES from RECOUNT_PUNCHES(%1,'%2');";
        public string St1_SaveExceptions = "Update Punches Set P_EXC = %3 where EMP = %1 and P_Date = '%2';";
        public string St1_SaveRoundedPunch = "Update Punches Set P_ROUNDED_TIME = %4 where EMP = %1 and P_Date = '%2' and NR = %3;";
        /// <summary>
        /// Two-digit tokens keep placeholders from being prefixes of each other: %1 is the start of
        /// %10 to %13, while %01 is not the start of %10. Only %02 and %03 are quoted text.
        /// St1_InsertCalcDaily uses the same text.
        /// </summary>
        public string St1_SaveInstrResult = "Insert into CALCDAILY (EMPNR,P_DATE, CODETYPE,CODENR,VAL1,VAL2,VAL3,COUNTED,SHIFT,PASS,AGRNO,CONTRACT,SHIFTNR) VALUES (%01,'%02','%03',%04,%05,%06,%07,%08,%09,%10,%11,%12,%13);";
        // Handle sickness
        public string St1_GetCalcSick = "Select * from SPECIALRULES where AGR_REF = %1 and INSTR=0;";
        public string St1_DelSick = "Delete from CalcSick where EMPNR = %1 and P_DATE = '%2';";
        public string St1_GetSickPeriod = "Select P_DATE, KARENS, SICKDAYNR from CALCSICK where EMPNR = %1 and P_DATE >= '%2' and P_DATE <= '%3' order by P_DATE DESC;";
        public string St1_InsertCalcSick = "Select * from INSERT_SICKNESS(%1,'%2',%3,%4);";
        public string St1_SickFuture = "Select First(1) P_DATE from CALCSICK where EMPNR = %1 and P_DATE > '%2' order by P_DATE ASC;";
        // Handle OB
        public string St1_GetOB = "Select * from GET_OBSUBRULE(%1,'%2');";
        /// <summary>
        /// Reads the same PUNCHESCC table as St1_GetProj_Punches; only the PUNCHCODE pair differs,
        /// 20/21 here and 30/31 there, both in time order.
        /// </summary>
        public string St1_GetCC_Punches = "Select * from PUNCHESCC where Emp = %1 and P_DATE = '%2' and (PUNCHCODE = 20 or PUNCHCODE = 21) Order by P_TIME ASC;";
        public string St1_GetDefCC = "Select COSTCENTER from Emp where EMPNR = %1;";
        // Handle Projects
        public string St1_GetProj_Punches = "Select * from PUNCHESCC where Emp = %1 and P_DATE = '%2' and (PUNCHCODE = 30 or PUNCHCODE = 31) Order by P_TIME ASC;";
        // Handle Timebanks
        public string St1_GetTimeBanks = "Select Nr From AGR_TIMEBANKS where AGR_REF = %1 and STARTDATE <= '%2' and ENDDATE >= '%2' order by NR ASC;";
        public string St1_GetTB = "Select * from TIMEBANK where NR = %1;";
        // Get rate for employee
        public string St1_GetEmpRate = "Select First(1) RATE,CURRENCY from EMPL_RATE where EMPNR = %1 and FROMDATE <= '%2' and TODATE >= '%2' order by PRIO ASC;";
        /// <summary>
        /// Sorted by REF_CURR with the newest VALIDFROM first, so the first row for each currency
        /// is its latest rate valid on the date.
        /// </summary>
        public string St1_GetCurrRates = "Select * from CURRRATES where VALIDFROM <= '%1' order by REF_CURR, VALIDFROM DESC;";
        // Get Cost settings
        public string St1_GetCOST_PCAT = "Select * from COST_PCAT order by COST_REF, PCAT_ID;";
        // Saving result from instructions
        public string St1_DeleteCalcDaily = "Delete from CALCDAILY where COUNTED = 10 and EMPNR = %1 and P_DATE = '%2';";
        public string St1_InsertCalcDaily = "Insert into CALCDAILY (EMPNR,P_DATE, CODETYPE,CODENR,VAL1,VAL2,VAL3,COUNTED,SHIFT,PASS,AGRNO,CONTRACT,SHIFTNR) VALUES (%01,'%02','%03',%04,%05,%06,%07,%08,%09,%10,%11,%12,%13);";
        public string St1_DeleteCalcCC = "Delete from CALCCC where EMPNR = %1 and P_DATE = '%2';";
        /// <summary>
        /// START is a double-quoted identifier, so it matches the column name exactly as written in
        /// upper case; CALCPROJ below uses the same form.
        /// </summary>
        public string St1_InsertCalcCC = "Insert into CALCCC (EMPNR,P_DATE, CC, \"START\",STOP,AMOUNT,CODENR,CODETYPE) VALUES (%01,'%02',%03,%04,%05,%06,%07,'%08');";
        public string St1_DeleteCalcProj = "Delete from CALCPROJ where EMPNR = %1 and P_DATE = '%2';";
        public string St1_InsertCalcProj = "Insert into CALCPROJ (EMPNR,P_DATE, PROJ, \"START\",STOP,AMOUNT,CODENR,CODETYPE) VALUES (%01,'%02',%03,%04,%05,%06,%07,'%08');";
        public string St1_SaveCalcDaily = "Select RES from SAVECALC(%1,'%2');";
        /// <summary>
        /// Calls the same function as St1_SetPunchesCalc with the same four tokens but reads only
        /// the RES column.
        /// </summary>
        public string St1_SetPunchesCalculated = "Select RES from FCALC_SETCALCULATED_DAY(%1,'%2',%3,%4);";
        // State 2 strings
        public string St2_GetPeriodRecount = "Select * from PERIODRECOUNT order by P_DATE ASC;";
        public string St2_GetMainAgreement = "Select AGREEMENT from EMP where EMPNR = %1;";
        public string St2_DeletePeriodRecount = "Delete from PERIODRECOUNT where EMPNR=%1;";
        /// <summary>
        /// Picks the latest pay period that started on or before the date.
        /// </summary>
        public string St2_GetPayperiod = "Select First(1) * from AGR_PAYPERIOD where AGR_REF = %1 and Startdate <= '%2' order by Startdate Desc;";
        /// <summary>
        /// State 1 marks the range being recounted. St2_SetPeriodCounted deletes only State 1 rows,
        /// so it must follow this update, and rows added meanwhile by St2_InsertPeriodRecount with
        /// State 0 stay for a later run.
        /// </summary>
        public string St2_StartRecount = "Update PeriodRecount Set State = 1 where Empnr = %1 and P_date >= '%2' and P_date <= '%3';";
        public string St2_GetCalcDaily = "Select * from CalcDaily where Empnr = %1 and P_DATE >= '%2' and P_DATE <= '%3';";
        public string St2_GetCalcCC = "Select * from CalcCC where Empnr = %1 and P_DATE >= '%2' and P_DATE <= '%3';";
        public string St2_SetPeriodCounted = "Delete from PERIODRECOUNT where State = 1 and Empnr = %1 and P_DATE >= '%2' and P_DATE <= '%3';";
        public string St2_InsertPeriodRecount = "Insert into PERIODRECOUNT (EMPNR,P_DATE,STATE) VALUES (%1,'%2',0);";
        // Timebanks
        public string St2_GetTBSettings = "Select * from TIMEBANK;";
        public string St2_GetActiveTB = "Select * from AGR_TIMEBANKS where AGR_REF = %1 order by Nr ASC, StartDate ASC;";
        /// <summary>
        /// Reads only BO and BS values up to the date, newest first.
        /// </summary>
        public string St2_GetTBValues = "Select TBVAL, TBNR, P_DATE, CODE from Timebank_Value where EMPNR = %1 and (CODE = 'BO' or CODE = 'BS') and P_DATE <= '%2' order by P_DATE DESC;";
        public string St2_SaveTB = "Insert into TIMEBANK_VALUE (EMPNR,P_DATE,CODE,TBVAL,TBNR) VALUES (%1,'%2','%3',%4,%5);";
        /// <summary>
        /// Keeps BS rows, which St2_GetTBValues still reads afterwards.
        /// </summary>
        public string St2_DeleteTB = "Delete from TIMEBANK_VALUE where CODE <> 'BS' and Empnr = %1 and P_DATE >= '%2' and P_DATE <= '%3';";
        // OT Transfer
        public string St2_GetAckIds = "Select ID,ROWNR from PCAT where (ROWNR = %1 or Rownr = %2) and PRIM_KEY = 0;";
        public string St2_GetOTSettings = "Select * from AGR_OTPAYMENT where AGR_REF = %1;";
        public string St2_GetOTTRansfer = "Select * from OTTRANSFER where Empnr = %1 and OT_START >= '%2' and OT_START <= '%3';";
        /// <summary>
        /// Deletes the same OT_START range that St2_GetOTTRansfer reads.
        /// </summary>
        public string St2_DeleteOTTransfer = "Delete from OTTRANSFER where EMPNR = %1 and OT_START >= '%2' and OT_START <= '%3';";
        public string St2_InsertOTTransfer = "Insert into OTTRANSFER (EMPNR,OT_START,OT_END,CODENR,CODETYPE,AMOUNT) VALUES (%1,'%2','%3',%4,'%5',%6);";
        // Balance settings
        public string St2_GetBalSetting = "Select * from AGR_BALANCE where AGR_REF = %1;";
        public string St2_GetCostPcat = "Select * from COST_PCAT order by COST_REF";
        public string St2_defCC = "Select COSTCENTER from EMP where EMPNR = %1";
        /// <summary>
        /// %3 is compared with Fromdate and %2 with Todate, so a rate matches when its period
        /// overlaps the range %2..%3 anywhere, not only when it covers all of it.
        /// </summary>
        public string St2_GetEmplRate = "Select Fromdate, Todate, Rate, Currency from EMPL_RATE where EMPNR = %1 and Fromdate <= '%3' and Todate >= '%2';";
        public string St2_GetCurrRates = "Select * from CURRRATES;";
        public string St2_DeleteOldPeriod = "Delete from PERIOD where EMPNR = %1 and P_DATE >= '%2' and P_DATE <= '%3';";
        public string St2_InsertPeriod = "Insert into PERIOD (EMPNR,CC,CODE,VAL,NR, P_DATE) VALUES (%1,%2,'%3',%4,%5,'%6');";
        // Shiftmovie stereing
        public string ShiftM_GetShift = "Select * from Shift where NR = %1;";
        public string ShiftM_GetPassInOut = "Select In1, Out1 from PASS where NR = %1;";
    }
}
