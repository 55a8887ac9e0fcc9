using ClassLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MelraRel.Utility
{
    /// <summary>
    /// Parsing plain emails
    /// </summary>
    public class VxMailParser
    {
        private const string boundary = "***** MailBody *****";

        public List<Tuple<string, string>> Headers { get; private set; } = new List<Tuple<string, string>>();

        public string Body { get; private set; } = string.Empty;

        /// <summary>
        /// Lookups match keys exactly and take the first occurrence, so a duplicate header is
        /// ignored.
        /// </summary>
        public string Date => Headers.FirstOrDefault(x => x.Item1 == "Sent date")?.Item2 ?? string.Empty;
        public string Subject => Headers.FirstOrDefault(x => x.Item1 == "Subject")?.Item2 ?? string.Empty;

        public string Result => Headers.FirstOrDefault(x => x.Item1 == "Transmission success or failure")?.Item2 ?? string.Empty;

        public bool IsValid => Headers.FirstOrDefault(x => x.Item1 == "Sent date") != null
            && Headers.FirstOrDefault(x => x.Item1 == "Subject") != null && Headers.FirstOrDefault(x => x.Item1 == "Transmission success or failure") != null;

        /// <summary>
        /// Open the plain email file
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool Open(string path)
        {
            try
            {
                // Clearing first keeps headers from an earlier file from mixing with this one.
                Clear();

                using (var sr = new System.IO.StreamReader(path, Encoding.UTF8))
                {
                    // read headers and decide if we have body
                    bool hasBody = false;
                    while (true)
                    {
                        // Header lines are read up to the boundary; everything after it becomes
                        // the Body.
                        string line = sr.ReadLine();
                        if (line == null)
                        {
                            // no more headers and no body
                            break;
                        }
                        else if (line == boundary)
                        {
                            // we reached the bounday indicating the end of headers and start of body
                            hasBody = true;
                            Body = sr.ReadToEnd();
                            break;
                        }
                        else
                        {
                            // parse header here, format is "header:value"
                            int nIdx = line.IndexOf(':');
                            if (nIdx >= 0)
                            {
                                // Keys are not trimmed and the split is at the first colon, so
                                // "Subject: a:b" gives key "Subject" and value " a:b" with its
                                // leading space.
                                string key = line.Substring(0, nIdx);
                                // nIdx is always less than line.Length, so the empty branch is
                                // never taken; a trailing colon still gives an empty value because
                                // Substring at Length returns "".
                                string value = nIdx < line.Length ? line.Substring(nIdx + 1) : string.Empty;
                                Headers.Add(new Tuple<string, string>(key, value));
                            }
                        }
                    }

                    // True means only that the boundary line was found, not that any body text
                    // follows it.
                    return hasBody;
                }
            }
            catch (Exception ex)
            {
                // On a read error, headers parsed before the failure are discarded.
                Clear();
                LoggingHelper.ErrorLog(ex);
                return false;
            }
        }

        public void Clear()
        {
            Headers.Clear();
            Body = string.Empty;
        }
    }
}
