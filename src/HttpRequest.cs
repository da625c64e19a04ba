/*
 * Sends a GET, or a POST when body bytes are given, on a thread-pool task, and hands the outcome
 * to the main thread. Send fills p_error, p_errorMessage and p_fileData and then sets the volatile
 * performFinished flag. The next Update clears the flag and invokes OnRequestFinished, so
 * listeners should read the result fields from that callback.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// One HTTP request at a time. The response arrives on a worker thread and only sets a flag;
/// Update hands it to OnRequestFinished on the main thread.
/// </summary>
public class HttpRequest : MonoBehaviour
{
    public enum RequestError
    {
        NONE,
        TIMEOUT,
        NETWORK_ERROR,
        HTTP_ERROR
    }

    /// <summary>
    /// The shared client's own timeout is infinite, so each request's CancellationTokenSource alone
    /// decides when it gives up, rather than HttpClient's default limit.
    /// </summary>
    private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

    public Action OnRequestFinished;

    public RequestError p_error;

    public string p_errorMessage = string.Empty;

    public byte[] p_fileData;

    private volatile bool performFinished;

    public void SendRequest(string url, float timeoutSeconds, byte[] postData)
    {
        Task.Run(() => this.Send(url, timeoutSeconds, postData));
    }

    private async Task Send(string url, float timeoutSeconds, byte[] postData)
    {
        RequestError error = RequestError.NONE;
        string errorMessage = string.Empty;
        byte[] fileData = null;
        // The token fires timeoutSeconds after this source is created. It covers sending and
        // reading the body together: with 5 s, the whole exchange gets 5 s, not 5 s per step.
        using (CancellationTokenSource timeout = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)))
        {
            try
            {
                HttpResponseMessage response = postData == null
                    ? await client.GetAsync(url, timeout.Token)
                    : await client.PostAsync(url, new ByteArrayContent(postData), timeout.Token);
                // The body is read even when the status is a failure, so p_fileData holds the
                // server's error body alongside HTTP_ERROR.
                fileData = await response.Content.ReadAsByteArrayAsync(timeout.Token);
                if (!response.IsSuccessStatusCode)
                {
                    error = RequestError.HTTP_ERROR;
                    // For example, "404 Not Found".
                    errorMessage = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (OperationCanceledException)
            {
                // Only the timeout token can cancel here, because the client itself never times
                // out, so any cancellation is reported as TIMEOUT.
                error = RequestError.TIMEOUT;
                errorMessage = "No answer in " + timeoutSeconds + " s";
            }
            catch (Exception e)
            {
                error = RequestError.NETWORK_ERROR;
                errorMessage = e.Message;
            }
        }
        // The result fields are written before the flag. The volatile write keeps that order, so
        // Update never sees the flag before the data is in place.
        this.p_error = error;
        this.p_errorMessage = errorMessage;
        this.p_fileData = fileData;
        this.performFinished = true;
    }

    private void Update()
    {
        if (this.performFinished)
        {
            // The flag is cleared before the callback runs, so a callback that sends another
            // request still gets that request's result delivered.
            this.performFinished = false;
            if (this.OnRequestFinished != null)
            {
                this.OnRequestFinished();
            }
        }
    }
}
