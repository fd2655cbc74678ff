/*
 * Content kinds; member order gives Pdf 0, Html 1 and Link 2 as numeric values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DaldeMex.ConsentService.Enums
{
    public enum AgreementDocumentContentType
    {
        Pdf,
        Html,
        Link
    }
}
