/*
 * Defines the numeric error codes the core library reports. Unknown is zero and NoError is one, so
 * a default-initialized value reads as Unknown rather than as success.
 */
namespace MELTAZA.LANLEBEX.Vienna.Core
{
    public enum ErrorCode
    {
		// General Errors
        Unknown = 0,                

		// TaskResultErrors + Generic Errors
		NoError = 1,                    
		DeviceIsNull = 2,
		BluetoothDisabled = 3,
		BluetoothDisabledOnDevice = 4,
		BluetoothBondingFailed = 5,
		NoBluetoothPermission = 6,
        ConnectionError = 7,
        DownloadError = 8,
		AlreadyConnectedToAnotherDevice = 9,
		ReadPasswordFailed = 10,
		AlreadyRunning = 11,
		Canceled = 12,
		PinCodeWrong = 13,
		PinCodeMissing = 14,
		PinCodeEntryCanceled = 15,
		AuthenticationError = 16,
		TokenNotSet = 17,
		XmlParsingFailed = 18,
		Timeout = 19,
		SystemDialogInterruptedConnect = 20,
		ConfigurationInvalid = 21,
		UserDeclinedBluetoothActivation = 22,
		XMLCountInvalid = 23,
        AddressNotResolvable = 24,
    }
}
