using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// A row of dots, one a step, the current step's dot in blue.
    /// </summary>
    public class OBPaginationControl : StackLayout
    {
        private int stepCount;

        public OBPaginationControl()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.Center;
            Spacing = 8;
        }

        public void StepCountSet(int stepCount)
        {
            this.stepCount = stepCount;
            StateMachine();
        }

        /// <summary>
        /// Draws the dots again; without a parent to ask, no step is current.
        /// </summary>
        public virtual void StateMachine()
        {
            DrawSteps(stepCount, 0);
        }

        protected void DrawSteps(int count, int currentStep)
        {
            Children.Clear();
            for (int i = 1; i <= count; i++)
            {
                Children.Add(new BoxView
                {
                    WidthRequest = 8,
                    HeightRequest = 8,
                    CornerRadius = 4,
                    Color = i == currentStep ? OBCorporateStandards.OboBlue : OBCorporateStandards.OboGreyBrown20
                });
            }
        }
    }

    /// <summary>
    /// Pagination that shows only the steps its parent counts as paginated.
    /// </summary>
    public class OBPaginationControlHideable : OBPaginationControl
    {
        public IOBPaginationControlHideable ParentCtrlEx { get; set; }

        public override void StateMachine()
        {
            DrawSteps(ParentCtrlEx.PaginatedSteps, ParentCtrlEx.PaginatedStep);
        }
    }
}
