using System.Windows.Forms;

namespace DalteVo.Firmware.LibUpdate
{
    /// <summary>
    ///     Information about an operation result.
    /// </summary>
    public class ResultInformation
    {
        public MessageType Type { get; set; }

        public string Title { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Both error factories set AddFooter to true; only FinishedSuccessful sets it to false.
        /// </summary>
        public bool AddFooter { get; set; }

        /// <summary>
        /// All factories return a new instance, so callers may change the properties freely.
        /// </summary>
        public static ResultInformation StartFailed(string message)
        {
            return new ResultInformation
            {
                AddFooter = true,
                Message = message,
                Title = "Failed to Start",
                Type = MessageType.Error
            };
        }

        public static ResultInformation Failure(string message)
        {
            return new ResultInformation
            {
                AddFooter = true,
                Message = message,
                Title = "Failure",
                Type = MessageType.Error
            };
        }

        public static ResultInformation FinishedSuccessful(string message)
        {
            return new ResultInformation
            {
                AddFooter = false,
                Message = message,
                Title = "Operation Finished",
                Type = MessageType.Info
            };
        }
    }
}
