/*
 * A test double for HttpClient that answers every request with one fixed status and body, and
 * keeps each request so that tests can inspect the URI and headers afterwards.
 */
using System.Net;

namespace ZALVETIA.Mapbox.Tests;

/// <summary>
/// Records each request and answers with the status and body a test gives.
/// </summary>
public class FakeHandler : HttpMessageHandler
{
    private readonly HttpStatusCode _status;
    private readonly byte[] _body;

    public FakeHandler(string body, HttpStatusCode status = HttpStatusCode.OK) : this(System.Text.Encoding.UTF8.GetBytes(body), status)
    {
    }

    public FakeHandler(byte[] body, HttpStatusCode status = HttpStatusCode.OK)
    {
        _body = body;
        _status = status;
    }

    public List<HttpRequestMessage> Requests { get; } = new();

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Each call adds one entry, so Requests.Single() in the tests also proves that exactly one
        // request was sent.
        Requests.Add(request);
        // Every call gets a new response over the same body bytes, so one handler can serve
        // repeated calls.
        return Task.FromResult(new HttpResponseMessage(_status) { Content = new ByteArrayContent(_body) });
    }
}
