/*
 * Maps border slots to rectangles in a strip bitmap and, when asked, to per-slot tiled bitmaps.
 * LoadSlices reads a sparse slice table, and the indexer masks a slot down to an index to pick a
 * rectangle and a bitmap. The Alternate flag chooses the bitmap only until TrySetSlot creates
 * per-slot bitmaps. ApplyMaskSet merges a stock set's slices in from StockFirst, and TrySetSlot
 * swaps a slot's rectangle for the full bounds of its generated bitmap.
 */
using System;
using System.Drawing;

namespace DravoTec.WinForms.Adornments
{
	internal sealed class BorderImageAtlas
	{
		internal const int IndexMask = 31;
		private const int StockFirst = 15;
		private const int StockCount = 23;

		Bitmap[] bitmaps;
		Rectangle[] rectangles;
		Bitmap maskLow;
		Bitmap maskHigh;

		private BorderImageAtlas(Rectangle[] rectangles, Bitmap bitmap)
		{
			this.rectangles = rectangles;
			maskLow = maskHigh = bitmap;
		}

		public BorderImageAtlas()
		{
		}

		/// <summary>
		/// The rectangles are cloned so that TrySetSlot on this atlas leaves the source's table
		/// unchanged, and both masks take the given bitmap.
		/// </summary>
		public BorderImageAtlas(BorderImageAtlas source, Bitmap bitmap) : this((Rectangle[]) source.rectangles.Clone(), bitmap)
		{
		}

		public static Rectangle[] LoadSlices(AdornmentSource source)
		{
			int count = source.ReadInt32();

			if (count == -1)
			{
				return null;
			}

			Rectangle[] slices = new Rectangle[count];
			int groups = source.ReadInt32(), k = 0;

			for (int group = 0; group < groups; group++)
			{
				// Each group gives a target index and one rectangle, and skipped indices become
				// empty. For example, count 4 with groups at indices 1 and 3 gives Empty, r1,
				// Empty, r3.
				int next = source.ReadInt32();

				while (k < next)
					slices[k++] = Rectangle.Empty;

				int x = source.ReadInt32(), y = source.ReadInt32(), width = source.ReadInt32(), height = source.ReadInt32();
				slices[k++] = new Rectangle (x, y, width, height);
			}
			return slices;
		}

		public static BorderImageAtlas CreateAtlas(AdornmentSource source, Bitmap bitmap)
		{
			Rectangle[] r = LoadSlices (source);
			return (r != null) ? new BorderImageAtlas(r, bitmap) : null;
		}

		public bool IsEmpty
		{
			get
			{
				return	rectangles == null;
			}
		}

		public void ApplyMaskSet(BorderImageSet set, bool mask)
		{
			// Own slices keep their indices and the set's slices overwrite from StockFirst, so
			// both must fit in StockCount entries or Array.Copy throws.
			Rectangle[] v = new Rectangle[StockCount];

			System.Array.Copy(rectangles, 0, v, 0, rectangles.Length);

			System.Array.Copy(set.Slices, 0, v, StockFirst, set.Slices.Length);

			maskHigh = mask ? set.MaskBitmap : set.BorderBitmap;
			rectangles = v;
		}

		public ImageSlice this[BorderSlot slot]
		{
			get
			{
				int index = (int) slot & IndexMask;

				if (rectangles == null || index >= rectangles.Length)
					return new ImageSlice (Rectangle.Empty, null);

				Bitmap mask;

				// Once per-slot bitmaps exist they take precedence, and the Alternate flag is
				// ignored.
				if (this.bitmaps != null)
					mask = this.bitmaps[index];
				else if ((slot & BorderSlot.Alternate) != 0)
					mask = this.maskHigh;
				else
					mask = this.maskLow;

				return new ImageSlice (rectangles[index], mask);
			}
		}

		/// <summary>
		/// Disposes the atlas's own strip and tiles; a stock set's strip stays for the other skins.
		/// </summary>
		public void Dispose()
		{
			if (bitmaps != null)
				foreach (Bitmap bitmap in bitmaps)
					if (bitmap != null && bitmap != maskLow && bitmap != maskHigh)
						bitmap.Dispose();
			if (maskLow != null)
				maskLow.Dispose();
		}

		/// <summary>
		/// Tiles the source rectangle along one axis pixel by pixel and clips each copy at the
		/// target edge. A 30-pixel tile into a 200-wide target is copied at x = 0, 30, ..., 180,
		/// and the last copy is cut to 20 pixels.
		/// </summary>
		private void Combine(Bitmap source, Rectangle sourceRect, Bitmap target, bool horizontal)
		{
			int w = sourceRect.Width,
				h = sourceRect.Height,
				dx = sourceRect.X,
				dy = sourceRect.Y,
				x = 0,
				y = 0;

			while (true)
			{
				for (int i = 0; i < w && x + i < target.Width; i++)
				{
					for (int j = 0; j < h && y + j < target.Height; j++)
					{
						Color c = source.GetPixel (i + dx, j + dy);

						target.SetPixel (x + i, y + j, c);
					}
				}

				if (horizontal)
				{
					x += w;
					if (x >= target.Width)
						return;
				}
				else
				{
					y += h;
					if (y >= target.Height)
						return;
				}
			}
		}

		public bool TrySetSlot(BorderSlot slot, bool stretch)
		{
			ImageSlice slice = this[slot];

			if (slice.Image == null)
			{
				return true;
			}

			Size src = slice.Bounds.Size, dest = src;
			bool horizontal = (slot & BorderSlot.TileHorizontal) != 0;

			// Stretching widens horizontal tiles to 200 pixels and makes vertical ones the next
			// multiple of the tile height above 200 (30 gives 210, 40 gives 240). A slot with
			// neither tile flag returns false and changes nothing.
			if (stretch)
			{
				const int LENGTH = 200;

				if (horizontal)
					dest.Width = LENGTH;
				else if ((slot & BorderSlot.TileVertical) != 0)
					dest.Height = LENGTH + src.Height - LENGTH % src.Height;
				else
					return false;
			}

			Bitmap img = new Bitmap (dest.Width, dest.Height);

			Combine (slice.Image, slice.Bounds, img, horizontal);

			if (this.bitmaps == null)
			{
				// This array is created on first use. Indices from StockFirst to below StockCount
				// take maskHigh and the rest take maskLow, so slots not yet replaced keep drawing
				// from their source bitmap.
				this.bitmaps = new Bitmap [rectangles.Length];

				for (int k = 0; k < rectangles.Length; k++)
				{
					bitmaps[k] = (k < StockFirst || k >= StockCount) ? maskLow : this.maskHigh;
				}
			}

			int t = (int) slot & IndexMask;

			rectangles[t] = new Rectangle (0, 0, dest.Width, dest.Height);
			this.bitmaps[t] = img;

			return true;
		}
	}
}
