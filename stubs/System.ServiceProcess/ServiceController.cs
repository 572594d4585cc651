// Stand-in for the Windows service control manager, used by the non-Windows build in place of the
// framework's System.ServiceProcess. Each installed service is a file named after the service in
// the folder that the environment variable SERVICES_DIR names; the file holds the service's status
// ("Running" or "Stopped"). A service with no file is not installed.
using System.IO;
using System.Threading;

namespace System.ServiceProcess {
    public enum ServiceControllerStatus {
        Stopped = 1,
        Running = 4
    }

    /// <summary>
    /// Thrown by WaitForStatus when the service does not reach the status in time.
    /// </summary>
    public class TimeoutException : SystemException {
        public TimeoutException(string message) : base(message) {
        }
    }

    public class ServiceController : ComponentModel.Component {
        private string sName;

        public ServiceController(string name) {
            sName = name;
        }

        public ServiceControllerStatus Status {
            get {
                return ReadStatus();
            }
        }

        #region Stop
        public void Stop() {
            ChangeStatus(ServiceControllerStatus.Running, ServiceControllerStatus.Stopped, "stop");
        }
        #endregion Stop

        #region Start
        public void Start() {
            ChangeStatus(ServiceControllerStatus.Stopped, ServiceControllerStatus.Running, "start");
        }
        #endregion Start

        #region WaitForStatus
        /// <summary>
        /// Reads the status until it matches, or throws TimeoutException once the timeout has passed.
        /// </summary>
        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout) {
            DateTime end = DateTime.UtcNow + timeout;
            while (ReadStatus() != desiredStatus) {
                if (DateTime.UtcNow >= end) {
                    throw new TimeoutException("Service '" + sName + "' did not reach the status " + desiredStatus + " in time.");
                }
                Thread.Sleep(100);
            }
        }
        #endregion WaitForStatus

        #region ReadStatus
        private string GetFilename() {
            string sFolder = Environment.GetEnvironmentVariable("SERVICES_DIR");
            string sFilename = sFolder == null ? null : Path.Combine(sFolder, sName);
            if (sFilename == null || !File.Exists(sFilename)) {
                throw new InvalidOperationException("Service '" + sName + "' is not installed on this computer.");
            }
            return sFilename;
        }

        private ServiceControllerStatus ReadStatus() {
            return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(GetFilename()).Trim());
        }
        #endregion ReadStatus

        #region ChangeStatus
        /// <summary>
        /// Moves the service from one status to the other and prints the new status; a service in
        /// any other status is refused.
        /// </summary>
        private void ChangeStatus(ServiceControllerStatus fromStatus, ServiceControllerStatus toStatus, string sAction) {
            ServiceControllerStatus status = ReadStatus();
            if (status != fromStatus) {
                throw new InvalidOperationException("Cannot " + sAction + " service '" + sName + "': its status is " + status + ".");
            }
            File.WriteAllText(GetFilename(), toStatus.ToString());
            Console.WriteLine(sName + " " + toStatus);
        }
        #endregion ChangeStatus
    }
}
