/*
 * Builds the docking manager's panel registry, with one descriptor per dockable tool window. Each
 * descriptor joins a PanelID, an AvalonDock LayoutAnchorable whose ContentId is the key that saved
 * layouts use, the XAML to load, and optional licence, feature, icon, size and callback settings.
 * A built-in XML layout for file comparison refers to these ContentIds by string, so the two must
 * be edited together. Each controlPreparedCallback receives the descriptor, reads its control and
 * returns a result. Icon styles come from Application.Current.FindResource, which throws when a
 * key is missing, so the constructor needs the application's resources loaded before it runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using CommonClass.Applications;
using static CommonClass.Applications.FeaturesMgr;
using CommonControls.Code.MainPlayer.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXVELIO;
using IXVELIO.Events;
using IXVELIO.ProgramPattern;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Layout.Serialization;
using Xceed.Wpf.AvalonDock.Layout;
using static CommonControls.Code.MainPlayer.ApplicationSettings.MainDockingManager.AppDockPanel;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public partial class MainDockingManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Builds the registry of every dockable tool panel, then wires it to the given docking
        /// manager. Prepare runs only after the registry, the serializer, the excluded IDs,
        /// dockingMgr and settings are all assigned, so every field it may read is already set.
        /// </summary>
        public MainDockingManager(DockingManager inDockingMgr)
        {
            // Built-in layout for the file comparison mode. Every ContentId in it must equal the
            // ContentId of a panel registered below, and that is how a saved pane is matched back
            // to its panel. Most follow "LA_" plus the PanelID name, but some are literal strings,
            // such as LA_InstantMessagingToolbox and LA_CurioSearcer. Renaming either side without
            // the other leaves that pane unmatched. The three root DockWidth star values, 0.4129,
            // 2.1530 and 0.4341, add up to about 3.0. That splits the width into roughly 13.8%,
            // 71.8% and 14.5%. Each entry under Hidden names an empty floating pane through
            // PreviousContainerId. Removing one of those floating panes removes the place that
            // panel reopens in.
            defaultDockingStateXML_for_MediaMatch = 
@"
<LayoutRoot xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
	<RootPanel Orientation=""Horizontal"" Resizable=""True"" AllowFixedSize=""False"">
		<LayoutAnchorablePaneGroup Orientation=""Horizontal"" DockWidth=""0.412879132268119*"" FloatingWidth=""546.4"" FloatingHeight=""910.4"" FloatingLeft=""-111.2"" FloatingTop=""628"">
			<LayoutAnchorablePane Id=""bdddd047-2461-43bd-abca-702ec4c96a1e"" FloatingWidth=""546.4"" FloatingHeight=""910.4"" FloatingLeft=""-111.2"" FloatingTop=""628"">
				<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Asset Metadata (Source 1)"" IsSelected=""True"" ContentId=""LA_AssetMetadata"" FloatingLeft=""-111.2"" FloatingTop=""628"" FloatingWidth=""546.4"" FloatingHeight=""910.4"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21""/>
			</LayoutAnchorablePane>
		</LayoutAnchorablePaneGroup>
		<LayoutPanel Orientation=""Vertical"" Resizable=""True"" AllowFixedSize=""True"" DockWidth=""2.15297463169325*"">
			<LayoutAnchorablePaneGroup Orientation=""Horizontal"" DockHeight=""1.25673439640123*"">
				<LayoutAnchorablePane DockWidth=""1*"">
					<LayoutAnchorable CanHide=""False"" CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" IsSelected=""True"" ContentId=""LA_OCX"" CanClose=""False"" CanFloat=""False"" LastActivationTimeStamp=""04/15/2025 12:30:53"" ShowHeader=""False"" CanDockInto=""False""/>
				</LayoutAnchorablePane>				
				<LayoutAnchorablePane DockWidth=""1*"">
					<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Compare Result"" IsSelected=""True"" ContentId=""LA_Comparison_CompareResult"" FloatingLeft=""1621.6"" FloatingTop=""680"" FloatingWidth=""380.8"" FloatingHeight=""334.4"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:30:41""/>
				</LayoutAnchorablePane>
				<LayoutAnchorablePane DockWidth=""1*"">
					<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Source 2"" IsSelected=""True"" ContentId=""LA_Comparison_CompareSource"" FloatingLeft=""1956.8"" FloatingTop=""677.6"" FloatingWidth=""380.8"" FloatingHeight=""368.8"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:27""/>
				</LayoutAnchorablePane>
			</LayoutAnchorablePaneGroup>
			<LayoutAnchorablePaneGroup Orientation=""Vertical"" DockHeight=""0.743265603598777*"" FloatingWidth=""1166"" FloatingHeight=""252"" FloatingLeft=""712"" FloatingTop=""1078"">
				<LayoutAnchorablePane Id=""5041f28e-662e-4a59-b804-5dc8223bde89"" DockHeight=""1.19043999296099*"" FloatingWidth=""1596"" FloatingHeight=""188"" FloatingLeft=""-461"" FloatingTop=""580"">
					<LayoutAnchorable CanHide=""False"" CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Player Controls"" IsSelected=""True"" ContentId=""LA_PlayerControls"" FloatingLeft=""-461"" FloatingTop=""580"" FloatingWidth=""1596"" FloatingHeight=""188"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:29:54""/>
				</LayoutAnchorablePane>
				<LayoutAnchorablePane Id=""58d38c49-11c4-434e-a678-8af84d2823bb"" DockHeight=""0.732368321942866*"" FloatingWidth=""1166"" FloatingHeight=""252"" FloatingLeft=""712"" FloatingTop=""1078""/>
				<LayoutAnchorablePane Id=""8e62eef1-d7ec-4845-a06a-bb804de8d27d"" DockWidth=""0.545413669064748*"" DockHeight=""1.07719168509615*"" FloatingWidth=""902.4"" FloatingHeight=""368.8"" FloatingLeft=""1357.6"" FloatingTop=""1258.4"">
					<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Analyzed Results Timeline"" IsSelected=""True"" ContentId=""LA_TimelineForFileDifference"" FloatingLeft=""1357.6"" FloatingTop=""1258.4"" FloatingWidth=""902.4"" FloatingHeight=""368.8"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:33""/>
				</LayoutAnchorablePane>
			</LayoutAnchorablePaneGroup>
		</LayoutPanel>
		<LayoutAnchorablePane Id=""65a5f0cc-a37f-4f66-a182-e2e102fd8d82"" DockWidth=""0.434146236038635*"" DockHeight=""1.01190328630904*"" FloatingWidth=""902.4"" FloatingHeight=""368.8"" FloatingLeft=""2156.8"" FloatingTop=""652.8"">
			<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Asset Metadata (Source 2)"" IsSelected=""True"" ContentId=""LA_AssetMetadata_CompareSource"" FloatingLeft=""2156.8"" FloatingTop=""652.8"" FloatingWidth=""902.4"" FloatingHeight=""368.8"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21""/>
		</LayoutAnchorablePane>
	</RootPanel>
	<TopSide/>
	<RightSide/>
	<LeftSide/>
	<BottomSide/>
	<FloatingWindows>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""8ff4d684-8e30-45f1-96fd-d3a14829ff19"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""ed3419d5-5035-4d94-9d7d-95c397bf2708"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""61678d9b-768a-4d71-a77c-3fa1bc9dfd03"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""2bb2d005-f3ac-467a-bde7-10188e756434"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""e796c8cc-e7fc-4da3-8aba-b702808ec09b"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""1494caa2-3773-460f-b47d-eedc3a6d5c20"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""106b5d01-699c-475e-b8d1-f8cd464a494a"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""89b5d55c-03a8-4cc7-80af-49b749ed9165"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""51d82a8b-a0e4-4958-9c2a-223ec8352076"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""f7c4d197-38ee-4472-9c85-436d5cf25091"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""8425f789-82ef-4cde-a77a-7043f961bd83"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""922f4cd7-dc5a-409e-b19e-9dcab31a1f9e"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""d10ae277-e507-4b81-9092-11029c14fd65"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""5ace5eeb-d00c-4a57-830f-ad1b7d3ddd20"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""14b0be4e-b80f-4b6c-ad93-466acb8fbcd0"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""0f1c7169-5e09-42ed-9e83-8a5a3845d953"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""7eff9a3a-4029-4630-9db9-430e7ba61b02"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""b89fc4dd-b6b1-4627-933e-e1c815926efa"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""0872941c-d507-4635-9cb1-63f72083d962"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""27bed74b-bde4-4466-90ec-43614d5b5b86"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""8156a367-0344-44fb-81b5-42e8926305bd"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""e9a7038f-1fdf-47ef-97a1-8037a94bf6b1"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""ddedc75d-5c6e-446e-95ac-a7e88b2d7966"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""b1a3b847-c73e-42e7-b3f4-45ca955dd979"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""bf9e4188-cacd-413d-a1c0-332462023463"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""b54f26d0-e3ec-43c6-a0d4-1b0681e41e9c"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""ca65183a-95e0-4922-9db5-8f0abac121b2"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""37133f82-26d1-404e-8f68-a3fb2a64fb55"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""e30be0fc-ed7c-4b2a-9131-041cfd66b476"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""5a6735fd-b4b1-4e10-944a-a17f9a1d654a"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""5b73d0f0-1289-4a66-8745-f1893c2d8b62"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""bda9ce15-4a70-49b3-9ea4-acef42612dca"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""dfbe7362-7d77-43d2-937b-02cdb1d9794c"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""e931463b-1b6b-4756-ac7c-0ae67eb5d70c"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""067d644b-3c9e-4b34-8caf-f027bffbf6eb"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""f5060d69-5ec7-4ed4-a177-dcb0ba4a4631"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""595c3ad9-bb1f-4cff-861f-58abd25eb754"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
		<LayoutFloatingWindow xsi:type=""LayoutAnchorableFloatingWindow"">
			<RootPanel Orientation=""Horizontal"" FloatingWidth=""381"" FloatingHeight=""369"">
				<LayoutAnchorablePane Id=""94405b46-16d0-4d9d-ab32-b234431725cd"" FloatingWidth=""381"" FloatingHeight=""369""/>
			</RootPanel>
		</LayoutFloatingWindow>
	</FloatingWindows>
	<Hidden>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Audio Routing Panel"" IsSelected=""True"" ContentId=""LA_AudioRouting"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""8ff4d684-8e30-45f1-96fd-d3a14829ff19"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Audio Level Meters"" IsSelected=""True"" ContentId=""LA_AudioMeter"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""ed3419d5-5035-4d94-9d7d-95c397bf2708"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Audio Loudness Monitor"" IsSelected=""True"" ContentId=""LA_LoudnessMonitor"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""61678d9b-768a-4d71-a77c-3fa1bc9dfd03"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Audio Mixer"" IsSelected=""True"" ContentId=""LA_AudioMixer"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""2bb2d005-f3ac-467a-bde7-10188e756434"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Name Dropper"" IsSelected=""True"" ContentId=""LA_NameDropper"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""e796c8cc-e7fc-4da3-8aba-b702808ec09b"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Annotation Messages"" IsSelected=""True"" ContentId=""LA_InstantMessagingToolbox"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""1494caa2-3773-460f-b47d-eedc3a6d5c20"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Message Board"" IsSelected=""True"" ContentId=""LA_GeneralInstantMessagingToolbox"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""106b5d01-699c-475e-b8d1-f8cd464a494a"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Vectorscope"" IsSelected=""True"" ContentId=""LA_Vectorscope"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""89b5d55c-03a8-4cc7-80af-49b749ed9165"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Spectrascope"" IsSelected=""True"" ContentId=""LA_Spectrascope"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""51d82a8b-a0e4-4958-9c2a-223ec8352076"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Waveforms Monitor"" IsSelected=""True"" ContentId=""LA_Waveform"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""f7c4d197-38ee-4472-9c85-436d5cf25091"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Report Viewer"" IsSelected=""True"" ContentId=""LA_ReportViewer"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""8425f789-82ef-4cde-a77a-7043f961bd83"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Status Panel"" IsSelected=""True"" ContentId=""LA_StatusPanel"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""922f4cd7-dc5a-409e-b19e-9dcab31a1f9e"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Audio Phase Meter"" IsSelected=""True"" ContentId=""LA_AudioPhaseMeter"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""d10ae277-e507-4b81-9092-11029c14fd65"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Audio Waveforms  |  Output"" IsSelected=""True"" ContentId=""LA_AudioWaveforms"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""5ace5eeb-d00c-4a57-830f-ad1b7d3ddd20"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Playlist"" IsSelected=""True"" ContentId=""LA_Playlist"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""14b0be4e-b80f-4b6c-ad93-466acb8fbcd0"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Projects"" IsSelected=""True"" ContentId=""LA_ManageWorkspace"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""0f1c7169-5e09-42ed-9e83-8a5a3845d953"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Wohler Tachyon Wormhole"" IsSelected=""True"" ContentId=""LA_TachyonWormhole"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""7eff9a3a-4029-4630-9db9-430e7ba61b02"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Curio Search"" IsSelected=""True"" ContentId=""LA_CurioSearcer"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""b89fc4dd-b6b1-4627-933e-e1c815926efa"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Curio Speech to Text"" IsSelected=""True"" ContentId=""LA_CurioSpeechToText"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""0872941c-d507-4635-9cb1-63f72083d962"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Curio Captions"" IsSelected=""True"" ContentId=""LA_CurioCaptions"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""27bed74b-bde4-4466-90ec-43614d5b5b86"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Curio Tags and Descriptions"" IsSelected=""True"" ContentId=""LA_CurioTagsAndDescriptions"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""8156a367-0344-44fb-81b5-42e8926305bd"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Curio OCR"" IsSelected=""True"" ContentId=""LA_CurioOCR"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""e9a7038f-1fdf-47ef-97a1-8037a94bf6b1"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""DorsaDex MetaFarm"" IsSelected=""True"" ContentId=""LA_DorsaDexFarm"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""ddedc75d-5c6e-446e-95ac-a7e88b2d7966"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Live Captions / Subtitles Viewer (608 CC1)"" IsSelected=""True"" ContentId=""LA_CaptionsTerminalWindowCC1"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""b1a3b847-c73e-42e7-b3f4-45ca955dd979"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Live Captions / Subtitles Viewer (608 CC2)"" IsSelected=""True"" ContentId=""LA_CaptionsTerminalWindowCC2"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""bf9e4188-cacd-413d-a1c0-332462023463"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Live Captions / Subtitles Viewer (608 CC3)"" IsSelected=""True"" ContentId=""LA_CaptionsTerminalWindowCC3"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""b54f26d0-e3ec-43c6-a0d4-1b0681e41e9c"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Live Captions / Subtitles Viewer (608 CC4)"" IsSelected=""True"" ContentId=""LA_CaptionsTerminalWindowCC4"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""ca65183a-95e0-4922-9db5-8f0abac121b2"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Live Captions / Subtitles Viewer (708 Service 1)"" IsSelected=""True"" ContentId=""LA_CaptionsTerminalWindowS1"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""37133f82-26d1-404e-8f68-a3fb2a64fb55"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Live Captions / Subtitles Viewer (708 Service 2)"" IsSelected=""True"" ContentId=""LA_CaptionsTerminalWindowS2"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""e30be0fc-ed7c-4b2a-9131-041cfd66b476"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Live Captions / Subtitles Viewer (708 Service 3)"" IsSelected=""True"" ContentId=""LA_CaptionsTerminalWindowS3"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""5a6735fd-b4b1-4e10-944a-a17f9a1d654a"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Live Captions / Subtitles Viewer (708 Service 4)"" IsSelected=""True"" ContentId=""LA_CaptionsTerminalWindowS4"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""5b73d0f0-1289-4a66-8745-f1893c2d8b62"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Live Captions / Subtitles Viewer (708 Service 5)"" IsSelected=""True"" ContentId=""LA_CaptionsTerminalWindowS5"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""bda9ce15-4a70-49b3-9ea4-acef42612dca"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Live Captions / Subtitles Viewer (708 Service 6)"" IsSelected=""True"" ContentId=""LA_CaptionsTerminalWindowS6"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""dfbe7362-7d77-43d2-937b-02cdb1d9794c"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Live Captions / Subtitles Viewer (XDS)"" IsSelected=""True"" ContentId=""LA_CaptionsTerminalWindowXDS"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""e931463b-1b6b-4756-ac7c-0ae67eb5d70c"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Live Captions / Subtitles Viewer (DVB)"" IsSelected=""True"" ContentId=""LA_CaptionsTerminalWindowDVB"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""067d644b-3c9e-4b34-8caf-f027bffbf6eb"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Work List for Asset Packages"" IsSelected=""True"" ContentId=""LA_ProjectWorklist"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""f5060d69-5ec7-4ed4-a177-dcb0ba4a4631"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Log Viewer"" IsSelected=""True"" ContentId=""LA_LoggingViewer"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""595c3ad9-bb1f-4cff-861f-58abd25eb754"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Document Viewer"" IsSelected=""True"" ContentId=""LA_DocumentViewer"" FloatingWidth=""381"" FloatingHeight=""369"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""94405b46-16d0-4d9d-ab32-b234431725cd"" PreviousContainerIndex=""0""/>
		<LayoutAnchorable CanAutoHide=""False"" AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Timeline"" IsSelected=""True"" ContentId=""LA_Timeline"" FloatingLeft=""712"" FloatingTop=""1078"" FloatingWidth=""1166"" FloatingHeight=""252"" CanClose=""False"" LastActivationTimeStamp=""04/15/2025 12:27:21"" PreviousContainerId=""58d38c49-11c4-434e-a678-8af84d2823bb"" PreviousContainerIndex=""0""/>
	</Hidden>
</LayoutRoot>
";
            // The converter used for AppDockPanel LayoutAnchorable values in JSON is created
            // before the registry is built.
            appDockPanel_LayoutAnchorable_JsonConverter = new AppDockPanel_LayoutAnchorable_JsonConverter();
            // Each entry joins a PanelID, a LayoutAnchorable whose ContentId is the key in saved
            // and default layouts, the XAML to load, and an optional licence and feature gate.
            // ContentIds must stay unique. Every panel sets CanClose and CanAutoHide to false and
            // starts at DefaultFloatingWindowSize when floated.
            List<AppDockPanel> _appDockPanels = new List<AppDockPanel>()
            {
                new AppDockPanel()
                {
                    // The ContentId is built as "LA_" plus the enum member's name, so
                    // PanelID.AudioRouting gives "LA_AudioRouting", the same string that the
                    // Hidden list of the comparison layout names. Renaming an enum member
                    // therefore changes its ContentId as well. Saved layouts and the built-in XML
                    // that still use the old name then no longer match this panel.
                    panelID = PanelID.AudioRouting,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.AudioRouting.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_AudioRouting,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/AudioRouting/AudioRouting.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // The type argument must be the root class of the XAML in componentUri,
                        // because the prepare helper is typed to that control.
                        return PrepareDeferResizing<Controls.MainPlayer.AudioRouting.AudioRouting>(adp);
                    },
                    licenseFlag = LicenseFlag.Audio_Streaming,
                    featureFlag = CommonClass.Applications.FeaturesMgr.Feature.audioRouting_AudioMixer_Tools_And_Dashboard,
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_AudioRouting) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.AudioMeter,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.AudioMeter.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_AudioMeter,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/AudioMeter/AudioMeter.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // licenseFlag and featureFlag are only stored on the descriptor here, and
                        // nothing in this constructor reads them. Entries that leave either one
                        // out keep whatever default AppDockPanel gives that member.
                        return PrepareDeferResizing<Controls.MainPlayer.AudioMeter.AudioMeter>(adp);
                    },
                    licenseFlag = LicenseFlag.Audio_Metering_Tools,
                    featureFlag = CommonClass.Applications.FeaturesMgr.Feature.vuMeter_PPM_And_MonoPpm,
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_AudioMeter) as Style,
                    initialOptions = new AppDockPanel.InitialOptions ()
                    {
                        title = CommonControls.resources.Strings.WindowTitle_AudioMeter
                    }
                },
                new AppDockPanel()
                {
                    panelID = PanelID.LoudnessMonitor,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.LoudnessMonitor.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_LoudnessMonitor,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/AudioLoudnessMeter/AudioLoudnessMeter.xaml", UriKind.RelativeOrAbsolute),
                    licenseFlag = LicenseFlag.Loudness_Monitor,
                    featureFlag = CommonClass.Applications.FeaturesMgr.Feature.loudnessMonitor,
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_LoudnessMonitor) as Style,
                    initialOptions = new AppDockPanel.InitialOptions()
                    {
                        title = CommonControls.resources.Strings.WindowTitle_LoudnessMonitor
                    }
                },
                new AppDockPanel()
                {
                    panelID = PanelID.AudioMixer,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.AudioMixer.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_AudioMixer,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/AudioMixer/AudioMixer.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // Unlike AudioRouting and AudioMeter, this entry sets neither licenseFlag
                        // nor featureFlag. Whatever check uses those gates will see the
                        // AppDockPanel defaults for the mixer.
                        return PrepareDeferResizing<Controls.MainPlayer.AudioMixer.AudioMixer>(adp);
                    },
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_AudioMixer) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.NameDropper,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.NameDropper.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_NameDropper,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/NameDropper/NameDropper.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // This entry carries a licence and a feature gate but no iconStyle, so its
                        // iconStyle keeps the AppDockPanel default. That also means no
                        // FindResource lookup happens for it.
                        return PrepareDeferResizing<Controls.MainPlayer.NameDropper.NameDropper>(adp);
                    },
                    licenseFlag = LicenseFlag.MDI___Integrated_Circulation_All__NO_TOOLS_____Use_MDI_Equpt_,
                    featureFlag = CommonClass.Applications.FeaturesMgr.Feature.nameDropperMain_And_Secondary_Player,
                },
                new AppDockPanel()
                {
                    panelID = PanelID.InstantMessaging,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_InstantMessagingToolbox",
                        Title = "Annotation Messages",
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Annotations/InstantMessaging.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // The Title here is a fixed English string rather than a resource string,
                        // so it is not localized like most other panels. The ContentId also breaks
                        // the "LA_" plus PanelID rule. This panel and the message board below
                        // share the same licence and feature flags, so those gates apply to both
                        // of them together.
                        return PrepareDeferResizing<Controls.MainPlayer.Dialog.Annotations.InstantMessaging>(adp);
                    },
                    licenseFlag = LicenseFlag.MDI___Integrated_Circulation_Player__Annotations_,
                    featureFlag = CommonClass.Applications.FeaturesMgr.Feature.annotations,
                },
                new AppDockPanel()
                {
                    panelID = PanelID.GeneralInstantMessaging,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_GeneralInstantMessagingToolbox",
                        Title = "Message Board",
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Annotations/GeneralInstantMessaging.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // This ContentId is also a literal, "LA_GeneralInstantMessagingToolbox",
                        // rather than "LA_" plus the PanelID name. It must stay identical to the
                        // ContentId in the Hidden list of the comparison layout, or that saved
                        // entry no longer finds this panel.
                        return PrepareDeferResizing<Controls.MainPlayer.Dialog.Annotations.GeneralInstantMessaging>(adp);
                    },
                    licenseFlag = LicenseFlag.MDI___Integrated_Circulation_Player__Annotations_,
                    featureFlag = CommonClass.Applications.FeaturesMgr.Feature.annotations,
                },
                new AppDockPanel()
                {
                    panelID = PanelID.Vectorscope,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.Vectorscope.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_Vectorscope,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    minWidth = 100,
                    minHeight = 100,
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Vectorscope/Vectorscope.xaml", UriKind.RelativeOrAbsolute),
                    licenseFlag = LicenseFlag.Conformance_Tools,
                    featureFlag = CommonClass.Applications.FeaturesMgr.Feature.vectorscope,
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_VectorScope) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.Spectrascope,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.Spectrascope.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_Spectrascope,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    minWidth = 100,
                    minHeight = 100,
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Spectrascope/Spectrascope.xaml", UriKind.RelativeOrAbsolute),
                    licenseFlag = LicenseFlag.Video_And_Ancillary_Data_Tools,
                    featureFlag = CommonClass.Applications.FeaturesMgr.Feature.spectra,
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_SpectraScope) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.Waveform,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.Waveform.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_Waveforms,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    minWidth = 100,
                    minHeight = 100,
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/WaveformMonitor/WaveformMonitor.xaml", UriKind.RelativeOrAbsolute),
                    licenseFlag = LicenseFlag.File_Analysis,
                    featureFlag = CommonClass.Applications.FeaturesMgr.Feature.waveformMonitor,
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_Waveforms) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.AssetMetadata,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.AssetMetadata.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_AssetMetadata,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/AssetMetadata/AssetMetadata.xaml", UriKind.RelativeOrAbsolute),
                    licenseFlag = LicenseFlag.MDI___Status_View_Report_ONLY,
                    featureFlag = CommonClass.Applications.FeaturesMgr.Feature.barcodeAndAssetMetadata,
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_AssetMetadata) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.AssetMetadata_CompareSource,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.AssetMetadata_CompareSource.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_AssetMetadata_CompareSource,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/AssetMetadata/AssetMetadata.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // The "as" cast yields null when the loaded control is not an
                        // AssetMetadata. In that case the configuration below is skipped and null
                        // is returned.
                        Controls.MainPlayer.AssetMetadata.AssetMetadata assetMetadata = adp.control as Controls.MainPlayer.AssetMetadata.AssetMetadata;

                        // The comparison player's controller is read once, at the moment this
                        // callback runs. A comparison source player created later is not picked up
                        // by this assignment.
                        if (assetMetadata != null)
                        {
                            // This panel loads the same XAML as the main AssetMetadata panel. This
                            // flag and the controller below are the only things that make it show
                            // the second source.
                            assetMetadata.forCompareSource = true;
                            // The null-conditional operator leaves axPlayerController null when
                            // the comparison source player has not been created yet.
                            assetMetadata.axPlayerController = AXPlayerController.Instance().Comparison_CompareSource_OCX?.Value;
                        }

                        // This is the only callback in the registry written out inline instead of
                        // delegating to a shared helper. It returns the control it configured, or
                        // null when the cast failed.
                        return assetMetadata;
                    },
                    licenseFlag = LicenseFlag.File_Comparison_Tool,
                    featureFlag = CommonClass.Applications.FeaturesMgr.Feature.comparison_Main_Player,
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_AssetMetadata_CompareSource) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.Comparison_CompareSource,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.Comparison_CompareSource.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_Comparison_CompareSource,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/CompareSource/CompareSource.xaml", UriKind.RelativeOrAbsolute),
                    licenseFlag = LicenseFlag.File_Comparison_Tool,
                    featureFlag = CommonClass.Applications.FeaturesMgr.Feature.comparison_Main_Player,
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_Comparison_CompareSource) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.Comparison_CompareResult,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.Comparison_CompareResult.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_Comparison_CompareResult,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/CompareResult/CompareResult.xaml", UriKind.RelativeOrAbsolute),
                    licenseFlag = LicenseFlag.File_Comparison_Tool,
                    featureFlag = CommonClass.Applications.FeaturesMgr.Feature.comparison_Main_Player,
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_Comparison_CompareResult) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.TimelineForFileDifference,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.TimelineForFileDifference.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_TimelineForAnalyzedResults,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/TimelineForDiffDisplay/TimelineForDiffDisplay.xaml", UriKind.RelativeOrAbsolute),
                    licenseFlag = LicenseFlag.File_Comparison_Tool,
                    featureFlag = CommonClass.Applications.FeaturesMgr.Feature.comparison_Main_Player,
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_TimelineForFileDifference) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.ReportViewer,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.ReportViewer.ToString(),
                        Title = "Report Viewer",
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/ReportViewer/ReportViewer.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // This helper is used for the report and status panels instead of the
                        // deferred-resizing helper. Its type argument must match the control
                        // loaded from componentUri.
                        return PrepareDefaultScrollViewerForComponentUri<Controls.MainPlayer.ReportViewer.ReportViewer>(adp);
                    }
                },
                new AppDockPanel()
                {
                    panelID = PanelID.StatusPanel,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.StatusPanel.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_StatusPanel,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/StatusPanel/StatusPanel.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // Both panels that use the scroll-viewer helper have no licence or feature
                        // gate. ReportViewer sets no iconStyle, while this StatusPanel entry does.
                        return PrepareDefaultScrollViewerForComponentUri<Controls.MainPlayer.StatusPanel.StatusPanel>(adp);
                    },
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_StatusPanel) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.AudioPhaseMeter,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.AudioPhaseMeter.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_AudioPhaseMeter,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/AudioPhaseMeter/AudioPhaseMeter.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // Among the entries using the deferred-resizing helper, only AudioMeter
                        // and this AudioPhaseMeter also set initialOptions. In both cases
                        // initialOptions.title is the same resource string as the anchorable's
                        // Title.
                        return PrepareDeferResizing<Controls.MainPlayer.AudioPhaseMeter.AudioPhaseMeter>(adp);
                    },
                    licenseFlag = LicenseFlag.Audio_And_Analaysis_Tools,
                    featureFlag = CommonClass.Applications.FeaturesMgr.Feature.phaseMeter,
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_AudioPhaseMeter) as Style,
                    initialOptions = new AppDockPanel.InitialOptions()
                    {
                        title = CommonControls.resources.Strings.WindowTitle_AudioPhaseMeter
                    }
                },
                new AppDockPanel()
                {
                    panelID = PanelID.AudioWaveforms,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.AudioWaveforms.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_AudioWaveforms,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    minWidth = 100,
                    minHeight = 100,
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/AudioWaveform/AudioWaveform.xaml", UriKind.RelativeOrAbsolute),
                    licenseFlag = LicenseFlag.Standard_Audio_Waveform,
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_AudioWaveforms) as Style,
                    initialOptions = new AppDockPanel.InitialOptions()
                    {
                        title = CommonControls.resources.Strings.WindowTitle_AudioWaveforms
                    }
                },
                new AppDockPanel()
                {
                    panelID = PanelID.Timeline,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.Timeline.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_Timeline,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    minWidth = 100,
                    minHeight = 100,
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Timeline/Timeline.xaml", UriKind.RelativeOrAbsolute),
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_Timeline) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.Playlist,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.Playlist.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_Playlist,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Playlist/Playlist.xaml", UriKind.RelativeOrAbsolute),
                    licenseFlag = LicenseFlag.Video_And_File_Information___Aspect_Ratio___MediaInfo___MetadataToolkit___Object_Storage___Segment_Within_File_and_Bulk_Reconwrap,
                    featureFlag = CommonClass.Applications.FeaturesMgr.Feature.playlist_ExplorerPlayer_PlayerPro,
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_Playlist) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.ManageWorkspace,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.ManageWorkspace.ToString(),
                        Title = "Projects",
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Annotations/ManageProjects.xaml", UriKind.RelativeOrAbsolute),
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_ManageWorkspace) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.TachyonWormhole,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.TachyonWormhole.ToString(),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_TachyonWormhole,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/TachyonWormhole/TachyonWormhole.xaml", UriKind.RelativeOrAbsolute),
                    licenseFlag = LicenseFlag.WohlerTwr_SDI_12G8K
                },
                new AppDockPanel()
                {
                    panelID = PanelID.CurioSearcher,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_CurioSearcer",
                        Title = CommonControls.resources.Strings.ToolWindow_Title_CurioSearcher,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Curio/CurioSearcher.xaml", UriKind.RelativeOrAbsolute),
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_CurioIcon_Panel_Search) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.CurioSpeechToText,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.CurioSpeechToText.ToString(),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_CurioSpeechToText,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Curio/CurioSpeechToText.xaml", UriKind.RelativeOrAbsolute),
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_CurioIcon_Panel_SpeechToText) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.CurioCaptions,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.CurioCaptions.ToString(),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_CurioCaptions,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Curio/CurioCaptions.xaml", UriKind.RelativeOrAbsolute),
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_CurioIcon_Panel_Captions) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.CurioTagsAndDescriptions,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.CurioTagsAndDescriptions.ToString(),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_CurioTagsAndDecriptions,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Curio/CurioTagsAndDescriptions.xaml", UriKind.RelativeOrAbsolute),
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_CurioIcon_Panel_TagsAndDescriptions) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.CurioOCR,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.CurioOCR.ToString(),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_CurioOCR,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Curio/CurioOCR.xaml", UriKind.RelativeOrAbsolute),
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_CurioIcon_Panel_OCR) as Style
                },
                new AppDockPanel()
                {
                    panelID = PanelID.DorsaDexFarm,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.DorsaDexFarm.ToString(),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_DorsaDexFarm,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/DorsaDexFarm/DorsaDexFarm.xaml", UriKind.RelativeOrAbsolute)
                },
                new AppDockPanel()
                {
                    panelID = PanelID.CaptionsTerminalWindowCC1,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.CaptionsTerminalWindowCC1.ToString(),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_CC1,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    initialOptions = new AppDockPanel.InitialOptions
                    {
                        title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_CC1
                    },
                    panelType = AppDockPanel.PanelType.LiveSubtitleTerminal,
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Subtitles/CaptionsTerminalViewer.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // All eleven caption viewer panels load the same CaptionsTerminalViewer
                        // XAML. The caption type passed here is the only thing that tells them
                        // apart, so each panel must keep its own value.
                        return SetCaptionsTerminalViewerDefaults(adp, Data.Subtitles.E_CCTYPES.CC1);
                    }
                },
                new AppDockPanel()
                {
                    panelID =  PanelID.CaptionsTerminalWindowCC2,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.CaptionsTerminalWindowCC2.ToString (),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_CC2,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    initialOptions = new AppDockPanel.InitialOptions
                    {
                        title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_CC2
                    },
                    panelType = AppDockPanel.PanelType.LiveSubtitleTerminal,
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Subtitles/CaptionsTerminalViewer.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // For this entry the ContentId comes out as
                        // "LA_CaptionsTerminalWindowCC2", which is the one the comparison layout's
                        // Hidden list names with the title "Live Captions / Subtitles Viewer (608
                        // CC2)". The CC2 argument must stay paired with this PanelID.
                        return SetCaptionsTerminalViewerDefaults(adp, Data.Subtitles.E_CCTYPES.CC2);
                    }
                },
                new AppDockPanel()
                {
                    panelID =  PanelID.CaptionsTerminalWindowCC3,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.CaptionsTerminalWindowCC3.ToString (),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_CC3,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    panelType = AppDockPanel.PanelType.LiveSubtitleTerminal,
                    initialOptions = new AppDockPanel.InitialOptions
                    {
                        title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_CC3
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Subtitles/CaptionsTerminalViewer.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // ToString () with a space before the parentheses is the same call as
                        // ToString(), so this ContentId is "LA_CaptionsTerminalWindowCC3". From
                        // this entry on, panelType is set before initialOptions. Each member is
                        // assigned once, so that order only changes the sequence of the
                        // assignments.
                        return SetCaptionsTerminalViewerDefaults(adp, Data.Subtitles.E_CCTYPES.CC3);
                    }
                },
                new AppDockPanel()
                {
                    panelID =  PanelID.CaptionsTerminalWindowCC4,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.CaptionsTerminalWindowCC4.ToString (),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_CC4,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    panelType = AppDockPanel.PanelType.LiveSubtitleTerminal,
                    initialOptions = new AppDockPanel.InitialOptions
                    {
                        title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_CC4
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Subtitles/CaptionsTerminalViewer.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // CC4 is the last of the four 608 caption channels in the registry, and
                        // the 708 service viewers follow it.
                        return SetCaptionsTerminalViewerDefaults(adp, Data.Subtitles.E_CCTYPES.CC4);
                    }
                },
                new AppDockPanel()
                {
                    panelID = PanelID.CaptionsTerminalWindowS1,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.CaptionsTerminalWindowS1.ToString (),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_S1,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    panelType = AppDockPanel.PanelType.LiveSubtitleTerminal,
                    initialOptions = new AppDockPanel.InitialOptions
                    {
                        title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_S1
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Subtitles/CaptionsTerminalViewer.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // The PanelID suffix S1 and the caption type Service_1 are spelled
                        // differently. The caption type cannot be derived from the enum name, so
                        // each pairing is kept by hand in its own callback.
                        return SetCaptionsTerminalViewerDefaults(adp, Data.Subtitles.E_CCTYPES.Service_1);
                    }
                },
                new AppDockPanel()
                {
                    panelID =  PanelID.CaptionsTerminalWindowS2,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.CaptionsTerminalWindowS2.ToString (),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_S2,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    panelType = AppDockPanel.PanelType.LiveSubtitleTerminal,
                    initialOptions = new AppDockPanel.InitialOptions
                    {
                        title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_S2
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Subtitles/CaptionsTerminalViewer.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // Service_2 goes with CaptionsTerminalWindowS2, following the same
                        // hand-kept pairing as Service_1.
                        return SetCaptionsTerminalViewerDefaults(adp, Data.Subtitles.E_CCTYPES.Service_2);
                    }
                },
                new AppDockPanel()
                {
                    panelID =  PanelID.CaptionsTerminalWindowS3,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.CaptionsTerminalWindowS3.ToString (),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_S3,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    panelType = AppDockPanel.PanelType.LiveSubtitleTerminal,
                    initialOptions = new AppDockPanel.InitialOptions
                    {
                        title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_S3
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Subtitles/CaptionsTerminalViewer.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // Service_3 goes with CaptionsTerminalWindowS3. Its ContentId
                        // "LA_CaptionsTerminalWindowS3" appears in the Hidden list of the
                        // comparison layout.
                        return SetCaptionsTerminalViewerDefaults(adp, Data.Subtitles.E_CCTYPES.Service_3);
                    }
                },
                new AppDockPanel()
                {
                    panelID =  PanelID.CaptionsTerminalWindowS4,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.CaptionsTerminalWindowS4.ToString (),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_S4,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    panelType = AppDockPanel.PanelType.LiveSubtitleTerminal,
                    initialOptions = new AppDockPanel.InitialOptions
                    {
                        title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_S4
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Subtitles/CaptionsTerminalViewer.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // Service_4 goes with CaptionsTerminalWindowS4, and the title resource and
                        // initialOptions title both use the S4 string.
                        return SetCaptionsTerminalViewerDefaults(adp, Data.Subtitles.E_CCTYPES.Service_4);
                    }
                },
                new AppDockPanel()
                {
                    panelID =  PanelID.CaptionsTerminalWindowS5,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.CaptionsTerminalWindowS5.ToString (),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_S5,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    panelType = AppDockPanel.PanelType.LiveSubtitleTerminal,
                    initialOptions = new AppDockPanel.InitialOptions
                    {
                        title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_S5
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Subtitles/CaptionsTerminalViewer.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // Service_5 goes with CaptionsTerminalWindowS5. Copying this entry for a
                        // new service means changing the PanelID, both title strings and this
                        // argument together.
                        return SetCaptionsTerminalViewerDefaults(adp, Data.Subtitles.E_CCTYPES.Service_5);
                    }
                },
                new AppDockPanel()
                {
                    panelID =  PanelID.CaptionsTerminalWindowS6,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.CaptionsTerminalWindowS6.ToString (),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_S6,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    panelType = AppDockPanel.PanelType.LiveSubtitleTerminal,
                    initialOptions = new AppDockPanel.InitialOptions
                    {
                        title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_S6
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Subtitles/CaptionsTerminalViewer.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // Service_6 is the last 708 service in the registry. The Hidden list of
                        // the comparison layout has entries for S1 through S6 to match.
                        return SetCaptionsTerminalViewerDefaults(adp, Data.Subtitles.E_CCTYPES.Service_6);
                    }
                },
                new AppDockPanel()
                {
                    panelID =  PanelID.CaptionsTerminalWindowXDS,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.CaptionsTerminalWindowXDS.ToString (),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_XDS,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    panelType = AppDockPanel.PanelType.LiveSubtitleTerminal,
                    initialOptions = new AppDockPanel.InitialOptions
                    {
                        title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_XDS
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Subtitles/CaptionsTerminalViewer.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // For XDS the PanelID suffix and the caption type name are the same,
                        // unlike the 708 service entries above.
                        return SetCaptionsTerminalViewerDefaults(adp, Data.Subtitles.E_CCTYPES.XDS);
                    }
                },
                new AppDockPanel()
                {
                    panelID =  PanelID.CaptionsTerminalWindowDVB,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.CaptionsTerminalWindowDVB.ToString (),
                        Title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_DVB,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    panelType = AppDockPanel.PanelType.LiveSubtitleTerminal,
                    initialOptions = new AppDockPanel.InitialOptions
                    {
                        title = CommonControls.resources.Strings.ToolWindow_Title_Captions_Terminal_Window_DVB
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Subtitles/CaptionsTerminalViewer.xaml", UriKind.RelativeOrAbsolute),
                    controlPreparedCallback = (adp) =>
                    {
                        // The DVB viewer is given the IMAGE caption type, not a DVB-named one.
                        return SetCaptionsTerminalViewerDefaults(adp, Data.Subtitles.E_CCTYPES.IMAGE);
                    }
                },
                new AppDockPanel()
                {
                    panelID = PanelID.ProjectWorklist,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.ProjectWorklist.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_ProjectWorklist,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/ProjectWorklist/Worklist.xaml", UriKind.RelativeOrAbsolute),
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_ProjectWorklist) as Style
                },
                new AppDockPanel()
                {
                    panelID =  PanelID.LoggingViewer,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.LoggingViewer.ToString (),
                        Title =  CommonControls.resources.Strings.ToolWindow_Title_Logging,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/Dialog/Logging/LoggingViewer.xaml", UriKind.RelativeOrAbsolute)
                },
                new AppDockPanel()
                {
                    panelID = PanelID.DocumentViewer,
                    layoutAnchorable = new LayoutAnchorable
                    {
                        ContentId = "LA_" + PanelID.DocumentViewer.ToString(),
                        Title = CommonControls.resources.Strings.WindowTitle_DocumentViewer,
                        CanClose = false,
                        CanAutoHide = false,
                        FloatingHeight = DefaultFloatingWindowSize.Height,
                        FloatingWidth = DefaultFloatingWindowSize.Width
                    },
                    minWidth = 100,
                    minHeight = 100,
                    componentUri = new Uri(Config.componentPrefix + "Controls/MainPlayer/DocumentViewer/DocumentViewer.xaml", UriKind.RelativeOrAbsolute),
                    iconStyle = Application.Current.FindResource(Controls.MainPlayer.Themes.Icon.ResourceKeys.Icon_TitleIcon_DocumentViewer) as Style
                }
            };

            // The registry is stored only after every entry has been built, because the list is
            // assigned in one step.
            appDockPanels = _appDockPanels;

            // The serializer is built for LayoutAnchorable, so it handles single panel
            // descriptions, not a whole layout.
            dockPanelSerializer = new XmlSerializer(typeof(LayoutAnchorable));

            // These two panel IDs are kept in a separate list apart from the registry. Both still
            // keep their entries and ContentIds above, so layouts that name them still match.
            unusedPanelIDsBySymbol = new List<PanelID>() {
                PanelID.TachyonWormhole,
                PanelID.DorsaDexFarm
            };
            
            // The argument is stored as given, with no null check in this constructor. A null
            // docking manager is passed on unchanged to DockingManagerApplicationSettings and
            // reaches Prepare.
            dockingMgr = inDockingMgr;
            // DockingManagerApplicationSettings is built from the docking manager, so dockingMgr
            // must be assigned before this line.
            settings = new DockingManagerApplicationSettings(dockingMgr);

            // Prepare runs before the FeaturesMgr subscription below. A feature change raised
            // during Prepare therefore does not reach this instance's FeaturesMgr_PropertyChanged.
            Prepare();

            // RemoveAndAddHandler removes any existing handler before adding it, so building this
            // manager again does not subscribe twice. The weak event means the FeaturesMgr
            // singleton does not keep this manager alive. Feature changes arrive through
            // FeaturesMgr_PropertyChanged.
            ExWeakEventManagerHelper.RemoveAndAddHandler<FeaturesMgr, PropertyChangedEventArgs>(Singleton<FeaturesMgr>.Instance, "PropertyChanged", FeaturesMgr_PropertyChanged);
        }
    }
}
