/*
 * Pairs a rectangle with the bitmap it is read from.
 */
using System.Drawing;

namespace DravoTec.WinForms.Adornments
{
	internal struct ImageSlice
	{
		internal Rectangle	Bounds;
		internal Bitmap		Image;

		public ImageSlice (Rectangle bounds, Bitmap image)
		{
			Bounds = bounds;
			Image  = image ;
		}
	}
}
