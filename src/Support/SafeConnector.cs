/*
 * Sends HTTP requests to a CORE API through one HttpClient whose handler keeps cookies, so a
 * cookie set by one response goes out with later requests. Every public method ends in
 * SendCheckedAsync. It builds a request for each attempt, sends any body as JSON with the chosen
 * settings, and retries on HttpRequestException. It turns a non-success status into an
 * HttpRequestException that carries the status, path and response text. The typed calls then parse
 * the returned text with the same settings.
 */
#region

using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;

#endregion

namespace CORE.Support
{
    /// <summary>
    /// The HTTP connection of CoreConnectionV8 to a CORE server. One HttpClient keeps the cookies,
    /// so the session cookie set at login rides on every later call. Paths are relative to the
    /// CORE API location; bodies go as JSON. Transient failures are retried a few times.
    /// </summary>
    public class SafeConnector
    {
        private readonly HttpClient _client;
        private readonly JsonSerializerSettings _jsonSettings;

        /// <summary>
        /// The pipeline is static, so every instance shares it. It makes up to three retries after
        /// the first try, only on HttpRequestException, with exponential delays from 200 ms (about
        /// 200, 400 and 800 ms). A bad status is thrown after the pipeline returns, so it is not
        /// retried.
        /// </summary>
        private static readonly ResiliencePipeline Retry = new ResiliencePipelineBuilder()
            .AddRetry(new RetryStrategyOptions
            {
                ShouldHandle = new PredicateBuilder().Handle<HttpRequestException>(),
                MaxRetryAttempts = 3,
                Delay = TimeSpan.FromMilliseconds(200),
                BackoffType = DelayBackoffType.Exponential
            })
            .Build();

        /// <param name="sessionInfo">the session of the caller; the session itself rides in the cookie</param>
        /// <param name="useHandlerJson">send bodies with the library's own JSON settings (FileStorage.SerializerSettings)</param>
        public SafeConnector(string sessionInfo, string coreApiLocation, bool useHandlerJson = false)
        {
            if (!coreApiLocation.EndsWith("/")) coreApiLocation += "/";
            var handler = new HttpClientHandler { CookieContainer = new CookieContainer(), UseCookies = true };
            _client = new HttpClient(handler) { BaseAddress = new Uri(coreApiLocation) };
            _jsonSettings = useHandlerJson ? FileStorage.SerializerSettings : new JsonSerializerSettings();
        }

        public async Task<T> GetAsync<T>(string path) => Parse<T>(await GetAsync(path));

        public Task<string> GetAsync(string path) => SendAsync(HttpMethod.Get, path, null);

        public async Task<T> PostAsync<T>(string path, object body) => Parse<T>(await PostAsync(path, body));

        public Task<string> PostAsync(string path, object body) => SendAsync(HttpMethod.Post, path, body);

        public Task<string> PutAsync(string path, object body) => SendAsync(HttpMethod.Put, path, body);

        public Task<string> DeleteAsync(string path) => SendAsync(HttpMethod.Delete, path, null);

        public async Task<byte[]> GetByteArrayAsync(string path)
        {
            using (var response = await SendCheckedAsync(HttpMethod.Get, path, null))
                return await response.Content.ReadAsByteArrayAsync();
        }

        private async Task<string> SendAsync(HttpMethod method, string path, object body)
        {
            using (var response = await SendCheckedAsync(method, path, body))
                return await response.Content.ReadAsStringAsync();
        }

        private async Task<HttpResponseMessage> SendCheckedAsync(HttpMethod method, string path, object body)
        {
            var response = await Retry.ExecuteAsync(async token =>
            {
                // A new message is built on every attempt because HttpClient refuses to send the
                // same HttpRequestMessage twice.
                var request = new HttpRequestMessage(method, path);
                if (body != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body, _jsonSettings), Encoding.UTF8, "application/json");
                return await _client.SendAsync(request, token);
            }, CancellationToken.None);

            if (!response.IsSuccessStatusCode)
            {
                // The body text is read before the response is disposed. The exception keeps the
                // status code so callers can test it.
                var text = await response.Content.ReadAsStringAsync();
                response.Dispose();
                throw new HttpRequestException($"{(int)response.StatusCode} {response.StatusCode} from {path}: {text}", null, response.StatusCode);
            }
            // The caller owns the successful response and must dispose it; both callers here do so
            // with using.
            return response;
        }

        private T Parse<T>(string text)
        {
            // An empty or whitespace body gives default(T), such as null for a class or 0 for int,
            // instead of a deserializer error.
            if (string.IsNullOrWhiteSpace(text)) return default(T);
            return JsonConvert.DeserializeObject<T>(text, _jsonSettings);
        }
    }
}
