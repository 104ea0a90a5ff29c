// Stand-in for the game server (the relay behind the Photon client) and the log-submission web service, on loopback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

/// <summary>
/// Game relay: one JSON object a line each way. Client ops: hello, lobby, create, join, leave, props;
/// rpc/inst/ser (and any other op) are relayed to the room's other players ("buf": kept for later joiners).
/// Server ops: connected, joinedLobby, rooms, joined, fail, enter, leave, left, props and the relayed ops with "sender".
/// </summary>
public class StandInServer
{
    public const string SubmissionPath = "/FSPostService.svc/FSPost/requestlogssubmission";

    public IPEndPoint GameEndPoint { get; private set; }
    public IPEndPoint LogEndPoint { get; private set; }
    public string SubmissionsDir { get; private set; }

    class Client
    {
        public TcpClient Tcp;
        public StreamWriter Out;
        public string Version, Nick;
        public bool InLobby;
        public Room Room;
        public int Actor;
        public JsonObject Props;

        public void Send(JsonObject message)
        {
            try
            {
                lock (this)
                {
                    Out.Write(message.ToJsonString() + "\n");
                    Out.Flush();
                }
            }
            catch (Exception) { }
        }
    }

    class Room
    {
        public string Name, Version;
        public int Max, Master, NextActor = 1;
        public JsonObject Props;
        public string[] LobbyKeys;
        public List<Client> Players = new List<Client>();
        public List<KeyValuePair<int, JsonObject>> Buffer = new List<KeyValuePair<int, JsonObject>>();
    }

    readonly object _lock = new object();
    readonly List<Client> _clients = new List<Client>();
    readonly List<Room> _rooms = new List<Room>();
    TcpListener _game, _log;

    /// <summary>Null arguments take the settings GAME_SERVER, LOG_SERVICE_ADDRESS, SERVER_SUBMISSIONS_DIR or their defaults; port 0 picks a free port.</summary>
    public void Start(string gameServer = null, string logService = null, string submissionsDir = null)
    {
        SubmissionsDir = Path.GetFullPath(submissionsDir ?? Setting("SERVER_SUBMISSIONS_DIR", "./submissions"));
        Directory.CreateDirectory(SubmissionsDir);
        _game = Listen(gameServer ?? Setting("GAME_SERVER", "127.0.0.1:5055"));
        _log = Listen(logService ?? Setting("LOG_SERVICE_ADDRESS", "127.0.0.1:7777"));
        GameEndPoint = (IPEndPoint)_game.LocalEndpoint;
        LogEndPoint = (IPEndPoint)_log.LocalEndpoint;
        Accept(_game, ServeGame);
        Accept(_log, ServeHttp);
    }

    public void Stop()
    {
        _game.Stop();
        _log.Stop();
        lock (_lock)
        {
            foreach (Client c in _clients)
                c.Tcp.Close();
        }
    }

    static string Setting(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    static TcpListener Listen(string address)
    {
        int colon = address.LastIndexOf(':');
        TcpListener listener = new TcpListener(IPAddress.Parse(address.Substring(0, colon)), int.Parse(address.Substring(colon + 1)));
        listener.Start();
        return listener;
    }

    static void Accept(TcpListener listener, Action<TcpClient> serve)
    {
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    TcpClient tcp = listener.AcceptTcpClient();
                    new Thread(() => serve(tcp)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
    }

    void ServeGame(TcpClient tcp)
    {
        // Each message goes out at once, as the game's real-time traffic needs (no 40 ms wait for the last one's ACK).
        tcp.NoDelay = true;
        Client c = new Client { Tcp = tcp, Out = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) };
        lock (_lock) _clients.Add(c);
        try
        {
            StreamReader reader = new StreamReader(tcp.GetStream(), Encoding.UTF8);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                JsonObject message = JsonNode.Parse(line).AsObject();
                lock (_lock) Handle(c, message);
            }
        }
        catch (Exception e)
        {
            if (!(e is IOException || e is ObjectDisposedException))
                Console.WriteLine("dropping a client: " + e.Message);
        }
        lock (_lock)
        {
            Leave(c);
            _clients.Remove(c);
            SendRoomList();
        }
        tcp.Close();
    }

    void Handle(Client c, JsonObject m)
    {
        switch ((string)m["op"])
        {
            case "hello":
                c.Version = (string)m["ver"];
                c.Send(Message("connected"));
                SendRoomList();
                break;
            case "lobby":
                c.InLobby = true;
                c.Send(Message("joinedLobby"));
                SendRoomList(c);
                break;
            case "create":
                Create(c, m);
                break;
            case "join":
                Join(c, m, _rooms.FirstOrDefault(r => r.Version == c.Version && r.Name == (string)m["room"]));
                break;
            case "leave":
                Leave(c);
                c.Send(Message("left"));
                SendRoomList();
                break;
            case "props":
                SetProperties(c, m);
                break;
            default:
                Relay(c, m);
                break;
        }
    }

    static JsonObject Message(string op)
    {
        return new JsonObject { ["op"] = op };
    }

    static void Fail(Client c, string what, string code, string text)
    {
        c.Send(new JsonObject { ["op"] = "fail", ["what"] = what, ["code"] = code, ["msg"] = text });
    }

    void Create(Client c, JsonObject m)
    {
        // A missing room name stays null, and a second nameless room of the same version is then
        // refused as taken, whereas a Photon server gives a room created without a name a unique
        // generated one.
        string name = (string)m["room"];
        if (c.Room != null)
        {
            Fail(c, "create", "state", "Already in a room");
            return;
        }
        if (_rooms.Any(r => r.Version == c.Version && r.Name == name))
        {
            Fail(c, "create", "taken", "A room with this name exists already");
            return;
        }
        Room room = new Room
        {
            Name = name,
            Version = c.Version,
            Max = (int)m["max"],
            Props = (JsonObject)(m["props"]?.DeepClone() ?? new JsonObject()),
            LobbyKeys = (m["lobby"]?.AsArray() ?? new JsonArray()).Select(k => (string)k).ToArray(),
        };
        _rooms.Add(room);
        Console.WriteLine("room {0} created by {1}", name, (string)m["nick"]);
        Enter(c, m, room);
    }

    /// <summary>
    /// Only being in a room already, a missing room and the player cap are checked here, whereas a
    /// Photon server also refuses to let a player join a closed room, which this relay has no
    /// notion of.
    /// </summary>
    void Join(Client c, JsonObject m, Room room)
    {
        if (c.Room != null)
            Fail(c, "join", "state", "Already in a room");
        else if (room == null)
            Fail(c, "join", "notfound", "No room with this name");
        else if (room.Max > 0 && room.Players.Count >= room.Max)
            Fail(c, "join", "full", "The room is full");
        else
            Enter(c, m, room);
    }

    void Enter(Client c, JsonObject m, Room room)
    {
        c.InLobby = false;
        c.Room = room;
        c.Actor = room.NextActor++;
        c.Nick = (string)m["nick"];
        c.Props = (JsonObject)(m["player"]?.DeepClone() ?? new JsonObject());
        if (room.Players.Count == 0)
            room.Master = c.Actor;
        room.Players.Add(c);
        c.Send(new JsonObject
        {
            ["op"] = "joined",
            ["room"] = RoomNode(room, true),
            ["actor"] = c.Actor,
            ["master"] = room.Master,
            ["players"] = new JsonArray(room.Players.Select(p => (JsonNode)PlayerNode(p)).ToArray()),
        });
        foreach (KeyValuePair<int, JsonObject> buffered in room.Buffer)
            c.Send(buffered.Value);
        SendToOthers(c, room, new JsonObject { ["op"] = "enter", ["player"] = PlayerNode(c) });
        Console.WriteLine("{0} is actor {1} in room {2}", c.Nick, c.Actor, room.Name);
        SendRoomList();
    }

    void Leave(Client c)
    {
        Room room = c.Room;
        if (room == null)
            return;
        c.Room = null;
        room.Players.Remove(c);
        room.Buffer.RemoveAll(b => b.Key == c.Actor);
        Console.WriteLine("{0} left room {1}", c.Nick, room.Name);
        if (room.Players.Count == 0)
        {
            _rooms.Remove(room);
            return;
        }
        if (room.Master == c.Actor)
            room.Master = room.Players.Min(p => p.Actor);
        SendToOthers(c, room, new JsonObject { ["op"] = "leave", ["actor"] = c.Actor, ["master"] = room.Master });
    }

    void SetProperties(Client c, JsonObject m)
    {
        Room room = c.Room;
        if (room == null)
            return;
        int actor = (int)m["actor"];
        JsonObject target = actor == 0 ? room.Props : room.Players.FirstOrDefault(p => p.Actor == actor)?.Props;
        if (target == null)
            return;
        foreach (KeyValuePair<string, JsonNode> property in m["props"].AsObject())
        {
            if (property.Value == null)
                target.Remove(property.Key);
            else
                target[property.Key] = property.Value.DeepClone();
        }
        SendToOthers(c, room, m);
        if (actor == 0)
            SendRoomList();
    }

    /// <summary>
    /// Each relayed op goes to every other player in the room whatever the message asks, whereas
    /// Photon can also send an event only to the master client, to listed actors, or back to the
    /// sender.
    /// </summary>
    void Relay(Client c, JsonObject m)
    {
        Room room = c.Room;
        if (room == null)
            return;
        m["sender"] = c.Actor;
        if ((bool?)m["buf"] == true)
            room.Buffer.Add(new KeyValuePair<int, JsonObject>(c.Actor, m));
        SendToOthers(c, room, m);
    }

    static void SendToOthers(Client c, Room room, JsonObject m)
    {
        foreach (Client p in room.Players)
        {
            if (p != c)
                p.Send(m);
        }
    }

    static JsonObject PlayerNode(Client p)
    {
        return new JsonObject { ["actor"] = p.Actor, ["nick"] = p.Nick, ["props"] = p.Props.DeepClone() };
    }

    static JsonObject RoomNode(Room r, bool allProperties)
    {
        JsonObject props = new JsonObject();
        foreach (KeyValuePair<string, JsonNode> property in r.Props)
        {
            if (allProperties || r.LobbyKeys.Contains(property.Key))
                props[property.Key] = property.Value?.DeepClone();
        }
        return new JsonObject
        {
            ["name"] = r.Name, ["max"] = r.Max, ["count"] = r.Players.Count, ["props"] = props,
        };
    }

    /// <summary>Sends the lobby's room list and counts to every client in the lobby, or to one.</summary>
    void SendRoomList(Client only = null)
    {
        // Each call sends the whole list of the version's rooms, whereas a Photon lobby sends the
        // full list once and after that only the rooms that changed; every room is listed here,
        // where Photon leaves out rooms made invisible.
        foreach (Client c in _clients)
        {
            if (!c.InLobby || (only != null && c != only))
                continue;
            c.Send(new JsonObject
            {
                ["op"] = "rooms",
                ["rooms"] = new JsonArray(_rooms.Where(r => r.Version == c.Version).Select(r => (JsonNode)RoomNode(r, false)).ToArray()),
                ["players"] = _clients.Count(x => x.Version == c.Version),
                ["games"] = _rooms.Count(r => r.Version == c.Version),
            });
        }
    }

    /// <summary>Log submission: one HTTP request a connection; the POST body is stored as a file.</summary>
    void ServeHttp(TcpClient tcp)
    {
        try
        {
            using (tcp)
            {
                NetworkStream stream = tcp.GetStream();
                List<byte> head = new List<byte>();
                while (head.Count < 4 || Encoding.ASCII.GetString(head.GetRange(head.Count - 4, 4).ToArray()) != "\r\n\r\n")
                {
                    int b = stream.ReadByte();
                    if (b < 0)
                        return;
                    head.Add((byte)b);
                }
                string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
                string[] request = lines[0].Split(' ');
                int length = 0;
                foreach (string header in lines)
                {
                    if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        length = int.Parse(header.Substring(15).Trim());
                }
                byte[] body = new byte[length];
                for (int read = 0, n; read < length; read += n)
                {
                    if ((n = stream.Read(body, read, length - read)) <= 0)
                        return;
                }
                string status = "404 Not Found", answer = "{\"Result\":\"NotFound\"}";
                if (request[0] == "POST" && request[1].Split('?')[0] == SubmissionPath)
                {
                    string id = DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".txt";
                    File.WriteAllBytes(Path.Combine(SubmissionsDir, id), body);
                    Console.WriteLine("log submission stored as " + id);
                    status = "200 OK";
                    answer = "{\"Result\":\"OK\",\"Id\":\"" + id + "\"}";
                }
                byte[] content = Encoding.UTF8.GetBytes(answer);
                stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: application/json\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n"));
                stream.Write(content);
            }
        }
        catch (IOException) { }
    }
}
