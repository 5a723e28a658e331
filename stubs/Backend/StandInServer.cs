// Stand-in for the game's backend, which can't be had here: a small server on 127.0.0.1 and a free
// port. Under /api/ it answers 200 with JSON of what it received; any other path answers 404.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Backend
{
    public static class StandInServer
    {
        private static readonly string[] echoedHeaders = { "Content-Type", "Content-Length", "Authorization", "token", "Cookie", "dir", "category", "name", "size" };
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary> Starts the server and gives its address, such as http://127.0.0.1:40123. </summary>
        public static string Start()
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            var app = builder.Build();
            app.Map("/api/{**path}", Echo);
            app.StartAsync().Wait();
            return app.Urls.First();
        }

        private static async Task Echo(HttpContext context)
        {
            var request = context.Request;
            var answer = new Dictionary<string, object>
            {
                ["method"] = request.Method,
                ["path"] = request.Path.Value,
                ["query"] = request.QueryString.Value,
                ["headers"] = echoedHeaders.Where(h => request.Headers.ContainsKey(h)).ToDictionary(h => h, h => request.Headers[h].ToString())
            };
            if (request.HasFormContentType)
            {
                var form = await request.ReadFormAsync();
                answer["form"] = form.ToDictionary(f => f.Key, f => f.Value.ToString());
                answer["files"] = form.Files.Select(f => new { field = f.Name, fileName = f.FileName, length = f.Length });
            }
            else
            {
                answer["body"] = await new StreamReader(request.Body).ReadToEndAsync();
            }
            await context.Response.WriteAsJsonAsync(answer, options);
        }
    }
}
