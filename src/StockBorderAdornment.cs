/*
 * Paints a border from a resource strip and its mask, each held in a BorderImageAtlas built by
 * ReadExtra. The constructor chooses by flags. Rounded styles first merge a static stock set's
 * slices into both atlases, and with ExtractBitmaps each slot from FirstTile below SlotCount gets
 * its own unstretched bitmap. Otherwise only edges with a nonzero margin get stretched tile
 * bitmaps. GetLayout hands this painter to a FrameImagePainter.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	internal sealed class StockBorderAdornment : AdornmentPainter, IDisposable
	{
		private const int SlotCount = 26;

		internal BorderImageAtlas BorderImages, MaskImages;

		private static BorderImageSet roundImages;
		private static BorderImageSet squareImages;

		public StockBorderAdornment(AdornmentSource owner, AdornmentSource parent, AdornmentSource source, string resourceName, string section, Bitmap bitmap)
		{
			LoadFromResource (source, resourceName, section);

			if ((Flags & PainterFlags.InternalRectObj) != 0)
			{
				Flags |= PainterFlags.ExtractBitmaps | PainterFlags.MaskScale;
			}
			else if ((Flags & (PainterFlags.RoundedRectStock | PainterFlags.RoundedRectCustom)) != 0)
			{
				// The stock sets are static and are reloaded on each such construction, and they
				// keep their previous values when the Stock.txt resource is absent.
				Init();
				Flags |= PainterFlags.ExtractBitmaps | PainterFlags.MaskScale;

				// RoundedRectStock picks the round set, and RoundedRectCustom alone picks the
				// square one.
				BorderImageSet set = (Flags & PainterFlags.RoundedRectStock) == 0 ? squareImages : roundImages;

				BorderImages.ApplyMaskSet(set, false);
				MaskImages.ApplyMaskSet(set, true);
			}

			if ((Flags & PainterFlags.ExtractBitmaps) != 0)
			{
				for (BorderSlot i = BorderSlot.FirstTile; (int) i < SlotCount; i++)
				{
					BorderImages.TrySetSlot(i, false);
					MaskImages.TrySetSlot(i, false);
				}
				return;
			}

			if (MarginBounds.Left != 0) this.SetBitmap(BorderSlot.BorderL);
			if (MarginBounds.Right != 0) this.SetBitmap(BorderSlot.BorderR);
			if (MarginBounds.Top != 0) this.SetBitmap(BorderSlot.BorderT);
			if (MarginBounds.Bottom != 0) this.SetBitmap(BorderSlot.BorderB);
		}

		private void SetBitmap (BorderSlot slot)
		{
			BorderImages.TrySetSlot(slot, true);

			// The border is always stretched, and the mask only when MaskScale is set.
			if ((Flags & PainterFlags.MaskScale) != 0)
				MaskImages.TrySetSlot(slot, true);
		}

		protected override void ReadExtra (AdornmentSource source)
		{
			Bitmap strip = (Bitmap) source.GetImage ("ImgBorder.bmp"),
						mask = (Bitmap) source.GetImage ("ImgMask.bmp");

			mask.MakeTransparent (Color.Black);

			BorderImages = BorderImageAtlas.CreateAtlas (source, strip);
			// A missing slice table gives an empty atlas, and a mask without its own table reuses
			// a copy of the border's rectangles.
			if (BorderImages == null)
				BorderImages = new BorderImageAtlas ();

			MaskImages = BorderImageAtlas.CreateAtlas (source, mask);
			if (MaskImages == null)
				MaskImages = new BorderImageAtlas (BorderImages, mask);
		}

		static void Init()
		{
			AdornmentSource res = new EmbeddedResources ("Res.", "Stock");
			if (res.HasResource ("Stock.txt"))
			{
				roundImages = new BorderImageSet (res, "Round");
				squareImages = new BorderImageSet (res, "Square");
				res.Close();
			}

			res.Dispose();
		}

		public override void Dispose()
		{
			BorderImages.Dispose();
			MaskImages.Dispose();
		}

		void IDisposable.Dispose()
		{
			Dispose();
		}

		public override BorderPainterBase GetLayout()
		{
			FrameImagePainter result = new FrameImagePainter (this);
			// The color is copied only when set, so an empty BorderColor is not passed on.
			if (!BorderColor.IsEmpty)
				result.BorderColor = BorderColor;
			return result;
		}
	}
}
