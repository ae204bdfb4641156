/*
 * Stand-in for the CI.HttpClient Unity package (not served by any registry): sends real requests
 * through System.Net.Http and, like the package, hands each response to its callback on the main
 * thread, here from a UnityEngine.HostLoop frame. That frame waits (up to ten seconds) for the
 * requests in flight, so the host's frames need no real time. Only the members the project calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using UnityEngine;

namespace CI.HttpClient
{
    public class HttpResponseMessage<T>
    {
        public HttpStatusCode StatusCode { get; internal set; }
        public bool IsSuccessStatusCode { get; internal set; }
        public T Data { get; internal set; }
    }

    public interface IHttpContent
    {
        HttpContent Build();
    }

    public class StringContent : IHttpContent
    {
        private readonly string _data;
        private readonly string _mediaType;

        public StringContent(string data, string mediaType = "application/json")
        {
            _data = data;
            _mediaType = mediaType;
        }

        public HttpContent Build() => new System.Net.Http.StringContent(_data, Encoding.UTF8, _mediaType);
    }

    public class HttpClient
    {
        private static readonly System.Net.Http.HttpClient _client = new System.Net.Http.HttpClient();
        private static readonly ConcurrentQueue<Action> _mainThread = new ConcurrentQueue<Action>();
        private static int _inFlight;

        /// <summary>Headers sent with every request of this client.</summary>
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        public void Get<T>(Uri uri, Action<HttpResponseMessage<T>> responseCallback) =>
            Send(HttpMethod.Get, uri, null, responseCallback);

        public void Post<T>(Uri uri, IHttpContent content, Action<HttpResponseMessage<T>> responseCallback) =>
            Send(HttpMethod.Post, uri, content, responseCallback);

        public void Delete<T>(Uri uri, Action<HttpResponseMessage<T>> responseCallback) =>
            Send(HttpMethod.Delete, uri, null, responseCallback);

        /// <summary>T is string or byte[]; a failed connection gives status 0 and null Data.</summary>
        private async void Send<T>(HttpMethod method, Uri uri, IHttpContent content, Action<HttpResponseMessage<T>> callback)
        {
            // Subscribed from the calling (main) thread, so a HostLoop.Reset in between is survived.
            HostLoop.OnFrame -= Dispatch;
            HostLoop.OnFrame += Dispatch;
            var response = new HttpResponseMessage<T>();
            Interlocked.Increment(ref _inFlight);
            try
            {
                var request = new HttpRequestMessage(method, uri) { Content = content?.Build() };
                foreach (var header in Headers) request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using (var reply = await _client.SendAsync(request).ConfigureAwait(false))
                {
                    response.StatusCode = reply.StatusCode;
                    response.IsSuccessStatusCode = reply.IsSuccessStatusCode;
                    object data = typeof(T) == typeof(byte[])
                        ? (object)await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false)
                        : await reply.Content.ReadAsStringAsync().ConfigureAwait(false);
                    response.Data = (T)data;
                }
            }
            catch (Exception)
            {
            }
            if (callback != null) _mainThread.Enqueue(() => callback(response));
            Interlocked.Decrement(ref _inFlight);
        }

        private static void Dispatch()
        {
            SpinWait.SpinUntil(() => Volatile.Read(ref _inFlight) == 0, 10000);
            while (_mainThread.TryDequeue(out var action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
