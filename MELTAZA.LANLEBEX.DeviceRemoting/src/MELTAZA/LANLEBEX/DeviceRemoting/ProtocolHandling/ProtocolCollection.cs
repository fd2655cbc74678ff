using System.Collections.Generic;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling
{
    /// <summary>
    /// The protocols of a channel keyed by their Id, in the order they were added. Adding a
    /// protocol under an Id already present replaces the earlier one.
    /// </summary>
    public class ProtocolCollection
    {
        private readonly Dictionary<string, Protocol> protocols = new Dictionary<string, Protocol>();

        public delegate void ItemInsertedEventHandler(Protocol protocol);

        public event ItemInsertedEventHandler ItemInserted;

        public Protocol this[string id] => protocols[id];

        public ICollection<Protocol> Values => protocols.Values;

        public void Add(Protocol protocol)
        {
            protocols[protocol.Id] = protocol;
            ItemInserted?.Invoke(protocol);
        }
    }
}
