/*
 * Pairs display text with any value; ToString returns Text, so list controls such as a ComboBox
 * show Text.
 */
namespace System {
    public class ComboBoxItem {
        public string Text {
            get;
            set;
        }
        public object Value {
            get;
            set;
        }
        public ComboBoxItem(string Text, object Value) {
            this.Text = Text;
            this.Value = Value;
        }
        public override string ToString() {
            return Text;
        }
    }
}
