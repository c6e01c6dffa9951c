/*
 * A user control that wraps one TextBox for whole numbers within Min..Max. Focusing the box saves
 * its text and clears it. KeyPress lets through only digits, a leading '-' when negative_value is
 * set, Backspace, Escape to restore and Return to commit. On leaving, empty or out-of-range text
 * falls back to the saved value. NewValueSet fires only when the committed text differs from the
 * saved one, while textChange fires on every text change.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace VelraNix {
    public partial class TextBoxNr : UserControl {
        public delegate void ValueChanged(object sender);
        public event ValueChanged NewValueSet;
        string old_value = "";
        int maxvalue = 999999;
        bool negative = false;
        int minvalue = 0;

		public delegate void textChanged(object sender);
		public event TextBoxNr.textChanged textChange;

        public TextBoxNr() {
            InitializeComponent();
        }

        public override string Text {
            get { return textBox1.Text; }
            set { textBox1.Text = value; }
        }

        public bool negative_value {
            get { return negative; }
            set { negative = value; }
        }

        public bool Readonly {
            get { return textBox1.ReadOnly; }
            set { textBox1.ReadOnly = value; }
        }

        public int Max {
            get { return maxvalue; }
            set { maxvalue = value; }
        }

        public int Min {
            get { return minvalue; }
            set { minvalue = value; }
        }

        /// <summary>
        /// Typing starts in an empty box; if nothing is typed, Leave restores old_value and raises
        /// no event.
        /// </summary>
        private void textBox1_Enter(object sender, EventArgs e) {
            if (!Readonly) {
                old_value = textBox1.Text;
                textBox1.Text = "";
            }
        }

        private void textBox1_Leave(object sender, EventArgs e) {
            if (!Readonly && !Check_Min_Max_OK(textBox1.Text)) {
                // Left empty, or outside Min..Max: the old number stays
                textBox1.Text = old_value;
            }
            if (old_value != textBox1.Text) {
                old_value = textBox1.Text;
                if (NewValueSet != null) {
                    NewValueSet(this);
                }
            }
        }

        private void textBox1_KeyPress(object sender, KeyPressEventArgs e) {
            int startPos = textBox1.SelectionStart;

            if (e.KeyChar >= '0' && e.KeyChar <= '9') {
                // A digit at or before an existing '-' is refused so the sign stays first.
                if (textBox1.Text.Contains("-")) {
                    int pos = textBox1.Text.IndexOf("-");
                    if (startPos <= pos) {
                        e.Handled = true;
                        return;
                    }
                }
                // The text as it would look after the key replaces the selection: "125" with "2"
                // selected and '7' typed gives "175".
                string New_st = textBox1.Text.Substring(0, startPos) + e.KeyChar + textBox1.Text.Substring(startPos + textBox1.SelectionLength);
                if (!Check_Min_Max_OK(New_st, true)) {
                    e.Handled = true;
                    return;
                }
            } else if (e.KeyChar == '-' && startPos == 0 && negative) {
                string New_st = textBox1.Text.Substring(0, startPos) + e.KeyChar + textBox1.Text.Substring(startPos + textBox1.SelectionLength);
                if (!Check_Min_Max_OK(New_st, true)) {
                    e.Handled = true;
                    return;
                }
            } else if (e.KeyChar == (char)Keys.Escape) {
                if (!textBox1.ReadOnly) {
                    textBox1.Text = old_value;
                }
                e.Handled = true;
            } else if (e.KeyChar == (char)Keys.Back) {
                // Do nothing
            } else if (e.KeyChar == '\r') {
                // Commits without losing focus and updates old_value, so the real Leave later
                // finds no change and does not raise NewValueSet a second time.
                textBox1_Leave(this, null);
                e.Handled = true;
            } else e.Handled = true;
        }

        // A partial value (typing) may still grow into Min..Max: away from zero only
        private bool Check_Min_Max_OK(string st, bool partial = false) {
            if (st == "-")
                return partial;
            int v = 0;
            try {
                // Empty or non-numeric text throws FormatException and a value beyond int range
                // throws OverflowException; both give false.
                v = Convert.ToInt32(st);
            } catch (Exception) {
                return false;
            }

            // With Min 10 and Max 50, a partial "3" passes because it can still become 30, but on
            // Leave it fails; "56" fails at once. With Max -10, a partial "-1" passes because it
            // can become -15.
            if (v > Max && !(partial && v < 0)) {
                return false;
            }
            if (v < Min && !(partial && v >= 0)) {
                return false;
            }
            return true;
        }

        private void textBox1_TextChanged(object sender, EventArgs e) {
            if (textChange != null) {
                textChange(this);
            }
        }
    }
}
