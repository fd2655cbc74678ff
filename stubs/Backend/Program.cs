// Stand-in for the web services' hosts: runs the backend until Ctrl+C.
using System;
using System.Threading.Tasks;

namespace Cockpit.Backend
{
    public static class Program
    {
        /// <summary>
        /// The COCKPIT_BACKEND_PORT setting (an environment variable) gives the port.
        /// </summary>
        public const string PORT_SETTING = "COCKPIT_BACKEND_PORT";
        public const int DEFAULT_PORT = 5080;

        public static async Task Main(string[] args)
        {
            var port = int.TryParse(Environment.GetEnvironmentVariable(PORT_SETTING), out var configuredPort) ? configuredPort : DEFAULT_PORT;
            await using (var server = await BackendServer.StartAsync(port))
            {
                Console.WriteLine($"Backend listening on {server.BaseUrl} (the app reads COCKPIT_BACKEND_URL). Ctrl+C stops it.");
                var stopped = new TaskCompletionSource();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.TrySetResult(); };
                await stopped.Task;
            }
        }
    }
}
