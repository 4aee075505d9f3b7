using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using RalleLor.DataSynchronization.Model;

namespace RalleLor.DataSynchronization.Helper
{
    /// <summary>
    /// Exchanges issued passes with the QCT web APIs. Each method catches and logs its own
    /// errors, so a failing API never stops the cycle.
    /// </summary>
    public class WebApiContoller
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Posts the passes not yet sent (IsTFD = 0) to CentralQCTUrl as one JSON array, and marks
        /// them sent only when the API answers with a success status.
        /// </summary>
        public static void UploadPassData(string ConnectionString)
        {
            try
            {
                DataTable dt = DBLogic.GetDataTableByQuery("SELECT ProjectID, PlazaID, LaneTransactionNumber, BarcodeData, OptType, LaneID, PlateNumber, IsValidate, IssueTime, ValidateTime, IsTFD FROM LaneDailyPass WHERE IsTFD = 0;", ConnectionString);
                if (dt.Rows.Count == 0)
                {
                    return;
                }
                var content = new StringContent(JsonConvert.SerializeObject(dt), Encoding.UTF8, "application/json");
                HttpResponseMessage response = Client.PostAsync(ConfigHelper.Config.CentralQCTUrl, content).Result;
                if (!response.IsSuccessStatusCode)
                {
                    ConfigHelper.WriteLog("(UploadPassData()) = API answered " + (int)response.StatusCode, false, 0);
                    return;
                }
                foreach (DataRow row in dt.Rows)
                {
                    DBLogic.ExecuteProcedure(new Dictionary<string, string> { { "LaneTransactionNumber", Convert.ToString(row["LaneTransactionNumber"]) } }, "USP_Update_Pass_TFD", ConnectionString);
                }
                ConfigHelper.WriteLog("(UploadPassData()) = " + dt.Rows.Count + " passes sent", true, 0);
            }
            catch (Exception ex)
            {
                ConfigHelper.WriteLog("(UploadPassData()) = " + ex.Message, false, 0);
            }
        }

        /// <summary>
        /// Reads the pass list from PlazaQCTUrl and stores each pass in the server database.
        /// </summary>
        public static void SychDataFromCentralServer()
        {
            try
            {
                string json = Client.GetStringAsync(ConfigHelper.Config.PlazaQCTUrl).Result;
                List<PassData> passes = JsonConvert.DeserializeObject<List<PassData>>(json);
                foreach (PassData pass in passes)
                {
                    var prams = new Dictionary<string, string>();
                    foreach (var property in typeof(PassData).GetProperties())
                    {
                        prams.Add(property.Name, property.GetValue(pass)?.ToString());
                    }
                    DBLogic.ExecuteProcedure(prams, "USP_Insert_Pass_Data", ConfigHelper.Config.ServerConString);
                }
                ConfigHelper.WriteLog("(SychDataFromCentralServer()) = " + passes.Count + " passes stored", true, 0);
            }
            catch (Exception ex)
            {
                ConfigHelper.WriteLog("(SychDataFromCentralServer()) = " + ex.Message, false, 0);
            }
        }
    }
}
