// Stand-in for the WatcherService: serves IWatcherService on this machine (see WatcherServer.cs).
// Arguments: [address] [data file]; by default http://localhost:8733/WatcherService.svc and
// watcher-data.json beside the program. Ctrl+C stops it.
using System;
using System.IO;
using System.Threading;

namespace AlmeVo.WatcherService
{
    static class Program
    {
        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://localhost:8733/WatcherService.svc";
            string dataPath = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "watcher-data.json");
            using (WatcherServer server = new WatcherServer(address, dataPath))
            {
                server.Start();
                Console.WriteLine("WatcherService: " + address);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
