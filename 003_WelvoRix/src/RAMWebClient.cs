/*
 * Downloads a URL's body as a string through one HttpClient shared by all instances.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace WelvoRix
{
    public class RAMWebClient
    {
        private static readonly HttpClient client = new HttpClient();

        public async Task<string> DownloadStringAsync(string url)
        {
            return await client.GetStringAsync(url);
        }
    }
}
