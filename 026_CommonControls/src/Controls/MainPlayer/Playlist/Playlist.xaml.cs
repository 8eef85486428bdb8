/*
 * A WPF playlist control that shows and edits the playlist held by the PlaylistManager singleton.
 * The constructor two-way binds CurrentPlaylist to the manager's currentPlaylist and registers
 * handlers for add, remove, move, expand/collapse, load, save and apply-to-all routed commands.
 * Most handlers take the selected entries from the templated ListBox and hand them to the manager.
 * OnApplyTemplate finds that ListBox and wires double-click playback and file drag-drop, so
 * handlers that touch LB_playlist depend on the template having been applied. When the context
 * menu opens, item-specific entries are shown only if the click hit a playlist-item container, and
 * those entries receive that item's data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF;
using IXVELIO.WPF.Transversing;

using CommonControls.Code.MainPlayer.Playlist;
using CommonControls.Code.MainPlayer.Data;
using Newtonsoft.Json;
using CommonControls.Controls.MainPlayer.Util.UI;
using Microsoft.Win32;

namespace CommonControls.Controls.MainPlayer.Playlist
{
    /// <summary>
    /// 播放列表
    /// </summary>
	public partial class Playlist : UserControl,
        INotifyPropertyChanged
    {
        #region 定义
        /// <summary>
        /// 控件名称们
        /// </summary>
        public class ControlsName
        {
            /// <summary>
            /// Its value is "LB_playlist", the same literal OnApplyTemplate passes to
            /// GetTemplateChild.
            /// </summary>
            public const string LB_playlist = nameof(LB_playlist);
            /// <summary>
            /// Context-menu controls whose GroupName attached property equals this are shown,
            /// hidden and given item data in Playlist_ContextMenuOpening.
            /// </summary>
            public const string GROUP_PlaylistItem_ContextMenuItem = nameof(GROUP_PlaylistItem_ContextMenuItem);
            /// <summary>
            /// Item containers carry this as their ReferenceData, and the context-menu handler
            /// searches upward for that tag to find the clicked entry.
            /// </summary>
            public const string CONTAINER_PlaylistItem = nameof(CONTAINER_PlaylistItem);
        }

        /// <summary>
        /// 命令们
        /// </summary>
        public class Commands
        {
            public Commands()
            {
            }

            /// <summary>
            /// Each command is owned by Playlist and handled through this control's
            /// CommandBindings, so it takes effect when raised from elements inside the control.
            /// </summary>
            public static readonly RoutedUICommand AddImageSequenceFolder = new RoutedUICommand(
                nameof(AddImageSequenceFolder),
                nameof(AddImageSequenceFolder),
                typeof(Playlist)
                );
            public static readonly RoutedUICommand AddNetworkStream = new RoutedUICommand(
                nameof(AddNetworkStream),
                nameof(AddNetworkStream),
                typeof(Playlist)
                );
            public static readonly RoutedUICommand Load = new RoutedUICommand(
                nameof(Load),
                nameof(Load),
                typeof(Playlist)
                );
            public static readonly RoutedUICommand SaveAs = new RoutedUICommand(
                "Save As",
                nameof(SaveAs),
                typeof(Playlist)
                );
            /// <summary>
            /// The handler expects the source PlaylistItem as the command parameter;
            /// ApplyVolumeToAllItems works the same way.
            /// </summary>
            public static readonly RoutedUICommand ApplyScalingToAllItems = new RoutedUICommand(
                "Apply scaling to all items",
                nameof(ApplyScalingToAllItems),
                typeof(Playlist)
                );
            public static readonly RoutedUICommand ApplyVolumeToAllItems = new RoutedUICommand(
                "Apply volume to all items",
                nameof(ApplyVolumeToAllItems),
                typeof(Playlist)
                );
        }


        /// <summary>
        /// 资源键们
        /// </summary>
        public static class ResourceKeys
        {
            /// <summary>
            /// These keys are scoped to the ResourceKeys type, so a theme dictionary must use the
            /// same type and ID to supply the resources.
            /// </summary>
            public static readonly ComponentResourceKey DetailInfoBackground =
                new ComponentResourceKey(
                    typeof(ResourceKeys),
                    nameof(DetailInfoBackground)
               );
            public static readonly ComponentResourceKey DetailInfoForeground =
                new ComponentResourceKey(
                    typeof(ResourceKeys),
                    nameof(DetailInfoForeground)
               );
            public static readonly ComponentResourceKey ItemIsPlayingForeground =
                 new ComponentResourceKey(
                     typeof(ResourceKeys),
                     nameof(ItemIsPlayingForeground)
                );


            public static readonly ComponentResourceKey ItemIsPlayingDetailInfoForeground =
                 new ComponentResourceKey(
                     typeof(ResourceKeys),
                     nameof(ItemIsPlayingDetailInfoForeground)
                );
        }
        #endregion

        #region 依赖属性

        /// <summary>
        /// Identifies the <see cref="CurrentPlaylist"/> dependency property
        /// </summary>
        public static readonly DependencyProperty CurrentPlaylistProperty = DependencyProperty.Register(
                nameof(CurrentPlaylist),
                typeof(CommonControls.Code.MainPlayer.Playlist.Playlist),
                typeof(Playlist),
                new PropertyMetadata()
            );
        

        #endregion
        #region 属性
        /// <summary>
        /// WPF bindings call SetValue directly and skip this setter, so PropertyChanged fires only
        /// when code assigns through the CLR property.
        /// </summary>
        [Bindable(true)]
        public Code.MainPlayer.Playlist.Playlist CurrentPlaylist
        {
            get
            {
                return (Code.MainPlayer.Playlist.Playlist)GetValue(CurrentPlaylistProperty);
            }
            set
            {
                // Assigning an equal value returns early, which avoids a redundant SetValue and
                // notification.
                if (Equals(CurrentPlaylist, value)) return;
                SetValue(CurrentPlaylistProperty, value);
                OnPropertyChanged(nameof(CurrentPlaylist));
            }
        }

        /// <summary>
        /// This is raised only from the CurrentPlaylist setter in the shown code.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        #endregion



        #region 私有成员
        /// <summary>
        /// The field stays null until OnApplyTemplate finds a ListBox named LB_playlist in the
        /// template.
        /// </summary>
        private ListBox LB_playlist;
        public Func<List<string>, bool> FuncDropEnterIsValid = null;
        #endregion
        #region 构造函数
        /// <summary>
        /// The default style key is overridden so the control's template comes from a Style keyed
        /// to Playlist; OnApplyTemplate searches that template.
        /// </summary>
        static Playlist()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Playlist), new FrameworkPropertyMetadata(typeof(Playlist)));
        }
        public Playlist()
        {
            // The binding is two-way, so the manager's currentPlaylist flows into this control and
            // assignments here are pushed back to the manager.
            SetBinding(CurrentPlaylistProperty, new Binding(nameof(PlaylistManager.currentPlaylist))
            {
                Source = Singleton<PlaylistManager>.Instance,
                Mode = BindingMode.TwoWay
            }
           );
            CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.ListRoutedUICommands.Add, Add_Executed));
            CommandBindings.Add(new CommandBinding(Commands.AddImageSequenceFolder, AddImageSequenceFolder_Executed));
            CommandBindings.Add(new CommandBinding(Commands.AddNetworkStream, AddNetworkStream_Executed));
            // Remove, MoveUp and MoveDown carry CanExecute handlers that enable them only while
            // the ListBox has a selection.
            CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.ListRoutedUICommands.Remove, Remove_Executed, Remove_CanExecute));
            CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.ListRoutedUICommands.MoveUp, MoveUp_Executed, MoveUp_CanExecute));
            CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.ListRoutedUICommands.MoveDown, MoveDown_Executed, MoveDown_CanExecute));
            // Expand and Collapse share the same enabling rule, CanExpandOrCollapseAll.
            CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.ExpandAll, ExpandAll_Executed, ExpandAll_CanExecute));
            CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.CollapseAll, CollapseAll_Executed, CollapseAll_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.Load, Load_Executed));
            CommandBindings.Add(new CommandBinding(Commands.SaveAs, SaveAs_Executed));
            CommandBindings.Add(new CommandBinding(Commands.ApplyScalingToAllItems, ApplyScalingToAllItems_Executed));
            CommandBindings.Add(new CommandBinding(Commands.ApplyVolumeToAllItems, ApplyVolumeToAllItems_Executed));
            

            ContextMenuOpening += Playlist_ContextMenuOpening;

            InitializeComponent();
        }

        private void Playlist_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The search walks from the clicked element up through its ancestors to the first one
            // tagged as a playlist-item container. It yields null when the click was outside any
            // item.
            var ownerItem = (e.OriginalSource as DependencyObject).FindParentAndSelf<FrameworkElement>(
                                    (el) =>
                              {
                                  var tag = el.GetValue(IXVELIO.WPF.AttachedProperty.AP_FrameworkElement.ReferenceDataProperty) as string;
                                  return tag == ControlsName.CONTAINER_PlaylistItem;
                              }
                );

            // Only menu controls in the playlist-item group are gathered; other context-menu
            // entries are never touched here.
            var gridTopLevelItems = ContextMenu.GetAllControlItems(
                    (mi) => mi.GetValue(IXVELIO.WPF.AttachedProperty.AP_FrameworkElement.GroupNameProperty) as string
                            == ControlsName.GROUP_PlaylistItem_ContextMenuItem
                );

            var visibility = ownerItem == null ? Visibility.Collapsed : Visibility.Visible;
            // If the click was outside an item, the item entries are collapsed and no data is
            // attached.
            if (ownerItem == null)
            {
                gridTopLevelItems.ForEach(mi =>
                {
                    mi.Visibility = visibility;
                });
                return;
            }
            // The clicked container's DataContext is the value handed to the item entries.
            var value = ownerItem.DataContext;

            gridTopLevelItems.ForEach(mi =>
            {
                mi.Visibility = visibility;

                // Only MenuItems get the clicked item's data in ReferenceData; other controls in
                // the group are merely made visible.
                if (mi is MenuItem)
                {
                    ((MenuItem)mi).SetValue(IXVELIO.WPF.AttachedProperty.AP_FrameworkElement.ReferenceDataProperty, value);
                }
            });
        }

        public override void OnApplyTemplate()
        {
            // If the template has no ListBox by that name, double-click playback and drag-drop are
            // simply not wired.
            LB_playlist = GetTemplateChild("LB_playlist") as ListBox;
            if (LB_playlist != null)
            {
                LB_playlist.MouseDoubleClick += LB_playlist_MouseDoubleClick;
                //添加 拖放【文件  列表中项】黏附功能(拖放文件时，可直接建立播放项)
                DragDropHelperFromFileToAssetPackageByOpenAssetControl.Attach(
                    LB_playlist,
                    (args) =>
                    {
                        // Dropped files arrive as asset packages. Each one is added as a playlist
                        // item in list order, and then the first item is selected if nothing was
                        // selected.
                        var assetPackageList = args.assetPackageList;
                        // A null or empty drop adds nothing and leaves the selection unchanged.
                        if (assetPackageList.IsNullOrEmpty()) return;
                        var playlistManager = Singleton<PlaylistManager>.Instance;
                        foreach (var residue in assetPackageList)
                        {
                            playlistManager.AddPlaylistItem(residue);
                        }
                        SetDefaultSelectedIndexIfHasItems();
                    },
                    null
                );
            }
            // The base call comes after the wiring, which runs on every template application.
            base.OnApplyTemplate();
        }

        private void LB_playlist_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var element = (FrameworkElement)e.OriginalSource;

            //目的: 当在在某些可接受鼠标事件的控件上时[TextBox,Button]，双击这些子控件不会触发播放播放列表项事件
            if (
                element.FindParentAndSelf<FrameworkElement>(
                (c) =>
                {
                    // The `as bool? == true` test treats an unset or non-bool value as false, so
                    // only elements explicitly marked block playback.
                    return c.GetValue(IXVELIO.WPF.AttachedProperty.AP_FrameworkElement.CancelParentMouseEventProperty) as bool? == true;
                }) != null
                )
                return;

            // A double-click that lands outside any ListBoxItem, such as on empty list space,
            // plays nothing.
            var item = element.FindParent<ListBoxItem>();
            if (item == null) return;

            var playlistItem = item.DataContext as Code.MainPlayer.Playlist.Playlist.PlaylistItem;
            Singleton<PlaylistManager>.Instance.Play(playlistItem);
        }

        /// <summary>
        /// The selected entries that are PlaylistItems go to the manager with the direction flag,
        /// and the manager decides the new positions. A null selection does nothing.
        /// </summary>
        void Move(bool isMoveDown = false)
        {
            var selectedItems = LB_playlist.GetSelectedItems();
            if (selectedItems == null) return;
            var playlistManager = Singleton<PlaylistManager>.Instance;
            playlistManager.MoveItems(selectedItems.OfType<Code.MainPlayer.Playlist.Playlist.PlaylistItem>().ToList(), isMoveDown);
        }

        #region 命令处理相关
        #region 载入列表 命令
        /// <summary>
        /// The manager owns both the file dialog and the loading; this handler only forwards the
        /// request.
        /// </summary>
        internal void Load_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var playlistManager = Singleton<PlaylistManager>.Instance;
            playlistManager.OpenLoadPlaylistDialog();
        }
        #endregion

        #region 另存列表 命令
        internal void SaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var playlistManager = Singleton<PlaylistManager>.Instance;
            playlistManager.OpenSaveAsDialog();
        }
        #endregion
        /// <summary>
        /// 当播放项集合大于 0,且选中索引小于 0 时设置选中索引
        /// </summary>
        internal void SetDefaultSelectedIndexIfHasItems()
        {
            // Without a template there is nothing to select. An existing selection, for example
            // index 2, is kept, so only index -1 on a non-empty list becomes 0.
            if (LB_playlist == null) return;
            //目的: 当playlist之前没有项，而后面建立了项之后，使得playlist选中项也为第一个项
            if (LB_playlist.SelectedIndex >= 0) return;
            if (!LB_playlist.HasItems) return;
            LB_playlist.SelectedIndex = 0;
        }
        #region 添加 命令

        internal void Add_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A null package returns before Handled is set, so the event stays unhandled and
            // nothing is added.
            var assetPackage = AXPlayerController.Instance().GetAssetPackageByOpenAssetControl();
            if (assetPackage == null) return;
            var playlistManager = Singleton<PlaylistManager>.Instance;
            //添加播放项
            playlistManager.AddPlaylistItem(assetPackage);
            //如果当前没有被选中的项，则选择播放列表中的第一项
            SetDefaultSelectedIndexIfHasItems();
            e.Handled = true;
        }
        #endregion

        #region 添加 图像序列(文件夹) 命令
        internal void AddImageSequenceFolder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The flow matches Add_Executed, but the open-asset control is called with its flag
            // set to true.
            var assetPackage = AXPlayerController.Instance().GetAssetPackageByOpenAssetControl(true);
            if (assetPackage == null) return;
            var playlistManager = Singleton<PlaylistManager>.Instance;
            //添加播放项
            playlistManager.AddPlaylistItem(assetPackage);
            //如果当前没有被选中的项，则选择播放列表中的第一项
            SetDefaultSelectedIndexIfHasItems();
            e.Handled = true;
        }
        #endregion

        #region 添加 网络流 命令
        internal void AddNetworkStream_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The flow matches Add_Executed, except the package comes from the network-stream
            // control.
            var assetPackage = AXPlayerController.Instance().GetAssetPackageByOpenNetworkStreamControl();
            if (assetPackage == null) return;
            var playlistManager = Singleton<PlaylistManager>.Instance;
            //添加播放项
            playlistManager.AddPlaylistItem(assetPackage);
            //如果当前没有被选中的项，则选择播放列表中的第一项
            SetDefaultSelectedIndexIfHasItems();
            e.Handled = true;
        }
        #endregion

        #region 移除 命令
        internal void Remove_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedItems = LB_playlist.GetSelectedItems();
            if (selectedItems == null) return;
            var playlistManager = Singleton<PlaylistManager>.Instance;
            // Only the selected objects that are PlaylistItems are passed on for removal.
            playlistManager.RemovePlaylistItems(selectedItems.OfType<Code.MainPlayer.Playlist.Playlist.PlaylistItem>().ToList());

            if (LB_playlist != null && LB_playlist.Items != null)
            {
                // The last remaining item is selected: 5 items minus 2 removed leaves 3, so index
                // 2. If every item is removed, Count 0 gives -1 and the selection is cleared.
                LB_playlist.SelectedIndex = LB_playlist.Items.Count - 1;
            }
        }
        internal void Remove_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // WPF re-queries this, so Remove enables and disables as the selection changes.
            e.CanExecute = LB_playlist.HasSelectedItems();
        }
        #endregion

        #region 上移 命令
        internal void MoveUp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Move() defaults to isMoveDown = false, which means up.
            Move();
        }
        internal void MoveUp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = LB_playlist.HasSelectedItems();
        }
        #endregion

        #region 下移 命令
        internal void MoveDown_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Move(true);
        }
        internal void MoveDown_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = LB_playlist.HasSelectedItems();
        }
        #endregion

        #region 应用缩放到所有项 命令
        /// <summary>
        /// 应用缩放到所有项 命令
        /// </summary>
        internal void ApplyScalingToAllItems_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter that is not a PlaylistItem makes the command do nothing, without a
            // message.
            var selectedItem = e.Parameter as Code.MainPlayer.Playlist.Playlist.PlaylistItem;
            if (selectedItem == null) return;
            var result = MessageBoxResult.Yes;
            // Confirmation is asked only in GUI mode. Otherwise result stays Yes and the scaling
            // is applied at once.
            if (AXPlayerController.Instance().isGUIMode())
            {
                result = MessageBox.Show(
                                   resources.Strings.Playlist_ApplyScalingToAll_MessageBoxContent,
                                   resources.Strings.Playlist_ApplyScalingToAll_MessageBoxTitle,
                                   MessageBoxButton.YesNo,
                                   MessageBoxImage.Question
                      );
            }

            if (result != MessageBoxResult.Yes) return;

            // Each other item gets its own copy made through JSON serialization, so items never
            // share one scaling object. The source item is skipped by reference.
            CurrentPlaylist.datas.ForEach(c =>
            {
                if (c == selectedItem) return;
                c.scalingData = selectedItem.scalingData.CloneByJsonSerialization();
            });
        }
        #endregion

        #region 应用音量到所有项 命令
        /// <summary>
        /// 应用音量到所有项 命令
        /// </summary>
        internal void ApplyVolumeToAllItems_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedItem = e.Parameter as Code.MainPlayer.Playlist.Playlist.PlaylistItem;
            if (selectedItem == null) return;
            var result = MessageBoxResult.Yes;
            // The confirmation flow is the same as for scaling.
            if (AXPlayerController.Instance().isGUIMode())
            {
                result = MessageBox.Show(
                                   resources.Strings.Playlist_ApplyVolumeToAll_MessageBoxContent,
                                   resources.Strings.Playlist_ApplyVolumeToAll_MessageBoxTitle,
                                   MessageBoxButton.YesNo,
                                   MessageBoxImage.Question
                      );
            }

            if (result != MessageBoxResult.Yes) return;

            CurrentPlaylist.datas.ForEach(c =>
            {
                if (c == selectedItem) return;
                // Volume is assigned as is, with no cloning step.
                c.volume = selectedItem.volume;
            });
        }
        #endregion

        #region 展开才项
        bool CanExpandOrCollapseAll()
        {
            // If LB_playlist or Items is null, the comparison becomes null > 0, which is false, so
            // the commands stay disabled.
            if (LB_playlist?.Items?.Count > 0)
            {
                return true;
            }
            return false;
        }

        void ExpandAll(bool isExpand = true)
        {
            if (LB_playlist == null) return;
            // Expansion only works when ItemsSource is a sequence of PlaylistItems; any other
            // source, or none, leaves everything unchanged.
            if (!(LB_playlist.ItemsSource is IEnumerable<Code.MainPlayer.Playlist.Playlist.PlaylistItem> items))
            {
                return;
            }

            // The isExpanded flag is set on the data objects rather than on the ListBox
            // containers, for every item and not just the selected ones.
            items.ForEach(item =>
            {
                item.isExpanded = isExpand;
            });
        }

        void ExpandAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both commands are enabled as soon as the list has any item, whatever the items'
            // current expansion state.
            e.CanExecute = CanExpandOrCollapseAll();
        }
        void ExpandAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ExpandAll(true);
        }
        void CollapseAll_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExpandOrCollapseAll();
        }
        void CollapseAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Collapse reuses ExpandAll with false.
            ExpandAll(false);
        }
        #endregion
        #endregion
        #endregion
    }



}
