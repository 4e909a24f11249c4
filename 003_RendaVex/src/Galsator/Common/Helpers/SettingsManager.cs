using Galsator.Common.Rest.Service;

namespace Galsator.Common.Helpers
{
    /// <summary>
    /// Holds the service the tree was built with.
    /// </summary>
    public class SettingsManager
    {
        private IOfficeService officeService;

        public SettingsManager(IOfficeService officeService)
        {
            this.officeService = officeService;
        }
    }
}
