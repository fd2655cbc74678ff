/*
 * Keeps channels in an observable concurrent dictionary keyed by each channel's GetHashCode value,
 * and raises ItemInserted after an add and ItemRemoved after a remove. These members are declared
 * with new, so calls made through a base-class reference bypass them and raise neither event.
 */
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using MELTAZA.LANLEBEX.DeviceRemoting.Helpers;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ChannelContainer {

	public class ChannelCollection : ObservableConcurrentDictionary<int, Channel.Channel> {

		public delegate void ItemInsertedEventHandler(MELTAZA.LANLEBEX.DeviceRemoting.Channel.Channel channel);

		public event ItemInsertedEventHandler ItemInserted;

		public delegate void ItemRemovedEventHandler(MELTAZA.LANLEBEX.DeviceRemoting.Channel.Channel channel);

		public event ItemRemovedEventHandler ItemRemoved;

		/// <summary>
		/// The index is the channel's hash-code key, not a position.
		/// </summary>
		new public MELTAZA.LANLEBEX.DeviceRemoting.Channel.Channel this[int index] {

			get {

				return base[index];
			}

			set {

				base[index] = value;
			}
		}

		/// <summary>
		/// Two channels with equal hash codes map to the same key.
		/// </summary>
		new public void Add(Channel.Channel channel) {

			base.Add(channel.GetHashCode(), channel);

			OnItemInserted(channel);
		}

		new public bool Contains(Channel.Channel channel) { 

			return ContainsKey(channel.GetHashCode());
		}

		/// <summary>
		/// ItemRemoved fires once base.Remove returns, without checking whether a channel was
		/// actually removed.
		/// </summary>
		new public void Remove(Channel.Channel channel) {

			base.Remove(channel.GetHashCode());

			OnItemRemoved(channel);
		}

		protected virtual void OnItemInserted(Channel.Channel channel) {

			ItemInserted?.Invoke(channel);
		}

		protected virtual void OnItemRemoved(Channel.Channel channel) {

			ItemRemoved?.Invoke(channel);
		}
	}
}
