/*
 * Holds one mode's index, name, icon index, its sliders and ordinary states, and flags that
 * XmlParser sets for special states found in the mode's groups.
 */
using System;
using System.Collections.Generic;

namespace MELTAZA.LANLEBEX.ViennaRemoting.UNE.Model
{
    public class Mode
    {
        public int Index { get; set; }
        public String Name { get; set; }
        public List<Slider> Sliders { get; set; }
        public List<State> States { get; set; }

        /// <summary>
        /// Searches States for the item whose Index field equals the argument, not its list
        /// position. Returns null for a negative index, a null list or no match, and returns the
        /// first match if indices repeat.
        /// </summary>
        public State StateByIndexGet(int statusIndex)
        {
            if (statusIndex >= 0 && States != null)
            {
                foreach (State stateItem in States)
                {
                    if (stateItem.Index == statusIndex)
                        return stateItem;
                }
            }

            return null;
        }

        public bool DeactivateBluetooth { get; set; }
        public bool Mute {get; set;}
        public bool Heelheight { get; set; }
        public bool DeepSleep { get; set; }
        public int IconIndex { get; set; }
    }
}
