/*
 * Tests the sync jobs against MySQL databases named tollserver, lane1, lane2 and plaza1. Pending
 * work is seeded as dtsltableslist rows with TFDStatus 1. The service is run until the pending
 * count drops. Each test then checks which target databases received data and which rows are still
 * pending. The last test calls Logic.ManageHistory directly to check how change-history versions
 * are numbered.
 */
using System.Data;
using Xunit;
using static RalleLor.DataSynchronization.ConstantValue;

namespace RalleLor.DataSynchronization.Tests
{
    /// <summary>Jobs 2 to 5: the server gate, lane and plaza master-data sync, change history.</summary>
    public class SyncTests
    {
        /// <summary>
        /// Both lanes are active on the same host with separate databases. The lanefastagprocess
        /// flag is 1 for lane 1 and 0 for lane 2, and lane 2 is expected to receive nothing.
        /// </summary>
        const string Lanes = "INSERT INTO mlaneconfiguration (TollLaneID, LaneIP, LaneDatabaseName, IsActive) VALUES (1, '127.0.0.1', 'lane1', 1), (2, '127.0.0.1', 'lane2', 1);"
            + "INSERT INTO lanefastagprocess VALUES (1, 1), (2, 0);";
        const string Banks = "INSERT INTO MBank VALUES (10, 'Bank A', 1), (11, 'Bank B', 1);";
        const string Shift = "INSERT INTO moperationshift VALUES (1, 'A', '06:00', '14:00', 'Morning', 1, 1, NOW(), 1, NOW(), 1, 1, CURDATE() + INTERVAL 3 SECOND);";
        const string SubClass = "INSERT INTO mclassessub VALUES (3, 1, 'Car', 'C', 1000, 'img', 0, 1.5, 2, 1, 1, 1, NOW(), 1, NOW(), 1, 1, CURDATE() + INTERVAL 4 SECOND, 'F1', 0, 1, 0);";

        public SyncTests() => Harness.ResetDatabases();

        /// <summary>
        /// isSource fills the source-plaza column. modifiedSecond offsets the final timestamp from
        /// midnight today, which lets history tests set records as modified today or earlier.
        /// </summary>
        static string Plaza(int id, string code, int isSource, int modifiedSecond) =>
            $"INSERT INTO mplazas VALUES ({id}, 1, '{code}', 'Plaza {id}', 'P{id}', 'Plaza {id}', 'A', 'B', 'Road', '127.0.0.1', 'Road', '555', 4, 2, 2, 1.5, 2.5, 'G', 'AG', 'Loc', 0, {isSource}, 'T', 'U', 'C', 'O', 1, 1, 1, {id}, 10.5, 1, '/api', 'logo', 1, 1, 1, NOW(), 1, NOW(), 1, 1, CURDATE() + INTERVAL {modifiedSecond} SECOND);";

        /// <summary>
        /// TFDStatus 1 marks the row pending. Type "M" is the default; a type "O" row is copied
        /// with the given LaneTableQuery.
        /// </summary>
        static string Pending(int lane, OperationTable value, string table, string type = "M", string query = "") =>
            $"INSERT INTO dtsltableslist (ProjectID, PlazaID, TableValue, TablesName, Description, TableType, LaneNo, TFDStatus, TableFieldsList, LaneTableQuery) VALUES (1, 1, {(int)value}, '{table}', '{table}', '{type}', {lane}, 1, '*', '{query}');";

        static long PendingCount(int lane) => Harness.Count("tollserver", "dtsltableslist WHERE TFDStatus = 1 AND LaneNo = " + lane);

        [Fact]
        public void Lane_sync_copies_pending_tables_to_active_data_moving_lanes_only()
        {
            // Lane 1 gets two pending tables and lane 2 gets one. Only lane 1's rows are expected
            // to clear.
            Harness.Sql("tollserver", Lanes + Banks + Shift + Pending(1, OperationTable.bankname, "MBank") + Pending(1, OperationTable.shift, "moperationshift") + Pending(2, OperationTable.bankname, "MBank"));

            Harness.RunService(_ => PendingCount(1) == 0);

            Assert.Equal(2, Harness.Count("lane1", "MBank"));
            Assert.Equal("Morning", Harness.Scalar("lane1", "SELECT ShiftsDescription FROM moperationshift WHERE ShiftID = 1"));
            // Each of lane 1's two copied tables leaves one history row with TFDStatus 1.
            Assert.Equal(2, Harness.Count("tollserver", "dtsltableslist_history WHERE LaneNo = 1 AND TFDStatus = 1"));
            Assert.Equal(0, Harness.Count("lane2", "MBank"));
            Assert.Equal(1, PendingCount(2));
        }

        [Fact]
        public void Plaza_sync_copies_to_source_plazas_only()
        {
            // The non-source plaza's code is "lane2", so a wrong copy would show up in the lane2
            // database checked below.
            Harness.Sql("tollserver", Banks + Plaza(1, "plaza1", 1, 1) + Plaza(2, "lane2", 0, 2) + Pending(1, OperationTable.bankname, "MBank") + Pending(2, OperationTable.bankname, "MBank"));

            // Sync type 2 selects the plaza sync instead of the lane sync.
            Harness.RunService(_ => PendingCount(1) == 0, "--IsDataSynchType=2");

            Assert.Equal(2, Harness.Count("plaza1", "MBank"));
            Assert.Equal(0, Harness.Count("lane2", "MBank"));
            Assert.Equal(1, PendingCount(2));
        }

        [Fact]
        public void Server_gate_copies_nothing_until_the_server_answers_again()
        {
            Harness.Sql("tollserver", Lanes + Banks + Pending(1, OperationTable.bankname, "MBank"));
            bool? probedWhileDown = null;
            long copiedWhileDown = -1;

            Harness.RunService(log =>
            {
                // The first log line from the MySql-DB probe triggers a single snapshot while the
                // server is unreachable. The null check keeps the snapshot and the config switch
                // from repeating on later log lines.
                if (probedWhileDown == null && log.Contains("MySql-DB("))
                {
                    probedWhileDown = Worker.VerifyDBConnection();
                    copiedWhileDown = Harness.Count("lane1", "MBank");
                    // The server answers again at the next cycle's probe.
                    ConfigHelper.Config.ServerConString = Harness.Connection("tollserver");
                }
                return PendingCount(1) == 0;
            }, "--ServerDb:Connection=Server=127.0.0.1;Port=3399;Database=tollserver;" + Harness.Account);

            // The probe failed and nothing was copied while the server was down. Once the
            // connection was restored, the pending table was copied.
            Assert.False(probedWhileDown);
            Assert.Equal(0, copiedWhileDown);
            Assert.True(Worker.VerifyDBConnection());
            Assert.Equal(2, Harness.Count("lane1", "MBank"));
        }

        [Fact]
        public void Update_master_data_follows_each_table_rule()
        {
            // laneconfigdetails and emptytab exist on both sides. laneposaccountr exists only on
            // the lane and starts with a row named 'old'. The lane's emptytab holds 99.
            string detail = "CREATE TABLE laneconfigdetails (LaneConfigDtlID INT PRIMARY KEY, TollLaneID INT, IsDefault INT, ModifyDate DATETIME);"
                + "CREATE TABLE laneposaccountr (UserID INT PRIMARY KEY, Name VARCHAR(20)); CREATE TABLE emptytab (ID INT);";
            Harness.Sql("lane1", detail + "INSERT INTO emptytab VALUES (99); INSERT INTO laneposaccountr VALUES (8, 'old');");
            Harness.Sql("tollserver", detail + Lanes + Banks + SubClass + Plaza(1, "plaza1", 1, 1)
                + "CREATE TABLE posusersaccount (UserID INT PRIMARY KEY, Name VARCHAR(20)); INSERT INTO posusersaccount VALUES (7, 'pos');"
                + "CREATE TABLE serveronly (ID INT); INSERT INTO serveronly VALUES (5);"
                + "UPDATE mplazas SET ReceiptLogo = NULL, ApprovedDate = NULL; UPDATE mclassessub SET ImageName = NULL, ModifyDate = NULL;"
                + "INSERT INTO laneconfigdetails VALUES (1, 1, 1, NOW()), (2, 1, 0, NOW()), (3, 2, 1, NOW());"
                + Pending(1, OperationTable.bankname, "MBank", "O", "SELECT BankID, Description, Active FROM MBank;")
                + Pending(1, OperationTable.laneconfigdetails, "laneconfigdetails")
                + Pending(1, OperationTable.laneconfigration, "mlaneconfiguration")
                + Pending(1, OperationTable.userinfo, "posusersaccount")
                + Pending(1, OperationTable.fare, "emptytab")
                + Pending(1, OperationTable.denomination, "serveronly")
                + Pending(1, OperationTable.plaza, "mplazas")
                + Pending(1, OperationTable.vehiclesubclass, "mclassessub"));

            // Of the eight pending rows, three are expected to remain: one of type O and two of
            // type M, as the GROUP_CONCAT check below shows.
            string log = Harness.RunService(_ => PendingCount(1) == 3);

            // Of the server's three detail rows, only row 1 is lane 1's default. Row 2 has
            // IsDefault 0 and row 3 belongs to lane 2, so the lane ends with just row 1.
            Assert.Equal(1, Convert.ToInt32(Harness.Scalar("lane1", "SELECT LaneConfigDtlID FROM laneconfigdetails")));
            Assert.Equal(1, Harness.Count("lane1", "laneconfigdetails"));
            Assert.Equal("1,0", Harness.Scalar("lane1", "SELECT GROUP_CONCAT(ShiftCreationNo ORDER BY TollLaneID) FROM mlaneconfiguration"));
            // The server's posusersaccount rows replace the lane's laneposaccountr contents, so
            // 'old' is gone and only 'pos' remains.
            Assert.Equal("pos", Harness.Scalar("lane1", "SELECT GROUP_CONCAT(Name) FROM laneposaccountr"));
            // The server's emptytab has no rows, and the lane's existing 99 must survive.
            Assert.Equal(99, Convert.ToInt32(Harness.Scalar("lane1", "SELECT ID FROM emptytab")));
            Assert.Equal("plaza1", Harness.Scalar("lane1", "SELECT PlazaCode FROM mplazas WHERE PlazaID = 1"));
            Assert.Equal("Car", Harness.Scalar("lane1", "SELECT Description FROM mclassessub WHERE SubClassID = 3"));
            // A table the lane lacks stays pending; a plaza or sub-class without logo, image or
            // dates is copied by its procedure.
            Assert.DoesNotContain("UpdateOtherMasterData", log);
            // Ordering by DTSLID puts the MBank type O row first.
            Assert.Equal("O,M,M", Harness.Scalar("tollserver", "SELECT GROUP_CONCAT(TableType ORDER BY DTSLID) FROM dtsltableslist WHERE TFDStatus = 1"));

            // A type "O" table stays pending and is copied again on the next run.
            Harness.Sql("lane1", "DELETE FROM MBank;");
            // The lane's MBank was emptied, so its refill shows the type O row was copied again.
            // All three rows are still pending afterwards.
            Harness.RunService(_ => Harness.Count("lane1", "MBank") == 2);
            Assert.Equal(3, PendingCount(1));
        }

        [Fact]
        public void Manage_history_versions_todays_records_once()
        {
            // ManageHistory is called outside the service here, so the server database type is set
            // explicitly.
            ConfigHelper.Config.ServerDbType = ConfigHelper.DbConnectionType.MySql;
            string server = Harness.Connection("tollserver");
            // Plaza 2 is moved to yesterday, leaving only plaza 1 as today's record.
            Harness.Sql("tollserver", Plaza(1, "plaza1", 1, 1) + Plaza(2, "plaza2", 1, 2) + "UPDATE mplazas SET ModifyDate = CURDATE() - INTERVAL 1 DAY WHERE PlazaID = 2;");
            DataTable plazas = DBLogic.GetDataTableByQuery("SELECT * FROM mplazas", server);

            Logic.ManageHistory(server, plazas, 1, 1, 1, (int)OperationTable.plaza, "mplazas", "Plazas", "M", 1);
            // The second identical call must add nothing. That leaves one history row, for TableID
            // 1, at version MPL001.
            Logic.ManageHistory(server, plazas, 1, 1, 1, (int)OperationTable.plaza, "mplazas", "Plazas", "M", 1);

            Assert.Equal("MPL001", Harness.Scalar("tollserver", "SELECT GROUP_CONCAT(Version) FROM mtable_history WHERE TableID = 1"));
            Assert.Equal(1, Harness.Count("tollserver", "mtable_history"));
            Assert.Contains("\"PlazaCode\": \"plaza1\"", (string)Harness.Scalar("tollserver", "SELECT TableRecordList FROM mtable_history")!);

            // A record modified in the same second as another still gets its own version.
            Harness.Sql("tollserver", "UPDATE mtable_history SET Version = 'MPL009'; UPDATE mplazas SET ModifyDate = CURDATE() + INTERVAL 1 SECOND WHERE PlazaID = 2;");
            plazas = DBLogic.GetDataTableByQuery("SELECT * FROM mplazas", server);
            Logic.ManageHistory(server, plazas, 1, 1, 1, (int)OperationTable.plaza, "mplazas", "Plazas", "M", 1);
            // The new version continues from the highest existing one, so MPL009 is followed by
            // MPL010.
            Assert.Equal("MPL010", Harness.Scalar("tollserver", "SELECT Version FROM mtable_history WHERE TableID = 2"));
        }
    }
}
