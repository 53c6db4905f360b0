using System;
using System.Drawing;
using System.IO;
using System.Resources;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using Xunit;
using static Adornments.Tests.Pixels;

namespace Adornments.Tests
{
	public class SkinFileTests
	{
		// A frame of 6-pixel corners and 4-pixel edges cut from a 32-pixel mask with a black
		// 2-pixel outer band; its inside (inset 6) is filled with a gradient from the border colour
		// to the ambient Back colour.
		static readonly string Layout = string.Join("\n", new object[] {
			"BorderColor, GradientList", "Fore", "Gradient skin", "",
			2, 2, 2, 2, /* padding */ 0, 0, 0, 0, /* label */ 6, 6, 6, 6, /* margins */ 0, 0, 0, 0, /* icon */ 0, 0, 0, 0, /* radius */ 0,
			/* value */ 0, 0, 0, 0, /* spacing */ 0, /* client */ 0, 0, 0, 0, /* scroll */ 0, 0, 0, 0, /* edges */ 0, /* shadow */ 0, 0, 0, 0, /* items */ 0,
			"Vertical", "Back", 1, 15, 6, 6, 6, 6,
			/* no colour slices; the mask's frame */ -1, 9, 8,
			1, 0, 0, 6, 6, 2, 6, 0, 4, 6, 3, 26, 0, 6, 6, 4, 0, 6, 6, 4,
			5, 26, 6, 6, 4, 6, 0, 26, 6, 6, 7, 6, 26, 4, 6, 8, 26, 26, 6, 6 });

		static string WriteSkin(string layout)
		{
			string path = Path.Combine(Path.GetTempPath(), "gradient.resources");
			Bitmap mask = Canvas(32, 32, Color.Black);
			using (Graphics g = Graphics.FromImage(mask))
				g.FillRectangle(Brushes.White, 2, 2, 28, 28);
			using (ResourceWriter writer = new ResourceWriter(path))
			{
				if (layout != null)
					writer.AddResource("gradient.txt", layout);
				writer.AddResource("ImgBorder.bmp", Canvas(32, 32, Color.Gray));
				writer.AddResource("ImgMask.bmp", mask);
			}
			return path;
		}

		[Fact]
		public void SkinFile_DrawsHostedWithItsColourSourceGradientAndBands()
		{
			ImageBorder border = new ImageBorder(WriteSkin(Layout));
			TestHost host = new TestHost();
			host.Colors[ElementColor.Fore] = Color.Green;
			host.Colors[ElementColor.Back] = Color.Yellow;
			((IAdornment) border).Host = host;
			Assert.Equal(ElementColor.Fore, host.LastElementColor);

			using (Bitmap bmp = ImageBorderTests.Draw(border, Color.Blue))
			{
				Assert.Equal(Color.Blue.ToArgb(), At(bmp, 10, 50));
				Assert.Equal(Color.Green.ToArgb(), At(bmp, 13, 50));
				Assert.True(bmp.GetPixel(60, 17).G < 150 && bmp.GetPixel(60, 17).R < 40);
				Assert.True(bmp.GetPixel(60, 82).R > 220);
			}

			ImageSlice corner = ((StockBorderAdornment) typeof(ImageBorder).GetField("skin", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(border)).MaskImages[BorderSlot.CornerLT];
			((IDisposable) border).Dispose();
			Assert.ThrowsAny<ArgumentException>(() => corner.Image.Width);
		}

		// Under MaskScale the tiled mask edges keep their own size though the skin has no colour slices.
		[Fact]
		public void MaskScale_TilesTheMaskEdgesWithoutColourSlices()
		{
			string layout = ("MaskScale, " + Layout).Replace("\n6\n6\n6\n6\n0\n0\n0\n0\n", "\n6\n6\n6\n6\n4\n4\n4\n4\n");
			ImageBorder border = new ImageBorder(WriteSkin(layout));
			TestHost host = new TestHost();
			host.Colors[ElementColor.Fore] = Color.Green;
			((IAdornment) border).Host = host;
			using (Bitmap bmp = ImageBorderTests.Draw(border, Color.Blue))
			{
				Assert.Equal(Color.Green.ToArgb(), At(bmp, 60, 13));
				Assert.Equal(Color.Green.ToArgb(), At(bmp, 13, 50));
			}
		}

		[Fact]
		public void SkinFile_OfAnotherKindOrWithoutALayoutThrows()
		{
			Assert.ThrowsAny<Exception>(() => new ImageBorder("skin.png"));
			Assert.ThrowsAny<Exception>(() => new ImageBorder(WriteSkin(null)));
		}
	}
}
