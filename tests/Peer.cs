using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;

/// <summary>
/// The second player of the multiplayer tests: a plain client of the stand-in server's line protocol (one JSON object a
/// line), driven by the test while the game under test runs in simulated time.
/// </summary>
public sealed class Peer : IDisposable
{
    readonly TcpClient _tcp = new TcpClient();
    readonly StreamWriter _out;
    readonly BlockingCollection<JsonObject> _in = new BlockingCollection<JsonObject>();
    public int Actor;

    public Peer(IPEndPoint server)
    {
        _tcp.NoDelay = true;
        _tcp.Connect(server);
        _out = new StreamWriter(_tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
        StreamReader reader = new StreamReader(_tcp.GetStream());
        new Thread(() =>
        {
            try
            {
                for (string line; (line = reader.ReadLine()) != null; )
                    _in.Add(JsonNode.Parse(line).AsObject());
            }
            catch (IOException) { }
        }) { IsBackground = true }.Start();
        Send("{\"op\":\"hello\",\"ver\":\"" + GameConstants.PHOTON_VERSION_NUMBER + "\"}");
    }

    public void Send(string json) { _out.WriteLine(json); }

    /// <summary>The next message of that op (others are passed over), the game running meanwhile unless host is null.</summary>
    public JsonObject Next(HostSession host, string op, string method = null)
    {
        for (int i = 0; i < 600; i++)
        {
            while (_in.TryTake(out JsonObject m))
            {
                if ((string)m["op"] == op && (method == null || (string)m["method"] == method))
                    return m;
            }
            host?.Wait(0.05f);
            Thread.Sleep(5);
        }
        throw new TimeoutException("no " + op + " " + method);
    }

    public void Join(HostSession host, string room, string nick)
    {
        Send("{\"op\":\"join\",\"room\":\"" + room + "\",\"nick\":\"" + nick + "\",\"player\":{\"RC\":false}}");
        Actor = (int)Next(host, "joined")["actor"];
    }

    /// <summary>A race room as the game makes one: ID "track,car,number", name, password, track, car, laps, waiting.</summary>
    public void Create(HostSession host, int number, string name, string password, int track, int max = 15)
    {
        Send("{\"op\":\"create\",\"room\":\"" + (GameConstants.Tracks)track + ",WingedCar," + number + "\",\"nick\":\"Bob\",\"player\":{\"RC\":false},\"max\":" + max
            + ",\"props\":{\"N\":\"" + name + "\",\"P\":\"" + password + "\",\"T\":" + track + ",\"C\":0,\"DN\":0,\"L\":10,\"S\":1},\"lobby\":[\"N\",\"P\",\"T\",\"C\",\"DN\",\"L\",\"S\"]}");
        Actor = (int)Next(host, "joined")["actor"];
    }

    /// <summary>Sets this player's properties, e.g. "\"LR\":2".</summary>
    public void Props(string props) { Send("{\"op\":\"props\",\"actor\":" + Actor + ",\"props\":{" + props + "}}"); }

    /// <summary>Calls an RPC of PhotonManager's view (1) on the others.</summary>
    public void Rpc(string method) { Send("{\"op\":\"rpc\",\"view\":1,\"method\":\"" + method + "\",\"args\":{\"O\":[]}}"); }

    /// <summary>Runs the game a frame at a time, giving the network time between frames, until done (at most 60 s).</summary>
    public static void Until(HostSession host, Func<bool> done, float seconds = 60)
    {
        for (float t = 0; t < seconds && !done(); t += HostSession.FRAME_TIME)
        {
            host.Wait(HostSession.FRAME_TIME);
            Thread.Sleep(1);
        }
    }

    public void Dispose() { _tcp.Close(); }
}
