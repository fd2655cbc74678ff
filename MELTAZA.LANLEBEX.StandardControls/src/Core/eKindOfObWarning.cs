namespace Core
{
    /// <summary>
    /// The safety sign an info bar message stands under.
    /// </summary>
    public enum eKindOfObWarning
    {
        Notice,
        Caution,
        Warning,
        Danger
    }
}
