/*
 * Points the shared resx lookup at the Cockpit resources embedded in this assembly and adds a
 * static shortcut that translates one id per call.
 */
using MELTAZA.LANLEBEX.Cockpit.Localization;
using System.Reflection;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.Cockpit.Localization
{
    public class AppTranslate : AppTranslationBase, IMarkupExtension
    {
        public override string ResourceId
        {
            get
            {
                return "MELTAZA.LANLEBEX.Cockpit.Localization.Resx.Cockpit";
            }
        }


        public override Assembly Assembly => typeof(AppTranslate).GetTypeInfo().Assembly;



        public static string Translate(string textItemId)
        {
            // A fresh instance per call reads the culture selected right now, because the base
            // captures the culture once in its constructor.
            var instance = new AppTranslate();
            return Translate(textItemId, instance);
        }



    }
}
