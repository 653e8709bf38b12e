/*
 * Each test drives a curve window with Mouse presses and drags given in graph time and value, then
 * reads the native curve's points through Native to check how points are moved, kept, added and
 * clamped. The last test zooms the render box and reads the camera distance from the backend.
 */
using System.Windows.Forms;
using Xunit;
using Attr = GAME.EmitterAttr;

namespace PSEditor.Tests
{
	public unsafe class CurveAndCameraTests
	{
		[Fact]
		public void CurveWindowKeepsTheEndsAndTheOrderOfPoints()
		{
			using (var editor = new Editor())
			{
				editor.CreateAndSelect();
				editor.Click("particleSizeButton_Click");
				var window = (CurveForm)Editor.Get(editor.Form, "cFormList");
				var mouse = new Mouse(window);
				var curve = editor.Curve(0, Attr.PSEMITTERATTR_PARTICLE_SIZE);
				// Dragging the first point changes only its value; its time stays at 0.
				mouse.Press(MouseButtons.Left, 0f, 1f);
				mouse.Drag(4f, 0.5f);
				Assert.Equal(0f, Native.GetCurvePoint(curve, 0).X);
				Assert.Equal(0.5f, Native.GetCurvePoint(curve, 0).Y, 1);
				// Right presses on the two end points remove neither, so the count stays 2.
				mouse.Press(MouseButtons.Right, 0f, 0.5f);
				mouse.Press(MouseButtons.Right, 10f, 1f);
				Assert.Equal(2, Native.GetCurvePointCount(curve));
				// A left press at time 5 adds a point. Dragging it past the last point's time and
				// below zero leaves it at index 1, held at time 10 and value 0.
				mouse.Press(MouseButtons.Left, 5f, 0.2f);
				mouse.Drag(12f, -1f);
				Assert.Equal(10f, Native.GetCurvePoint(curve, 1).X);
				Assert.Equal(0f, Native.GetCurvePoint(curve, 1).Y);
				Assert.Equal(3, Native.GetCurvePointCount(curve));
				// The scale is fitted again once the drag ends, with room above the highest point.
				Assert.Equal(1.5f, (float)Editor.Get(window, "maxValue"));
			}
		}

		[Fact]
		public void NegativeGraphLetsPointsGoBelowZero()
		{
			using (var editor = new Editor())
			{
				editor.CreateAndSelect();
				editor.Click("twirlSpeedButton_Click");
				var mouse = new Mouse((CurveForm)Editor.Get(editor.Form, "cFormList"));
				mouse.Press(MouseButtons.Left, 5f, -0.5f);
				Assert.Equal(-0.5f, Native.GetCurvePoint(editor.Curve(0, Attr.PSEMITTERATTR_TWIRL_SPEED), 1).Y, 1);
			}
		}

		[Fact]
		public void ZoomStopsShortOfTheScene()
		{
			using (var editor = new Editor())
			{
				// A delta of 120000 is a thousand wheel notches of 120 in one event.
				editor.Call("renderBox_MouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120000));
				Assert.True(editor.Backend->cameraDistance > 0f);
			}
		}
	}
}
