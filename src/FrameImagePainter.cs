/*
 * Paints border pieces from two image atlases that are looked up by the same BorderSlot value. For
 * each slot it draws the mask slice through the shadow attributes, then the colour slice on top
 * when the colour atlas has an image. Edges are either stretched or tiled depending on the corner
 * length. Paint draws the four outer corners from the mask atlas only, using colour attributes
 * built from the external colour. MeasureSlot and TryGetContentRect work out slot sizes and the
 * inner content area from the slice bounds.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	/// <summary>
	/// Paints a frame from two image atlases: colorImages holds the colour strips and maskImages
	/// holds the shaded mask drawn beneath them.
	/// </summary>
	internal sealed class FrameImagePainter : BorderPainterBase
	{
		private StockBorderAdornment border;
		internal BorderImageAtlas colorImages;
		internal BorderImageAtlas maskImages;
		internal PainterFlags flags;

		/// <summary>
		/// The atlases and flags are read once here, and the border type is set only when the
		/// InternalRectObj flag is present.
		/// </summary>
		public FrameImagePainter(StockBorderAdornment border) : base(border)
		{
			this.border = border;
			this.colorImages = border.BorderImages;
			this.maskImages = border.MaskImages;
			this.flags = border.Flags;

			if ((this.flags & PainterFlags.InternalRectObj) != 0) this.SetBorderType(border.BorderStyle);
		}

		/// <summary>
		/// Stretches each whole slice over rect. The mask is drawn for every slot, and the colour
		/// slice is skipped when its atlas holds no image for the slot.
		/// </summary>
		public override void Draw(IGraphicsEx gx, BorderSlot slot, ref Rectangle rect)
		{
			ImageSlice colorData = colorImages[slot];
			ImageSlice transData = maskImages[slot];
			gx.DrawImage(transData.Image, rect, transData.Bounds.X, transData.Bounds.Y,
				transData.Bounds.Width, transData.Bounds.Height, GraphicsUnit.Pixel, ShadowAttributes);
			if (colorData.Image != null)
			{
				gx.DrawImage(colorData.Image, rect, colorData.Bounds.X, colorData.Bounds.Y,
					colorData.Bounds.Width, colorData.Bounds.Height, GraphicsUnit.Pixel, null);
			}
		}

		/// <summary>
		/// With a cornerLength of 0 the edge is stretched, trimming one source pixel from each end
		/// along its length. Otherwise the colour slice is tiled, and the mask is tiled too only
		/// when MaskScale is set. Without that flag the mask is still stretched once.
		/// </summary>
		public override void Draw(IGraphicsEx gx, BorderSlot slot, ref Rectangle rect, int cornerLength, bool horizontal)
		{
			ImageSlice colorData = colorImages[slot];
			ImageSlice transData = maskImages[slot];

			Rectangle clrRect = colorData.Bounds;
			Rectangle transRect = transData.Bounds;
			int transX = transRect.X;
			int transY = transRect.Y;
			int transW = transRect.Width;
			int transH = transRect.Height;
			int clrX = clrRect.X;
			int clrY = clrRect.Y;
			int clrW = clrRect.Width;
			int clrH = clrRect.Height;
			bool tileMask = false;

			// Setting tileMask postpones the mask drawing to the tiling loops below, where it uses
			// the mask slice's own size.
			if ((this.flags & PainterFlags.MaskScale) != 0 && cornerLength != 0)
			{
				tileMask = true;
			}
			else if (horizontal)
			{
				// The source skips the first and last columns, so a slice 10 pixels wide samples
				// columns 1 to 8 across the whole rect.
				gx.DrawImage(transData.Image, rect, transX + 1, transY, transW - 2, transH,
					GraphicsUnit.Pixel, ShadowAttributes);
			}
			else
			{
				gx.DrawImage(transData.Image, rect, transX, transY + 1, transW, transH - 2,
					GraphicsUnit.Pixel, ShadowAttributes);
			}

			// A zero corner length means stretching only, so no tiling happens.
			if (cornerLength == 0)
			{
				if (colorData.Image == null) return;
				if (horizontal)
				{
					gx.DrawImage(colorData.Image, rect, clrX + 1, clrY, clrW - 2, clrH, GraphicsUnit.Pixel, null);
				}
				else
				{
					gx.DrawImage(colorData.Image, rect, clrX, clrY + 1, clrW, clrH - 2, GraphicsUnit.Pixel, null);
				}
				return;
			}

			int x = rect.Left;
			int y = rect.Top;
			int limit;
			// Tiled mask pieces take the mask slice's size; the colour pieces the colour slice's.
			Rectangle tmpRect = new Rectangle(new Point(x, y), tileMask ? transRect.Size : clrRect.Size);

			if (horizontal)
			{
				if (tileMask)
				{
					// Whole tiles are drawn while one still fits. For Left 0, Right 25 and transW
					// 10, tiles land at 0 and 10, leaving a 5-pixel remainder that is cropped from
					// the slice's left part rather than scaled.
					limit = rect.Right - transW;
					while (x <= limit)
					{
						gx.DrawImage(transData.Image, tmpRect, transX, transY, transW, transH,
							GraphicsUnit.Pixel, ShadowAttributes);
						tmpRect.X += transW;
						x += transW;
					}
					if (x < rect.Right)
					{
						tmpRect.Width = rect.Right - x;
						gx.DrawImage(transData.Image, tmpRect, transX, transY, tmpRect.Width, transH,
							GraphicsUnit.Pixel, ShadowAttributes);
					}
					// Going back to the start edge lets the colour tiles cover the same span at
					// the colour slice's size.
					x = rect.Left;
					tmpRect = new Rectangle(x, y, clrRect.Width, clrRect.Height);
				}

				// Returning here still leaves any tiled mask drawn for slots that have no colour
				// image.
				if (colorData.Image == null) return;

				limit = rect.Right - clrW;
				while (x <= limit)
				{
					gx.DrawImage(colorData.Image, tmpRect, clrX, clrY, clrW, clrH, GraphicsUnit.Pixel, null);
					tmpRect.X += clrW;
					x += clrW;
				}
				if (x < rect.Right)
				{
					tmpRect.Width = rect.Right - x;
					gx.DrawImage(colorData.Image, tmpRect, clrX, clrY, tmpRect.Width, clrH, GraphicsUnit.Pixel, null);
				}
			}
			else
			{
				if (tileMask)
				{
					// This is the vertical counterpart, which steps by the mask height and crops
					// the last piece's height.
					limit = rect.Bottom - transH;
					while (y <= limit)
					{
						gx.DrawImage(transData.Image, tmpRect, transX, transY, transW, transH,
							GraphicsUnit.Pixel, ShadowAttributes);
						tmpRect.Y += transH;
						y += transH;
					}
					if (y < rect.Bottom)
					{
						tmpRect.Height = rect.Bottom - y;
						gx.DrawImage(transData.Image, tmpRect, transX, transY, transW, tmpRect.Height,
							GraphicsUnit.Pixel, ShadowAttributes);
					}
					y = rect.Top;
					tmpRect = new Rectangle(x, y, clrRect.Width, clrRect.Height);
				}

				if (colorData.Image == null) return;

				limit = rect.Bottom - clrH;
				while (y <= limit)
				{
					gx.DrawImage(colorData.Image, tmpRect, clrX, clrY, clrW, clrH, GraphicsUnit.Pixel, null);
					tmpRect.Y += clrH;
					y += clrH;
				}
				if (y < rect.Bottom)
				{
					tmpRect.Height = rect.Bottom - y;
					gx.DrawImage(colorData.Image, tmpRect, clrX, clrY, clrW, tmpRect.Height, GraphicsUnit.Pixel, null);
				}
			}
		}

		/// <summary>
		/// The location is the outer corner point. Right and bottom slots step back by the slice
		/// size so the image stays inside rect: a right edge of 200 with a width of 8 gives an X of
		/// 192.
		/// </summary>
		private void DrawCorner(IGraphicsEx gx, BorderSlot slot, Point location, ImageAttributes att)
		{
			ImageSlice maskData = maskImages[slot];
			Rectangle maskRect = maskData.Bounds;

			if ((slot & BorderSlot.Right) != 0) location.X -= maskRect.Width;
			if ((slot & BorderSlot.Bottom) != 0) location.Y -= maskRect.Height;

			Rectangle dest = new Rectangle(location, maskRect.Size);
			gx.DrawImage(maskData.Image, dest,
				maskRect.X, maskRect.Y, maskRect.Width, maskRect.Height,
				GraphicsUnit.Pixel, att);
		}

		public override void Paint(ref PaintInfo pi, ref Rectangle rect)
		{
			// The attributes are created on each call and disposed once all four corners are
			// drawn.
			ImageAttributes att = CreateColorAttributes(pi.adornmentInfo.clrExternal);
			IGraphicsEx g = pi.gx;

			DrawCorner(g, BorderSlot.OuterTopLeft, new Point(rect.Left, rect.Top), att);
			DrawCorner(g, BorderSlot.OuterTopRight, new Point(rect.Right, rect.Top), att);
			DrawCorner(g, BorderSlot.OuterBottomLeft, new Point(rect.Left, rect.Bottom), att);
			DrawCorner(g, BorderSlot.OuterBottomRight, new Point(rect.Right, rect.Bottom), att);
			att.Dispose();
		}

		/// <summary>
		/// When the base does not supply a content rect, rc is shrunk by the measured side sizes.
		/// Either way the method returns true.
		/// </summary>
		public override bool TryGetContentRect(ref Rectangle rc, bool subtract, AdornmentPainter painter)
		{
			if (!base.TryGetContentRect(ref rc, subtract, painter))
			{
				Size headSize = MeasureSlot(BorderSlot.Top);
				Size footSize = MeasureSlot(BorderSlot.Bottom);
				Size leftSize = MeasureSlot(BorderSlot.Left);
				Size rightSize = MeasureSlot(BorderSlot.Right);

				// For example, with a top height of 6 and a bottom height of 4, Y moves down by 6
				// and Height drops by 10.
				rc.Y += headSize.Height;
				rc.Height -= headSize.Height + footSize.Height;
				rc.X += leftSize.Width;
				rc.Width -= leftSize.Width + rightSize.Width;
			}

			return true;
		}

		public override Size MeasureSlot(BorderSlot slot)
		{
			// Sizes come from the colour atlas unless it is empty, in which case the mask atlas is
			// used.
			BorderImageAtlas arr = colorImages.IsEmpty ? maskImages : colorImages;

			// A slot with an index is measured itself; a side group alone goes to the switch.
			if (((int) slot & BorderImageAtlas.IndexMask) != 0)
			{
				ImageSlice clrData = arr[slot];

				// A slot that has no image in the chosen atlas is sized from its mask slice
				// instead.
				if (clrData.Image == null)
				{
					return maskImages[slot].Bounds.Size;
				}
				return arr[slot].Bounds.Size;
			}

			// A side group is measured as the larger of its two pieces. Top, Bottom, Left and
			// Right use their corners, Middle uses the left and right borders, and anything else
			// measures 0x0.
			BorderSlot elem0, elem1;

			switch (slot)
			{
				case BorderSlot.Top:
					elem0 = BorderSlot.CornerLT;
					elem1 = BorderSlot.CornerRT;
					break;
				case BorderSlot.Middle:
					elem0 = BorderSlot.BorderL;
					elem1 = BorderSlot.BorderR;
					break;
				case BorderSlot.Bottom:
					elem0 = BorderSlot.CornerLB;
					elem1 = BorderSlot.CornerRB;
					break;
				case BorderSlot.Left:
					elem0 = BorderSlot.CornerLT;
					elem1 = BorderSlot.CornerLB;
					break;
				case BorderSlot.Right:
					elem0 = BorderSlot.CornerRT;
					elem1 = BorderSlot.CornerRB;
					break;
				default:
					return new Size(0, 0);
			}

			// Width and height are maximised separately, so corners of 8x6 and 10x5 give 10x6.
			Size size0 = arr[elem0].Bounds.Size;
			Size size1 = arr[elem1].Bounds.Size;
			return new Size(Math.Max(size0.Width, size1.Width),
				Math.Max(size0.Height, size1.Height));
		}
	}
}
