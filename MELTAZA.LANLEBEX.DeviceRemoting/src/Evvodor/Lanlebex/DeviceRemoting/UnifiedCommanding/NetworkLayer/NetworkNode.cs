namespace Evvodor.Lanlebex.DeviceRemoting.UnifiedCommanding.NetworkLayer
{
    /// <summary>
    /// The node of the prosthesis network that a command is addressed to.
    /// </summary>
    public enum NetworkNode : byte
    {
        LowerBody,
        Lanlebex,
        NETWORK_NODE_2_MAIN_ELECTRONICS,
        NETWORK_NODE_7_BT_MODULE
    }
}
