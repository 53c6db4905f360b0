/*
 * Reads an adornment element and its offset rectangle from a source, then hands the element to a
 * host to draw, either with an empty rectangle or placed relative to a caller's rectangle.
 */
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	internal sealed class AdornmentElementDrawer
	{
		internal Rectangle bounds;
		internal AdornmentElement element;

		public AdornmentElementDrawer(AdornmentSource source)
		{
			this.element = (AdornmentElement)source.ReadElement();
			bounds = AdornmentPainter.ReadRectangle(source);
		}

		public void Draw(IAdornmentHost host)
		{
			Rectangle rc = new Rectangle(0,0,0,0);
			host.DrawElement(null, this.element, ref rc);
		}

		public void DrawWithOffset(IAdornmentHost host, IGraphicsEx gx, ref Rectangle rect)
		{
			Rectangle r = rect;

			r.X += bounds.X;
			r.Y += bounds.Y;
			// A non-negative width replaces the incoming width, while a negative one shrinks it: a
			// rect width of 100 with a bounds width of -10 gives 90. Height works the same way.
			if (bounds.Width >= 0)
			{
				r.Width = bounds.Width;
			}
			else
			{
				r.Width += bounds.Width;
			}
			if (bounds.Height >= 0)
			{
				r.Height = bounds.Height;
			}
			else
			{
				r.Height += bounds.Height;
			}
			host.DrawElement(gx, this.element, ref r);
		}
	}
}
