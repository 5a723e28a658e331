/*
 * Wraps UnityWebRequest in coroutines that must be run through StartCoroutine. The GET and POST
 * calls hand the response to a callback as a string or a byte[], chosen by a HandleType tag. The
 * upload calls send files as form bodies, report upload progress each frame, and pass on either
 * the parsed JSON reply or the error body. GeneralWebRequestUtility.Request starts the GET and
 * string POST coroutines. UploadBundleFile and UploadFolder walk a folder and yield to UploadFile
 * for one file at a time, using GetFoldersSize for the size sent with the main file. Static state
 * is shared by all callers: userSession here, and the token that UploadFile reads from
 * GeneralWebRequestUtility.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

namespace GeneralBehaviour
{
    public class GeneralHttpUtility
    {
        /// <summary>
        /// Cookie header value shared by all calls; only RequestGet sends it, and only when it is
        /// non-empty.
        /// </summary>
        public static string userSession = "";

        /// <summary>
        /// Tags for the dateType argument, compared by string value: TEXT hands the callback
        /// downloadHandler.text and BYTE hands it downloadHandler.data as object, so the callback
        /// must cast to match.
        /// </summary>
        public class HandleType
        {
            public const string kHttpBYTE = "BYTE";
            public const string kHttpTEXT = "TEXT";
        }

        /// <summary>
        /// Sends a GET with a JSON content type, the session cookie, and the token as the raw
        /// Authorization value, each header only when set. The callbacks fire after the response
        /// arrives.
        /// </summary>
        public static IEnumerator RequestGet(string url, Action<object> callback, string dateType, string _token,
            Action<string> errorCallBack = null)
        {
            using var request = UnityWebRequest.Get(url);
            request.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
            if (!string.IsNullOrEmpty(userSession))
            {
                request.SetRequestHeader("Cookie", userSession);
            }

            if (!string.IsNullOrEmpty(_token))
            {
                request.SetRequestHeader("Authorization", _token);
            }

            request.downloadHandler = new DownloadHandlerBuffer();


            yield return request.SendWebRequest();

            Debug.Log("request.downloadHandler.text:" + request.downloadHandler.text);
            if (request.result == UnityWebRequest.Result.Success)
            {
                // Any tag other than TEXT or BYTE only logs an error, so neither callback runs and
                // the caller hears nothing back.
                if (dateType == HandleType.kHttpTEXT)
                    callback?.Invoke(request.downloadHandler.text);
                else if (dateType == HandleType.kHttpBYTE)
                    callback?.Invoke(request.downloadHandler.data);
                else
                {
                    Debug.LogError("回调数据类型要么TEXT，要么BYTE.");
                }
            }
            else if (request.result == UnityWebRequest.Result.ConnectionError ||
                     request.result == UnityWebRequest.Result.ProtocolError)
            {
                // Both failure branches do the same thing, logging and passing request.error, so
                // every non-success result reaches errorCallBack.
                Debug.LogErrorFormat("Request Error: {0}", request.error);
                errorCallBack?.Invoke(request.error);
            }
            else
            {
                Debug.LogErrorFormat("Request Error: {0}", request.error);
                errorCallBack?.Invoke(request.error);
            }
        }

        // For HTTP POST, forms are created by filling out the data payload of UnityWebRequest manually,
        // and defining the appropriate Content-Type header. You can also use UnityWebRequest.Post with
        // string or byte[] data, but the content type must be set manually.
        public static IEnumerator RequestPost(string url,
            string postData,
            Action<object> callback, string dateType,
            string _token, Action<string> failedCallBack = null)
        {
            // The body is postData as UTF-8 bytes; a null postData throws here, before any request
            // is made.
            byte[] bytes = Encoding.UTF8.GetBytes(postData);
            using var request = new UnityWebRequest(url, "POST");
            // Unlike RequestGet, no Cookie header is sent.
            request.SetRequestHeader("Content-Type", "Application/json");
            if (!string.IsNullOrEmpty(_token))
            {
                request.SetRequestHeader("Authorization", _token);
            }

            request.uploadHandler = new UploadHandlerRaw(bytes);
            request.downloadHandler = new DownloadHandlerBuffer();
            yield return request.SendWebRequest();

            // Only connection and protocol errors reach failedCallBack; any other non-success
            // result falls through to the TEXT/BYTE dispatch below.
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                // An error text exactly equal to the 404 status line is replaced by a fixed
                // user-facing message; any other error text is passed on unchanged.
                failedCallBack?.Invoke(request.error == "HTTP/1.1 404 Not Found" ? "网络连接失败，请检查网络，或联系管理员。" : request.error);
                yield break;
            }

            if (dateType == HandleType.kHttpTEXT)
                callback?.Invoke(request.downloadHandler.text);
            else if (dateType == HandleType.kHttpBYTE)
                callback?.Invoke(request.downloadHandler.data);
            else
            {
                Debug.LogError("回调数据类型要么TEXT，要么BYTE.");
            }
        }

        /// <summary>
        /// Same flow as the string overload, but it posts the given bytes as they are, with no
        /// encoding step, and uses a different fixed message for the 404 case.
        /// </summary>
        public static IEnumerator RequestPost(string url, byte[] postBytes, Action<object> callback, string dateType,
            string _token, Action<string> failedCallBack = null)
        {
            using var request = new UnityWebRequest(url, "POST");

            request.uploadHandler = new UploadHandlerRaw(postBytes);

            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "Application/json");
            if (!string.IsNullOrEmpty(_token))
            {
                request.SetRequestHeader("Authorization", _token);
            }

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                failedCallBack?.Invoke(request.error == "HTTP/1.1 404 Not Found"
                    ? "服务器当前不在线，或您的IP未在服务区域。"
                    : request.error);
                yield break;
            }

            if (dateType == HandleType.kHttpTEXT)
                callback?.Invoke(request.downloadHandler.text);
            else if (dateType == HandleType.kHttpBYTE)
                callback?.Invoke(request.downloadHandler.data);
            else
            {
                Debug.LogError("回调数据类型要么TEXT，要么BYTE.");
            }
        }

        /// <summary>
        /// POSTs with no body and no upload handler; when the token is set, it goes into both the
        /// Authorization header and a custom token header.
        /// </summary>
        public static IEnumerator RequestPostWithoutData(string url, Action<object> callback, string dateType,
            string _token, Action<string> failedCallBack = null)
        {
            using var request = new UnityWebRequest(url, "POST");
            request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            if (!string.IsNullOrEmpty(_token))
            {
                request.SetRequestHeader("Authorization", _token);
                request.SetRequestHeader("token", _token);
            }

            request.downloadHandler = new DownloadHandlerBuffer();
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                failedCallBack?.Invoke(request.error == "HTTP/1.1 404 Not Found" ? "网络连接失败，请检查网络，或联系管理员。" : request.error);
                yield break;
            }

            if (dateType == HandleType.kHttpTEXT)
            {
                callback?.Invoke(request.downloadHandler.text);
            }
            else if (dateType == HandleType.kHttpBYTE)
            {
                callback?.Invoke(request.downloadHandler.data);
            }
            else
            {
                Debug.LogError("回调数据类型要么TEXT，要么BYTE.");
            }
        }

        public static IEnumerator RequestPostWithFormData(string url, string para,
            Action<object> callback, string dateType,
            string _token, Action<string> failedCallBack = null)
        {
            // para is split on '&' and then on '=', so "a=1&b=2" becomes fields a=1 and b=2. Each
            // pair must hold an '=', since sv[1] is read unchecked, and any text after a second
            // '=' in a pair is dropped.
            var vs = para.Split('&');
            var form = new WWWForm();
            foreach (var s in vs)
            {
                var sv = s.Split('=');
                form.AddField(sv[0], sv[1]);
            }

            using var request = UnityWebRequest.Post(url, form);
            // Set after the request is built, so this value replaces any Content-Type already set
            // from the form.
            request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            if (!string.IsNullOrEmpty(_token))
            {
                request.SetRequestHeader("Authorization", _token);
            }

            request.downloadHandler = new DownloadHandlerBuffer();
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                failedCallBack?.Invoke(request.error == "HTTP/1.1 404 Not Found" ? "网络连接失败，请检查网络，或联系管理员。" : request.error);
                yield break;
            }

            if (dateType == HandleType.kHttpTEXT)
            {
                callback?.Invoke(request.downloadHandler.text);
            }
            else if (dateType == HandleType.kHttpBYTE)
            {
                callback?.Invoke(request.downloadHandler.data);
            }
            else
            {
                Debug.LogError("回调数据类型要么TEXT，要么BYTE.");
            }
        }

        /// <summary>
        /// Uploads a bundle folder in a fixed order: each file directly in rootFolderPath, then
        /// fileName from the Windows, WebGL and Android subfolders. Relative paths start with the
        /// root folder's own name, e.g. Path.Combine("Pack", "Android", fileName) for a root ending
        /// in Pack. Only the Android upload carries showName and a non-zero size; doneAction or
        /// failedAction runs once per file, not once for the batch.
        /// </summary>
        public static IEnumerator UploadBundleFile(string requestUrl, string rootFolderPath,
            string category = "默认", string showName = "", string fileName = "",
            Action<float> progressAction = null,
            Action<JSONNode> doneAction = null,
            Action<string> failedAction = null)
        {
            var parentName = Path.GetFileName(rootFolderPath);
            // Subfolders are not entered here; the platform files are reached only through the
            // explicit paths below.
            foreach (var subFile in Directory.GetFiles(rootFolderPath))
            {
                var subRelativePath = parentName + "/" + Path.GetFileName(subFile);

                // Yielding the nested IEnumerator makes this coroutine wait for the upload to
                // finish before starting the next, so these uploads run one after another.
                yield return UploadFile(requestUrl, subFile, category, "", subRelativePath, 0,
                    progressAction, doneAction, failedAction);
            }

            string filePath;
            string relativePath;

            // Each platform file must exist, because UploadFile reads it with File.ReadAllBytes,
            // which throws when the file is missing.
            filePath = Path.Combine(rootFolderPath, "Windows", fileName);
            relativePath = Path.Combine(parentName, "Windows", fileName);
            yield return UploadFile(requestUrl, filePath, category, "", relativePath, 0, progressAction, doneAction,
                failedAction);

            filePath = Path.Combine(rootFolderPath, "WebGL", fileName);
            relativePath = Path.Combine(parentName, "WebGL", fileName);
            yield return UploadFile(requestUrl, filePath, category, "", relativePath, 0, progressAction, doneAction,
                failedAction);

            // Measured over the whole root folder, subfolders included, and sent only with the
            // last upload.
            var completedSize = GetFoldersSize(rootFolderPath);
            filePath = Path.Combine(rootFolderPath, "Android", fileName);
            relativePath = Path.Combine(parentName, "Android", fileName);
            yield return UploadFile(requestUrl, filePath, category, showName, relativePath, completedSize,
                progressAction, doneAction, failedAction);
        }

        /// <summary>
        /// A fileName with no extension is used as the folder's relative name; otherwise the
        /// folder's own name is used. Only the file named fileName is sent with showName and the
        /// folder size; the others go with size 0. Subfolders recurse with their own relative path
        /// as fileName; it holds a backslash, so it becomes their parentName even with a dot in it.
        /// </summary>
        public static IEnumerator UploadFolder(string requestUrl, string folderPath,
            string category = "默认", string showName = "", string fileName = "",
            Action<float> progressAction = null,
            Action<JSONNode> doneAction = null,
            Action<string> failedAction = null)
        {
            var parentName = "";
            // For example, fileName "main.unity" in a folder ending in Pack gives parentName
            // "Pack", while a fileName of "Pack" with no extension is used as parentName itself.
            if (Path.GetExtension(fileName) == "" || fileName.Contains("\\"))
                parentName = fileName;
            else
                parentName = Path.GetFileName(folderPath);

            // A folder that does not exist uploads nothing and calls no callback.
            if (Directory.Exists(folderPath))
            {
                //files
                foreach (var subFile in Directory.GetFiles(folderPath))
                {
                    if (Path.GetFileName(subFile) == fileName)
                    {
                        //传主文件。
                        var subRelativePath = parentName + "\\" + fileName;
                        Debug.Log("传主文件：" + subRelativePath);
                        // Total bytes under folderPath, counted recursively, sent as this file's
                        // size.
                        var completedSize = GetFoldersSize(folderPath);
                        yield return UploadFile(requestUrl, subFile, category, showName, subRelativePath,
                            completedSize, progressAction, doneAction, failedAction);
                    }
                    else
                    {
                        //传附带文件，截图或缩略图等。
                        var subRelativePath = parentName + "\\" + Path.GetFileName(subFile);
                        Debug.Log("传附带文件：" + subRelativePath);

                        yield return UploadFile(requestUrl, subFile, category, "", subRelativePath, 0,
                            progressAction, doneAction, failedAction);
                    }
                }

                //folders
                foreach (string subFolder in Directory.GetDirectories(folderPath))
                {
                    // The recursive call passes an empty showName, so files in subfolders never
                    // carry a display name.
                    var subRelativePath = parentName + "\\" + Path.GetFileName(subFolder);
                    yield return UploadFolder(requestUrl, subFolder, category, "", subRelativePath, progressAction,
                        doneAction,
                        failedAction);
                }
            }
        }

        /// <summary>
        /// Sends one file as a hand-built multipart/form-data body and describes it in custom
        /// headers for dir, category, display name and size, each URL-escaped. The token comes from
        /// GeneralWebRequestUtility, not from a parameter.
        /// </summary>
        public static IEnumerator UploadFile(string requestUrl, string filePath,
            string category = "默认", string showName = "", string fileName = "", long size = 0,
            Action<float> progressAction = null,
            Action<JSONNode> doneAction = null,
            Action<string> failedAction = null) //file相对于modelroot的路径，将来留做文件夹上传的key。
        {
            // fileName is used only for its directory part, which becomes the dir header, and is
            // then overwritten with the file name of filePath. For example, "Pack/Android/x" gives
            // dir "Pack/Android", while the multipart filename is the local file's own name.
            var dir = Path.GetDirectoryName(fileName);
            fileName = Path.GetFileName(filePath);
            var fileData = File.ReadAllBytes(filePath);

            using var request = new UnityWebRequest(requestUrl, "POST");
            request.method = "POST";
            // The body is laid out as "--boundary", part headers naming field file with the file
            // name, a blank line, the raw file bytes, and then "\r\n--boundary--" to close the
            // form.
            byte[] boundary = UnityWebRequest.GenerateBoundary();

            byte[] boundaryStringStart = Encoding.UTF8.GetBytes("--" + Encoding.UTF8.GetString(boundary) +
                                                                "\r\nContent-Disposition: form-data; name=\"file\";filename=\"" +
                                                                fileName +
                                                                "\"\r\nContent-Type: application/octet-stream\r\n\r\n");

            byte[] boundaryStringEnd = Encoding.UTF8.GetBytes("\r\n--" + Encoding.UTF8.GetString(boundary) + "--");

            var fullBody = new byte[boundaryStringStart.Length + fileData.Length + boundaryStringEnd.Length];
            boundaryStringStart.CopyTo(fullBody, 0);
            fileData.CopyTo(fullBody, boundaryStringStart.Length);
            boundaryStringEnd.CopyTo(fullBody, boundaryStringStart.Length + fileData.Length);

            request.SetRequestHeader("Content-Type",
                "multipart/form-data; boundary=" + Encoding.UTF8.GetString(boundary));
            request.SetRequestHeader("Content-Length", fullBody.Length.ToString());
            if (!string.IsNullOrEmpty(GeneralWebRequestUtility.token))
                request.SetRequestHeader("Authorization", GeneralWebRequestUtility.token);

            //编码，不能有中文吧，现实名字和目录用编码，而服务器路径不用编码。因为相对路径都是自己人。
            request.SetRequestHeader("dir", UnityWebRequest.EscapeURL(dir));
            request.SetRequestHeader("category", UnityWebRequest.EscapeURL(category));
            request.SetRequestHeader("name", UnityWebRequest.EscapeURL(showName));
            request.SetRequestHeader("size", UnityWebRequest.EscapeURL(size.ToString()));

            request.uploadHandler = new UploadHandlerRaw(fullBody);
            request.downloadHandler = new DownloadHandlerBuffer();
            // The send is started but not yielded on; the loop below polls isDone once per frame
            // and meanwhile reports upload progress from 0 to 1.
            request.SendWebRequest();

            while (!request.isDone)
            {
                progressAction?.Invoke(request.uploadHandler.progress);
                yield return null;
            }

            yield return null;
            if (request.result != UnityWebRequest.Result.Success)
            {
                // Failure passes the server's response body, not request.error, so the text may be
                // empty when no response arrived.
                failedAction?.Invoke(request.downloadHandler.text);
                yield break;
            }

            doneAction?.Invoke(JSON.Parse(request.downloadHandler.text));
        }

        /// <summary>
        /// 以表单方式上传字节数据，附带地址中的参数，可选附带文件MD5。
        /// </summary>
        public static IEnumerator UploadBytesByFormData(string requestUrl, byte[] fileData, string fileName,
            bool needFileMD5 = false,
            Action<float> progressAction = null,
            Action<JSONNode> doneAction = null,
            Action<string> failedAction = null)
        {
            // requestUrl must contain exactly one '?'; otherwise the coroutine ends with no
            // request and no callback. The query becomes form fields and the POST goes to the part
            // before '?', so "up?id=7&t=pdf" posts fields id and t to "up".
            var parts = requestUrl.Split('?');
            if (parts.Length != 2)
            {
                yield break;
            }

            var vs = parts[1].Split('&');
            var form = new WWWForm();
            foreach (var s in vs)
            {
                var sv = s.Split('=');
                form.AddField(sv[0], sv[1]);
            }
            // Integer division, so 1500 bytes logs as 1 KB.
            Debug.Log($"PDF size: {fileData.Length / 1024} KB");
            form.AddBinaryData("file", fileData, fileName, "application/octet-stream");
            // The fileMD5 field is added after the file part and holds the uppercase hex digest
            // from CalculateMD5.
            if (needFileMD5)
            {
                string md5 = CalculateMD5(fileData);
                form.AddField("fileMD5", md5);
            }

            using var request = UnityWebRequest.Post(parts[0], form);
            // 开始上传请求
            request.SendWebRequest();

            while (!request.isDone)
            {
                progressAction?.Invoke(request.uploadHandler.progress);
                yield return null;
            }

            yield return null;
            // 检查请求是否成功
            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("UploadFileByFormData Successful");
                doneAction?.Invoke(JSON.Parse(request.downloadHandler.text));
            }
            else
            {
                // As in UploadFile, failedAction gets the response body, and request.error is only
                // logged.
                failedAction?.Invoke(request.downloadHandler.text);
                Debug.LogError("File upload failed: " + request.error);
            }
        }


        /// <summary>
        /// 以表单方式上传字节数据。
        /// </summary>
        public static IEnumerator UploadBytesByUrlForm(string requestUrl, byte[] fileData, string fileName,
            Action<float> progressAction = null,
            Action<JSONNode> doneAction = null,
            Action<string> failedAction = null)
        {
            var form = new WWWForm();

            form.AddBinaryData("file", fileData, fileName, "application/octet-stream");

            // 创建UnityWebRequest对象
            using var request = UnityWebRequest.Post(requestUrl, form);
            // 开始上传请求
            request.SendWebRequest();

            while (!request.isDone)
            {
                progressAction?.Invoke(request.uploadHandler.progress);
                yield return null;
            }

            yield return null;
            // 检查请求是否成功
            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("UploadFileByFormData Successful");
                doneAction?.Invoke(JSON.Parse(request.downloadHandler.text));
            }
            else
            {
                failedAction?.Invoke(request.downloadHandler.text);
                Debug.LogError("File upload failed: " + request.error);
            }
        }

        /// <summary>
        /// 以表单方式上传本地文件，附带地址中的参数，可选附带文件MD5。
        /// </summary>
        public static IEnumerator UploadFileByFormData(string requestUrl, string filePath, bool needFileMD5 = false,
            Action<float> progressAction = null,
            Action<JSONNode> doneAction = null,
            Action<string> failedAction = null)
        {
            // Same query rules as UploadBytesByFormData, but the bytes and file name come from
            // filePath, which is read whole into memory before the request.
            var parts = requestUrl.Split('?');
            if (parts.Length != 2)
            {
                yield break;
            }

            var vs = parts[1].Split('&');
            var fileName = Path.GetFileName(filePath);
            var fileData = File.ReadAllBytes(filePath);
            var form = new WWWForm();
            foreach (var s in vs)
            {
                var sv = s.Split('=');
                form.AddField(sv[0], sv[1]);
                Debug.Log(sv[0] + "==" + sv[1]);
            }

            // Here fileMD5 is added before the file part.
            if (needFileMD5)
            {
                string md5 = CalculateMD5(fileData);
                form.AddField("fileMD5", md5);
                Debug.Log("fileMD5:" + md5);
            }


            form.AddBinaryData("file", fileData, fileName, "application/octet-stream");

            // 创建UnityWebRequest对象
            using var request = UnityWebRequest.Post(parts[0], form);
            // 开始上传请求
            request.SendWebRequest();

            while (!request.isDone)
            {
                progressAction?.Invoke(request.uploadHandler.progress);
                yield return null;
            }

            yield return null;

            // 检查请求是否成功
            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("UploadFileByFormData Successful");
                doneAction?.Invoke(JSON.Parse(request.downloadHandler.text));
            }
            else
            {
                failedAction?.Invoke(request.downloadHandler.text);
                Debug.LogError("File upload failed: " + request.error);
            }
        }

        /// <summary>
        /// 以表单方式上传本地文件。
        /// </summary>
        public static IEnumerator UploadFileByUrlForm(string requestUrl, string filePath,
            Action<float> progressAction = null,
            Action<JSONNode> doneAction = null,
            Action<string> failedAction = null)
        {
            var parts = requestUrl.Split('?');
            if (parts.Length != 2)
            {
                yield break;
            }

            parts[1].Split('&');
            var fileName = Path.GetFileName(filePath);
            var fileData = File.ReadAllBytes(filePath);
            var form = new WWWForm();


            // The query must still hold exactly one '?', yet the POST goes to the full requestUrl,
            // query included, with the file as the only form field.
            form.AddBinaryData("file", fileData, fileName, "application/octet-stream");

            // 创建UnityWebRequest对象
            using var request = UnityWebRequest.Post(requestUrl, form);
            // 开始上传请求
            request.SendWebRequest();

            while (!request.isDone)
            {
                progressAction?.Invoke(request.uploadHandler.progress);
                yield return null;
            }

            yield return null;

            // 检查请求是否成功
            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("UploadFileByFormData Successful");
                doneAction?.Invoke(JSON.Parse(request.downloadHandler.text));
            }
            else
            {
                failedAction?.Invoke(request.downloadHandler.text);
                Debug.LogError("File upload failed: " + request.error);
            }
        }

        /// <summary>
        /// Sums file lengths in bytes over folderPath and every subfolder, recursing depth-first;
        /// an empty folder gives 0.
        /// </summary>
        private static long GetFoldersSize(string folderPath)
        {
            long completedSize = 0;
            DirectoryInfo folder = new DirectoryInfo(folderPath);
            foreach (DirectoryInfo subFolder in folder.GetDirectories())
            {
                //下级递归
                completedSize += GetFoldersSize(subFolder.FullName);
            }

            //文件
            foreach (FileInfo file in folder.GetFiles())
            {
                completedSize += file.Length;
            }

            return completedSize;
        }

        /// <summary>
        /// Returns the MD5 of bytes as 32 uppercase hex digits, two per hash byte, so byte 0x0A
        /// becomes "0A".
        /// </summary>
        public static string CalculateMD5(byte[] bytes)
        {
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(bytes);
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("X2"));
                }

                return sb.ToString();
            }
        }
    }
}
