/*
 * Persists two lists of level seeds, saved and recently played, as XML in a Star-Twine folder
 * under the user's application data directory. Load is the only method that assigns instance, so
 * it must be called before Instance is used. Any read or parse failure, including a missing file,
 * yields empty lists. Save writes the current instance and reports failure through its return
 * value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.IO;
using System.Xml.Serialization;

namespace LSystemSpace
{
    [XmlRootAttribute]
    public class SavedLevels
    {
        static SavedLevels instance;
        public static SavedLevels Instance { get { return instance; } }

        /// <summary>
        /// Public lists are serialised as XML elements, so their names form part of the file
        /// format.
        /// </summary>
        public List<int> Saved = new List<int>();
        public List<int> RecentlyPlayed = new List<int>();

        private SavedLevels() { }

        public static SavedLevels Load()
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(SavedLevels));
                using (TextReader tr = new StreamReader(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.Combine("Star-Twine", "SavedLevels.xml"))))
                {
                    instance = (SavedLevels)xs.Deserialize(tr);
                }
            }
            catch (Exception ex)
            {
                instance = new SavedLevels();
            }

            return instance;
        }

        public static bool Save()
        {
            try
            {
                string directoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Star-Twine");
                if (!Directory.Exists(directoryPath)) {
                    // The folder is created only if it is missing, because the StreamWriter below
                    // does not create directories.
                    Directory.CreateDirectory(directoryPath);
                }

                XmlSerializer xs = new XmlSerializer(typeof(SavedLevels));
                TextWriter tw = new StreamWriter(Path.Combine(directoryPath, "SavedLevels.xml"));
                xs.Serialize(tw, instance);
                tw.Close();
                return true;
            }
            catch (Exception ex) { return false; }
        }

        /// <summary>
        /// Saving moves the seed to the front without duplicating it: Saved [5,9,3] with
        /// SaveLevel(9) becomes [9,5,3]. The whole file is rewritten each time and the outcome is
        /// shown as a popup.
        /// </summary>
        public void SaveLevel(int seed) {
            if (Saved.Contains(seed)) {
                Saved.Remove(seed);
            }

            Saved.Insert(0, seed);
            if (Save())
                PopupNotification.instance.ShowNotification("Success", "The level has been saved.", false);
            else
                PopupNotification.instance.ShowNotification("Error", "The level could not be saved.", false);
        }
    }
}
