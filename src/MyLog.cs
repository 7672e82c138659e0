/*
 * Hands out one shared log4net logger; the first call configures log4net from the application's
 * config file, and later calls reuse the same logger.
 */
using log4net;
using log4net.Config;
using Microsoft.Win32;

namespace LiveUpdate
{
    public static class MyLog
    {
        private static ILog _log = null;

        public static ILog getLog()
        {
            if (_log == null)
            {
                XmlConfigurator.Configure();
                _log = LogManager.GetLogger(typeof(MyLog));
            }
            return _log;
        }
    }
}
