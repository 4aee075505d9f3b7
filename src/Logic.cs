/*
 * Copies master tables from a server database into one lane's local database and records the day's
 * changes in a server history table. UpdateMasterData reads the lane's pending entries from
 * DTSLTablesList. It sends the plaza, sub-class and shift tables through UpdateOtherMasterData,
 * which inserts them row by row with stored procedures, and copies other tables with a truncate
 * and bulk insert. Finished entries are archived and set to TFDStatus 0. When history is on, each
 * entry's rows modified today go to ManageHistory, which stores a versioned JSON snapshot per row.
 * The class keeps no state of its own: everything is coordinated through the two databases and
 * ConfigHelper settings.
 */
using System;
using System.Data;
using RalleLor.DataSynchronization.Model;
using System.Globalization;
using System.Linq;
using NHibernate.Cache;
using System.Threading;
using UsersModel = RalleLor.DataSynchronization.Model.UserInfo;
using ConfigModel = RalleLor.DataSynchronization.Model.LaneConfiguration;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace RalleLor.DataSynchronization
{
    /// <summary>
    /// Stateless holder of static sync routines, so callers need no instance and calls share
    /// nothing but the databases and ConfigHelper.Config.
    /// </summary>
    public class Logic
    {
        /// <summary>
        /// Processes every pending DTSLTablesList entry for LaneID, reading from objServerDB and
        /// writing to a local database built from DataSource and Database. Each entry is handled in
        /// its own try block, so one failing table is logged and the loop moves on to the next. The
        /// method returns 1 whether or not any table succeeded. Failures show only in the log and
        /// in entries that stay at TFDStatus 1, which are picked up again on the next run.
        /// </summary>
        public static int UpdateMasterData(string DataSource, string Database, int LaneID, string objServerDB)
        {
            try
            {
                DataTable Dt = null;
                int TableValue = 0;
                string TableName = "";
                string TableDesc = "";
                string TableType = "";
                string Querystr = "";
                string LaneTableQuery = "";
                int ProjectId = 0;
                int PlazaId = 0;
                int DtslId = 0;
                bool ISFirsttime = true;
                // The local connection string takes four format arguments: server, database, login
                // and password. The login pair is chosen by IsDataSynchType, with "2" selecting
                // one account and any other value the other.
                string objLocalDb = string.Format(ConfigHelper.Config.LocalConString, DataSource, Database,
                            ConfigHelper.Config.IsDataSynchType.Equals("2") ? "qualixadmin" : "rallelorLaneApp",
                            ConfigHelper.Config.IsDataSynchType.Equals("2") ? "<LOCAL_ADMIN_DB_PASSWORD>" : "<LOCAL_LANE_DB_PASSWORD>");

                // Only entries still pending (TFDStatus = 1) for this lane are read. The column
                // order of this SELECT fixes the indexes 0 to 8 used when each row is unpacked
                // below, so the two must change together.
                DataTable AllTableNames = DBLogic.GetDataTableByQuery("SELECT TableValue,TablesName,Description,TableFieldsList,TableType,LaneTableQuery,ProjectID,PlazaID,DTSLID from DTSLTablesList WHERE TFDStatus = 1 AND LaneNo=" + LaneID.ToString() + ";", objServerDB);

                // Each returned element is treated as an object array holding one row's values in
                // SELECT order. A null or empty result skips the loop, and the method returns 1
                // without doing any work.
                var TablesNameList = MySqlHelper.ConvertList(AllTableNames);
                if (TablesNameList != null && TablesNameList.Length > 0)
                {
                    foreach (var TableRow in TablesNameList)
                    {
                        try
                        {

                            // These variables are declared outside the loop, so a value not
                            // reassigned here would carry over from the previous table. Every
                            // column is reassigned for each row. If a conversion throws, the catch
                            // logs TableName from the previous row.
                            TableValue = Convert.ToInt32(((object[])TableRow)[0]);
                            TableName = Convert.ToString(((object[])TableRow)[1]);
                            TableDesc = Convert.ToString(((object[])TableRow)[2]);
                            Querystr = Convert.ToString(((object[])TableRow)[3]);
                            TableType = Convert.ToString(((object[])TableRow)[4]);
                            LaneTableQuery = Convert.ToString(((object[])TableRow)[5]);
                            ProjectId = Convert.ToInt32(((object[])TableRow)[6]);
                            PlazaId = Convert.ToInt32(((object[])TableRow)[7]);
                            DtslId = Convert.ToInt32(((object[])TableRow)[8]);
                            // Type "M" tables get a generated SELECT of the stored field list from
                            // the same-named table. Every other type runs its LaneTableQuery text
                            // exactly as stored. For example, TableFieldsList "a,b" on table t
                            // gives "SELECT a,b FROM t;".
                            string Query = (TableType.Trim().ToUpper().Equals("M") ? "SELECT " + Querystr + " FROM " + TableName + ";" : LaneTableQuery);

                            // The result decides the path below. 1 means plaza, sub-class or shift
                            // was handled row by row and is flagged done at once. 0 means another
                            // table, and -1 means the special handler threw. Both 0 and -1 fall
                            // through to the generic bulk copy.
                            int RtUpdate = UpdateOtherMasterData(TableValue, objServerDB, objLocalDb, TableName, LaneID);
                            if (RtUpdate.Equals(1))
                            {
                                // The archive copy is taken before the status update, so the
                                // history row keeps the entry as it was while pending, with
                                // TFDStatus still 1. Reversing these two statements would archive
                                // the cleared status instead.
                                DBLogic.ExecuteIUQuery("insert into dtsltableslist_history(ProjectID, PlazaID, DTSLID, TableValue, TablesName, Description, TableType, LaneNo, TFDStatus, TableFieldsList, LaneTableQuery, AddedDate) Select ProjectID, PlazaID, DTSLID, TableValue, TablesName, Description, TableType, LaneNo, TFDStatus,TableFieldsList, LaneTableQuery, now() from dtsltableslist where TableValue = " + TableValue.ToString() + " and LaneNo = " + LaneID.ToString() + "; ", objServerDB);
                                DBLogic.ExecuteIUQuery("UPDATE DTSLTablesList SET TFDStatus = 0 WHERE LaneNo = " + LaneID.ToString() + " AND TableValue = " + TableValue.ToString(), objServerDB);
                            }


                            if (RtUpdate != 1)
                            {
                                if (TableValue.Equals((int)ConstantValue.OperationTable.laneconfigdetails))
                                {
                                    // All semicolons are removed and a WHERE clause is appended,
                                    // so the stored query must not already have a WHERE clause or
                                    // a trailing clause after FROM. For example, "SELECT a,b FROM
                                    // t;" with lane 7 becomes "SELECT a,b FROM t WHERE IsDefault=1
                                    // AND TollLaneID=7".
                                    Query = Query.Replace(";", "") + " WHERE IsDefault=1 AND TollLaneID=" + LaneID.ToString();
                                }

                                // LaneDt feeds the local copy. Dt is kept for ManageHistory
                                // further down. An empty result leaves the local table untouched,
                                // and the entry stays pending.
                                DataTable LaneDt = DBLogic.GetDataTableByQuery(Query, objServerDB);
                                Dt = DBLogic.GetDataTableByQuery(Query, objServerDB);
                                if (LaneDt != null && LaneDt.Rows.Count > 0)
                                {
                                    // Rows read from posusersaccount on the server are written
                                    // into the local table laneposaccountr. Every other table
                                    // keeps the same name on both sides. This renamed value is
                                    // also what ManageHistory and the logs receive.
                                    TableName = TableName == "posusersaccount" ? "laneposaccountr" : TableName;
                                    // The local table is emptied first, so the bulk insert
                                    // replaces its contents instead of adding to them.
                                    DBLogic.ExecuteIUQuery("TRUNCATE TABLE " + TableName + ";", objLocalDb);

                                    // The bulk insert is awaited synchronously. A failed insert
                                    // leaves the table pending, so it is tried again next run.
                                    bool val = MySqlHelper.BulkDataInsert(LaneDt, objLocalDb, TableName).Result;


                                    // Releases the copied rows once they are in the local
                                    // database. Dt still holds its own copy for the history step.
                                    LaneDt.Clear();


                                    // Type "O" tables are never flagged done here, so they are
                                    // truncated and copied again on every run until their entry is
                                    // changed on the server.
                                    if (val && !TableType.Trim().ToUpper().Equals("O") && ISFirsttime)
                                    {
                                        DBLogic.ExecuteIUQuery("insert into dtsltableslist_history(ProjectID, PlazaID, DTSLID, TableValue, TablesName, Description, TableType, LaneNo, TFDStatus, TableFieldsList, LaneTableQuery, AddedDate) Select ProjectID, PlazaID, DTSLID, TableValue, TablesName, Description, TableType, LaneNo, TFDStatus,TableFieldsList, LaneTableQuery, now() from dtsltableslist where TableValue = " + TableValue.ToString() + " and LaneNo = " + LaneID.ToString() + "; ", objServerDB);
                                        DBLogic.ExecuteIUQuery("UPDATE DTSLTablesList SET TFDStatus = 0 WHERE LaneNo = " + LaneID.ToString() + " AND TableValue = " + TableValue.ToString(), objServerDB);
                                        ConfigHelper.WriteLog("(UpdateMasterData() LaneID=" + LaneID.ToString() + ", TableName=" + TableName + ") = Data Synch Successfully", true, 0);

                                        if (TableValue.Equals((int)ConstantValue.OperationTable.laneconfigration))
                                        {
                                            // After the lane configuration table is copied, the
                                            // local mlaneconfiguration rows are set so that the
                                            // column named by ShiftCreationNo is 1 for this lane
                                            // and 0 for every other lane. Both UPDATE statements
                                            // are sent as one batch.
                                            DBLogic.ExecuteIUQuery("UPDATE mlaneconfiguration SET "+ConstantValue.LaneConfiguration.ShiftCreationNo+" = 1 WHERE TollLaneID = " + LaneID.ToString() + "; UPDATE mlaneconfiguration SET "+ConstantValue.LaneConfiguration.ShiftCreationNo+" = 0 WHERE TollLaneID != " + LaneID.ToString() + ";", objLocalDb);
                                        }

                                    }
                                }
                            }

                            // History is written for every listed entry when the setting is "1",
                            // whether or not the copy above succeeded or the entry was flagged
                            // done.
                            if (ConfigHelper.Config.IsHistoryMaintain == "1")
                            {
                                string Select_str = "";
                                // Plaza, sub-class and shift entries skip the generic branch that
                                // loads Dt. Without these reloads, Dt would still hold the
                                // previous table's rows, or null on the first pass, when it is
                                // passed to ManageHistory.
                                if (TableValue == (int)ConstantValue.MasterDataID.Plaza)
                                {
                                    Select_str = "Select * from mplazas";
                                    Dt = DBLogic.GetDataTableByQuery(Select_str, objServerDB);
                                }
                                else if (TableValue == (int)ConstantValue.MasterDataID.SubClass)
                                {
                                    Select_str = "Select * from mclassessub";
                                    Dt = DBLogic.GetDataTableByQuery(Select_str, objServerDB);
                                }
                                else if (TableValue == (int)ConstantValue.MasterDataID.Shift)
                                {
                                    Select_str = "Select * from moperationshift";
                                    Dt = DBLogic.GetDataTableByQuery(Select_str, objServerDB);
                                }
                                ManageHistory(objServerDB, Dt, ProjectId, PlazaId, DtslId, TableValue, TableName, TableDesc, TableType, LaneID);
                            }

                        }
                        catch (Exception e1)
                        {
                            // Catching per table keeps the foreach running, so the remaining
                            // entries are still synced after one fails.
                            ConfigHelper.WriteLog("(UpdateMasterData() LaneID=" + LaneID.ToString() + ", TableName=" + TableName + ") = " + e1.Message, false, 0);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Reached only when reading or unpacking the entry list itself throws, because
                // per-table errors are caught inside the loop.
                ConfigHelper.WriteLog("(UpdateMasterData() LaneID=" + LaneID.ToString() + ") = " + e.Message, false, 0);
            }
            return 1;
        }

        /// <summary>
        /// Returns 1 when TableValue is plaza, sub-class or shift and the handler finishes, 0 for
        /// any other table, and -1 if anything throws. If the server table is empty, the local
        /// table is not truncated but 1 is still returned, so the caller flags the entry done and
        /// the local data stays as it was. LaneID is used only in the log message.
        /// </summary>
        private static int UpdateOtherMasterData(int TableValue, string Server, string Local, string TableName, int LaneID = 0)
        {
            int Rt = -1;
            try
            {
                switch (TableValue)
                {
                    case (int)ConstantValue.MasterDataID.Plaza: // for Plaza
                        DataTable Dt = DBLogic.GetDataTableByQuery("Select * from mplazas", Server);
                        // The truncate happens only when the server returned rows, so an empty or
                        // failed read never wipes the local table.
                        if (Dt != null && Dt.Rows.Count > 0)
                        {
                            DBLogic.ExecuteIUQuery("TRUNCATE TABLE " + TableName + ";", Local);
                            for (int RowIndex = 0; RowIndex < Dt.Rows.Count; RowIndex++)
                            {
                                Plaza objMaster = new Plaza();
                                // Convert.ToInt32, Convert.ToDecimal and Convert.ToDateTime throw
                                // on a DBNull column value, which aborts the rest of the table
                                // with -1. Convert.ToString turns DBNull into an empty string.
                                // Only the columns read with "as" may be null.
                                objMaster.PlazaID = Convert.ToInt32(Dt.Rows[RowIndex]["PlazaID"]);
                                objMaster.ProjectID = Convert.ToInt32(Dt.Rows[RowIndex]["ProjectID"]);
                                objMaster.PlazaCode = Convert.ToString(Dt.Rows[RowIndex]["PlazaCode"]);
                                objMaster.Description = Convert.ToString(Dt.Rows[RowIndex]["Description"]);
                                objMaster.ShortDescription = Convert.ToString(Dt.Rows[RowIndex]["ShortDescription"]);
                                objMaster.PlazaName = Convert.ToString(Dt.Rows[RowIndex]["PlazaName"]);
                                objMaster.FromDist = Convert.ToString(Dt.Rows[RowIndex]["FromDist"]);
                                objMaster.ToDist = Convert.ToString(Dt.Rows[RowIndex]["ToDist"]);
                                objMaster.PlazaAddress = Convert.ToString(Dt.Rows[RowIndex]["PlazaAddress"]);
                                objMaster.ServerIPAddress = Convert.ToString(Dt.Rows[RowIndex]["ServerIPAddress"]);
                                objMaster.Address = Convert.ToString(Dt.Rows[RowIndex]["Address"]);
                                objMaster.Phone = Convert.ToString(Dt.Rows[RowIndex]["Phone"]);
                                objMaster.TotalLanes = Convert.ToInt32(Dt.Rows[RowIndex]["TotalLanes"]);
                                objMaster.TotalUPLanes = Convert.ToInt32(Dt.Rows[RowIndex]["TotalUPLanes"]);
                                objMaster.TotalDownLanes = Convert.ToInt32(Dt.Rows[RowIndex]["TotalDownLanes"]);
                                objMaster.Latitude = Convert.ToDecimal(Dt.Rows[RowIndex]["Latitude"]);
                                objMaster.Longitude = Convert.ToDecimal(Dt.Rows[RowIndex]["Longitude"]);
                                objMaster.GeoCode = Convert.ToString(Dt.Rows[RowIndex]["GeoCode"]);
                                objMaster.AgencyCode = Convert.ToString(Dt.Rows[RowIndex]["AgencyCode"]);
                                objMaster.PlazaLoc = Convert.ToString(Dt.Rows[RowIndex]["PlazaLoc"]);
                                objMaster.IsVartual = Convert.ToInt32(Dt.Rows[RowIndex]["IsVartual"]);
                                objMaster.IsSource = Convert.ToInt32(Dt.Rows[RowIndex]["IsSource"]);
                                objMaster.PlazaType = Convert.ToString(Dt.Rows[RowIndex]["PlazaType"]);
                                objMaster.PlazaUnder = Convert.ToString(Dt.Rows[RowIndex]["PlazaUnder"]);
                                objMaster.PlazaChaniesNo = Convert.ToString(Dt.Rows[RowIndex]["PlazaChaniesNo"]);
                                objMaster.PlazaOwner = Convert.ToString(Dt.Rows[RowIndex]["PlazaOwner"]);
                                objMaster.OSIID = Convert.ToInt32(Dt.Rows[RowIndex]["OSIID"]);
                                objMaster.SIPCBPosition = Convert.ToInt32(Dt.Rows[RowIndex]["SIPCBPosition"]);
                                objMaster.OSIPlazaID = Convert.ToInt32(Dt.Rows[RowIndex]["OSIPlazaID"]);
                                objMaster.PlazaOrder = Convert.ToInt32(Dt.Rows[RowIndex]["PlazaOrder"]);
                                objMaster.Distance = Convert.ToDecimal(Dt.Rows[RowIndex]["Distance"]);
                                objMaster.PlazaDirection = Convert.ToInt32(Dt.Rows[RowIndex]["PlazaDirection"]);
                                objMaster.PlazaAPIPath = Convert.ToString(Dt.Rows[RowIndex]["PlazaAPIPath"]);
                                // A plaza without a logo, approval or modification keeps it null.
                                objMaster.ReceiptLogo = Dt.Rows[RowIndex]["ReceiptLogo"] as byte[];
                                objMaster.CPlazaID = Convert.ToInt32(Dt.Rows[RowIndex]["CPlazaID"]);
                                objMaster.Active = Convert.ToInt32(Dt.Rows[RowIndex]["Active"]);
                                objMaster.AddedBy = Convert.ToInt32(Dt.Rows[RowIndex]["AddedBy"]);
                                objMaster.AddedDate = Convert.ToDateTime(Dt.Rows[RowIndex]["AddedDate"]);
                                objMaster.isApproved = Convert.ToInt32(Dt.Rows[RowIndex]["isApproved"]);
                                // The "as DateTime?" cast turns DBNull into null instead of
                                // throwing, so rows that were never approved or modified still
                                // insert.
                                objMaster.ApprovedDate = Dt.Rows[RowIndex]["ApprovedDate"] as DateTime?;
                                objMaster.ApprovedBy = Convert.ToInt32(Dt.Rows[RowIndex]["ApprovedBy"]);
                                objMaster.ModifyBy = Convert.ToInt32(Dt.Rows[RowIndex]["ModifyBy"]);
                                objMaster.ModifyDate = Dt.Rows[RowIndex]["ModifyDate"] as DateTime?;

                                // Each row is sent separately through the stored procedure. If a
                                // later row throws, the rows already sent stay in the truncated
                                // local table and the catch returns -1.
                                DBLogic.ExecuteProcedure_Plaza(objMaster, "USP_Insert_Plaza_Data", Local, 0);
                            }

                        }
                        Rt = 1;
                        break;
                    case (int)ConstantValue.MasterDataID.SubClass: //SubClass Creation
                        {
                            DataTable SubClassDt = DBLogic.GetDataTableByQuery("Select * from mclassessub", Server);
                            if (SubClassDt != null && SubClassDt.Rows.Count > 0)
                            {
                                DBLogic.ExecuteIUQuery("TRUNCATE TABLE " + TableName + ";", Local);
                                for (int RowIndex = 0; RowIndex < SubClassDt.Rows.Count; RowIndex++)
                                {
                                    MClassSub objMaster = new MClassSub();
                                    objMaster.SubClassID = Convert.ToInt32(SubClassDt.Rows[RowIndex]["SubClassID"]);
                                    objMaster.ClassID = Convert.ToInt32(SubClassDt.Rows[RowIndex]["ClassID"]);
                                    objMaster.Description = Convert.ToString(SubClassDt.Rows[RowIndex]["Description"]);
                                    objMaster.ShortDescription = Convert.ToString(SubClassDt.Rows[RowIndex]["ShortDescription"]);
                                    objMaster.MaxWeight = Convert.ToInt32(SubClassDt.Rows[RowIndex]["MaxWeight"]);
                                    // A sub-class without an image keeps it null.
                                    objMaster.ImageName = SubClassDt.Rows[RowIndex]["ImageName"] as byte[];
                                    objMaster.IsOverloaded = Convert.ToInt32(SubClassDt.Rows[RowIndex]["IsOverloaded"]);
                                    objMaster.VehicleHeight = Convert.ToDecimal(SubClassDt.Rows[RowIndex]["VehicleHeight"]);
                                    objMaster.VehicleAxle = Convert.ToInt32(SubClassDt.Rows[RowIndex]["VehicleAxle"]);
                                    objMaster.SubClassOrder = Convert.ToInt32(SubClassDt.Rows[RowIndex]["SubClassOrder"]);
                                    objMaster.Active = Convert.ToInt32(SubClassDt.Rows[RowIndex]["Active"]);
                                    objMaster.AddedBy = Convert.ToInt32(SubClassDt.Rows[RowIndex]["AddedBy"]);
                                    objMaster.AddedDate = Convert.ToDateTime(SubClassDt.Rows[RowIndex]["AddedDate"]);
                                    objMaster.isApproved = Convert.ToInt32(SubClassDt.Rows[RowIndex]["isApproved"]);
                                    objMaster.ApprovedDate = SubClassDt.Rows[RowIndex]["ApprovedDate"] as DateTime?;
                                    objMaster.ApprovedBy = Convert.ToInt32(SubClassDt.Rows[RowIndex]["ApprovedBy"]);
                                    objMaster.ModifyBy = Convert.ToInt32(SubClassDt.Rows[RowIndex]["ModifyBy"]);
                                    objMaster.ModifyDate = SubClassDt.Rows[RowIndex]["ModifyDate"] as DateTime?;
                                    objMaster.ShortcutKey = Convert.ToString(SubClassDt.Rows[RowIndex]["ShortcutKey"]);
                                    objMaster.IsExempted = Convert.ToInt32(SubClassDt.Rows[RowIndex]["IsExempted"]);
                                    objMaster.NextOverloadClassID = Convert.ToInt32(SubClassDt.Rows[RowIndex]["NextOverloadClassID"]);
                                    objMaster.IsfareRequired = Convert.ToInt32(SubClassDt.Rows[RowIndex]["IsfareRequired"]);

                                    DBLogic.ExecuteProcedure_SubClass(objMaster, "USP_Insert_SubClass_Data", Local, 0);
                                }

                            }
                            // 1 is returned even when mclassessub was empty, matching the plaza
                            // case.
                            Rt = 1;
                            break;
                        }
                    case (int)ConstantValue.MasterDataID.Shift:
                        {
                            DataTable ShiftDt = DBLogic.GetDataTableByQuery("Select * from moperationshift", Server);
                            if (ShiftDt != null && ShiftDt.Rows.Count > 0)
                            {
                                DBLogic.ExecuteIUQuery("TRUNCATE TABLE " + TableName + ";", Local);
                                for (int RowIndex = 0; RowIndex < ShiftDt.Rows.Count; RowIndex++)
                                {
                                    MOperationShift objShift = new MOperationShift();
                                    objShift.ShiftID = Convert.ToInt32(ShiftDt.Rows[RowIndex]["ShiftID"]);
                                    objShift.ShiftsType = Convert.ToString(ShiftDt.Rows[RowIndex]["ShiftsType"]);
                                    objShift.ShiftsStartTime = Convert.ToString(ShiftDt.Rows[RowIndex]["ShiftsStartTime"]);
                                    objShift.ShiftsEndTime = Convert.ToString(ShiftDt.Rows[RowIndex]["ShiftsEndTime"]);
                                    objShift.ShiftsDescription = Convert.ToString(ShiftDt.Rows[RowIndex]["ShiftsDescription"]);
                                    objShift.Active = Convert.ToInt32(ShiftDt.Rows[RowIndex]["Active"]);
                                    objShift.AddedBy = Convert.ToInt32(ShiftDt.Rows[RowIndex]["AddedBy"]);
                                    objShift.AddedDate = Convert.ToDateTime(ShiftDt.Rows[RowIndex]["AddedDate"]);
                                    objShift.isApproved = Convert.ToInt32(ShiftDt.Rows[RowIndex]["isApproved"]);
                                    objShift.ApprovedDate = ShiftDt.Rows[RowIndex]["ApprovedDate"] as DateTime?;
                                    objShift.ApprovedBy = Convert.ToInt32(ShiftDt.Rows[RowIndex]["ApprovedBy"]);
                                    objShift.ModifyBy = Convert.ToInt32(ShiftDt.Rows[RowIndex]["ModifyBy"]);
                                    objShift.ModifyDate = ShiftDt.Rows[RowIndex]["ModifyDate"] as DateTime?;

                                    DBLogic.ExecuteProcedure_Shift(objShift, "USP_Insert_Shift_Data", Local, 0);
                                }

                            }
                            Rt = 1;
                            break;
                        }
                    default:
                        // 0 tells UpdateMasterData to run the generic truncate-and-bulk-insert
                        // copy for this table.
                        Rt = 0;
                        break;
                }
            }
            catch (Exception e)
            {
                // On an exception Rt keeps its initial -1, and that value is what the method
                // returns.
                ConfigHelper.WriteLog("(UpdateOtherMasterData() LaneID=" + LaneID.ToString() + ", TableName=" + TableName + ") = " + e.Message, false, 0);
            }
            return Rt;
        }

        /// <summary>
        /// Writes one mtable_history row per record in Dt whose ModifyDate falls on today's local
        /// date. Each row gets a JSON snapshot and the next version code for TableValue. A null Dt
        /// or a missing ModifyDate column throws, and the catch logs it. The method returns -1 in
        /// every case.
        /// </summary>
        public static int ManageHistory(string ServerDb, DataTable Dt, int ProjectId, int PlazaId, int DtslId, int TableValue, string TableName, string TableDesc, string TableType, int LaneID)
        {
            int Rt = -1;
            try
            {

                int TableId = 0;
                DateTime dtmdate = DateTime.Now;

                string getversionselect = "";
                DataTable versiontable;

                string VersionNo = "";

                // Clone copies the column schema without rows, so newdt can take the filtered rows
                // with the same column names used by the switch below.
                DataTable newdt = Dt.Clone();

                // The filter keeps rows with ModifyDate between 00:00:00 and 23:59:59 of the
                // current local day. Rows with a null ModifyDate do not match and are not
                // recorded.
                var ModifyDateCondition = Dt.Select("ModifyDate >='" + DateTime.Now.ToString("yyyy-MM-dd 00:00:00") + "' AND ModifyDate<='" + DateTime.Now.ToString("yyyy-MM-dd 23:59:59") + "'");
                newdt.Rows.Clear();
                foreach (var dr in ModifyDateCondition)
                {
                    newdt.ImportRow(dr);
                }

                for (int i = 0; i < newdt.Rows.Count; i++)
                {
                    // The latest version is queried again for every row because each insert in
                    // this loop becomes the newest entry. With latest "MPL004" and two new rows,
                    // the first gets MPL005 and the second MPL006. A row skipped by the duplicate
                    // check does not use up a number. The lookup filters only by TableValue, so
                    // the sequence is shared by all lanes and records of that table.
                    getversionselect = "Select Version from mtable_history where TableValue=" + TableValue.ToString() + " order by DateTime desc limit 1;";
                    versiontable = DBLogic.GetDataTableByQuery(getversionselect, ServerDb);

                    // ModifyDate drives both the duplicate check and the stored AddedDate.
                    dtmdate = Convert.ToDateTime(newdt.Rows[i]["ModifyDate"]);

                    if (versiontable.Rows.Count > 0)
                    {
                        DataRow row = versiontable.Rows[0];
                        string ver = row["Version"].ToString();
                        int VersionCodeLength = ver.Length;
                        // The prefix is found by trimming trailing digits. A version with no
                        // trailing digits gives NumberLength 0. Converting the empty substring
                        // then throws, which ends the whole loop through the catch. PadLeft never
                        // truncates, so "MPL999" becomes "MPL1000".
                        int PrefixLength = ver.TrimEnd("0123456789".ToCharArray()).Length;
                        int NumberLength = VersionCodeLength - PrefixLength;

                        // The new version increments the number after the prefix and keeps its
                        // width, so "MPL004" gives "MPL005" and "MPL009" gives "MPL010".
                        int VersionNoInt = Convert.ToInt32(ver.Substring(PrefixLength, NumberLength)) + 1;


                        VersionNo = ver.Substring(0, PrefixLength) + VersionNoInt.ToString().PadLeft(NumberLength, '0');
                    }

                    // The switch picks each table's key column for TableId. It also supplies the
                    // first version code, which is used only when the table has no history yet.
                    // osilanelist and osimappinglist share the OSIID key and differ only in their
                    // starting code.
                    switch (TableValue)
                    {
                        case (int)ConstantValue.OperationTable.project: {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.ProjectTable.ProjectID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MPR001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.plaza:
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.PlazaTable.PlazaID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MPL001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.fasTag:
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.FasTagTable.FasTagID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MF001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.vehicleclass:
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.VehicleClassTable.ClassID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MC001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.vehiclesubclass:
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.VehicleSubClassTable.SubClassID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MCS001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.bankname:
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.BankNameTable.AcqBankID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MFB001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.lanecomponentid:
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.LaneComponentID.TollLaneID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MLC001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.laneconfigdetails:
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.LaneConfigurationDetails.LaneConfigDtlID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MLCD001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.shift:
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.ShiftTable.ShiftID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MOS001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.paymentmeans:
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.PymentMeansTable.PaymentMeansID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MPPM001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.paymentmethod:
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.PaymentMatchodTable.PMethodID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MPM001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.posbinding:
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.PosBindingTable.MPMCID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MPMC001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.operationtype:
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i]["OperationTypeID"]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MPOT001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.lanemode: 
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.LaneModeTable.LaneOptModeID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MLLM001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.lanesetup:
                            {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.LaneSetupTable.LaneOPMID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MLOM001"; }
                            break;
                            }
                        case (int)ConstantValue.OperationTable.incidentalert: 
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.IncidentTable.LIncidentID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MLI001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.receiptmessage: 
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.ReceiptMessageTable.MessageID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MLRM001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.wimconfiguration:
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.WimConfigurationTable.WimConfigID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MLWPP001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.pbvl: 
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.PBVLTable.PBVLID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "PBVL001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.districtvl: 
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.DistrictVLTable.DistrictRegID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MDVL001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.exemptionvl: 
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.ExemptionVLTable.ExemptionRegID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MEVL001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.exemption: 
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.ExemptionTable.ExemptionID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "ME001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.receiptbodylabel: 
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.ReceiptBodyLabelTable.ReceiptBodyLabelID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MLRB001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.userinfo: 
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.UserInfoTable.UserInfoID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MUI001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.fare:
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.FareTable.FareID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MPFD001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.denomination: 
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.DenominationTable.DeniminationID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MD001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.osilanelist: 
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.OSITable.OSIID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MOC001"; }
                            break;
                        }
                        case (int)ConstantValue.OperationTable.osimappinglist: 
                        {
                            TableId = Convert.ToInt32(newdt.Rows[i][ConstantValue.OSITable.OSIID]);
                            if(versiontable.Rows.Count == 0) { VersionNo = "MOMC001"; }
                            break;
                        }
                    }

                    // Serializing the DataTable gives one JSON object per row, keyed by column
                    // name. Columns holding null are left out. Index i lines up with newdt row i
                    // because the whole table is serialized in row order.
                    JArray jArray = JArray.FromObject(newdt, JsonSerializer.CreateDefault(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
                    JToken jTok = jArray[i];
                    string jdata = jTok.ToString(Formatting.Indented);

                    // This looks for an existing history row whose AddedDate text contains the
                    // row's ModifyDate with six fractional digits. If one is found for this lane,
                    // table and record, the row is skipped, so reruns on the same day do not
                    // duplicate history.
                    string select = " Select * from mtable_history where AddedDate like '%" + dtmdate.ToString("yyyy-MM-dd HH:mm:ss.ffffff") + "%' and LaneNo=" + LaneID.ToString() + " and TableValue=" + TableValue.ToString() + " and TableID=" + TableId.ToString() + "; ";

                    DataTable seldt = DBLogic.GetDataTableByQuery(select, ServerDb);

                    if (seldt.Rows.Count == 0)
                    {
                        // Every text value goes through EscapeSql before being placed between
                        // quotes, so quotes inside the JSON snapshot do not end the literal.
                        // AddedDate stores the row's ModifyDate. DateTime stores the insert time,
                        // which the version lookup sorts by.
                        DBLogic.ExecuteIUQuery("INSERT INTO mtable_history(ProjectID, PlazaID, DTSLID, TableValue, TablesName, Description, TableType, LaneNo,TableID, TableRecordList, Version, AddedDate, DateTime) VALUES (" + ProjectId.ToString() + ", " + PlazaId.ToString() + ", " + DtslId.ToString() + ", " + TableValue.ToString() + ", '" + EscapeSql(TableName) + "','" + EscapeSql(TableDesc) + "', '" + EscapeSql(TableType) + "', " + LaneID.ToString() + ", " + TableId.ToString() + ", '" + EscapeSql(jdata) + "', '" + EscapeSql(VersionNo) + "', '" + dtmdate.ToString("yyyy-MM-dd HH:mm:ss.ffff") + "','" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff") + "'); ", ServerDb);
                    }
                }

            }
            catch (Exception e)
            {
                ConfigHelper.WriteLog("(ManageHistory() LaneID=" + LaneID.ToString() + ",TableValue=" + TableValue.ToString() + ") = " + e.Message, false, 0);
            }
            return Rt;
        }

        /// <summary>
        /// Doubles each backslash and each single quote so the value fits inside a quoted SQL
        /// literal; for example it's becomes it''s, and a\b becomes a\\b. Null returns null, which
        /// C# string concatenation treats as empty, so a null argument produces ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Returns dt unchanged. Its effect is on the calling thread, whose culture becomes en-US
        /// with yyyy-MM-dd short dates and 24-hour HH:mm:ss times. After this, any later parsing
        /// and formatting on that thread that does not pass its own format, such as
        /// Convert.ToDateTime or DateTime.ToString(), uses these patterns.
        /// </summary>
        public static DateTime GetCurrentDateTime(DateTime dt)
        {
            CultureInfo provider = new CultureInfo("en-US", true);
            provider.DateTimeFormat.ShortTimePattern = "HH:mm:ss";
            provider.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
            provider.DateTimeFormat.LongTimePattern = "HH:mm:ss";
            // Only the current thread changes. Other threads and tasks keep their own cultures, so
            // each thread that needs these patterns must call this method itself.
            Thread.CurrentThread.CurrentCulture = provider;
            Thread.CurrentThread.CurrentUICulture = provider;
            return dt;
        }

    }
}
