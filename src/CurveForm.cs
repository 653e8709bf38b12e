/*
 * Draws the given curves on a value-over-time graph and edits their points with the mouse through
 * Native's curve calls. Callers add curves and set options, then call FinalizeLoad, which fits the
 * scale and turns on painting and mouse input. X and Y map time and value to pixels, and TimeAt
 * and ValueAt map back, all from GraphBounds, the first curve's length and maxValue. A left press
 * grabs a point or adds one to the vertically nearest curve, moving drags it, and release refits
 * the scale. With colour picking, a strip under the graph shows the red, green and blue curves'
 * colour, and clicking it opens a dialog that writes all three.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PSEditor
{
	/// <summary>
	/// A window that draws one or more curves of an emitter over time and lets the user edit their
	/// points with the mouse. Every change goes straight into the emitter's curve.
	/// </summary>
	public class CurveForm : Form
	{
		// The next window in EditorForm's chain of open curve windows.
		public CurveForm next;

		/// <summary>
		/// Pixels: the left margin holds the value labels, LabelHeight the time labels, and
		/// StripHeight is kept below them only while colour picking.
		/// </summary>
		private const int LeftMargin = 50;

		private const int TopMargin = 10;

		private const int RightMargin = 15;

		private const int LabelHeight = 20;

		private const int StripHeight = 40;

		private const int PointSize = 7;

		// Each entry is a GAME.Curve*.
		private readonly List<IntPtr> curves = new List<IntPtr>();

		/// <summary>
		/// Set by SetNegativeGraph: the scale then runs from -maxValue to maxValue and ValueAt
		/// stops clamping at zero.
		/// </summary>
		private bool negativeGraph;

		private bool colorPicking;

		private bool hasAlpha = true;

		private bool loaded;

		// The top of the value scale. A negative graph runs as far below zero.
		private float maxValue;

		/// <summary>
		/// The curve being dragged, IntPtr.Zero when no drag is on; set by a left press, cleared on
		/// release.
		/// </summary>
		private IntPtr dragCurve;

		/// <summary>
		/// Index of the dragged point for the whole drag; OnMouseMove keeps an inner point between
		/// its neighbours' times.
		/// </summary>
		private int dragPoint;

		public CurveForm()
		{
			ClientSize = new Size(520, 320);
			BackColor = Color.White;
			DoubleBuffered = true;
			ResizeRedraw = true;
		}

		public unsafe void AddCurveData(GAME.Curve* curve)
		{
			curves.Add((IntPtr)curve);
		}

		public unsafe bool ShowsCurve(GAME.Curve* curve)
		{
			return curves.Contains((IntPtr)curve);
		}

		public void SetNegativeGraph()
		{
			negativeGraph = true;
		}

		public void ActivateColorPicking()
		{
			colorPicking = true;
		}

		public void SetHasAlpha(bool alpha)
		{
			hasAlpha = alpha;
		}

		public void FinalizeLoad()
		{
			// Call after every AddCurveData: FitScale reads the curves now, and Length reads
			// curves[0], so at least one curve must have been added.
			loaded = true;
			FitScale();
			Invalidate();
		}

		private unsafe float Length
		{
			get { return Native.GetCurveLength((GAME.Curve*)curves[0]); }
		}

		private float MinValue
		{
			get { return negativeGraph ? -maxValue : 0f; }
		}

		private Rectangle GraphBounds
		{
			// With the starting 520 by 320 client size this is 455 by 290 at (50, 10), or 455 by
			// 250 when colour picking.
			get { return new Rectangle(LeftMargin, TopMargin, ClientSize.Width - LeftMargin - RightMargin, ClientSize.Height - TopMargin - LabelHeight - (colorPicking ? StripHeight : 0)); }
		}

		private Rectangle StripBounds
		{
			get { return new Rectangle(LeftMargin, GraphBounds.Bottom + LabelHeight, GraphBounds.Width, StripHeight - 5); }
		}

		// Fits the scale to the points, with room above to drag higher.
		private unsafe void FitScale()
		{
			var peak = 0f;
			foreach (GAME.Curve* curve in curves)
			{
				for (var index = 0; index < Native.GetCurvePointCount(curve); index++)
				{
					peak = Math.Max(peak, Math.Abs(Native.GetCurvePoint(curve, index).Y));
				}
			}
			// Half again the peak leaves room to drag above: a peak of 2 gives 3; with no points
			// or all at zero the scale is 1, so Y and ValueAt never divide by a zero range.
			maxValue = peak > 0f ? peak * 1.5f : 1f;
		}

		private float X(float time)
		{
			// Linear over the first curve's length, which all curves share: with Length 10 and
			// width 455, time 5 lands at 50 + 227.5 = 277.5.
			return GraphBounds.Left + time / Length * GraphBounds.Width;
		}

		private float Y(float value)
		{
			// Screen y grows downward, so the value is measured up from the bottom: with a scale
			// of 0 to 3, height 290 and bottom 300, value 1.5 lands at y 155.
			return GraphBounds.Bottom - (value - MinValue) / (maxValue - MinValue) * GraphBounds.Height;
		}

		private float TimeAt(int x)
		{
			return Math.Max(0f, Math.Min(Length, (float)(x - GraphBounds.Left) / GraphBounds.Width * Length));
		}

		private float ValueAt(int y)
		{
			// Inverse of Y; nothing caps it above maxValue, so a drag above the top gives a larger
			// value, which FitScale takes in on release.
			var value = MinValue + (float)(GraphBounds.Bottom - y) / GraphBounds.Height * (maxValue - MinValue);
			return negativeGraph ? value : Math.Max(0f, value);
		}

		// The point under the mouse, if any: its curve and its index.
		private unsafe bool FindPoint(Point location, out IntPtr curve, out int index)
		{
			// Curves are searched in the order added and points by index, so where hit boxes
			// overlap the first match wins; the box reaches PointSize pixels each way.
			foreach (GAME.Curve* candidate in curves)
			{
				for (index = 0; index < Native.GetCurvePointCount(candidate); index++)
				{
					var point = Native.GetCurvePoint(candidate, index);
					if (Math.Abs(X(point.X) - location.X) <= PointSize && Math.Abs(Y(point.Y) - location.Y) <= PointSize)
					{
						curve = (IntPtr)candidate;
						return true;
					}
				}
			}
			curve = IntPtr.Zero;
			index = -1;
			return false;
		}

		private unsafe IntPtr NearestCurve(Point location)
		{
			var time = TimeAt(location.X);
			var nearest = curves[0];
			foreach (GAME.Curve* curve in curves)
			{
				if (Math.Abs(Y(Native.GetCurveValue(curve, time)) - location.Y) < Math.Abs(Y(Native.GetCurveValue((GAME.Curve*)nearest, time)) - location.Y))
				{
					nearest = (IntPtr)curve;
				}
			}
			return nearest;
		}

		/// <summary>
		/// First curve of that colour, or null; ChannelAt and SetChannelAt hand the result straight
		/// to Native, so colour picking needs red, green and blue curves among the curves.
		/// </summary>
		private unsafe GAME.Curve* FindChannel(GAME.PSColor color)
		{
			foreach (GAME.Curve* curve in curves)
			{
				if (Native.GetCurveColor(curve) == color)
				{
					return curve;
				}
			}
			return null;
		}

		private unsafe int ChannelAt(GAME.PSColor color, float time)
		{
			var value = Native.GetCurveValue(FindChannel(color), time);
			// Curve values 0 to 1 become 0 to 255, clamped and truncated: 0.5 gives 127 and 1.2
			// gives 255.
			return (int)Math.Max(0f, Math.Min(255f, value * 255f));
		}

		// Sets the red, green and blue curves to the colour at this time: a point there takes the
		// value, else a point is added.
		private unsafe void SetColorAt(float time, Color color)
		{
			SetChannelAt(GAME.PSColor.PSCOLOR_RED, time, color.R);
			SetChannelAt(GAME.PSColor.PSCOLOR_GREEN, time, color.G);
			SetChannelAt(GAME.PSColor.PSCOLOR_BLUE, time, color.B);
			Invalidate();
		}

		private unsafe void SetChannelAt(GAME.PSColor color, float time, byte value)
		{
			var curve = FindChannel(color);
			for (var index = 0; index < Native.GetCurvePointCount(curve); index++)
			{
				var point = Native.GetCurvePoint(curve, index);
				// A point matches when it is within one pixel of the time on screen, so how close
				// counts depends on the graph's width.
				if (Math.Abs(X(point.X) - X(time)) < 1f)
				{
					Native.SetCurvePoint(curve, index, point.X, value / 255f);
					return;
				}
			}
			Native.AddCurvePoint(curve, time, value / 255f);
		}

		protected override unsafe void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (!loaded)
			{
				return;
			}
			if (colorPicking && StripBounds.Contains(e.Location))
			{
				var time = TimeAt(e.X);
				using (var dialog = new ColorDialog())
				{
					dialog.Color = Color.FromArgb(ChannelAt(GAME.PSColor.PSCOLOR_RED, time), ChannelAt(GAME.PSColor.PSCOLOR_GREEN, time), ChannelAt(GAME.PSColor.PSCOLOR_BLUE, time));
					if (dialog.ShowDialog() == DialogResult.OK)
					{
						SetColorAt(time, dialog.Color);
					}
				}
				return;
			}
			IntPtr curve;
			int index;
			var onPoint = FindPoint(e.Location, out curve, out index);
			if (e.Button == MouseButtons.Right)
			{
				// The first and last points are never removed.
				if (onPoint && index > 0 && index < Native.GetCurvePointCount((GAME.Curve*)curve) - 1)
				{
					Native.RemoveCurvePoint((GAME.Curve*)curve, index);
					Invalidate();
				}
				return;
			}
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			if (!onPoint)
			{
				if (!GraphBounds.Contains(e.Location))
				{
					return;
				}
				curve = NearestCurve(e.Location);
				// The new point's index becomes the drag point, so a press that adds a point can
				// drag it at once.
				index = Native.AddCurvePoint((GAME.Curve*)curve, TimeAt(e.X), ValueAt(e.Y));
			}
			dragCurve = curve;
			dragPoint = index;
			Invalidate();
		}

		protected override unsafe void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (dragCurve == IntPtr.Zero)
			{
				return;
			}
			var curve = (GAME.Curve*)dragCurve;
			var last = Native.GetCurvePointCount(curve) - 1;
			// The first and last points keep their times; the others stay between their neighbours.
			var time = Native.GetCurvePoint(curve, dragPoint).X;
			if (dragPoint > 0 && dragPoint < last)
			{
				// Neighbours at times 2 and 5 with the mouse at 7 give 5; a point may reach a
				// neighbour's time but not pass it.
				time = Math.Max(Native.GetCurvePoint(curve, dragPoint - 1).X, Math.Min(Native.GetCurvePoint(curve, dragPoint + 1).X, TimeAt(e.X)));
			}
			Native.SetCurvePoint(curve, dragPoint, time, ValueAt(e.Y));
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (dragCurve != IntPtr.Zero)
			{
				dragCurve = IntPtr.Zero;
				// The scale is refit only on release, so it does not shift under the mouse
				// mid-drag.
				FitScale();
				Invalidate();
			}
		}

		protected override unsafe void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The window is shown before its curves are added.
			if (!loaded)
			{
				return;
			}
			var graphics = e.Graphics;
			var bounds = GraphBounds;
			graphics.DrawRectangle(Pens.Gray, bounds);
			graphics.DrawLine(Pens.LightGray, bounds.Left, Y(0f), bounds.Right, Y(0f));
			graphics.DrawString(maxValue.ToString("0.##"), Font, Brushes.Black, 2f, bounds.Top);
			graphics.DrawString(MinValue.ToString("0.##"), Font, Brushes.Black, 2f, bounds.Bottom - Font.Height);
			for (var step = 0; step <= 4; step++)
			{
				var time = Length * step / 4f;
				graphics.DrawString(time.ToString("0.##") + "s", Font, Brushes.Black, X(time) - 12f, bounds.Bottom + 3);
			}
			foreach (GAME.Curve* curve in curves)
			{
				var points = new PointF[Native.GetCurvePointCount(curve)];
				for (var index = 0; index < points.Length; index++)
				{
					var point = Native.GetCurvePoint(curve, index);
					points[index] = new PointF(X(point.X), Y(point.Y));
				}
				using (var brush = EditorForm.GetBrush(Native.GetCurveColor(curve)))
				using (var pen = new Pen(brush, 2f))
				{
					// Graphics.DrawLines throws with fewer than two points, so a single point is
					// drawn only as its square.
					if (points.Length > 1)
					{
						graphics.DrawLines(pen, points);
					}
					foreach (var point in points)
					{
						graphics.FillRectangle(brush, point.X - PointSize / 2, point.Y - PointSize / 2, PointSize, PointSize);
					}
				}
			}
			if (colorPicking)
			{
				PaintColorStrip(graphics);
			}
		}

		// The colour that the red, green and blue curves give at each time, with the alpha curve's
		// value under it where the window has one.
		private unsafe void PaintColorStrip(Graphics graphics)
		{
			var strip = StripBounds;
			// Without hasAlpha or a gray curve the colour fills the whole strip.
			var alpha = hasAlpha ? FindChannel(GAME.PSColor.PSCOLOR_GRAY) : null;
			var colorHeight = alpha != null ? strip.Height / 2 : strip.Height;
			for (var x = strip.Left; x < strip.Right; x += 2)
			{
				var time = TimeAt(x);
				using (var brush = new SolidBrush(Color.FromArgb(ChannelAt(GAME.PSColor.PSCOLOR_RED, time), ChannelAt(GAME.PSColor.PSCOLOR_GREEN, time), ChannelAt(GAME.PSColor.PSCOLOR_BLUE, time))))
				{
					graphics.FillRectangle(brush, x, strip.Top, 2, colorHeight);
				}
				if (alpha != null)
				{
					var level = ChannelAt(GAME.PSColor.PSCOLOR_GRAY, time);
					using (var brush = new SolidBrush(Color.FromArgb(level, level, level)))
					{
						graphics.FillRectangle(brush, x, strip.Top + colorHeight, 2, strip.Height - colorHeight);
					}
				}
			}
			graphics.DrawRectangle(Pens.Gray, strip);
		}
	}
}
