/*
 * Keeps one shared CacheManager, created on first request, that holds a controller reference, two
 * private settings values and two public refresh flags that start as false.
 */
using Galsator.Common.Exceptions;
using Galsator.Common.Helpers;
using Galsator.Common.Rest.Model;
using Galsator.Common.Rest.Service;
using Galsator.Common.UI;
using Galsator.Common.Utility;
using Galsator.Rest.Proxy.Exceptions;
using System.Windows.Forms;

namespace RendaVex
{
    public class CacheManager
    {
        #region Constants

        public const string UNASSIGNED = "unassigned";

        #endregion   

        #region Variables

        private static CacheManager instance;
        public Controller controller;
        private ServerSideSettings serverSideSettings { get; set; }
        private string userContactUniqueKey { get; set; }

        public bool refreshProjects { get; set; } = false;

        public bool refreshUserContactUniqueKey = false;

        #endregion

        #region Constructors

        /// <summary>
        /// The first call builds the instance and every later call returns that same object, so
        /// flags or a controller set by one caller are seen by all others.
        /// </summary>
        public static CacheManager getInstance()
        {
            if (instance == null)
            {
                instance = new CacheManager();
            }
            return instance;
        }

        /// <summary>
        /// The constructor is private, so getInstance is the only way to obtain an instance.
        /// </summary>
        private CacheManager()
        {
            initializeCache();
        }

        #endregion

        #region Methods

        private void initializeCache()
        {
        }

        #endregion
    }
}
