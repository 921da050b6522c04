/*
 * Collects messages for the user and renders them once as HTML. A plain string becomes a private
 * TextMessage, and an error string becomes an ErrorMessage. For an exception, the full text goes
 * to the debug log file and only its Message is queued for the user.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GWA.Engine
{
    /// <summary>
    /// Komunikaty dla użytkownika zebrane w sesji do pokazania w panelu informacyjnym.
    /// </summary>
    [Serializable]
    public class Logger
    {
        /// <summary>
        /// Marked serializable like the Logger, because the Logger with its message list is kept in
        /// session state (GWASession.Log).
        /// </summary>
        [Serializable]
        private class TextMessage : Message
        {
            public TextMessage(string Msg) : base(Msg) { }
        }

        private List<Message> messages = new List<Message>();

        public void AddMessage(Message message)
        {
            messages.Add(message);
        }

        public void AddMessage(string message)
        {
            AddMessage(new TextMessage(message));
        }

        public void AddErrorMessage(string message)
        {
            AddMessage(new ErrorMessage(message));
        }

        public void AddCriticalError(Exception ex)
        {
            GWA.GWADebug.LogFile.Append(ex.ToString());
            AddMessage(new CriticalErrorMessage(ex.Message));
        }

        public bool IsEmpty
        {
            get { return messages.Count == 0; }
        }

        /// <summary>
        /// Zwraca komunikaty jako HTML i opróżnia listę.
        /// </summary>
        public string PrintMessages()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Message message in messages)
                sb.Append(message.Print()).Append("<br/>");
            // Clearing after rendering shows each message once; a second call without new messages
            // returns an empty string.
            messages.Clear();
            return sb.ToString();
        }
    }
}
