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
        ClosedInternal,
        /// <summary>
        /// Reported when a shown dialog is closed from code (CloseDialog) instead of by the user.
        /// </summary>
        Null,
        Aborted,
        Confirmed,
        Continue,
        NoAction,
        PositiveAction,

        /// <summary>
        /// Other names for the same answers: the back button's Cancel is Canceled, and every
        /// spelling of the affirmative answer (Ok, OK, Accepted) is Yes, the value the Yes button
        /// of a dialog reports.
        /// </summary>
        Cancel = Canceled,
        Ok = Yes,
        OK = Yes,
        Accepted = Yes
    }
}
