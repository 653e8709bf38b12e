/*
 * Each test starts an Editor and drives EditorForm through its handlers and controls. It then
 * checks the result in the native effect data read through Native, in the running EffectState, in
 * the backend, or in the text that Save writes. Emitter ints, floats, flags and curves are reached
 * by index or EmitterAttr, and the controls are checked against them in both directions: settings
 * flow into the slots, and slots set beforehand show in the controls on selection. Ticks fake
 * elapsed time, and particle counts are checked as ranges that allow one fewer than the whole
 * number expected.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;
using Attr = GAME.EmitterAttr;

namespace PSEditor.Tests
{
	public unsafe class EditorTests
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
				Assert.True(editor.Control<Timer>("renderTimer").Enabled);
				// The graphics engine handle is nonzero once the editor has started.
				Assert.NotEqual(0U, *Native.GraphicsEngineHandle);
				// The label is set to "x" first, so the assertion proves the tick rewrote it with
				// the count for an effect with no emitters.
				editor.Control<Label>("numParticlesLabel").Text = "x";
				editor.Tick(1.0);
				Assert.Equal("0", editor.Control<Label>("numParticlesLabel").Text);
				// Mono disposes the editor twice when a handler's exception ends the program.
				editor.Form.Dispose();
				editor.Form.Dispose();
			}
		}

		[Fact]
		public void CreateNewAddsAnEmitterThatTheRunningEffectEmits()
		{
			using (var editor = new Editor())
			{
				editor.Click("createButton_Click");
				Assert.Equal("New Emitter", editor.Control<ListView>("emitterList").Items[0].Text);
				Assert.Equal(1, Native.GetEmitterCount(editor.Data));
				Assert.Single(editor.Effect.Emitters);
				// A 2 s tick gives 19 or 20 particles from the new emitter with its starting
				// settings.
				editor.Tick(2.0);
				Assert.InRange(editor.NumParticles, 19, 20);
			}
		}

		[Fact]
		public void SelectingARowShowsThatEmittersSettingsAndNoRowDisablesTheControls()
		{
			using (var editor = new Editor())
			{
				editor.Click("createButton_Click");
				var emitter = editor.Emitter(0);
				// The slots are set before the row is selected, so selecting must read them into
				// the controls. Int 0 of 4 shows as "Shell", int 1 is FPS, float 0 is particle
				// life span, float 2 is Y rotation, and flag 6 is the light switch. Option 3 of
				// emitter 0 checks implodeBox.
				Native.SetEmitterInt(emitter, 0, 4);
				Native.SetEmitterInt(emitter, 1, 24);
				Native.SetEmitterFloat(emitter, 0, 3.5f);
				Native.SetEmitterFloat(emitter, 2, 90f);
				Native.SetEmitterFlag(emitter, 6, true);
				Native.SetEmitterOption(editor.Data, 0, 3, true);
				Native.SetEmitterTexture(emitter, "smoke.dds");
				var list = editor.Control<ListView>("emitterList");
				list.Items[0].Selected = true;
				Assert.Same(list.Items[0], Editor.Get(editor.Form, "selectedEmitterItem"));
				Assert.True(editor.Control<Button>("particleSizeButton").Enabled);
				Assert.Equal("New Emitter", editor.Control<TextBox>("emitterNameBox").Text);
				Assert.Equal("Shell", editor.Control<ComboBox>("emitterTypeBox").Text);
				Assert.Equal(24m, editor.Control<NumericUpDown>("FPSUpDown").Value);
				Assert.Equal(3.5m, editor.Control<NumericUpDown>("particleLifeSpanUpDown").Value);
				Assert.Equal(90m, editor.Control<NumericUpDown>("initialYRotUpDown").Value);
				Assert.True(editor.Control<CheckBox>("lightEnabledCheckBox").Checked);
				Assert.True(editor.Control<CheckBox>("implodeBox").Checked);
				// Flag 1, emit locally, was never set and stays unchecked.
				Assert.False(editor.Control<CheckBox>("emitLocallyBox").Checked);
				Assert.Equal("smoke.dds", editor.Control<Label>("textureLabel").Text);
				// Deselecting clears selectedEmitterItem and disables the curve buttons again.
				list.Items[0].Selected = false;
				Assert.Null(Editor.Get(editor.Form, "selectedEmitterItem"));
				Assert.False(editor.Control<Button>("particleSizeButton").Enabled);
			}
		}

		[Fact]
		public void RenamingFollowsTheNameBox()
		{
			using (var editor = new Editor())
			{
				editor.CreateAndSelect();
				// Setting the text alone renames the row and the emitter line in the saved file.
				editor.Control<TextBox>("emitterNameBox").Text = "Smoke";
				Assert.Equal("Smoke", editor.Control<ListView>("emitterList").Items[0].Text);
				Assert.Contains("emitter Smoke\n", editor.SaveTo("fx.txt"));
			}
		}

		[Fact]
		public void CloneIsAnIndependentCopy()
		{
			using (var editor = new Editor())
			{
				editor.CreateAndSelect();
				editor.Control<TextBox>("emitterNameBox").Text = "Smoke";
				// Gravity point 1 of the original is (10, 4) before cloning.
				Native.SetCurvePoint(editor.Curve(0, Attr.PSEMITTERATTR_GRAVITY), 1, 10f, 4f);
				editor.Click("cloneButton_Click");
				// The clone's name is the source name with "New " before it.
				Assert.Equal("New Smoke", editor.Control<ListView>("emitterList").Items[1].Text);
				Assert.Equal(2, editor.Effect.Emitters.Count);
				var copy = editor.Curve(1, Attr.PSEMITTERATTR_GRAVITY);
				Assert.Equal(4f, Native.GetCurvePoint(copy, 1).Y);
				// Changing the copy's point leaves the original's at 4, so each emitter holds its
				// own curve.
				Native.SetCurvePoint(copy, 1, 10f, 7f);
				Assert.Equal(4f, Native.GetCurvePoint(editor.Curve(0, Attr.PSEMITTERATTR_GRAVITY), 1).Y);
			}
		}

		[Fact]
		public void DeleteRemovesTheRowTheDataTheRunningEmitterAndItsCurveWindows()
		{
			using (var editor = new Editor())
			{
				// Each curve button puts its window in cFormList. The second emitter's window is
				// taken after the second row is created and selected.
				editor.CreateAndSelect();
				editor.Click("particleSizeButton_Click");
				var kept = (CurveForm)Editor.Get(editor.Form, "cFormList");
				editor.CreateAndSelect();
				editor.Click("particleSizeButton_Click");
				var closed = (CurveForm)Editor.Get(editor.Form, "cFormList");
				// Deleting removes the second emitter. Only its window closes, and the clone
				// button is disabled afterwards.
				editor.Click("deleteEmittorButton_Click");
				Assert.Single(editor.Control<ListView>("emitterList").Items);
				Assert.Equal(1, Native.GetEmitterCount(editor.Data));
				Assert.Single(editor.Effect.Emitters);
				Assert.False(editor.Control<Button>("cloneButton").Enabled);
				Assert.True(closed.IsDisposed);
				Assert.False(kept.IsDisposed);
			}
		}

		[Fact]
		public void EmitterSettingsGoToTheirSlots()
		{
			using (var editor = new Editor())
			{
				editor.CreateAndSelect();
				// The type index goes to int 0, FPS 12.5 is stored as the int 12, and the X, Y and
				// Z rotations go to floats 1 to 3.
				editor.Control<ComboBox>("emitterTypeBox").SelectedIndex = 3;
				editor.Control<NumericUpDown>("FPSUpDown").Value = 12.5m;
				editor.Control<NumericUpDown>("initialXRotUpDown").Value = 10m;
				editor.Control<NumericUpDown>("initialYRotUpDown").Value = 20m;
				editor.Control<NumericUpDown>("initialZRotUpDown").Value = 30m;
				var emitter = editor.Emitter(0);
				Assert.Equal(3, Native.GetEmitterInt(emitter, 0));
				Assert.Equal(12, Native.GetEmitterInt(emitter, 1));
				Assert.Equal(new[] { 10f, 20f, 30f }, new[] { Native.GetEmitterFloat(emitter, 1), Native.GetEmitterFloat(emitter, 2), Native.GetEmitterFloat(emitter, 3) });
			}
		}

		[Fact]
		public void LifeSpansStretchTheirCurves()
		{
			using (var editor = new Editor())
			{
				editor.CreateAndSelect();
				// A point at (5, 2) moves to time 10 when the emitter life span becomes 20, so the
				// emit-rate curve is stretched from length 10 by a factor of 2. The light colour
				// curve follows to 20, while the particle size curve stays at 10.
				Native.AddCurvePoint(editor.Curve(0, Attr.PSEMITTERATTR_EMIT_RATE), 5f, 2f);
				editor.Control<NumericUpDown>("emitterLifeSpanUpDown").Value = 20m;
				var rate = editor.Curve(0, Attr.PSEMITTERATTR_EMIT_RATE);
				Assert.Equal(20f, Native.GetCurveLength(rate));
				Assert.Equal(new PointF(10f, 2f), Native.GetCurvePoint(rate, 1));
				Assert.Equal(20f, Native.GetCurveLength(editor.Curve(0, Attr.PSEMITTERATTR_LIGHT_BLUE_COLOR)));
				Assert.Equal(10f, Native.GetCurveLength(editor.Curve(0, Attr.PSEMITTERATTR_PARTICLE_SIZE)));
				// Particle life span 5 goes to float 0 and shortens the particle curves to 5,
				// leaving the emitter's curves at 20.
				editor.Control<NumericUpDown>("particleLifeSpanUpDown").Value = 5m;
				Assert.Equal(5f, Native.GetEmitterFloat(editor.Emitter(0), 0));
				Assert.Equal(5f, Native.GetCurveLength(editor.Curve(0, Attr.PSEMITTERATTR_PARTICLE_SIZE)));
				Assert.Equal(5f, Native.GetCurveLength(editor.Curve(0, Attr.PSEMITTERATTR_FRICTION)));
				Assert.Equal(20f, Native.GetCurveLength(rate));
			}
		}

		[Fact]
		public void SwitchesAndFlagsGoToTheSelectedEmitter()
		{
			using (var editor = new Editor())
			{
				editor.CreateAndSelect();
				// A position in the array is the flag number minus one. The nulls stand at flags 9
				// and 12, which have no check box here and are skipped.
				var flags = new[] { "emitLocallyBox", "motionOrientBox", "implodeBox", "randomOrientationBox", "flattenMotionBox", "lightEnabledCheckBox", "lightShadowsCheckBox", "offDuringDayCheckbox", null, "orientVerticallyBox", "lightSimpleCheckBox", null, "lightImportantCheckbox" };
				for (var flag = 1; flag <= flags.Length; flag++)
				{
					if (flags[flag - 1] != null)
					{
						editor.Control<CheckBox>(flags[flag - 1]).Checked = true;
						Assert.True(Native.GetEmitterFlag(editor.Emitter(0), flag), flags[flag - 1]);
					}
				}
				// Looping and rendering are read through their own getters, not through flag
				// slots.
				editor.Control<CheckBox>("loopingBox").Checked = true;
				editor.Control<CheckBox>("renderCheckBox").Checked = false;
				Assert.True(Native.GetEmitterLooping(editor.Emitter(0)));
				Assert.False(Native.GetRenderEnabled(editor.Emitter(0)));
			}
		}

		[Fact]
		public void DebugLinesGoToEveryEmitter()
		{
			using (var editor = new Editor())
			{
				editor.Click("createButton_Click");
				editor.Click("createButton_Click");
				// With no row selected, unchecking debug lines still reaches both emitters, so the
				// save holds "debuglines 0" twice.
				editor.Control<CheckBox>("debugLinesBox").Checked = false;
				var saved = editor.SaveTo("fx.txt");
				Assert.Equal(2, saved.Split(new[] { "debuglines 0" }, StringSplitOptions.None).Length - 1);
			}
		}

		[Fact]
		public void ACurveButtonOpensAWindowThatEditsTheEmittersCurve()
		{
			using (var editor = new Editor())
			{
				editor.CreateAndSelect();
				// The press at time 5 adds a point between the two ends, and the drag moves it to
				// (6, 1.2). A right press on it then removes it.
				editor.Click("particleSizeButton_Click");
				var window = (CurveForm)Editor.Get(editor.Form, "cFormList");
				Assert.Equal("Particle Size Curve", window.Text);
				Assert.Same(editor.Main, window.MdiParent);
				var curve = editor.Curve(0, Attr.PSEMITTERATTR_PARTICLE_SIZE);
				var mouse = new Mouse(window);
				mouse.Press(MouseButtons.Left, 5f, 0.5f);
				mouse.Drag(6f, 1.2f);
				Assert.Equal(3, Native.GetCurvePointCount(curve));
				Assert.Equal(6f, Native.GetCurvePoint(curve, 1).X, 1);
				Assert.Equal(1.2f, Native.GetCurvePoint(curve, 1).Y, 1);
				mouse.Press(MouseButtons.Right, 6f, 1.2f);
				Assert.Equal(2, Native.GetCurvePointCount(curve));
			}
		}

		[Fact]
		public void AColourPickedSetsTheColourCurvesFoundByTheirColour()
		{
			using (var editor = new Editor())
			{
				editor.CreateAndSelect();
				editor.Click("particleColorButton_Click");
				var window = (CurveForm)Editor.Get(editor.Form, "cFormList");
				// 255, 0 and 51 become 1, 0 and 0.2 (51/255) on the red, green and blue curves at
				// time 5.
				Editor.Call(window, "SetColorAt", 5f, Color.FromArgb(255, 0, 51));
				Assert.Equal(1f, Native.GetCurveValue(editor.Curve(0, Attr.PSEMITTERATTR_PARTICLE_RED_COLOR), 5f));
				Assert.Equal(0f, Native.GetCurveValue(editor.Curve(0, Attr.PSEMITTERATTR_PARTICLE_GREEN_COLOR), 5f));
				Assert.Equal(0.2f, Native.GetCurveValue(editor.Curve(0, Attr.PSEMITTERATTR_PARTICLE_BLUE_COLOR), 5f), 3);
				// The alpha curve still has two points after the pick.
				Assert.Equal(2, Native.GetCurvePointCount(editor.Curve(0, Attr.PSEMITTERATTR_PARTICLE_ALPHA)));
				// After alpha at time 0 drops to 0, the strip's start reads white at the top and
				// black at the bottom.
				Native.SetCurvePoint(editor.Curve(0, Attr.PSEMITTERATTR_PARTICLE_ALPHA), 0, 0f, 0f);
				Assert.Equal(Color.FromArgb(255, 255, 255), new Mouse(window).StripColorAtStart(false));
				Assert.Equal(Color.FromArgb(0, 0, 0), new Mouse(window).StripColorAtStart(true));
				editor.Click("lightColorButton_Click");
				var light = (CurveForm)Editor.Get(editor.Form, "cFormList");
				// The light window sets its colour curves at time 0 on the existing point, so red
				// keeps two points. Its strip reads pure green at both edges.
				Editor.Call(light, "SetColorAt", 0f, Color.FromArgb(0, 255, 0));
				Assert.Equal(1f, Native.GetCurvePoint(editor.Curve(0, Attr.PSEMITTERATTR_LIGHT_GREEN_COLOR), 0).Y);
				Assert.Equal(0f, Native.GetCurvePoint(editor.Curve(0, Attr.PSEMITTERATTR_LIGHT_RED_COLOR), 0).Y);
				Assert.Equal(2, Native.GetCurvePointCount(editor.Curve(0, Attr.PSEMITTERATTR_LIGHT_RED_COLOR)));
				Assert.Equal(Color.FromArgb(0, 255, 0), new Mouse(light).StripColorAtStart(false));
				Assert.Equal(Color.FromArgb(0, 255, 0), new Mouse(light).StripColorAtStart(true));
			}
		}
	
		[Fact]
		public void ClearingTheDropDecalClearsItsLabel()
		{
			using (var editor = new Editor())
			{
				// The backend and the label are set separately. The clear button empties both, as
				// the saved "dropdecal \n" line shows.
				Native.SetDropDecal(editor.Backend, "scorch.dds");
				editor.Control<Label>("dropDecalLabel").Text = "scorch.dds";
				Assert.Contains("dropdecal scorch.dds\n", editor.SaveTo("fx.txt"));
				editor.Click("dropDecalClearButton_Click");
				Assert.Equal("[No Drop Decal]", editor.Control<Label>("dropDecalLabel").Text);
				Assert.Contains("dropdecal \n", editor.SaveTo("fx.txt"));
			}
		}

		[Fact]
		public void RunPauseAndFlightDriveTheRunningEffect()
		{
			using (var editor = new Editor())
			{
				editor.Click("createButton_Click");
				// Each 3 s tick adds about 10 particles a second, giving 29 or 30. While paused,
				// the count holds.
				editor.Tick(3.0);
				Assert.InRange(editor.NumParticles, 29, 30);
				editor.Control<CheckBox>("pauseCheckBox").Checked = true;
				editor.Tick(3.0);
				Assert.InRange(editor.NumParticles, 29, 30);
				editor.Control<CheckBox>("pauseCheckBox").Checked = false;
				// The paused tick added no time, so resuming for 9 s takes the effect from 3 s to
				// 12 s.
				editor.Tick(9.0);
				// Emitting stopped at 10 s, and the particles of the first 2 s have died.
				Assert.InRange(editor.NumParticles, 79, 80);
				// The max label keeps the peak count, 99 or 100.
				Assert.InRange(int.Parse(editor.Control<Label>("maxParticlesLabel").Text), 99, 100);
				// Running restarts the effect. One 1 s tick gives 9 or 10 particles, and the peak
				// starts over at 10.
				editor.Click("runSystemButton_Click");
				editor.Control<CheckBox>("simFlightBox").Checked = true;
				editor.Tick(1.0);
				Assert.InRange(editor.NumParticles, 9, 10);
				Assert.Equal("10", editor.Control<Label>("maxParticlesLabel").Text);
				// Simulated flight moves the effect off zero in X plus Z, and unchecking it brings
				// that sum back to 0.
				Assert.NotEqual(0f, editor.Effect.X + editor.Effect.Z);
				editor.Control<CheckBox>("simFlightBox").Checked = false;
				Assert.Equal(0f, editor.Effect.X + editor.Effect.Z);
			}
		}

		[Fact]
		public void MouseAndResizeDriveTheCameraAndViewport()
		{
			using (var editor = new Editor())
			{
				var backend = editor.Backend;
				// start is a copy of the backend struct, so later changes through the pointer can
				// be compared with it.
				var start = *backend;
				// A right drag of 30 px right and 10 px up raises yaw and lowers pitch.
				editor.Call("renderBox_MouseDown", new MouseEventArgs(MouseButtons.Right, 1, 100, 100, 0));
				editor.Call("renderBox_MouseMove", new MouseEventArgs(MouseButtons.Right, 0, 130, 90, 0));
				editor.Call("renderBox_MouseUp", new MouseEventArgs(MouseButtons.Right, 1, 130, 90, 0));
				Assert.True(backend->cameraYaw > start.cameraYaw && backend->cameraPitch < start.cameraPitch);
				// A left drag of 20 px down raises the camera target's Y.
				editor.Call("renderBox_MouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0));
				editor.Call("renderBox_MouseMove", new MouseEventArgs(MouseButtons.Left, 0, 100, 120, 0));
				Assert.True(backend->cameraTargetY > start.cameraTargetY);
				// One wheel notch of 120 moves the camera closer.
				editor.Call("renderBox_MouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
				Assert.True(backend->cameraDistance < start.cameraDistance);
				editor.Click("resetCameraButton_Click");
				Assert.Equal(start.cameraYaw, backend->cameraYaw);
				Assert.Equal(start.cameraDistance, backend->cameraDistance);
				// The viewport starts at the graphics engine's size. After renderBox becomes 321
				// by 123, OnResizeEnd gives that size to both the engine and the backend.
				var graphics = Native.GetGraphicsEngine(*Native.GraphicsEngineHandle);
				Assert.Equal(new[] { (int)graphics->width, (int)graphics->height }, new[] { start.viewportWidth, start.viewportHeight });
				var renderBox = editor.Control<PictureBox>("renderBox");
				renderBox.Size = new Size(321, 123);
				editor.Click("OnResizeEnd");
				Assert.Equal(new[] { 321U, 123U }, new[] { graphics->width, graphics->height });
				Assert.Equal(new[] { 321, 123 }, new[] { backend->viewportWidth, backend->viewportHeight });
			}
		}

		[Fact]
		public void OptionsMenuReachesTheScene()
		{
			using (var editor = new Editor())
			{
				Native.InsertEntity(editor.Backend, "ship.mdl");
				Assert.Equal("ship.mdl", new string(editor.Backend->entity));
				// Removing the entity leaves the backend's entity pointer null.
				editor.Click("removeEntityItem_Click");
				Assert.True(editor.Backend->entity == null);
				Native.SetBackgroundColor(editor.Backend, Color.Navy);
				Assert.Equal(Color.Navy.ToArgb(), editor.Backend->backgroundColor);
				// Reloading resources is checked only to finish without throwing.
				editor.Click("reloadResourcesItem_Click");
			}
		}

		[Fact]
		public void SaveWritesTheWholeEffectForShortAndLongPaths()
		{
			using (var editor = new Editor())
			{
				editor.CreateAndSelect();
				// The shader line comes before the drop decal, the emitter count and the emitter.
				// One emitter writes 24 "curve " lines.
				Native.SetShader(editor.Data, "fire.fx");
				var saved = editor.SaveTo("fx.txt");
				Assert.Contains("shader fire.fx\ndropdecal \nemitters 1\nemitter New Emitter\n", saved);
				Assert.Contains("ints 0 10\nfloats 10 0 0 0\n", saved);
				Assert.Contains("curve PSEMITTERATTR_EMIT_RATE PSCOLOR_BLACK 10 2 0 10 10 10\n", saved);
				Assert.Equal(24, saved.Split(new[] { "curve " }, StringSplitOptions.None).Length - 1);
				// The long path is absolute and more than 15 bytes, so currentFile moves to the
				// heap. The "b.txt" after it is then written into that heap buffer.
				var longPath = Path.Combine(editor.Folder, "a longer effect name.txt");
				Assert.Equal(saved, editor.SaveTo(longPath));
				// A short path after a long one.
				Assert.Equal(saved, editor.SaveTo("b.txt"));
			}
		}

		[Fact]
		public void GetBrushGivesTheEngineColourAndCyanForAnyOther()
		{
			// (GAME.PSColor)99 is a value outside the listed colours and must give Cyan. Each
			// brush is disposed after its check.
			var colours = new[] { GAME.PSColor.PSCOLOR_WHITE, GAME.PSColor.PSCOLOR_BLACK, GAME.PSColor.PSCOLOR_GREEN, GAME.PSColor.PSCOLOR_BLUE, GAME.PSColor.PSCOLOR_GRAY, GAME.PSColor.PSCOLOR_RED, GAME.PSColor.PSCOLOR_LIGHTGRAY, (GAME.PSColor)99 };
			var expected = new[] { Color.White, Color.Black, Color.Green, Color.Blue, Color.Gray, Color.Red, Color.LightGray, Color.Cyan };
			for (var index = 0; index < colours.Length; index++)
			{
				using (var brush = (SolidBrush)EditorForm.GetBrush(colours[index]))
				{
					Assert.Equal(expected[index], brush.Color);
				}
			}
		}
	}
}
