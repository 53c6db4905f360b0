/*
 * Checks the pixels that GradientBackground and ImageBackground paint, both through their public
 * Draw and through IAdornment.Draw via the Paint helper, on a canvas of one known colour. The
 * gradient tests read the green channel, which runs from black to white. The image tests use
 * bitmaps whose pixels carry their own coordinates, so a colour read back shows which image pixel
 * landed there.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using Xunit;
using static Adornments.Tests.Pixels;

namespace Adornments.Tests
{
	public class GradientBackgroundTests
	{
		/// <summary>
		/// Color.Empty is passed as the external colour, so only the gradient's own colours show.
		/// </summary>
		static Bitmap Draw(GradientBackground back, int w, int h)
		{
			Bitmap bmp = Canvas(w, h, Color.Red);
			using (Graphics g = Graphics.FromImage(bmp))
				back.Draw(g, new Rectangle(0, 0, w, h), Color.Empty);
			return bmp;
		}

		static GradientBackground Make(GradientType type, params Color[] colors)
		{
			GradientBackground back = new GradientBackground(type);
			foreach (Color c in colors)
				back.Colors.Add(c);
			return back;
		}

		// The from colour sits where each type starts and the to colour where it ends.
		[Theory]
		[InlineData(GradientType.Horizontal, 0, 50, 99, 50)]
		[InlineData(GradientType.Vertical, 50, 0, 50, 99)]
		[InlineData(GradientType.ForwardDiagonal, 0, 0, 99, 99)]
		[InlineData(GradientType.BackwardDiagonal, 99, 0, 0, 99)]
		[InlineData(GradientType.Angled, 0, 50, 99, 50)]
		[InlineData(GradientType.Radial, 0, 0, 50, 50)]
		public void Draw_PaintsEachTypeFromTheFromColourToTheToColour(GradientType type, int fx, int fy, int tx, int ty)
		{
			// With Angle 0, Angled runs left to right like Horizontal, and Radial starts at the
			// corner and ends at the centre.
			GradientBackground back = Make(type, Color.Black, Color.White);
			back.EffectArea = 100;
			back.Angle = 0;
			using (Bitmap bmp = Draw(back, 100, 100))
			{
				Assert.True(bmp.GetPixel(fx, fy).G < 40, type + " from");
				Assert.True(bmp.GetPixel(tx, ty).G > 215, type + " to");
			}
		}

		[Fact]
		public void TwoColours_BlendOverTheEffectAreaOrTheStoredLists()
		{
			GradientBackground back = Make(GradientType.Horizontal, Color.Black, Color.White);
			using (Bitmap bmp = Draw(back, 100, 10))
			{
				// Without an EffectArea set, the blend is mid-grey at x 10 and already white by x
				// 40.
				Assert.True(bmp.GetPixel(10, 5).G > 80 && bmp.GetPixel(10, 5).G < 180);
				Assert.True(bmp.GetPixel(40, 5).G > 250);
			}
			// EffectArea is clamped to 0..100: 150 reads back as 100, and -5 as 0.
			back.EffectArea = 150;
			Assert.Equal(100, back.EffectArea);
			back.EffectArea = -5;
			Assert.Equal(0, back.EffectArea);
			back.EffectArea = 100;
			using (Bitmap bmp = Draw(back, 100, 10))
				Assert.InRange(bmp.GetPixel(50, 5).G, 100, 160);

			// Factor 0 at positions 0 and 0.5 holds the from colour for the first half, so x 40
			// stays nearly black.
			back.Position.Add(0f); back.Position.Add(0.5f); back.Position.Add(1f);
			back.Factor.Add(0f); back.Factor.Add(0f); back.Factor.Add(1f);
			using (Bitmap bmp = Draw(back, 100, 10))
				Assert.True(bmp.GetPixel(40, 5).G < 20);
		}

		[Fact]
		public void ThreeColours_SpreadEvenlyOrAtOneStoredPositionEach()
		{
			GradientBackground back = Make(GradientType.Horizontal, Color.Red, Color.Lime, Color.Blue);
			// Three colours spread evenly, so lime sits at the middle column, x 50 of 101.
			using (Bitmap bmp = Draw(back, 101, 10))
				Assert.True(bmp.GetPixel(50, 5).G > 240);
			// Stored positions 0, 0.2 and 1 move lime to x 20, and x 50 is already blending toward
			// blue.
			back.Position.Add(0f); back.Position.Add(0.2f); back.Position.Add(1f);
			using (Bitmap bmp = Draw(back, 101, 10))
			{
				Assert.True(bmp.GetPixel(20, 5).G > 240);
				Assert.True(bmp.GetPixel(50, 5).G < 200);
			}
		}

		[Fact]
		public void HostedAndLaidOut_FallsBackToAmbientColoursAndFollowsTheInnerRectangle()
		{
			IAdornment back = new GradientBackground(GradientType.Horizontal);
			((GradientBackground) back).EffectArea = 100;
			TestHost host = new TestHost();
			// No colours are added, so the gradient falls back to the host's Fore and Back
			// colours.
			host.Colors[ElementColor.Fore] = Color.Black;
			host.Colors[ElementColor.Back] = Color.White;
			back.Host = host;
			Rectangle r = new Rectangle(0, 0, 200, 10), inner = new Rectangle(0, 0, 100, 10);
			back.RecalcLayout(AdornmentItem.Background, ref r, ref inner, 0);
			using (Bitmap bmp = Canvas(200, 10, Color.Red))
			{
				AdornmentInfo info = new AdornmentInfo();
				// With InnerRect the gradient spans the 100-wide inner rectangle, so x 50 is
				// halfway; without it the gradient spans all 200 pixels and x 50 is a quarter of
				// the way, darker.
				Paint(back, AdornmentItem.Background, bmp, r, ref info, null, PaintBarFlags.AbsoluteCoords | PaintBarFlags.InnerRect);
				Assert.InRange(bmp.GetPixel(50, 5).G, 100, 160);

				Paint(back, AdornmentItem.Background, bmp, r, ref info, null, PaintBarFlags.AbsoluteCoords);
				Assert.InRange(bmp.GetPixel(50, 5).G, 40, 90);
			}
		}

		[Fact]
		public void ZeroSizedArea_PaintsNothing()
		{
			using (Bitmap bmp = Canvas(10, 10, Color.Red))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				Make(GradientType.Radial, Color.Black, Color.White).Draw(g, new Rectangle(2, 2, 0, 5), Color.Empty);
				Assert.Equal(Color.Red.ToArgb(), At(bmp, 2, 3));
			}
		}
	}

	public class ImageBackgroundTests
	{
		// Each pixel encodes its own position: red is 10 x, green is 10 y.
		static Bitmap Coded(int w, int h)
		{
			// Coordinates must stay at 25 or below, or 10 × x passes 255 and Color.FromArgb
			// throws; the largest image used here is 20.
			Bitmap bmp = new Bitmap(w, h);
			for (int x = 0; x < w; x++)
				for (int y = 0; y < h; y++)
					bmp.SetPixel(x, y, Color.FromArgb(10 * x, 10 * y, 0));
			return bmp;
		}

		static Bitmap Draw(ImageBackground back, Rectangle r, Point offset, int size = 20)
		{
			// White shows what was left untouched, and blue shows the back colour that was filled.
			Bitmap bmp = Canvas(size, size, Color.White);
			AdornmentInfo info = new AdornmentInfo();
			info.clrBack = Color.Blue;
			info.ptOffset = offset;
			Paint(back, AdornmentItem.Background, bmp, r, ref info);
			return bmp;
		}

		static Color At2(Bitmap bmp, int x, int y) { return bmp.GetPixel(x, y); }

		[Fact]
		public void PublicDraw_PaintsEachModeAndFillsWithTheExternalColour()
		{
			ImageBackground back = new ImageBackground(Coded(4, 4));
			foreach (ImageMode mode in new[] { ImageMode.Stretch, ImageMode.Tile, ImageMode.Clipped, ImageMode.Center, ImageMode.Watermark })
			{
				back.Mode = mode;
				using (Bitmap bmp = Canvas(12, 12, Color.White))
				{
					using (Graphics g = Graphics.FromImage(bmp))
						back.Draw(g, new Rectangle(0, 0, 12, 12), Color.Yellow);
					Assert.NotEqual(Color.White.ToArgb(), At(bmp, 6, 6));
					// A 4-pixel image placed without stretching or tiling cannot reach the corner
					// (11, 0), so that corner gets the yellow passed to Draw.
					if (mode != ImageMode.Stretch && mode != ImageMode.Tile)
						Assert.Equal(Color.Yellow.ToArgb(), At(bmp, 11, 0));
				}
			}
			using (Bitmap bmp = Canvas(4, 4, Color.White))
			{
				ImageBackground hosted = new ImageBackground();
				TestHost host = new TestHost();
				host.Colors[ElementColor.WhiteBackground] = Color.Cyan;
				((IAdornment) hosted).Host = host;
				using (Graphics g = Graphics.FromImage(bmp))
				{
					// With no image, Draw fills with the colour it is given; with Color.Empty, the
					// hosted one uses the host's WhiteBackground colour.
					new ImageBackground().Draw(g, new Rectangle(0, 0, 2, 4), Color.Yellow);
					hosted.Draw(g, new Rectangle(2, 0, 2, 4), Color.Empty);
				}
				Assert.Equal(Color.Yellow.ToArgb(), At(bmp, 1, 2));
				Assert.Equal(Color.Cyan.ToArgb(), At(bmp, 3, 2));
			}
		}

		[Fact]
		public void Stretch_IsClippedToTheRectangleAndFillsBehindAlpha()
		{
			IAdornment back = new ImageBackground(Coded(2, 2));
			Rectangle frame = new Rectangle(0, 0, 20, 20), adorn = new Rectangle(0, 0, 40, 40);
			back.RecalcLayout(AdornmentItem.Background, ref frame, ref adorn, 0);
			using (Bitmap bmp = Draw((ImageBackground) back, new Rectangle(0, 0, 10, 10), Point.Empty))
			{
				// Red 0 at (2, 2) is the image's first column, and (15, 15) lies outside the 10×10
				// rectangle, so it stays white.
				Assert.Equal(0, At2(bmp, 2, 2).R);
				Assert.Equal(Color.White.ToArgb(), At(bmp, 15, 15));
			}

			// A new 32bpp ARGB bitmap is fully transparent, so the blue back colour shows through.
			Bitmap alpha = new Bitmap(2, 2, PixelFormat.Format32bppArgb);
			using (Bitmap bmp = Draw(new ImageBackground(alpha), new Rectangle(0, 0, 10, 10), Point.Empty))
				Assert.Equal(Color.Blue.ToArgb(), At(bmp, 5, 5));
		}

		[Fact]
		public void Tile_StartsAtThePhaseOfThePaintOffset()
		{
			ImageBackground back = new ImageBackground(Coded(4, 4));
			back.Mode = ImageMode.Tile;
			using (Bitmap bmp = Draw(back, new Rectangle(0, 0, 10, 10), new Point(2, 1)))
			{
				// Offset (2, 1) shifts the tiles, so canvas (x, y) shows image ((x+2) % 4, (y+1) %
				// 4): (9, 4) shows (3, 1), which is red 30 and green 10.
				Assert.Equal(Color.FromArgb(20, 10, 0).ToArgb(), At(bmp, 0, 0));
				Assert.Equal(Color.FromArgb(0, 0, 0).ToArgb(), At(bmp, 2, 3));
				Assert.Equal(Color.FromArgb(30, 10, 0).ToArgb(), At(bmp, 9, 4));
				Assert.Equal(Color.White.ToArgb(), At(bmp, 10, 10));
			}
		}

		[Fact]
		public void ClippedAndCenter_PlaceTheImageAndTrimItToTheRectangle()
		{
			ImageBackground back = new ImageBackground(Coded(6, 6));
			back.Mode = ImageMode.Clipped;
			using (Bitmap bmp = Draw(back, new Rectangle(0, 0, 10, 10), new Point(1, 2)))
			{
				// Offset (1, 2) puts image pixel (1, 2) at (0, 0); canvas (7, 7) would need image
				// (8, 9), beyond 6, so it gets the back colour.
				Assert.Equal(Color.FromArgb(10, 20, 0).ToArgb(), At(bmp, 0, 0));
				Assert.Equal(Color.Blue.ToArgb(), At(bmp, 7, 7));
			}

			back.Mode = ImageMode.Center;
			using (Bitmap bmp = Draw(back, new Rectangle(0, 0, 10, 10), Point.Empty))
			{
				// A 6-pixel image centred in 10 pixels starts at (2, 2), leaving (1, 1) blue.
				Assert.Equal(Color.FromArgb(0, 0, 0).ToArgb(), At(bmp, 2, 2));
				Assert.Equal(Color.Blue.ToArgb(), At(bmp, 1, 1));
			}
			back.Image = Coded(20, 20);
			using (Bitmap bmp = Draw(back, new Rectangle(2, 2, 10, 10), Point.Empty))
			{
				// A 20-pixel image centred on a 10-pixel rectangle at (2, 2) shows its (5, 5)
				// there, and nothing is painted past the rectangle.
				Assert.Equal(Color.FromArgb(50, 50, 0).ToArgb(), At(bmp, 2, 2));
				Assert.Equal(Color.White.ToArgb(), At(bmp, 12, 12));
			}
		}

		[Fact]
		public void Watermark_DrawsAtFortyPercentOverTheBackColour()
		{
			Bitmap red = Canvas(4, 4, Color.Red);
			string path = Path.Combine(Path.GetTempPath(), "adornments-watermark.png");
			red.Save(path, ImageFormat.Png);
			// The image is loaded through the path constructor from a PNG written to the temp
			// folder.
			ImageBackground back = new ImageBackground(path);
			back.Mode = ImageMode.Watermark;
			back.BackColor = Color.White;
			using (Bitmap bmp = Draw(back, new Rectangle(0, 0, 10, 10), Point.Empty))
			{
				Color c = At2(bmp, 5, 5);
				// Red at 40% over white gives green 0.4 × 0 + 0.6 × 255 = 153, and red stays 255;
				// the centred 4-pixel image starts at (3, 3), so (0, 0) is only the back colour.
				Assert.Equal(255, c.R);
				Assert.InRange(c.G, 150, 156);
				Assert.Equal(Color.White.ToArgb(), At(bmp, 0, 0));
			}
			// A larger image shows its centred part: pixel (0, 0) is the image's (5, 5) over white.
			back.Image = Coded(20, 20);
			// Red 50 at 40% over white gives 0.4 × 50 + 0.6 × 255 = 173.
			using (Bitmap bmp = Draw(back, new Rectangle(0, 0, 10, 10), Point.Empty))
				Assert.InRange(At2(bmp, 0, 0).R, 170, 176);
		}
	}
}
