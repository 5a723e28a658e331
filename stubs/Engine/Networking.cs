// Stand-in for Unity's networking (UnityEngine.Networking, WWWForm, JsonUtility), which can't be
// had here: UnityWebRequest sends real HTTP through .NET's HttpClient on a background task, and
// the coroutine waiting on SendWebRequest resumes when the answer is in.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });

        private readonly string url;
        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        private AsyncOperation operation;

        public string method { get; set; }
        public UploadHandlerRaw uploadHandler { get; set; }
        public DownloadHandlerBuffer downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone => operation != null && operation.isDone;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        /// <summary> Sends the form urlencoded when it holds only fields, as multipart/form-data when it holds a file. </summary>
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var content = formData.ToContent();
            var request = new UnityWebRequest(uri, "POST")
            {
                uploadHandler = new UploadHandlerRaw(content.ReadAsByteArrayAsync().Result),
                downloadHandler = new DownloadHandlerBuffer()
            };
            request.SetRequestHeader("Content-Type", content.Headers.ContentType.ToString());
            return request;
        }

        /// <summary> Releases the handlers and their buffers, as the engine frees their native memory. </summary>
        public void Dispose()
        {
            uploadHandler = null;
            downloadHandler = null;
        }

        public void SetRequestHeader(string name, string value)
        {
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public AsyncOperation SendWebRequest()
        {
            operation = new AsyncOperation();
            Task.Run(Send);
            return operation;
        }

        private async Task Send()
        {
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method), url);
                // A body, which is empty without an upload handler, is attached to every request,
                // including GET; Unity sends no body when there is no upload handler.
                message.Content = new ByteArrayContent(uploadHandler?.data ?? Array.Empty<byte>());
                foreach (var header in headers)
                {
                    // HttpClient sets the real Content-Length itself.
                    if (header.Value != null && !header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase) &&
                        !message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    {
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (var response = await client.SendAsync(message))
                {
                    downloadHandler?.Receive(await response.Content.ReadAsByteArrayAsync());
                    if (response.IsSuccessStatusCode)
                    {
                        result = Result.Success;
                    }
                    else
                    {
                        result = Result.ProtocolError;
                        error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                    }
                }
                if (uploadHandler != null)
                {
                    uploadHandler.progress = 1;
                }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                // Every HttpRequestException gets the same text here, and DataProcessingError is
                // never set.
                error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
            }
            operation.done = true;
        }

        public static byte[] GenerateBoundary() =>
            Encoding.ASCII.GetBytes(RandomNumberGenerator.GetString("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", 40));

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }

    public class UploadHandlerRaw
    {
        public byte[] data { get; }

        /// <summary> 0 until the request is sent, then 1. </summary>
        public float progress { get; internal set; }

        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandlerBuffer
    {
        public byte[] data { get; private set; } = Array.Empty<byte>();

        public string text => Encoding.UTF8.GetString(data);

        internal void Receive(byte[] body) => data = body;
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        private readonly List<(string field, byte[] contents, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) =>
            files.Add((fieldName, contents, fileName, mimeType));

        internal HttpContent ToContent()
        {
            if (files.Count == 0)
            {
                return new FormUrlEncodedContent(fields);
            }
            var multipart = new MultipartFormDataContent();
            foreach (var field in fields)
            {
                multipart.Add(new StringContent(field.Value), field.Key);
            }
            foreach (var file in files)
            {
                var part = new ByteArrayContent(file.contents);
                // A null mimeType gets no default here and fails to parse, whereas Unity's
                // AddBinaryData falls back to application/octet-stream.
                part.Headers.ContentType = MediaTypeHeaderValue.Parse(file.mimeType);
                multipart.Add(part, file.field, file.fileName);
            }
            return multipart;
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { PublicFieldsOnly } }
        };

        /// <summary> Public fields only, as Unity does: an object with only properties gives "{}". </summary>
        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);

        /// <summary>
        /// Unlike Unity, this keeps no private fields marked SerializeField and still writes types
        /// Unity's serializer skips, such as dictionaries.
        /// </summary>
        private static void PublicFieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            for (int i = info.Properties.Count - 1; i >= 0; i--)
            {
                if (!(info.Properties[i].AttributeProvider is FieldInfo))
                {
                    info.Properties.RemoveAt(i);
                }
            }
        }
    }
}
