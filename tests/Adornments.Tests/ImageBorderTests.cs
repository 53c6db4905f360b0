/*
 * Tests ImageBorder drawing and the atlas and painter classes beneath it. They cover every
 * ImageBorderType drawn on a 120x100 canvas, changes of colour and type, loading slice tables,
 * tiling edge slots and measuring slots. TextSource feeds inline numbers to an AdornmentSource in
 * place of a resource file. PainterOf reads the private skin field by reflection so a type's
 * painter can be inspected. Draw is shared with HostedImageBorderTests.
 */
using System;
using System.Drawing;
using DravoTec.WinForms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using Xunit;
using static Adornments.Tests.Pixels;

namespace Adornments.Tests
{
	public class ImageBorderTests
	{
		/// <summary>
		/// Draws on (10,10,100,80) over white, so x=10 and y=89 are the outermost frame pixels and
		/// x=9 lies outside the border; the caller disposes the bitmap.
		/// </summary>
		internal static Bitmap Draw(ImageBorder border, Color external)
		{
			Bitmap bmp = Canvas(120, 100, Color.White);
			using (Graphics g = Graphics.FromImage(bmp))
				border.Draw(g, new Rectangle(10, 10, 100, 80), external);
			return bmp;
		}

		[Fact]
		public void EveryType_DrawsItsFrameInTheBorderColourWithBandsInTheExternalColour()
		{
			foreach (ImageBorderType type in Enum.GetValues(typeof(ImageBorderType)))
			{
				ImageBorder border = new ImageBorder(type, Color.Red);
				AdornmentPainter skin = PainterOf(type);
				Rectangle bands = skin.BorderBounds;
				// A MaskExternal skin tints its frame with the external colour.
				Color frame = (skin.Flags & PainterFlags.MaskExternal) != 0 ? Color.Blue : Color.Red;
				using (Bitmap bmp = Draw(border, Color.Blue))
				{
					// Every mask has a transparent outer band two or three pixels wide.
					Assert.True(frame.ToArgb() == At(bmp, 13, 50), type + " frame");
					Assert.True(frame.ToArgb() == At(bmp, 60, 13), type + " frame top");
					// The outer band takes the external colour only where the skin's BorderBounds
					// reserve it: on the left when Left is nonzero, at the bottom when Height is
					// nonzero.
					Assert.Equal(bands.Left != 0 ? Color.Blue.ToArgb() : Color.White.ToArgb(), At(bmp, 10, 50));
					Assert.Equal(bands.Height != 0 ? Color.Blue.ToArgb() : Color.White.ToArgb(), At(bmp, 60, 89));
					Assert.Equal(Color.White.ToArgb(), At(bmp, 60, 50));
					Assert.Equal(Color.White.ToArgb(), At(bmp, 9, 50));
				}
				// A transparent external colour leaves the band as the canvas was.
				using (Bitmap bmp = Draw(border, Color.Transparent))
					Assert.Equal(Color.White.ToArgb(), At(bmp, 10, 50));
			}
		}

		[Fact]
		public void ColorAndType_RedrawInTheNewColourAndKeepTheColourAcrossTypes()
		{
			ImageBorder border = new ImageBorder();
			// The default type is RoundedShadow. The colour set here survives the change to
			// SolidThick, which paints both 3 and 7 pixels in.
			Assert.Equal(ImageBorderType.RoundedShadow, border.Type);
			border.Color = Color.Lime;
			using (Bitmap bmp = Draw(border, Color.Blue))
				Assert.Equal(Color.Lime.ToArgb(), At(bmp, 13, 50));
			border.Type = ImageBorderType.SolidThick;
			Assert.Equal(Color.Lime, border.Color);
			using (Bitmap bmp = Draw(border, Color.Blue))
			{
				Assert.Equal(Color.Lime.ToArgb(), At(bmp, 13, 50));
				Assert.Equal(Color.Lime.ToArgb(), At(bmp, 17, 50));
			}
			// The skin of a type is loaded once and shared.
			Assert.Same(PainterOf(ImageBorderType.Solid), PainterOf(ImageBorderType.Solid));
		}

		// A skin's literal BorderColor stands until a colour is set.
		[Fact]
		public void LiteralBorderColor_IsTheColourOfAnUncolouredBorder()
		{
			Assert.Equal(Color.FromArgb(0, 0, 160), new ImageBorder(ImageBorderType.SolidThick).Color);
			Assert.Equal(ElementColor.Line, PainterOf(ImageBorderType.ArchShadow).ColorSource);
		}

		/// <summary>
		/// A source over a text given inline; images are blank.
		/// </summary>
		class TextSource : AdornmentSource
		{
			readonly string text;
			/// <summary>
			/// The values are joined one per line, and OpenText returns a reader over that text
			/// whatever path is asked for.
			/// </summary>
			public TextSource(params object[] values) { text = string.Join("\n", values); }
			protected override System.IO.TextReader OpenText(string path) { return new System.IO.StringReader(text); }
			/// <summary>
			/// Every image request gets a new blank 32x32 canvas.
			/// </summary>
			public override Image GetImage(string name) { return Canvas(32, 32, Color.White); }
		}

		[Fact]
		public void LoadSlices_FillsGapsWithEmptyAndMinusOneMeansNoTable()
		{
			// Read as 5 slices and 2 entries, each an index and a rectangle: index 1 is (1,2,3,4)
			// and index 3 is (5,6,7,8). The indices not listed stay Empty, and the -1 that follows
			// gives null on the next load.
			TextSource source = new TextSource(5, 2, 1, 1, 2, 3, 4, 3, 5, 6, 7, 8, -1);
			Assert.True(source.HasResource("x"));
			Rectangle[] slices = BorderImageAtlas.LoadSlices(source);
			Assert.Equal(new[] { Rectangle.Empty, new Rectangle(1, 2, 3, 4), Rectangle.Empty, new Rectangle(5, 6, 7, 8), Rectangle.Empty }, slices);
			Assert.Null(BorderImageAtlas.LoadSlices(source));
		}

		[Fact]
		public void ApplyMaskSet_PlacesTheStockSlicesFromIndexFifteenOnTheirOwnBitmap()
		{
			// The atlas's own table (slot 1), then eight stock slices, the k-th at (k, 0, 3, 3).
			var values = new System.Collections.Generic.List<object> { 2, 1, 1, 1, 1, 4, 4, 8, 8 };
			for (int k = 0; k < 8; k++)
				values.AddRange(new object[] { k, k, 0, 3, 3 });
			TextSource source = new TextSource(values.ToArray());
			source.HasResource("x");
			Bitmap own = Canvas(8, 8, Color.White);
			BorderImageAtlas atlas = BorderImageAtlas.CreateAtlas(source, own);
			BorderImageSet set = new BorderImageSet(source, "Round");
			// ApplyMaskSet puts the stock slices into the inner corner and inner border slots on
			// the set's MaskBitmap. The atlas's own slot stays on its own bitmap, and a slot
			// filled by neither, such as OuterTopLeft, has no image.
			atlas.ApplyMaskSet(set, true);
			Assert.Same(own, atlas[BorderSlot.CornerLT].Image);
			Assert.Equal(new Rectangle(1, 1, 4, 4), atlas[BorderSlot.CornerLT].Bounds);
			Assert.Same(set.MaskBitmap, atlas[BorderSlot.InnerCornerLT].Image);
			Assert.Equal(new Rectangle(0, 0, 3, 3), atlas[BorderSlot.InnerCornerLT].Bounds);
			Assert.Equal(new Rectangle(7, 0, 3, 3), atlas[BorderSlot.InnerBorderB].Bounds);
			Assert.Null(atlas[BorderSlot.OuterTopLeft].Image);
		}

		[Fact]
		public void TrySetSlot_TilesEdgesToTheirLengthAndRefusesToStretchACorner()
		{
			TextSource source = new TextSource(6, 3, 1, 0, 0, 2, 2, 2, 2, 0, 3, 2, 4, 0, 0, 2, 3);
			source.HasResource("x");
			Bitmap strip = Canvas(8, 8, Color.White);
			strip.SetPixel(2, 0, Color.Red);
			BorderImageAtlas atlas = BorderImageAtlas.CreateAtlas(source, strip);
			// Edge slots are tiled to a fixed length: the top strip becomes 200x2 and the left one
			// 2x201, and the red source pixel shows at x=3 of the tiled top. A corner can't be
			// stretched, so TrySetSlot returns false and leaves the corner on the strip bitmap.
			Assert.True(atlas.TrySetSlot(BorderSlot.BorderT, true));
			Assert.True(atlas.TrySetSlot(BorderSlot.BorderL, true));
			Assert.False(atlas.TrySetSlot(BorderSlot.CornerLT, true));
			ImageSlice top = atlas[BorderSlot.BorderT];
			Assert.Equal(new Rectangle(0, 0, 200, 2), top.Bounds);
			Assert.Equal(Color.Red.ToArgb(), top.Image.GetPixel(3, 0).ToArgb());
			Assert.Equal(new Rectangle(0, 0, 2, 201), atlas[BorderSlot.BorderL].Bounds);
			Assert.Same(strip, atlas[BorderSlot.CornerLT].Image);
		}

		[Fact]
		public void MeasureSlot_GivesSideGroupsTheirThicknessAndTheContentRectShrinksByIt()
		{
			AdornmentSource source = new EmbeddedResources("Res.", "Arch");
			StockBorderAdornment skin = new StockBorderAdornment(source, null, source, "Arch", null, null);
			BorderPainterBase painter = skin.GetLayout();
			// In the Arch skin the side groups Left and Bottom measure 6x6, the single BorderT
			// slot 3x6 and slot 0 nothing. The content rectangle of (0,0,100,80) therefore shrinks
			// by 6 per side to (6,6,88,68).
			Assert.Equal(new Size(6, 6), painter.MeasureSlot(BorderSlot.Left));
			Assert.Equal(new Size(6, 6), painter.MeasureSlot(BorderSlot.Bottom));
			Assert.Equal(new Size(3, 6), painter.MeasureSlot(BorderSlot.BorderT));
			Assert.Equal(Size.Empty, painter.MeasureSlot(0));
			Rectangle r = new Rectangle(0, 0, 100, 80);
			Assert.True(painter.TryGetContentRect(ref r, false, skin));
			Assert.Equal(new Rectangle(6, 6, 88, 68), r);
		}

		/// <summary>
		/// Reads the non-public instance field named skin. Two borders of one type yield the same
		/// instance, as ColorAndType checks.
		/// </summary>
		static AdornmentPainter PainterOf(ImageBorderType type)
		{
			ImageBorder border = new ImageBorder(type);
			return (AdornmentPainter) typeof(ImageBorder).GetField("skin", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(border);
		}
	}
}
