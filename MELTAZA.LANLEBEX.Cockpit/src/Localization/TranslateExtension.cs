namespace MELTAZA.LANLEBEX.Cockpit.Localization
{
    /// <summary>
    /// {localization:Translate key}: the app's own texts, read as AppTranslate reads them.
    /// </summary>
    public class TranslateExtension : AppTranslate
    {
    }
}
