using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace TalnoNo
{
    /// <summary>
    /// Reads and writes the options, the profile and the saved campaigns in the user's data
    /// folder, and finds mod folders.
    /// </summary>
    public static class StorageManager
    {
        /// <summary>
        /// The manifest file in each mod folder.
        /// </summary>
        public const string MODFILE = "manifest.txt";

        /// <summary>
        /// Added to a campaign's save name for its autosave.
        /// </summary>
        public const string AUTOSAVEPREFIX = "_autosave";

        const string MODFOLDER = "mods";
        const string OPTIONSFILE = "options.xml";
        const string PROFILEFILE = "profile.xml";
        const string SAVEEXTENSION = ".sav";

        /// <summary>
        /// The folder that holds the options, the profile and the saves.
        /// </summary>
        public static string SaveFolder
        {
            get
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalnoNo");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static string GetModFullPath(string modName)
        {
            return Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), MODFOLDER), modName);
        }

        /// <summary>
        /// The saved options, or the defaults when none are saved or they cannot be read.
        /// </summary>
        public static OptionsData LoadOptions()
        {
            OptionsData options = LoadXml<OptionsData>(OPTIONSFILE);
            return options ?? new OptionsData();
        }

        public static bool SaveOptions(OptionsData options)
        {
            return SaveXml(options, OPTIONSFILE);
        }

        /// <summary>
        /// The saved profile, or a new one named after the user, its stats sized.
        /// </summary>
        public static ProfileData LoadProfile()
        {
            ProfileData profile = LoadXml<ProfileData>(PROFILEFILE) ?? new ProfileData();
            if (profile.comicsUnlocked == null)
                profile.comicsUnlocked = new string[16];
            if (profile.stat_kills == null)
                profile.stat_kills = new int[Enum.GetValues(typeof(MercTypes)).Length];
            if (profile.stat_medals == null)
                profile.stat_medals = new int[Enum.GetValues(typeof(Medal)).Length];
            if (string.IsNullOrEmpty(profile.name))
                profile.name = Environment.UserName;
            return profile;
        }

        public static bool SaveProfile(ProfileData profile)
        {
            return SaveXml(profile, PROFILEFILE);
        }

        public static bool DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
                return !File.Exists(path);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A save name not yet taken: the profile's name (or "campaign") and a number.
        /// </summary>
        public static string GetAvailableSaveName(string profileName)
        {
            string stem = String.IsNullOrEmpty(profileName) ? "campaign" : profileName;
            foreach (char c in Path.GetInvalidFileNameChars())
                stem = stem.Replace(c, '_');
            for (int i = 1; ; i++)
            {
                string name = stem + i;
                if (!File.Exists(CampaignPath(name)) && !File.Exists(CampaignPath(name + AUTOSAVEPREFIX)))
                    return name;
            }
        }

        static string CampaignPath(string name)
        {
            return Path.Combine(SaveFolder, name + SAVEEXTENSION);
        }

        /// <summary>
        /// Writes the campaign with BinaryFormatter (it holds an int[,]); false on failure.
        /// </summary>
        public static bool SaveCampaignData(CampaignData data, string name)
        {
            try
            {
                using (FileStream stream = File.Create(CampaignPath(name)))
                {
                    new BinaryFormatter().Serialize(stream, data);
                }
                return true;
            }
            catch (Exception e)
            {
                if (Assets.screenManager != null && Assets.screenManager.console != null)
                    Assets.screenManager.console.AddMessage("Save failed: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// The saved campaign of that name, or null.
        /// </summary>
        public static CampaignData LoadCampaignData(string name)
        {
            try
            {
                using (FileStream stream = File.OpenRead(CampaignPath(name)))
                {
                    return (CampaignData)new BinaryFormatter().Deserialize(stream);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The name of the most recently written save (an autosave included), or null.
        /// </summary>
        public static string GetLatestSaveName()
        {
            string latest = null;
            DateTime latestTime = DateTime.MinValue;
            foreach (string file in Directory.GetFiles(SaveFolder, "*" + SAVEEXTENSION))
            {
                DateTime time = File.GetLastWriteTimeUtc(file);
                if (latest == null || time > latestTime)
                {
                    latest = Path.GetFileNameWithoutExtension(file);
                    latestTime = time;
                }
            }
            return latest;
        }

        public static bool DeleteCampaign(string name)
        {
            return DeleteFile(CampaignPath(name));
        }

        static T LoadXml<T>(string fileName) where T : class
        {
            string path = Path.Combine(SaveFolder, fileName);
            if (!File.Exists(path))
                return null;
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
            catch
            {
                return null;
            }
        }

        static bool SaveXml<T>(T data, string fileName)
        {
            try
            {
                using (FileStream stream = File.Create(Path.Combine(SaveFolder, fileName)))
                {
                    new XmlSerializer(typeof(T)).Serialize(stream, data);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
