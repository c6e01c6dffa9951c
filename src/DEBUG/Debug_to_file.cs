/*
 * Appends log lines to a file, optionally prefixed with the current time and, with daily set, to a
 * dated file per day; remove_old_debug_files deletes such dated files by last write time, and Exit
 * writes a final line and then silences every later Add_text.
 */
using System;
using System.IO;

namespace DEBUG {
    /// <summary>
    /// Writes the program's log: one time-stamped line for each Add_text, in a file of its own for each day
    /// (debug.txt becomes debug_2009-01-01.txt) beside the program.
    /// </summary>
    public class Debug_to_file {
        private string Filename;
        private int level;
        private bool daily;
        private bool timestamp;

        public Debug_to_file(object p, string file, int Level, bool Daily, bool Timestamp) {
            Filename = file;
            level = Level;
            daily = Daily;
            timestamp = Timestamp;
        }

        private string CurrentFile() {
            if (!daily) return Filename;
            // The date goes before the extension, so log.txt becomes log_yyyy-MM-dd.txt in the
            // same directory; it is recomputed on every write, so lines go to a new file after
            // midnight.
            return Path.Combine(Path.GetDirectoryName(Filename), Path.GetFileNameWithoutExtension(Filename) + "_" + DateTime.Now.ToString("yyyy-MM-dd") + Path.GetExtension(Filename));
        }

        public void Add_text(string text) {
            if (level <= 0) return;
            if (timestamp) text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text;
            // The lock keeps appends on one instance from interleaving, and a failed write is
            // swallowed rather than thrown to the caller.
            lock (this) {
                try {
                    File.AppendAllText(CurrentFile(), text + Environment.NewLine);
                } catch (Exception) {
                }
            }
        }

        /// <summary>Removes the log files that are older than days days.</summary>
        public void remove_old_debug_files(int days) {
            string dir = Path.GetDirectoryName(Filename);
            string pattern = Path.GetFileNameWithoutExtension(Filename) + "_*" + Path.GetExtension(Filename);
            try {
                foreach (string file in Directory.GetFiles(dir, pattern)) {
                    // With days 2, a file last written 2.5 days ago is deleted and one written 1.5
                    // days ago is kept.
                    if ((DateTime.Now - File.GetLastWriteTime(file)).TotalDays > days) {
                        File.Delete(file);
                    }
                }
            } catch (Exception ex) {
                Add_text("ERROR: Debug: " + ex.Message);
            }
        }

        public void Exit() {
            Add_text("INFO: Exit");
            // With level 0, Add_text returns at its first check.
            level = 0;
        }
    }
}
