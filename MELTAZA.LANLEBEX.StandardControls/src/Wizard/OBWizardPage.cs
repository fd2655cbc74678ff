namespace MELTAZA.LANLEBEX.StandardControls.Wizard
{
    // Page shown to the user in Wizard or in stand-alone instance
    // for showing immediate information (not using Wizard)
    public class OBWizardPage : Xamarin.Forms.ContentView
    {
        public OBWizardPage()
        {
        }

        /// <summary>
        /// Set by OBWizard when pages are assigned. The members below that use it need a page that
        /// belongs to a wizard.
        /// </summary>
        public IOBWizard Wizard { get; set; }

        public virtual bool NextButtonShow { get { return true; } }
        public virtual bool NextButtonEnabled { get { return NextButtonShow; } }
        public void NextButtonEnable( bool enabled )
        {
            this.Wizard.BtnNext.IsEnabled = enabled;
        }
        public virtual string NextButtonText { get { return "Next"; } }
        public virtual bool NextButtonTapped { get { return true; } }
        public virtual bool NextButtonFillHorizontally { get { return false; } }

        /// <summary>
        /// A negative value means no automatic skip. It only applies when NextButtonShow is false.
        /// </summary>
        public virtual int SkipToNextPageAfterSeconds { get { return -1; } }

        // From OBWizard, when a signal was scheduled via "OBWizard.SignalMeAfterSeconds" is triggered
        public virtual void OnWizardPageTimeElapsed( int nCustomID )
        {
        }

        // OnWizardPageOpened/OnWizardPageClosed: Relative to the wizard control (wizard step)
        public virtual void OnWizardPageOpened()
        {
            // Every page opening resets the shared Next button to this page's default enabled
            // state.
            this.Wizard.BtnNext.IsEnabled = NextButtonEnabled;
        }
        public virtual void OnWizardPageClosed()
        {
        }
        /// <summary>
        /// When false, the page is not counted in PaginatedSteps and the indicator is replaced by
        /// blank space.
        /// </summary>
        public virtual bool ShowAsPaginationStep { get { return true; } }
    }
}
