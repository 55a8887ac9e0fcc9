using System;

namespace MelraRel.Remote.Ftp
{
    /// <summary>
    /// Reply is set only by the FTPReply constructor and stays null for the other constructors.
    /// </summary>
    public class FTPException : Exception
    {
        private FTPReply _reply;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MelraRel.Remote.Ftp.FTPException"/> class.
        /// </summary>
        public FTPException()
            :
                base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MelraRel.Remote.Ftp.FTPException"/> class.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Inner exception.</param>
        public FTPException(string message, Exception innerException)
            :
                base(message, innerException)
        {
            // The log is written at construction, so creating the exception logs the message even
            // if it is never thrown.
            Log.OperationLog.Write(string.Format("[{0:HH:mm:ss.ffff}][{1,-24}]{2}", DateTime.Now, "FTPException::FTPException", message));
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MelraRel.Remote.Ftp.FTPException"/> class.
        /// </summary>
        /// <param name="reply">Reply.</param>
        public FTPException(FTPReply reply)
            :
                base(reply.Message)
        {
            // reply must not be null. The exception message is the parsed text, while the log gets
            // the full reply line.
            this.Reply = reply;
            Log.OperationLog.Write(string.Format("[{0:HH:mm:ss.ffff}][{1,-24}]{2}", DateTime.Now, "FTPException::FTPException", reply.Reply));
        }

        /// <summary>
        /// Gets or sets the reply.
        /// </summary>
        /// <value>The reply.</value>
        public FTPReply Reply
        {
            get
            {
                return this._reply;
            }
            protected set
            {
                this._reply = value;
            }
        }
    }
}
