using System;

namespace WelveVik
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// STAThread on Main keeps Windows Forms startup on a single-threaded apartment.
			new WelveVikApplication().Startup();
		}
	}
}
