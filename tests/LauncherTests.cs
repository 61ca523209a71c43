/*
 * Tests credential persistence through the shared Settings.Default, and login against a portal
 * process started on a free loopback port. The login test first expects failure with nothing
 * listening on that port. It then starts Portal.dll there and waits until the port accepts TCP
 * connections. Finally it expects success with the right password and failure with a wrong one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Launcher.Models;
using Launcher.Properties;
using Launcher.Services;
using Xunit;

namespace Launcher.Tests
{
    // One class, so that the tests that share Settings.Default run one after the other.
    public class LauncherTests
    {
        [Fact]
        public void RememberMe_SavedCredentialsComeBackOnTheNextStart()
        {
            new UserModel { Username = "arthas", Password = "frostmourne", RememberMe = true, AutoLogin = true }.SaveCredentials();
            // Reload drops the in-memory values and rereads the stored ones, so the load below
            // sees what was actually persisted.
            Settings.Default.Reload();

            var user = UserModel.LoadCredentials();

            Assert.Equal(("arthas", "frostmourne", true, true), (user.Username, user.Password, user.RememberMe, user.AutoLogin));

            new UserModel { Username = "arthas", Password = "frostmourne", RememberMe = false }.SaveCredentials();
            Settings.Default.Reload();

            Assert.Equal("", UserModel.LoadCredentials().Password);
        }

        [Fact]
        public async Task Login_SucceedsOnlyWithAnAccountOfTheRunningPortal()
        {
            var service = new AuthenticationService();
            var account = new UserModel { Username = "jaina", Password = "theramore" };
            int port = FreePort();
            // The indexer is used because PortalUrl has no setter; the change lives only in memory
            // and aims the service at this port.
            Settings.Default["PortalUrl"] = "http://127.0.0.1:" + port;

            Assert.False(await service.LoginAsync(account));

            using (var portal = Process.Start("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Portal.dll")}\" --urls http://127.0.0.1:{port}"))
            {
                try
                {
                    WaitForPort(port);
                    Assert.True(await service.LoginAsync(account));
                    Assert.False(await service.LoginAsync(new UserModel { Username = "jaina", Password = "frostmourne" }));
                }
                finally
                {
                    // Killing the portal in finally keeps it from outliving a failed assertion and
                    // holding the port.
                    portal.Kill();
                }
            }
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the system pick an unused port, which is read back and
            // released for the portal.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WaitForPort(int port)
        {
            // Each failed connect before i reaches 100 sleeps 100 ms. The 101st failure escapes
            // the filter, so the test gives up after about ten seconds.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return;
                    }
                }
                catch (SocketException) when (i < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
