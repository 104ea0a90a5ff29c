// Stands in for the internet reachability verifier plugin: the net counts as verified while the stand-in game server (GAME_SERVER) accepts a connection.
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

public class InternetReachabilityVerifier : MonoBehaviour
{
    public enum Status
    {
        Offline,
        PendingVerification,
        NetVerified,
    }

    private const float CHECK_INTERVAL = 5f;

    public static InternetReachabilityVerifier Instance { get; private set; }

    public Status status = Status.PendingVerification;

    private float _nextCheckTime;
    private bool _checking;

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        if (_checking || Time.unscaledTime < _nextCheckTime)
            return;
        _checking = true;
        _nextCheckTime = Time.unscaledTime + CHECK_INTERVAL;
        string[] server = (Environment.GetEnvironmentVariable("GAME_SERVER") ?? "127.0.0.1:5055").Split(':');
        Task.Run(() =>
        {
            Status result;
            try
            {
                using (TcpClient client = new TcpClient())
                    result = client.ConnectAsync(server[0], int.Parse(server[1])).Wait(2000) && client.Connected ? Status.NetVerified : Status.Offline;
            }
            catch (Exception)
            {
                result = Status.Offline;
            }
            EngineHost.Post(() => { status = result; _checking = false; });
        });
    }
}
