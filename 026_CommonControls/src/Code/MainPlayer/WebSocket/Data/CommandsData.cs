/*
 * Builds a dictionary of every player command for the front end, keyed
 * "groupProperty.commandName". It takes the grouped command lists from the Commands singleton,
 * where each key is the name of a public property holding that group's object. Reflection over
 * that group object finds the RoutedUICommand property with the same command name. If that
 * property carries a CommandFullNameAttribute, the attribute's Description replaces the command's
 * Text as the description.
 */
using CommonClass.Applications;

using static CommonControls.Code.MainPlayer.Commands.CommandBase;
using CommonControls.Code.MainPlayer.Data;

using IXVELIO.ProgramPattern;

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{
	public class CommandsData
	{
		public Dictionary<string, Command> commands;

		public static CommandsData Create()
		{
			var cmds = MainPlayer.Data.Commands.Instance;

			var cmdsDictByGroup = cmds.cmdsDict;

			Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.EnableMarkers);

			CommandsData c = new CommandsData();
			var list = new Dictionary<string, Command>();
			c.commands = list;
			foreach (var cmdsByGroup in cmdsDictByGroup)
			{
				var groupPropertyName = cmdsByGroup.Key;

				// Each group key must name a public property of the Commands instance. Otherwise
				// pInfo is null and GetValue throws.
				var pInfo = cmds.GetType().GetProperty(groupPropertyName);
				object groupProperty = pInfo.GetValue(cmds, null);

				//传回前端的 command名字格式: group属性名.command名字 (不完全按照RoutedUICommand.Name）
				foreach (var cmd in cmdsDictByGroup[groupPropertyName])
				{
					var cmdName = cmd.Name;
					string cmdDesc = cmd.Text;

					//from group object find actual command
					var realCmdProperty = groupProperty.GetType().GetProperties().FirstOrDefault(gp =>
					{
						if (gp.PropertyType != typeof(RoutedUICommand))
							return false;

						RoutedUICommand cmdInGroup = gp.GetValue(groupProperty, null) as RoutedUICommand;
						if (cmdInGroup == null)
							return false;

						return cmdInGroup.Name == cmdName;
					});

					if (realCmdProperty != null)
					{
						CommandFullNameAttribute cmdFullNameAttr = realCmdProperty.GetCustomAttributes(typeof(CommandFullNameAttribute), false).FirstOrDefault() as CommandFullNameAttribute;
						if (cmdFullNameAttr != null)
							cmdDesc = cmdFullNameAttr.Description;
					}

					// Indexer assignment means a repeated full name overwrites the earlier entry
					// instead of throwing as Add would.
					var command = new Command() { command = groupPropertyName + "." + cmdName, desc = cmdDesc };
					list[command.command] = command;
				}
			}
			return c;
		}

		public class Command
		{
			public string command;
			public string desc;
		}
	}
}
