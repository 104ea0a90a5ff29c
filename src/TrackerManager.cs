/*
 * Keeps a pool of screen-space markers indexed by race position and moves them each frame over the
 * AI cars it tracks. Init must run first: it creates and hides the markers, picks a height offset
 * for the last played car type, and caches the main camera. AddTracker registers cars, and
 * UpdateData maps each car's RacePosition to marker index position - 1, then fades the marker with
 * the distance to the camera. Cleanup forgets the tracked cars but keeps the markers.
 */
using System;
using System.Collections.Generic;
using FSG.Util.Helpers;
using UnityEngine;

public class TrackerManager : MonoBehaviour {
   public TrackerOHD TrackerOHDTemplate;
   public List<TrackerOHD> TrackerOHDs = new List<TrackerOHD>();
   /// <summary>
   /// UpdateData indexes TrackerOHDs by race position - 1, so this count must reach the highest
   /// race position that can occur.
   /// </summary>
   public int PreloadOHDCount = 20;

   private List<AIAPI> TrackedObjects = new List<AIAPI>();
   public AnimationCurve AlphaFalloffCurve;
   public AnimationCurve YOffsetByDistanceCurve;
   private Camera _mainCamera;

   private Vector3 _trackerOffset;
   public float MidgetOffset = 0.9f;
   public float WingedOffset = 1.4f;
   public float NonWingedOffset = 0.9f;
   private const float DISTANCE_TO_SWITCH_SHADER = 1.7f;

   public void Init() {
      bool addNewTrackers = TrackerOHDs.Count == 0;

      for (int i = 0; i < PreloadOHDCount; i++) {
         if (addNewTrackers) {
            TrackerOHD tracker = Instantiate(TrackerOHDTemplate);
            tracker.transform.SetParent(transform);
            tracker.transform.localScale = Vector3.one;
            TrackerOHDs.Add(tracker);
            // The placement label is the new list count, so the marker at index i shows i + 1,
            // which matches the position - 1 indexing.
            tracker.SetPlacementText(TrackerOHDs.Count);
            tracker.SetAlpha(0);
         }
         else {
            TrackerOHDs[i].SetAlpha(0);
         }
      }

      // There is no default case, so an unlisted car type keeps the previous offset, which is zero
      // on the first Init.
      switch (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.LastPlayedCarType) {
         case GameConstants.CarTypes.MidgetCar: {
            _trackerOffset = new Vector3(0f, MidgetOffset, 0f);
         }
            break;
         case GameConstants.CarTypes.NonWingedCar: {
            _trackerOffset = new Vector3(0f, NonWingedOffset, 0f);
         }
            break;
         case GameConstants.CarTypes.WingedCar: {
            _trackerOffset = new Vector3(0f, WingedOffset, 0f);
         }
            break;
      }

      _mainCamera = Camera.main;
   }

   public void Cleanup() {
      TrackedObjects.Clear();
   }

   public void AddTracker(AIAPI trackedCar) {
      TrackedObjects.Add(trackedCar);
   }

   public void UpdateData() {
      // Don't show it for your own car
      if (FSGSingleton<PlayerAPI>.Instance.RacePosition <= 0) {
         // A position of zero or less also means positions are not yet assigned, so the whole
         // update is skipped.
         return;
      }

      int playerMarkerIndex = FSGSingleton<PlayerAPI>.Instance.RacePosition - 1;
      TrackerOHDs[playerMarkerIndex].SetAlpha(0);
      // Destroyed cars compare equal to null under Unity's == operator, so RemoveAll drops them.
      // Every marker is then hidden, because a departed car's marker would otherwise stay at its
      // last spot.
      int removedCount = TrackedObjects.RemoveAll(p => p == null);
      if (removedCount > 0) {
         foreach (TrackerOHD ohd in TrackerOHDs) {
            ohd.SetAlpha(0f);
         }
      }

      foreach (AIAPI trackedObject in TrackedObjects) {
         if (trackedObject.RacePosition <= 0) {
            continue;
         }

         int markerIndex = trackedObject.RacePosition - 1;
         float distanceToTrackedCar = Vector3.Distance(trackedObject.transform.position, _mainCamera.transform.position);

         if (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastRaceMode ==
             GameConstants.RaceType.MultiPlayer) {
            if (distanceToTrackedCar < DISTANCE_TO_SWITCH_SHADER) {
               trackedObject.SetOutlineShader();
            }
            else {
               trackedObject.SetDirtShader();
            }
         }

         float yOffsetByDistance = YOffsetByDistanceCurve.Evaluate(distanceToTrackedCar);
         // The curve scales the car-type offset. For example, a winged offset of 1.4 with a curve
         // value of 0.5 places the marker 0.7 above the car's pivot.
         Vector3 offsetPosition = trackedObject.transform.position + (_trackerOffset * yOffsetByDistance);

         Vector3 pos = _mainCamera.WorldToScreenPoint(offsetPosition);
         // A negative z means the point is behind the camera, where the screen projection is
         // mirrored, so the marker is hidden instead of placed.
         if (pos.z < 0) {
            TrackerOHDs[markerIndex].SetAlpha(0f);
            continue;
         }

         float alpha = AlphaFalloffCurve.Evaluate(distanceToTrackedCar);

         TrackerOHDs[markerIndex].SetAlpha(alpha);
         // Position and name are updated only while the marker is visible, so fully faded markers
         // cost no layout work.
         if (alpha > 0) {
            TrackerOHDs[markerIndex].SetPosition(pos);
            TrackerOHDs[markerIndex].SetPlayerName(trackedObject.name);
         }
      }
   }
}
