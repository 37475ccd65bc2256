/*
 * Builds the records that UserInteractions.TrySendMessage turns into a message: severity, title,
 * text and a footer flag.
 */
using System;
using BelnoRo.Core.Measurements;

namespace BelnoRo.Core
{
    public class ResultInformation
    {
        public MessageType Type { get; set; }
        public String Title { get; set; }
        public String Message { get; set; }
        public Boolean AddFooter { get; set; }

        /// <summary>
        /// StartFailed and Failure differ only in title; both are errors that request the footer.
        /// </summary>
        public static ResultInformation StartFailed(String message)
        {
            return new ResultInformation
            {
                AddFooter = true,
                Message = message,
                Title = "Failed to Start",
                Type = MessageType.Error
            };
        }

        public static ResultInformation Failure(String message)
        {
            return new ResultInformation
            {
                AddFooter = true,
                Message = message,
                Title = "Failure",
                Type = MessageType.Error
            };
        }

        /// <summary>
        /// The only factory that yields an Info message, and the only one that turns the footer
        /// off.
        /// </summary>
        public static ResultInformation FinishedSuccessful(String message)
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
