// Stand-in for the Photon (PUN classic) client: talks to the stand-in game server over TCP and delivers on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using ExitGames.Client.Photon;
using Photon;
using UnityEngine;

/// <summary>
/// The client side of the relay protocol described in stubs/Server. A background thread reads the server's lines and
/// posts each to the main thread (EngineHost.Post); the callbacks go to every active PunBehaviour.
/// </summary>
public static class PhotonNetwork
{
    class Link
    {
        public readonly TcpClient Tcp = new TcpClient { NoDelay = true };
        public StreamWriter Out;
    }

    /// <summary>Runs the view serialization at sendRateOnSerialize.</summary>
    class PhotonHandler : MonoBehaviour
    {
        void Update() { Serialize(); }
    }

    static Link _link;
    static PhotonHandler _handler;
    static RoomInfo[] _roomList = new RoomInfo[0];
    static readonly Dictionary<int, PhotonPlayer> _players = new Dictionary<int, PhotonPlayer>();
    internal static readonly Dictionary<int, PhotonView> Views = new Dictionary<int, PhotonView>();
    static int _masterId, _lastViewId;
    static float _nextSerialize;

    public static int sendRateOnSerialize = 10;
    public static PhotonPlayer player { get; } = new PhotonPlayer(-1, "");
    public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
    public static bool connected { get; private set; }
    public static bool connecting { get; private set; }
    public static bool insideLobby { get; private set; }
    public static Room room { get; private set; }
    public static bool inRoom { get { return room != null; } }
    public static PhotonPlayer masterClient { get { return Find(_masterId); } }
    public static bool isMasterClient { get { return inRoom && _masterId == player.ID; } }
    /// <summary>Everyone in the room, the local player included, by actor number.</summary>
    public static PhotonPlayer[] playerList { get { return _players.Values.OrderBy(p => p.ID).ToArray(); } }
    public static int countOfRooms { get; private set; }
    public static int countOfPlayers { get; private set; }

    public static RoomInfo[] GetRoomList() { return _roomList; }

    /// <summary>Connects to GAME_SERVER (default 127.0.0.1:5055); OnConnectedToMaster follows.</summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        // An open connection is dropped and true is always returned, whereas PUN refuses with
        // false unless it is disconnected.
        Disconnect();
        Link link = _link = new Link();
        connecting = true;
        if (_handler == null)
        {
            GameObject go = new GameObject("PhotonMono") { hideFlags = HideFlags.HideInHierarchy };
            UnityEngine.Object.DontDestroyOnLoad(go);
            _handler = go.AddComponent<PhotonHandler>();
        }
        // PUN takes its server from PhotonServerSettings; here only this variable or the fixed
        // local address is used.
        string address = Environment.GetEnvironmentVariable("GAME_SERVER");
        if (string.IsNullOrEmpty(address))
            address = "127.0.0.1:5055";
        new Thread(() => Run(link, address, gameVersion)) { IsBackground = true }.Start();
        return true;
    }

    public static void Disconnect()
    {
        if (_link != null)
            _link.Tcp.Close();
        _link = null;
        // No callback is raised here, not even when the reading thread posts this after losing the
        // link, whereas PUN calls OnDisconnectedFromPhoton.
        connected = connecting = insideLobby = false;
        ForgetRoom();
    }

    public static bool JoinLobby() { return Send(new JsonObject { ["op"] = "lobby" }); }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return Send(new JsonObject
        {
            ["op"] = "create", ["room"] = roomName, ["nick"] = playerName, ["player"] = Encode(player.CustomProperties),
            ["max"] = (int)roomOptions.MaxPlayers, ["props"] = Encode(roomOptions.CustomRoomProperties ?? new Hashtable()),
            ["lobby"] = new JsonArray((roomOptions.CustomRoomPropertiesForLobby ?? new string[0]).Select(k => (JsonNode)k).ToArray()),
        });
    }

    /// <summary>Refused (false, no callback) while in a room: a client joins from the lobby.</summary>
    public static bool JoinRoom(string roomName)
    {
        if (inRoom)
            return false;
        return Send(new JsonObject { ["op"] = "join", ["room"] = roomName, ["nick"] = playerName, ["player"] = Encode(player.CustomProperties) });
    }

    /// <summary>Out of the room at once (its networked objects destroyed); OnConnectedToMaster follows.</summary>
    public static bool LeaveRoom()
    {
        if (!inRoom)
            return false;
        Send(new JsonObject { ["op"] = "leave" });
        ForgetRoom();
        return true;
    }

    /// <summary>Local only, for switching rooms: the game passes null, which removes all.</summary>
    public static void RemovePlayerCustomProperties(string[] customPropertiesToDelete)
    {
        // The given keys are ignored and every property is cleared; PUN removes only the listed
        // keys and clears all only for null or an empty array.
        player.CustomProperties.Clear();
    }

    /// <summary>Loads the prefab with Resources.Load as PUN does; the copy carries its owner's view on the others' clients.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        if (!inRoom)
        {
            Debug.LogError("PhotonNetwork.Instantiate needs a room: " + prefabName);
            return null;
        }
        int viewId = player.ID * 1000 + ++_lastViewId;
        // The group argument is never sent or used, whereas PUN places the instantiation in that
        // interest group.
        Send(new JsonObject
        {
            ["op"] = "inst", ["buf"] = true, ["prefab"] = prefabName, ["view"] = viewId,
            ["pos"] = new JsonArray(position.x, position.y, position.z), ["rot"] = new JsonArray(rotation.x, rotation.y, rotation.z, rotation.w),
        });
        return Spawn(prefabName, position, rotation, viewId, player.ID);
    }

    internal static PhotonPlayer Find(int actor)
    {
        PhotonPlayer found;
        _players.TryGetValue(actor, out found);
        return found;
    }

    internal static void SetProperties(int actor, Hashtable target, Hashtable propertiesToSet)
    {
        foreach (KeyValuePair<object, object> p in propertiesToSet)
        {
            if (p.Value == null)
                target.Remove(p.Key);
            else
                target[p.Key] = p.Value;
        }
        if (inRoom)
            Send(new JsonObject { ["op"] = "props", ["actor"] = actor, ["props"] = Encode(propertiesToSet) });
    }

    /// <summary>All (the one target the game uses) runs here at once and goes to the others through the server.</summary>
    internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
    {
        if (!inRoom)
        {
            Debug.LogError("RPC " + methodName + " needs a room");
            return;
        }
        // The target is ignored, so Others, MasterClient and the rest act like All: sent to
        // everyone else and run locally at once.
        Send(new JsonObject { ["op"] = "rpc", ["view"] = view.viewID, ["method"] = methodName, ["args"] = Encode(parameters) });
        view.Invoke(methodName, parameters, player);
    }

    static void Run(Link link, string address, string version)
    {
        try
        {
            int colon = address.LastIndexOf(':');
            link.Tcp.Connect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
            link.Out = new StreamWriter(link.Tcp.GetStream(), new UTF8Encoding(false));
            Write(link, new JsonObject { ["op"] = "hello", ["ver"] = version });
            StreamReader reader = new StreamReader(link.Tcp.GetStream(), Encoding.UTF8);
            for (string line; (line = reader.ReadLine()) != null; )
            {
                JsonObject message = JsonNode.Parse(line).AsObject();
                EngineHost.Post(() => { if (link == _link) Receive(message); });
            }
        }
        catch (Exception e)
        {
            if (link.Out == null)
                Debug.LogWarning("Photon: cannot reach the game server at " + address + ": " + e.Message);
        }
        EngineHost.Post(() => { if (link == _link) Disconnect(); });
    }

    static bool Write(Link link, JsonObject message)
    {
        try
        {
            lock (link)
            {
                link.Out.Write(message.ToJsonString() + "\n");
                link.Out.Flush();
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    static bool Send(JsonObject message)
    {
        return connected && Write(_link, message);
    }

    static void Call(Action<PunBehaviour> callback)
    {
        foreach (PunBehaviour b in UnityEngine.Object.FindObjectsOfType<PunBehaviour>())
        {
            if (b.isActiveAndEnabled)
                callback(b);
        }
    }

    static void Receive(JsonObject m)
    {
        switch ((string)m["op"])
        {
            case "connected":
                connecting = false;
                connected = true;
                Call(b => b.OnConnectedToMaster());
                break;
            case "joinedLobby":
                insideLobby = true;
                Call(b => b.OnJoinedLobby());
                break;
            case "rooms":
                // The list is replaced silently, whereas PUN calls OnReceivedRoomListUpdate when a
                // room list arrives.
                _roomList = m["rooms"].AsArray().Select(r => Read(new RoomInfo(), r.AsObject())).ToArray();
                countOfPlayers = (int)m["players"];
                countOfRooms = (int)m["games"];
                break;
            case "joined":
                insideLobby = false;
                room = Read(new Room(), m["room"].AsObject());
                player.ID = (int)m["actor"];
                _masterId = (int)m["master"];
                foreach (JsonNode p in m["players"].AsArray())
                    Add(p.AsObject());
                // Only OnJoinedRoom is called, even for the client that created the room; PUN
                // calls OnCreatedRoom first for the creator.
                Call(b => b.OnJoinedRoom());
                break;
            case "fail":
                object[] codeAndMsg = { (string)m["code"], (string)m["msg"] };
                if ((string)m["what"] == "create")
                    Call(b => b.OnPhotonCreateRoomFailed(codeAndMsg));
                else
                    Call(b => b.OnPhotonJoinRoomFailed(codeAndMsg));
                break;
            case "left":
                // Only OnConnectedToMaster is called, whereas PUN calls OnLeftRoom when the room
                // is left.
                Call(b => b.OnConnectedToMaster());
                break;
            default:
                if (inRoom)
                    ReceiveInRoom(m);
                break;
        }
    }

    static void ReceiveInRoom(JsonObject m)
    {
        PhotonPlayer sender = Find((int?)m["sender"] ?? 0);
        PhotonView view = null;
        if (m["view"] != null)
            Views.TryGetValue((int)m["view"], out view);
        switch ((string)m["op"])
        {
            case "enter":
                PhotonPlayer entered = Add(m["player"].AsObject());
                Call(b => b.OnPhotonPlayerConnected(entered));
                break;
            case "leave":
                PhotonPlayer left = Find((int)m["actor"]);
                if (left == null)
                    break;
                _players.Remove(left.ID);
                room.PlayerCount = _players.Count;
                // The master is replaced without a callback, whereas PUN calls
                // OnMasterClientSwitched when the master client changes.
                _masterId = (int)m["master"];
                DestroyObjects(left.ID);
                Call(b => b.OnPhotonPlayerDisconnected(left));
                break;
            case "props":
                int actor = (int)m["actor"];
                Hashtable target = actor == 0 ? room.CustomProperties : Find(actor)?.CustomProperties;
                // The properties are merged silently, whereas PUN calls
                // OnPhotonPlayerPropertiesChanged or OnPhotonCustomRoomPropertiesChanged.
                if (target != null)
                    Merge(target, m["props"].AsObject());
                break;
            case "rpc":
                if (view != null)
                    view.Invoke((string)m["method"], (object[])Decode(m["args"]), sender);
                break;
            case "inst":
                JsonArray pos = m["pos"].AsArray(), rot = m["rot"].AsArray();
                Spawn((string)m["prefab"], new Vector3((float)pos[0], (float)pos[1], (float)pos[2]),
                    new Quaternion((float)rot[0], (float)rot[1], (float)rot[2], (float)rot[3]), (int)m["view"], sender.ID);
                break;
            case "ser":
                if (view != null)
                    view.Observe(new PhotonStream(false, (object[])Decode(m["data"])), sender);
                break;
        }
    }

    static PhotonPlayer Add(JsonObject p)
    {
        int id = (int)p["actor"];
        PhotonPlayer added = player;
        if (id != player.ID)
        {
            added = new PhotonPlayer(id, (string)p["nick"]);
            Merge(added.CustomProperties, p["props"].AsObject());
        }
        _players[id] = added;
        room.PlayerCount = _players.Count;
        return added;
    }

    static T Read<T>(T info, JsonObject r) where T : RoomInfo
    {
        info.Name = (string)r["name"];
        info.PlayerCount = (int)r["count"];
        info.MaxPlayers = (byte)(int)r["max"];
        Merge(info.CustomProperties, r["props"].AsObject());
        return info;
    }

    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int viewId, int ownerId)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate: no prefab " + prefabName + " in Resources");
            return null;
        }
        PhotonView prefabView = prefab.GetComponent<PhotonView>();
        prefabView.Assign(viewId, ownerId);
        // No OnPhotonInstantiate is called on the new object's scripts, as PUN does after
        // instantiating.
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        prefabView.Assign(0, 0);
        go.GetComponent<PhotonView>().viewID = viewId;
        return go;
    }

    /// <summary>A player's networked objects go with the player; all of them go when the local player leaves.</summary>
    static void DestroyObjects(int ownerId)
    {
        foreach (PhotonView view in Views.Values.ToArray())
        {
            if (view != null && view.ownerId != 0 && (ownerId == 0 || view.ownerId == ownerId))
                UnityEngine.Object.Destroy(view.gameObject);
        }
    }

    static void ForgetRoom()
    {
        if (inRoom)
            DestroyObjects(0);
        room = null;
        _players.Clear();
    }

    static void Serialize()
    {
        if (!inRoom || Time.time < _nextSerialize)
            return;
        _nextSerialize = Time.time + 1f / sendRateOnSerialize;
        foreach (PhotonView view in Views.Values.ToArray())
        {
            if (view == null || !view.isMine)
                continue;
            PhotonStream stream = new PhotonStream(true, null);
            view.Observe(stream, player);
            if (stream.Count > 0)
                Send(new JsonObject { ["op"] = "ser", ["view"] = view.viewID, ["data"] = Encode(stream.ToArray()) });
        }
    }

    static JsonObject Encode(Hashtable properties)
    {
        JsonObject encoded = new JsonObject();
        foreach (KeyValuePair<object, object> p in properties)
            encoded[p.Key.ToString()] = Encode(p.Value);
        return encoded;
    }

    static void Merge(Hashtable target, JsonObject properties)
    {
        foreach (KeyValuePair<string, JsonNode> p in properties)
        {
            if (p.Value == null)
                target.Remove(p.Key);
            else
                target[p.Key] = Decode(p.Value);
        }
    }

    /// <summary>Values keep their type across the wire: bool, string, int, float, byte[], int[], object[]; an enum is a custom type it cannot send.</summary>
    static JsonNode Encode(object value)
    {
        switch (value)
        {
            case null: return null;
            case bool b: return JsonValue.Create(b);
            case string s: return JsonValue.Create(s);
            case int i: return JsonValue.Create(i);
            case float f: return new JsonObject { ["f"] = BitConverter.SingleToInt32Bits(f) };
            case byte[] bytes: return new JsonObject { ["B"] = Convert.ToBase64String(bytes) };
            case int[] ints: return new JsonObject { ["I"] = new JsonArray(ints.Select(i => (JsonNode)i).ToArray()) };
            case object[] values: return new JsonObject { ["O"] = new JsonArray(values.Select(Encode).ToArray()) };
        }
        // Vector3, Quaternion, double, long and the other types PUN serializes also end up here
        // and throw.
        throw new ArgumentException("Photon cannot send a " + value.GetType().Name);
    }

    static object Decode(JsonNode node)
    {
        if (node == null)
            return null;
        if (node is JsonObject o)
        {
            if (o.ContainsKey("f"))
                return BitConverter.Int32BitsToSingle((int)o["f"]);
            if (o.ContainsKey("B"))
                return Convert.FromBase64String((string)o["B"]);
            if (o.ContainsKey("I"))
                return o["I"].AsArray().Select(n => (int)n).ToArray();
            return o["O"].AsArray().Select(Decode).ToArray();
        }
        switch (node.GetValueKind())
        {
            case JsonValueKind.String: return (string)node;
            case JsonValueKind.Number: return (int)node;
            default: return (bool)node;
        }
    }
}
