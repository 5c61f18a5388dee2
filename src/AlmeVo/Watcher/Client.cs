/*
 * Wraps a WCF channel to the watcher service: the constructor builds an HTTP binding with large
 * quotas, creates a channel factory for the address in WATCHER_SERVICE_ADDRESS or a built-in
 * default, opens one channel and logs in on it. The remaining methods forward order queries, tour
 * lookups, hiding and logout to that shared channel, so they follow the constructor's login.
 * Dispose aborts the factory.
 */
using System;
using System.ServiceModel;
using AlmeVo.ClientLib;

namespace AlmeVo.Watcher
{
    class Client : IDisposable
    {
        /// <summary>
        /// Used only when the WATCHER_SERVICE_ADDRESS environment variable is unset.
        /// </summary>
        const string SERVICE_ADDRESS = "http://service.example/WatcherService.svc";

        ChannelFactory<IWatcherService> _factory;
        IWatcherService _channel;

        internal IWatcherService Channel
        {
            get
            {
                return _channel;
            }
        }

        internal Client(string login, string password)
        {
            WSHttpBinding binding =
                new WSHttpBinding(SecurityMode.None, true)
                {
                    OpenTimeout = System.TimeSpan.FromSeconds(300),
                    ReceiveTimeout = System.TimeSpan.FromSeconds(300),
                    MaxBufferPoolSize = Int32.MaxValue,
                    MaxReceivedMessageSize = Int32.MaxValue
                };
            // Nesting depth stays capped at 32 while every size quota is raised to the maximum.
            binding.ReaderQuotas.MaxDepth = 32;
            binding.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            binding.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;

            _factory = new System.ServiceModel.ChannelFactory<IWatcherService>(binding, new EndpointAddress(Environment.GetEnvironmentVariable("WATCHER_SERVICE_ADDRESS") ?? SERVICE_ADDRESS));
            _channel = _factory.CreateChannel();
            // If the service's LogIn call throws, the constructor throws too and no Client is
            // returned.
            LogIn(login, password);
        }

        private void LogIn(string login, string password)
        {
            _channel.LogIn(login, password);
        }

        internal OrderCollection GetOrders(DateTime? from, DateTime? to, string filter, bool showHidden)
        {
            return _channel.GetOrders(from, to, filter, showHidden);
        }

        internal TourDescription GetTourDescriptionByCode(int code)
        {
            return _channel.GetTourDescriptionByCode(code);
        }

        internal void HideOrder(int orderId)
        {
            _channel.HideOrder(orderId);
        }

        internal void LogOut()
        {
            _channel.LogOut();
        }

        ~Client()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path releases the factory; a finalizer call leaves it alone, and a
        /// second Dispose finds it null and does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_factory != null)
                {
                    _factory.Abort();
                    _factory = null;
                }
            }
        }
    }
}
