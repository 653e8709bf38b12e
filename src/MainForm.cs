using System.Drawing;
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
			saveItem.Click += (sender, e) => editor.Save();
			Menu = new MainMenu(new[] { new MenuItem("File", new[] { saveItem }) });
			editor = new EditorForm();
			editor.MdiParent = this;
			editor.Show();
		}
	}
}
