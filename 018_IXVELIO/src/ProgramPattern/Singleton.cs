/*
 * Provides lazily created shared instances of a type T, one per closed generic type, because
 * static fields belong to each closed type. SingletonWithAsyncInit builds its instance on a
 * BackgroundWorker and holds the first caller in a loop of 10 ms sleeps and
 * ApplicationExtensions.DoEvents calls until construction ends. Singleton builds its instance on
 * the calling thread at first access.
 */
using System.ComponentModel;
using System.Threading;
using System.Windows;
using IXVELIO.DataTypeHandle;

namespace IXVELIO.ProgramPattern
{
    public abstract class SingletonWithAsyncInit<T> where T : new()
    {
        private static BackgroundWorker initBW;
        private static T _instance;
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    if (initBW == null)
                    {
                        initBW = new BackgroundWorker();
                        initBW.DoWork += (sender, e) =>
                        {
                            _instance = new T();
                        };
                        // RunWorkerAsync sets IsBusy before it returns, so the wait loop below
                        // cannot miss a worker that has not started yet.
                        initBW.RunWorkerAsync();
                    }

                    // Callers that arrive while construction is still running also wait here,
                    // since initBW is already set; once the worker finishes, they read _instance.
                    while (initBW.IsBusy)
                    {
                        Thread.Sleep(10);
                        ApplicationExtensions.DoEvents(Application.Current);
                    }
                }
                return _instance;
            }
        }
    }




    public abstract class Singleton<T> where T : new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new T();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Gives the same result as Instance: the instance is created here if needed, then read
        /// back through Instance.
        /// </summary>
        public static T GetInstance() {
            if (_instance == null) {
                _instance = new T();
            }

            return Instance;
        }
    }
}
