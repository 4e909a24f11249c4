/*
 * Counts nested units of work around one shared progress window. Start shows the window only when
 * the count leaves zero, runs the work synchronously, and End hides the window when the count
 * returns to zero. The singleton, the window and the worker list are created on demand whenever
 * Instance or ProgressInstance is read, and a disposed window is replaced. ResetAll drops all
 * three, so the next access builds fresh ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SeldaNix.Forms;

namespace SeldaNix.Helpers
{
    public class ProgressWorker
    {
        public bool Active => _actionCount > 0;

        public static ProgressWorker Instance
        {
            get
            {
                // Initialize runs on every access, so a window disposed since the last call is
                // recreated here.
                Initialize();
                return _instance;
            }
        }

        public static Progress ProgressInstance
        {
            get
            {
                Initialize();
                return _progress;
            }
        }
        private static ProgressWorker _instance;
        private static List<BackgroundWorker> _backgroundWorkers;
        private int _actionCount = 0;
        private static Progress _progress;

        // Delegates to allow for custom behavior
        public Action DoWorkAction;
        public Action PostQueryUpdate;

        private static void Initialize()
        {
            if (_instance == null)
            {
                _instance = new ProgressWorker();
            }
            if (_progress == null || _progress.IsDisposed)
            {
                _progress = new Progress()
                {
                    EventArgs = new QueryProgressEventArgs()
                };
            }
            if (_backgroundWorkers == null)
            {
                _backgroundWorkers = new List<BackgroundWorker>();
            }
        }

        public void Start(Func<bool> doWorkAction)
        {
            // Only the outermost call opens the window; for example, two nested Starts raise the
            // count to 1 and then 2, and only the first opens it.
            if(!Active) _progress.Start();
            _actionCount++;
            try
            {
                // The bool returned by the work is ignored, and the finally block runs End even if
                // the work throws, which keeps the count balanced.
                doWorkAction();
            }
            finally
            {
                End(null);
            }
        }

        public void End(BackgroundWorker backgroundWorker)
        {
            if (backgroundWorker != null)
            {
                // A worker is removed only when one is passed; Start passes null.
                _backgroundWorkers.Remove(backgroundWorker);
            }
            _actionCount--;
            if (!Active)
            {
                _progress.End();
            }
        }

        public static void ResetAll()
        {
            _instance = null;
            _progress = null;
            _backgroundWorkers = null;
        }
    }


    public class QueryProgressEventArgs : EventArgs
    {
        public double Progress;
        public double Total;
        public double Last;

        public double Multiplier = 1;

        /// <summary>
        /// Adds the scaled cost to Progress and also keeps it as Last; for example, Multiplier 2
        /// and cost 5 add 10.
        /// </summary>
        public void Update(double estimateQueryCost)
        {
            double cost = Multiplier * estimateQueryCost;
            Last = cost;
            Progress += cost;
        }

        public QueryProgressEventArgs Clone()
        {
            // All fields are doubles, so the memberwise copy is fully independent of the original.
            return (QueryProgressEventArgs) this.MemberwiseClone();
        }

        public int ProgressPercentage()
        {
            // The result is truncated toward zero; for example, Progress 30 of Total 120 gives 25.
            return (int) ((Progress/Total)*100.0d);
        }
    }
}
