/*
 * A device that registers a BasicProtocol on its channel and sends every command through the
 * protocol registered under "BASICPROTOCOL". Commands given only a command byte go to the
 * ApplicationStart layer. Authentication commands are routed through the same channel-checked
 * send.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting.BasicDevice
{
    using MELTAZA.LANLEBEX.DeviceRemoting.Authentication;
    using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
    using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
    using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling.BasicProtocol;

    using System.IO;

    public class BasicDevice : AuthenticatingDevice
    {

        public override void InitializeProtocols(Channel channel)
        {
            channel.Protocols.Add(new BasicProtocol());
        }

        public bool SendCommand(byte command, MemoryStream payload)
        {
            BasicCommand basicCommand = new BasicCommand(command, payload);

            return this.SendCommand(basicCommand);
        }

        /// <summary>
        /// Returns false without sending when no channel is attached. True only means the command
        /// was handed to the protocol, not that the device answered.
        /// </summary>
        public bool SendCommand(BasicCommand basicCommand)
        {
            // Check for valid channel
            if (this.Channel == null)
            {
                return false;
            }

            ((BasicProtocol)this.Channel.Protocols["BASICPROTOCOL"]).Send(basicCommand);

            return true;
        }

        protected override bool OnProtocolReceived(ProtocolEvent ev)
        {
            return base.OnProtocolReceived(ev);
        }

        /// <summary>
        /// Routing through SendCommand(BasicCommand) adds the null-channel check that the base
        /// implementation lacks.
        /// </summary>
        public override void SendCommand(SimpleAuthenticationCommand.SimpleAuthenticationCommandType authenticatingType, byte[] key)
        {
            this.SendCommand(new SimpleAuthenticationCommand(authenticatingType, key));
        }
    }
}
