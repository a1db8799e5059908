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
            ComboBoxItem item = comboBox.SelectedItem as ComboBoxItem;
            if (item == null)
                item = new ComboBoxItem("", "");
            return item;
        }

        public static void RemoveItem(ComboBox comboBox, string value)
        {
            for (int k = comboBox.Items.Count - 1; k >= 0; k--)
            {
                ComboBoxItem item = comboBox.Items[k] as ComboBoxItem;
                if (item != null && item.Value == value)
                    comboBox.Items.RemoveAt(k);
            }
        }
    }
}
