namespace Gartevia
{
    /// <summary>
    /// How a request the client waited on went (LDAccountDetailsResponse.Stat).
    /// </summary>
    public enum LDNotificationStat
    {
        OK,
        Error,
    }
}
