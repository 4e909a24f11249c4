namespace Galsator.Common.Helpers
{
    /// <summary>
    /// The HTTP proxy the service goes through when Enabled.
    /// </summary>
    public class ProxyParams
    {
        public bool Enabled { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
    }
}
