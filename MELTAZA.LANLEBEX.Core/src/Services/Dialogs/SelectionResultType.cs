namespace MELTAZA.LANLEBEX.Core.Services.Dialogs
{
    /// <summary>
    /// This tells you the result from the dialog that was shown.
    /// the user can either Cancel this dialog or an OK result was selected.
    /// </summary>
    public enum SelectionResultType
    {
        /// <summary>
        /// Ok is first, so a default-initialized SelectionResultType reads as Ok, not Cancel.
        /// </summary>
        Ok,
        Cancel,
        Canceled = Cancel
    }
}
