/*
 * Drives one plug-and-play device over a channel that carries a standard protocol, sending
 * commands as numeric ids with optional binary payloads and handling the replies. A
 * device-information reply is accepted at any time and replaces the current description.
 * IsValidDevice checks that description against SearchDeviceInformation or, once a device has been
 * accepted, against a stored snapshot. On reaching Connected the symbol table is requested; its
 * reply fills SymbolInfo, which later all-symbol-data replies need in order to decode values by
 * symbol id.
 */
using System;
using System.IO;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice;

namespace MELTAZA.LANLEBEX.Pnp
{
    public class PnpDevice : VirtualDevice
    {
        /// <summary>
        /// Reused buffer handed to OnlineDataForAllSymbolsReceived. It is cleared when new device
        /// information or the next all-symbol-data reply arrives, so handlers must copy what they
        /// keep.
        /// </summary>
        private readonly PnpSymbolInfoItemCollection listData = new PnpSymbolInfoItemCollection();
        private DeviceInformation deviceInformation = new DeviceInformation();
        public event NewDeviceInformationReceivedEventHandler NewDeviceInformationReceived;
        public event NewSymbolInfoReceivedEventHandler NewSymbolInfoReceived;
        public event OnlineDataForAllSymbolsReceivedEventHandler OnlineDataForAllSymbolsReceived;

        public PnpDeviceInfo PnpDeviceInfo => DeviceInfo;
        protected PnpDeviceInfo DeviceInfo;

        public string PassWord { get; set; } = "No Pass";

        public DeviceInformation SearchDeviceInformation { get; set; } = new DeviceInformation();

        /// <summary>
        /// Snapshot of the first description that passed IsValidDevice; null until then.
        /// </summary>
        public DeviceInformation DeviceInformationOnceConnected { get; private set; }


        public DeviceInformation DeviceInformation
        {
            get { return deviceInformation; }
            set
            {
                deviceInformation = value;
                OnPropertyChanged();
            }
        }

        public PnpSymbolInfo SymbolInfo { get; } = new PnpSymbolInfo();
        /// <summary>
        /// Guards EnableAutoSendForSymbols against re-entry: setting an item's EnableAutoSend there
        /// calls back into the device, and this flag makes that nested call return at once.
        /// </summary>
        private bool enableAutoSendForSymbolsEntered;


        public virtual void Reset()
        {
            SendCommand((int)PnpCmd.Reset);
        }

        public override void InitializeProtocols(Channel channel)
        {
            channel.Protocols.Add(new StandardProtocol());
        }

        /// <summary>
        /// Requests the symbol information of the device
        /// </summary>
        public void AcquireSymbolInformation()
        {
            ((StandardProtocol)Channel.Protocols["STANDARDPROTOCOL"]).Send((int)PnpCmd.GetSymbolInformation);
        }

        /// <summary>
        /// Builds the id list from every symbol currently in SymbolInfo; with no symbols it still
        /// sends a command whose count byte is zero.
        /// </summary>
        public void EnableAutoSend(bool enable)
        {
            ushort[] symbolIds = new ushort[SymbolInfo.Symbols.Count];
            for (int i = 0; i < SymbolInfo.Symbols.Count; i++)
            {
                symbolIds[i] = SymbolInfo.Symbols[i].SymbolId;
            }
            EnableAutoSendForSymbols(symbolIds, enable);
        }
        public void EnableAutoSendForSymbol(ushort symbolId, bool enable)
        {
            EnableAutoSendForSymbols(new[] { symbolId }, enable);
        }

        /// <summary>
        /// The payload is one count byte followed, for each symbol, by its two-byte id and one flag
        /// byte, so ids 5 and 7 give 1 + 2 × 3 = 7 bytes. The count is cast to a byte, so only its
        /// low eight bits are sent (300 ids would be counted as 44). Each known item's
        /// EnableAutoSend is updated to match before the command goes out; unknown ids are still
        /// sent.
        /// </summary>
        public void EnableAutoSendForSymbols(ushort[] symbolIds, bool enable)
        {
            if (enableAutoSendForSymbolsEntered) return;
            try
            {
                enableAutoSendForSymbolsEntered = true;
                MemoryStream mem = new MemoryStream();
                BinaryWriter writer = new BinaryWriter(mem);
                writer.Write((byte)symbolIds.Length);
                foreach (var t in symbolIds)
                {
                    writer.Write(t);
                    writer.Write((byte)(enable ? 1 : 0));
                    var x = SymbolInfo.Symbols.GetSymbolById(t);
                    if (x != null) x.EnableAutoSend = enable;
                }
                SendCommand((int)PnpCmd.EnAutoSendForSymbol, mem);
            }
            finally
            {
                enableAutoSendForSymbolsEntered = false;
            }
        }

        /// <summary>
        /// The payload is a one-byte enable flag followed by the two-byte slave id.
        /// </summary>
        public void EnablePassThrough(bool bEnable, ushort slaveId)
        {
            MemoryStream mem = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(mem);
            writer.Write((byte)(bEnable ? 1 : 0));
            writer.Write(slaveId);
            SendCommand((int)PnpCmd.ModBusPassThrough, mem);
        }

        /// <summary>
        /// Returns false without sending when no channel is attached, otherwise true once the send
        /// call returns.
        /// </summary>
        public bool SendCommand(int iCmd)
        {
            if (Channel == null) return false;
            ((StandardProtocol)Channel.Protocols["STANDARDPROTOCOL"]).Send(iCmd);
            return true;
        }

        public bool SendCommand(int iCmd, MemoryStream stream)
        {
            if (Channel == null) return false;
            ((StandardProtocol)Channel.Protocols["STANDARDPROTOCOL"]).Send(iCmd, stream);
            return true;
        }

        /// <summary>
        /// Sends the item's id and current values in the layout written by its SerializeData.
        /// </summary>
        public void UpdateVar(PnpSymbolInfoItem item)
        {
            MemoryStream mem = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(mem);
            item.SerializeData(writer);
            ((StandardProtocol)Channel.Protocols["STANDARDPROTOCOL"]).Send((int)PnpCmd.WriteSymbolData, mem);
        }

        /// <summary>
        /// Copies the current DeviceInformation into DeviceInfo first, so that edits made through
        /// DeviceInformation are what gets serialized and written to the device.
        /// </summary>
        public void WritePnPDeviceInfo()
        {
            MemoryStream mem = new MemoryStream();
            DeviceInfo.DeviceInformation = DeviceInformation;
            DeviceInfo.Serialize(mem);
            SendCommand((int)PnpCmd.WriteDeviceInformation, mem);
        }

        /// <summary>
        /// There are two paths. If an accepted snapshot exists and its flags include
        /// DetectWrongDevice, the new description must match the snapshot, and a mismatch raises
        /// WrongDevice. Otherwise the search pattern is used; on a match the description is cloned
        /// into the snapshot, with SerialNumber, DeviceId and DeviceClassId added to its flags so
        /// that later checks on the first path require the same unit. The first path is taken only
        /// if DetectWrongDevice was among the flags copied from the received description.
        /// </summary>
        protected override bool IsValidDevice(IChannel channel)
        {
            if (DeviceInformationOnceConnected != null && (DeviceInformationOnceConnected.CompareMethod & DeviceInformation.DeviceInformationCompareMethod.DetectWrongDevice) > 0)
            {
                bool isEqual = DeviceInformationOnceConnected.CompareTo(DeviceInformation);
                if (isEqual)
                {
                    return true;
                }
                else
                {
                    OnDeviceConnectionStateChanged(DeviceConnectionState.WrongDevice);
                    return false;
                }
            }
            else
            {
                bool isEqual = SearchDeviceInformation.CompareTo(DeviceInformation);
                if (isEqual)
                {
                    DeviceInformationOnceConnected = (DeviceInformation)DeviceInformation.Clone();
                    DeviceInformationOnceConnected.CompareMethod = DeviceInformation.CompareMethod | DeviceInformation.DeviceInformationCompareMethod.SerialNumber | DeviceInformation.DeviceInformationCompareMethod.DeviceId | DeviceInformation.DeviceInformationCompareMethod.DeviceClassId;
                    return true;
                }
                else
                {
                    if ((SearchDeviceInformation.CompareMethod & DeviceInformation.DeviceInformationCompareMethod.DetectWrongDevice) > 0)
                    {
                        OnDeviceConnectionStateChanged(DeviceConnectionState.WrongDevice);
                    }
                    return false;
                }
            }
        }

        protected virtual void OnNewSymbolInfoReceived(PnpSymbolInfo info)
        {
            NewSymbolInfoReceived?.Invoke(this, info);
        }

        protected virtual void OnNewDeviceInformationReceived(DeviceInformation info)
        {
            NewDeviceInformationReceived?.Invoke(this, info);
        }

        protected virtual void OnOnlineDataForAllSymbolsReceived(PnpSymbolInfoItemCollection items)
        {
            OnlineDataForAllSymbolsReceived?.Invoke(this, items);
        }

        protected override void OnDeviceConnectionStateInternal(DeviceConnectionState state)
        {
            base.OnDeviceConnectionStateInternal(state);
            if (state == DeviceConnectionState.Connected)
            {
                AcquireSymbolInformation();
            }
        }

        /// <summary>
        /// Returns true when the reply was consumed here and false when this method did not handle
        /// it.
        /// </summary>
        protected virtual bool OnStandardProtocolReceived(StandardProtocolEvent evs)
        {
            var cmd = (PnpCmd)evs.Cmd;
            if (cmd == PnpCmd.DeviceInformation)//Never suspend
            {
                PnpDeviceInfo info = new PnpDeviceInfo();
                info.Deserialize(evs.Data);
                DeviceInfo = info;
                DeviceInformation = info.DeviceInformation;
                // A new description invalidates previously collected symbol values.
                listData.Clear();
                OnNewDeviceInformationReceived(DeviceInformation);
                return true;
            }
            if (Connected)
            {
                if (Channel != null)
                {
                    //Only if connected
                    cmd = (PnpCmd)evs.Cmd;
                    if (cmd == PnpCmd.SymbolInformation)
                    {
                        // Device is set before deserializing because each new item copies it, and
                        // items send their autosend and write commands through it.
                        SymbolInfo.Device = this;
                        SymbolInfo.Deserialize(evs.Data);
                        OnNewSymbolInfoReceived(SymbolInfo);
                        return true;
                    }

                    if (cmd == PnpCmd.AllSymbolData)
                    {
                        bool callevent = false;
                        try
                        {
                            // Without a symbol table no ids can be resolved, so the reply is
                            // consumed without parsing.
                            if (SymbolInfo.Symbols.Count == 0)
                                return true;

                            evs.Data.Position = 0;
                            listData.Clear();
                            BinaryReader reader = new BinaryReader(evs.Data);
                            // Each entry is a two-byte symbol id followed by that symbol's values;
                            // id 3 with two Int16 values takes 6 bytes. An id not in the table
                            // stops parsing, and the symbols read so far are still reported. The
                            // loop body runs once even on an empty payload; that read then throws
                            // and is swallowed below.
                            do
                            {
                                var id = reader.ReadUInt16();
                                var info2 = SymbolInfo.Symbols.GetSymbolById(id);
                                if (info2 == null) break;

                                info2.DeserializeData(reader);
                                listData.Add(info2);
                            } while (evs.Data.Position < evs.Data.Length);
                            callevent = true;
                            OnOnlineDataForAllSymbolsReceived(listData);
                        }
                        catch (Exception)
                        {
                            // Parsing failures are swallowed and the event is skipped, while an
                            // exception thrown by an event handler, after callevent is set, is
                            // rethrown.
                            if (callevent) throw;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        protected override bool OnProtocolReceived(ProtocolEvent ev)
        {
            var std = ev as StandardProtocolEvent;
            return std != null && OnStandardProtocolReceived(std);
        }

        /// <summary>
        /// Skips sending when the channel has no protocols or its standard-protocol entry is not a
        /// StandardProtocol, and resets an unconnected channel before sending. The password is
        /// copied into a ten-byte zero-filled field and cut off after ten bytes. The default "No
        /// Pass" fills seven bytes followed by three zeros, and a null password sends ten zeros.
        /// </summary>
        protected override void OnSendAliveCommand(IChannel channel)
        {
            if (channel.Protocols.Values.Count == 0) return;
            if (!(channel.Protocols["STANDARDPROTOCOL"] is StandardProtocol)) return;
            if (!Connected) channel.ResetChannel();
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            byte[] buffer = new byte[10];
            if (PassWord != null)
            {
                var bytes = AsciiEncoding.GetBytes(PassWord);
                for (int i = 0; i < bytes.Length && i < buffer.Length; i++)
                {
                    buffer[i] = bytes[i];
                }
            }
            writer.Write(buffer, 0, buffer.Length);
            ((StandardProtocol)channel.Protocols["STANDARDPROTOCOL"]).Send((int)PnpCmd.Alive, stream);
        }
    }
}
