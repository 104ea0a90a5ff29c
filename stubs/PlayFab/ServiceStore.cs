// Stands in for the PlayFab and Facebook services' back end: one JSON file (GAME_SERVICES_STORE) shared by every process on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json;

namespace PlayFab.Internal
{
    internal class StoreAccount
    {
        public string CustomId;
        public string FacebookId;
        public string DisplayName;
        /// <summary>
        /// Banned is one flag per account, while a PlayFab ban also has a reason and an optional
        /// expiry, which are not kept here.
        /// </summary>
        public bool Banned;
        /// <summary>
        /// Statistics hold one int per name, while PlayFab's player statistics also carry a version
        /// number, which this store does not keep.
        /// </summary>
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
    }

    internal class StoreData
    {
        public Dictionary<string, StoreAccount> Accounts = new Dictionary<string, StoreAccount>();
        public Dictionary<string, string> TitleData = new Dictionary<string, string>();
    }

    internal static class ServiceStore
    {
        public static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("GAME_SERVICES_STORE") ?? Path.Combine(Path.GetTempPath(), "sprintcar-services.json"); }
        }

        /// <summary>
        /// Reads the store under an exclusive file lock, lets the action change it and writes it back.
        /// A new store starts with the title data shipped in TitleData.json.
        /// </summary>
        public static T Use<T>(Func<StoreData, T> action)
        {
            string path = Path.GetFullPath(FilePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            for (int attempt = 0; ; attempt++)
            {
                FileStream file;
                try
                {
                    file = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (attempt < 400)
                {
                    Thread.Sleep(25);
                    continue;
                }
                using (file)
                {
                    string json = new StreamReader(file).ReadToEnd();
                    StoreData data = json.Trim().Length > 0 ? JsonConvert.DeserializeObject<StoreData>(json) : new StoreData { TitleData = DefaultTitleData() };
                    T result = action(data);
                    file.Position = 0;
                    file.SetLength(0);
                    StreamWriter writer = new StreamWriter(file);
                    writer.Write(JsonConvert.SerializeObject(data, Formatting.Indented));
                    writer.Flush();
                    return result;
                }
            }
        }

        static Dictionary<string, string> DefaultTitleData()
        {
            using (Stream stream = typeof(ServiceStore).Assembly.GetManifestResourceStream("PlayFab.TitleData.json"))
            {
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(new StreamReader(stream).ReadToEnd());
            }
        }
    }
}
