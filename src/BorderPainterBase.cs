/*
 * Shared base for border painters. It answers IBorderPainter calls by turning a ContentAlignment
 * into a BorderSlot and forwarding to the abstract Draw and MeasureSlot, and it offers helpers
 * that fit border tiles and content into a rectangle. It also keeps one ImageAttributes that tints
 * bitmaps with the border color. UpdateColor rebuilds it when the resolved color differs from
 * CachedColor, and setting EffectiveColor or calling ReleaseResources drops it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	internal abstract class BorderPainterBase : IBorderPainter
	{
		internal Color CachedColor;
		internal ImageAttributes ShadowAttributes;
		internal Color BorderColor;

		internal IAdornment Adornment;
		internal IFrameAmbient FrameAmbient;

		AdornmentPainter owner;

		public abstract void Draw(IGraphicsEx graphics, BorderSlot slot, ref Rectangle bounds);
		public abstract void Draw(IGraphicsEx graphics, BorderSlot slot, ref Rectangle bounds, int count, bool horizontal);
		public abstract Size MeasureSlot(BorderSlot slot);
		public abstract void Paint(ref PaintInfo info, ref Rectangle bounds);

		public BorderPainterBase(AdornmentPainter owner)
		{
			this.owner = owner;
		}

		public virtual void ReleaseResources ()
		{
			if (this.ShadowAttributes != null)
			{
				this.ShadowAttributes.Dispose();
				this.ShadowAttributes = null;
			}
		}

		public void SetBorderType (SimpleBorderType type)
		{
			this.Adornment = new SimpleBorder(type);
		}

		void IBorderPainter.DrawCorner(Graphics graphics, Point location, ContentAlignment alignment)
		{
			BorderSlot x = GetCell(alignment);

			Rectangle r = new Rectangle(location, MeasureSlot(x));
			Draw(new GraphicsEx(graphics), x, ref r);
		}

		void IBorderPainter.DrawMiddle(Graphics graphics, Rectangle bounds, ContentAlignment alignment)
		{
			// Top and bottom edges are drawn as horizontal runs, and every other alignment is
			// passed as vertical.
			bool direction;

			switch (alignment)
			{
				case ContentAlignment.TopCenter:
				direction = true;
				break;

				default:
				direction = alignment == ContentAlignment.BottomCenter;
				break;
			}

			Draw(new GraphicsEx(graphics), GetCell(alignment),  ref bounds, 1, direction);
		}

		Size IBorderPainter.GetSize(ContentAlignment alignment)
		{
			return MeasureSlot(GetCell(alignment));
		}

		// convert ContentAlignment to the border slot:
		private BorderSlot GetCell(ContentAlignment alignment)
		{
			switch (alignment)
			{
				case ContentAlignment.TopLeft:
				return BorderSlot.CornerLT;

				case ContentAlignment.BottomCenter:
				return BorderSlot.BorderB;

				case ContentAlignment.BottomLeft:
				return BorderSlot.CornerLB;

				case ContentAlignment.TopCenter:
				return BorderSlot.BorderT;

				case ContentAlignment.MiddleLeft:
				return BorderSlot.BorderL;

				case ContentAlignment.MiddleRight:
				return BorderSlot.BorderR;

				case ContentAlignment.BottomRight:
				return BorderSlot.CornerRB;

				case ContentAlignment.TopRight:
				return BorderSlot.CornerRT;
			}
			// Alignments without a border cell, such as MiddleCenter, map to slot value 0.
			return 0;
		}

		public virtual bool TryGetContentRect (ref Rectangle bounds, bool shrink, AdornmentPainter painter)
		{
			if (shrink)
				ShrinkByBorder(ref bounds, painter);

			// A zero padding width means there is no content rect, yet bounds stay shrunk when
			// shrink was set.
			if (painter.PaddingBounds.Width == 0)
				return false;

			bounds = ComputeInnerRect(ref bounds, ref painter.PaddingBounds);

			return true;
		}

		internal void ShrinkByBorder(ref Rectangle bounds, AdornmentPainter painter)
		{
			// MarginBounds.Top serves as the top tile length, and the width is cut so the span
			// between the top corners holds whole tiles. For example, width 100 with corners 10
			// and 12 and tile 7 gives span 78, remainder 1 and width 99.
			if (painter.MarginBounds.Top > 0)
			{
				Size left  = MeasureSlot (BorderSlot.CornerLT),
					 right = MeasureSlot (BorderSlot.CornerRT);

				int temp = (bounds.Width - left.Width) - right.Width;
				bounds.Width -= temp % painter.MarginBounds.Top;
			}

			// MarginBounds.Left sets the vertical tile length between the left corners in the same
			// way.
			if (painter.MarginBounds.Left > 0)
			{
				Size top    = MeasureSlot (BorderSlot.CornerLT),
					 bottom = MeasureSlot (BorderSlot.CornerLB);

				int temp = (bounds.Height - top.Height) - bottom.Height;
				bounds.Height -= temp % painter.MarginBounds.Left;
			}
		}

		/// <summary>
		/// Padding is read as four insets, with Width and Height as the right and bottom ones.
		/// Outer (0,0,100,50) and padding (2,3,4,5) give (2,3,94,42).
		/// </summary>
		internal Rectangle ComputeInnerRect (ref Rectangle outer, ref Rectangle padding)
		{
			return new Rectangle(outer.Left + padding.Left, outer.Top + padding.Top, outer.Width - padding.Left - padding.Width, outer.Height - padding.Top - padding.Height);
		}

		/// <summary>
		/// The flags decide what each metric means. When anchored left, width is the left offset,
		/// and right is the fixed size or, when stretched, the gap to the right edge; otherwise
		/// right is that gap and width is the size. Heights work the same way. For example, bounds
		/// (0,0,100,40) with AnchorLeft and StretchWidth, width 5 and right 8 give X 5 and Width
		/// 87. Null or empty input gives null.
		/// </summary>
		internal Rectangle[] LayoutSides(BorderMetrics[] sides, Rectangle bounds)
		{
			if (sides != null)
			{
				int length = sides.Length;

				if (length == 0)
					return null;

				Rectangle[] r = new Rectangle[length];

				for (int k = 0; k < length; k++)
				{
					if ((sides[k].flags & SegmentKind.AnchorLeft) != 0)
					{
						r[k].X = sides[k].width + bounds.X; // offset relative to the left

						if ((sides[k].flags & SegmentKind.StretchWidth) != 0)
						{
							r[k].Width = bounds.Right - sides[k].right - r[k].X; // relative to the right
						}
						else
						{
							r[k].Width = sides[k].right;
						}
					}
					else
					{
						r[k].X = bounds.Right - sides[k].right - sides[k].width;
						r[k].Width = sides[k].width;
					}

					if ((sides[k].flags & SegmentKind.AnchorTop) != 0)
					{
						r[k].Y = sides[k].height + bounds.Y; // offset relative to the top

						if ((sides[k].flags & SegmentKind.StretchHeight) != 0)
						{
							r[k].Height = bounds.Bottom - sides[k].bottom - r[k].Y; // relative to the bottom
						}
						else
						{
							r[k].Height = sides[k].bottom;
						}
					}
					else
					{
						r[k].Y = bounds.Bottom - sides[k].bottom - sides[k].height;
						r[k].Height = sides[k].height;
					}
				}
				return r;
			}
			return null;
		}

		internal static ImageAttributes CreateColorAttributes(Color color)
		{
			ImageAttributes result = new ImageAttributes();
			ColorMatrix matrix = new ColorMatrix();

			// The diagonal matrix scales each channel by the color's channel over 255, so white
			// mask pixels come out in the border color.
			matrix.Matrix00 = color.R / 255f;
			matrix.Matrix11 = color.G / 255f;
			matrix.Matrix22 = color.B / 255f;
			matrix.Matrix33 = color.A / 255f;

			result.SetWrapMode(WrapMode.Tile);
			result.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

			return result;
		}

		internal void UpdateColor(AdornmentPainter painter, Color fallback)
		{
			Color clr;

			// An external mask flag takes the fallback first, then the ambient element color when
			// no border color is set, then the border color itself.
			if (painter != null && (painter.Flags & PainterFlags.MaskExternal) != 0)
				clr = fallback;
			else if (painter != null && this.FrameAmbient != null && this.BorderColor.IsEmpty)
				clr = ((IAmbientDisplay) this.FrameAmbient).GetElementColor(painter.ColorSource);
			else
				clr = this.BorderColor;

			// The attributes are rebuilt only when the resolved color changed or none exist, and
			// CachedColor changes only together with a rebuild.
			if (clr != this.CachedColor && this.ShadowAttributes != null)
			{
				this.ShadowAttributes.Dispose();
				this.ShadowAttributes = null;
			}

			if (this.ShadowAttributes == null)
			{
				this.CachedColor = clr;
				this.ShadowAttributes = CreateColorAttributes(clr);
			}
		}

		public virtual Color EffectiveColor
		{
			get
			{
				// This uses the owner's color source, whereas UpdateColor uses the painter passed
				// to it.
				return this.BorderColor.IsEmpty && this.FrameAmbient != null ? ((IAmbientDisplay) this.FrameAmbient).GetElementColor(this.owner.ColorSource) : this.BorderColor;
			}

			set
			{
				this.BorderColor = value;
				// Dropping the attributes makes the next UpdateColor rebuild them, even if
				// CachedColor already equals the new value.
				if (this.ShadowAttributes != null)
				{
					this.ShadowAttributes.Dispose();
					this.ShadowAttributes = null;
				}
				if (this.Adornment != null)
				{
					this.Adornment.Color = value;
				}
			}
		}
	}
}
