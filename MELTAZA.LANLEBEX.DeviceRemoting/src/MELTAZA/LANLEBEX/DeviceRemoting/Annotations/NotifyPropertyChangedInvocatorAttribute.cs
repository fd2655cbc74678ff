/*
 * Marks a method or property that raises property-change notifications. Several instances may be
 * applied, and the optional parameter name is stored read-only at construction.
 */
using System;

namespace MELTAZA.LANLEBEX.DeviceRemoting.Annotations
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        public NotifyPropertyChangedInvocatorAttribute()
        {
        }

        public NotifyPropertyChangedInvocatorAttribute(string parameterName)
            : this()
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; private set; }
    }
}
