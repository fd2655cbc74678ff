namespace Evvodor.Lanlebex.Commanding.LogData.SessionHandling
{
    /// <summary>
    /// Status of the session represented by the session handler
    /// </summary>
    public enum SessionState
    {
        /// <summary>
        /// States a session handler moves through, from New to one of the end states.
        /// </summary>
        New,
        Running,
        Completed,
        Finished,
        Closed,
        Cancelled,
        Failed,
    }
}
