namespace MELTAZA.LANLEBEX.Core.Services.Dialogs
{
    /// <summary>
    /// The result of a dialog after it has closed.
    /// </summary>
    public enum DialogResult
    {
        /// <summary>
        /// Declared first, so Canceled is the value a default-initialized DialogResult holds.
        /// </summary>
        Canceled,
        Yes,
        No,
        ClosedInternal
    }
}
