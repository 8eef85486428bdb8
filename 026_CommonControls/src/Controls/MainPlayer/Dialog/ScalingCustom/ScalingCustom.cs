/*
 * Provides a dialog for entering a custom scaled video size. VideoSize holds a width and a height
 * that raise a notification when changed. ScalingVideoSize adds a reference source size and an
 * optional keep-aspect mode, and recomputes the dependent dimension on any of its own property
 * changes. The constructor links the scaling size to the source size before building the UI, and
 * the OK command ends the dialog with a true result.
 */
using ScalingCustom = CommonControls.Controls.MainPlayer.Dialog.ScalingCustom.ScalingCustom;
using ScalingVideoSize = CommonControls.Controls.MainPlayer.Dialog.ScalingCustom.ScalingCustom.ScalingVideoSize;
using System;
using System.ComponentModel;

using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Controls.MainPlayer.Dialog.ScalingCustom;

using System.Windows.Controls;


using CommonClass.Data;
using CommonControls.Code.MainPlayer.Data;
using System.Windows;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.Dialog.ScalingCustom { 
	public partial class ScalingCustom : INotifyPropertyChanged
	{
		/// <summary>
		/// Both setters return early on an equal value. This also stops the recalculation loop in
		/// ScalingVideoSize once the computed dimension settles.
		/// </summary>
		public class VideoSize: IXVELIO.Object.ObjectWithApplyDefaultValue
		{
			public int width
			{
				get => _width;
				
				set
				{
					if (_width == value) return;
					_width = value;
					OnPropertyChanged("width");
				}
			}
			int _width;

			public int height
			{
				get => _height;
				
				set
				{
					if (_height == value) return;
					_height = value;
					OnPropertyChanged("height");
				}
			}
			int _height;
		}
		public class ScalingVideoSize: VideoSize
		{
			public ScalingCustom.VideoSize videoSize
			{
				get => _videoSize;
				set
				{
					if (Object.Equals(_videoSize, value)) return;
					_videoSize = value;
					OnPropertyChanged("videoSize");
				}
			}
			ScalingCustom.VideoSize _videoSize;

			public enum KeepAspectRatio
			{
				WIDTH,
				HEIGHT
			}
			public KeepAspectRatio? keepAspectRatio
			{
				get => _keepAspectRatio;
				set
				{
					if (_keepAspectRatio.Equals(value)) return;
					_keepAspectRatio = value;
					OnPropertyChanged("keepAspectRatio");
				}
			}
			KeepAspectRatio? _keepAspectRatio;
			public ScalingVideoSize()
			{
				PropertyChanged += ScalingVideoSize_PropertyChanged;
			}
			/// <summary>
			/// Runs after every property change, including its own writes. With WIDTH and a
			/// 1920x1080 source, setting width to 1000 gives height 1000*1080/1920 = 562, because
			/// integer division truncates 562.5. Writing 562 raises another change that recomputes
			/// the same value, and then the chain stops. With no mode set, nothing is recomputed.
			/// </summary>
			void ScalingVideoSize_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
			{
				if (keepAspectRatio == KeepAspectRatio.WIDTH)
				{
					height = width * videoSize.height / videoSize.width;
				}
				else if (keepAspectRatio == KeepAspectRatio.HEIGHT)
				{
					width = height * videoSize.width / videoSize.height;
				}
			}
		}
		public VideoSize videoSize
		{
			get => _videoSize;
			set
			{
				if (Object.Equals(_videoSize, value)) return;
				_videoSize = value;
				OnPropertyChanged("videoSize");
			}
		}
		VideoSize _videoSize; 

		public ScalingVideoSize scalingVideoSize
		{
			get => _scalingVideoSize;
			set
			{
				if (Object.Equals(_scalingVideoSize, value)) return;
				_scalingVideoSize = value;
				OnPropertyChanged("scalingVideoSize");
			}
		}
		ScalingVideoSize _scalingVideoSize;

		/// <summary>
		/// Both objects are stored by reference, so edits made in the dialog change the caller's
		/// instances. Assigning scalingVideoSize.videoSize raises a change, so a mode that is
		/// already set recomputes the dependent dimension immediately.
		/// </summary>
		public ScalingCustom(VideoSize inVideoSize, ScalingVideoSize inScalingVideoSize)
		{
			videoSize = inVideoSize;
			scalingVideoSize = inScalingVideoSize;

			scalingVideoSize.videoSize = videoSize;
			
			InitializeComponent();

			CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.OK, OK_Executed));
		}


        /// <summary>
        /// Setting DialogResult on a window shown with ShowDialog closes it with a true result.
        /// Marking the event handled stops further routing.
        /// </summary>
        void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = true;
            e.Handled = true;
        }

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		public virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
