/*
 * Loads a named stock border set: its border bitmap, its mask bitmap with black made transparent,
 * and a slice table read from the same source.
 */
using System.Drawing;

namespace DravoTec.WinForms.Adornments
{
	internal sealed class BorderImageSet
	{
		internal Bitmap BorderBitmap, MaskBitmap;
		internal Rectangle[] Slices;

		public BorderImageSet(AdornmentSource source, string name)
		{
			BorderBitmap = (Bitmap) source.GetImage (string.Format ("ImgBorder{0}.bmp", name));
			MaskBitmap = (Bitmap) source.GetImage (string.Format("ImgMask{0}.bmp", name));
			MaskBitmap.MakeTransparent(Color.Black);
			Slices = BorderImageAtlas.LoadSlices (source);
		}
	}
}
