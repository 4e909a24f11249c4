/*
 * Logging severities, with ordinal values Unknown 0, Error 1, Warn 2, Debug 3, Info 4.
 */
namespace SeldaNix.Helpers.log
{
    #region

    public enum LogLevel
    {
        Unknown,
        Error,
        Warn,
        Debug,
        /// <summary>
        /// Info has the highest ordinal, above Debug.
        /// </summary>
        Info
    }

    #endregion
}
