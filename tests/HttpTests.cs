/*
 * Integration tests for GeneralHttpUtility and GeneralWebRequestUtility that send requests to
 * StandInServer and read its answer as JSON describing what arrived: method, path, query, headers,
 * form fields, body and uploaded files. Run drives each request's coroutine through the engine's
 * frame loop on one shared runner until it ends, so callbacks have fired before the asserts. A
 * missing path and a closed port exercise the error callbacks. Static state such as userSession
 * and the stored token is set by the tests that use it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Backend;
using UnityEngine;
using Xunit;
using static Example.Scene;
using static GeneralBehaviour.GeneralHttpUtility;

namespace GeneralBehaviour.Tests
{
    public class HttpTests
    {
        /// <summary>
        /// Any MonoBehaviour can host coroutines; this empty one exists only for that.
        /// </summary>
        private class Runner : MonoBehaviour
        {
        }

        /// <summary>
        /// Only the public field reaches the request body: the answers expect {"user":"张三"} with no
        /// Age.
        /// </summary>
        public class Payload
        {
            public string user = "张三";
            public int Age { get; set; } = 3;
        }

        /// <summary>
        /// Both are static, so the server is started and the runner built once for all tests in the
        /// class.
        /// </summary>
        private static readonly string host = StandInServer.Start();
        private static readonly MonoBehaviour runner = Make("Runner", null, typeof(Runner)).GetComponent<Runner>();
        private const string TEXT = HandleType.kHttpTEXT;

        /// <summary> Runs the request's coroutine to its end, as a caller's StartCoroutine would. </summary>
        private static void Run(IEnumerator routine)
        {
            bool finished = false;
            // Then runs the request as a nested routine and sets the flag only after it returns;
            // RunUntil gives up at 10, and the assert fails if the flag is still false.
            runner.StartCoroutine(Then(routine, () => finished = true));
            Assert.True(Engine.RunUntil(() => finished, 10));
        }

        private static IEnumerator Then(IEnumerator routine, Action done)
        {
            yield return routine;
            done();
        }

        /// <summary>
        /// Callbacks hand back the answer as an object and ToString gives its text, so byte answers
        /// must be decoded first.
        /// </summary>
        private static JsonElement Json(object answer) => JsonDocument.Parse(answer.ToString()).RootElement;

        /// <summary>
        /// A missing header gives "" rather than null, and values are URL-decoded so that headers
        /// such as 模型 compare as plain text.
        /// </summary>
        private static string Header(JsonElement answer, string name) =>
            answer.GetProperty("headers").TryGetProperty(name, out var value) ? WebUtility.UrlDecode(value.GetString()) : "";

        /// <summary>
        /// Unlike Header, a missing form field gives null.
        /// </summary>
        private static string Form(JsonElement answer, string field) =>
            answer.GetProperty("form").TryGetProperty(field, out var value) ? value.GetString() : null;

        private static string ClosedPort()
        {
            // Port 0 lets the system pick a free port, and stopping the listener leaves nothing
            // there, so a request to it fails to connect.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return $"http://127.0.0.1:{port}/api/x";
        }

        [Fact]
        public void GetSendsTokenAndSessionAndHandsBackTextOrBytes()
        {
            object text = null, bytes = null, other = null;
            string error = null;
            // userSession is static and arrives as the Cookie header; the finally resets it so
            // later tests send none.
            userSession = "SESSION=abc";
            try
            {
                Run(RequestGet(host + "/api/items?id=1", r => text = r, TEXT, "tok"));
                Run(RequestGet(host + "/api/items", r => bytes = r, HandleType.kHttpBYTE, ""));
                // The handle type JSON gives neither an answer nor an error, as the nulls below
                // show.
                Run(RequestGet(host + "/api/items", r => other = r, "JSON", "", e => error = e));
            }
            finally
            {
                userSession = "";
            }
            var answer = Json(text);
            Assert.Equal("?id=1", answer.GetProperty("query").GetString());
            Assert.Equal("tok", Header(answer, "Authorization"));
            Assert.Equal("SESSION=abc", Header(answer, "Cookie"));
            // An empty token leaves Authorization empty or absent; Header gives "" either way.
            Assert.Equal("", Header(Json(Encoding.UTF8.GetString((byte[])bytes)), "Authorization"));
            Assert.Null(other);
            Assert.Null(error);
        }

        [Fact]
        public void GetErrorsReachTheErrorCallback()
        {
            var errors = new List<string>();
            object answer = null;
            Run(RequestGet(host + "/missing", r => answer = r, TEXT, "", errors.Add));
            Run(RequestGet(ClosedPort(), r => answer = r, TEXT, "", errors.Add));
            Assert.Null(answer);
            // A 404 reaches the error callback as the status line, and a refused connection as
            // some non-empty message.
            Assert.Equal("HTTP/1.1 404 Not Found", errors[0]);
            Assert.False(string.IsNullOrEmpty(errors[1]));
        }

        [Fact]
        public void PostsSendJsonBytesAndFormsAndFriendlyMessagesOn404()
        {
            var answers = new List<JsonElement>();
            Run(RequestPost(host + "/api/save", "{\"name\":\"张三\"}", r => answers.Add(Json(r)), TEXT, "tok"));
            Run(RequestPost(host + "/api/bytes", Encoding.UTF8.GetBytes("raw"), r => answers.Add(Json(r)), TEXT, ""));
            Run(RequestPostWithoutData(host + "/api/ping", r => answers.Add(Json(r)), TEXT, "tok"));
            Run(RequestPostWithFormData(host + "/api/form", "a=1&b=二", r => answers.Add(Json(r)), TEXT, ""));
            Assert.Equal("{\"name\":\"张三\"}", answers[0].GetProperty("body").GetString());
            // The Content-Type is sent with this exact casing.
            Assert.Equal("Application/json", Header(answers[0], "Content-Type"));
            Assert.Equal("tok", Header(answers[0], "Authorization"));
            Assert.Equal("raw", answers[1].GetProperty("body").GetString());
            // Posting without data sends the token both in Authorization and in a token header.
            Assert.Equal(new[] { "tok", "tok" }, new[] { Header(answers[2], "Authorization"), Header(answers[2], "token") });
            Assert.Equal(new[] { "1", "二" }, new[] { Form(answers[3], "a"), Form(answers[3], "b") });

            var errors = new List<string>();
            // The success callback may be null; on a 404 the string and byte posts each report a
            // fixed message instead of the status line, and the two messages differ.
            Run(RequestPost(host + "/missing", "{}", null, TEXT, "", errors.Add));
            Run(RequestPost(host + "/missing", new byte[1], null, TEXT, "", errors.Add));
            Run(RequestPostWithFormData(ClosedPort(), "a=1", null, TEXT, "", errors.Add));
            Assert.Equal("网络连接失败，请检查网络，或联系管理员。", errors[0]);
            Assert.Equal("服务器当前不在线，或您的IP未在服务区域。", errors[1]);
            Assert.False(string.IsNullOrEmpty(errors[2]));
        }

        [Fact]
        public void UploadFileSendsTheWholeFileWithItsHeadersAndStoredToken()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "a.bin");
            File.WriteAllBytes(file, RandomNumberGenerator.GetBytes(3000));
            var progress = new List<float>();
            JsonElement answer = default;
            // UploadFile is passed no token and sends the one stored here.
            GeneralWebRequestUtility.SetToken("tok");
            // The dir header comes from models/a.bin as models, and size is sent as the text 3000.
            Run(UploadFile(host + "/api/upload", file, "模型", "展示", "models/a.bin", 3000, progress.Add, node => answer = Json(node)));

            var sent = answer.GetProperty("files")[0];
            Assert.Equal(new object[] { "file", "a.bin", 3000 },
                new object[] { sent.GetProperty("field").GetString(), sent.GetProperty("fileName").GetString(), sent.GetProperty("length").GetInt32() });
            Assert.Equal(new[] { "models", "模型", "展示", "3000", "tok" },
                new[] { "dir", "category", "name", "size", "Authorization" }.Select(h => Header(answer, h)));
            Assert.NotEmpty(progress);

            string failed = null;
            // Defaults fill the other arguments; a 404 reaches failedAction with some text.
            Run(UploadFile(host + "/missing", file, failedAction: text => failed = text));
            Assert.NotNull(failed);
        }

        [Fact]
        public void FolderAndBundleUploadsSendEveryFileOnceAndOnlyTheMainOneWithNameAndSize()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            var folder = Directory.CreateDirectory(Path.Combine(root, "model")).FullName;
            File.WriteAllText(Path.Combine(folder, "main.ab"), "12345");
            File.WriteAllText(Path.Combine(folder, "shot.png"), "123");
            File.WriteAllText(Directory.CreateDirectory(Path.Combine(folder, "v1.2")).FullName + "/b.txt", "12");
            var answers = new List<JsonElement>();
            // The relative path, which only Windows turns into the dir header, shows in the log.
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            Run(UploadFolder(host + "/api/upload", folder, "默认", "Show", "main.ab", null, node => answers.Add(Json(node))));
            Console.SetOut(console);
            Assert.Contains("传附带文件：model\\v1.2\\b.txt", log.ToString());
            // Each file is uploaded once, in no fixed order, so the names are sorted before
            // comparing.
            Assert.Equal(new[] { "b.txt", "main.ab", "shot.png" }, answers.Select(a => a.GetProperty("files")[0].GetProperty("fileName").GetString()).OrderBy(n => n));
            // Only the main file carries name and size, and size counts the whole folder: main.ab
            // 5 + shot.png 3 + b.txt 2 = 10 bytes.
            Assert.Equal(new[] { "main.ab Show 10" },
                answers.Where(a => Header(a, "name") != "").Select(a => $"{a.GetProperty("files")[0].GetProperty("fileName").GetString()} {Header(a, "name")} {Header(a, "size")}"));

            var bundle = Directory.CreateDirectory(Path.Combine(root, "bundle")).FullName;
            File.WriteAllText(Path.Combine(bundle, "loose.txt"), "12");
            foreach (var platform in new[] { "Windows", "WebGL", "Android" })
            {
                File.WriteAllText(Directory.CreateDirectory(Path.Combine(bundle, platform)).FullName + "/m.ab", "123");
            }
            answers.Clear();
            Run(UploadBundleFile(host + "/api/upload", bundle, "默认", "Show", "m.ab", null, node => answers.Add(Json(node))));
            // Loose files go up under the folder's own name, then each platform subfolder follows,
            // in the order Windows, WebGL, Android.
            Assert.Equal(new[] { "bundle", "bundle/Windows", "bundle/WebGL", "bundle/Android" }, answers.Select(a => Header(a, "dir")));
            // Only Android's m.ab carries name and size, and size counts all bundle bytes:
            // loose.txt 2 + three m.ab of 3 each = 11.
            Assert.Equal(new[] { "bundle/Android Show 11" },
                answers.Where(a => Header(a, "name") != "").Select(a => $"{Header(a, "dir")} {Header(a, "name")} {Header(a, "size")}"));
        }

        [Fact]
        public void FormUploadsPutQueryFieldsAndMd5InTheFormOrKeepThemInTheAddress()
        {
            var bytes = Encoding.UTF8.GetBytes("%PDF-1.4 test");
            var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "doc.pdf");
            File.WriteAllBytes(file, bytes);
            var answers = new List<JsonElement>();
            // With the flag set, the query fields x and y go into the form beside fileMD5.
            Run(UploadBytesByFormData(host + "/api/form?x=1&y=二", bytes, "a.pdf", true, null, node => answers.Add(Json(node))));
            Run(UploadBytesByUrlForm(host + "/api/form", bytes, "b.pdf", null, node => answers.Add(Json(node))));
            // Here the flag is false, so the form gets x but no fileMD5.
            Run(UploadFileByFormData(host + "/api/form?x=2", file, false, null, node => answers.Add(Json(node))));
            // The URL-form upload keeps the query in the address and puts none of it in the form.
            Run(UploadFileByUrlForm(host + "/api/form?x=3", file, null, node => answers.Add(Json(node))));

            // CalculateMD5 gives the uppercase hex of the MD5 hash, as Convert.ToHexString does.
            Assert.Equal(Convert.ToHexString(MD5.HashData(bytes)), CalculateMD5(bytes));
            Assert.Equal(new[] { "1", "二", CalculateMD5(bytes) }, new[] { Form(answers[0], "x"), Form(answers[0], "y"), Form(answers[0], "fileMD5") });
            Assert.Equal(new[] { "2", null }, new[] { Form(answers[2], "x"), Form(answers[2], "fileMD5") });
            Assert.Equal("?x=3", answers[3].GetProperty("query").GetString());
            Assert.Null(Form(answers[3], "x"));
            Assert.Equal(new[] { "a.pdf", "b.pdf", "doc.pdf", "doc.pdf" }, answers.Select(a => a.GetProperty("files")[0].GetProperty("fileName").GetString()));
            Assert.All(answers, a => Assert.Equal(bytes.Length, a.GetProperty("files")[0].GetProperty("length").GetInt32()));

            answers.Clear();
            // With the flag false, a form upload whose address has no query, or has a second '?',
            // calls neither callback, so nothing is added.
            Run(UploadBytesByFormData(host + "/api/form", bytes, "a.pdf", false, null, node => answers.Add(Json(node)), text => answers.Add(default)));
            Run(UploadFileByFormData(host + "/api/form?x=1?y=2", file, false, null, node => answers.Add(Json(node)), text => answers.Add(default)));
            Assert.Empty(answers);
        }

        [Fact]
        public void RequestsJoinHostAndPathAndSendPublicFieldsWithTheToken()
        {
            Assert.Equal("http://h/a/b", GeneralWebRequestUtility.CombineHostUrlAndRelativeUrl("http://h/", "/a/ b\n"));
            Assert.Equal("http://h/a", GeneralWebRequestUtility.CombineHostUrlAndRelativeUrl("http://h", "a"));
            Assert.Equal("http://h/a", GeneralWebRequestUtility.CombineHostUrlAndRelativeUrl("http://h/", "a"));

            GeneralWebRequestUtility.SetHostUrl(host + "/");
            GeneralWebRequestUtility.SetToken("tok");
            var answers = new List<JsonElement>();
            // Request starts its coroutine on runner itself, so RunUntil waits for all four
            // answers, which may come in any order.
            GeneralWebRequestUtility.Request(runner, "/api/user", GeneralWebRequestUtility.MethodType.Post, new Payload(), r => answers.Add(Json(r)), TEXT);
            // The last argument false leaves the token out, giving the key with an empty
            // Authorization.
            GeneralWebRequestUtility.Request(runner, "api/user", GeneralWebRequestUtility.MethodType.Post, new Payload(), r => answers.Add(Json(r)), TEXT, false);
            GeneralWebRequestUtility.Request(runner, "api/user", GeneralWebRequestUtility.MethodType.Post, "{\"id\":7}", r => answers.Add(Json(r)), TEXT);
            // A GET sends no body even when data is given, but it still sends the token.
            GeneralWebRequestUtility.Request(runner, "api/user", GeneralWebRequestUtility.MethodType.GET, "{\"id\":7}", r => answers.Add(Json(r)), TEXT);
            Assert.True(Engine.RunUntil(() => answers.Count == 4, 10));

            var byBody = answers.ToDictionary(a => a.GetProperty("method").GetString() + " " + a.GetProperty("body").GetString() + " " + Header(a, "Authorization"));
            // Keys are sorted ordinally so the comparison does not depend on arrival order.
            Assert.Equal(new[] { "GET  tok", "POST {\"id\":7} tok", "POST {\"user\":\"张三\"} ", "POST {\"user\":\"张三\"} tok" }, byBody.Keys.OrderBy(k => k, StringComparer.Ordinal));
            // A relative path reaches /api/user whether or not it has a leading slash.
            Assert.All(answers, a => Assert.Equal("/api/user", a.GetProperty("path").GetString()));
        }
    }
}
