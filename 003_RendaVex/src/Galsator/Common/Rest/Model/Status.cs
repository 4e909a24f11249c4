namespace Galsator.Common.Rest.Model
{
    /// <summary>
    /// Version status of a document for the current user.
    /// </summary>
    public enum Status
    {
        None,
        Unknown,
        NotExist,
        Unversioned,
        Versioned,
        CheckedOut,
        CheckedOutByOther
    }
}
