using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using CommonControls.Code.MainPlayer.Applications.InstanceSync.Service;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;
using CommonControls.Controls.MainPlayer.Dialog.ImportExport;
using CommonControls.SyncServiceReference;
using IrisDB;
using Xunit;
using TimelineUtil = CommonControls.Controls.MainPlayer.Timeline.Util;

namespace CommonControls.Tests
{
    public class ControlLogicTests
    {
        [Fact]
        public void TimelineMapsPointerToValueSnapsToTicksAndClampsADraggedWindow()
        {
            // X 50 of a 200 px bar over 100..300 is 150.
            Assert.Equal(150, TimelineUtil.GetValueByPointXRelativeToElement(50, 300, 100, 200));
            Assert.Equal(5, TimelineUtil.SnapToTick(7, 0, 100, 5));
            Assert.Equal(15, TimelineUtil.SnapToTick(13, 0, 100, 5));
            // The last tick is clamped to max: 99 with ticks of 30 snaps to 100, not 90 or 120.
            Assert.Equal(100, TimelineUtil.SnapToTick(99, 0, 100, 30));
            // 99 with ticks of 60 snaps to 100, never to the tick 120 past max.
            Assert.Equal(100, TimelineUtil.SnapToTick(99, 0, 100, 60));

            var drag = new TimelineUtil.DragViewHelper.DraggingViewObject { originalDisplayMin = 10, originalDisplayMax = 40 };
            var left = drag.CalculateNewValuesForMinMax(-15, 0, 100);
            Assert.Equal(new[] { 0d, 30d }, new[] { left.min, left.max });
            var right = drag.CalculateNewValuesForMinMax(70, 0, 100);
            Assert.Equal(new[] { 70d, 100d }, new[] { right.min, right.max });
        }

        [Fact]
        public void TimelineZoomKeepsTheValueUnderThePointerAndStopsAtTheFullRange()
        {
            // One wheel step in at X 50 of 200 px over 0..1000: the value there (250) stays a
            // quarter into the new 909.09 wide window.
            var zoomIn = TimelineUtil.ZoomHelper.CalculateNewValuesForZooming(0, 1000, 0, 1000, 1, 120, new System.Windows.Point(50, 0), 250, 200);
            Assert.Equal(1.1, zoomIn.scale, 9);
            Assert.Equal(250 - 1000 / 1.1 / 4, zoomIn.newValues.min, 6);
            Assert.Equal(250 + 1000 / 1.1 * 3 / 4, zoomIn.newValues.max, 6);

            // Zooming out while the whole range shows changes nothing.
            Assert.Null(TimelineUtil.ZoomHelper.CalculateNewValuesForZooming(0, 1000, 0, 1000, 1, -120, new System.Windows.Point(50, 0), 250, 200));

            // Zooming out past the full range snaps to it with scale 1.
            var zoomOut = TimelineUtil.ZoomHelper.CalculateNewValuesForZooming(0, 1000, 100, 1000, 1.05, -120, new System.Windows.Point(100, 0), 550, 200);
            Assert.Equal(1.0, zoomOut.scale);
            Assert.Equal(new[] { 0d, 1000d }, new[] { zoomOut.newValues.min, zoomOut.newValues.max });
        }

        [Fact]
        public void EditingTheStartOfASavedRangeMarkerKeepsItsEnd()
        {
            var marker = new CommonControls.Controls.MainPlayer.Timeline.Data.TimelineMarker { Start = 10, End = 20 };
            marker.CurrentStart = 12;
            Assert.Equal(20, marker.CurrentEnd);
            Assert.True(marker.IsRangeMarker);
        }

        [Fact]
        public void TimelineShowsDropFrameTimecodeWithoutAFileLoaded()
        {
            // 1800 frames at 29.97 drop-frame is one minute and two frames: frames 0 and 1 of
            // minute one are dropped.
            var tcr = TimelineUtil.DisplayHelper.GetTCR(1800, 29.97, true);
            Assert.Equal("00:01:00;02", tcr.getDisplayString);
            Assert.Equal("00:01:00:00", TimelineUtil.DisplayHelper.GetTCR(1800, 30, false).getDisplayString);
        }

        [Fact]
        public void ExportTreeUntickedPartsLeaveTheirFlagsOffAndMixedParentsOn()
        {
            List<ExportOptions> tree = ExportOptions.SetTree();
            ExportOptions packages = tree[0];
            ExportOptions annotations = packages.Children.Single(c => c.Identifier == "Annotations");
            ExportOptions boardThumbnails = packages.Children.Single(c => c.Identifier == "MessageBoard").Children.Single(c => c.Identifier == "Message Board Thumbnails");
            Assert.True(packages.IsChecked);

            annotations.Children.Single(c => c.Identifier == "Annotation Drawings").IsChecked = false;
            boardThumbnails.IsChecked = false;
            Assert.Null(annotations.IsChecked);
            Assert.Null(packages.IsChecked);

            // All off first, so each flag shows what the tree gives it (a mixed parent counts as on).
            var options = new WorkspacesExporter.WorkspaceExportOptions { Packages = false, MessageBoard = false, MessageBoardMessages = false, MessageBoardThumbnails = true, Annotations = false, AnnotationDrawings = true, AnnotationMessages = false, AnnotationMessageThumbnails = false };
            ExportOptions.SetWorkSpaceExportOptions(packages, options);
            Assert.True(options.Packages);
            Assert.True(options.Annotations);
            Assert.False(options.AnnotationDrawings);
            Assert.True(options.AnnotationMessages);
            Assert.True(options.AnnotationMessageThumbnails);
            Assert.True(options.MessageBoard);
            Assert.True(options.MessageBoardMessages);
            Assert.False(options.MessageBoardThumbnails);

            // Ticking the last unticked child makes the parents whole again.
            annotations.Children.Single(c => c.Identifier == "Annotation Drawings").IsChecked = true;
            Assert.True(annotations.IsChecked);
            Assert.Null(packages.IsChecked);
            boardThumbnails.IsChecked = true;
            Assert.True(packages.IsChecked);
        }

        [Fact]
        public void WorkspaceBreadcrumbsFollowTheTreeToTheNodeOfTheRightKind()
        {
            // Folder "Shows" (1) holds folder "Season" (2), which holds workspace "Episode", also
            // ID 2: the trail to the workspace must not stop at the folder of the same ID.
            var workspace = new WorkspaceNode { ID = 2, Name = "Episode" };
            var season = new FolderNode { ID = 2, Name = "Season", nodes = new ObservableCollection<BaseNode> { workspace } };
            var shows = new FolderNode { ID = 1, Name = "Shows", nodes = new ObservableCollection<BaseNode> { season } };
            var other = new FolderNode { ID = 3, Name = "Other", nodes = new ObservableCollection<BaseNode>() };
            var roots = new List<BaseNode> { other, shows };

            var crumbs = new Breadcrumbs();
            Assert.Same(crumbs, crumbs.BuildBreadcrumbs(workspace, roots));
            Assert.Equal("Shows / Season / Episode", crumbs.FullBreadcrumbPath);
            Assert.Equal(new[] { true, true, false }, crumbs.Items.Select(i => i.IsFolder));
            Assert.Equal(new[] { false, false, true }, crumbs.Items.Select(i => i.IsLastItem));

            crumbs.BuildBreadcrumbs(season, roots);
            Assert.Equal("Shows / Season", crumbs.FullBreadcrumbPath);

            crumbs.BuildBreadcrumbs(new FolderNode { ID = 9 }, roots);
            Assert.Equal("No Path", crumbs.FullBreadcrumbPath);
        }

        // As the player's InstanceSyncClient.ClientCallback: callbacks do not wait for the
        // synchronization context of the thread that opened the client.
        [CallbackBehavior(UseSynchronizationContext = false)]
        class SyncCallback : ISyncServiceCallback
        {
            public double paused = double.NaN;
            public readonly ManualResetEvent pausedEvent = new ManualResetEvent(false);
            public void Pause(double positionInSec) { paused = positionInSec; pausedEvent.Set(); }
            public void Play(double positionInSec, int inSpeed, int inSlowMode) { }
            public void Stop() { }
            public void Rewind(int? inSpeed) { }
            public void Forward(int? inSpeed) { }
            public void GoToPosition(double positionInSec) { }
            public void JogFrames(int frames) { }
            public void SyncSpeed(int inSpeed) { }
            public void SyncSlowMode(int inSlowMode) { }
            public void SyncPlaylistMode(int mode) { }
            public void Shutdown() { }
            public void SendMessageForCheckingCircularReference(string msg) { }
        }

        [Fact]
        public void InstanceSyncClientConnectsToAHostAndReceivesItsCommands()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            // The host is set up as InstanceSyncHost does it, on 127.0.0.1. Both ends take a plain
            // NetTcpBinding: SyncServiceBuilder.GetTCPBinding sets ReliableSession.Enabled, and
            // Mono's NetTcpBinding has no reliable session (the property is null).
            var config = new SyncServiceBuilder.Config { IpAddress = "127.0.0.1", PortNo_TCP = port, ServiceInstanceUniqueID = "Instance7" };
            var service = new SyncService(config.ServiceInstanceUniqueID);
            var host = new ServiceHost(service, SyncServiceBuilder.ServiceBaseAddresses(config));
            host.AddServiceEndpoint(typeof(Code.MainPlayer.Applications.InstanceSync.Service.ISyncService), new NetTcpBinding(), "tcp");
            host.Open();
            var callback = new SyncCallback();
            var client = new SyncServiceClient(new InstanceContext(callback), new NetTcpBinding(), new EndpointAddress(SyncServiceBuilder.ServiceEndpointAddress(config)));
            try
            {
                client.Open();
                // The self-connect check: the owner's ID matches trimmed and in any case.
                Assert.True(client.IsServiceOwner(" instance7 "));
                Assert.False(client.IsServiceOwner("Instance1"));
                Assert.False(client.IsServiceOwner("  "));

                client.Connect();
                Assert.Equal(1, service.noOfClients);
                service.Pause(12.5);
                Assert.True(callback.pausedEvent.WaitOne(5000));
                Assert.Equal(12.5, callback.paused);
            }
            finally
            {
                client.Abort();
                host.Abort();
            }
        }
    }
}
