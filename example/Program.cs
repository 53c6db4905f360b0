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
		foreach (SimpleBorderType type in Enum.GetValues(typeof(SimpleBorderType)))
			if (type != SimpleBorderType.Color)
				cells.Add((g, r) => new SimpleBorder(type, Color.SteelBlue).Draw(g, r, Color.Gray));

		int rows = (cells.Count + Columns - 1) / Columns;
		using (Bitmap bmp = new Bitmap(Columns * (Cell + Pad) + Pad, rows * (Cell + Pad) + Pad))
		using (Graphics g = Graphics.FromImage(bmp))
		{
			g.Clear(Color.White);
			for (int n = 0; n < cells.Count; n++)
				cells[n](g, new Rectangle(Pad + n % Columns * (Cell + Pad), Pad + n / Columns * (Cell + Pad), Cell, Cell));
			bmp.Save(args[0], ImageFormat.Png);
		}
		Console.WriteLine("wrote {0} adornments to {1}", cells.Count, args[0]);
		return 0;
	}
}
