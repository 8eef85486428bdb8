/*
 * A WPF user control that keeps editable lists of asset files (video, non-video and subtitle
 * paths) and of image-sequence folders, and edits them through routed commands bound in the
 * constructor. Adding opens a file dialog, or takes a given path, then wraps each path in a new
 * asset placed in whichever bound collection AssetType selects. Remove and move commands act on
 * the current selection, read from the list control that AssetType and ViewMode pick. Image
 * sequences live in a separate working collection of ImageSequenceAssetWithAnalyze items. That
 * collection is rebuilt whenever ImageSequenceAssets is set and converted back by
 * GetImageSequenceAssets.
 */
using static CommonClass.Data.AssetPackage;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.AssetPackage;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Code.MainPlayer.ImageSequence;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.resources;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Transversing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.OpenAsset.EditableAssetTracks
{
    /// <summary>
    /// Interaction logic for EditableAssetTracks.xaml
    /// </summary>
    public partial class EditableAssetTracks : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Called once per file in Add&lt;T&gt; before the file is wrapped, so a caller can take
		/// over some paths or stop the whole batch.
		/// </summary>
		public delegate AddFileHandleInterceptResult AddFileHandleIntercept(string filepath);
		/// <summary>
		/// HANDLED skips the file, QUIT stops the batch and sets addFileDialogResult to false, and
		/// any other result, SKIP included, lets the file be added as usual.
		/// </summary>
		public enum AddFileHandleInterceptResult
		{
			HANDLED, SKIP, QUIT
		}

		public event PropertyChangedEventHandler PropertyChanged;
		public void OnPropertyChanged(string propertyName)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		#region Properties

		#region ViewMode
		
		/// <summary>
		/// SINGLE turns off multi-select in the file dialog and keeps at most one asset per add,
		/// while EDITABLE and LIST choose which ListView GetSelectedItems reads; in SINGLE mode no
		/// selection is returned, so the remove and move commands stay disabled outside image
		/// sequences.
		/// </summary>
		public enum EnumViewMode
		{
			EDITABLE,
			LIST,
			SINGLE
		}

		public static readonly DependencyProperty ViewModeProperty = DependencyProperty.Register(nameof(ViewMode), typeof(EnumViewMode), typeof(EditableAssetTracks), new PropertyMetadata(EnumViewMode.LIST));

		[Bindable(true)]
		public EnumViewMode ViewMode
		{
			get
			{
				return (EnumViewMode)GetValue(ViewModeProperty);
			}
			set
			{
				// WPF bindings and XAML call SetValue directly and bypass this wrapper, so
				// PropertyChanged is raised here only when code assigns through the property.
				if (ViewMode == value) return;
				SetValue(ViewModeProperty, value);
				OnPropertyChanged(nameof(ViewMode));
			}
		}
		#endregion ViewMode

		#region DialogFilters
		public static readonly DependencyProperty DialogFiltersProperty = DependencyProperty.Register(nameof(DialogFilters), typeof(List<FileDialogExtensions.FD_Filter>), typeof(EditableAssetTracks), new PropertyMetadata(null, DialogFiltersPropertyChanged));

		/// <summary>
		/// Passes the new filter list to the multi-file dialog through SetFilters, so filters set
		/// from XAML or a binding reach the dialog without going through the setter.
		/// </summary>
		static void DialogFiltersPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
		{
			EditableAssetTracks editableAssetTracks = (EditableAssetTracks)element;
			List<FileDialogExtensions.FD_Filter> datas = e.NewValue as List<FileDialogExtensions.FD_Filter>;
			editableAssetTracks.openFileDialog.SetFilters(datas);
		}

		[Bindable(true)]
		public List<FileDialogExtensions.FD_Filter> DialogFilters
		{
			get
			{
				return (List<FileDialogExtensions.FD_Filter>)GetValue(DialogFiltersProperty);
			}
			set
			{
				if (Equals(DialogFilters, value)) return;
				SetValue(DialogFiltersProperty, value);
				OnPropertyChanged(nameof(DialogFilters));
			}
		}
		#endregion DialogFilters

		#region DialogPath
		public static readonly DependencyProperty DialogPathProperty = DependencyProperty.Register(nameof(DialogPath), typeof(string), typeof(EditableAssetTracks), new PropertyMetadata(null, DialogPathPropertyChanged));

		static void DialogPathPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
		{
			EditableAssetTracks editableAssetTracks = (EditableAssetTracks)element;
			string path = e.NewValue as string;
			// Only an existing directory is applied; a null or missing path leaves the dialog's
			// previous InitialDirectory in place.
			if (Directory.Exists(path))
			{
				editableAssetTracks.openFileDialog.InitialDirectory = path;
			}
		}

		[Bindable(true)]
		public string DialogPath
		{
			get
			{
				return (string)GetValue(DialogPathProperty);
			}
			set
			{
				// Ordinal comparison, so paths that differ only in letter case still count as a
				// change.
				if (string.Equals(DialogPath, value, StringComparison.Ordinal)) return;
				SetValue(DialogPathProperty, value);
				OnPropertyChanged(nameof(DialogPath));
			}
		}
		#endregion DialogPath

		#region VideoAssets
		public static readonly DependencyProperty VideoAssetsProperty = DependencyProperty.Register(nameof(VideoAssets), typeof(ObservableCollection<VideoAsset>), typeof(EditableAssetTracks), new PropertyMetadata(null));

		[Bindable(true)]
		public ObservableCollection<VideoAsset> VideoAssets
		{
			get
			{
				return (ObservableCollection<VideoAsset>)GetValue(VideoAssetsProperty);
			}
			set
			{
				if (Equals(VideoAssets, value)) return;
				SetValue(VideoAssetsProperty, value);
				OnPropertyChanged(nameof(VideoAssets));
			}
		}
		#endregion VideoAssets

		#region NonVideoAssets
		public static readonly DependencyProperty NonVideoAssetsProperty = DependencyProperty.Register(nameof(NonVideoAssets), typeof(ObservableCollection<Asset>), typeof(EditableAssetTracks), new PropertyMetadata(null));

		[Bindable(true)]
		public ObservableCollection<Asset> NonVideoAssets
		{
			get
			{
				return (ObservableCollection<Asset>)GetValue(NonVideoAssetsProperty);
			}
			set
			{
				if (Equals(NonVideoAssets, value)) return;
				SetValue(NonVideoAssetsProperty, value);
				OnPropertyChanged(nameof(NonVideoAssets));
			}
		}
		#endregion NonVideoAssets

		#region SubtitleAssets
		public static readonly DependencyProperty SubtitleAssetsProperty = DependencyProperty.Register(nameof(SubtitleAssets), typeof(ObservableCollection<SubtitleAsset>), typeof(EditableAssetTracks), new PropertyMetadata(null));

		[Bindable(true)]
		public ObservableCollection<SubtitleAsset> SubtitleAssets
		{
			get
			{
				return (ObservableCollection<SubtitleAsset>)GetValue(SubtitleAssetsProperty);
			}
			set
			{
				if (Equals(SubtitleAssets, value)) return;
				SetValue(SubtitleAssetsProperty, value);
				OnPropertyChanged(nameof(SubtitleAssets));
			}
		}
		#endregion SubtitleAssets

		#region ImageSequenceAssets
		public static readonly DependencyProperty ImageSequenceAssetsProperty = DependencyProperty.Register(nameof(ImageSequenceAssets), typeof(ObservableCollection<ImageSequenceAsset>), typeof(EditableAssetTracks), new PropertyMetadata(null, ImageSequenceAssetsPropertyChanged));

		/// <summary>
		/// Rebuilds the working list _ImageSequenceAssets from the bound list each time
		/// ImageSequenceAssets changes; a null value gives an empty list rather than null.
		/// </summary>
		static void ImageSequenceAssetsPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
		{
			EditableAssetTracks expectedElement = (EditableAssetTracks)element;
			ObservableCollection<ImageSequenceAsset> images = e.NewValue as ObservableCollection<ImageSequenceAsset>;
			ObservableCollection<ImageSequenceAssetWithAnalyze> dataList = new ObservableCollection<ImageSequenceAssetWithAnalyze>();
			if (images != null)
			{
				foreach (var image in images)
				{
					// Only dirPath, startFilename and dataForFFMpeg are copied, so any other state
					// on the new items starts at its default.
					ImageSequenceAssetWithAnalyze data = new ImageSequenceAssetWithAnalyze();
					data.dirPath = image.dirPath;
					data.startFilename = image.startFilename;
					data.dataForFFMpeg = image.dataForFFMpeg;
					dataList.Add(data);
				}
			}
			expectedElement._ImageSequenceAssets = dataList;
		}

		[Bindable(true)]
		public ObservableCollection<ImageSequenceAsset> ImageSequenceAssets
		{
			get
			{
				return (ObservableCollection<ImageSequenceAsset>)GetValue(ImageSequenceAssetsProperty);
			}
			set
			{
				if (Equals(ImageSequenceAssets, value)) return;
				SetValue(ImageSequenceAssetsProperty, value);
				OnPropertyChanged(nameof(ImageSequenceAssets));
			}
		}
		private ObservableCollection<ImageSequenceAssetWithAnalyze> _dataImageSequenceAssets;
		/// <summary>
		/// Working list shown in the image-sequence grid; replacing it also re-raises
		/// ImageSequenceAssetsToggleStatus so the select-all checkbox follows the new items.
		/// </summary>
		public ObservableCollection<ImageSequenceAssetWithAnalyze> _ImageSequenceAssets
		{
			get
			{
				return _dataImageSequenceAssets;
			}
			set
			{
				if (Equals(_dataImageSequenceAssets, value)) return;
				_dataImageSequenceAssets = value;
				OnPropertyChanged(nameof(ImageSequenceAssetsToggleStatus));
				OnPropertyChanged(nameof(_ImageSequenceAssets));
			}
		}
		/// <summary>
		/// Three-state value for the select-all checkbox: true when every folder is enabled, false
		/// when none is or the list is null or empty, and null when mixed.
		/// </summary>
		public bool? ImageSequenceAssetsToggleStatus
		{
			get
			{
				ObservableCollection<ImageSequenceAssetWithAnalyze> items = _ImageSequenceAssets;
				if (items == null || items.Count <= 0)
				{
					return false;
				}
				int totalImageSequenceFolderCount = items.Count;
				int unselectedCounts = items.Count(l => l.enable == false);
				int imageSequenceCount = totalImageSequenceFolderCount - unselectedCounts;

				// Example: 3 folders with 1 disabled gives unselectedCounts 1 and
				// imageSequenceCount 2, so neither test matches and null is returned.
				if (unselectedCounts == 0) return true;
				if (imageSequenceCount == 0) return false;
				return null;
			}
		}
		#endregion ImageSequenceAssets

		#region AssetType
		public enum EnumAssetType
		{
			VIDEO,
			NON_VIDEO,
			IMAGE_SEQUENCE,
			SUBTITLE
		}

		public static readonly DependencyProperty AssetTypeProperty = DependencyProperty.Register(nameof(AssetType), typeof(EnumAssetType), typeof(EditableAssetTracks), new PropertyMetadata(EnumAssetType.VIDEO));

		[Bindable(true)]
		public EnumAssetType AssetType
		{
			get
			{
				return (EnumAssetType)GetValue(AssetTypeProperty);
			}
			set
			{
				if (AssetType == value) return;
				SetValue(AssetTypeProperty, value);
				OnPropertyChanged(nameof(AssetType));
			}
		}
		#endregion AssetType

		#region TrackLength
		public static readonly DependencyProperty TrackLengthProperty = DependencyProperty.Register(nameof(TrackLength), typeof(long), typeof(EditableAssetTracks), new PropertyMetadata(0L));

		[Bindable(true)]
		public long TrackLength
		{
			get
			{
				return (long)GetValue(TrackLengthProperty);
			}
			set
			{
				if (TrackLength == value) return;
				SetValue(TrackLengthProperty, value);
				OnPropertyChanged(nameof(TrackLength));
			}
		}
		#endregion TrackLength

		#region OpenFiles
		string[] dataOpenFiles;
		/// <summary>
		/// Paths from the most recent add, set before they are sorted into a collection, so callers
		/// can read what was chosen even for the IMAGE_SEQUENCE type, where Add touches no
		/// collection.
		/// </summary>
		public string[] OpenFiles
		{
			get
			{
				return dataOpenFiles;
			}
			set
			{
				if (Equals(dataOpenFiles, value)) return;
				dataOpenFiles = value;
				OnPropertyChanged(nameof(OpenFiles));
			}
		}
		#endregion OpenFiles

		#region LV_assets_EDITABLE
		ListView _LV_assets_EDITABLE;
		ListView LV_assets_EDITABLE
		{
			get
			{
				// Looked up by name in the visual tree of the content panel on first use and
				// cached; a null result is not cached, so the search is repeated until the
				// ListView exists.
				return _LV_assets_EDITABLE ?? (_LV_assets_EDITABLE = ContentPanel_ContentControl.FindVisualChildren<ListView>(false).FirstOrDefault(l => l.Name == "LV_assets_EDITABLE"));
			}
		}
		#endregion LV_assets_EDITABLE

		#region LV_assets_LIST
		ListView _LV_assets_LIST;
		ListView LV_assets_LIST
		{
			get
			{
				return _LV_assets_LIST ?? (_LV_assets_LIST = ContentPanel_ContentControl.FindVisualChildren<ListView>(false).FirstOrDefault(l => l.Name == "LV_assets_LIST"));
			}
		}
		#endregion LV_assets_LIST

		#region DG_ImageSequence
		DataGrid _DG_ImageSequence;
		DataGrid DG_ImageSequence
		{
			get
			{
				return _DG_ImageSequence ?? (_DG_ImageSequence = ContentPanel_ContentControl.FindVisualChildren<DataGrid>(false).FirstOrDefault(l => l.Name == "DG_ImageSequence"));
			}
		}
		#endregion DG_ImageSequence

		#endregion Properties
		/// <summary>
		/// The dialogs are kept as fields so filters, initial directory and Multiselect persist
		/// between openings.
		/// </summary>
		OpenFileDialog openFileDialog;
		OpenFileDialog imageSequenceStartFileSelectDialog;
		CommonOpenFileDialog folderBrowseDialog;
		public bool? addFileDialogResult;
		public bool imageSequenceFileDialogResult;
		public AddFileHandleIntercept addFileHandleIntercept;
		#region Constructors
		public EditableAssetTracks()
		{
			// Init Fields
			openFileDialog = new OpenFileDialog()
			{
				Multiselect = true
			};
			// Separate single-file dialog used only to pick a new start file inside an
			// image-sequence folder.
			imageSequenceStartFileSelectDialog = new OpenFileDialog()
			{
				CheckFileExists = true
			};
			folderBrowseDialog = new CommonOpenFileDialog()
			{
				Title = Strings.OpenImageSequenceFolder_FolderBrowserDialogDescription,
				IsFolderPicker = true
			};
			// Starts as false so a caller reading it before any add sees no accepted dialog.
			addFileDialogResult = false;

			// The dialogs are built before InitializeComponent because XAML may set DialogFilters
			// or DialogPath here, and their change callbacks use openFileDialog.
			InitializeComponent();
			// Init Commands
			CommandBindings.Add(new CommandBinding(ListRoutedUICommands.Add, Add_Executed));
			CommandBindings.Add(new CommandBinding(ListRoutedUICommands.Remove, Remove_Executed, Remove_CanExecute));
			CommandBindings.Add(new CommandBinding(ListRoutedUICommands.MoveUp, MoveUp_Executed, MoveUp_CanExecute));
			CommandBindings.Add(new CommandBinding(ListRoutedUICommands.MoveDown, MoveDown_Executed, MoveDown_CanExecute));
			CommandBindings.Add(new CommandBinding(Commands.ImageSequenceBrowseFolder, ImageSequenceBrowseFolder_Executed, ImageSequenceBrowseFolder_CanExecute));
			CommandBindings.Add(new CommandBinding(Commands.ImageSequenceToggleEnableAll, ImageSequenceToggleSelectAll_Executed, ImageSequenceToggleSelectAll_CanExecute));
			CommandBindings.Add(new CommandBinding(Commands.ImageSequenceToggleEnable, ImageSequenceToggleEnable_Executed, ImageSequenceToggleEnable_CanExecute));
			CommandBindings.Add(new CommandBinding(Commands.ImageSequenceChooseStartFile, ImageSequenceChooseStartFile_Executed));
			CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Browse, Browse_Executed));

			MouseDoubleClick += delegate
			{

			};

		}

		/// <summary>
		/// Wraps each path in a new T with its path set and appends it to Assets, asking
		/// addFileHandleIntercept first when one is set.
		/// </summary>
		void Add<T>(ObservableCollection<T> Assets, string[] filepaths) where T : Asset, new()
		{
			if (Assets == null)
			{
				Assets = new ObservableCollection<T>();
			}
			foreach (var file in filepaths)
			{
				if (addFileHandleIntercept != null)
				{
					AddFileHandleInterceptResult result = addFileHandleIntercept.Invoke(file);
					if (result == AddFileHandleInterceptResult.HANDLED)
					{
						continue;
					}
					// Files already added earlier in the loop stay in the collection when the
					// batch stops here.
					if (result == AddFileHandleInterceptResult.QUIT)
					{
						addFileDialogResult = false;
						return;
					}
				}
				// Clearing before every add leaves only the last accepted file in SINGLE mode,
				// e.g. three paths end with one asset holding the third.
				if (ViewMode == EnumViewMode.SINGLE)
				{
					Assets.Clear();
				}
				T asset = new T()
				{
					path = file
				};

				Assets.Add(asset);
			}
		}
		#region Handlers
		void Add_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Add(null);
		}

		/// <summary>
		/// With no path, shows the file dialog and uses its selection; with a path, skips the
		/// dialog and treats the add as accepted.
		/// </summary>
		public void Add(string filepath = null)
		{
			string[] filepaths = null;
			if (filepath == null)
			{
				// Multi-select is set on every call because ViewMode can change between openings.
				openFileDialog.Multiselect = ViewMode != EnumViewMode.SINGLE;
				addFileDialogResult = openFileDialog.ShowDialogWithoutException();
				if (!addFileDialogResult.GetValueOrDefault())
				{
					return;
				}
				filepaths = openFileDialog.FileNames;
				// Storing the folder of the first chosen file runs DialogPathPropertyChanged, so
				// the next opening starts in that folder.
				DialogPath = Path.GetDirectoryName(filepaths.First());
			}
			else
			{
				addFileDialogResult = true;
				filepaths = new string[] { filepath };
			}
			OpenFiles = filepaths;
			// Each branch creates the target collection when it is null before adding, so the
			// bound property holds the new collection; IMAGE_SEQUENCE has no branch, because
			// folders are added through AddImageSequenceFolder.
			if (AssetType == EnumAssetType.VIDEO)
			{
				if (VideoAssets == null)
				{
					VideoAssets = new ObservableCollection<VideoAsset>();
				}
				Add(VideoAssets, filepaths);
			}
			else if (AssetType == EnumAssetType.NON_VIDEO)
			{
				if (NonVideoAssets == null)
				{
					NonVideoAssets = new ObservableCollection<Asset>();
				}
				Add(NonVideoAssets, filepaths);
			}
			else if (AssetType == EnumAssetType.SUBTITLE)
			{
				if (SubtitleAssets == null)
				{
					SubtitleAssets = new ObservableCollection<SubtitleAsset>();
				}
				Add(SubtitleAssets, filepaths);
			}
		}

		void Remove_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			var selectedItems = GetSelectedItems();
			if (selectedItems == null) return;

			if (AssetType == EnumAssetType.VIDEO)
			{
				// The selection is copied with ToList first so that removing items, which can
				// change the selection being read, does not disturb the enumeration.
				selectedItems.OfType<VideoAsset>().ToList().ForEach(item => VideoAssets.Remove(item));
			}
			else if (AssetType == EnumAssetType.NON_VIDEO)
			{
				selectedItems.OfType<Asset>().ToList().ForEach(item => NonVideoAssets.Remove(item));
			}
			else if (AssetType == EnumAssetType.SUBTITLE)
			{
				selectedItems.OfType<SubtitleAsset>().ToList().ForEach(item => SubtitleAssets.Remove(item));
			}
		}

		/// <summary>
		/// Enabled only when the current view mode and asset type yield a selection list.
		/// </summary>
		void Remove_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = GetSelectedItems() != null;
		}

		/// <summary>
		/// Moves every selected item one step up or down in the collection for the current asset
		/// type, image sequences included.
		/// </summary>
		void MoveItems(bool MoveDown = false)
		{
			var selectedItems = GetSelectedItems();
			if (selectedItems == null) return;

			if (AssetType == EnumAssetType.VIDEO)
			{
				var selectedDataItems = GetSortedSelectedDataItems(VideoAssets, selectedItems, MoveDown);
				Move(VideoAssets, selectedDataItems, MoveDown);
			}
			else if (AssetType == EnumAssetType.NON_VIDEO)
			{
				var selectedDataItems = GetSortedSelectedDataItems(NonVideoAssets, selectedItems, MoveDown);
				Move(NonVideoAssets, selectedDataItems, MoveDown);
			}
			else if (AssetType == EnumAssetType.SUBTITLE)
			{
				var selectedDataItems = GetSortedSelectedDataItems(SubtitleAssets, selectedItems, MoveDown);
				Move(SubtitleAssets, selectedDataItems, MoveDown);
			}
			else if (AssetType == EnumAssetType.IMAGE_SEQUENCE)
			{
				var selectedDataItems = GetSortedSelectedDataItems(_ImageSequenceAssets, selectedItems, MoveDown);
				Move(_ImageSequenceAssets, selectedDataItems, MoveDown);
			}
		}

		/// <summary>
		/// Pairs each selected item with its current position in datas and orders the pairs
		/// ascending for moving up or descending for moving down, so each move leaves the indexes
		/// of the items still to be moved unchanged.
		/// </summary>
		IOrderedEnumerable<KeyValuePair<int, T>> GetSortedSelectedDataItems<T>(ObservableCollection<T> datas, IList selectedItems, bool descending = false)
		{
			var items = selectedItems.OfType<T>();
			Dictionary<int, T> dict = new Dictionary<int, T>();

			foreach (var item in items)
			{
				int index = datas.IndexOf(item);
				dict.Add(index, item);
			}
			if (!descending)
			{
				return dict.OrderBy(f => f.Key);
			}
			else
			{
				return dict.OrderByDescending(f => f.Key);
			}
		}

		/// <summary>
		/// Moves each item one place toward its target, keeping a block of selected items that is
		/// pressed against an end of the list in place.
		/// </summary>
		void Move<T>(ObservableCollection<T> datas, IOrderedEnumerable<KeyValuePair<int, T>> dict, bool MoveDown = false)
		{
			int count = datas.Count;
			int? insertIndex = null;
			foreach (var entry in dict)
			{
				int index = entry.Key;
				// The target is clamped to the list, so an item already at position 0 (up) or
				// count - 1 (down) maps to its own index.
				int targetIndex = MoveDown ? Math.Min(count - 1, index + 1) : Math.Max(0, index - 1);
				var cachedInsertIndex = insertIndex;
				insertIndex = null;
				// If the previous item could not move and this one would step into its slot, this
				// item also stays and becomes the new blocked position. Example moving up with
				// selection 0, 1, 3: item 0 is blocked, item 1 targets 0 and stays, and item 3
				// moves to 2.
				if (cachedInsertIndex.HasValue && targetIndex == cachedInsertIndex.Value) { insertIndex = index; continue; }
				if (index != targetIndex)
				{
					datas.Move(index, targetIndex);
				}
				else
				{
					// Records the blocked position for the next item in sorted order; insertIndex
					// is cleared each pass, so only the item that directly follows a blocked one
					// is held back.
					insertIndex = targetIndex;
				}
			}
		}

		void MoveUp_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			MoveItems(false);
		}

		void MoveUp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = GetSelectedItems() != null;
		}

		void MoveDown_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			MoveItems(true);
		}

		void MoveDown_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = GetSelectedItems() != null;
		}

		void ImageSequenceBrowseFolder_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			AddImageSequenceFolder(null);
			e.Handled = true;
		}

		/// <summary>
		/// Without a directory, shows the folder picker starting at the last saved image-sequence
		/// folder; a given directory is treated as accepted without a dialog.
		/// </summary>
		public void AddImageSequenceFolder(string dir = null)
		{
			var setting = StateSettingsManager.Instance.data;
			if (dir == null)
			{
				folderBrowseDialog.InitialDirectory = setting.dialogPaths.browseVideoImageSequence;
				imageSequenceFileDialogResult = folderBrowseDialog.ShowDialog() == CommonFileDialogResult.Ok;
				if (imageSequenceFileDialogResult)
				{
					dir = folderBrowseDialog.FileName;
				}
			}
			else
			{
				imageSequenceFileDialogResult = true;
			}
			OpenFiles = new string[] { dir };
			if (imageSequenceFileDialogResult)
			{
				// The chosen folder is saved to settings before parsing so the next picker opens
				// there, and the parse replaces the whole working list rather than appending to
				// it.
				setting.dialogPaths.browseVideoImageSequence = dir;
				setting.Save();
				LoadImageSequencesFolder(dir);
			}
		}

		void ImageSequenceBrowseFolder_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		void ImageSequenceToggleSelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			var datas = _ImageSequenceAssets;
			if (datas == null)
			{
				e.Handled = true;
				return;
			}

			bool value = true;
			// A null (mixed) status counts as false, so a partly enabled list becomes fully
			// enabled and only a fully enabled list is cleared.
			if (ImageSequenceAssetsToggleStatus.GetValueOrDefault())
			{
				value = false;
			}
			foreach (var data in datas)
			{
				data.enable = value;
			}
			// Raised by hand because changing enable on the items does not by itself update the
			// checkbox bound to this status.
			OnPropertyChanged(nameof(ImageSequenceAssetsToggleStatus));
			e.Handled = true;
		}

		void ImageSequenceToggleSelectAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Only refreshes the select-all status after a single row's enable flag has changed.
		/// </summary>
		void ImageSequenceToggleEnable_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			OnPropertyChanged(nameof(ImageSequenceAssetsToggleStatus));
			e.Handled = true;
		}

		void ImageSequenceToggleEnable_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// The command parameter is the grid row's item; any other parameter type ends the command.
		/// </summary>
		void ImageSequenceChooseStartFile_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			var d = e.Parameter as ImageSequenceAssetWithAnalyze;
			if (d == null) return;

			var ofd = imageSequenceStartFileSelectDialog;

			ofd.InitialDirectory = d.dirPath;
			var result = ofd.ShowDialogWithoutException();
			if (result.GetValueOrDefault())
			{
				var filepath = ofd.FileName;
				var dir = Path.GetDirectoryName(filepath);
				var filename = Path.GetFileName(filepath);
				// The dialog may browse elsewhere, so a file outside the row's folder is refused;
				// the message is shown only in GUI mode.
				if (d.dirPath != dir)
				{
					if (AXPlayerController.Instance().isGUIMode())
					{
						MessageBox.Show("You can only select a file in the same directory.", "Image Sequences", MessageBoxButton.OK, MessageBoxImage.Asterisk);
					}
					return;
				}
				// The folder is parsed again from the chosen file, and the new item replaces the
				// old one at the same position so the grid row is swapped in place.
				var newFolderItem = Parser.ParseAssetFromImageSequenceFolder(new DirectoryInfo(d.dirPath), filename);
				int index = _ImageSequenceAssets.IndexOf(d);
				_ImageSequenceAssets[index] = newFolderItem;
			}
			e.Handled = true;
		}
		
		/// <summary>
		/// The cast selects the Add(string) overload explicitly; a null path opens the file dialog.
		/// </summary>
		void Browse_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			Add((string)null);
			e.Handled = true;
		}
		#endregion Handlers
		#endregion Constructors

		/// <summary>
		/// Converts the working list back to plain ImageSequenceAssets. Setting the property runs
		/// ImageSequenceAssetsPropertyChanged, which rebuilds _ImageSequenceAssets from the result.
		/// </summary>
		public void GetImageSequenceAssets()
		{
			ObservableCollection<ImageSequenceAsset> imageSequenceAssets = Parser.GetImageSequenceAssets(_ImageSequenceAssets);
			ImageSequenceAssets = imageSequenceAssets;
		}

		IList GetSelectedItems()
		{
			// The image-sequence grid takes priority over the view mode; for SINGLE mode with
			// other asset types null is returned, which disables remove and move.
			if (AssetType == EnumAssetType.IMAGE_SEQUENCE)
			{
				return DG_ImageSequence.GetSelectedItems();
			}
			else if (ViewMode == EnumViewMode.EDITABLE)
			{
				return LV_assets_EDITABLE.GetSelectedItems();
			}
			else if (ViewMode == EnumViewMode.LIST)
			{
				return LV_assets_LIST.GetSelectedItems();
			}
			return null;
		}
		#region Timeline stuff
		/// <summary>
		/// Maps a frame position to a pixel offset along the track, e.g. width 400, frame 250 and
		/// TrackLength 1000 give 100; with TrackLength 0 the double division gives Infinity, or NaN
		/// when the numerator is 0.
		/// </summary>
		double GetRatioPosValue(double trackWidth, long framePosition)
		{
			return (trackWidth * framePosition) / TrackLength;
		}
		void Move(Thumb thumb, double distance)
		{
		}

		void MoveFrame(Thumb thumb, int step)
		{
		}
		#endregion
		/// <summary>
		/// Names of the templated parts, matching the names searched for in the lazy lookups above.
		/// </summary>
		public class ControlsName
		{
			public const string PART_Track = "PART_Track";
			public const string LV_assets_EDITABLE = "LV_assets_EDITABLE";
			public const string LV_assets_LIST = "LV_assets_LIST";
			public const string DG_ImageSequence = "DG_ImageSequence";
		}
		/// <summary>
		/// Commands owned by this control and bound to their handlers in the constructor.
		/// </summary>
		public class Commands
		{
			public static RoutedUICommand ImageSequenceToggleEnableAll = new RoutedUICommand("Toggle Select All", nameof(ImageSequenceToggleEnableAll), typeof(Commands));
			public static RoutedUICommand ImageSequenceToggleEnable = new RoutedUICommand("Toggle Select", nameof(ImageSequenceToggleEnable), typeof(Commands));
			public static RoutedUICommand ImageSequenceBrowseFolder = new RoutedUICommand(Strings.Browse, nameof(ImageSequenceBrowseFolder), typeof(Commands));
			public static RoutedUICommand ImageSequenceChooseStartFile = new RoutedUICommand("Choose Start File", nameof(ImageSequenceChooseStartFile), typeof(Commands));
		}
		void LoadImageSequencesFolder(string dir)
		{
			var imagesFolderItems = Parser.ParseImageSequenceFolder(dir);
			_ImageSequenceAssets = imagesFolderItems;
		}

		/// <summary>
		/// Passes the drag's horizontal change in pixels on to Move.
		/// </summary>
		void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
		{
			var thumb = sender as Thumb;
			Move(thumb, e.HorizontalChange);
		}
		/// <summary>
		/// Left and Right step the thumb by one frame, -1 and +1, and mark the key handled; other
		/// keys pass through untouched.
		/// </summary>
		void Thumb_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == Key.Left || e.Key == Key.Right)
			{
				Thumb thumb = sender as Thumb;
				int step = 1;
				if (e.Key == Key.Left)
				{
					step *= -1;
				}
				MoveFrame(thumb, step);
				e.Handled = true;
			}
		}
	}
}
