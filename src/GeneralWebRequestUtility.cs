/*
 * Keeps a host URL and a token set through internal setters. It turns a relative URL plus a method
 * into a GeneralHttpUtility coroutine started on the caller's MonoBehaviour, so the request runs
 * only while that object keeps running coroutines. SetHostUrl must run before Request, since
 * CombineHostUrlAndRelativeUrl calls EndsWith on the host URL.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace GeneralBehaviour
{
    public class GeneralWebRequestUtility
    {
        internal static string hostUrl { get; private set; }
        /// <summary>
        /// Sent as Authorization by Request when withToken is true, and read by every UploadFile
        /// call.
        /// </summary>
        internal static string token { get; private set; }

        internal static void SetHostUrl(string _hostUrl)
        {
            hostUrl = _hostUrl;
        }

        internal static void SetToken(string _token)
        {
            token = _token;
        }

        /// <summary>
        /// Joins the two parts with exactly one slash at the seam, so "host/" + "/api" and "host" +
        /// "api" both give "host/api". Afterwards every space, tab, CR and LF is stripped anywhere
        /// in the result, query text included.
        /// </summary>
        public static string CombineHostUrlAndRelativeUrl(string _hostUrl, string _urlWithoutHostUrl)
        {
            string combinedUrl = _hostUrl + _urlWithoutHostUrl;
            if (_hostUrl.EndsWith("/"))
            {
                if (_urlWithoutHostUrl.StartsWith("/"))
                {
                    combinedUrl = _hostUrl + _urlWithoutHostUrl.Remove(0, 1);
                }
            }
            else
            {
                if (!_urlWithoutHostUrl.StartsWith("/"))
                {
                    combinedUrl = _hostUrl + "/" + _urlWithoutHostUrl;
                }
            }

            combinedUrl = combinedUrl.Replace("\n", "").Replace(" ", "").Replace("\t", "").Replace("\r", "");
            return combinedUrl;
        }

        public enum MethodType
        {
            GET,
            Post,
        }

        /// <summary>
        /// The object is serialized with JsonUtility for POST and ignored for GET. When withToken
        /// is false an empty token is passed, so no Authorization header goes out.
        /// </summary>
        public static void Request(MonoBehaviour mainMono, string urlWithoutHostUrl, MethodType method, object _object,
            Action<object> callBack,
            string dataType, bool withToken = true,
            Action<string> failedCallBack = null)
        {
            var url = CombineHostUrlAndRelativeUrl(hostUrl, urlWithoutHostUrl);
            switch (method)
            {
                case MethodType.GET:
                    mainMono.StartCoroutine(GeneralHttpUtility.RequestGet(url, callBack, dataType,
                        withToken ? token : "", failedCallBack));
                    break;
                case MethodType.Post:
                    mainMono.StartCoroutine(GeneralHttpUtility.RequestPost(url, JsonUtility.ToJson(_object),
                        callBack, dataType, withToken ? token : "", failedCallBack));
                    break;
            }
        }

        /// <summary>
        /// Chosen over the object overload whenever a string argument is given; it posts jsonString
        /// as is.
        /// </summary>
        public static void Request(MonoBehaviour mainMono, string urlWithoutHostUrl, MethodType method, string jsonString,
            Action<object> callBack,
            string dataType, bool withToken = true,
            Action<string> failedCallBack = null)
        {
            var url = CombineHostUrlAndRelativeUrl(hostUrl, urlWithoutHostUrl);
            switch (method)
            {
                case MethodType.GET:
                    mainMono.StartCoroutine(GeneralHttpUtility.RequestGet(url, callBack, dataType,
                        withToken ? token : "", failedCallBack));
                    break;
                case MethodType.Post:
                    mainMono.StartCoroutine(GeneralHttpUtility.RequestPost(url, jsonString,
                        callBack, dataType, withToken ? token : "", failedCallBack));
                    break;
            }
        }
    }
}
