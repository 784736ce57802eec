using Forms = System.Windows.Forms;

namespace Common.Infrastructure.Tools
{
	public static class AppTools
	{
		/// <summary>
		/// Product name of the running application.
		/// </summary>
		public static string GetName()
		{
			// This comes from the entry assembly's product metadata, so it depends on which
			// executable is running.
			return Forms.Application.ProductName;
		}
	}
}
