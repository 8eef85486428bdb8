/*
 * Keeps one shared DCPManager, built on a BackgroundWorker so that loading its DCPManagerData does
 * not run on the calling thread. The first call to Instance starts the build and returns at once.
 * A call made while the build is running waits for it, and once instance is set every call simply
 * returns it. The manager only wraps its data and raises a change notification when that data is
 * replaced.
 */
using IXVELIO.DataTypeHandle;
using System.ComponentModel;
using System.Threading;

namespace CommonControls.Code.DCP.Encryption
{
    public class DCPManager : INotifyPropertyChanged
    {
        public static BackgroundWorker initBW { get; set; }
        public static DCPManager instance { get; set; }
        private static string initIdentityID;
        /// <summary>
        /// The first call starts the build without waiting, so it returns whatever instance holds
        /// at that moment, which may still be null. identityID is only read when a build is
        /// started.
        /// </summary>
        public static DCPManager Instance(string identityID = null)
        {
            if (instance == null)
            {
                if (initBW == null)
                {
                    initBW = new BackgroundWorker();
                    initBW.DoWork += (sender, e) =>
                    {
                        instance = new DCPManager(e.Argument as string);
                    };
                    initBW.RunWorkerCompleted += (sender, e) =>
                    {
                        if (e.Error != null) initBW = null;
                    };
                    // A build started again after a failed one keeps the identity given first.
                    initIdentityID = identityID ?? initIdentityID;
                    initBW.RunWorkerAsync(initIdentityID);
                }
                else
                {
                    // Sleeps in 10 ms steps and calls DoEvents between them until the worker is no
                    // longer busy.
                    while (initBW.IsBusy)
                    {
                        Thread.Sleep(10);
                        // If the worker threw, instance stays null and this call returns null;
                        // initBW is then reset, so a later call starts a new build.
                        System.Windows.Application.Current.DoEvents();
                    }
                }
            }
            return instance;
        }


        private DCPManagerData _data;
        public DCPManagerData data { get => _data; set { if (Equals(_data, value)) return; _data = value; OnPropertyChanged("data"); } }
        public DCPManager(string identityID)
        {
            data = new DCPManagerData(identityID);
        }


        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
