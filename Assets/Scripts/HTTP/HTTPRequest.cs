using System.Net.Http;

/// <summary>
/// Plain synchronous HTTP GET, for callers that are not coroutines (worker threads, startup).
/// Requests go through the standard HTTP_PROXY setting when it is set.
/// </summary>
public class HTTPRequest
{
    private static readonly HttpClient client = new HttpClient();

    public static string getResponse(string url)
    {
        return System.Text.Encoding.UTF8.GetString(getResponseBytes(url));
    }

    public static byte[] getResponseBytes(string url)
    {
        return client.GetByteArrayAsync(url).GetAwaiter().GetResult();
    }
}
