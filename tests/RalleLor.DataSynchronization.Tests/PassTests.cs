/*
 * Tests the pass jobs end to end. Each test seeds the tollserver database, starts a FakeApi on its
 * own port, and runs the service until a wait condition holds. It then checks both the stored rows
 * and the recorded requests. The upload is switched on by a command-line flag. The download runs
 * with its URL alone, even when the settings file lacks the sync keys.
 */
using System.Net;
using Xunit;

namespace RalleLor.DataSynchronization.Tests
{
    /// <summary>Jobs 6 and 7: pass upload to the central API and pass download from the plaza API.</summary>
    public class PassTests
    {
        /// <summary>
        /// The first pass has IsTFD 0 and counts as unsent. The second already has IsTFD 1 and must
        /// never be posted.
        /// </summary>
        const string Passes = "INSERT INTO LaneDailyPass (ProjectID, PlazaID, LaneTransactionNumber, BarcodeData, OptType, LaneID, PlateNumber, IsValidate, IssueTime, IsTFD)"
            + " VALUES (1, 1, 1001, 'BC1001', 1, 1, 'KA01', 0, NOW(), 0), (1, 1, 1002, 'BC1002', 1, 1, 'KA02', 0, NOW(), 1);";
        /// <summary>
        /// The second pass has no dtValidity. The changed answer later swaps KA02 for KA09 to test
        /// replacement.
        /// </summary>
        const string PlazaPasses = "[{\"PlazaID\":1,\"BarcodeData\":\"BC1\",\"BarcodeType\":1,\"dtValidity\":\"2026-12-31 23:59:59\",\"PlateNumber\":\"KA01\"},"
            + "{\"PlazaID\":1,\"BarcodeData\":\"BC2\",\"BarcodeType\":1,\"PlateNumber\":\"KA02\"}]";
        const string Upload = "--IsCentralDataSynch=1";

        /// <summary>
        /// xUnit builds a new instance for each test, so the databases are reset before every one.
        /// </summary>
        public PassTests() => Harness.ResetDatabases();

        static long Unsent() => Harness.Count("tollserver", "LaneDailyPass WHERE IsTFD = 0");

        [Fact]
        public void Upload_posts_unsent_passes_and_marks_them_sent()
        {
            Harness.Sql("tollserver", Passes);
            using var api = new FakeApi(5081, HttpStatusCode.OK);

            Harness.RunService(_ => Unsent() == 0, Upload, "--CentralQCTUrl=http://127.0.0.1:5081/");

            Assert.Equal(0, Unsent());
            string post = Assert.Single(api.Requests);
            // All unsent passes are expected to go in one POST carrying a JSON array.
            Assert.StartsWith("POST /api/StoreIssuePassList [{", post);
            Assert.Contains("\"BarcodeData\":\"BC1001\"", post);
            // BC1002 was seeded with IsTFD 1, so its absence shows the IsTFD filter.
            Assert.DoesNotContain("BC1002", post);
        }

        [Fact]
        public void Download_stores_each_pass_once_and_replaces_it_on_the_next_answer()
        {
            using (var api = new FakeApi(5082, HttpStatusCode.OK, PlazaPasses))
            {
                Harness.RunService(_ => Harness.Count("tollserver", "passdata") == 2, "--PlazaQCTUrl=http://127.0.0.1:5082/");
                // The second field is empty because a GET carries no body.
                Assert.Equal("GET /api/GetPassData/GetAllIssuePassData/1 ", api.Requests[0]);
            }
            // The same two barcodes come back with one plate changed. The second run should then
            // update the rows in place rather than add new ones: the count stays 2 and BC2 reads
            // KA09.
            using var changed = new FakeApi(5086, HttpStatusCode.OK, PlazaPasses.Replace("KA02", "KA09"));

            Harness.RunService(_ => changed.Requests.Length == 1, "--PlazaQCTUrl=http://127.0.0.1:5086/");

            Assert.Equal(2, Harness.Count("tollserver", "passdata"));
            // BC1 keeps the validity it was sent with after the second download.
            Assert.Equal("2026-12-31 23:59:59", Harness.Scalar("tollserver", "SELECT dtValidity FROM passdata WHERE BarcodeData = 'BC1'"));
            Assert.Equal("KA09", Harness.Scalar("tollserver", "SELECT PlateNumber FROM passdata WHERE BarcodeData = 'BC2'"));
        }

        [Fact]
        public void Download_runs_when_the_settings_file_names_no_sync_type_or_central_sync()
        {
            // Copies the shipped appsettings.json into a temp folder without the two sync keys.
            // That folder is passed as --contentRoot, so the service runs with the keys missing.
            string settings = Directory.CreateTempSubdirectory().FullName;
            var json = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")))!.AsObject();
            json.Remove("IsDataSynchType");
            json.Remove("IsCentralDataSynch");
            File.WriteAllText(Path.Combine(settings, "appsettings.json"), json.ToJsonString());
            using var api = new FakeApi(5087, HttpStatusCode.OK, PlazaPasses);

            Harness.RunService(_ => Harness.Count("tollserver", "passdata") == 2, "--contentRoot=" + settings, "--PlazaQCTUrl=http://127.0.0.1:5087/");

            Assert.Equal(2, Harness.Count("tollserver", "passdata"));
        }

        [Fact]
        public void Upload_failure_leaves_passes_pending_and_the_cycle_goes_on()
        {
            Harness.Sql("tollserver", Passes);
            using (var failing = new FakeApi(5083, HttpStatusCode.InternalServerError))
            {
                // A 500 answer is logged as failed, and the pass stays unsent, with the count
                // remaining 1.
                string log = Harness.RunService(_ => failing.Requests.Length == 1, Upload, "--CentralQCTUrl=http://127.0.0.1:5083/");
                Assert.Contains("(UploadPassData()) = API answered 500, Status=Failed", log);
                Assert.Equal(1, Unsent());
            }

            using var plaza = new FakeApi(5084, HttpStatusCode.OK, PlazaPasses);
            // No FakeApi listens on 5085, so the upload fails to connect. The download in the same
            // run must still store both plaza passes.
            string downLog = Harness.RunService(_ => Harness.Count("tollserver", "passdata") == 2,
                Upload, "--CentralQCTUrl=http://127.0.0.1:5085/", "--PlazaQCTUrl=http://127.0.0.1:5084/");
            // Only the message prefix is checked, because the text after it depends on the
            // connection error.
            Assert.Contains("(UploadPassData()) = ", downLog);
            Assert.Equal(1, Unsent());
        }
    }
}
