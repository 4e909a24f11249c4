/*
 * Pairs each site area with a URL held in a Description attribute; both members currently carry
 * the same value.
 */
using System.ComponentModel;

namespace SeldaNix.Helpers
{
    #region

    public enum Domain
    {
        [Description("https://app.analysis-service.example")]
        MODULE,

        [Description("https://app.analysis-service.example")] WWW
    } ;

    #endregion
}
