/*
 * Resets the databases, runs the service until its log reports the start, and expects the start
 * line with Status=Success.
 */
using Xunit;

namespace RalleLor.DataSynchronization.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void Service_start_is_logged_in_the_hourly_log_file()
        {
            Harness.ResetDatabases();
            string log = Harness.RunService(log => log.Contains("service started"));
            Assert.Contains("ServerDataSynchronization service started., Status=Success", log);
        }
    }
}
