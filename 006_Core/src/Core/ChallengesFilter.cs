namespace Core
{
    /// <summary>
    /// Which game challenges a challenge list shows: all pending ones, completed ones, or the
    /// pending ones this user sent or received.
    /// </summary>
    public enum ChallengesFilter
    {
        PENDING,
        COMPLETED,
        PENDING_SENT,
        PENDING_RECEIVED
    }
}
