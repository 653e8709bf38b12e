using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PSEditor
{
	/// <summary>
	/// The main window: an MDI container holding the editor, with a File menu to save its effect.
	/// </summary>
	public class MainForm : Form
	{
		private readonly EditorForm editor;

		public MainForm()
		{
			Text = "PSEditor";
			ClientSize = new Size(1400, 760);
			IsMdiContainer = true;
			var saveItem = new MenuItem("Save");
			saveItem.Click += (sender, e) =>
			{
				// A failed save is reported and the editor goes on, its effect kept.
				try
				{
					editor.Save();
				}
				catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
				{
					MessageBox.Show(exception.Message, Text);
				}
			};
			Menu = new MainMenu(new[] { new MenuItem("File", new[] { saveItem }) });
			editor = new EditorForm();
			editor.MdiParent = this;
			editor.Show();
		}
	}
}
