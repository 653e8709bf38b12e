using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using PSEditor;

namespace PSEditor
{
	/// <summary>
	/// The editor's preview: it runs the effect it is made with, holds the camera, the viewport and
	/// the scene around the effect, and hands each frame to the graphics engine.
	/// </summary>
	public unsafe struct PSBackend
	{
		public GAME.Effect* effect;

		// Stopwatch ticks of the last frame.
		public long lastFrame;

		public bool paused;

		public bool simulateFlight;

		// How far along the flight path the effect is, in radians.
		public float flightAngle;

		// Turns around the scene and up and down, in radians.
		public float cameraYaw;

		public float cameraPitch;

		public float cameraDistance;

		// The point that the camera looks at.
		public float cameraTargetX;

		public float cameraTargetY;

		public int viewportWidth;

		public int viewportHeight;

		public int backgroundColor;

		// The model placed in the scene and the background image, as paths; null when none.
		public sbyte* entity;

		public sbyte* backgroundImage;
	}
}

public static unsafe partial class Native
{
	private const float CameraRotateSpeed = 0.01f;

	private const float CameraMoveSpeed = 0.05f;

	private const float CameraZoomSpeed = 0.02f;

	private const float CameraStartPitch = 0.3f;

	private const float CameraStartDistance = 30f;

	private const float CameraMinDistance = 1f;

	private const float FlightRadius = 10f;

	// Radians a second.
	private const float FlightSpeed = 1f;

	public static PSBackend* CreateBackend(GAME.Effect* effect)
	{
		var backend = (PSBackend*)@new((uint)sizeof(PSBackend));
		*backend = new PSBackend();
		backend->effect = effect;
		backend->lastFrame = Stopwatch.GetTimestamp();
		backend->backgroundColor = Color.Black.ToArgb();
		ResetCamera(backend);
		return backend;
	}

	public static void DestroyBackend(PSBackend* backend)
	{
		SetText(ref backend->entity, null);
		SetText(ref backend->backgroundImage, null);
		delete(backend, (uint)sizeof(PSBackend));
	}

	// One frame: the effect advances by the time since the last frame unless paused, flies along its
	// path while simulating flight, and the scene goes to the graphics engine.
	public static void RenderFrame(PSBackend* backend)
	{
		var now = Stopwatch.GetTimestamp();
		var seconds = (float)(now - backend->lastFrame) / Stopwatch.Frequency;
		backend->lastFrame = now;
		if (!backend->paused)
		{
			UpdateEffect(backend->effect, seconds);
			if (backend->simulateFlight)
			{
				backend->flightAngle += seconds * FlightSpeed;
				SetEffectPosition(backend->effect, FlightRadius * (float)Math.Cos(backend->flightAngle), 0f, FlightRadius * (float)Math.Sin(backend->flightAngle));
			}
		}
		RenderScene(GetGraphicsEngine(*GraphicsEngineHandle), backend->effect, backend->entity, backend->backgroundColor, backend->backgroundImage);
	}

	public static void RunSystem(PSBackend* backend)
	{
		RestartEffect(backend->effect);
		backend->lastFrame = Stopwatch.GetTimestamp();
	}

	public static void SetPaused(PSBackend* backend, bool paused)
	{
		backend->paused = paused;
	}

	public static void SetSimulateFlight(PSBackend* backend, bool simulateFlight)
	{
		backend->simulateFlight = simulateFlight;
		if (!simulateFlight)
		{
			backend->flightAngle = 0f;
			SetEffectPosition(backend->effect, 0f, 0f, 0f);
		}
	}

	public static void RotateCameraVertical(PSBackend* backend, int pixels)
	{
		backend->cameraPitch += pixels * CameraRotateSpeed;
	}

	public static void RotateCameraHorizontal(PSBackend* backend, int pixels)
	{
		backend->cameraYaw += pixels * CameraRotateSpeed;
	}

	public static void MoveCameraVertical(PSBackend* backend, int pixels)
	{
		backend->cameraTargetY += pixels * CameraMoveSpeed;
	}

	public static void MoveCameraHorizontal(PSBackend* backend, int pixels)
	{
		backend->cameraTargetX -= pixels * CameraMoveSpeed;
	}

	public static void ZoomCamera(PSBackend* backend, int delta)
	{
		backend->cameraDistance = Math.Max(CameraMinDistance, backend->cameraDistance - delta * CameraZoomSpeed);
	}

	public static void ResetCamera(PSBackend* backend)
	{
		backend->cameraYaw = 0f;
		backend->cameraPitch = CameraStartPitch;
		backend->cameraDistance = CameraStartDistance;
		backend->cameraTargetX = 0f;
		backend->cameraTargetY = 0f;
	}

	public static void ResizeViewport(PSBackend* backend, int width, int height)
	{
		backend->viewportWidth = width;
		backend->viewportHeight = height;
	}

	public static void InsertEntity(PSBackend* backend, string model)
	{
		SetText(ref backend->entity, model);
	}

	public static void RemoveEntity(PSBackend* backend)
	{
		SetText(ref backend->entity, null);
	}

	public static void SetBackgroundColor(PSBackend* backend, Color color)
	{
		backend->backgroundColor = color.ToArgb();
	}

	public static void SetBackgroundImage(PSBackend* backend, string path)
	{
		SetText(ref backend->backgroundImage, path);
	}

	public static void SetDropDecal(PSBackend* backend, string path)
	{
		SetEffectDropDecal(backend->effect, path);
	}

	public static void ClearDropDecal(PSBackend* backend)
	{
		SetEffectDropDecal(backend->effect, null);
	}

	private static void SetText(ref sbyte* text, string value)
	{
		Marshal.FreeHGlobal((IntPtr)text);
		text = value == null ? null : (sbyte*)Marshal.StringToHGlobalAnsi(value);
	}
}
