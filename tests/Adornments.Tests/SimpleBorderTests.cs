/*
 * Tests SimpleBorderCore's edge drawing and measuring, then SimpleBorder both as a public drawing
 * object and as an IAdornment painting items, tabs and the back. A gray base lets each layer's
 * colour be checked as a single gray level. Several tests compare the rectangle from Paint with
 * the one from RecalcLayout, so drawing and layout must agree.
 */
using System.Drawing;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using Xunit;
using static Adornments.Tests.Pixels;

namespace Adornments.Tests
{
	public class SimpleBorderCoreTests
	{
		/// <summary>
		/// A gray base of 100 makes the derived shades the levels named in the theory below.
		/// </summary>
		static readonly Color Base = Gray(100);

		// A base of 100 gives shadow 75, dark shadow 50, highlight 133 and light 114.
		[Theory]
		[InlineData(BorderCoreType.RaisedOuter | BorderCoreType.RaisedInner, 133, 50, 114, 75)]
		[InlineData(BorderCoreType.SunkenOuter | BorderCoreType.SunkenInner, 75, 133, 50, 114)]
		[InlineData(BorderCoreType.SunkenOuter | BorderCoreType.RaisedInner, 75, 133, 133, 75)]
		[InlineData(BorderCoreType.RaisedOuter | BorderCoreType.SunkenInner, 133, 50, 50, 133)]
		[InlineData(BorderCoreType.DarkOuter, 75, 75, -1, -1)]
		[InlineData(BorderCoreType.LightOuter, 133, 133, -1, -1)]
		[InlineData(BorderCoreType.Outer | BorderCoreType.Flat, 100, 100, -1, -1)]
		public void DrawEdge_PaintsEachLayerInItsColoursAndAdjustsTheRectangle(BorderCoreType type, int outerTL, int outerBR, int innerTL, int innerBR)
		{
			// Each row gives the grays expected on the outer top-left, outer bottom-right, inner
			// top-left and inner bottom-right; an inner value of -1 means a single-layer edge.
			using (Bitmap bmp = Canvas(10, 10, Color.White))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				Rectangle r = new Rectangle(0, 0, 10, 10);
				SimpleBorderCore.DrawEdge(new GraphicsEx(g), ref r, type, BorderCoreFlag.Rect | BorderCoreFlag.Adjust, Base, false);

				Assert.Equal(Gray(outerTL).ToArgb(), At(bmp, 0, 5));
				Assert.Equal(Gray(outerTL).ToArgb(), At(bmp, 5, 0));
				Assert.Equal(Gray(outerBR).ToArgb(), At(bmp, 9, 5));
				Assert.Equal(Gray(outerBR).ToArgb(), At(bmp, 5, 9));
				// With Adjust, the rectangle shrinks by one pixel per drawn layer on each side:
				// 10x10 becomes (2,2,6,6) for two layers and (1,1,8,8) for one.
				int layers = innerTL < 0 ? 1 : 2;
				if (layers == 2)
				{
					Assert.Equal(Gray(innerTL).ToArgb(), At(bmp, 1, 5));
					Assert.Equal(Gray(innerBR).ToArgb(), At(bmp, 8, 5));
				}
				Assert.Equal(Color.White.ToArgb(), At(bmp, 5, 5));
				Assert.Equal(new Rectangle(layers, layers, 10 - 2 * layers, 10 - 2 * layers), r);
			}
		}

		[Fact]
		public void DrawEdge_WithoutAdjustKeepsTheRectangleAndMiddleFillsTheInside()
		{
			using (Bitmap bmp = Canvas(10, 10, Color.White))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				Rectangle r = new Rectangle(0, 0, 10, 10);
				// Without Adjust, r is left as given, and Middle fills the inside with the base
				// colour.
				SimpleBorderCore.DrawEdge(new GraphicsEx(g), ref r, BorderCoreType.SunkenOuter, BorderCoreFlag.Rect | BorderCoreFlag.Middle, Base, false);
				Assert.Equal(new Rectangle(0, 0, 10, 10), r);
				Assert.Equal(Base.ToArgb(), At(bmp, 5, 5));
			}
		}

		[Fact]
		public void DrawEdge_SingleSideWithSwapDrawsOnTheOppositeSide()
		{
			using (Bitmap bmp = Canvas(10, 10, Color.White))
			using (Graphics g = Graphics.FromImage(bmp))
			{
				Rectangle r = new Rectangle(0, 0, 10, 10);
				// Left with Swap draws the raised highlight 133 on the right edge at x=9 and
				// nothing at x=0, yet Adjust still takes one pixel from the left, giving
				// (1,0,9,10).
				SimpleBorderCore.DrawEdge(new GraphicsEx(g), ref r, BorderCoreType.RaisedOuter, BorderCoreFlag.Left | BorderCoreFlag.Swap | BorderCoreFlag.Adjust, Base, false);
				Assert.Equal(Gray(133).ToArgb(), At(bmp, 9, 5));
				Assert.Equal(Color.White.ToArgb(), At(bmp, 0, 5));
				Assert.Equal(new Rectangle(1, 0, 9, 10), r);
			}
		}

		/// <summary>
		/// Two rows as examples: both layers on every side shrink 10x10 to (2,2,6,6), and one layer
		/// on Left and Bottom gives (1,0,9,9).
		/// </summary>
		[Theory]
		[InlineData(BorderCoreType.Outer | BorderCoreType.Inner, BorderCoreFlag.Rect, false, 2, 2, 6, 6)]
		[InlineData(BorderCoreType.Outer, BorderCoreFlag.Left | BorderCoreFlag.Bottom, false, 1, 0, 9, 9)]
		[InlineData(BorderCoreType.Outer | BorderCoreType.Inner, BorderCoreFlag.Right | BorderCoreFlag.Bottom, true, 2, 2, 8, 8)]
		[InlineData(BorderCoreType.Outer | BorderCoreType.Flat, BorderCoreFlag.Left | BorderCoreFlag.Right, false, 1, 0, 9, 10)]
		public void CalcEdge_ShrinksBySelectedLayersOnSelectedSides(BorderCoreType edge, BorderCoreFlag flags, bool flat, int x, int y, int w, int h)
		{
			Rectangle r = new Rectangle(0, 0, 10, 10);
			SimpleBorderCore.CalcEdge(ref r, edge, flags, flat);
			Assert.Equal(new Rectangle(x, y, w, h), r);
		}
	}

	public class SimpleBorderTests
	{
		/// <summary>
		/// Draws on (1,1,10,10) in a 12x12 canvas, so x=0 lies outside the border and x=1 is its
		/// outermost column.
		/// </summary>
		static Bitmap DrawPublic(SimpleBorder border, Color external)
		{
			Bitmap bmp = Canvas(12, 12, Color.White);
			using (Graphics g = Graphics.FromImage(bmp))
				border.Draw(g, new Rectangle(1, 1, 10, 10), external);
			return bmp;
		}

		[Fact]
		public void Draw_PaintsEveryTypeAtTheEdgeAndLeavesTheInside()
		{
			foreach (SimpleBorderType type in System.Enum.GetValues(typeof(SimpleBorderType)))
			{
				// The Color type is not checked by this loop.
				if (type == SimpleBorderType.Color)
					continue;
				using (Bitmap bmp = DrawPublic(new SimpleBorder(type), Color.Red))
				{
					Assert.NotEqual(Color.White.ToArgb(), At(bmp, 1, 6));
					Assert.Equal(Color.White.ToArgb(), At(bmp, 0, 6));
					Assert.Equal(Color.White.ToArgb(), At(bmp, 6, 6));
				}
			}
		}

		[Fact]
		public void Color_OwnWinsThenHostLineThenExternal()
		{
			// Gray 90 lightened for the Light type gives 120 at the edge. The 90 comes from the
			// border's own colour, or from the host's Line colour when the border has none, or
			// from the external colour when neither is set.
			using (Bitmap bmp = DrawPublic(new SimpleBorder(SimpleBorderType.Light, Gray(90)), Color.Red))
				Assert.Equal(Gray(120).ToArgb(), At(bmp, 1, 6));

			SimpleBorder hosted = new SimpleBorder(SimpleBorderType.Light);
			TestHost host = new TestHost();
			host.Colors[ElementColor.Line] = Gray(90);
			((IAdornment) hosted).Host = host;
			using (Bitmap bmp = DrawPublic(hosted, Color.Red))
				Assert.Equal(Gray(120).ToArgb(), At(bmp, 1, 6));

			using (Bitmap bmp = DrawPublic(new SimpleBorder(SimpleBorderType.Light), Gray(90)))
				Assert.Equal(Gray(120).ToArgb(), At(bmp, 1, 6));
		}

		static Rectangle Layout(IAdornment border, AdornmentItem item, Rectangle r, DockArea dock)
		{
			Rectangle inner = r;
			border.RecalcLayout(item, ref r, ref inner, (int) dock);
			return r;
		}

		[Fact]
		public void Item_DrawsTheOppositeEdgeThenItsOwnAndMatchesTheLayout()
		{
			Rectangle r = new Rectangle(0, 0, 20, 20);
			SimpleBorder border = new SimpleBorder(SimpleBorderType.Raised, Gray(100));
			AdornmentInfo info = new AdornmentInfo();
			info.clrBack = Color.Blue;
			using (Bitmap bmp = Canvas(20, 20, Color.White))
			{
				// The Item paint draws the opposite edge first (shadow 75 at x=0) and then its own
				// raised edge (highlight 133 at x=2). It fills the inside with clrBack and returns
				// (4,4,12,12), the same rectangle as the layout.
				Rectangle client = Paint(border, AdornmentItem.Item, bmp, r, ref info);
				Assert.Equal(Gray(75).ToArgb(), At(bmp, 0, 10));
				Assert.Equal(Gray(133).ToArgb(), At(bmp, 2, 10));
				Assert.Equal(Color.Blue.ToArgb(), At(bmp, 10, 10));
				Assert.Equal(new Rectangle(4, 4, 12, 12), client);
				Assert.Equal(client, Layout(border, AdornmentItem.Item, r, 0));
			}

			// It changes the edge count, so a host redoes its layout.
			TestHost host = new TestHost();
			((IAdornment) border).Host = host;
			// Setting InternalOpposite makes the host redo its layout, and the item then loses
			// only 2 per side, giving (2,2,16,16).
			border.InternalOpposite = true;
			Assert.True(host.LastLayout);
			using (Bitmap bmp = Canvas(20, 20, Color.White))
			{
				Rectangle client = Paint(border, AdornmentItem.Item, bmp, r, ref info);
				Assert.Equal(Gray(75).ToArgb(), At(bmp, 0, 10));
				Assert.Equal(new Rectangle(2, 2, 16, 16), client);
				Assert.Equal(client, Layout(border, AdornmentItem.Item, r, 0));
			}
		}

		[Theory]
		[InlineData(SimpleBorderType.Raised)]
		[InlineData(SimpleBorderType.Etched)]
		[InlineData(SimpleBorderType.Dark)]
		public void Tab_DrawsAStripOnTheClientSideOfEachDockAndMatchesTheLayout(SimpleBorderType type)
		{
			Rectangle r = new Rectangle(10, 10, 20, 20);
			foreach (DockArea dock in new[] { DockArea.Left, DockArea.Top, DockArea.Right, DockArea.Bottom })
			{
				IAdornment border = new SimpleBorder(type, Gray(100));
				AdornmentInfo info = new AdornmentInfo();
				info.bNoBack = true;
				// The outer border that the tab's strip is lengthened under.
				info.adornmentOutside = new SimpleBorder(SimpleBorderType.Raised);
				info.nParam = (int) dock;
				using (Bitmap bmp = Canvas(40, 40, Color.White))
				{
					Rectangle client = Paint(border, AdornmentItem.Tab, bmp, r, ref info);
					Assert.Equal(Layout(border, AdornmentItem.Tab, r, dock), client);
					// The strip lies on the side next to the client, lengthened under the outer border.
					Point inside = dock == DockArea.Left ? new Point(29, 20) : dock == DockArea.Right ? new Point(10, 20)
						: dock == DockArea.Top ? new Point(20, 29) : new Point(20, 10);
					Point beyond = AdornmentHelper.IsVertical(dock) ? new Point(inside.X, 9) : new Point(9, inside.Y);
					Assert.NotEqual(Color.White.ToArgb(), At(bmp, inside.X, inside.Y));
					// Sampled one pixel past the area at x or y = 9: the etched type leaves it
					// white and the others paint it.
					Assert.Equal(type != SimpleBorderType.Etched, At(bmp, beyond.X, beyond.Y) != Color.White.ToArgb());
					Assert.Equal(Color.White.ToArgb(), At(bmp, 20, 20));
				}
			}
		}

		[Fact]
		public void Back_IsTheBackAdornmentOrTheBackColourAndClientBordersPaintItOnRequest()
		{
			Rectangle r = new Rectangle(0, 0, 20, 20);
			IAdornment border = new SimpleBorder(SimpleBorderType.Dark, Gray(100));
			GradientBackground back = new GradientBackground(GradientType.Horizontal);
			back.ColorFrom = Color.Black;
			back.ColorTo = Color.White;
			AdornmentInfo info = new AdornmentInfo();
			info.clrBack = Color.Blue;
			using (Bitmap bmp = Canvas(20, 20, Color.Red))
			{
				// The back adornment, a black-to-white horizontal gradient, replaces clrBack, so
				// the inside is darker on the left than on the right.
				Paint(border, AdornmentItem.Item, bmp, r, ref info, back);
				Assert.True(bmp.GetPixel(2, 10).R < bmp.GetPixel(17, 10).R);
			}

			info.bNoBack = true;
			info.clrExternal = Color.Green;
			// With bNoBack and a client dock border, the inside keeps the red of the canvas.
			info.dockBorder = DockBorder.Client;
			using (Bitmap bmp = Canvas(20, 20, Color.Red))
			{
				Paint(border, AdornmentItem.Item, bmp, r, ref info);
				Assert.Equal(Color.Red.ToArgb(), At(bmp, 10, 10));
			}
		}

		[Fact]
		public void Flags_AndInternalOffsetFollowTheType()
		{
			IAdornment raised = new SimpleBorder(SimpleBorderType.Raised), dark = new SimpleBorder(SimpleBorderType.Dark);
			// Raised reports AdjustFrameLayout in addition to Back, Dark only Back.
			Assert.Equal(AdornmentFlags.Back | AdornmentFlags.AdjustFrameLayout, raised.Flags);
			Assert.Equal(AdornmentFlags.Back, dark.Flags);
			int h, v;
			// Raised gives a horizontal offset of 2 docked Left and a vertical offset of 1 when
			// all four docks are passed; Dark gives 1 docked Left.
			raised.GetInternalOffset(null, DockArea.Left, out h, out v);
			Assert.Equal(2, h);
			raised.GetInternalOffset(null, DockArea.Left | DockArea.Top | DockArea.Right | DockArea.Bottom, out h, out v);
			Assert.Equal(1, v);
			dark.GetInternalOffset(null, DockArea.Left, out h, out v);
			Assert.Equal(1, h);
		}
	}
}
