using System.Collections.Generic;
using FSG.Log;

#if UNITY_EDITOR
using UnityEngine;
using ProductConstants = GameConstants;
#endif


[System.Serializable]
public class PlayerPreferences
{
    public CarData Cars = new CarData();
    public TrackData Tracks = new TrackData();
    public SettingsData Settings = new SettingsData();

    [System.Serializable]
    public class SettingsData
    {
        public float SFXVolume;
        public float MusicVolume;
        public string PlayerName;
        public bool IsRecordingOn;
        public int LastLapsCount;
        public string PlayFabId;
        public string GCLoginId;
        public string PlayFabSessionToken;
        public GameConstants.RaceType LastRaceMode;
        public List<ControlSensitivity> ControlsSensitivity;
        public GameConstants.ControlMode PreferedControlMode;
        public GameConstants.LogInMode LoginPreference;
        public string FacebookSessionJson;
        public List<TrackFilter> TrackFilters;
        public List<CarFilter> CarFilters;
        public bool PrivateRaceFilterState;
        public string LatestVersionInstalled;

        [System.Serializable]
        public class ControlSensitivity
        {
            public GameConstants.ControlMode ControlMode;
            public float Sensitivity;
            public float TiltDeadZonePercentage;

            public ControlSensitivity()
            {
                // default sensitivity
                Sensitivity = 1.0f;
                TiltDeadZonePercentage = 0.05f;
            }

            public ControlSensitivity(GameConstants.ControlMode controlMode)
            {
                // default sensitivity
                Sensitivity = 1.0f;
                ControlMode = controlMode;
                TiltDeadZonePercentage = 0.05f;
            }
        }

        [System.Serializable]
        public class TrackFilter
        {
            public GameConstants.Tracks Track;
            public bool State;
            public TrackFilter()
            {
                State = false;
            }
            public TrackFilter(GameConstants.Tracks track)
            {
                State = false;
                Track = track;
            }

        }
        [System.Serializable]
        public class CarFilter
        {
            public GameConstants.CarTypes CarType;
            public bool State;
            public CarFilter()
            {
                State = false;
            }
            public CarFilter(GameConstants.CarTypes car)
            {
                State = false;
                CarType = car;
            }

        }



        public SettingsData()
        {
            SFXVolume = 100;
            MusicVolume = 100;
            LastLapsCount = 5;
            IsRecordingOn = true;
            PlayerName = string.Empty;
            LoginPreference = GameConstants.LogInMode.None;
            PrivateRaceFilterState = false;
            LatestVersionInstalled = string.Empty;

            TrackFilters = new List<TrackFilter>();
            for (int i = 0; i < GameConstants.TRACKS_LENGTH; i++)
            {
                TrackFilters.Add(new TrackFilter((GameConstants.Tracks)i));
            }

            CarFilters = new List<CarFilter>();
            for (int i = 0; i < GameConstants.CARTYPES_LENGTH; i++)
            {
                CarFilters.Add(new CarFilter((GameConstants.CarTypes)i));
            }
			
            ControlsSensitivity = new List<ControlSensitivity>();
			for (int i =0; i < GameConstants.CONTROLMODE_LENGTH; i++)
			{
				ControlsSensitivity.Add(new ControlSensitivity((GameConstants.ControlMode)i));
			}
        }
    }

    [System.Serializable]
    public class TrackData
    {
        public int AIQuantity = 5;
        public GameConstants.Tracks LastPlayedTrack = GameConstants.Tracks.DownUnderSpeedway;
        public GameConstants.AIDifficulty AIDifficultyLevel;
        public GameConstants.DayNight LastPlayedTrackDayNight;
    }

    [System.Serializable]
    public class CarData
    {
        public GameConstants.CarTypes LastPlayedCarType;
        public GameConstants.CarCameraTypes CameraLocation;

        [System.Serializable]
        public class SkinData
        {
            public GameConstants.CarTypes CarType;
            public GameConstants.Driver Driver;
        }
        public List<SkinData> CarTypeSkin;

        public CarData()
        {
            CarTypeSkin = new List<SkinData>()
            {
                new SkinData(){CarType =  GameConstants.CarTypes.MidgetCar, Driver = GameConstants.Driver.Dirt_Trackin},
                new SkinData(){CarType =  GameConstants.CarTypes.WingedCar, Driver = GameConstants.Driver.Dirt_Trackin},
                new SkinData(){CarType =  GameConstants.CarTypes.NonWingedCar, Driver = GameConstants.Driver.Dirt_Trackin}
            };
        }

        public GameConstants.Driver GetDriverForCarType(GameConstants.CarTypes type)
        {
            foreach (SkinData data in CarTypeSkin)
            {
                if (data.CarType == type)
                {
                    return data.Driver;
                }
            }

            FSGDebug.LogErrorFormat("No driver data found for type: {0}.", type);
            return GameConstants.Driver.Dirt_Trackin;
        }

        public void SetSkin(GameConstants.CarTypes type, GameConstants.Driver driver)
        {
            foreach (SkinData data in CarTypeSkin)
            {
                if (data.CarType == type)
                {
                    data.Driver = driver;
                }
            }
        }
    }
}
