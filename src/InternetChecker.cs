/*
 * Tracks internet access in the static hasInternet flag by requesting Url and treating a 2xx
 * response as online. CheckConnection runs the request on the calling thread and returns the
 * result, while pause and focus events start a background recheck instead. Both paths set the flag
 * to false straight away when Unity reports the network as unreachable.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;

public class InternetChecker : MonoBehaviour
{
    public static bool hasInternet = false;
    public static string Url = "http://google.com";

    public static void Start()
    {
        CheckConnection();
    }

    static string GetHtmlFromUri()
    {
        string html = string.Empty;
        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Url);
        try
        {
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                // Accepts 200 through 298; other statuses leave html empty, so the check reports
                // offline.
                bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
                if (isSuccess)
                {
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
                    {
                        char[] cs = new char[80];
                        reader.Read(cs, 0, cs.Length);
                        // All 80 buffer slots are appended, unread ones as '\0', so any success
                        // yields an 80-character, non-empty string even for an empty body.
                        foreach (char ch in cs)
                        {
                            html += ch;
                        }
                    }
                }
            }
        }
        catch
        {
            // Failures, including the WebException that GetResponse throws for error statuses,
            // count as no connection.
            return string.Empty;
        }
        return html;
    }

    public static bool CheckConnection()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            hasInternet = false;
            return hasInternet;
        }

        String value = GetHtmlFromUri();
        if (value == string.Empty)
        {
            hasInternet = false;
            return hasInternet;
        }

        hasInternet = true;
        return hasInternet;
    }

    /// <summary>
    /// Rechecks on every pause and focus change; the request runs on a worker thread, so a slow network does not
    /// freeze the game.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        CheckConnectionInBackground();
    }
    void OnApplicationFocus(bool focus)
    {
        CheckConnectionInBackground();
    }

    /// <summary>
    /// Reachability is read here, on the main thread; only the request goes to the worker.
    /// </summary>
    static void CheckConnectionInBackground()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            hasInternet = false;
            return;
        }
        // hasInternet keeps its previous value until the task finishes and writes the new one.
        System.Threading.Tasks.Task.Run(() => hasInternet = GetHtmlFromUri() != string.Empty);
    }
}
