using System;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    /// <summary>
    /// Reads an enum value given in XAML by its name or by its number, e.g. Type="Title" or
    /// Type="3"; compiled XAML takes names only unless a property names such a converter.
    /// </summary>
    public abstract class OBEnumTypeConverter : TypeConverter
    {
        private readonly Type enumType;

        protected OBEnumTypeConverter(Type enumType)
        {
            this.enumType = enumType;
        }

        public override object ConvertFromInvariantString(string value)
        {
            return Enum.Parse(enumType, value);
        }
    }

    public sealed class OBLabelTypeConverter : OBEnumTypeConverter
    {
        public OBLabelTypeConverter() : base(typeof(OBLabel.LabelType))
        {
        }
    }

    public sealed class OBColorTypeConverter : OBEnumTypeConverter
    {
        public OBColorTypeConverter() : base(typeof(OBColor))
        {
        }
    }
}
