namespace Galsator.Common.Rest.Model
{
    /// <summary>
    /// A saved matter or entity filter. Removable filters are the user's own lists, from which
    /// single matters or entities may be removed.
    /// </summary>
    public class Filter
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Removable { get; set; }
    }
}
