/*
 * TestHost stands in for the chart: it serves ambient colours from its Colors dictionary and
 * records what adornments ask of it, counting dirty notifications, element registrations and drawn
 * rectangles. Pixels builds filled bitmaps, reads pixels as ARGB, and paints an adornment by
 * wrapping a Graphics in GraphicsEx and calling IAdornment.Draw.
 */
using System.Collections.Generic;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace Adornments.Tests
{
	/// <summary>
	/// Plays the chart: the host, its ambient colours, and a record of what the adornments ask of it.
	/// </summary>
	class TestHost : IAdornmentHost, IFrameAmbient, IAmbientDisplay
	{
		public Dictionary<ElementColor, Color> Colors = new Dictionary<ElementColor, Color>();
		public List<Rectangle> Drawn = new List<Rectangle>();
		public int Dirty, ElementInfoCalls, Registered;
		public bool LastLayout;
		public ElementColor LastElementColor;

		/// <summary>
		/// Returns itself, so frame colours come from the same Colors dictionary.
		/// </summary>
		public IFrameAmbient FrameAmbient { get { return this; } }
		public void OnAdornmentDirty(bool layout, bool frame) { Dirty++; LastLayout = layout; }
		public void SetElementInfo(AdornmentElement element, ElementColor color) { ElementInfoCalls++; LastElementColor = color; }

		public void DrawElement(IGraphicsEx gx, AdornmentElement element, ref Rectangle r)
		{
			// A null gx is counted as a registration pass; only calls with a graphics object add
			// to Drawn.
			if (gx != null)
				Drawn.Add(r);
			else
				Registered++;
		}

		public Color GetElementColor(ElementColor element)
		{
			Color c;
			// Unset elements fall back to black, so a test that never sets Back reads Color.Black.
			return Colors.TryGetValue(element, out c) ? c : Color.Black;
		}
	}

	static class Pixels
	{
		public static Bitmap Canvas(int width, int height, Color fill)
		{
			Bitmap bmp = new Bitmap(width, height);
			using (Graphics g = Graphics.FromImage(bmp))
				g.Clear(fill);
			return bmp;
		}

		public static Color Gray(int v) { return Color.FromArgb(v, v, v); }

		public static int At(Bitmap bmp, int x, int y) { return bmp.GetPixel(x, y).ToArgb(); }

		/// <summary>
		/// Draws an item through IAdornment as the chart does; returns the rectangle it leaves.
		/// </summary>
		public static Rectangle Paint(IAdornment adornment, AdornmentItem item, Bitmap bmp, Rectangle r, ref AdornmentInfo info, IAdornment back = null, PaintBarFlags paintBar = 0)
		{
			using (Graphics g = Graphics.FromImage(bmp))
			{
				PaintInfo pi = new PaintInfo();
				pi.gx = new GraphicsEx(g);
				pi.adornmentBack = back;
				pi.paintBar = paintBar;
				pi.adornmentInfo = info;
				// The returned rectangle is whatever Draw leaves in r.
				adornment.Draw(item, pi.gx, ref r, ref info, ref pi);
			}
			return r;
		}
	}
}
