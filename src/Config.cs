/*
 * Reads a JSON settings file from the streaming assets folder and keeps the parsed settings as one
 * shared object, alongside fixed paths under that folder. The file is read once, when the class is
 * first used. WriteConfig saves a new settings object to the same file and makes it current, so
 * later GetConfig calls return it.
 */
using System.IO;
using UnityEngine;

public static class Config
{

    public static string IMPORT_PATH = Path.Combine(Application.streamingAssetsPath, "Import");
    public static string FULL_HELP_PDF = Path.Combine(Application.streamingAssetsPath, @"Help/Weiterentwicklungshandbuch.pdf");
    public static string OWN_ELEMENTS_PDF = Path.Combine(Application.streamingAssetsPath, @"Help/Bahnkomponentenentwicklung.pdf");
    public static string EXAMPLE_RUN = Path.Combine(Application.streamingAssetsPath, @"Help/example.txt");
    public static string CONFIG_FILE = Path.Combine(Application.streamingAssetsPath, @"config.json");
    public static string LIBRARY_FILE = Path.Combine(Application.streamingAssetsPath, @"library.json");
    public static string Export_PATH = Path.Combine(Application.streamingAssetsPath, @"Export");
    private static ConfigClass configClass;

    [System.Serializable]
    public class ConfigClass
    {
        public float standardBoost;
        public float standardBufferSize;
        public bool startHelp;
        public bool allowMoveObjects;
        public bool allowRotateObjects;
        public bool animationCameraOn;
        public bool showBuffer;
        public bool logErrors;
        public Color colorNormal;
        public Color colorSpeedChanger;
    }
    /// <summary>
    /// A static constructor runs before the first use of any member, so a missing or unreadable
    /// file fails that first use with a TypeInitializationException.
    /// </summary>
    static Config()
    {
        string jsonConfigString = File.ReadAllText(CONFIG_FILE);
        configClass = JsonUtility.FromJson<ConfigClass>(jsonConfigString);
    }

    public static void WriteConfig(ConfigClass cc)
    {
        string json = JsonUtility.ToJson(cc);
        File.WriteAllText(CONFIG_FILE, json);
        // The settings are replaced only after the write succeeds, so a failed write keeps the
        // previous settings.
        configClass = cc;
    }

    public static ConfigClass GetConfig()
    {
        // This returns the shared instance itself, so changing its fields affects every reader but
        // is not saved until WriteConfig is called.
        return configClass;
    }

}
