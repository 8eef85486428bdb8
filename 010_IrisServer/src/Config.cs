/*
 * Gives settings classes the shared product base directory, from which DBSettings and
 * EmailSettings build their file paths, and raises PropertyChanged for bound listeners.
 */
using System;
using System.ComponentModel;

using Newtonsoft.Json;
using Microsoft.Win32;
using System.Runtime.CompilerServices;



namespace IrisServer
{
    public class Config : INotifyPropertyChanged
    {
        public class Paths
        {
            public static string PRODUCT_PUBLIC_BASE = CommonClass.Config.Paths.PRODUCT_PUBLIC_BASE;
        }

        public Config()
        {

        }


        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a subscriber removed after the null check cannot
            // cause a null call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }




}
