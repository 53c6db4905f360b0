using System;
using System.Drawing;
using System.Threading;

namespace DravoTec.WinForms.Adornments
{
	/// <summary>
	/// A piece of a skin: the low five bits are its index in the slice tables, the bits above
	/// are flags. Indexes 15 to 22 hold the inner frame that the stock Round and Square sets
	/// supply; Top, Bottom, Left, Right and Middle alone (index 0) name a side group.
	/// </summary>
	[Flags]
	internal enum BorderSlot
	{
		CornerLT = 1,
		BorderT = 2 | TileHorizontal,
		CornerRT = 3 | Right,
		BorderL = 4 | TileVertical,
		BorderR = 5 | TileVertical | Right,
		CornerLB = 6 | Bottom,
		BorderB = 7 | TileHorizontal | Bottom,
		CornerRB = 8 | Bottom | Right,
		// Frame of a vertical docked item: top cap, middle, bottom cap.
		at = 9,
		au = 10 | TileVertical,
		av = 11,
		// Frame of a horizontal docked item: left cap, centre, right cap.
		aw = 12,
		ax = 13 | TileHorizontal,
		ay = 14,
		// Inner frame of the Mask item: four corners, then the top, left, right and bottom edges.
		az = 15 | Alternate,
		a0 = 16 | Alternate | Right,
		a1 = 17 | Alternate | Bottom,
		a2 = 18 | Alternate | Bottom | Right,
		a3 = 19 | Alternate | TileHorizontal,
		a4 = 20 | Alternate | TileVertical,
		a5 = 21 | Alternate | TileVertical | Right,
		a6 = 22 | Alternate | TileHorizontal | Bottom,
		// The outside of the four corners, painted in the external colour.
		OuterTopLeft = 23,
		OuterTopRight = 24 | Right,
		OuterBottomLeft = 25 | Bottom,
		OuterBottomRight = 26 | Bottom | Right,
		FirstTile = CornerLT,
		Alternate = 32,
		TileHorizontal = 64,
		TileVertical = 128,
		Top = 256,
		Bottom = 512,
		Left = 1024,
		Right = 2048,
		Middle = 4096,
	}

	[Flags]
	internal enum BorderOptions
	{
		a = 1,
		// Keeps the widest corners seen in LayoutInfo.o and p.
		b = 2,
	}

	[Flags]
	internal enum PainterFlags
	{
		InternalRect = 1,
		InternalRectExtra = 2,
		InternalRectObj = 4,
		RoundedRectStock = 8,
		RoundedRectCustom = 16,
		ExtractBitmaps = 32,
		MaskScale = 64,
		MaskExternal = 128,
		AdvancedDib = 256,
		InternalLine = 512,
		BorderColor = 1024,
		GradientList = 2048,
		ExternalCorners = 4096,
	}

	[Flags]
	internal enum SegmentKind
	{
		AnchorLeft = 1,
		StretchWidth = 2,
		AnchorTop = 4,
		StretchHeight = 8,
	}

	/// <summary>
	/// One segment laid out against a rectangle by BorderPainterBase.LayoutSides.
	/// </summary>
	internal struct BorderMetrics
	{
		internal SegmentKind flags;
		internal int width;
		internal int right;
		internal int height;
		internal int bottom;
	}

	/// <summary>
	/// The state of one frame paint: a is the top of the current run, c to j its slots, k the
	/// options, l and m the back and external colours, o and p the widest corners, q the floor
	/// of the bottom run, b and cg the heights painted.
	/// </summary>
	internal struct LayoutInfo
	{
		internal int a;
		internal int b;
		internal BorderSlot c, d, e, f, g, h, i, j;
		internal BorderOptions k;
		internal Color l;
		internal Color m;
		internal int o;
		internal int p;
		internal int q;
		internal int cg;
	}

	/// <summary>
	/// The skin cache of one ImageBorderType: c is the folder it loads from, cf the loaded
	/// painter and b the mutex that guards drawing through it.
	/// </summary>
	internal struct BorderTypeInfo
	{
		internal ImageBorderType c;
		internal AdornmentPainter cf;
		internal Mutex b;

		internal void a(AdornmentPainter painter)
		{
			cf = painter;
			b = new Mutex();
		}
	}
}
