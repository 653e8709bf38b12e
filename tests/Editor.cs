/*
 * Starts the editor's MainForm in a fresh temporary folder that is also the current directory, and
 * gives tests reflective access to EditorForm's private fields, handlers and pointer fields.
 * Pointer reads a pointer field through a generated method. Data, Backend, Effect, Emitter and
 * Curve build on Pointer to reach the native effect, the backend and the curves. Mouse turns graph
 * times and values into pixel events on a CurveForm. The assembly attribute makes tests run one at
 * a time, which matters because each Editor changes the process-wide current directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;
using PSEditor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PSEditor.Tests
{
	// The editor as the program starts it, in a folder of its own, and reflection into its private parts.
	public sealed unsafe class Editor : IDisposable
	{
		/// <summary>
		/// Public is included too, so Get, Call and Pointer find public members as well as private
		/// ones.
		/// </summary>
		private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public readonly MainForm Main;

		public readonly EditorForm Form;

		public Editor()
		{
			Directory.CreateDirectory(Folder);
			// Relative names, such as those given to SaveTo, resolve inside Folder.
			Environment.CurrentDirectory = Folder;
			Main = new MainForm();
			Main.Show();
			Form = (EditorForm)Main.MdiChildren[0];
		}

		public void Dispose()
		{
			Main.Dispose();
			Directory.Delete(Folder, true);
		}

		public static object Get(object target, string name)
		{
			// GetField gives null for an unknown name, so a misspelt name ends in a
			// NullReferenceException.
			return target.GetType().GetField(name, Private).GetValue(target);
		}

		public T Control<T>(string name)
		{
			return (T)Get(Form, name);
		}

		public static object Call(object target, string name, params object[] args)
		{
			// The overload is matched on the run-time types of args, so no argument may be null:
			// GetTypeArray throws on a null element.
			return target.GetType().GetMethod(name, Private, null, Type.GetTypeArray(args), null).Invoke(target, args);
		}

		public void Click(string handler)
		{
			Call(Form, handler, Form, EventArgs.Empty);
		}

		public void Call(string handler, EventArgs e)
		{
			Call(Form, handler, Form, e);
		}

		// Mono's reflection gives no pointer field's value, so the field is read by a method of its own.
		public void* Pointer(string name)
		{
			// Owning the method by EditorForm and skipping visibility lets it load the private
			// field; Conv_I turns the pointer into a native int returned as IntPtr.
			var method = new DynamicMethod(name, typeof(IntPtr), new[] { typeof(EditorForm) }, typeof(EditorForm), true);
			var il = method.GetILGenerator();
			il.Emit(OpCodes.Ldarg_0);
			il.Emit(OpCodes.Ldfld, typeof(EditorForm).GetField(name, Private));
			il.Emit(OpCodes.Conv_I);
			il.Emit(OpCodes.Ret);
			return (void*)(IntPtr)method.Invoke(null, new object[] { Form });
		}

		public GAME.EffectData* Data
		{
			get { return (GAME.EffectData*)Pointer("effectData"); }
		}

		public PSBackend* Backend
		{
			get { return (PSBackend*)Pointer("backend"); }
		}

		public GAME.EffectState Effect
		{
			// The native effect holds a GCHandle whose target is the managed EffectState.
			get { return (GAME.EffectState)GCHandle.FromIntPtr(((GAME.Effect*)Pointer("effect"))->handle).Target; }
		}

		public GAME.EmitterData* Emitter(int index)
		{
			return Native.GetEmitterData(Data, index);
		}

		public GAME.Curve* Curve(int index, GAME.EmitterAttr attr)
		{
			return Native.GetCurve(Emitter(index), attr);
		}

		// Creates an emitter and selects its row.
		public void CreateAndSelect()
		{
			Click("createButton_Click");
			var list = Control<ListView>("emitterList");
			list.Items[list.Items.Count - 1].Selected = true;
		}

		// One tick of renderTimer, the given seconds after the last frame.
		public void Tick(double seconds)
		{
			// Moving lastFrame back fakes the elapsed time. At a frequency of 10,000,000 ticks per
			// second, 2.0 s sets it 20,000,000 ticks before now.
			Backend->lastFrame = Stopwatch.GetTimestamp() - (long)(seconds * Stopwatch.Frequency);
			Click("renderTimer_Tick");
		}

		public int NumParticles
		{
			get { return int.Parse(Control<Label>("numParticlesLabel").Text); }
		}

		public string SaveTo(string path)
		{
			// NativeString.Assign keeps up to 15 bytes inline and moves a longer path to the heap.
			// So "fx.txt" (6 bytes) stays inline, and a full temporary path goes to the heap.
			std.NativeString.Assign((std.NativeString*)Pointer("currentFile"), path);
			Form.Save();
			// Path.Combine returns an absolute path unchanged, so an absolute path is read back as
			// given.
			return File.ReadAllText(Path.Combine(Folder, path));
		}
	}
}

namespace PSEditor.Tests
{
	// The mouse on a curve window, at times and values of its graph.
	public sealed class Mouse
	{
		private readonly CurveForm window;

		public Mouse(CurveForm window)
		{
			this.window = window;
		}

		private MouseEventArgs At(MouseButtons button, float time, float value)
		{
			// X and Y are the window's own graph-to-pixel mappings. Rounding to whole pixels is
			// why tests compare positions only to one decimal.
			var x = (float)Editor.Call(window, "X", time);
			var y = (float)Editor.Call(window, "Y", value);
			return new MouseEventArgs(button, 1, (int)Math.Round(x), (int)Math.Round(y), 0);
		}

		public void Press(MouseButtons button, float time, float value)
		{
			Editor.Call(window, "OnMouseDown", At(button, time, value));
		}

		public void Drag(float time, float value)
		{
			Editor.Call(window, "OnMouseMove", At(MouseButtons.Left, time, value));
			Editor.Call(window, "OnMouseUp", At(MouseButtons.Left, time, value));
		}

		// The window painted; the colour of its strip at time zero, at the top or the bottom.
		public System.Drawing.Color StripColorAtStart(bool bottom)
		{
			var strip = (System.Drawing.Rectangle)window.GetType().GetProperty("StripBounds", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window);
			using (var bitmap = new System.Drawing.Bitmap(window.ClientSize.Width, window.ClientSize.Height))
			{
				using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
				{
					Editor.Call(window, "OnPaint", new PaintEventArgs(graphics, window.ClientRectangle));
				}
				var pixel = bitmap.GetPixel(strip.Left + 1, bottom ? strip.Bottom - 2 : strip.Top + 2);
				// Rebuilding from R, G and B gives an opaque, unnamed colour that compares equal
				// to Color.FromArgb(r, g, b).
				return System.Drawing.Color.FromArgb(pixel.R, pixel.G, pixel.B);
			}
		}
	}
}
