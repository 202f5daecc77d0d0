/*
 * Starts the application by running the deepSearch window's message loop on one thread.
 */
using System;
using System.Windows.Forms;

namespace wpCheck
{
	internal class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.Run(new deepSearch());
		}
	}
}
