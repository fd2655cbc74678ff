/*
 * Xamarin.Forms markup extension that points the shared translation base at this library's
 * embedded resource set and assembly, and flags its texts as overridable.
 */
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.StandardControls.Localization
{
    public class StdTranslate : TranslateExtensionBase, IMarkupExtension
    {
        public override string ResourceId { get { return "MELTAZA.LANLEBEX.StandardControls.Localization.Resx.StandardControls"; } }

        public override System.Reflection.Assembly Assembly
        {
            get
            {
                return typeof(StdTranslate).GetTypeInfo().Assembly;
            }
        }

        public override string DebugName { get { return "LANLEBEX"; } }

        public override bool OverridableTranslation { get { return true; } }

        /// <summary>
        /// Passes itself, so the base resolves the id against this class's ResourceId and Assembly.
        /// </summary>
        public string Translate(string textItemId)
        {
            return Translate(textItemId, this);
        }
    }
}
