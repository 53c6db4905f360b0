/*
 * Builds one drawing callback per adornment (each SimpleBorderType except Color, each
 * GradientType, four image modes and three image borders), then runs them in fixed cells, six to a
 * row, on a white bitmap and saves it as PNG.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using DravoTec.WinForms.Adornments;

// Plays a chart's part: draws the library's adornments side by side into the PNG named by the
// first argument.
static class Program
{
	const int Cell = 120, Pad = 10, Columns = 6;

	static int Main(string[] args)
	{
		if (args.Length != 1)
		{
			Console.Error.WriteLine("usage: Example <out.png>");
			return 2;
		}
		var cells = new List<Action<Graphics, Rectangle>>();
		// Each foreach iteration gets a fresh type variable, so each lambda keeps its own border
		// type.
		foreach (SimpleBorderType type in Enum.GetValues(typeof(SimpleBorderType)))
			if (type != SimpleBorderType.Color)
				cells.Add((g, r) => new SimpleBorder(type, Color.SteelBlue).Draw(g, r, Color.Gray));

		foreach (GradientType type in Enum.GetValues(typeof(GradientType)))
		{
			GradientBackground gradient = new GradientBackground(type);
			gradient.ColorFrom = Color.Navy;
			gradient.ColorTo = Color.LightSkyBlue;
			gradient.EffectArea = 100;
			cells.Add((g, r) => gradient.Draw(g, r, Color.White));
		}
		// A small image of its own: a disc on a checkerboard.
		Bitmap picture = new Bitmap(40, 40);
		using (Graphics g = Graphics.FromImage(picture))
		{
			g.Clear(Color.Wheat);
			// n=0 fills (0,0) and n=3 fills (20,20); n=1 and n=2 get width 0, leaving two diagonal
			// squares.
			for (int n = 0; n < 4; n++)
				g.FillRectangle(Brushes.Peru, n % 2 * 20, n / 2 * 20, n % 3 == 0 ? 20 : 0, 20);
			g.FillEllipse(Brushes.DarkRed, 8, 8, 24, 24);
		}
		foreach (ImageMode mode in new[] { ImageMode.Stretch, ImageMode.Tile, ImageMode.Center, ImageMode.Watermark })
		{
			ImageBackground image = new ImageBackground(picture);
			image.Mode = mode;
			cells.Add((g, r) => image.Draw(g, r, Color.Honeydew));
		}

		foreach (ImageBorderType type in new[] { ImageBorderType.RoundedShadow, ImageBorderType.Arch, ImageBorderType.SolidFrame })
			cells.Add((g, r) => new ImageBorder(type, Color.SeaGreen).Draw(g, r, Color.Goldenrod));

		// Ceiling division: the 23 cells give (23+5)/6 = 4 rows, so the bitmap is 790 by 530.
		int rows = (cells.Count + Columns - 1) / Columns;
		using (Bitmap bmp = new Bitmap(Columns * (Cell + Pad) + Pad, rows * (Cell + Pad) + Pad))
		using (Graphics g = Graphics.FromImage(bmp))
		{
			g.Clear(Color.White);
			// Cell n lands at column n % 6 and row n / 6, so n=7 starts at (140, 140).
			for (int n = 0; n < cells.Count; n++)
				cells[n](g, new Rectangle(Pad + n % Columns * (Cell + Pad), Pad + n / Columns * (Cell + Pad), Cell, Cell));
			bmp.Save(args[0], ImageFormat.Png);
		}
		Console.WriteLine("wrote {0} adornments to {1}", cells.Count, args[0]);
		return 0;
	}
}
