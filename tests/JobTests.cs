using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PSEditor.Tests
{
	public unsafe class JobTests
	{
		[Fact]
		public void StartShowsTheEditorInTheMainWindowWithNoEmitter()
		{
			using (var editor = new Editor())
			{
				Assert.True(editor.Main.IsMdiContainer);
				Assert.Equal("File", editor.Main.Menu.MenuItems[0].Text);
				Assert.Equal("Save", editor.Main.Menu.MenuItems[0].MenuItems[0].Text);
				Assert.Same(editor.Main, editor.Form.MdiParent);
				Assert.Equal(0, Native.GetEmitterCount(editor.Data));
				Assert.False(editor.Control<Button>("particleSizeButton").Enabled);
				Assert.True(editor.Control<Timer>("timer1").Enabled);
				Assert.NotEqual(0U, *Native.GraphicsEngineHandle);
				editor.Control<Label>("numParticlesLabel").Text = "x";
				editor.Tick(1.0);
				Assert.Equal("0", editor.Control<Label>("numParticlesLabel").Text);
			}
		}
	}
}
