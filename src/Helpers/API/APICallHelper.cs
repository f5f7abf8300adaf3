/*
 * Sends a blocking GET with a Basic or Bearer authorization header and returns the response body
 * as a string. It throws if the status code is not a success code.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace DALTETEC.MoneyTracker.Helpers.API
{
    public class APICallHelper
    {
        /// <summary>
        /// One static client is shared by every instance and every call.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        public string DoHttpGetOnURI(string inUri, string inToken, bool inIsBasicAuth)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, inUri);
            // The flag picks only the scheme name. The token is sent exactly as passed, with no
            // encoding.
            request.Headers.Authorization = new AuthenticationHeaderValue(inIsBasicAuth ? "Basic" : "Bearer", inToken);

            using (HttpResponseMessage response = _httpClient.Send(request))
            {
                response.EnsureSuccessStatusCode();
                using (StreamReader reader = new StreamReader(response.Content.ReadAsStream()))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
