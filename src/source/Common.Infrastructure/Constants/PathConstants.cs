using Common.Infrastructure.Tools;
using System;
using System.IO;

namespace Common.Infrastructure.Constants
{
	/// <summary>
	/// The path is built again on every read, and the folder is never created here.
	/// </summary>
	public static class PathConstants
	{
		/// <summary>
		/// The application's own data folder: &lt;ApplicationData&gt;/&lt;app name&gt;.
		/// </summary>
		public static string AppData => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppTools.GetName());
	}
}
