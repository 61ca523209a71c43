/*
 * Holds one set of login details and maps it to and from the application's saved settings:
 * SaveCredentials writes and saves them, and LoadCredentials reads them back into a new instance.
 * HasLoggedOut is static and kept only in memory.
 */
using Launcher;

namespace Launcher.Models
{
    public class UserModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }
        public bool AutoLogin { get; set; }
        public static bool HasLoggedOut { get; set; } = false;

        public void SaveCredentials()
        {
            Properties.Settings.Default.Username = Username;
            // When RememberMe is off the stored password is cleared, so the next LoadCredentials
            // returns an empty one.
            Properties.Settings.Default.Password = RememberMe ? Password : string.Empty;
            Properties.Settings.Default.RememberMe = RememberMe;
            Properties.Settings.Default.AutoLogin = AutoLogin;
            Properties.Settings.Default.Save();
        }

        public static UserModel LoadCredentials()
        {
            return new UserModel
            {
                Username = Properties.Settings.Default.Username,
                Password = Properties.Settings.Default.Password,
                RememberMe = Properties.Settings.Default.RememberMe,
                AutoLogin = Properties.Settings.Default.AutoLogin
            };
        }
    }
}
