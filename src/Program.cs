/*
 * Entry point: turns on visual styles, then runs MainForm until it closes.
 */
using System;
using System.Windows.Forms;

namespace PSEditor
{
	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}
	}
}
