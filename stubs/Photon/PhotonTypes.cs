// Stand-in for the Photon (PUN classic) client types: players, rooms, views, streams, RPC targets, the callback base, the property table.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>One per actor in the room, the same object for as long as the actor stays; PhotonNetwork.player is the local one.</summary>
public class PhotonPlayer
{
    internal PhotonPlayer(int id, string nickName)
    {
        ID = id;
        NickName = nickName;
    }

    public int ID { get; internal set; }
    public string NickName { get; set; }
    public Hashtable CustomProperties { get; } = new Hashtable();
    public bool IsMasterClient { get { return PhotonNetwork.masterClient == this; } }

    /// <summary>A fresh copy of the custom properties.</summary>
    public Hashtable AllProperties
    {
        get
        {
            Hashtable all = new Hashtable();
            foreach (KeyValuePair<object, object> p in CustomProperties)
                all[p.Key] = p.Value;
            return all;
        }
    }

    /// <summary>Set here at once and passed on to the room; a null value removes the key.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        PhotonNetwork.SetProperties(ID, CustomProperties, propertiesToSet);
    }
}

/// <summary>A room as the lobby lists it: only the properties named visible to the lobby.</summary>
public class RoomInfo
{
    public string Name { get; internal set; }
    public int PlayerCount { get; internal set; }
    public byte MaxPlayers { get; internal set; }
    public Hashtable CustomProperties { get; } = new Hashtable();
}

public class Room : RoomInfo
{
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        PhotonNetwork.SetProperties(0, CustomProperties, propertiesToSet);
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class TypedLobby { }

public enum PhotonTargets { All }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;

    internal PhotonMessageInfo(PhotonPlayer sender) { this.sender = sender; }
}

public class PhotonStream
{
    readonly List<object> _data;
    int _read;

    internal PhotonStream(bool writing, object[] data)
    {
        isWriting = writing;
        _data = new List<object>(data ?? new object[0]);
    }

    public bool isWriting { get; private set; }
    internal int Count { get { return _data.Count; } }
    public void SendNext(object obj) { _data.Add(obj); }
    public object ReceiveNext() { return _data[_read++]; }
    internal object[] ToArray() { return _data.ToArray(); }
}

/// <summary>
/// A networked object's identity: a scene object's viewID (below 1000) is set by its scene builder, a networked
/// object's by PhotonNetwork.Instantiate. RPCs and OnPhotonSerializeView are found on the object's scripts.
/// </summary>
public class PhotonView : MonoBehaviour
{
    // Serialized, so that a copy made by Instantiate has them before its scripts wake (MPAPI reads isMine in Awake).
    [SerializeField] int _viewID;
    [SerializeField] internal int ownerId;

    public int viewID
    {
        get { return _viewID; }
        set
        {
            _viewID = value;
            PhotonNetwork.Views[value] = this;
        }
    }

    internal void Assign(int viewId, int ownerActor)
    {
        _viewID = viewId;
        ownerId = ownerActor;
    }

    public PhotonPlayer owner { get { return PhotonNetwork.Find(ownerId); } }
    public bool isMine { get { return ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID; } }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, target, parameters);
    }

    /// <summary>Calls the [PunRPC] method of that name on each script; a last PhotonMessageInfo parameter gets the sender.</summary>
    internal void Invoke(string methodName, object[] args, PhotonPlayer sender)
    {
        args = args ?? new object[0];
        foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
        {
            for (Type t = script.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (method == null || !method.IsDefined(typeof(PunRPC), false))
                    continue;
                ParameterInfo[] parameters = method.GetParameters();
                bool withInfo = parameters.Length == args.Length + 1 && parameters[args.Length].ParameterType == typeof(PhotonMessageInfo);
                try
                {
                    method.Invoke(script, withInfo ? args.Concat(new object[] { new PhotonMessageInfo(sender) }).ToArray() : args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                break;
            }
        }
    }

    internal void Observe(PhotonStream stream, PhotonPlayer sender)
    {
        object[] args = { stream, new PhotonMessageInfo(sender) };
        foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
        {
            MethodInfo method = script.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
            if (method != null)
                method.Invoke(script, args);
        }
    }
}

namespace Photon
{
    /// <summary>Gets the Photon callbacks: each goes to every active PunBehaviour.</summary>
    public class PunBehaviour : MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }

        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
    }
}

namespace ExitGames.Client.Photon
{
    /// <summary>The property table: a missing key reads as null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set { base[key] = value; }
        }
    }
}
