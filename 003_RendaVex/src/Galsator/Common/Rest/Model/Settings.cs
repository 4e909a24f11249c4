namespace Galsator.Common.Rest.Model
{
    /// <summary>
    /// Add-in settings kept on the server. The View flags say which document columns may be shown.
    /// </summary>
    public class Settings
    {
        public string SystemName { get; set; }
        public bool? VersionsEnabled { get; set; }
        public bool? VersionCommentRequired { get; set; }
        public bool? CanCreateFolders { get; set; }
        public bool? DocumentDeleteEnabled { get; set; }
        public bool? DocumentCutEnabled { get; set; }
        public bool? ViewFileName { get; set; }
        public bool? ViewAuthor { get; set; }
        public bool? ViewCategory { get; set; }
        public bool? ViewCreatedOn { get; set; }
        public bool? ViewLastModifiedOn { get; set; }
        public bool? ViewFileSize { get; set; }
        public bool? ViewType { get; set; }
    }
}
