/*
 * Tests an ImageBorder used through IAdornment the way a chart uses it. A helper builds the border
 * and assigns a TestHost. Each test then calls RecalcLayout and Paint for one AdornmentItem and
 * checks three things: the rectangle returned, the rectangles written back through ref parameters
 * and AdornmentInfo, and single pixels read with At. Several tests require the rectangle Paint
 * returns to equal the one RecalcLayout produced, so layout and drawing must change together.
 * TestHost counts colour lookups and records registered items and drawn rectangles, which lets the
 * tests check what the border asked of its host.
 */
using System.Drawing;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using Xunit;
using static Adornments.Tests.Pixels;

namespace Adornments.Tests
{
	/// <summary>
	/// The chart's side: an ImageBorder laid out and drawn through IAdornment.
	/// </summary>
	public class HostedImageBorderTests
	{
		/// <summary>
		/// Host is assigned through the interface after construction, so whatever the setter does,
		/// such as the colour lookup checked below, has happened before the border is returned.
		/// </summary>
		static IAdornment Hosted(ImageBorderType type, TestHost host, Color color)
		{
			IAdornment border = new ImageBorder(type, color);
			border.Host = host;
			return border;
		}

		[Fact]
		public void Host_GetsTheColourSourceAndLendsItsAmbientColour()
		{
			TestHost host = new TestHost();
			host.Colors[ElementColor.Line] = Color.Green;
			IAdornment border = Hosted(ImageBorderType.ArchShadow, host, Color.Empty);
			// Setting Host asks the host once, for element colour 0, and a border built with
			// Color.Empty takes the host's Line colour, green here.
			Assert.Equal(1, host.ElementInfoCalls);
			Assert.Equal((ElementColor) 0, host.LastElementColor);
			Assert.Equal(Color.Green, border.Color);
			// The borrowed colour is also used when drawing: x=13 is three pixels inside the left
			// edge of the (10,10,100,80) area, on the frame rather than on its outer band.
			using (Bitmap bmp = ImageBorderTests.Draw(((ImageBorder) border), Color.Blue))
			{
				Assert.Equal(Color.Green.ToArgb(), At(bmp, 13, 50));
			}
		}

		[Fact]
		public void Background_LaysOutTheInnerAndContentRectanglesAndDrawsTheItems()
		{
			TestHost host = new TestHost();
			IAdornment border = Hosted(ImageBorderType.SolidShadow, host, Color.Red);
			Rectangle r = new Rectangle(10, 10, 100, 80), inner = Rectangle.Empty;
			// For Background, (10,10,100,80) shrinks by 6 on every side to (16,16,88,68), the same
			// rectangle comes back in both r and inner, and the host gets two registrations.
			border.RecalcLayout(AdornmentItem.Background, ref r, ref inner, 0);
			Assert.Equal(new Rectangle(16, 16, 88, 68), inner);
			Assert.Equal(new Rectangle(16, 16, 88, 68), r);
			Assert.Equal(2, host.Registered);

			// bNoBack keeps Paint from filling the back; the host records the rectangles it is
			// asked to draw, in order.
			AdornmentInfo info = new AdornmentInfo();
			info.host = host;
			info.bNoBack = true;
			using (Bitmap bmp = Canvas(120, 100, Color.White))
				Assert.Equal(r, Paint(border, AdornmentItem.Background, bmp, new Rectangle(10, 10, 100, 80), ref info));
			Assert.Equal(new[] { new Rectangle(12, 12, 20, 8), new Rectangle(12, 0, 96, 8) }, host.Drawn);

			// Padding, where a skin has it, gives the content rectangle.
			r = new Rectangle(10, 10, 100, 80);
			// SolidThick has padding, so the content rectangle shrinks by 10 per side instead of
			// 6: (10,10,100,80) becomes (20,20,80,60).
			Hosted(ImageBorderType.SolidThick, host, Color.Red).RecalcLayout(AdornmentItem.Background, ref r, ref inner, 0);
			Assert.Equal(new Rectangle(20, 20, 80, 60), r);
		}

		// rBack (0, 0, 200, 100) loses the docked area, its client inset and the scroll bounds.
		[Theory]
		[InlineData(ImageBorderType.RoundedTab, DockArea.Left, 0, 0, 30, 100, 9, 0, 21, 100, 33, 0, 167, 100)]
		[InlineData(ImageBorderType.RoundedTab, DockArea.Right, 170, 0, 30, 100, 170, 0, 21, 100, 0, 0, 169, 100)]
		[InlineData(ImageBorderType.RoundedTab, DockArea.Top, 0, 0, 200, 20, 0, 9, 200, 11, 0, 23, 200, 77)]
		[InlineData(ImageBorderType.RoundedTab, DockArea.Bottom, 0, 80, 200, 20, 0, 80, 200, 11, 0, 0, 200, 79)]
		[InlineData(ImageBorderType.ArchLine, DockArea.Left, 0, 0, 30, 100, 9, 0, 21, 100, 30, 0, 170, 100)]
		[InlineData(ImageBorderType.ArchLine, DockArea.Top, 0, 0, 200, 20, 0, 9, 200, 11, 0, 20, 200, 80)]
		public void Adornment_DocksAFrameAndLayoutAndDrawingAgree(ImageBorderType type, DockArea dock, int x, int y, int w, int h,
			int cx, int cy, int cw, int ch, int bx, int by, int bw, int bh)
		{
			// Each row gives the docked area, the expected laid-out rectangle and the expected
			// rBack. For example, RoundedTab docked Left in a 30-wide area lays out to
			// (9,0,21,100) and leaves rBack (33,0,167,100), while ArchLine removes only the 30
			// pixels, leaving (30,0,170,100).
			IAdornment border = Hosted(type, new TestHost(), Color.Red);
			Rectangle area = new Rectangle(x, y, w, h), laid = area, ext = new Rectangle(0, 0, 200, 100);
			// ext is the outer extent, and the dock goes in as the last argument cast to int.
			border.RecalcLayout(AdornmentItem.Adornment, ref laid, ref ext, (int) dock);
			Assert.Equal(new Rectangle(cx, cy, cw, ch), laid);

			AdornmentInfo info = new AdornmentInfo();
			// The chart draws the frame's background first.
			using (Bitmap frame = Canvas(200, 100, Color.White))
				Paint(border, AdornmentItem.Background, frame, new Rectangle(0, 0, 200, 100), ref info);
			// nParam and rBack are filled in only now, for the adornment paint. It reads the dock
			// from nParam and leaves the reduced back area in rBack, which is checked below.
			info.nParam = (int) dock;
			info.rBack = new Rectangle(0, 0, 200, 100);
			info.clrBack = Color.Yellow;
			using (Bitmap bmp = Canvas(200, 100, Color.White))
			{
				Assert.Equal(laid, Paint(border, AdornmentItem.Adornment, bmp, area, ref info));
				Assert.Equal(new Rectangle(bx, by, bw, bh), info.rBack);
				// The frame's middle runs along the docked area, inset by the icon or value bounds.
				Point middle = AdornmentHelper.IsVertical(dock) ? new Point(dock == DockArea.Left ? x + 2 + 3 : x + w - 7 + 3, 50) : new Point(100, dock == DockArea.Top ? y + 2 + 3 : y + h - 7 + 3);
				Assert.Equal(Color.Red.ToArgb(), At(bmp, middle.X, middle.Y));
			}
		}

		[Fact]
		public void MaskExternal_FillsItsStripWithTheExternalColourAndMatchesTheLayout()
		{
			// ArchTab docked Left in a 40-wide area lays out to (13,6,21,88). The strip outside it
			// at x=3 takes the blue external colour, while x=25, inside the laid rectangle, stays
			// white because bNoBack skips the back fill.
			IAdornment border = Hosted(ImageBorderType.ArchTab, new TestHost(), Color.Red);
			Rectangle area = new Rectangle(0, 0, 40, 100), laid = area, ext = area;
			border.RecalcLayout(AdornmentItem.Adornment, ref laid, ref ext, (int) DockArea.Left);
			AdornmentInfo info = new AdornmentInfo();
			info.nParam = (int) DockArea.Left;
			info.clrExternal = Color.Blue;
			info.bNoBack = true;
			using (Bitmap bmp = Canvas(40, 100, Color.White))
			{
				Assert.Equal(laid, Paint(border, AdornmentItem.Adornment, bmp, area, ref info));
				Assert.Equal(new Rectangle(13, 6, 21, 88), laid);
				Assert.Equal(Color.Blue.ToArgb(), At(bmp, 3, 50));
				Assert.Equal(Color.White.ToArgb(), At(bmp, 25, 50));
			}
		}

		[Fact]
		public void Mask_DrawsTheStockInnerFrameOverTheBackAndShrinksByTheShadow()
		{
			IAdornment border = Hosted(ImageBorderType.RoundedShadow, new TestHost(), Color.Red);
			AdornmentInfo info = new AdornmentInfo();
			info.clrBack = Color.Yellow;
			info.clrExternal = Color.Blue;
			using (Bitmap bmp = Canvas(120, 100, Color.White))
			{
				// Mask paint runs here with no layout step. RoundedShadow on (10,10,100,80)
				// returns (14,14,92,72), 4 smaller per side; its frame pixels are gray 96 and the
				// inside takes the yellow back colour.
				Rectangle r = Paint(border, AdornmentItem.Mask, bmp, new Rectangle(10, 10, 100, 80), ref info);
				Assert.Equal(new Rectangle(14, 14, 92, 72), r);
				Assert.Equal(Gray(96).ToArgb(), At(bmp, 11, 11));
				Assert.Equal(Gray(96).ToArgb(), At(bmp, 60, 11));
				Assert.Equal(Color.Yellow.ToArgb(), At(bmp, 60, 50));
			}
			// With Square and a blue back, the corner is gray 64 and the middle is left white.
			info.clrBack = Color.Blue;
			using (Bitmap bmp = Canvas(120, 100, Color.White))
			{
				Paint(Hosted(ImageBorderType.Square, new TestHost(), Color.Red), AdornmentItem.Mask, bmp, new Rectangle(10, 10, 100, 80), ref info);
				Assert.Equal(Gray(64).ToArgb(), At(bmp, 11, 11));
				Assert.Equal(Color.White.ToArgb(), At(bmp, 60, 50));
			}
		}

		[Fact]
		public void Mask_OfAnInternalRectObjSkinIsItsSimpleBorderInTheBorderColour()
		{
			// Solid coloured gray 100 masks as a simple border. The outermost pixel is 75 and the
			// next is 50, the shadow and dark shadow of a 100 base, and the rectangle shrinks by 2
			// per side.
			IAdornment border = Hosted(ImageBorderType.Solid, new TestHost(), Gray(100));
			AdornmentInfo info = new AdornmentInfo();
			info.bNoBack = true;
			Rectangle laid = new Rectangle(10, 10, 100, 80), ext = laid;
			border.RecalcLayout(AdornmentItem.Mask, ref laid, ref ext, 0);
			using (Bitmap bmp = Canvas(120, 100, Color.White))
			{
				Assert.Equal(laid, Paint(border, AdornmentItem.Mask, bmp, new Rectangle(10, 10, 100, 80), ref info));
				Assert.Equal(new Rectangle(12, 12, 96, 76), laid);
				Assert.Equal(Gray(75).ToArgb(), At(bmp, 10, 50));
				Assert.Equal(Gray(50).ToArgb(), At(bmp, 11, 50));
			}
		}

		[Fact]
		public void ExternalCornersAndTheOffscreenPath_PaintTheSamePixelsAsDirectDrawing()
		{
			// Each type is painted twice on fresh white canvases, once directly and once with flag
			// value 256 passed to Paint, and every pixel of the 120x100 bitmaps must match.
			foreach (ImageBorderType type in new[] { ImageBorderType.SolidFrame, ImageBorderType.Plain, ImageBorderType.RoundedShadow })
			{
				IAdornment border = Hosted(type, new TestHost(), Color.Red);
				AdornmentInfo info = new AdornmentInfo();
				info.bNoBack = true;
				info.clrExternal = Color.Blue;
				using (Bitmap direct = Canvas(120, 100, Color.White), offscreen = Canvas(120, 100, Color.White))
				{
					Paint(border, AdornmentItem.Background, direct, new Rectangle(10, 10, 100, 80), ref info);
					Paint(border, AdornmentItem.Background, offscreen, new Rectangle(10, 10, 100, 80), ref info, null, (PaintBarFlags) 256);
					for (int x = 0; x < 120; x++)
						for (int y = 0; y < 100; y++)
							Assert.True(At(direct, x, y) == At(offscreen, x, y), type + " at " + x + "," + y);
					// For SolidFrame the corners at (10,10) and (109,89) show the blue external
					// colour, while the middle of the left edge stays white.
					if (type == ImageBorderType.SolidFrame)
					{
						Assert.Equal(Color.Blue.ToArgb(), At(direct, 10, 10));
						Assert.Equal(Color.Blue.ToArgb(), At(direct, 109, 89));
						Assert.Equal(Color.White.ToArgb(), At(direct, 10, 50));
					}
				}
			}
		}

		[Fact]
		public void FlagsAndInternalOffset_ReportTheSkin()
		{
			IAdornment line = new ImageBorder(ImageBorderType.ArchLine), tab = new ImageBorder(ImageBorderType.ArchTab);
			// ArchLine reports RaiseFrameSize and LowerClientArea plus the flag value 4. ArchTab
			// reports only RaiseFrameSize, and Shadow reports RaiseFrameSize with the value 6.
			Assert.Equal(AdornmentFlags.RaiseFrameSize | (AdornmentFlags) 4 | AdornmentFlags.LowerClientArea, line.Flags);
			Assert.Equal(AdornmentFlags.RaiseFrameSize, tab.Flags);
			Assert.Equal(AdornmentFlags.RaiseFrameSize | (AdornmentFlags) 6, ((IAdornment) new ImageBorder(ImageBorderType.Shadow)).Flags);
			int pos, size;
			// A null first argument is accepted. ArchLine gives pos 3, size 3 docked Left, and pos
			// 2, size 9 docked Top.
			line.GetInternalOffset(null, DockArea.Left, out pos, out size);
			Assert.Equal(new[] { 3, 3 }, new[] { pos, size });
			line.GetInternalOffset(null, DockArea.Top, out pos, out size);
			Assert.Equal(new[] { 2, 9 }, new[] { pos, size });
		}

		[Fact]
		public void Painter_DrawsAndMeasuresTheFramePiecesByAlignment()
		{
			// The painter draws in the border's red even though blue is passed. Corners measure
			// 6x6, a MiddleRight piece 6x3, and MiddleCenter has no piece at all.
			IBorderPainter painter = new ImageBorder(ImageBorderType.Arch, Color.Red).GetPainter(Color.Blue);
			Assert.Equal(new Size(6, 6), painter.GetSize(ContentAlignment.TopLeft));
			Assert.Equal(new Size(6, 3), painter.GetSize(ContentAlignment.MiddleRight));
			Assert.Equal(Size.Empty, painter.GetSize(ContentAlignment.MiddleCenter));
			using (Bitmap bmp = Canvas(60, 40, Color.White))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					// A BottomRight corner placed at (5,5) colours (7,7) but not (10,10). The
					// TopCenter middle strip spanning y 5 to 10 is red at y=9 and still white at
					// y=5.
					painter.DrawCorner(g, new Point(5, 5), ContentAlignment.BottomRight);
					painter.DrawMiddle(g, new Rectangle(20, 5, 30, 6), ContentAlignment.TopCenter);
				}
				Assert.Equal(Color.Red.ToArgb(), At(bmp, 7, 7));
				Assert.Equal(Color.White.ToArgb(), At(bmp, 10, 10));
				Assert.Equal(Color.Red.ToArgb(), At(bmp, 35, 9));
				Assert.Equal(Color.White.ToArgb(), At(bmp, 35, 5));
			}
		}
	}
}
