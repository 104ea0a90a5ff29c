// Stand-in server program: replaces the game server and the log-submission service on loopback.
using System;

public static class ServerProgram
{
    public static void Main(string[] args)
    {
        Console.WriteLine("stand-in server: nothing to serve yet");
    }
}
