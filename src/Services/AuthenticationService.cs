/*
 * Checks a username and password against the portal's JWT token endpoint and reports only whether
 * the request succeeded.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Launcher.Models;
using System.Text;

namespace Launcher.Services
{
    public class AuthenticationService
    {
        private readonly HttpClient _httpClient;

        public AuthenticationService()
        {
            _httpClient = new HttpClient();
        }

        /// <summary>
        /// Any 2xx response counts as a successful login and the body is not read. A non-success
        /// status or an exception from the request both return false, and the exception's message
        /// is written to the console.
        /// </summary>
        public async Task<bool> LoginAsync(UserModel user)
        {
            var json = JsonConvert.SerializeObject(new { username = user.Username, password = user.Password });
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            
            try
            {
                var response = await _httpClient.PostAsync(Properties.Settings.Default.PortalUrl + "/wp-json/jwt-auth/v1/token", content);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Ошибка: {ex.Message}");
            }

            return false;
        }
    }
}
