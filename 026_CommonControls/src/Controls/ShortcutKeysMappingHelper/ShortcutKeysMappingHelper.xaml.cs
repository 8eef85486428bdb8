/*
 * Lets the user edit shortcut keys for a list of commands and flags commands that share a
 * shortcut. Each CommandData holds up to MAX_NO_OF_SHORTCUT_KEYS ShortcutData entries, each
 * storing a gesture as a string. The routed Add, Remove and Clear commands edit those lists, and
 * KeyCapture and KeyRelease record the keys currently held into one entry. RefreshNotice then
 * rescans every command and rewrites each command's notice with the other commands using the same
 * shortcut strings. ShortcutKeysMappingUpdated is raised after each Add, Remove, Clear and
 * KeyRelease, but not after KeyCapture.
 */
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.ShortcutKeysMappingHelper
{
	public partial class ShortcutKeysMappingHelper : UserControl, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Raised with null event args, so handlers must read the new mapping from CommandDatas
		/// rather than from the arguments.
		/// </summary>
		public event EventHandler ShortcutKeysMappingUpdated;// 當快捷鍵修改時

		protected void OnShortcutKeysMappingUpdated()
		{
			this.ShortcutKeysMappingUpdated?.Invoke(this, null);
		}

		/// <summary>
		/// Add_GetShortcutDatas refuses to add once a command's list reaches this count, which also
		/// disables the Add command through Add_CanExecute.
		/// </summary>
		public const int MAX_NO_OF_SHORTCUT_KEYS = 3;

		public static readonly System.Windows.DependencyProperty CommandDatasProperty
			= System.Windows.DependencyProperty.Register(
				nameof(CommandDatas),
				typeof(ObservableCollection<CommandData>),
				typeof(ShortcutKeysMappingHelper),
				new PropertyMetadata(null, CommandsDatasPropertyChanged)
			);

		/// <summary>
		/// Runs when the whole collection is replaced, including through bindings that call
		/// SetValue directly and skip the CLR setter. Edits inside the collection refresh through
		/// the command handlers and KeyRelease instead.
		/// </summary>
		private static void CommandsDatasPropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			ShortcutKeysMappingHelper helper = d as ShortcutKeysMappingHelper;
			if (helper == null)
			{
				return;
			}
			helper.RefreshNotice();
		}

		[System.ComponentModel.Bindable(true)]
		public ObservableCollection<CommandData> CommandDatas
		{
			get => (ObservableCollection<CommandData>)GetValue(CommandDatasProperty);
			set
			{
				// Assigning the same collection returns early, so neither the dependency property
				// callback nor PropertyChanged fires.
				if (object.Equals(CommandDatas, value))
				{
					return;
				}
				SetValue(CommandDatasProperty, value);
				OnPropertyChanged(nameof(CommandDatas));
			}
		}

		// 給定義
		public KeyGestureConverter kg_conv = new KeyGestureConverter();
		public MouseGestureConverter mg_conv = new MouseGestureConverter();
		/// <summary>
		/// Converts between a KeysGesture and the string kept in ShortcutData.shortcut. KeyCapture
		/// writes that string and KeyRelease parses it back.
		/// </summary>
		public KeysGestureConverter ksg_conv = new KeysGestureConverter();

		public ShortcutKeysMappingHelper()
		{
			InitializeComponent();

			this.CommandBindings.Add(new CommandBinding(Commands.Clear, Clear_Executed));

			this.CommandBindings.Add(new CommandBinding(ListRoutedUICommands.Add, Add_Executed, Add_CanExecute));
			this.CommandBindings.Add(new CommandBinding(ListRoutedUICommands.Remove, Remove_Executed));
		}

		#region events

		/// <summary>
		/// Reads the keys and modifiers held at this moment. More than one non-modifier key throws
		/// on purpose, so the catch clears the shortcut. A modifier-only press is still stored
		/// here, and KeyRelease rejects it later.
		/// </summary>
		public void KeyCapture(CommandData.ShortcutData data)
		{
			KeysUtil.KeysData dd = KeysUtil.KeysModifiersDown();
			try
			{
				if (dd.keys.Count > 1)
				{
					throw new Exception();
				}
				KeysGesture g = new KeysGesture(dd.keys, dd.modifiers, "");
				string s = ksg_conv.ConvertToString(g);
				data.shortcut = s;
			}
			catch
			{
				data.shortcut = null;
			}
		}

		/// <summary>
		/// Validates the captured string when the key is released. A modifier with no key, a parse
		/// failure, or a result that is not a KeysGesture leaves the entry null. In the last case g
		/// is null and the member access lands in the catch.
		/// </summary>
		public void KeyRelease(CommandData.ShortcutData data)
		{
			bool isKeyGestureOK = true;
			try
			{
				KeysGesture g = ksg_conv.ConvertFromString(data.shortcut) as KeysGesture;
				if (g.Modifiers != ModifierKeys.None && g.Keys.Count == 0)
				{
					isKeyGestureOK = false;
				}
			}
			catch
			{
				isKeyGestureOK = false;
			}

			if (!isKeyGestureOK)
			{
				data.shortcut = null;
			}

			RefreshNotice();

			OnShortcutKeysMappingUpdated();
		}

		#endregion

		#region method

		/// <summary>
		/// Works in two passes. Example: Save has shortcut A, Export has A and B, and Print has
		/// none. Pass one clears Print's notice and builds A→[Save, Export] and B→[Export]. Pass
		/// two sets Save's notice to name Export and Export's notice to name Save.
		/// </summary>
		private void RefreshNotice()
		{
			if (CommandDatas == null)
			{
				return;
			}
			var dict = new Dictionary<string, List<CommandData>>();
			// 最後集有 notice 的命令項目
			List<CommandData> shrinkCommandData = new List<CommandData>();

			foreach (var item in CommandDatas)
			{
				var ou = item.listOfShortcuts;
				if (ou.IsNullOrEmpty())
				{
					// 清空
					item.notice = null;
					continue;
				}

				// The filter is lazy and is enumerated twice: once by IsNullOrEmpty and again by
				// the loop below.
				var sd2 = ou.Where(c => !c.shortcut.IsNullOrEmpty(true));
				if (sd2.IsNullOrEmpty())
				{
					// 清空
					item.notice = null;
					continue;
				}
				shrinkCommandData.Add(item);

				foreach (CommandData.ShortcutData s in sd2)
				{
					// 忽略空值
					string k = s.shortcut;
					if (k.IsNullOrEmpty(true))
					{
						continue;
					}
					// 新增項目
					if (!dict.ContainsKey(k))
					{
						dict[k] = new List<CommandData>();
					}
					// 避免重複新增
					var d = dict[k];
					if (!d.Contains(item))
					{
						d.Add(item);
					}
				}
			}

			string defTemp = "Same shortcut keys for commands : {0}";

			foreach (var cmd in shrinkCommandData)
			{
				var idk = new List<string>();
				// listOfShortcuts is non-null here because only commands with at least one
				// non-blank shortcut reach shrinkCommandData.
				foreach (var s in cmd.listOfShortcuts)
				{
					// 忽略空值
					string k = s.shortcut;
					if (k.IsNullOrEmpty(true))
					{
						continue;
					}
					// Every non-blank key of this command was inserted in pass one, so the lookup
					// cannot miss. Excluding cmd keeps a command from reporting a clash with
					// itself.
					var t1 = dict[k].Where(c => c != cmd);
					if (t1.Count() > 0)
					{
						idk.AddRange(t1.Select(c => c.text));
					}
				}


				// Distinct makes a command that shares two shortcuts with the same other command
				// name it only once.
				IEnumerable<string> sele = idk.Distinct();

				if (sele.IsNullOrEmpty())
				{
					cmd.notice = null;
				}
				else
				{
					cmd.notice = string.Format(
						defTemp,
						sele.sJoin(", ")
						);
				}
			}
		}

		#endregion

		#region Clear

		internal void Clear_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			// The parameter must be an array of the CommandData followed by the ShortcutData to
			// clear.
			object[] tag = e.Parameter as object[];
			if (tag.IsNullOrEmpty() || tag.Count() < 2)
			{
				return;
			}
			var cmd = tag[0] as CommandData;
			if (cmd == null)
			{
				return;
			}
			var item = tag[1] as CommandData.ShortcutData;
			// If the second element is not a ShortcutData, no shortcut changes and only the notice
			// is reset before being recomputed.
			if (item != null)
			{
				item.shortcut = null;
			}
			cmd.notice = null;

			RefreshNotice();

			OnShortcutKeysMappingUpdated();

			e.Handled = true;
		}

		#endregion

		#region Add
		/// <summary>
		/// Returns null when the parameter is not a CommandData or its list is already full. A
		/// missing list gets a fresh collection, which Add_Executed attaches to the command.
		/// </summary>
		private (CommandData commandData, ObservableCollection<CommandData.ShortcutData> Shortcuts)? Add_GetShortcutDatas(object parameter)
		{
			CommandData commandData = parameter as CommandData;
			if (commandData == null)
			{
				return null;
			}
			var sd = commandData.listOfShortcuts;
			if (sd == null)
			{
				sd = new ObservableCollection<CommandData.ShortcutData>();
			}
			else if (sd.Count >= MAX_NO_OF_SHORTCUT_KEYS)
			{
				// 最多加3個
				return null;
			}

			return (commandData, sd);
		}

		internal void Add_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			var arg_ = Add_GetShortcutDatas(e.Parameter);
			e.CanExecute = arg_.HasValue;
		}

		internal void Add_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			var arg_ = Add_GetShortcutDatas(e.Parameter);
			if (!arg_.HasValue)
			{
				return;
			}

			var commandData = arg_.Value.commandData;
			var sd = arg_.Value.Shortcuts;

			// For an existing list the assignment below sees the same reference and does nothing.
			// For a new list it attaches the collection and raises PropertyChanged.
			sd.Add(new CommandData.ShortcutData());
			commandData.listOfShortcuts = sd;

			OnShortcutKeysMappingUpdated();
			e.Handled = true;
		}
		#endregion

		#region Remove

		internal void Remove_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			object[] tag = e.Parameter as object[];
			if (tag.IsNullOrEmpty() || tag.Count() < 2)
			{
				return;
			}
			var cmd = tag[0] as CommandData;
			if (cmd == null)
			{
				return;
			}
			// Keeps at least one entry per command, so the last entry can only be cleared with
			// Clear, not removed.
			if (cmd.listOfShortcuts.Count <= 1)
			{
				return;
			}
			var item = tag[1] as CommandData.ShortcutData;
			if (item == null)
			{
				return;
			}
			// Removal uses the default equality, so ShortcutData compares by reference here.
			cmd.listOfShortcuts.Remove(item);
			cmd.notice = null;

			RefreshNotice();

			OnShortcutKeysMappingUpdated();
			e.Handled = true;
		}

		#endregion

		#region 資源

		private static System.Windows.ResourceKey _RK_container;

		/// <summary>
		/// The component resource key is created on first access and cached in the static field.
		/// </summary>
		public static System.Windows.ResourceKey RK_container
		{
			get => _RK_container ?? (_RK_container = new System.Windows.ComponentResourceKey(typeof(ShortcutKeysMappingHelper), "RK_container"));
		}

		private static System.Windows.ResourceKey _RK_container_GENERIC;

		public static System.Windows.ResourceKey RK_container_GENERIC
		{
			get => _RK_container_GENERIC ?? (_RK_container_GENERIC = new System.Windows.ComponentResourceKey(typeof(ShortcutKeysMappingHelper), "RK_container_GENERIC"));
		}

		#endregion

		#region Object Implements

		#region Commands

		public class Commands
		{
			/// <summary>
			/// Owned by ShortcutKeysMappingHelper and handled by the Clear binding added in the
			/// constructor.
			/// </summary>
			public static readonly RoutedUICommand Clear = new RoutedUICommand("Clear", "Clear", typeof(ShortcutKeysMappingHelper));
		}
		#endregion

		#region CommandData

		/// <summary>
		/// Row model for one command. Each setter compares with the current value first, so
		/// reassigning an equal value raises no PropertyChanged. RefreshNotice owns the notice
		/// value.
		/// </summary>
		public class CommandData : System.ComponentModel.INotifyPropertyChanged
		{
			private string text_;
			public string text
			{
				get => text_; set
				{
					// The reference check covers null-to-null, and the ordinal comparison covers
					// equal strings held in different instances.
					if (this.text_ == value || string.Equals(this.text_, value, StringComparison.Ordinal))
					{
						return;
					}
					this.text_ = value;
					OnPropertyChanged("text");
				}
			}
			private ObservableCollection<ShortcutData> listOfShortcuts_;
			public ObservableCollection<ShortcutData> listOfShortcuts
			{
				get => listOfShortcuts_; set
				{
					if (object.Equals(this.listOfShortcuts_, value))
					{
						return;
					}
					this.listOfShortcuts_ = value;
					OnPropertyChanged("listOfShortcuts");
				}
			}
			private string notice_;
			public string notice
			{
				get => notice_; set
				{
					if (this.notice_ == value || string.Equals(this.notice_, value, StringComparison.Ordinal))
					{
						return;
					}
					this.notice_ = value;
					OnPropertyChanged("notice");
				}
			}
			private object extendData_;
			public object extendData
			{
				get => extendData_; set
				{
					if (object.Equals(this.extendData_, value))
					{
						return;
					}
					this.extendData_ = value;
					OnPropertyChanged("extendData");
				}
			}
			private bool isHidden_;
			public bool isHidden
			{
				get => isHidden_; set
				{
					if (this.isHidden_ == value)
					{
						return;
					}
					this.isHidden_ = value;
					OnPropertyChanged("isHidden");
				}
			}
			#region ShortcutData

			/// <summary>
			/// One shortcut slot. A null shortcut means the slot is empty and is ignored by
			/// RefreshNotice.
			/// </summary>
			public class ShortcutData : System.ComponentModel.INotifyPropertyChanged
			{
				private string shortcut_;
				public string shortcut
				{
					get => shortcut_; set
					{
						if (this.shortcut_ == value || string.Equals(this.shortcut_, value, StringComparison.Ordinal))
						{
							return;
						}
						this.shortcut_ = value;
						OnPropertyChanged("shortcut");
					}
				}
				#region INotifyPropertyChanged
				[field: System.NonSerialized]
				public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

				public virtual void OnPropertyChanged(string propertyName)
				{
					// The handler is copied to a local, so an unsubscribe between the null check
					// and the call cannot cause a null invocation.
					System.ComponentModel.PropertyChangedEventHandler propertyChanged = PropertyChanged;
					if (propertyChanged != null)
					{
						propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
					}
				}
				#endregion
			}

			#endregion

			#region INotifyPropertyChanged
			[field: System.NonSerialized]
			public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

			public virtual void OnPropertyChanged(string propertyName)
			{
				System.ComponentModel.PropertyChangedEventHandler propertyChanged = PropertyChanged;
				if (propertyChanged != null)
				{
					propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
				}
			}
			#endregion
		}
		#endregion

		#region INotifyPropertyChanged
		/// <summary>
		/// The CommandDatas setter raises this in addition to the dependency property's own change
		/// notification.
		/// </summary>
		[field: System.NonSerialized]
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		public virtual void OnPropertyChanged(string propertyName)
		{
			System.ComponentModel.PropertyChangedEventHandler propertyChanged = PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion

		#endregion
	}
}
