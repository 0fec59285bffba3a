using System;
using System.IO;
using System.Net.Http;

namespace WeddingMgntWCF.Tests
{
    // The started host (README's start command) and the repository it runs from.
    public static class Host
    {
        public const string Url = "http://127.0.0.1:8080/";
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        static readonly HttpClient client = new HttpClient();

        public static string Post(string path, byte[] bytes, string contentType = "application/octet-stream")
        {
            ByteArrayContent body = new ByteArrayContent(bytes);
            body.Headers.TryAddWithoutValidation("Content-Type", contentType);
            HttpResponseMessage response = client.PostAsync(Url + path, body).Result;
            return response.Content.ReadAsStringAsync().Result;
        }
    }
}
