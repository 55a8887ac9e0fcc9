using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Helper.Tests
{
    public class UserLogonManagerTests
    {
        // As the logon dialog checks it: the stored hash (the built-in one while no users file
        // exists) against the typed password hashed for the chosen role.
        [Fact]
        public void BuiltInPasswordLogsOnOnlyItsOwnRole()
        {
            Assert.False(File.Exists(UserLogonManager.XmlPath), "a users file exists at " + UserLogonManager.XmlPath);

            var stored = UserLogonManager.ReadPassword(LogonUsers.Installer);

            Assert.True(UserLogonManager.Verify(stored, UserLogonManager.HashPBKDF2(LogonUsers.Installer, "installer")));
            Assert.False(UserLogonManager.Verify(stored, UserLogonManager.HashPBKDF2(LogonUsers.Installer, "administrator")));
            Assert.False(UserLogonManager.Verify(stored, UserLogonManager.HashPBKDF2(LogonUsers.Administrator, "installer")));
        }

        // Stored hashes stay valid only while the hash is PBKDF2-SHA1, role name as salt, 10000
        // rounds, 24 bytes in Base64.
        [Fact]
        public void HashIsPbkdf2Sha1SaltedWithTheRoleName()
        {
            var expected = System.Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes("secret"), Encoding.UTF8.GetBytes("Installer"), 10000, HashAlgorithmName.SHA1, 24));

            Assert.Equal(expected, UserLogonManager.HashPBKDF2(LogonUsers.Installer, "secret"));
            Assert.Equal(32, expected.Length);
        }

        [Fact]
        public void VerifyRejectsNullsShorterAndEmptyPasswords()
        {
            Assert.True(UserLogonManager.Verify(null, null));
            Assert.False(UserLogonManager.Verify("abc", null));
            Assert.False(UserLogonManager.Verify(null, "abc"));
            Assert.False(UserLogonManager.Verify("abcabc", "abc"));
            Assert.False(UserLogonManager.Verify("abc", "abcabc"));
            Assert.False(UserLogonManager.Verify("abc", ""));
            Assert.False(UserLogonManager.Verify("abc", "abd"));
        }

        // Screens bind to the Is* flags, which rank by the enum order.
        [Fact]
        public void RoleGrantsItsRankAndTheRanksBelowAndNotifiesTheFlags()
        {
            var changed = new List<string>();
            var manager = new UserLogonManager();
            manager.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            manager.User = LogonUsers.Installer;

            Assert.True(manager.IsAdvancedEndUser);
            Assert.True(manager.IsInstaller);
            Assert.False(manager.IsAdministrator);
            Assert.Equal(new[] { "User", "IsAdvancedEndUser", "IsInstaller", "IsAdministrator" }, changed);
        }
    }
}
