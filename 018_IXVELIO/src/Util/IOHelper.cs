using System;
using System.Collections.Generic;
using System.IO;

namespace IXVELIO.Util
{
	public class IOHelper
	{
		/// <summary>
		/// Depth-first walk using an explicit stack, so deep trees cannot overflow the call stack.
		/// The callback returns false to stop the whole walk.
		/// </summary>
		public static void LoopThroughDirectory(String path, Func<DirectoryInfo, Boolean> func)
		{
			// http://stackoverflow.com/questions/16770317/c-sharp-get-all-subdirectories-from-a-directoryinfo-recursively

			// If you don't want to recurse into folders that you don't have permission for, do your own loop with recursive prevention,
			// i.e. during directory traversal, you can ignore folders that you don't have permission in the first place.
			// Otherwise, you need try..catch in your recursion function (wrap the call with try..catch or have it inside the function itself).

			// If you are wondering why is this ?
			// This is because, if you run your app with user being member of local admin group,
			// then when you recursive into c:\programdata\, when you try to access c:\programdata\
			// application data\ folder, UnauthorizedAccessException exception will be thrown.

			var directories = new Stack<DirectoryInfo>();
			directories.Push(new DirectoryInfo(path));

			while (directories.Count > 0)
			{
				DirectoryInfo currentDir = directories.Pop();

				try
				{
					// Subfolders are listed before the callback runs, so a folder without access
					// throws here and neither it nor its subtree is visited.
					var subdirs = currentDir.GetDirectories();
					foreach (DirectoryInfo dir in subdirs)
					{
						// Avoid "reparse points"
						// https://blogs.technet.microsoft.com/richard_macdonald/2008/12/08/avoiding-reparse-points-when-traversing-folders-with-recursive-powershell-functions/
						var attrExcludeSystem = FileAttributes.System;
						// Folders with the System attribute are not descended into, which also
						// skips protected links such as the ones under ProgramData.
						if ((dir.Attributes & attrExcludeSystem) != attrExcludeSystem && (dir.Attributes & FileAttributes.ReparsePoint) == 0)
						{
							directories.Push(dir);
						}
					}

					if (func(currentDir) == false)
					{
						// Stops the entire walk, not just this branch; folders still on the stack
						// are left unvisited.
						break;
					}
				}
				catch (UnauthorizedAccessException) { } // skip folders without access
			}
		}
	}
}
