/*
 * Hosts an ActiveX video player in a Windows Forms control and turns its left-button double-clicks
 * into a DoubleClickEvent. The player subclass passes left-button down and double-click messages
 * to the WndProcProxy delegate before its own handling. The constructor wires that delegate to the
 * host, which runs the message through its own WndProc and then raises the event for
 * double-clicks.
 */
using AxIrisVideoPlayerLib;
using IXVELIO.ProgramPattern;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls.Controls.MainPlayer
{
    public class ExAxVideoPlayer : AxVideoPlayer
    {
        public Action<Message> WndProcProxy;
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == (int)WM.WM_LBUTTONDOWN || m.Msg == (int)WM.WM_LBUTTONDBLCLK)
            {
                if (WndProcProxy != null)
                    WndProcProxy(m);
            }
            // Forwarded messages are still handled by the player afterwards.
            base.WndProc(ref m);
        }
    }

    public class OCXHost : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;
        public event EventHandler<EventArgs> DoubleClickEvent;
        public void OnDoubleClick()
        {
            if (this.DoubleClickEvent != null)
            {
                this.DoubleClickEvent(this, new EventArgs());
            }
        }

        private ExAxVideoPlayer axVideoPlayer1;

        public OCXHost()
        {
            this.ContextMenu = new ContextMenu();
            InitializeComponent();
            axVideoPlayer1.WndProcProxy = WndProcProxy;
        }
        public AxVideoPlayer GetPlayer()
        {
            return axVideoPlayer1;
        }

        protected void WndProcProxy(Message m)
        {
            // Message is a struct passed in by value, so anything the host's WndProc writes into
            // it does not reach the player's copy.
            WndProc(ref m);
            if (m.Msg == (int)WM.WM_LBUTTONDBLCLK)
                OnDoubleClick();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OCXHost));
            this.axVideoPlayer1 = new ExAxVideoPlayer();
            ((System.ComponentModel.ISupportInitialize)(this.axVideoPlayer1)).BeginInit();
            this.SuspendLayout();
            // 
            // axVideoPlayer1
            // 
            this.axVideoPlayer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axVideoPlayer1.Enabled = true;
            this.axVideoPlayer1.Location = new System.Drawing.Point(0, 0);
            this.axVideoPlayer1.Name = "axVideoPlayer1";
            this.axVideoPlayer1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axVideoPlayer1.OcxState")));
            this.axVideoPlayer1.Size = new System.Drawing.Size(622, 451);
            this.axVideoPlayer1.TabIndex = 0;
            // 
            // OCXHost
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.axVideoPlayer1);
            this.Name = "OCXHost";
            this.Size = new System.Drawing.Size(622, 451);
            ((System.ComponentModel.ISupportInitialize)(this.axVideoPlayer1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
