/*
 * Runs a background loop that, about every ten seconds, checks the server database, pulls master
 * data from source plazas or lanes, and exchanges pass data with central and plaza services.
 * SetVariableValue first copies settings into the shared ConfigHelper.Config object, and every
 * later step reads them from there. The shared IsServerConnected flag gates all sync work. Any
 * exception in a cycle clears that flag, so the next cycle with a reachable server builds a new
 * DB.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MySql.Data.MySqlClient;
using RalleLor.DataSynchronization.Helper;

namespace RalleLor.DataSynchronization
{
    public class Worker : BackgroundService
    {
        private readonly ILogger<Worker> _logger;
        public Worker(ILogger<Worker> logger)
        {
            _logger = logger;
        }

        public async override Task StartAsync(CancellationToken cancellationToken)
        {
            await base.StartAsync(cancellationToken);
        }
        public async override Task StopAsync(CancellationToken cancellationToken)
        {
            await base.StopAsync(cancellationToken);
        }
        protected async override Task ExecuteAsync(CancellationToken stoppingToken)
        {

            bool IsNetPresent = false;
            // This must run first, because the loop reads the server connection string, sync mode
            // and service URLs that this call stores in ConfigHelper.Config.
            SetVariableValue();
            DB _db = new DB("203.0.113.7", "TollXperTOS", true);
            ConfigHelper.WriteLog("ServerDataSynchronization service started.", true, 0);
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    string ConnectionString =
                    string.Format(ConfigHelper.Config.ServerConString, "<DB_USER>", "<DB_PASSWORD>");
                    // A reachable server alone does not rebuild the DB. That happens only when the
                    // flag shows a disconnected state, which is the case after any failed cycle.
                    IsNetPresent = VerifyDBConnection();
                    if (IsNetPresent.Equals(true) && ConfigHelper.Config.IsServerConnected.Equals(false))
                    {
                        _db = new DB("203.0.113.7", "TollXperTOS", true);
                    }
                    if (ConfigHelper.Config.IsServerConnected.Equals(true))
                    {
                        // Mode "2" syncs each source plaza (IsSource=1 and SIPCBPosition=1) in
                        // PlazaID order, and mode "1" syncs each active lane marked for data move.
                        // Any other value skips this step but still runs the uploads below.
                        if (ConfigHelper.Config.IsDataSynchType == "2")
                        {
                            DataTable dt = DBLogic.GetDataTableByQuery("SELECT PlazaID,ServerIPAddress,PlazaCode FROM mplazas where IsSource=1 and SIPCBPosition=1 order by PlazaID;", ConnectionString);
                            // Each row comes back as an object array in the selected column order,
                            // so indexes 0, 1 and 2 must match the SELECT list.
                            object[] obj = MySqlHelper.ConvertList(dt);
                            if (obj != null && obj.Length > 0)
                            {
                                foreach (object item in obj)
                                {
                                    int PlazaID = Convert.ToInt32(((object[])item)[0]);
                                    string PlazaIP = Convert.ToString(((object[])item)[1]);
                                    string PlazaCode = Convert.ToString(((object[])item)[2]);
                                    Logic.UpdateMasterData(PlazaIP, PlazaCode, PlazaID, ConnectionString);

                                    // Pauses one second between targets. If stopping is requested,
                                    // the delay throws, and the catch below handles that like any
                                    // other failure.
                                    await Task.Delay(1000, stoppingToken);
                                }
                            }
                        }
                        else if (ConfigHelper.Config.IsDataSynchType == "1")
                        {
                            DataTable dt = DBLogic.GetDataTableByQuery("SELECT TollLaneID, LaneIP, LaneDatabaseName FROM MLaneConfiguration LC INNER JOIN LaneFastagProcess LF ON LC.TollLaneID=LF.LaneID where IsActive=1 AND IsDataMove = 1;", ConnectionString);
                            object[] obj = MySqlHelper.ConvertList(dt);
                            if (obj != null && obj.Length > 0)
                            {
                                foreach (object item in obj)
                                {
                                    int LaneID = Convert.ToInt32(((object[])item)[0]);
                                    string LaneIP = Convert.ToString(((object[])item)[1]);
                                    string LaneDatabaseName = Convert.ToString(((object[])item)[2]);
                                    Logic.UpdateMasterData(LaneIP, LaneDatabaseName, LaneID, ConnectionString);

                                    await Task.Delay(1000, stoppingToken);
                                }
                            }
                        }
                        // The central upload and the plaza pull run regardless of the sync mode,
                        // each only when its own setting allows it.
                        if (ConfigHelper.Config.IsCentralDataSynch == "1")
                        {
                            WebApiContoller.UploadPassData(ConnectionString);
                        }
                        // SetVariableValue stores PlazaQCTUrl only when the configured base is
                        // longer than five characters, so this check follows the same rule.
                        if (ConfigHelper.Config.PlazaQCTUrl.Length>5)
                        {
                            WebApiContoller.SychDataFromCentralServer();
                        }

                    }

                    // Ten-second wait between cycles; the catch waits the same after a failure.
                    await Task.Delay(10000, stoppingToken);
                }
                catch (Exception ex)
                {
                    // Clearing the flag makes the next cycle rebuild the DB once
                    // VerifyDBConnection succeeds. When the failure is a cancellation, the delay
                    // below throws again with the same token and ends ExecuteAsync.
                    ConfigHelper.Config.IsServerConnected = false;
                    ConfigHelper.WriteLog("(ExecuteAsync) = " + ex.Message,false,0);
                    await Task.Delay(10000, stoppingToken);
                }
            }
        }

        /// <summary>
        /// Opens and closes one connection of the configured server type to prove the server is
        /// reachable. A type that is neither SqlServer nor MySql returns false, and any exception
        /// during open is swallowed and also yields false.
        /// </summary>
        public static bool VerifyDBConnection()
        {
            bool isConneted = false;
            try
            {
                switch (ConfigHelper.Config.ServerDbType)
                {
                    case ConfigHelper.DbConnectionType.SqlServer:
                        SqlConnection connection = new SqlConnection(ConfigHelper.Config.ServerConString);
                        connection.Open();
                        connection.Close();
                        isConneted = true;
                        break;

                    case ConfigHelper.DbConnectionType.MySql:
                        MySqlConnection mySqlConnection = new MySqlConnection(ConfigHelper.Config.ServerConString);
                        mySqlConnection.Open();
                        mySqlConnection.Close();
                        isConneted = true;
                        break;

                    default:
                        break;
                }
                return isConneted;
            }
            catch (Exception) { }
            return isConneted;
        }

        public override void Dispose()
        {
        }

        private void SetVariableValue()
        {
            IConfigurationSection localDbSection = ConfigHelper.Config.Configuration.GetSection("LocalDb");
            IConfigurationSection serverDbSection = ConfigHelper.Config.Configuration.GetSection("ServerDb");

            // Type values are read as integers and cast to DbConnectionType, so a missing value
            // converts to 0.
            ConfigHelper.Config.LocalDbType = (ConfigHelper.DbConnectionType)Convert.ToInt32(localDbSection.GetSection("Type").Value);
            ConfigHelper.Config.LocalConString = localDbSection.GetSection("Connection").Value;
            ConfigHelper.Config.ServerDbType = (ConfigHelper.DbConnectionType)Convert.ToInt32(serverDbSection.GetSection("Type").Value);
            // The credentials are formatted into the connection string here, so the string kept in
            // Config is ready for VerifyDBConnection to open.
            ConfigHelper.Config.ServerConString = string.Format(serverDbSection.GetSection("Connection").Value, "<DB_USER>", "<DB_PASSWORD>");

            IConfigurationSection driveSection = ConfigHelper.Config.Configuration.GetSection("Drive");
            ConfigHelper.Config.Drive = driveSection.Value;
            ConfigHelper.Config.IsDataSynchType = ConfigHelper.Config.Configuration.GetSection("IsDataSynchType").Value;

            ConfigHelper.Config.Seperator = RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "/" : "\\";
            IConfigurationSection IsCentralDataSynch = ConfigHelper.Config.Configuration.GetSection("IsCentralDataSynch");
            // GetSection returns an empty section rather than null for a missing key, so this
            // check always passes, and a missing setting leaves a null value.
            if(IsCentralDataSynch !=null)
            {
                ConfigHelper.Config.IsCentralDataSynch = IsCentralDataSynch.Value;
            }
            IConfigurationSection CentralQCTUrl = ConfigHelper.Config.Configuration.GetSection("CentralQCTUrl");
            if(CentralQCTUrl != null)
            {
                // The endpoint path is appended to the configured base. When the base is missing,
                // the null concatenates as empty and only the path remains.
                ConfigHelper.Config.CentralQCTUrl = CentralQCTUrl.Value+"api/StoreIssuePassList";
            }
            IConfigurationSection PlazaQCTUrl = ConfigHelper.Config.Configuration.GetSection("PlazaQCTUrl");
             if(PlazaQCTUrl != null && PlazaQCTUrl.Value != null && PlazaQCTUrl.Value.Length > 5)
            {
                ConfigHelper.Config.PlazaQCTUrl = PlazaQCTUrl.Value+"api/GetPassData/GetAllIssuePassData/1";
            }

            ConfigHelper.Config.IsHistoryMaintain = ConfigHelper.Config.Configuration.GetSection("IsHistoryMaintain").Value;

        }
    }
}
