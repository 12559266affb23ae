namespace MyDownloader.Extension.SpeedLimit
{
    /// <summary>
    /// Reads and writes the speed limit on the application's default Settings.
    /// </summary>
    internal class SpeedLimitParametersSettingsProxy : ISpeedLimitParameters
    {
        public bool Enabled
        {
            get { return global::MyDownloader.App.Settings.Default.EnabledLimit; }
            set { global::MyDownloader.App.Settings.Default.EnabledLimit = value; }
        }

        public double MaxRate
        {
            get { return global::MyDownloader.App.Settings.Default.MaxRateLimit; }
            set { global::MyDownloader.App.Settings.Default.MaxRateLimit = value; }
        }
    }
}
