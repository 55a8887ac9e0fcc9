/*
 * Parses one control-connection reply into its three-digit code and its message text and keeps the
 * raw text as well. Parsing happens once in the constructor, and the properties are read-only
 * outside the class; text that does not match leaves Code at 0 and Reply and Message null.
 */
using System;
using System.Text.RegularExpressions;
using Log;

namespace MelraRel.Remote.Ftp
{
    public class FTPReply
    {
        private string _reply;

        private int _code;

        private string _message;

        /// <summary>
        /// Matches either a single line, where "213 1024" gives code 213 in group 1 and "1024" in
        /// group 4, or a multi-line block such as "230-Hi\r\n230 Done", where group 2 gets the text
        /// between the hyphen and the repeated code and group 3 the last line. Singleline lets
        /// group 2 span line breaks, and no group takes a trailing '\r'.
        /// </summary>
        private static Regex _regex = new Regex("(\\d{3})(?:-(.*)\\1 ([^\\r\\n]+)| ([^\\r\\n]+))",
            RegexOptions.Singleline | RegexOptions.Compiled);

        public FTPReply(string reply)
        {
            Parse(reply);
        }

        /// <summary>
        /// Gets the reply.
        /// </summary>
        /// <value>The reply.</value>
        public string Reply
        {
            get
            {
                return this._reply;
            }
            private set
            {
                this._reply = value;
            }
        }

        /// <summary>
        /// Gets the code.
        /// </summary>
        /// <value>The code.</value>
        public int Code
        {
            get
            {
                return this._code;
            }
            private set
            {
                this._code = value;
            }
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get
            {
                return this._message;
            }
            private set
            {
                this._message = value;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current
        /// <see cref="MelraRel.Remote.Ftp.FTPReply"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents the current
        /// <see cref="MelraRel.Remote.Ftp.FTPReply"/>.
        /// </returns>
        public override string ToString()
        {
            return this.Reply;
        }

        private void Parse(string reply)
        {
            Match match = _regex.Match(reply);

            // The pattern is not anchored, so the first code-like match anywhere in the text is
            // used.
            if (match.Success)
            {
                _code = int.Parse(match.Groups[1].Value);

                if (match.Groups[2].Success)
                {
                    // For a multi-line block the message is the first line's text followed by the
                    // last line's, with the line break between them kept.
                    _message = match.Groups[2].Value + match.Groups[3].Value;
                }
                else
                {
                    _message = match.Groups[4].Value;
                }

                // Reply is set only when the text matched.
                this._reply = reply;
            }
        }

    }
}
