/*
 * Lazily creates and holds one instance of a derived manager type, plus a TData settings object
 * whose replacement raises a change notification. Construction and Refresh both run Prepare, which
 * builds a fresh TData, reloads it if it is an ApplicationSettingsBase, stores it, and wraps this
 * work in the before and finish events.
 */
using IXVELIO.Object;
using System;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public class SettingsManagerBase<T, TData> : ObjectWithNotifyChanges
        where T : class, new()
        where TData : class, new()
    {
        private static T _instance;
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The instance is created on the first read of Instance, and later reads
                    // return the same object.
                    _instance = new T();
                }

                return _instance;
            }
        }

        private TData m_data;
        public TData data
        {
            get { return this.m_data; }
            set
            {
                // An equal value causes no change notification.
                if (System.Object.Equals(this.m_data, value)) return;
                this.m_data = value;
                OnPropertyChanged();
            }
        }

        #region Events

        public event EventHandler LoadDataBefore;

        public void OnLoadDataBefore()
        {
            LoadDataBefore?.Invoke(this, null);
        }

        public event EventHandler LoadDataFinish;

        public void OnLoadDataFinish()
        {
            LoadDataFinish?.Invoke(this, null);
        }

        #endregion

        /// <summary>
        /// Prepare runs before any handler can subscribe, so the load events are only seen through
        /// later Refresh calls.
        /// </summary>
        public SettingsManagerBase()
        {
            Prepare();
        }

        public void Prepare()
        {
            OnLoadDataBefore();

            // If TData is not an ApplicationSettingsBase, temp is null and data becomes null.
            var temp = new TData() as ApplicationSettingsBase;

            if (temp != null)
            {
                temp.Reload();
            }

            this.data = temp as TData;

            OnLoadDataFinish();
        }

        public void Refresh()
        {
            Prepare();
        }
    }
}
