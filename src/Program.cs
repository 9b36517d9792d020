/*
 * Runs the game. If Run throws, it writes a plain-text error log with a version line and the
 * exception to a folder under the user's application-data directory, creating the folder first if
 * needed.
 */
using System;
using System.IO;

namespace LSystemSpace
{
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (LSystemGame game = new LSystemGame())
            {
                try
                {
                    game.Run();
                }
                catch (Exception f)
                {
                    string logDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Star-Twine");
                    if (!Directory.Exists(logDir)) Directory.CreateDirectory(logDir);
                    // StreamWriter with a path overwrites any earlier log, so only the latest
                    // crash is kept.
                    StreamWriter errorLog = new StreamWriter(Path.Combine(logDir, "ErrorLog.txt"));
                    errorLog.WriteLine("Star-Twine version 1.0\n");
                    errorLog.WriteLine(f);
                    errorLog.Close();
                }
            }
        }
    }
}
