/*
 * Singleton that forwards messages at five levels to one log4net logger. The first access to
 * Current builds it, and the constructor then loads log4net settings from the application
 * configuration through XmlConfigurator.
 */
using System;
using log4net;
using log4net.Config;

namespace JALRIVIO.IxriNix.Common
{
    public class LoggerService
    { 
        /// <summary>
        /// The thread-safe Lazy ensures only one instance is built even if several threads reach
        /// Current first. It creates the instance through the public parameterless constructor.
        /// </summary>
        private static Lazy<LoggerService> _instance = new Lazy<LoggerService>(true);
        private log4net.ILog _logger;

        public static LoggerService Current
        { 
            get
            {
                return _instance.Value;
            }
        }

        public void LogInfo (object message)
        {
            _logger.Info(message);
        }

        public void LogDebug(object message)
        {
            _logger.Debug(message);
        }

        public void LogWarning(object message)
        {
            _logger.Warn(message);
        }

        public void LogError(object message)
        {
            _logger.Error(message);
        }

        public void LogFatal(object message)
        {
            _logger.Fatal(message);
        }

        /// <summary>
        /// Public, so other instances can be created; each one calls XmlConfigurator.Configure
        /// again.
        /// </summary>
        public LoggerService() 
        { 
            XmlConfigurator.Configure();
            _logger = LogManager.GetLogger(typeof(LoggerService));
        } 
    }
}
