namespace Core.Messaging
{
    /// <summary>
    /// This enum describes the different states of the message consumer, allowing the client to
    /// better react to and explain what is going on in the consumer, like updating the title bar for example.
    /// </summary>
    enum ConsumerState
    {
        /// <summary>
        /// Consumin is disabled due to a previously detected conflicted state. Clients should request
        /// a reset of the consume in response to this, once the user confirms the reset.
        /// Some authentication related code is capable of resetting the conflict bit, notably CheckAuthState
        /// and UpdateAccessToken methods
        /// </summary>
        Conflicted, 

        /// <summary>
        /// The consumer is actively removing all local data and is about to re-download from the server
        /// </summary>
        Resetting,

        /// <summary>
        /// We are currently downloading and syncing the complete contact list with the server. This is usually
        /// one of the first steps in the consumption process.
        /// </summary>
        FetchingContactList,

        /// <summary>
        /// We are currently downloading and syncing the complete feed list with the server. This is usually
        /// one of the first steps in the consumption process.
        /// </summary>
        FetchingFeedList,

        /// <summary>
        /// We are currently downloading and syncing the complete list of all objects that have changed since
        /// our last update. This is a generally repeatable step, as long as survey.moreAvailable is not false.
        /// </summary>
        FetchingPageList,

        /// <summary>
        /// Has no description of its own. Conflicted comes first, so it is value 0 and what an
        /// unassigned ConsumerState reads as.
        /// </summary>
        Consuming
    }
}
