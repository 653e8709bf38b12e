// Stand-in for the game's engine (namespace GAME), which can't be had here. The editor reaches these
// types by pointer: each is a native block holding a GCHandle to the managed object that does its
// work. Effect data, emitters, curves, the running effect's particle count and saving are real; the
// window and the graphics engine only hold what they are given, and nothing is drawn.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GAME
{
	public enum EmitterAttr
	{
		PSEMITTERATTR_EMIT_RATE,
		PSEMITTERATTR_EMITTER_SIZE,
		PSEMITTERATTR_FORCE_MAGNITUDE,
		PSEMITTERATTR_EMIT_CONE,
		PSEMITTERATTR_X_OFFSET,
		PSEMITTERATTR_Y_OFFSET,
		PSEMITTERATTR_Z_OFFSET,
		PSEMITTERATTR_X_ROTATION,
		PSEMITTERATTR_Y_ROTATION,
		PSEMITTERATTR_Z_ROTATION,
		PSEMITTERATTR_PARTICLE_SIZE,
		PSEMITTERATTR_ROTATION_SPEED,
		PSEMITTERATTR_TWIRL_SPEED,
		PSEMITTERATTR_VELOCITY_STRETCH,
		PSEMITTERATTR_GRAVITY,
		PSEMITTERATTR_FRICTION,
		PSEMITTERATTR_PARTICLE_RED_COLOR,
		PSEMITTERATTR_PARTICLE_GREEN_COLOR,
		PSEMITTERATTR_PARTICLE_BLUE_COLOR,
		PSEMITTERATTR_PARTICLE_ALPHA,
		PSEMITTERATTR_LIGHT_RADIUS,
		PSEMITTERATTR_LIGHT_RED_COLOR,
		PSEMITTERATTR_LIGHT_GREEN_COLOR,
		PSEMITTERATTR_LIGHT_BLUE_COLOR
	}

	public enum PSColor
	{
		PSCOLOR_BLACK,
		PSCOLOR_WHITE,
		PSCOLOR_GRAY,
		PSCOLOR_LIGHTGRAY,
		PSCOLOR_RED,
		PSCOLOR_GREEN,
		PSCOLOR_BLUE
	}

	public struct EffectData
	{
		public IntPtr handle;
	}

	public struct Effect
	{
		public IntPtr handle;
	}

	public struct EmitterData
	{
		public IntPtr handle;
	}

	public struct Curve
	{
		public IntPtr handle;
	}

	public struct FileSystem
	{
		public IntPtr handle;
	}

	public struct HwndWindow
	{
		public IntPtr hwnd;
	}

	public struct GraphicsEngine
	{
		public uint width;

		public uint height;
	}

	public sealed class FileSystemState
	{
		public string Root;
	}

	public sealed class EffectDataState
	{
		// Each entry is an EmitterData*.
		public readonly List<IntPtr> Emitters = new List<IntPtr>();

		public string Shader;

		public string DropDecal;
	}

	public sealed unsafe class EmitterState
	{
		public string Name = "New Emitter";

		public string Texture;

		// Int slots: 0 type, 1 frames per second.
		public readonly int[] Ints = { 0, 10 };

		// Float slots: 0 particle life span, 1-3 initial rotation X, Y and Z.
		public readonly float[] Floats = { 10f, 0f, 0f, 0f };

		public readonly bool[] Flags = new bool[14];

		public bool Looping;

		public bool Render = true;

		public bool DebugLines = true;

		public readonly Curve*[] Curves = new Curve*[Enum.GetValues(typeof(EmitterAttr)).Length];
	}

	public sealed class CurveState
	{
		public float Length;

		public PSColor Color;

		// X is the time, Y the value, in time order.
		public readonly List<PointF> Points = new List<PointF>();

		public float ValueAt(float time)
		{
			var index = 0;
			while (index < Points.Count && Points[index].X < time)
			{
				index++;
			}
			if (index == 0)
			{
				return Points[0].Y;
			}
			if (index == Points.Count)
			{
				return Points[index - 1].Y;
			}
			var before = Points[index - 1];
			var after = Points[index];
			return before.Y + (after.Y - before.Y) * (time - before.X) / (after.X - before.X);
		}
	}

	public sealed unsafe class RunningEmitter
	{
		public EmitterData* Data;

		// Particles owed but not yet whole.
		public double Pending;

		// The birth time of each particle alive, oldest first.
		public readonly Queue<double> Births = new Queue<double>();
	}

	public sealed unsafe class EffectState
	{
		public EffectData* Data;

		public readonly List<RunningEmitter> Emitters = new List<RunningEmitter>();

		public double Time;

		public int Count;

		public int MaxCount;

		public float X;

		public float Y;

		public float Z;
	}
}
