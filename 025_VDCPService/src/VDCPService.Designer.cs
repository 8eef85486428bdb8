using System.ComponentModel;
using System.IO.Ports;



namespace VDCPService
{
    partial class VDCPService
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private SignalInterface.InterfacePort ioPort;
        private BackgroundWorker monitorWorker;


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.monitorWorker = new BackgroundWorker();
            this.monitorWorker.DoWork += new DoWorkEventHandler(monitorWorker_DoWork);
            // 
            // Service1
            // 
            this.ServiceName = "VDCPService";
        }

        #endregion
    }
}
