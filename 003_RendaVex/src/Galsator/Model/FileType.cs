namespace Galsator.Model
{
    /// <summary>
    /// A document type a file can be given in the metadata editor.
    /// </summary>
    public class FileType
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
