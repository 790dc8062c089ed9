namespace App.Droid {
    public partial class NotificationState
    {
        // The least time between two alerting notifications (sound, vibration, screen wake), in
        // seconds, as BuzzFrequency holds it; "All" alerts for every one.
        public const int BuzzFrequencyAll = 0;
        public const int BuzzFrequencyOneMinute = 60;
        public const int BuzzFrequencyThreeMinutes = 3 * 60;
        public const int BuzzFrequencyFifteenMinutes = 15 * 60;
        public const int BuzzFrequencyOneHour = 60 * 60;
        public const int BuzzFrequencyOneDay = 24 * 60 * 60;
    }
}
