/*
 * Wraps one shared HttpClient to call a web API rooted at Settings.BaseURL, using Newtonsoft for
 * JSON in both directions. Each request first checks the connectivity plugin; when offline it
 * sends nothing and hands back its starting value (a new T, an empty list or string, default,
 * null, or the caller's own object) instead of failing. Online, most methods throw an Exception on
 * a non-success status, while GetByteArrayAsync, GetStringAsync, GetURLAsync and both GetListAsync
 * overloads fall back to their starting value. Callers pass a path that is appended to BaseURL by
 * plain string concatenation, except in GetStreamAsync, which hands the url to the client as
 * given.
 */
using CalvaNo.Models;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace CalvaNo.Helpers
{
    public static class SermonNotesAPI
    {
        #region Public Methods
        /// <summary>
        /// Reports the same connectivity state that each request method checks before sending.
        /// </summary>
        public static bool IsOnline()
        {
            return CrossConnectivity.Current.IsConnected;
        }

        public static async Task DeleteAsync(string url)
        {
            // Offline the delete is skipped and the task completes normally, so a caller sees the
            // same outcome as a successful delete.
            if (CrossConnectivity.Current.IsConnected)
            {
                var uri = new Uri(Settings.BaseURL + url);

                var response = await _client.DeleteAsync(uri);

                if (!response.IsSuccessStatusCode)
                {
                    // The exception message is the status reason phrase; the response body is not
                    // read.
                    throw new Exception(response.ReasonPhrase);
                }
            }
        }

        /// <summary>
        /// Sends a GET only for its status: the body is discarded, and a non-success status throws.
        /// </summary>
        public static async Task GetAsync(string url)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var uri = new Uri(Settings.BaseURL + url);
                var response = await _client.GetAsync(uri);

                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(response.ReasonPhrase);
                }
            }
        }

        /// <summary>
        /// Writes the raw response bytes into FileContents of the caller's object and returns that
        /// same instance; offline or on a non-success status it comes back unchanged, with no
        /// exception.
        /// </summary>
        public static async Task<FileContentResult> GetByteArrayAsync(FileContentResult fileContentResult, string url)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var uri = new Uri(Settings.BaseURL + url);
                var response = await _client.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    fileContentResult.FileContents = await response.Content.ReadAsByteArrayAsync();
                }
            }

            return fileContentResult;
        }

        /// <summary>
        /// Streams the body through the shared serializer into T rather than reading it into a
        /// string first; offline the caller gets a freshly constructed T, which is why T needs a
        /// parameterless constructor.
        /// </summary>
        public static async Task<T> GetDataAsync<T>(string url) where T : new()
        {
            var data = new T();

            if (CrossConnectivity.Current.IsConnected)
            {
                var uri = new Uri(Settings.BaseURL + url);
                var response = await _client.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    using (Stream stream = await response.Content.ReadAsStreamAsync())
                    using (StreamReader reader = new StreamReader(stream))
                    using (JsonTextReader jsonReader = new JsonTextReader(reader))
                    {
                        data = _serializer.Deserialize<T>(jsonReader);
                    }
                }
                else
                {
                    throw new Exception(response.ReasonPhrase);
                }
            }

            return data;
        }

        /// <summary>
        /// Throws with the reason phrase on a non-success status; in the other cases it returns the
        /// T constructed at the start.
        /// </summary>
        public static async Task<T> GetDataFromByteArrayAsync<T>(string url) where T : new()
        {
            var data = new T();

            if (CrossConnectivity.Current.IsConnected)
            {
                var uri = new Uri(Settings.BaseURL + url);
                var response = await _client.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    var byteArray = await response.Content.ReadAsByteArrayAsync();
                }
                else
                {
                    throw new Exception(response.ReasonPhrase);
                }
            }

            return data;
        }

        /// <summary>
        /// The caller receives the open response stream and is responsible for disposing it;
        /// offline the result is null.
        /// </summary>
        public static async Task<Stream> GetStreamAsync(string url)
        {
            Stream result = null;

            if (CrossConnectivity.Current.IsConnected)
            {
                return await _client.GetStreamAsync(url);
            }

            return result;
        }

        /// <summary>
        /// Expects the body to be a JSON string literal and returns its unescaped text, so a body
        /// of "abc" with quotes yields abc; offline or on a non-success status it returns the empty
        /// string.
        /// </summary>
        public static async Task<string> GetStringAsync(string url)
        {
            string content = "";

            if (CrossConnectivity.Current.IsConnected)
            {
                var uri = new Uri(Settings.BaseURL + url);
                var response = await _client.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    using (Stream stream = await response.Content.ReadAsStreamAsync())
                    using (StreamReader reader = new StreamReader(stream))
                    using (JsonTextReader jsonReader = new JsonTextReader(reader))
                    {
                        content = _serializer.Deserialize<String>(jsonReader);
                    }
                }
            }

            return content;
        }

        /// <summary>
        /// Trims exactly one character from each end of the raw body, the quotes of a JSON string,
        /// without unescaping anything in between, so a body of "logo.png" with quotes yields
        /// logo.png.
        /// </summary>
        public static async Task<string> GetAzureImageStringAsync<T>(string url)
        {
            string content = "";

            if (CrossConnectivity.Current.IsConnected)
            {
                var uri = new Uri(Settings.BaseURL + url);
                var response = await _client.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    var cResult = await response.Content.ReadAsStringAsync();
                    content = cResult.Substring(1, cResult.Length - 2);
                }
                else
                {
                    throw new Exception(response.ReasonPhrase);
                }
            }

            return content;
        }

        /// <summary>
        /// Returns the raw body text unchanged, quotes included; offline and non-success both give
        /// the empty string.
        /// </summary>
        public static async Task<string> GetURLAsync<T>(string url)
        {
            string content = "";

            if (CrossConnectivity.Current.IsConnected)
            {
                var uri = new Uri(Settings.BaseURL + url);
                var response = await _client.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    content = await response.Content.ReadAsStringAsync();
                }
            }

            return content;
        }

        public static async Task<List<T>> GetListAsync<T>(string url) where T : new()
        {
            var list = new List<T>();

            if (CrossConnectivity.Current.IsConnected)
            {
                // The Uri is built outside the try, so a malformed address still throws to the
                // caller while send, read and parse failures below do not.
                var uri = new Uri(Settings.BaseURL + url);

                // Any exception here is swallowed, so a network or JSON failure is
                // indistinguishable from an empty result.
                try
                {
                    var response = await _client.GetAsync(uri);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();

                        // An empty body keeps the empty list instead of being handed to the
                        // deserializer.
                        if (content.Length > 0)
                        {
                            list = JsonConvert.DeserializeObject<List<T>>(content);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return list;
        }

        /// <summary>
        /// Same contract as the GET overload, but POSTs data as UTF-8 JSON and reads the list from
        /// the response.
        /// </summary>
        public static async Task<List<T>> GetListAsync<T, TData>(string url, TData data) where T : new()
        {
            var list = new List<T>();

            if (CrossConnectivity.Current.IsConnected)
            {
                var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

                var uri = new Uri(Settings.BaseURL + url);

                try
                {
                    var response = await _client.PostAsync(uri, content);

                    if (response.IsSuccessStatusCode)
                    {
                        var cResult = await response.Content.ReadAsStringAsync();

                        if (cResult.Length > 0)
                        {
                            list = JsonConvert.DeserializeObject<List<T>>(cResult);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return list;
        }

        /// <summary>
        /// Binds T to object, so SerializeObject works from the runtime type and sends all of the
        /// object's serializable properties.
        /// </summary>
        public static async Task UpdateDataAsync(string url, object data)
        {
            await UpdateDataAsync<object>(url, data);
        }

        /// <summary>
        /// POSTs data as JSON and ignores any response body; a non-success status throws with the
        /// reason phrase.
        /// </summary>
        public static async Task UpdateDataAsync<T>(string url, T data) where T : class
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

                var uri = new Uri(Settings.BaseURL + url);

                var response = await _client.PostAsync(uri, content);

                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(response.ReasonPhrase);
                }
            }
        }

        public static async Task<TReturnType> UpdateDataReturnTypeAsync<TReturnType>(string url, object data)
        {
            return await UpdateDataReturnTypeAsync<object, TReturnType>(url, data);
        }

        public static async Task<TReturnType> UpdateDataReturnTypeAsync<T, TReturnType>(string url, T data) where T : class
        {
            // Stays default(TReturnType), e.g. null for a class or 0 for an int, when offline.
            var newData = default(TReturnType);

            if (CrossConnectivity.Current.IsConnected)
            {
                var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

                var uri = new Uri(Settings.BaseURL + url);

                var response = await _client.PostAsync(uri, content);

                // The body is read before the status check so that on failure the server's own
                // text becomes the exception message instead of the reason phrase.
                var responseContent = await response.Content.ReadAsStringAsync();

                if (response.IsSuccessStatusCode)
                {
                    newData = JsonConvert.DeserializeObject<TReturnType>(responseContent);
                }
                else
                {
                    throw new Exception(responseContent);
                }
            }

            return newData;
        }
        #endregion

        #region Fields
        /// <summary>
        /// A single client and serializer serve all calls for the life of the process.
        /// </summary>
        static HttpClient _client = new HttpClient();
        static JsonSerializer _serializer = new JsonSerializer();
        #endregion
    }
}
