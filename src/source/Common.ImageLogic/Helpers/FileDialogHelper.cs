/*
 * Builds an open-file dialog that lists only one extension and rejects names of missing files.
 */
using System.Windows.Forms;

namespace Common.ImageLogic.Helpers
{
	public static class FileDialogHelper
	{
		public static OpenFileDialog CreateOpenFileDialog(string extension)
		{
			return new OpenFileDialog
			{
				DefaultExt = extension,
				Filter = $"*{extension}|*{extension}",
				CheckFileExists = true
			};
		}
	}
}
