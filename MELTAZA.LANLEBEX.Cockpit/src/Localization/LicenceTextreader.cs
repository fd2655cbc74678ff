using System.Reflection;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Localization
{
    /// <summary>
    /// Textreader for open source licences
    /// </summary>
    internal class LicenceTextreader : AppTranslationBase, IMarkupExtension
    {
        /// <summary>
        /// Name of the resource file with the licence texts
        /// </summary>
        public override string ResourceId => "MELTAZA.LANLEBEX.Cockpit.Localization.Resx.Licences";

        /// <summary>
        /// Resources are looked up in the assembly that holds this class, together with ResourceId.
        /// </summary>
        public override Assembly Assembly => typeof(LicenceTextreader).GetTypeInfo().Assembly;

        /// <summary>
        /// Creates a fresh AppTranslate on every call and hands it to the base Translate.
        /// </summary>
        public static string Translate(string textItemId)
        {
            var appTranslate = new AppTranslate();
            return Translate(textItemId, appTranslate);
        }
    }
}
