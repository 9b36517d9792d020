/*
 * Holds user settings as public fields, serialised to and from an XML file in an application-data
 * subfolder through one static instance. Load must run before Instance is used. It sets the
 * instance to either the deserialised file or the defaults, and records whether a file was read.
 * Save writes that instance back.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using System.Xml.Serialization;
using NetCommon;

namespace LSystemSpace
{
    [XmlRoot]
    public class Settings
    {
        public enum MultiplayerProtocol { Internet, LAN};

        private static Settings instance;
        public static Settings Instance { get { return instance; } }

        /// <summary>
        /// Excluded from the XML, so it reflects only whether this run's Load read a file.
        /// </summary>
        [XmlIgnore] public bool foundSettings = false;

        public bool FULL_SCREEN = true;
        public int SCREEN_WIDTH = 1280;
        public int SCREEN_HEIGHT = 720;
        public bool V_SYNC = false;
        public bool REFRACTION_ENABLED = true;
        public bool SOFT_PARTICLES_ENABLED = true;
        public bool POST_PROCESS_ENABLED = true;
        public bool FREE_CAMERA = false;
        public float MOUSE_SENSITIVITY = 1f;
        public float GAMMA_CORRECTION = 1f;
        public float SOUND_VOLUME = 1f;
        public float MUSIC_VOLUME = 1f;
        public bool RANDOM_LEVEL = true;
        public bool COLOUR_BLIND_MODE = false;
        public string MULTIPLAYER_NICKNAME = "";
        /// <summary>
        /// Has no initializer, so it holds the enum's zero value unless the file supplies one.
        /// </summary>
        public HeuristicAIplayer.Difficulty DIFFICULTY;
        public MultiplayerProtocol MULTIPLAYER_PROTOCOL = MultiplayerProtocol.Internet;
        public MultiplayerLevel MULTIPLAYER_LEVEL;

        private Settings()
        {
        }

        public static Settings Load()
        {
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(Settings));
                using (TextReader textReader = new StreamReader(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine("Star-Twine", "Settings.xml"))))
                {
                    instance = (Settings)xmlSerializer.Deserialize(textReader);
                }
                instance.foundSettings = true;
            }
            catch (Exception)
            {
                // Any failure, such as a missing file or unreadable XML, falls back to the
                // defaults and leaves foundSettings false.
                instance = new Settings();
            }
            return instance;
        }

        public static void Save()
        {
            try
            {
                string settingsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Star-Twine");
                // The folder is created on save, since Load may not have found one.
                if (!Directory.Exists(settingsDir)) Directory.CreateDirectory(settingsDir);

                XmlSerializer xmlSerializer = new XmlSerializer(typeof(Settings));
                TextWriter textWriter = new StreamWriter(Path.Combine(settingsDir, "Settings.xml"));
                xmlSerializer.Serialize(textWriter, instance);
                textWriter.Close();
            }
            catch (Exception) { }
        }
    }
}
