using System.Linq;
using System.Windows.Controls;

namespace SSDWidget
{
    // A combo box entry that carries the drive index as its value and shows its text.
    public class ComboBoxItem
    {
        private string text;

        public ComboBoxItem(string value, string text)
        {
            Value = value;
            this.text = text;
        }

        public string Value { get; private set; }

        public override string ToString()
        {
            return text;
        }
    }

    public static class ComboUtil
    {
        // The selected entry, or one whose Value is "" when nothing is selected.
        public static ComboBoxItem GetItem(ComboBox comboBox)
        {
            return comboBox.SelectedItem as ComboBoxItem ?? new ComboBoxItem("", "");
        }

        public static void RemoveItem(ComboBox comboBox, string value)
        {
            foreach (ComboBoxItem item in comboBox.Items.OfType<ComboBoxItem>().Where(x => x.Value == value).ToList())
                comboBox.Items.Remove(item);
        }
    }
}
