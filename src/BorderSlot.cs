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
		DockTop = 9,
		DockVertical = 10 | TileVertical,
		DockBottom = 11,
		// Frame of a horizontal docked item: left cap, centre, right cap.
		DockLeft = 12,
		DockHorizontal = 13 | TileHorizontal,
		DockRight = 14,
		// Inner frame of the Mask item: four corners, then the top, left, right and bottom edges.
		InnerCornerLT = 15 | Alternate,
		InnerCornerRT = 16 | Alternate | Right,
		InnerCornerLB = 17 | Alternate | Bottom,
		InnerCornerRB = 18 | Alternate | Bottom | Right,
		InnerBorderT = 19 | Alternate | TileHorizontal,
		InnerBorderL = 20 | Alternate | TileVertical,
		InnerBorderR = 21 | Alternate | TileVertical | Right,
		InnerBorderB = 22 | Alternate | TileHorizontal | Bottom,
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
		Mask = 1,
		// Keeps the widest corners seen in LayoutInfo.widestLeft and widestRight.
		KeepWidestCorners = 2,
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
	/// The state of one frame paint: the run's top (a bottom run's bottom) and the floor it may not
	/// go above, the eight slots of the frame, the back and external colours, the widest corners,
	/// and the heights painted above the bottom run and by it.
	/// </summary>
	internal struct LayoutInfo
	{
		internal int top;
		internal int upperHeight;
		internal BorderSlot cornerLT, borderT, cornerRT, cornerLB, borderB, cornerRB, borderL, borderR;
		internal BorderOptions options;
		internal Color backColor;
		internal Color externalColor;
		internal int widestLeft;
		internal int widestRight;
		internal int minTop;
		internal int bottomHeight;
	}

	/// <summary>
	/// The skin cache of one ImageBorderType: the folder it loads from, the loaded painter and
	/// the mutex that guards drawing through it.
	/// </summary>
	internal struct BorderTypeInfo
	{
		internal ImageBorderType folder;
		internal AdornmentPainter painter;
		internal Mutex mutex;

		internal void SetPainter(AdornmentPainter painter)
		{
			this.painter = painter;
			mutex = new Mutex();
		}
	}
}
