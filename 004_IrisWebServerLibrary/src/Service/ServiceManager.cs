/*
 * Controls the web server's Windows service through a singleton that caches a ServiceController,
 * found by exact service name when the instance is created. Start, Stop and Restart delegate to
 * private helpers that return a ServiceActionResult instead of throwing. The result is
 * NOT_REGISTERED when no controller exists, SUCCESS when the service is already in or reaches the
 * wanted state within the timeout, and ERROR with the caught exception otherwise. ServiceStatus is
 * derived from the cached controller, so changes are announced through PropertyChanged after
 * successful actions or when Refresh replaces the controller. RestartPostgresqlService reuses the
 * same helpers on the PostgreSQL service, looked up by name on each call.
 */
using IXVELIO.ProgramPattern;
using System;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;

namespace IrisWebServerLibrary.Service
{
    public class ServiceManager : Singleton<ServiceManager>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));


        private ServiceController _service;
        private ServiceController service
        {
            get
            {
                return _service;
            }
            set
            {
                if (Equals(_service, value)) { return; }

                _service = value;

                // ServiceStatus is computed from the controller, so it is announced whenever the
                // controller changes, along with the property itself.
                OnPropertyChanged(nameof(ServiceStatus));
                OnPropertyChanged(nameof(service));
            }
        }

        /// <summary>
        /// Null means the service is not installed; otherwise this is the controller's last known
        /// Status.
        /// </summary>
        public ServiceControllerStatus? ServiceStatus { get { return service == null ? (ServiceControllerStatus?)null : service.Status; } }

        /// <summary>
        /// Maximum wait for Start or Stop to reach the target state. If it is exceeded,
        /// WaitForStatus throws and the action reports ERROR.
        /// </summary>
        private TimeSpan waitForStatusTimeout = TimeSpan.FromSeconds(60);

        public ServiceManager()
        {
            GetService();

          
        }

        private void GetService()
        {
            // string.Equals compares ordinally and case-sensitively, so the installed name must
            // match Config.ServiceName exactly. The result is null when no such service exists.
            service = ServiceController.GetServices().FirstOrDefault(s => string.Equals(s.ServiceName, Config.ServiceName));
        }

        /// <summary>
        /// Start the service.
        /// </summary>
        /// <returns></returns>
        public ServiceActionResult Start()
        {
            var dr = StartService(service);

            if (dr.result == ServiceActionResult.Result.SUCCESS)
            {
                OnPropertyChanged(nameof(ServiceStatus));
            }

            return dr;
        }

        /// <summary>
        /// Stop the service.
        /// </summary>
        /// <returns></returns>
        public ServiceActionResult Stop()
        {
            var dr = StopService(service);

            if (dr.result == ServiceActionResult.Result.SUCCESS)
            {
                OnPropertyChanged(nameof(ServiceStatus));
            }

            return dr;
        }

        /// <summary>
        /// Refresh service instance
        /// </summary>
        public void Refresh()
        {
            // Looks the service up again, e.g. after it was installed or removed while this
            // instance existed. A newly fetched controller is a different object, so the setter
            // raises the change events.
            GetService();
        }

        /// <summary>
        /// Restart the service.
        /// </summary>
        /// <returns></returns>
        public ServiceActionResult Restart()
        {
            var stopResult = this.Stop();
            // Only ERROR stops the restart. A NOT_REGISTERED stop goes on to Start, which also
            // returns NOT_REGISTERED. An already stopped service counts as SUCCESS and is then
            // started.
            if (stopResult.result == ServiceActionResult.Result.ERROR)
            {
                return stopResult;
            }

            return this.Start();
        }

        /// <summary>
        /// Restart the Posgresql service that registered in Windows. If this function returns an error, the program will fail to connect to Postgresql.
        /// </summary>
        /// <returns></returns>
        public ServiceActionResult RestartPostgresqlService()
        {
            // Unlike Restart, this path returns on any non-SUCCESS stop result.
            return RestartService(Config.PostgresqlServiceName);
        }

        #region Private methods

        private ServiceActionResult StartService(ServiceController svce)
        {
            ServiceActionResult r = new ServiceActionResult();

            if (svce == null)
            {
                r.result = ServiceActionResult.Result.NOT_REGISTERED;
                return r;
            }

            // An already running service counts as success without calling Start; every other
            // state, including pending ones, goes on to Start.
            if (svce.Status == ServiceControllerStatus.Running)
            {
                r.result = ServiceActionResult.Result.SUCCESS;
                return r;
            }

            try
            {
                svce.Start();
                svce.WaitForStatus(ServiceControllerStatus.Running, waitForStatusTimeout);
                r.result = ServiceActionResult.Result.SUCCESS;
                return r;
            }
            catch (Exception ex)
            {
                // Keeps the exception, e.g. a timeout or access denial, so callers can show why
                // the action failed.
                r.ex = ex;
            }

            r.result = ServiceActionResult.Result.ERROR;
            return r;
        }

        private ServiceActionResult StopService(ServiceController svce)
        {
            ServiceActionResult r = new ServiceActionResult();

            if (svce == null)
            {
                r.result = ServiceActionResult.Result.NOT_REGISTERED;
                return r;
            }

            // An already stopped service returns SUCCESS at once, without calling Stop.
            if (svce.Status == ServiceControllerStatus.Stopped)
            {
                r.result = ServiceActionResult.Result.SUCCESS;
                return r;
            }

            try
            {
                svce.Stop();
                svce.WaitForStatus(ServiceControllerStatus.Stopped, waitForStatusTimeout);
                r.result = ServiceActionResult.Result.SUCCESS;
                return r;
            }
            catch (Exception ex)
            {
                r.ex = ex;
            }

            r.result = ServiceActionResult.Result.ERROR;
            return r;
        }

        private ServiceActionResult RestartService(string serviceName)
        {
            ServiceActionResult r = new ServiceActionResult();

            // Found per call and not cached, so the PostgreSQL service need not exist when the
            // singleton is created.
            var svce = ServiceController.GetServices().FirstOrDefault(s => string.Equals(s.ServiceName, serviceName));
            if (svce == null)
            {
                //service is not registered as installed service.
                r.result = ServiceActionResult.Result.NOT_REGISTERED;
                return r;
            }


            var rst = StopService(svce);
            if (rst.result != ServiceActionResult.Result.SUCCESS)
            {
                return rst;
            }

            r = StartService(svce);
            return r;
        }

        #endregion

        #region Support classes

        public class ServiceActionResult : INotifyPropertyChanged
        {
            public enum Result
            {
                NOT_REGISTERED,
                ERROR,
                SUCCESS
            }

            /// <summary>
            /// Defaults to NOT_REGISTERED, the first enum value, so a new result reads as not
            /// registered until a helper sets it. Assigning NOT_REGISTERED to a new result raises
            /// no event.
            /// </summary>
            private Result _result;

            private Exception _ex;

            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            public Result result
            {
                get
                {
                    return _result;
                }
                set
                {
                    if (_result == value) { return; }

                    _result = value;

                    OnPropertyChanged(nameof(result));
                }
            }

            public Exception ex
            {
                get
                {
                    return _ex;
                }
                set
                {
                    if (Equals(_ex, value)) { return; }

                    _ex = value;

                    OnPropertyChanged(nameof(ex));
                }
            }

           

            public ServiceActionResult()
            {

            }
        }
        #endregion


    }
}
