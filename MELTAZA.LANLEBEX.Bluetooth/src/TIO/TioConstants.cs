/*
 * Shared TIO values: a trace tag, the service UUID, four UART receive, transmit and credit UUID
 * strings, and two limits, 20 for UART data size and 64 for credit count.
 */
namespace MELTAZA.LANLEBEX.Bluetooth.TIO
{
    public class TioConstants
    {
        public const string TRACE_TAG = "BTLE_TIO";
        public const string SERVICE_UUID = "0000FEFB-0000-1000-8000-00805F9B34FB";
        public const string UART_RX_UUID = "00000001-0000-1000-8000-008025000000";
        public const string UART_TX_UUID = "00000002-0000-1000-8000-008025000000";
        public const string UART_RX_CREDITS_UUID = "00000003-0000-1000-8000-008025000000";
        public const string UART_TX_CREDITS_UUID = "00000004-0000-1000-8000-008025000000";
        public const int MAX_UART_DATA_SIZE = 20;
        public const int MAX_UART_CREDITS_COUNT = 64;
    }
}
