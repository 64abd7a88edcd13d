// Starts the game's server stand-ins: the API on apiPort and the table server on tablePort, both on 127.0.0.1.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int apiPort = args.Length > 0 ? int.Parse(args[0]) : 5080;
            int tablePort = args.Length > 1 ? int.Parse(args[1]) : 9933;
            var api = new ApiServer(apiPort, tablePort);
            var table = new TableServer(tablePort);
            api.Start();
            table.Start();
            Console.WriteLine("GameServer: API listening on http://127.0.0.1:" + apiPort + "/ and table server on 127.0.0.1:" + tablePort);
            // Runs until killed; stdin is not read, so a closed or empty stdin does not stop it.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
