/*
 * Holds one slider setting. XmlParser fills Index, Code and the numeric fields Low through Adj
 * from the sliders XML, each -1 when its element is missing. It later adds Name, Type and the
 * three labels from the first remote XML.
 */
using System;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model
{
    public class Slider
    {
        public int Index { get; set; }
        public bool Modifiable { get; set; }
        public String Name { get; set; }
        public String Code { get; set; }
        public String UnitLabel { get; set; }
        public String MinLabel { get; set; }
        public String MaxLabel { get; set; }
        public int Type { get; set; }
        public int Low { get; set; }
        public int Hig { get; set; }
        public int Min { get; set; }
        public int Max { get; set; }
        public int Stp { get; set; }
        public int Act { get; set; }
        public int Adj { get; set; }
    }
}
