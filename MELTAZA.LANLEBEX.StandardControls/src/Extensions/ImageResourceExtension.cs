/*
 * A XAML markup extension that accepts a Source string but never produces a value. ProvideValue
 * always throws NotSupportedException, so XAML that uses it fails when the value is requested.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELTAZA.LANLEBEX.StandardControls.Extensions
{
    /// <summary>
    /// Allows Source to be given as the first unnamed argument inside the braces.
    /// </summary>
    [ContentProperty("Source")]
    [Obsolete("The 'MELTAZA.LANLEBEX.StandardControls.Extensions.ImageResourceExtension' class must not be used any more since its logic is flawed beyond fixing. Replace it by quickly implementing your own extension that makes use of LANLEBEX helper methods as demonstrated on the home page of the standard controls' demo application. For further information, see the entry about the deprecated class here: https://tfs.example/wiki/LANLEBEX-2.0")]
    public class ImageResourceExtension : IMarkupExtension
    {

        /// <summary>
        /// Never read: ProvideValue throws before it could use the value.
        /// </summary>
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Throws for every input, including a null service provider or a null Source.
            throw new NotSupportedException("The 'MELTAZA.LANLEBEX.StandardControls.Extensions.ImageResourceExtension' class is obsolete since its logic is flawed beyond fixing. Replace it by quickly implementing your own extension that makes use of LANLEBEX helper methods as demonstrated on the home page of the standard controls' demo application. For further information, see the entry about the deprecated class here: https://tfs.example/wiki/LANLEBEX-2.0");
        }

    }
}
