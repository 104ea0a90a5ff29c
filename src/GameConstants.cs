/*
 * Holds the game's shared enums, tuning constants, driver rosters and a few static lookup helpers.
 * Every static field is set once, the first time the class is used; the enum counts are taken from
 * the enums at that point. The per-car-type driver arrays are what GetCarTypeForDriver scans, and
 * GetDriversForCarType picks one of them from the player's last played car type. The driver
 * profile lookups search the application manager's RegisteredDrivers list, and the string-based
 * lookups go through the enum lookup so that all of them end in the same search. GetXpValueToGrant
 * combines the last race mode with the current car's race position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using FSG.Log;
using FSG.Util;
using FSG.Util.Helpers;
using UnityEngine;
using Random = UnityEngine.Random;

public class GameConstants {
   public enum CarTypes {
      /// <summary>
      /// The enum member names, not their Description text, become the folder segment of
      /// DRIVER_RESOURCE_FILE_PATH in GetDriverResource. Renaming a member therefore changes which
      /// Resources directory is searched for driver textures.
      /// </summary>
      [Description("Winged")]
      WingedCar,

      [Description("Non-Winged")]
      NonWingedCar,

      [Description("Midgets")]
      MidgetCar,
   }

   public enum ControlMode {
      [Description("Directional Arrows")]
      DirectionalArrows,

      [Description("Virtual Wheel")]
      VirtualWheel,

      [Description("Tilt Steering")]
      TiltSteering,
   }

   public enum AIDifficulty {
      Easy,    // Lowest Difficulty - 1st
      Medium,  // Mid Difficulty - 2nd
      Hard,    // Highest Difficulty - 3rd
      Insane,  // 4th
   }

   public enum Tracks {
      [Description("Cushin Pushin")]
      CushinPushin,

      [Description("Dirt Trackin Motorplex")]
      DTM,

      [Description("Elbows Up")]
      ElbowsUp,

      [Description("Floodplains")]
      Floodplains,

      [Description("The Clip")]
      TheClip,

      [Description("Down Under Speedway")]
      DownUnderSpeedway,
   }

   public enum DayNight {
      [Description("Day Time")]
      Day,

      [Description("Night Time")]
      Night,

      [Description("Sunset")]
      SunSet
   }

   /// <summary>
   /// Values are implicit, running from 0 to 8 in groups of three per car class, each group ordered
   /// Easy, Medium, Hard. The nine career roster arrays further down follow the same class and
   /// difficulty naming.
   /// </summary>
   public enum CareerSeries {
      //NOTE: Midget car classes are 0-2 (keep in this order)
      [Description("Midgets Easy")]
      MidgetCarEasy,
      [Description("Midgets Medium")]
      MidgetCarMedium,
      [Description("Midgets Hard")]
      MidgetCarHard,

      //NOTE: NonWinged car classes are 3-5 (keep in this order)
      [Description("Non Winged Easy")]
      NonWingedCarEasy,
      [Description("Non Winged Medium")]
      NonWingedCarMedium,
      [Description("Non Winged Hard")]
      NonWingedCarHard,

      //NOTE: Winged car classes are 6-8 (keep in this order)
      [Description("Winged Easy")]
      WingedCarEasy,
      [Description("Winged Medium")]
      WingedCarMedium,
      [Description("Winged Hard")]
      WingedCarHard,
   }

   public enum RaceType {
      HotLaps,
      SinglePlayer,
      MultiPlayer,
      Career
   }

   public enum ScrollableMenu {
      HomeScreen,
      SinglePlayer,
      MultiPlayerCreateRace,
      CareerScreen,
   }

   public enum CarCameraTypes {
      ExteriorNear,
      ExteriorFar,

      WheelRight,
      WheelLeft,
      Roof,

      Interior,
      Hood
   }

   /// <summary>
   /// Values are implicit ints, and Unity serializes enum fields such as FSGDriver.DriverRef as
   /// those ints, so inserting or reordering members shifts the stored values in existing assets.
   /// Each name must also contain an underscore: GetDriverResource splits it there, and
   /// GetDriverData(string) parses these exact names.
   /// </summary>
   public enum Driver {
      //NEED TO KEEP THIS FIRST SECTION FIRST
      FSG_Mela,
      Sunny_Mela,
      Pluto_Mela,
      Dirt_Trackin,

      //these cars are Winged
      Adam_Cruea,
      Bailey_Jean,
      Brett_Wilson,
      Brett_Wright,
      Tucker_Klaasmeyer,
      Eric_Riggins,
      James_Esmond,
      Jared_Horstman,
      Jeremy_Campbell,
      Kent_Buckley,
      Kyle_Fedyk,
      Michael_Tyre,
      Sadie_Siegel,
      Scottie_Gretzmacher,
      Tommy_Barber,
      Wayne_Kniffen,
      William_Fielding,
      Wyatt_Brown,

      //these cars are Non-Winged
      Alex_DeCamp,
      Brandon_Mattox,
      Cameron_Hagin,
      Charlie_BeldenJr,
      Craig_Carroll,
      Jason_McIntosh,
      Joey_Sylvester,
      Mike_Mueller,
      Mike_Sosebee,
      Rob_CahoJr,
      Tristan_Guardino,
      Ty_Hulsey,
      Tyler_Clem,

      //these cars are Midget
      Andy_Bradley,
      Blake_Bennington,
      Daison_Pursley,
      Dylan_Moan,
      Jeremiah_Green,
      Justin_Lewis,
      Justin_Rabon,
      Landon_Crawley,
      Levi_West,
      Marty_CastensJr,
      Quinn_Jones,
      Raymond_Holden,
      Scotty_Bradley,
      Trynt_Lloyd,
      Wesley_Smith,
      Dewayne_White,
      Tony_Griffin,
      Kyle_Cruea,
      Grant_Wresche,
      Grady_Mercer,
   }

   public enum LogInMode {
      None,
      Guest,
      Facebook,
      Steam,
      GameCenter,
   }
   //------------------------------------------------------------------------------
   // Non-Modifiable - One off Debug Text in the game
   //------------------------------------------------------------------------------

   public const string ELLIPSES_TEXT = "...";
   public const string EMPTY_SCENE = "Empty";
   public const string AI_ABBREVIATION = "AI";
   public const string SUCCESS_KEY = "Success";
   public const string BOOTSTRAP_SCENE = "Bootstrap";

   /// <summary>
   /// {0} is the CarTypes member name used as a folder, and {1} and {2} are the parts of the Driver
   /// name before and after its first underscore.
   /// </summary>
   private const string DRIVER_RESOURCE_FILE_PATH = "DriverData/{0}/{1}_{2}";
   //------------------------------------------------------------------------------
   // Email log submission 
   //------------------------------------------------------------------------------
   public const string PROJECT_CODE = "SC";
   /// <summary>
   /// Default uniform scale applied by ScaleTransfromIfIphoneX when no other scale is passed.
   /// </summary>
   private const float IPHONE_X_SCALE_FOR_STATIC_UI = 0.825f;
   //------------------------------------------------------------------------------
   // Tear off variables
   //------------------------------------------------------------------------------
   public const int MIN_NUMBER_OF_TEAR_OFFS = 6;
   public const int NUMBER_LAPS_TO_ADD_TEAR_OFF = 5;

   //------------------------------------------------------------------------------
   // MIXER RANGE
   //------------------------------------------------------------------------------
   public const float MIXER_MIN_VALUE = -80.0f;
   public const float MIXER_MAX_VALUE = 0.0f;
   public const string SFX_PARAMETER_NAME = "SFX";
   public const string MUSIC_PARAMETER_NAME = "Music";

   public const string SFX_VOLUME_KEY = "SFX_VOLUME_KEY";
   public const string MUSIC_VOLUME_KEY = "MUSIC_VOLUME_KEY";

   //------------------------------------------------------------------------------
   // Lobby Overview
   //------------------------------------------------------------------------------
   public const int NUMBER_OF_AI_CARS = 10;

   //------------------------------------------------------------------------------
   // LAPS
   //------------------------------------------------------------------------------
   public const int MIN_LAP_VALUE = 5;
   public const int MAX_LAP_VALUE = 100;

   //------------------------------------------------------------------------------
   // AFK TIMER
   //------------------------------------------------------------------------------
   public static int AFK_TIMER = 300;

   //------------------------------------------------------------------------------
   // Time for restarting cars after crashing
   //------------------------------------------------------------------------------
   public const int RESTART_MAX_TIME = 60;

   //------------------------------------------------------------------------------
   // Multiplayer
   //------------------------------------------------------------------------------
   public static string PHOTON_VERSION_NUMBER = "1.0";
   public const byte MULTIPLAYER_DEFAULT_PLAYER_COUNT = 15;

   //------------------------------------------------------------------------------
   // Workout One Offs
   //------------------------------------------------------------------------------
   public static int NUMBER_OF_GAMES_TO_SHOW_STATS = 3;

   //------------------------------------------------------------------------------
   // Wheels
   //------------------------------------------------------------------------------
   public static float WheelsRotationMultiplier = 1.6f;

   //------------------------------------------------------------------------------
   // Device Name
   //------------------------------------------------------------------------------
   public static int MAX_CHARS_IN_DEVICE_NAME = 25;
   public const string DEFAULT_DEVICE_NAME = "NoDeviceName";

   //------------------------------------------------------------------------------
   // Email Support- Content
   //------------------------------------------------------------------------------
   public const string TEMPLATE_SUBJECT = "[DT-SC Logs - v{0}] - '{1}' '{2} - {3}'";
   /// <summary>
   /// {0} appears four times in the body, so whatever is passed for it separates the contact email
   /// line from the comment section.
   /// </summary>
   public const string TEMPLATE_BODY = "Contact Email:{0}{1}{0}{0}Comment:{0}'{2}'";

   //------------------------------------------------------------------------------
   // Email Support - Server Config
   //------------------------------------------------------------------------------
   private const string WEB_SERVICE_URL_LIVE = "http://203.0.113.10:7777/";
   private const string WEB_SERVICE_URL_DEV = "http://203.0.113.10:7777/";
   private const string WEB_SERVICE_LOG_SUBMISSION_ENDPOINT = "FSPostService.svc/FSPost/requestlogssubmission";

   /// <summary>
   /// Built at compile time by plain concatenation, so the base constant must end with the slash
   /// the endpoint lacks.
   /// </summary>
   public const string DEBUG_MANAGER_LOG_SUBMISSION_URL = WEB_SERVICE_URL_LIVE + WEB_SERVICE_LOG_SUBMISSION_ENDPOINT;

   //------------------------------------------------------------------------------
   // Version Number Checker
   //------------------------------------------------------------------------------
   public const string APPLICATION_PAGE = "market://details?id=YOUR_APP_ID";
   public const bool VERSION_MANAGER_PERFORM_LATEST_APPLICATION_VERSION_CHECK = true;

   /// <summary>
   /// Static readonly rather than const because ToString on an enum is not a compile-time constant;
   /// the value is the member name of EnvironmentName.Release.
   /// </summary>
   public static readonly string ENVIRONMENT = EnvironmentName.Release.ToString();

   public static readonly string APPLICATION_VERSION_PLATFORM_SUFFIX = "Android";

   //------------------------------------------------------------------------------
   // XP Values
   //------------------------------------------------------------------------------
   private const int XP_FIRST_PLACE = 10;
   private const int XP_SECOND_PLACE = 8;
   private const int XP_THIRD_PLACE = 5;
   private const int XP_OTHER_PLACE = 1;
   private const int XP_HOTLAPS = 3;
   public const uint XPToGrantOnSeriesCompletion = 100;
   public const uint XPToGrantOnTotalCareerCompletion = 250;

   //------------------------------------------------------------
   // Local Notifications
   //------------------------------------------------------------
   public static readonly TimeSpan LOCALNOTIFICATION_COMEBACKTIMER_TIMESPAN = new TimeSpan(1, 0, 0, 0);

   /// <summary>
   /// GetRandomLoadingTip picks from this array uniformly, and because the array is public and
   /// mutable, entries added at runtime join the pool.
   /// </summary>
   public static string[] LoadingTips = {
      "Lap times achieved during Hotlaps or Multiplayer races are ranked on the Leaderboards!",
      "Tilt users can now tune 'Dead Zone' from Race Options screen.",
      "Check out latest news on Facebook.com/ExampleRacingPage",
      "Login to Facebook to save your progress.",
      "You get a tear off for every 5 laps you race. (Minimum of 6)",
      "Set AI count to 0 for Hot Laps",
      "You can reset Career progress from the Settings menu.",
   };

   /// <summary>
   /// These are applied as offsetMax and offsetMin by OffsetRectTransfromIfIphoneX. The right edge
   /// is pulled in by 35 units, the left edge pushed in by 60, and the bottom raised by 10.
   /// </summary>
   private static Vector2 IPHONE_x_TOP_RIGHT_SCREEN_OFFSET = new Vector2(-35, 0);
   private static Vector2 IPHONE_x_BOTTOM_LEFT_SCREEN_OFFSET = new Vector2(60, 10);

   //------------------------------------------------------------------------------
   // Input
   //------------------------------------------------------------------------------
   public static float MIN_TILT_ANGLE = 0.333f;
   public static float MAX_TILT_ANGLE = 0.44f;

   public static float MIN_DEAD_ZONE_ANGLE = 0f;
   public static float MAX_DEAD_ZONE_ANGLE = 10f;

   public static float MIN_SENSITIVITY = 0.1f;
   public static float MAX_SENSITIVITY = 2f;

   public static float ARROW_SENSITIVITY_DECEL_MS_VALUE = 0.5f;
   public static float ARROW_SENSITIVITY_DELTA_MS_VALUE = 1500f;
   public static float DEFAULT_ARROW_SENSITIVITY_MS_VALUE = 2500f;

   public static float STEERING_DELTA_ANGLE_VALUE = 50f;
   public static float DEFAULT_STEERING_TURN_ANGLE_VALUE = 200f;

   //------------------------------------------------------------------------------
   // ENUM COUNTERS
   //------------------------------------------------------------------------------
   public static int CONTROLMODE_LENGTH = EnumHelpers.GetLength(typeof(ControlMode));
   public static int AIDIFFICULTY_LENGTH = EnumHelpers.GetLength(typeof(AIDifficulty));
   public static int CARTYPES_LENGTH = EnumHelpers.GetLength(typeof(CarTypes));
   public static int TRACKS_LENGTH = EnumHelpers.GetLength(typeof(Tracks));

   //------------------------------------------------------------------------------
   // DRIVERS
   //------------------------------------------------------------------------------
   public static Driver[] MidgetDrivers = {
      Driver.Dirt_Trackin,

      // Midget
      Driver.Andy_Bradley,
      Driver.Blake_Bennington,
      Driver.Daison_Pursley,
      Driver.Dylan_Moan,
      Driver.Jeremiah_Green,
      Driver.Justin_Lewis,
      Driver.Justin_Rabon,
      Driver.Landon_Crawley,
      Driver.Levi_West,
      Driver.Marty_CastensJr,
      Driver.Quinn_Jones,
      Driver.Raymond_Holden,
      Driver.Scotty_Bradley,
      Driver.Trynt_Lloyd,
      Driver.Ty_Hulsey,
      Driver.Wesley_Smith,
      Driver.Tucker_Klaasmeyer,
      Driver.Grady_Mercer,
   };

   public static Driver[] NonWingedDrivers = {
      Driver.FSG_Mela,
      Driver.Sunny_Mela,
      Driver.Pluto_Mela,
      Driver.Dirt_Trackin,

      //Non Winged
      Driver.Alex_DeCamp,
      Driver.Brandon_Mattox,
      Driver.Cameron_Hagin,
      Driver.Charlie_BeldenJr,
      Driver.Craig_Carroll,
      Driver.Jason_McIntosh,
      Driver.Joey_Sylvester,
      Driver.Mike_Mueller,
      Driver.Mike_Sosebee,
      Driver.Rob_CahoJr,
      Driver.Tristan_Guardino,
      Driver.Ty_Hulsey,
      Driver.Tyler_Clem,
      Driver.Grant_Wresche
   };

   public static Driver[] WingedDrivers = {
      Driver.FSG_Mela,
      Driver.Sunny_Mela,
      Driver.Pluto_Mela,
      Driver.Dirt_Trackin,

      // Winged
      Driver.Adam_Cruea,
      Driver.Bailey_Jean,
      Driver.Brett_Wilson,
      Driver.Brett_Wright,
      Driver.Eric_Riggins,
      Driver.James_Esmond,
      Driver.Jared_Horstman,
      Driver.Jeremy_Campbell,
      Driver.Kent_Buckley,
      Driver.Kyle_Fedyk,
      Driver.Michael_Tyre,
      Driver.Sadie_Siegel,
      Driver.Scottie_Gretzmacher,
      Driver.Tommy_Barber,
      Driver.Wayne_Kniffen,
      Driver.William_Fielding,
      Driver.Wyatt_Brown,
      Driver.Dewayne_White,
   };

   /// <summary>
   /// Counts every Driver member, including the members that appear in none of the car-type arrays.
   /// </summary>
   public static int DriverLength = EnumHelpers.GetLength(typeof(Driver));

   /// <summary>
   /// The Animator parameter hash is cached so that animator calls do not hash the "Play" string on
   /// every use.
   /// </summary>
   public static int PlayAnimationHashId = Animator.StringToHash("Play");

   /// <summary>
   /// The order differs from the Tracks declaration order (DTM is second in the enum but fifth
   /// here). A stage index must therefore be looked up in this array, never cast directly to
   /// Tracks.
   /// </summary>
   public static Tracks[] CareerStage = {
      Tracks.CushinPushin,
      Tracks.ElbowsUp,
      Tracks.Floodplains,
      Tracks.TheClip,
      Tracks.DTM,
      Tracks.DownUnderSpeedway
   };

   /// <summary>
   /// Each of the nine career rosters holds eight drivers. Every harder roster begins with several
   /// drivers taken from the end of the next easier one, so adjacent difficulties share part of the
   /// field.
   /// </summary>
   public static Driver[] MidgetEasyDrivers = {
      Driver.Scotty_Bradley,
      Driver.Ty_Hulsey,
      Driver.Dylan_Moan,
      Driver.Wesley_Smith,
      Driver.Justin_Lewis,
      Driver.Justin_Rabon,
      Driver.Raymond_Holden,
      Driver.Andy_Bradley,
   };

   public static Driver[] MidgetMediumDrivers = {
      Driver.Justin_Lewis,
      Driver.Justin_Rabon,
      Driver.Raymond_Holden,
      Driver.Andy_Bradley,
      Driver.Blake_Bennington,
      Driver.Jeremiah_Green,
      Driver.Quinn_Jones,
      Driver.Levi_West,
   };

   public static Driver[] MidgetHardDrivers = {
      Driver.Andy_Bradley,
      Driver.Blake_Bennington,
      Driver.Jeremiah_Green,
      Driver.Quinn_Jones,
      Driver.Levi_West,
      Driver.Marty_CastensJr,
      Driver.Daison_Pursley,
      Driver.Landon_Crawley,
   };

   public static Driver[] NonWingedEasyDrivers = {
      Driver.Rob_CahoJr,
      Driver.Charlie_BeldenJr,
      Driver.Jason_McIntosh,
      Driver.Tyler_Clem,
      Driver.Joey_Sylvester,
      Driver.Craig_Carroll,
      Driver.Mike_Mueller,
      Driver.Brandon_Mattox
   };

   public static Driver[] NonWingedMediumDrivers = {
      Driver.Tyler_Clem,
      Driver.Joey_Sylvester,
      Driver.Craig_Carroll,
      Driver.Mike_Mueller,
      Driver.Brandon_Mattox,
      Driver.Ty_Hulsey,
      Driver.Alex_DeCamp,
      Driver.Tristan_Guardino
   };

   public static Driver[] NonWingedHardDrivers = {
      Driver.Mike_Mueller,
      Driver.Brandon_Mattox,
      Driver.Ty_Hulsey,
      Driver.Alex_DeCamp,
      Driver.Tristan_Guardino,
      Driver.Charlie_BeldenJr,
      Driver.Mike_Sosebee,
      Driver.Cameron_Hagin
   };

   public static Driver[] WingedEasyDrivers = {
      Driver.Sadie_Siegel,
      Driver.Wyatt_Brown,
      Driver.Tommy_Barber,
      Driver.Michael_Tyre,
      Driver.Wayne_Kniffen,
      Driver.Dewayne_White,
      Driver.Brett_Wilson,
      Driver.Scottie_Gretzmacher
   };

   public static Driver[] WingedMediumDrivers = {
      Driver.Dewayne_White,
      Driver.Brett_Wilson,
      Driver.Scottie_Gretzmacher,
      Driver.Eric_Riggins,
      Driver.Jared_Horstman,
      Driver.Kent_Buckley,
      Driver.Kyle_Fedyk,
      Driver.James_Esmond
   };

   public static Driver[] WingedHardDrivers = {
      Driver.Jared_Horstman,
      Driver.Kent_Buckley,
      Driver.Kyle_Fedyk,
      Driver.James_Esmond,
      Driver.William_Fielding,
      Driver.Brett_Wilson,
      Driver.Bailey_Jean,
      Driver.Jeremy_Campbell
   };

   //------------------------------------------------------------------------------
   // Rigidbodies
   //------------------------------------------------------------------------------
   public static int LENS_FLARE_IGNORE_LAYER_NUMBER = 10;

   /// <summary>
   /// The int overload of Random.Range excludes its maximum, so the index runs from 0 to Length -
   /// 1. An empty array would give index 0 and throw.
   /// </summary>
   public static string GetRandomLoadingTip() {
      return LoadingTips[Random.Range(0, LoadingTips.Length)];
   }

   /// <summary>
   /// The RectTransform is left untouched unless the application manager's IsIphoneX flag is set.
   /// </summary>
   public static void OffsetRectTransfromIfIphoneX(RectTransform rectTransfrom) {
      if (FSGSingleton<ApplicationManager>.Instance.IsIphoneX) {
         rectTransfrom.offsetMax = IPHONE_x_TOP_RIGHT_SCREEN_OFFSET;
         rectTransfrom.offsetMin = IPHONE_x_BOTTOM_LEFT_SCREEN_OFFSET;
      }
   }

   /// <summary>
   /// Only applies the scale when the IsIphoneX flag is set. Without a scale argument, 0.825 is
   /// used.
   /// </summary>
   public static void ScaleTransfromIfIphoneX(GameObject go, float scale = IPHONE_X_SCALE_FOR_STATIC_UI) {
      if (FSGSingleton<ApplicationManager>.Instance.IsIphoneX) {
         go.transform.localScale = new Vector2(scale, scale);
      }
   }

   /// <summary>
   /// The order of the searches decides the result. The first-section drivers appear in both the
   /// winged and non-winged arrays, so they resolve to WingedCar. A Driver member found in no array
   /// logs a warning and also falls back to WingedCar.
   /// </summary>
   public static CarTypes GetCarTypeForDriver(Driver driver) {
      foreach (Driver d in WingedDrivers) {
         if (d == driver) {
            return CarTypes.WingedCar;
         }
      }

      foreach (Driver d in NonWingedDrivers) {
         if (d == driver) {
            return CarTypes.NonWingedCar;
         }
      }

      foreach (Driver d in MidgetDrivers) {
         if (d == driver) {
            return CarTypes.MidgetCar;
         }
      }

      FSGDebug.LogWarningFormat("Driver {0} is not listed under Winged/NonWinged or Midgets.", driver);
      return CarTypes.WingedCar;
   }

   /// <summary>
   /// Linear search of the registered profiles that returns the first entry whose DriverRef
   /// matches. When nothing matches it logs an error and returns null, so callers must handle null.
   /// </summary>
   public static FSGDriver GetDriverData(Driver driver) {
      foreach (FSGDriver d in FSGSingleton<ApplicationManager>.Instance.RegisteredDrivers) {
         if (d.DriverRef == driver) {
            return d;
         }
      }

      FSGDebug.LogErrorFormat("No registered driver data for {0}", driver);
      return null;
   }

   /// <summary>
   /// Enum.IsDefined matches member names exactly and case-sensitively, and a numeric string such
   /// as "3" is not a defined name. Unknown names return null without any log, unlike the enum
   /// overload. A null name makes IsDefined throw.
   /// </summary>
   public static FSGDriver GetDriverData(string driverName) {
      if (!Enum.IsDefined(typeof(Driver), driverName)) {
         return null;
      }

      Driver driver = (Driver)Enum.Parse(typeof(Driver), driverName);
      return GetDriverData(driver);
   }

   /// <summary>
   /// After an ordinal match on RealName, the result is looked up again by DriverRef. If two
   /// profiles share a DriverRef, this returns the first registered profile with that DriverRef,
   /// which is not necessarily the one whose name matched. Unmatched names return null without a
   /// log.
   /// </summary>
   public static FSGDriver GetDriverDataFromRealName(string driverRealName) {
      foreach (FSGDriver d in FSGSingleton<ApplicationManager>.Instance.RegisteredDrivers) {
         if (string.Equals(d.RealName, driverRealName)) {
            return GetDriverData(d.DriverRef);
         }
      }

      return null;
   }

   /// <summary>
   /// Returns a Texture which matches the name of the driver passed in and the car type.
   /// </summary>
   /// <param name="driver">The driver</param>
   /// <param name="carType">The carType, used as the Directory when performing the Resource.Load</param>
   public static Texture GetDriverResource(Driver driver,
                                           CarTypes carType) {
      string driverName = driver.ToString();
      // A name without an underscore would make index [1] throw. With more than one underscore,
      // every part after the second is ignored. For a member A_B with WingedCar, the path becomes
      // DriverData/WingedCar/A_B.
      string[] splitDriverName = driverName.Split('_');

      // Resources.Load returns null for a missing asset, and the Texture2D cast also yields null
      // for any texture that is not a Texture2D.
      return Resources.Load<Texture>(string.Format(DRIVER_RESOURCE_FILE_PATH, carType, splitDriverName[0], splitDriverName[1])) as Texture2D;
   }

   /// <summary>
   /// Returns the shared static roster array itself, so a caller that writes into the result
   /// changes the roster for every later caller. The default branch is reached only for a stored
   /// value outside the three defined car types.
   /// </summary>
   public static Driver[] GetDriversForCarType() {
      switch (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.LastPlayedCarType) {
         case CarTypes.MidgetCar:
            return MidgetDrivers;
         case CarTypes.WingedCar:
            return WingedDrivers;
         case CarTypes.NonWingedCar:
            return NonWingedDrivers;
         default:
            FSGDebug.LogErrorFormat("No drivers found for {0}.", FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Cars.LastPlayedCarType);
            return WingedDrivers;
      }
   }

   /// <summary>
   /// The names are the enum identifiers produced by ToString, in the same order as the array from
   /// GetDriversForCarType.
   /// </summary>
   public static List<string> GetDriverNamesForCarType() {
      Driver[] drivers = GetDriversForCarType();
      List<string> driverNames = new List<string>();
      for (int i = 0; i < drivers.Length; i++) {
         driverNames.Add(drivers[i].ToString());
      }

      return driverNames;
   }

   /// <summary>
   /// HotLaps is tested first, so race position is ignored in that mode. Otherwise positions 1, 2
   /// and 3 give 10, 8 and 5, and any other position, including 0 or a negative value, gives 1. For
   /// example, second place in a career race grants 8.
   /// </summary>
   public static uint GetXpValueToGrant() {
      if (FSGSingleton<PlayerPreferencesManager>.Instance.Prefs.Settings.LastRaceMode == RaceType.HotLaps) {
         return XP_HOTLAPS;
      }
      if (IRDSStatistics.CurrentCar.racePosition == 1) {
         return XP_FIRST_PLACE;
      }
      if (IRDSStatistics.CurrentCar.racePosition == 2) {
         return XP_SECOND_PLACE;
      }
      if (IRDSStatistics.CurrentCar.racePosition == 3) {
         return XP_THIRD_PLACE;
      }

      return XP_OTHER_PLACE;
   }
}
