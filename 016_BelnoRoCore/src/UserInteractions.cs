/*
 * Lets core code reach the user interface without depending on it. The application registers a
 * question handler and a UI-thread runner and subscribes to GlobalMessages. The Try methods return
 * false when nothing is registered.
 */
using System;
using BelnoRo.Core.Measurements;

namespace BelnoRo.Core
{
    public static class UserInteractions
    {
        public static event Action<MessageType, String, String, bool> GlobalMessages;
        private static event Func<MessageType, String, String, bool> AskQuestion;
        private static Action<Action> RunOnUiThread;

        public static void SetQuestionHandler(Func<MessageType, String, String, bool> handler)
        {
            // Plain assignment replaces any earlier handler, and passing null makes DoAskQuestion
            // throw again.
            AskQuestion = handler;
        }

        public static void SetRunOnUiThreadHandler(Action<Action> handler)
        {
            RunOnUiThread = handler;
        }

        public static bool DoAskQuestion(MessageType type, String title, String question)
        {
            if (AskQuestion == null)
                throw new NotSupportedException("Can't ask questions because the application hasn't registered a handler");

            return AskQuestion.Invoke(type, title, question);
        }

        /// <summary>
        /// Only the missing-handler case is caught; exceptions thrown by the handler itself still
        /// propagate.
        /// </summary>
        public static bool TryAskQuestion(MessageType type, String title, String question, out bool result)
        {
            try
            {
                result = DoAskQuestion(type, title, question);
                return true;
            }
            catch (NotSupportedException)
            {
                result = false;
                return false;
            }
        }

        public static bool TrySendMessage(ResultInformation result)
        {
            if (result == null)
                return false;

            // Message is passed before title here, matching the GlobalMessages order rather than
            // the title-first order of questions.
            return TrySendMessage(result.Type, result.Message, result.Title, result.AddFooter);
        }

        public static bool TrySendMessage(MessageType type, String message, String title, Boolean addFooter)
        {
            if (GlobalMessages == null)
                return false;

            GlobalMessages(type, message, title, addFooter);
            return true;
        }

        public static bool TryRunOnUiThread(Action action)
        {
            if (RunOnUiThread == null)
                return false;

            // True only means the action was handed to the registered runner; when it runs depends
            // on that handler.
            RunOnUiThread.Invoke(action);
            return true;
        }
    }
}
