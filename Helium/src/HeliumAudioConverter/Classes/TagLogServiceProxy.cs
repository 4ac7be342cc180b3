/*
 * Forwards the ZalreLia logger calls to the Helium ILog, so tag library messages reach the same
 * NLog output with the same class-name prefix.
 */
using HeliumAudioConverter.Bootstrapper;
using System;

namespace HeliumAudioConverter.Classes
{
    public class TagLogServiceProxy : ZalreLia.Abstractions.Interfaces.IValviDexLogger
    {
        /// <summary>
        /// Looked up on every call instead of stored, so it works as long as the container is built
        /// before the first log call; since ILog is registered once, each lookup returns the same
        /// LogService.
        /// </summary>
        private Helium.Abstractions.Interfaces.ILog _logger
        {
            get
            {
                return ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.ILog>();
            }
        }

        public void Debug(string message)
        {
            _logger.Debug(message);
        }

        public void Info(string message)
        {
            _logger.Info(message);
        }

        public void Trace(string message)
        {
            _logger.Trace(message);
        }

        public void Error(string message)
        {
            _logger.Error(message);
        }

        public void Error(string message, Exception exception)
        {
            this._logger.Error(message, exception);
        }

    }
}
