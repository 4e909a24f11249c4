using System;

namespace Galsator.Common.Rest.Model
{
    /// <summary>
    /// A document as the server describes it. Content is null unless the file was fetched with its
    /// content. A version of a file is also a FileObject, with VersionNumber and VersionComment set.
    /// </summary>
    public class FileObject : IDisposable
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string FolderId { get; set; }
        public string ContentType { get; set; }
        public string Author { get; set; }
        public string Category { get; set; }
        public long Size { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }

        /// <summary>
        /// When the file was checked out; null while nobody holds it.
        /// </summary>
        public DateTime? CheckedOut { get; set; }

        /// <summary>
        /// Display name of the user holding the check-out; null while nobody holds it.
        /// </summary>
        public string CheckedOutBy { get; set; }

        /// <summary>
        /// Id of the user holding the check-out, to compare with the current user's Id.
        /// </summary>
        public string CheckedOutById { get; set; }

        public int? VersionNumber { get; set; }
        public string VersionComment { get; set; }
        public FileContent Content { get; set; }

        /// <summary>
        /// Drops only the content, so Id and Name stay readable on objects kept as tags.
        /// </summary>
        public void Dispose()
        {
            Content = null;
        }
    }
}
