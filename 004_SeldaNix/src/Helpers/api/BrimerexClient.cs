/*
 * Wraps one HttpClient set up from the shared configuration with a base address, a JSON Accept
 * header, a long timeout and, when configured, a proxy. Each request method logs the verb and
 * path, blocks until the call completes, and returns the raw response for the caller to check.
 * SetGuid changes a default header, so it affects every later request on this instance. Dispose
 * releases the client and, if one was created, the proxy handler.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using log = SeldaNix.Helpers.log;
using cfg = SeldaNix.Helpers.configuration;

namespace SeldaNix.Helpers.api
{
  internal class BrimerexClient: IDisposable
  {
    private static readonly HttpMethod _patch = new HttpMethod("PATCH");

    private HttpClient _client;
    private HttpClientHandler _handler;

    /// <summary>
    /// These field initializers run before the constructor body, so the constructor can already
    /// read Config and log.
    /// </summary>
    internal log.ILogger Logger = log.LoggerManager.Instance;
    internal cfg.IConfig Config = cfg.ConfigurationManager.Instance;

    public BrimerexClient()
    {

      HttpClient client;

      // Without a proxy URI a plain HttpClient is built and _handler stays null, which Dispose
      // allows for.
      if (Config.ProxyInfo.Uri != null)
      {
        Logger.Info("Configuring proxy: {0}", Config.ProxyInfo.Uri);
        // Passing false means local addresses are also routed through the proxy.
        var proxy = new WebProxy(Config.ProxyInfo.Uri, false);
        // A set Username means explicit credentials, and Password must then be non-null because
        // its Length is logged.
        if (Config.ProxyInfo.Username != null)
        {
          proxy.Credentials = new NetworkCredential(Config.ProxyInfo.Username, Config.ProxyInfo.Password);
          Logger.Info("Proxy using explicit credentials. Username: {0} Password length: {1})", Config.ProxyInfo.Username, Config.ProxyInfo.Password.Length);
        }
        else
        {
          proxy.Credentials = CredentialCache.DefaultCredentials;
          Logger.Info("Proxy using default credentials");
        }

        // Cookies are off, so no cookie state carries over between requests made through this
        // handler.
        _handler = new HttpClientHandler
        {
          Proxy = proxy,
          UseProxy = true,
          UseCookies = false
        };
        client = new HttpClient(_handler);
      }
      else
      {
        client = new HttpClient();
      }

      client.BaseAddress = new Uri(Config.BaseUrl);
      Logger.Info("Connection base: {0}", client.BaseAddress);
      client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
      // 600000 ms is ten minutes.
      client.Timeout = TimeSpan.FromMilliseconds(600000.0);
      _client = client;
    }

    public HttpResponseMessage Get(string req)
    {
      Logger.Info("REQUEST GET {0}", req);
      // Reading Result blocks the calling thread, and a failed call throws an AggregateException.
      return _client.GetAsync(req).Result;
    }

    public HttpResponseMessage Patch(string req)
    {
      Logger.Info("REQUEST PATCH {0}", req);
      // The PATCH request is sent with no body.
      return _client.SendAsync(new HttpRequestMessage(_patch, req)).Result;
    }

    public HttpResponseMessage Delete(string req)
    {
      Logger.Info("REQUEST DELETE {0}", req);
      return _client.DeleteAsync(req).Result;
    }

    public HttpResponseMessage Post(string req, HttpContent content = null)
    {
      if (content == null)
      {
        // A missing body becomes an empty string body.
        content = new StringContent("");
      }
      Logger.Info("REQUEST POST {0}; {1}", req, content);
      return _client.PostAsync(req, content).Result;
    }


    public void SetGuid(string guid)
    {
      // Removing first keeps a single x-guid value, because Add would append a second one.
      _client.DefaultRequestHeaders.Remove("x-guid");
      _client.DefaultRequestHeaders.Add("x-guid", guid);
    }

    public void Dispose()
    {
      try
      {
        Logger.Info("Disposing BrimerexClient");
      }
      catch
      {
        // logging failures are ignored during disposal
      }

      if (_client != null)
      {
        _client.Dispose();
        // Clearing the fields makes a second Dispose call do nothing.
        _client = null;
      }

      if (_handler == null) return;

      _handler.Dispose();
      _handler = null;
    }
  }
}
