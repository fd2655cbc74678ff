namespace Evvodor.Lanlebex.Commanding.FileTransfer
{
    /// <summary>
    /// This enum represents the possible states of the last server method call. 
    /// This is standardized LPC-system state. Please see also Section “Standardized return and error codes” of “Evvodor1E11_LPC_System_State_API_v4.0.0.2.pdf”
    /// </summary>
    public enum FileTransferResult : byte
    {
        /// <summary>
        /// The method call was successful. (= Status OK)
        /// </summary>
        Success = 0,

        /// <summary>
        /// The method matching the request was not found.
        /// </summary>
        NoServiceFound = 1,

        /// <summary>
        /// The server can not process the request now. Please try again later.
        /// </summary>
        ServiceBusy = 2,

        /// <summary>
        /// The server found errors in the passed payload of the request (e.g. too many parameters, not allowed parameters or wrong datatypes).
        /// </summary>
        CorruptRequest = 3,

        /// <summary>
        /// Input Payload are out of bounds
        /// </summary>
        RangeViolation = 13,

        /// <summary>
        /// Permission denied!
        /// </summary>
        NoAccess = 32,

        /// <summary>
        /// The Directory or the Package with the given Name was failed.
        /// </summary>
        DirectoryOrFileNotExists = 33,

        /// <summary>
        /// The crc32 verify failed.
        /// </summary>
        Crc32VerifyFailed = 34,

        /// <summary>
        /// Filename is too long
        /// </summary>
        FilenameTooLong = 35,

        /// <summary>
        /// Filename and directory already exists
        /// </summary>
        FileAlreadyExists = 36,

        /// <summary>
        /// There is no directory ready for file upload
        /// </summary>
        NoDirectoryOpen = 37,

        /// <summary>
        /// Offset is bigger than length of the file
        /// </summary>
        OffsetBiggerThanFileLength = 38,

        /// <summary>
        /// File is too big and it does not have space
        /// </summary>
        NotEnoughMemory = 39,

        /// <summary>
        /// File transfer is not completed (less bytes are passed than given file size)
        /// </summary>
        IncompleteFileTransfer = 40
    }
}
