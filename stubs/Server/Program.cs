// Stand-in server program: replaces the game server and the log-submission service on loopback.
using System;
using System.Threading;

public static class ServerProgram
{
    public static void Main(string[] args)
    {
        StandInServer server = new StandInServer();
        server.Start();
        Console.WriteLine("stand-in server: game server on {0}, log service on {1}, submissions in {2}", server.GameEndPoint, server.LogEndPoint, server.SubmissionsDir);
        Thread.Sleep(Timeout.Infinite);
    }
}
