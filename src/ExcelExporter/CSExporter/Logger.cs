/*
 * Forwards log calls to LogEvent subscribers with the format and arguments unformatted; with no
 * subscriber, messages are dropped.
 */
namespace ExcelExporter
{
    class Logger
    {
        public delegate void LogEventHandler(ELogType t, string format,params object[] args);
        public event LogEventHandler LogEvent;

        static Logger sInstance_;
        public static Logger Instance
        {
            get
            {
                if (sInstance_ == null)
                {
                    sInstance_ = new Logger();
                }
                return sInstance_;
            }
        }

        public void Log(ELogType t, string format, params object[] args)
        {
            if (LogEvent != null)
            {
                LogEvent.Invoke(t,format,args);
            }
        }
    }
}
