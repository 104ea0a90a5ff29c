/*
 * Prepares a car for a multiplayer race, or strips its networking in any other mode. In
 * multiplayer, Awake moves the colliders to the MultiplayerCarCollision layer, keeps the car
 * across scene loads and starts HandleUpdateCheck on the Timing runner. Otherwise it enables the
 * dirt script and destroys CarSmoothing, the PhotonView and this component. The coroutine turns
 * remote cars into kinematic, registered AI entries, then returns the car to the active scene and
 * removes this component.
 */
using System.Collections.Generic;
using FSG.Util.Helpers;
using MovementEffects;
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(IRDSCarControllerAI))]
[RequireComponent(typeof(IRDSNavigateTWaypoints))]
[RequireComponent(typeof(IRDSCarControllInput))]
[RequireComponent(typeof(EVP.VehicleController))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(DirtScript))]
public class MPAPI : PunBehaviour {
  public Collider[] WheelColliders;
  public Collider BodyCollider;
  private DirtScript _dirtScript;
  private IRDSCarControllerAI _carControllerAiInstance;
  private PhotonView _photonView;
  private CarSmoothing _carSmoothing;
  private const string MP_COLLISION_LAYER = "MultiplayerCarCollision";

  public void Awake() {
    MonobehaviourHelpers.CheckReferenceSet(this, BodyCollider);
    MonobehaviourHelpers.CheckComponentExists(this, out _dirtScript);
    MonobehaviourHelpers.CheckComponentExists(this, out _photonView);
    MonobehaviourHelpers.CheckComponentExists(this, out _carSmoothing);
    MonobehaviourHelpers.CheckArrayReferenceSet(this, WheelColliders);
    MonobehaviourHelpers.CheckComponentExists(this, out _carControllerAiInstance);

    if (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastRaceMode == GameConstants.RaceType.MultiPlayer) {
      foreach (Collider wc in WheelColliders) {
        wc.gameObject.layer = LayerMask.NameToLayer(MP_COLLISION_LAYER);
      }

      BodyCollider.gameObject.layer = LayerMask.NameToLayer(MP_COLLISION_LAYER);

      // The car survives the scene load until HandleUpdateCheck moves it into the active scene at
      // its end.
      DontDestroyOnLoad(gameObject);
      Timing.RunCoroutine(HandleUpdateCheck());
    } else {
      _dirtScript.enabled = true;
      Destroy(_carSmoothing);
      Destroy(_photonView);
      Destroy(this);
    }
  }

  private IEnumerator<float> HandleUpdateCheck() {
    // The owning client only waits 0.25 s before the shared tail below.
    if (photonView.isMine) {
      yield return Timing.WaitForSeconds(0.25f);
    } else {
      bool ready = false;

      while (!ready) {
        // Polls every 0.25 s until the car placer exists, since RegisterNewCar is called on it.
        if (IRDSPlaceCars.instance == null) {
          yield return Timing.WaitForSeconds(0.25f);
        } else {
          yield return Timing.WaitForSeconds(0.2f);

          if (_carControllerAiInstance != null) {
            _carControllerAiInstance.enabled = true;
          }

          // Remote cars take their pose from CarSmoothing, so physics, local input and the vehicle
          // controller are turned off here.
          GetComponent<Rigidbody>().isKinematic = true;
          GetComponent<IRDSNavigateTWaypoints>().enabled = true;
          GetComponent<IRDSCarControllInput>().enabled = false;
          GetComponent<EVP.VehicleController>().enabled = false;

          IRDSPlaceCars.instance.RegisterNewCar(_carControllerAiInstance, true);

          // "D" and "GP" are read from the owner's custom properties and cast directly to the
          // driver enum and to int.
          GameConstants.Driver selectedDriver = (GameConstants.Driver)photonView.owner.AllProperties["D"];
          _carControllerAiInstance.driverName = selectedDriver.ToString();

          int gridPosition = (int)photonView.owner.AllProperties["GP"];
          _carControllerAiInstance.myGridPosition = gridPosition;

          // OnCarCreated runs while driverName still holds the driver enum name; the owner's
          // nickname replaces it right after.
          FSGSingleton<IRDSManagerFSGAssistant>.Instance.OnCarCreated(gameObject, false);
          gameObject.name = photonView.owner.NickName;
          _carControllerAiInstance.driverName = photonView.owner.NickName;
          _carSmoothing.ShouldHandlePosition = true;

          AudioSource[] audioSources = GetComponentsInChildren<AudioSource>();

          foreach (AudioSource audioSource in audioSources) {
            FSGSingleton<IRDSManagerFSGAssistant>.Instance.OnAudioSourceCreated(audioSource);
          }

          // Set after one full setup pass, so the car is registered only once.
          ready = true;
        }
      }
    }

    SceneManager.MoveGameObjectToScene(gameObject, SceneManager.GetActiveScene());
    _dirtScript.enabled = true;
    Destroy(this);
  }
}
