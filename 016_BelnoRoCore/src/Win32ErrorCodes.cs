namespace BelnoRo.Core
{
    /// <summary>
    /// The Win32 system error codes the program tests for (winerror.h values).
    /// </summary>
    public enum Win32ErrorCodes
    {
        ERROR_FILE_NOT_FOUND = 2,
        ERROR_SHARING_VIOLATION = 32,
        ERROR_LOCK_VIOLATION = 33
    }
}
