/*
 * Tests the log writer in a temporary folder and the number field through its private key, enter
 * and leave handlers, without the database.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Fcalc.Tests {
    /// <summary>The log (J10) and the number field (J11).</summary>
    public class PartsTests {
        [Fact]
        public void LogWritesTimeStampedLinesAndRemovesOldFiles() {
            string dir = Path.Combine(Path.GetTempPath(), "fcalc-log-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try {
                string old = Path.Combine(dir, "debug_2000-01-01.txt");
                string recent = Path.Combine(dir, "debug_2000-01-02.txt");
                string other = Path.Combine(dir, "other.txt");
                foreach (string file in new[] { old, recent, other }) {
                    File.WriteAllText(file, "x");
                    // Every file is made five days old, then recent is set back to one day.
                    // Removing files older than two days should take only old, and other.txt must
                    // stay despite its age.
                    File.SetLastWriteTime(file, DateTime.Now.AddDays(-5));
                }
                File.SetLastWriteTime(recent, DateTime.Now.AddDays(-1));

                // Lines go to a file whose name has today's date inserted before the extension, as
                // the read below expects.
                DEBUG.Debug_to_file debug = new DEBUG.Debug_to_file(null, Path.Combine(dir, "debug.txt"), 1, true, true);
                debug.remove_old_debug_files(2);
                debug.Add_text("INFO: one");
                // Exit writes a closing "INFO: Exit" line, and text added after it is not written,
                // so the file has two lines.
                debug.Exit();
                debug.Add_text("INFO: after exit");

                Assert.False(File.Exists(old));
                Assert.True(File.Exists(recent));
                Assert.True(File.Exists(other));
                string[] lines = File.ReadAllLines(Path.Combine(dir, "debug_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt"));
                Assert.Equal(2, lines.Length);
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d INFO: one$", lines[0]);
                Assert.EndsWith("INFO: Exit", lines[1]);
            } finally {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// True means the handler swallowed the key instead of letting it into the text.
        /// </summary>
        static bool Press(VelraNix.TextBoxNr box, char key) {
            KeyPressEventArgs e = new KeyPressEventArgs(key);
            Db.Call(box, "textBox1_KeyPress", box.textBox1, e);
            return e.Handled;
        }

        [Fact]
        public void NumberFieldTakesDigitsWithinMinMaxOnly() {
            using (VelraNix.TextBoxNr box = new VelraNix.TextBoxNr()) {
                box.Min = 0;
                box.Max = 100;
                box.negative_value = false;
                object set = null;
                box.NewValueSet += delegate (object sender) { set = sender; };
                box.Text = "50";
                Db.Call(box, "textBox1_Enter", box.textBox1, EventArgs.Empty);
                Assert.Equal("", box.Text);

                box.Text = "10";
                box.textBox1.SelectionStart = 2;
                // With "10" and the cursor at the end, '0' makes 100 within Max and passes, while
                // '1' would make 101 and is refused.
                Assert.False(Press(box, '0'));
                Assert.True(Press(box, '1'));
                Assert.True(Press(box, 'a'));
                box.textBox1.SelectionStart = 0;
                Assert.True(Press(box, '-'));
                box.negative_value = true;
                box.Min = -50;
                Assert.False(Press(box, '-'));

                // Escape (27) restores 50, the value held when the field was entered and cleared.
                Assert.True(Press(box, (char)27));
                Assert.Equal("50", box.Text);

                box.Text = "42";
                Assert.True(Press(box, '\r'));
                Assert.Same(box, set);

                // left without typing, or below Min: the old number stays; a first digit below Min may grow into it
                set = null;
                box.Min = 10;
                Db.Call(box, "textBox1_Enter", box.textBox1, EventArgs.Empty);
                Db.Call(box, "textBox1_Leave", box.textBox1, EventArgs.Empty);
                Assert.Equal("42", box.Text);
                Assert.Null(set);
                Db.Call(box, "textBox1_Enter", box.textBox1, EventArgs.Empty);
                Assert.False(Press(box, '2'));
                box.Text = "2";
                Assert.True(Press(box, '\r'));
                // The restored value is 42, the last accepted number, not the 50 held before it.
                Assert.Equal("42", box.Text);
                Assert.Null(set);
            }
        }
    }
}
