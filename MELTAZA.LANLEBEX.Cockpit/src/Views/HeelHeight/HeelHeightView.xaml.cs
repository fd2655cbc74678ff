/*
 * Builds the heel height view, inserting the translated action name into the step-two info text
 * template.
 */
using MELTAZA.LANLEBEX.Cockpit.Localization;

namespace MELTAZA.LANLEBEX.Cockpit.Views.HeelHeight
{
    public partial class HeelHeightView
    {
        public HeelHeightView()
        {
            InitializeComponent();
            this.labelInfoText2.Text = string.Format(AppTranslate.Translate("heel_height_infotext_step2"), AppTranslate.Translate("action_set_heel_height"));
        }
    }
}
