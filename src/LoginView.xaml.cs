/*
 * Collects or restores login details, checks them with AuthenticationService, and on success saves
 * them and shows the main window. The constructor loads the saved settings and may start an
 * automatic login before the window is even shown. Both that path and the Login button go through
 * AttemptLogin. IsSuccessfulLogin is the flag that the Closing handler and MainWindow's logout
 * read to decide whether to shut the application down.
 */
using System;
using System.Windows;
using Launcher.Models;
using Launcher.Services;

namespace Launcher
{
    public partial class LoginView : Window
    {
        private readonly AuthenticationService _authenticationService;
        public bool IsSuccessfulLogin { get; private set; } = false;

        public LoginView()
        {
            InitializeComponent();
            _authenticationService = new AuthenticationService();
            LoadUserCredentials();

            Closing += LoginView_Closing;
        }

        private void LoginView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing without a successful login ends the whole application; AttemptLogin sets the
            // flag before calling Close, so a successful close passes through.
            if (!IsSuccessfulLogin)
            {
                Application.Current.Shutdown();
            }
        }

        private void LoadUserCredentials()
        {
            var user = UserModel.LoadCredentials();

            if (user.RememberMe)
            {
                usernameTextBox.Text = user.Username;
                passwordBox.Password = user.Password;
                rememberMeCheckBox.IsChecked = user.RememberMe;
                autoLoginCheckBox.IsChecked = user.AutoLogin;

                // HasLoggedOut is static and never saved, so auto-login is held back only for the
                // rest of this process after a logout.
                if (user.AutoLogin && !UserModel.HasLoggedOut)
                {
                    AttemptLogin(user);
                }
            }
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            var user = new UserModel
            {
                Username = usernameTextBox.Text,
                Password = passwordBox.Password,
                RememberMe = rememberMeCheckBox.IsChecked.GetValueOrDefault(),
                AutoLogin = autoLoginCheckBox.IsChecked.GetValueOrDefault()
            };

            AttemptLogin(user);
        }

        private async void AttemptLogin(UserModel user)
        {
            bool isSuccess = await _authenticationService.LoginAsync(user);

            if (isSuccess)
            {
                // This must be set before Close below, otherwise the Closing handler would shut
                // the application down.
                IsSuccessfulLogin = true;
                user.SaveCredentials();

                ShowMainWindow();
                Close();
            }
            else
            {
                MessageBox.Show("Ошибка авторизации. Проверьте введенные данные.");
            }
        }

        private void ShowMainWindow()
        {
            // Reuses the existing window when the application's MainWindow is a MainWindow, as
            // when logout has only hidden it, and creates one only otherwise.
            MainWindow main = Application.Current.MainWindow as MainWindow;
            if (main == null)
            {
                main = new MainWindow();
                Application.Current.MainWindow = main;
            }
            main.Show();
        }
    }
}
