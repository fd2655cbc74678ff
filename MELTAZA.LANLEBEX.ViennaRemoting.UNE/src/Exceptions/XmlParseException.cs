/*
 * An exception that always carries the same fixed message and no inner exception.
 */
using System;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Exceptions
{
    public class XmlParseException : Exception
    {
        public XmlParseException() : base("XML parse exception")
        {
        }
    }
}
