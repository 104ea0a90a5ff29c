// Builds the track scenes (one per GameConstants.Tracks name): the race objects and one car per class, kept as prefabs.
using System;
using UnityEngine;

public static partial class Scenes
{
    // Lap length (m) per GameConstants.Tracks entry, and top speed (m/s) per GameConstants.CarTypes entry.
    static readonly float[] LapLengths = { 380f, 440f, 400f, 460f, 360f, 420f };
    /// <summary>
    /// The number of entries here sets how many car prefabs each track builds, and entry i is the
    /// top speed of (CarTypes)i.
    /// </summary>
    static readonly float[] TopSpeeds = { 34f, 31f, 28f };

    public static void RegisterTracks()
    {
        // Each scene is registered under its track's name. The foreach variable is fresh on each
        // pass, so every lambda builds its own track.
        foreach (GameConstants.Tracks track in Enum.GetValues(typeof(GameConstants.Tracks)))
            EngineHost.RegisterScene(track.ToString(), () => BuildTrack(track));
    }

    static void BuildTrack(GameConstants.Tracks track)
    {
        GameObject race = new GameObject("TrackManager");
        // The lap length is indexed by the track's value, so a track with value 2 gets 400.
        race.AddComponent<IRDSPlaceCars>().lapLength = LapLengths[(int)track];
        TrackManager trackManager = race.AddComponent<TrackManager>();
        trackManager.IRDSStatisticsInstance = race.AddComponent<IRDSStatistics>();
        Camera raceCamera = Add<Camera>(null, "IRDSCarCamera");
        // The MainCamera tag makes this the camera that Camera.main returns.
        raceCamera.tag = "MainCamera";
        trackManager.IRDSCarCameraInstance = raceCamera.gameObject.AddComponent<IRDSCarCamera>();
        IRDSManagerFSGAssistant assistant = race.AddComponent<IRDSManagerFSGAssistant>();
        assistant.CarPrefabs = new GameObject[TopSpeeds.Length];
        // Car i gets TopSpeeds[i], so car type 0 has a top speed of 34. New car objects are built
        // every time this track scene is built.
        for (int i = 0; i < TopSpeeds.Length; i++) assistant.CarPrefabs[i] = BuildCar((GameConstants.CarTypes)i, TopSpeeds[i]);
    }

    static GameObject BuildCar(GameConstants.CarTypes carType, float topSpeed)
    {
        // The car type name is used twice: as the object's name and as the resource key below.
        GameObject car = new GameObject(carType.ToString());
        car.AddComponent<Rigidbody>();
        Collider bodyCollider = Add<Collider>(car, "Body");
        bodyCollider.gameObject.AddComponent<MeshRenderer>();
        GameObject pilot = Child(car, "Pilot");
        pilot.AddComponent<PilotAnimator>().PilotHelmetMeshRenderer = Add<MeshRenderer>(pilot, "Helmet");
        GameObject views = Child(car, "CameraViews");
        // One empty child per camera view, named after the view.
        foreach (GameConstants.CarCameraTypes view in Enum.GetValues(typeof(GameConstants.CarCameraTypes))) Child(views, view.ToString());
        Add<AudioSource>(car, "EngineSound");

        // Wheel order is front left, front right, rear left, rear right, and the wheels and
        // wheelColliders arrays share the same index.
        string[] wheelNames = { "WheelFL", "WheelFR", "WheelRL", "WheelRR" };
        EVP.Wheel[] wheels = new EVP.Wheel[wheelNames.Length];
        Collider[] wheelColliders = new Collider[wheelNames.Length];
        for (int i = 0; i < wheels.Length; i++)
        {
            GameObject wheel = Child(car, wheelNames[i]);
            wheels[i] = new EVP.Wheel { wheelCollider = wheel.AddComponent<WheelCollider>(), wheelTransform = Child(wheel, "Mesh").transform };
            wheelColliders[i] = wheels[i].wheelCollider;
        }

        car.AddComponent<IRDSCarControllerAI>();
        // Waypoint navigation is added but starts disabled.
        car.AddComponent<IRDSNavigateTWaypoints>().enabled = false;
        car.AddComponent<IRDSCarControllInput>();
        EVP.VehicleController vehicle = car.AddComponent<EVP.VehicleController>();
        // maxSpeed comes from TopSpeeds, in m/s.
        vehicle.maxSpeed = topSpeed;
        vehicle.wheels = wheels;
        car.AddComponent<EVP.VehicleStandardInput>();
        car.AddComponent<EVP.VehicleAudio>();
        car.AddComponent<EVP.VehicleTireEffects>();
        // The dirt effect is added but starts disabled.
        car.AddComponent<DirtScript>().enabled = false;
        car.AddComponent<CoGController>();
        car.AddComponent<ThrottleInputOverride>()._guiStyle = new GUIStyle();
        car.AddComponent<ScaleInertia>();
        // No viewID is set here, unlike the scene view, which gets 1.
        car.AddComponent<PhotonView>();
        car.AddComponent<CarSmoothing>();
        MPAPI mpApi = car.AddComponent<MPAPI>();
        mpApi.BodyCollider = bodyCollider;
        // MPAPI receives the same body and wheel colliders that were built above.
        mpApi.WheelColliders = wheelColliders;
        EngineHost.MakeAsset(car);
        // Multiplayer brings each player's car in by its class name (PhotonNetwork.Instantiate loads it as a resource).
        EngineHost.AddResource(carType.ToString(), car);
        return car;
    }
}
