/*
 * Logging contract with four levels, each offered with zero to three format arguments or a params
 * array.
 */
namespace SeldaNix.Helpers.log
{
    internal interface ILogger
    {
        void Info(string msg);
        void Info(string msg, object o1);
        void Info(string msg, object o1, object o2);
        void Info(string msg, object o1, object o2, object o3);
        /// <summary>
        /// C# overload resolution prefers the fixed-arity forms, so this params form is chosen only
        /// for four or more arguments or an explicit array.
        /// </summary>
        void Info(string msg, params object[] o);

        void Debug(string msg);
        void Debug(string msg, object o1);
        void Debug(string msg, object o1, object o2);
        void Debug(string msg, object o1, object o2, object o3);
        void Debug(string msg, params object[] o);

        void Warn(string msg);
        void Warn(string msg, object o1);
        void Warn(string msg, object o1, object o2);
        void Warn(string msg, object o1, object o2, object o3);
        void Warn(string msg, params object[] o);

        void Error(string msg);
        void Error(string msg, object o1);
        void Error(string msg, object o1, object o2);
        void Error(string msg, object o1, object o2, object o3);
        void Error(string msg, params object[] o);
    }
}
