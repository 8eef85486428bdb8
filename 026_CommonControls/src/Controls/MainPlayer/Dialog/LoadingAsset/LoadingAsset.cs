/*
 * Provides a modal loading window that covers a target element while work runs on a background
 * thread. DoWorkWithModal builds the window, registers it as the controller's loadingDiag and
 * starts the work once the window has loaded. When the work completes, the completion handler
 * closes the window, which ends ShowDialog, and any exception from the work is rethrown on the
 * caller's thread. Pressing Escape only reports cancellation; the window waits for the work to
 * return.
 */
using System;

using CommonClass.Data;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using IXVELIO.DataTypeHandle;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.ExceptionServices;


using Path = System.IO.Path;

namespace CommonControls.Controls.MainPlayer.Dialog.LoadingAsset { 
	public partial class LoadingAsset : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		public virtual void OnPropertyChanged(String propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Backed by displayTextProperty with the default "Loading Assets ...". The setter skips
		/// equal values and raises both the dependency-property change and PropertyChanged.
		/// </summary>
		[Bindable(true)]
		public string displayText
		{
			get { return (string)GetValue(displayTextProperty); }
			set
			{
				if (string.Equals(displayText, value, StringComparison.Ordinal)) return;
				SetValue(displayTextProperty, value);
				OnPropertyChanged("displayText");
			}
		}

		public static readonly DependencyProperty displayTextProperty =
			DependencyProperty.Register("displayText", typeof(string), typeof(LoadingAsset), new PropertyMetadata("Loading Assets ..."));


		public LoadingAsset()
		{
			InitializeComponent();
			// A dialog created for one load reports Escape through canceled and its closing
			// through finished.
			KeyDown += (sender, keyEvent) =>
			{
				if (keyEvent.Key == Key.Escape)
				{
					canceled?.Invoke(this);
				}
			};
			Closed += (sender, args) => finished?.Invoke(this);
		}

		public void DisplayText(string sText)
		{
			displayText = sText;
		}
		/// <summary>
		/// Blocks the caller until work has finished and the window has closed. workFinish runs
		/// only when work did not throw.
		/// </summary>
		public static void DoWorkWithModal(
			System.Windows.Window owner,
			System.Windows.FrameworkElement target,
			Action<LoadingAsset> cancelMethod,
			Action<LoadingAsset> work, 
			string sMessage = null, 
			Action<LoadingAsset> workFinish = null)
		{
			var controller = AXPlayerController.Instance();

			LoadingAsset loadingDiag = new LoadingAsset();
			loadingDiag.Owner = owner;
			// The registration is cleared after closing only if it still refers to this window, so
			// a newer registration is left alone.
			controller.loadingDiag = loadingDiag;
			if (sMessage != null)
			{
				loadingDiag.DisplayText(sMessage);
			}
			// Places the window at target's screen point and gives it target's actual size so that
			// it covers the element exactly.
			var point = target.PointOnScreen();
			loadingDiag.Left = point.X;
			loadingDiag.Top = point.Y;

			loadingDiag.Width = target.ActualWidth;
			loadingDiag.Height = target.ActualHeight;
			// Written by the completion handler on the UI thread and read after ShowDialog
			// returns.
			Exception workError = null;

			// Starting the worker in Loaded means the window is already showing, so Close in the
			// completion handler cannot run before ShowDialog.
			loadingDiag.Loaded += (sender, args) => 
			{
				BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
				worker.DoWork += (s, workerArgs) => {
					work(loadingDiag);
				};
				worker.RunWorkerCompleted += (s, workerArgs) => {
					if (workerArgs.Error != null)
					{
						workError = workerArgs.Error;
					}
					else if (workFinish != null)
					{
						workFinish(loadingDiag);
					}
					loadingDiag.Close();
				};
				worker.RunWorkerAsync();
			};
			// Calls only cancelMethod and does not close the window; closing still waits for the
			// work to return. The constructor's own Escape handler also runs.
			loadingDiag.KeyDown += (sender, keyEvent) => 
			{
				if (keyEvent.Key == Key.Escape && cancelMethod != null)
				{
					cancelMethod(loadingDiag);
				}
			};
			loadingDiag.ShowDialog();
			if (controller.loadingDiag == loadingDiag)
			{
				controller.loadingDiag = null;
			}
			if (workError != null)
			{
				// Rethrows through ExceptionDispatchInfo so the worker's original stack trace is
				// kept.
				ExceptionDispatchInfo.Capture(workError).Throw();
			}
		}

		public static System.Windows.ResourceKey RK_window
		{
			get { return _RK_window ?? (_RK_window = new ComponentResourceKey(typeof(LoadingAsset), "RK_window")); }
		}
		static System.Windows.ResourceKey _RK_window;

		public static System.Windows.ResourceKey RK_window_GENERIC
		{
			get { return _RK_window_GENERIC ?? (_RK_window_GENERIC = new ComponentResourceKey(typeof(LoadingAsset), "RK_window_GENERIC")); }
		}
		static System.Windows.ResourceKey _RK_window_GENERIC;

		public static System.Windows.ResourceKey RK_container
		{
			get { return _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(LoadingAsset), "RK_container")); }
		}
		static System.Windows.ResourceKey _RK_container;

		public static System.Windows.ResourceKey RK_container_GENERIC
		{
			get { return _RK_container_GENERIC ?? (_RK_container_GENERIC = new ComponentResourceKey(typeof(LoadingAsset), "RK_container_GENERIC")); }
		}
		static System.Windows.ResourceKey _RK_container_GENERIC;
	}
}
