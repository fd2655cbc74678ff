/*
 * Keeps symbol items in list order and indexes them by name and by id for lookup. Add, Remove and
 * the indexers are hidden with new rather than overridden. Only calls made through this type
 * therefore keep the two tables in step, and inherited members such as Clear change the list
 * alone.
 */
using System;
using System.Collections.Generic;

namespace MELTAZA.LANLEBEX.Pnp
{
    public class PnpSymbolInfoItemCollection : List<PnpSymbolInfoItem>
    {
        private readonly Dictionary<string, PnpSymbolInfoItem> table = new Dictionary<string, PnpSymbolInfoItem>();
        private readonly Dictionary<ushort, PnpSymbolInfoItem> tableId = new Dictionary<ushort, PnpSymbolInfoItem>();

        public new PnpSymbolInfoItem this[int index]
        {
            get { return base[index]; }
            set { base[index] = value; }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name.
        /// </summary>
        public PnpSymbolInfoItem this[string name] => table[name];

        /// <summary>
        /// A repeated name or id replaces the earlier table entry, while the list keeps both items.
        /// </summary>
        public new void Add(PnpSymbolInfoItem col)
        {
            table[col.SymbolName] = col;
            tableId[col.SymbolId] = col;
            base.Add(col);
        }

        public new bool Contains(PnpSymbolInfoItem col)
        {
            return base.Contains(col);
        }

        /// <summary>
        /// Checks the name table, so the argument is a symbol name.
        /// </summary>
        public bool ContainsId(string id)
        {
            return table.ContainsKey(id) && this[id] != null;
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public PnpSymbolInfoItem GetSymbolById(UInt16 id)
        {
            PnpSymbolInfoItem item;
            return tableId.TryGetValue(id, out item) ? item : null;
        }

        public new void Remove(PnpSymbolInfoItem col)
        {
            table.Remove(col.SymbolName);
            tableId.Remove(col.SymbolId);
            base.Remove(col);
        }
    }
}
