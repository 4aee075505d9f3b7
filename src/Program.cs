/*
 * Builds and runs a generic host that can run as a Windows service or a systemd unit and hosts the
 * Worker background service.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.UserSecrets;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace RalleLor.DataSynchronization
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            return Host.CreateDefaultBuilder(args)
                .UseWindowsService()
                .UseSystemd()
                .ConfigureServices((hostContext, services) =>
                                {
                                    // Stores the host configuration in the static ConfigHelper
                                    // during Build, before Worker starts, so code that reads
                                    // ConfigHelper.Config sees it.
                                    ConfigHelper.Config.Configuration = hostContext.Configuration;
                                    services.AddHostedService<Worker>();
                                });
        }
    }
}
