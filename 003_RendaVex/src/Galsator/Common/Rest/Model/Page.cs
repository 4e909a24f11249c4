using System.Collections.Generic;

namespace Galsator.Common.Rest.Model
{
    /// <summary>
    /// One page of matters or entities, with the count over all pages.
    /// </summary>
    public class Page<T>
    {
        public List<T> Items { get; set; } = new List<T>();
        public int Total { get; set; }
    }
}
