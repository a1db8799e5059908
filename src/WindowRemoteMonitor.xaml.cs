namespace SSDWidget
{
    // The server that each refresh uploads to (MainWindow.TransferFileToServer) while Connect is on.
    public partial class WindowRemoteMonitor : DrivePage
    {
        // Apply reads the controls back only once SetControlItem has filled them.
        private bool isControlFilled;

        public WindowRemoteMonitor()
        {
            InitializeComponent();
        }

        public void SetControlItem()
        {
            textBox_IP.Text = SettingLog.IP;
            textBox_Port.Text = SettingLog.Port.ToString();
            textBox_UserName.Text = SettingLog.UserName;
            passwordBox_Password.Password = SettingLog.Password;
            textBox_Platform.Text = SettingLog.Platform;
            textBox_Group.Text = SettingLog.Group;
            checkBox_Connect.IsChecked = SettingLog.isConnect;
            isControlFilled = true;
        }

        // A port that is not a number keeps the old one.
        public void Apply()
        {
            if (!isControlFilled)
                return;
            int port;
            SettingLog.IP = textBox_IP.Text.Trim();
            if (int.TryParse(textBox_Port.Text.Trim(), out port))
                SettingLog.Port = port;
            SettingLog.UserName = textBox_UserName.Text;
            SettingLog.Password = passwordBox_Password.Password;
            SettingLog.Platform = textBox_Platform.Text;
            SettingLog.Group = textBox_Group.Text;
            SettingLog.isConnect = checkBox_Connect.IsChecked == true;
        }
    }
}
