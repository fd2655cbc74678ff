namespace MELTAZA.LANLEBEX.Cockpit.Views.HistoricalActivityData
{
    /// <summary>
    /// Historical Data Page view
    /// </summary>
    public partial class HistoricalActivityDataPageView 
    {
        /// <summary>
        /// The binding context comes from the owning page and is not set in this constructor.
        /// </summary>
        public HistoricalActivityDataPageView()
        {
            InitializeComponent();
        }
    }
}
