/*
 * Builds the native preview objects behind the editor, frees them, renders on each timer tick and
 * links the selected emitter to the form's controls. The constructor makes the file system,
 * window, graphics engine, effect data, effect and backend in that order, several built on earlier
 * ones, and ReleaseResources frees them in reverse order. Emitter handlers find their emitter in
 * effectData by the index of selectedEmitterItem in emitterList, so the list's order has to match
 * the effect data's.
 */
using System;
using System.Windows.Forms;

namespace PSEditor
{
	public partial class EditorForm
	{
		public unsafe EditorForm()
		{
			InitializeComponent();
			saveEffectDialog = new SaveFileDialog();
			// Effects are saved relative to the folder the editor starts in.
			sourceDirectory = Environment.CurrentDirectory;
			sourceFileSystem = Native.CreateFileSystem(sourceDirectory);
			renderWindow = Native.CreateHwndWindow(renderBox.Handle);
			Native.CreateGraphicsEngine(renderWindow, (uint)renderBox.Width, (uint)renderBox.Height);
			effectData = Native.CreateEffectData();
			effect = Native.CreateEffect(effectData);
			backend = Native.CreateBackend(effect);
			Native.ResizeViewport(backend, renderBox.Width, renderBox.Height);
			// Room for a std.NativeString is taken with Native.@new and a string is constructed in
			// it; ReleaseResources passes it to std.NativeString.Destroy.
			currentFile = std.NativeString.Construct(Native.@new((uint)sizeof(std.NativeString)));
			// No emitter is selected yet.
			DisableButtons(true);
			// The timer starts last, since each tick renders through backend.
			renderTimer.Start();
		}

		private unsafe void ReleaseResources()
		{
			// Mono disposes the form a second time when a handler's exception ends the program.
			if (backend == null)
			{
				return;
			}
			// The timer stops first so no tick renders through objects being freed.
			renderTimer.Stop();
			std.NativeString.Destroy(currentFile);
			Native.DestroyBackend(backend);
			// Nulled right after freeing, so a second call returns at the check above instead of
			// freeing again.
			backend = null;
			Native.Destroy(effect);
			Native.DestroyEffectData(effectData);
			Native.DestroyGraphicsEngine();
			Native.delete(renderWindow, (uint)sizeof(GAME.HwndWindow));
			Native.Destroy(sourceFileSystem);
		}

		private unsafe void SaveAs()
		{
			if (saveEffectDialog.ShowDialog() == DialogResult.OK)
			{
				// currentFile holds the new path before Save runs.
				std.NativeString.Assign(currentFile, saveEffectDialog.FileName);
				try
				{
					Save();
				}
				catch
				{
					// A path that can't be written is dropped, so the next save asks again.
					std.NativeString.Assign(currentFile, string.Empty);
					// The failure still reaches the caller after the path is cleared.
					throw;
				}
			}
		}

		private unsafe void renderTimer_Tick(object sender, EventArgs e)
		{
			Native.RenderFrame(backend);
			// The labels show the effect's current and maximum particle counts after this frame.
			numParticlesLabel.Text = Native.GetParticleCount(effect).ToString();
			maxParticlesLabel.Text = Native.GetMaxParticleCount(effect).ToString();
		}

		private unsafe void emitterList_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (emitterList.SelectedItems.Count == 0)
			{
				selectedEmitterItem = null;
				DisableButtons(true);
				return;
			}
			// Only the first selected item is used.
			selectedEmitterItem = emitterList.SelectedItems[0];
			DisableButtons(false);
			// Each control is set to the emitter's own value, so the handlers it fires write back
			// what the emitter already holds.
			var emitter = Native.GetEmitterData(effectData, selectedEmitterItem.Index);
			emitterNameBox.Text = selectedEmitterItem.Text;
			emitterTypeBox.SelectedIndex = Native.GetEmitterInt(emitter, 0);
			FPSUpDown.Value = Native.GetEmitterInt(emitter, 1);
			// The emitter life span box shows the emit-rate curve's length; no separate value is
			// read.
			emitterLifeSpanUpDown.Value = (decimal)Native.GetCurveLength(Native.GetCurve(emitter, GAME.EmitterAttr.PSEMITTERATTR_EMIT_RATE));
			particleLifeSpanUpDown.Value = (decimal)Native.GetEmitterFloat(emitter, 0);
			initialXRotUpDown.Value = (decimal)Native.GetEmitterFloat(emitter, 1);
			initialYRotUpDown.Value = (decimal)Native.GetEmitterFloat(emitter, 2);
			initialZRotUpDown.Value = (decimal)Native.GetEmitterFloat(emitter, 3);
			loopingBox.Checked = Native.GetEmitterLooping(emitter);
			renderCheckBox.Checked = Native.GetRenderEnabled(emitter);
			emitLocallyBox.Checked = Native.GetEmitterFlag(emitter, 1);
			motionOrientBox.Checked = Native.GetEmitterFlag(emitter, 2);
			implodeBox.Checked = Native.GetEmitterFlag(emitter, 3);
			randomOrientationBox.Checked = Native.GetEmitterFlag(emitter, 4);
			flattenMotionBox.Checked = Native.GetEmitterFlag(emitter, 5);
			lightEnabledCheckBox.Checked = Native.GetEmitterFlag(emitter, 6);
			lightShadowsCheckBox.Checked = Native.GetEmitterFlag(emitter, 7);
			offDuringDayCheckbox.Checked = Native.GetEmitterFlag(emitter, 8);
			orientVerticallyBox.Checked = Native.GetEmitterFlag(emitter, 10);
			lightSimpleCheckBox.Checked = Native.GetEmitterFlag(emitter, 11);
			lightImportantCheckbox.Checked = Native.GetEmitterFlag(emitter, 13);
			// An emitter without a texture shows a placeholder.
			textureLabel.Text = Native.GetEmitterTexture(emitter) ?? "[No Texture]";
		}

		private unsafe void emitterNameBox_TextChanged(object sender, EventArgs e)
		{
			selectedEmitterItem.Text = emitterNameBox.Text;
			Native.SetEmitterName(Native.GetEmitterData(effectData, selectedEmitterItem.Index), emitterNameBox.Text);
		}

		// An open-file dialog starting in the folder given; the file chosen, or null on Cancel.
		private static string PickFile(string directory)
		{
			// A null directory, as the entity and background-image pickers pass, leaves the dialog
			// at its default folder.
			using (var dialog = new OpenFileDialog { InitialDirectory = directory })
			{
				return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
			}
		}

		private unsafe void texturePickButton_Click(object sender, EventArgs e)
		{
			var path = PickFile(sourceDirectory);
			if (path != null)
			{
				Native.SetEmitterTexture(Native.GetEmitterData(effectData, selectedEmitterItem.Index), path);
				textureLabel.Text = path;
			}
		}

		private unsafe void shaderPickButton_Click(object sender, EventArgs e)
		{
			var path = PickFile(sourceDirectory);
			if (path != null)
			{
				// The shader is set on the effect data, so it is one for the whole effect, not per
				// emitter.
				Native.SetShader(effectData, path);
				shaderLabel.Text = path;
			}
		}

		private unsafe void dropDecalPickButton_Click(object sender, EventArgs e)
		{
			var path = PickFile(sourceDirectory);
			if (path != null)
			{
				// The drop decal goes through the backend to the effect.
				Native.SetDropDecal(backend, path);
				dropDecalLabel.Text = path;
			}
		}

		private unsafe void insertEntityItem_Click(object sender, EventArgs e)
		{
			var path = PickFile(null);
			if (path != null)
			{
				Native.InsertEntity(backend, path);
			}
		}

		private unsafe void backgroundColorItem_Click(object sender, EventArgs e)
		{
			if (backgroundColorDialog.ShowDialog() == DialogResult.OK)
			{
				Native.SetBackgroundColor(backend, backgroundColorDialog.Color);
			}
		}

		private unsafe void insertBackgroundImageItem_Click(object sender, EventArgs e)
		{
			var path = PickFile(null);
			if (path != null)
			{
				Native.SetBackgroundImage(backend, path);
			}
		}
	}
}
