/*
 * Tracks the current logon role for binding and stores role passwords as PBKDF2 hashes in an XML
 * file under the common application data folder. Each password-protected role has a name, a
 * built-in default hash and, for Administrator, a second hash, all computed when the type is first
 * used. ReadPassword returns a role's stored hash or falls back to the default. WritePassword
 * hashes a new password and records it, and Verify compares two hash strings.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Helper
{
    /// <summary>
    /// Declaration order is the privilege order: the Is properties compare with &gt;=, so
    /// reordering members changes who counts as Installer or Administrator.
    /// </summary>
    public enum LogonUsers { EndUser, AdvancedEndUser, Installer, Administrator }

    public class UserLogonManager : INotifyPropertyChanged
    {
        private LogonUsers User_ = LogonUsers.EndUser;
        public LogonUsers User
        {
            get { return User_; }
            // The three Is flags derive from User, so their change is announced too; otherwise
            // bindings to them would keep old values.
            set
            {
                User_ = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(IsAdvancedEndUser));
                NotifyPropertyChanged(nameof(IsInstaller));
                NotifyPropertyChanged(nameof(IsAdministrator));
            }
        }

        public bool IsAdvancedEndUser { get { return User >= LogonUsers.AdvancedEndUser; } }
        public bool IsInstaller { get { return User >= LogonUsers.Installer; } }
        public bool IsAdministrator { get { return User >= LogonUsers.Administrator; } }


        //³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³ SingleTon ³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³
        private static UserLogonManager Ins_ = null;
        /// <summary>
        /// Public プロパティ
        /// </summary>
        public static UserLogonManager Ins
        {
            get
            {
                if (Ins_ != null)
                {
                    return Ins_;
                }
                else
                {
                    return Ins_ = new UserLogonManager();
                }
            }
        }

        //³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³ 固有の XML³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³

        public static readonly string Filename = "users";
        /// <summary>
        /// Keyed by role, each tuple holds the XML Name attribute, the default hash and an optional
        /// second hash. EndUser has no entry, so passing it to ReadPassword or WritePasswordHash
        /// throws KeyNotFoundException.
        /// </summary>
        public static readonly ReadOnlyDictionary<LogonUsers, Tuple<string, string, string>> UserInfo = new ReadOnlyDictionary<LogonUsers, Tuple<string, string, string>>(
             new Dictionary<LogonUsers, Tuple<string, string, string>>()
             {
                {
                    LogonUsers.AdvancedEndUser,
                    new Tuple<string,string,string>(
                        "AdvancedEndUser",
                        HashPBKDF2(LogonUsers.AdvancedEndUser,"advancedenduser"),
                        null
                        )
                },
                {
                    LogonUsers.Installer,
                    new Tuple<string,string,string>(
                        "Installer",
                        HashPBKDF2(LogonUsers.Installer,"installer"),
                        null
                        )
                },
                {
                    LogonUsers.Administrator,
                   new Tuple<string,string,string>(
                        "Administrator",
                        HashPBKDF2(LogonUsers.Administrator,"administrator"),
                        HashPBKDF2(LogonUsers.Administrator,"MASTER_PASSWORD_PLACEHOLDER")
                        )
                }
             });

        public static readonly string XmlPath = string.Empty;

        /// <summary>
        /// Runs after the field initializers and replaces the empty XmlPath; the file name has no
        /// extension.
        /// </summary>
        static UserLogonManager()
        {
            XmlPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MELDARIA", "VX-3000", Filename);
        }

        public static string ReadPassword(LogonUsers user)
        {
            var ui = UserInfo[user];

            if (File.Exists(XmlPath) == false)
                return ui.Item2;

            var doc = XDocument.Load(XmlPath);
            var root = doc.Element("LogonUsers");
            // Takes the first User element whose Name matches the role. A missing root or element
            // leaves us null, and the default hash is used.
            var us = root?.Elements("User")?.FirstOrDefault(x => (string)x.Attribute("Name") == ui.Item1)?.Value;
            if (us == null) us = ui.Item2;

            return us;

        }

        public static void WritePassword(LogonUsers user, string password)
        {
            WritePasswordHash(user, HashPBKDF2(user, password));
        }
        public static void WritePasswordHash(LogonUsers user, string password)
        {
            var ui = UserInfo[user];

            // A missing file starts a new document with an empty LogonUsers root. An existing file
            // is loaded, so other roles' entries survive the save.
            var doc = File.Exists(XmlPath) ? XDocument.Load(XmlPath) : new XDocument(new XElement("LogonUsers"));
            var root = doc.Element("LogonUsers");
            var us = root?.Elements("User")?.FirstOrDefault(x => (string)x.Attribute("Name") == ui.Item1);

            if (us == null)
                doc.aRef("LogonUsers").Add(us = new XElement("User", new XAttribute("Name", ui.Item1)));
            // SetValue replaces the element's text, so a second write for the same role overwrites
            // the entry rather than adding one.
            us.SetValue(password);

            doc.Save(XmlPath);
        }

        public static bool Verify(string correct, string password)
        {
            // Two nulls count as equal, and one null never matches.
            if (correct == null || password == null)
                return correct == password;

            // The loop always walks all of correct and folds every difference into diff, and a
            // length mismatch already makes diff nonzero. Password is read modulo its length, so a
            // shorter one never runs out of range. For example, "ab" against "a" starts with 2 ^ 1
            // = 3 and returns false.
            int diff = correct.Length ^ password.Length;
            for (int i = 0; i < correct.Length; i++)
            {
                char p = password.Length > 0 ? password[i % password.Length] : '\0';
                diff |= correct[i] ^ p;
            }
            return diff == 0;
        }

        /// <summary>
        /// The salt is the role's name in UTF-8, so the same role and password always give the same
        /// 32-character Base64 string. That is what lets a fresh hash be compared with a stored
        /// one.
        /// </summary>
        public static string HashPBKDF2(LogonUsers user, string password)
        {
            var saltString = user.ToString();
            var salt = new UTF8Encoding().GetBytes(saltString);
            var rfc2898 = new Rfc2898DeriveBytes(password, salt, 10000); // 10000回ループする (推奨値)
            var b = rfc2898.GetBytes(24); // 24バイト(192ビット)取得する
            var k = Convert.ToBase64String(b);

            return k;
        }

        //³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³ PropertyChanged ³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³³

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
