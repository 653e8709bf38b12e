// Stand-in for the game engine's entry points that the editor calls through Native (see Game.cs):
// effect data, emitters, curves, saving and the running effect do the real work; the window and the
// graphics engine only hold their handle and size, and reloading resources and drawing do nothing.
using System;
using System.Globalization;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using GAME;

public static unsafe partial class Native
{
	// Holds the handle of the graphics engine, zero until one is made.
	public static readonly uint* GraphicsEngineHandle = (uint*)@new(4U);

	private static GraphicsEngine* graphicsEngine;

	static Native()
	{
		*GraphicsEngineHandle = 0U;
	}

	private static T State<T>(void* block)
	{
		return (T)GCHandle.FromIntPtr(*(IntPtr*)block).Target;
	}

	private static T* Wrap<T>(T* block, object state) where T : unmanaged
	{
		*(IntPtr*)block = GCHandle.ToIntPtr(GCHandle.Alloc(state));
		return block;
	}

	private static T* Create<T>(object state) where T : unmanaged
	{
		return Wrap((T*)@new((uint)sizeof(T)), state);
	}

	// Frees a block made by Create and the object it holds.
	public static void Destroy(void* block)
	{
		GCHandle.FromIntPtr(*(IntPtr*)block).Free();
		delete(block, (uint)IntPtr.Size);
	}

	public static HwndWindow* CreateHwndWindow(IntPtr hwnd)
	{
		var window = (HwndWindow*)@new((uint)sizeof(HwndWindow));
		window->hwnd = hwnd;
		return window;
	}

	public static void CreateGraphicsEngine(HwndWindow* window, uint width, uint height)
	{
		graphicsEngine = (GraphicsEngine*)@new((uint)sizeof(GraphicsEngine));
		ResizeGraphics(graphicsEngine, width, height);
		*GraphicsEngineHandle = 1U;
	}

	public static GraphicsEngine* GetGraphicsEngine(uint handle)
	{
		return handle == *GraphicsEngineHandle ? graphicsEngine : null;
	}

	public static void DestroyGraphicsEngine()
	{
		*GraphicsEngineHandle = 0U;
		delete(graphicsEngine, (uint)sizeof(GraphicsEngine));
		graphicsEngine = null;
	}

	public static void ResizeGraphics(GraphicsEngine* graphics, uint width, uint height)
	{
		graphics->width = width;
		graphics->height = height;
	}

	public static void ReloadResources(GraphicsEngine* graphics)
	{
	}

	public static void RenderScene(GraphicsEngine* graphics, Effect* effect, sbyte* entity, int backgroundColor, sbyte* backgroundImage)
	{
	}

	public static FileSystem* CreateFileSystem(string root)
	{
		return Create<FileSystem>(new FileSystemState { Root = root });
	}

	public static EffectData* CreateEffectData()
	{
		return Create<EffectData>(new EffectDataState());
	}

	public static void DestroyEffectData(EffectData* effectData)
	{
		while (GetEmitterCount(effectData) > 0)
		{
			RemoveEmitterData(effectData, 0);
		}
		Destroy(effectData);
	}

	public static void SetShader(EffectData* effectData, string path)
	{
		State<EffectDataState>(effectData).Shader = path;
	}

	public static EmitterData* ConstructEmitterData(EmitterData* memory)
	{
		var emitter = new EmitterState();
		for (var attr = 0; attr < emitter.Curves.Length; attr++)
		{
			var curve = new CurveState { Length = 10f, Color = DefaultColor((EmitterAttr)attr) };
			var value = DefaultValue((EmitterAttr)attr);
			curve.Points.Add(new PointF(0f, value));
			curve.Points.Add(new PointF(curve.Length, value));
			emitter.Curves[attr] = Create<Curve>(curve);
		}
		return Wrap(memory, emitter);
	}

	public static EmitterData* ConstructEmitterData(EmitterData* memory, EmitterData* source)
	{
		var from = State<EmitterState>(source);
		var emitter = new EmitterState { Name = from.Name, Texture = from.Texture, Looping = from.Looping, Render = from.Render, DebugLines = from.DebugLines };
		from.Ints.CopyTo(emitter.Ints, 0);
		from.Floats.CopyTo(emitter.Floats, 0);
		from.Flags.CopyTo(emitter.Flags, 0);
		for (var attr = 0; attr < emitter.Curves.Length; attr++)
		{
			var fromCurve = State<CurveState>(from.Curves[attr]);
			var curve = new CurveState { Length = fromCurve.Length, Color = fromCurve.Color };
			curve.Points.AddRange(fromCurve.Points);
			emitter.Curves[attr] = Create<Curve>(curve);
		}
		return Wrap(memory, emitter);
	}

	private static PSColor DefaultColor(EmitterAttr attr)
	{
		switch (attr)
		{
		case EmitterAttr.PSEMITTERATTR_PARTICLE_RED_COLOR:
		case EmitterAttr.PSEMITTERATTR_LIGHT_RED_COLOR:
			return PSColor.PSCOLOR_RED;
		case EmitterAttr.PSEMITTERATTR_PARTICLE_GREEN_COLOR:
		case EmitterAttr.PSEMITTERATTR_LIGHT_GREEN_COLOR:
			return PSColor.PSCOLOR_GREEN;
		case EmitterAttr.PSEMITTERATTR_PARTICLE_BLUE_COLOR:
		case EmitterAttr.PSEMITTERATTR_LIGHT_BLUE_COLOR:
			return PSColor.PSCOLOR_BLUE;
		case EmitterAttr.PSEMITTERATTR_PARTICLE_ALPHA:
			return PSColor.PSCOLOR_GRAY;
		default:
			return PSColor.PSCOLOR_BLACK;
		}
	}

	private static float DefaultValue(EmitterAttr attr)
	{
		switch (attr)
		{
		case EmitterAttr.PSEMITTERATTR_EMIT_RATE:
			return 10f;
		case EmitterAttr.PSEMITTERATTR_PARTICLE_SIZE:
		case EmitterAttr.PSEMITTERATTR_PARTICLE_ALPHA:
		case EmitterAttr.PSEMITTERATTR_PARTICLE_RED_COLOR:
		case EmitterAttr.PSEMITTERATTR_PARTICLE_GREEN_COLOR:
		case EmitterAttr.PSEMITTERATTR_PARTICLE_BLUE_COLOR:
		case EmitterAttr.PSEMITTERATTR_LIGHT_RED_COLOR:
		case EmitterAttr.PSEMITTERATTR_LIGHT_GREEN_COLOR:
		case EmitterAttr.PSEMITTERATTR_LIGHT_BLUE_COLOR:
			return 1f;
		default:
			return 0f;
		}
	}

	public static void AddEmitterData(EffectData* effectData, EmitterData* emitter)
	{
		State<EffectDataState>(effectData).Emitters.Add((IntPtr)emitter);
	}

	public static EmitterData* GetEmitterData(EffectData* effectData, int index)
	{
		return (EmitterData*)State<EffectDataState>(effectData).Emitters[index];
	}

	public static int GetEmitterCount(EffectData* effectData)
	{
		return State<EffectDataState>(effectData).Emitters.Count;
	}

	// Takes the emitter out of the effect data and frees it, with its curves.
	public static void RemoveEmitterData(EffectData* effectData, int index)
	{
		var emitter = GetEmitterData(effectData, index);
		State<EffectDataState>(effectData).Emitters.RemoveAt(index);
		foreach (var curve in State<EmitterState>(emitter).Curves)
		{
			Destroy(curve);
		}
		GCHandle.FromIntPtr(emitter->handle).Free();
		delete(emitter, 1572U);
	}

	public static void SetEmitterInt(EmitterData* emitter, int slot, int value)
	{
		State<EmitterState>(emitter).Ints[slot] = value;
	}

	public static int GetEmitterInt(EmitterData* emitter, int slot)
	{
		return State<EmitterState>(emitter).Ints[slot];
	}

	public static void SetEmitterValue(EffectData* effectData, int index, int slot, float value)
	{
		SetEmitterFloat(GetEmitterData(effectData, index), slot, value);
	}

	public static void SetEmitterFloat(EmitterData* emitter, int slot, float value)
	{
		State<EmitterState>(emitter).Floats[slot] = value;
	}

	public static float GetEmitterFloat(EmitterData* emitter, int slot)
	{
		return State<EmitterState>(emitter).Floats[slot];
	}

	public static void SetEmitterFlag(EmitterData* emitter, int flag, bool value)
	{
		State<EmitterState>(emitter).Flags[flag] = value;
	}

	public static void SetEmitterOption(EffectData* effectData, int index, int flag, bool value)
	{
		SetEmitterFlag(GetEmitterData(effectData, index), flag, value);
	}

	public static bool GetEmitterFlag(EmitterData* emitter, int flag)
	{
		return State<EmitterState>(emitter).Flags[flag];
	}

	public static void SetEmitterLooping(EffectData* effectData, int index, bool value)
	{
		State<EmitterState>(GetEmitterData(effectData, index)).Looping = value;
	}

	public static bool GetEmitterLooping(EmitterData* emitter)
	{
		return State<EmitterState>(emitter).Looping;
	}

	public static void SetRenderEnabled(EmitterData* emitter, bool value)
	{
		State<EmitterState>(emitter).Render = value;
	}

	public static bool GetRenderEnabled(EmitterData* emitter)
	{
		return State<EmitterState>(emitter).Render;
	}

	public static void SetDebugLines(EmitterData* emitter, bool value)
	{
		State<EmitterState>(emitter).DebugLines = value;
	}

	public static void SetEmitterName(EmitterData* emitter, string name)
	{
		State<EmitterState>(emitter).Name = name;
	}

	public static void SetEmitterTexture(EmitterData* emitter, string path)
	{
		State<EmitterState>(emitter).Texture = path;
	}

	public static string GetEmitterTexture(EmitterData* emitter)
	{
		return State<EmitterState>(emitter).Texture;
	}

	public static Curve* GetCurve(EmitterData* emitter, EmitterAttr attr)
	{
		return State<EmitterState>(emitter).Curves[(int)attr];
	}

	// Stretches the curve to the new length; each point keeps its place relative to the length.
	public static void SetCurveLength(Curve* curve, float length)
	{
		var state = State<CurveState>(curve);
		for (var index = 0; index < state.Points.Count; index++)
		{
			state.Points[index] = new PointF(state.Points[index].X * length / state.Length, state.Points[index].Y);
		}
		state.Length = length;
	}

	public static float GetCurveLength(Curve* curve)
	{
		return State<CurveState>(curve).Length;
	}

	public static PSColor GetCurveColor(Curve* curve)
	{
		return State<CurveState>(curve).Color;
	}

	public static int GetCurvePointCount(Curve* curve)
	{
		return State<CurveState>(curve).Points.Count;
	}

	public static PointF GetCurvePoint(Curve* curve, int index)
	{
		return State<CurveState>(curve).Points[index];
	}

	public static void SetCurvePoint(Curve* curve, int index, float time, float value)
	{
		State<CurveState>(curve).Points[index] = new PointF(time, value);
	}

	// Adds a point in time order and gives its index.
	public static int AddCurvePoint(Curve* curve, float time, float value)
	{
		var points = State<CurveState>(curve).Points;
		var index = 0;
		while (index < points.Count && points[index].X <= time)
		{
			index++;
		}
		points.Insert(index, new PointF(time, value));
		return index;
	}

	public static void RemoveCurvePoint(Curve* curve, int index)
	{
		State<CurveState>(curve).Points.RemoveAt(index);
	}

	public static float GetCurveValue(Curve* curve, float time)
	{
		return State<CurveState>(curve).ValueAt(time);
	}

	// Writes the whole effect as text to the path, which is resolved under the file system's root
	// when it is relative.
	public static void SaveEffect(EffectData* effectData, sbyte* path, FileSystem* fileSystem)
	{
		var data = State<EffectDataState>(effectData);
		var file = Path.Combine(State<FileSystemState>(fileSystem).Root, new string(path));
		using (var writer = new StreamWriter(file))
		{
			writer.WriteLine("shader " + data.Shader);
			writer.WriteLine("dropdecal " + data.DropDecal);
			writer.WriteLine("emitters " + data.Emitters.Count);
			foreach (EmitterData* emitterData in data.Emitters)
			{
				var emitter = State<EmitterState>(emitterData);
				writer.WriteLine("emitter " + emitter.Name);
				writer.WriteLine("texture " + emitter.Texture);
				writer.WriteLine("ints " + string.Join(" ", emitter.Ints));
				writer.WriteLine("floats " + Join(emitter.Floats));
				writer.WriteLine("flags " + string.Join(" ", Array.ConvertAll(emitter.Flags, flag => flag ? 1 : 0)));
				writer.WriteLine("looping " + (emitter.Looping ? 1 : 0) + " render " + (emitter.Render ? 1 : 0) + " debuglines " + (emitter.DebugLines ? 1 : 0));
				for (var attr = 0; attr < emitter.Curves.Length; attr++)
				{
					var curve = State<CurveState>(emitter.Curves[attr]);
					var points = curve.Points.ConvertAll(point => Join(point.X, point.Y));
					writer.WriteLine("curve " + (EmitterAttr)attr + " " + curve.Color + " " + Join(curve.Length) + " " + points.Count + " " + string.Join(" ", points));
				}
			}
		}
	}

	private static string Join(params float[] values)
	{
		return string.Join(" ", Array.ConvertAll(values, value => value.ToString("R", CultureInfo.InvariantCulture)));
	}

	public static Effect* CreateEffect(EffectData* effectData)
	{
		return Create<Effect>(new EffectState { Data = effectData });
	}

	public static void SetEffectDropDecal(Effect* effect, string path)
	{
		State<EffectDataState>(State<EffectState>(effect).Data).DropDecal = path;
	}

	public static void AddEmitter(Effect* effect, EmitterData* emitter)
	{
		State<EffectState>(effect).Emitters.Add(new RunningEmitter { Data = emitter });
	}

	public static void RemoveEmitter(Effect* effect, int index)
	{
		State<EffectState>(effect).Emitters.RemoveAt(index);
	}

	public static void RestartEffect(Effect* effect)
	{
		var state = State<EffectState>(effect);
		state.Time = 0.0;
		state.Count = 0;
		state.MaxCount = 0;
		foreach (var running in state.Emitters)
		{
			running.Pending = 0.0;
			running.Births.Clear();
		}
	}

	// Rebuilds the running emitters from the effect data, in order, and restarts.
	public static void ReloadEffect(Effect* effect, EffectData* effectData)
	{
		var state = State<EffectState>(effect);
		state.Emitters.Clear();
		foreach (EmitterData* emitter in State<EffectDataState>(effectData).Emitters)
		{
			AddEmitter(effect, emitter);
		}
		RestartEffect(effect);
	}

	// Advances the effect in steps of at most a twentieth of a second: each emitter emits at its
	// emit-rate curve's value over its life, starting over when looping, and each particle lives for
	// the emitter's particle life span.
	public static void UpdateEffect(Effect* effect, float seconds)
	{
		var state = State<EffectState>(effect);
		for (var left = (double)seconds; left > 0.0; left -= 0.05)
		{
			var step = Math.Min(left, 0.05);
			state.Time += step;
			state.Count = 0;
			foreach (var running in state.Emitters)
			{
				var emitter = State<EmitterState>(running.Data);
				var rate = emitter.Curves[(int)EmitterAttr.PSEMITTERATTR_EMIT_RATE];
				var life = GetCurveLength(rate);
				var time = emitter.Looping ? state.Time % life : state.Time;
				if (time <= life)
				{
					running.Pending += GetCurveValue(rate, (float)time) * step;
				}
				for (; running.Pending >= 1.0; running.Pending -= 1.0)
				{
					running.Births.Enqueue(state.Time);
				}
				while (running.Births.Count > 0 && running.Births.Peek() + emitter.Floats[0] <= state.Time)
				{
					running.Births.Dequeue();
				}
				state.Count += running.Births.Count;
			}
			state.MaxCount = Math.Max(state.MaxCount, state.Count);
		}
	}

	public static int GetParticleCount(Effect* effect)
	{
		return State<EffectState>(effect).Count;
	}

	public static int GetMaxParticleCount(Effect* effect)
	{
		return State<EffectState>(effect).MaxCount;
	}

	public static void SetEffectPosition(Effect* effect, float x, float y, float z)
	{
		var state = State<EffectState>(effect);
		state.X = x;
		state.Y = y;
		state.Z = z;
	}
}
