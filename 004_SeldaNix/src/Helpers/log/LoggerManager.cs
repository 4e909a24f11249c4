/*
 * Hands out one shared ILogger and creates an ActualLogger only on first access.
 */
namespace SeldaNix.Helpers.log
{
    class LoggerManager
    {
        private static ILogger _instance;

        /// <summary>
        /// Once the field is set, later reads return the stored instance.
        /// </summary>
        public static ILogger Instance => _instance ?? (_instance = new ActualLogger());
    }
}
