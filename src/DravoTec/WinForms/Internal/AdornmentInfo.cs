namespace DravoTec.WinForms.Internal
{
   using System;
   using System.Drawing;

   /// <summary>
   /// What the host tells an adornment about the area it draws.
   /// </summary>
   public struct AdornmentInfo
   {
      public Color clrExternal;
      public Color clrBack;
      public bool bNoBack;
      public bool bNoAdornment;
      /// <summary>The DockArea of a docked item, as an int.</summary>
      public int nParam;
      public DockBorder dockBorder;
      public IAdornment adornmentOutside;
      public IAdornment adornmentBack;
      public IAdornmentHost host;
      public Point ptOffset;
      /// <summary>The back rectangle left after the frame; docked items reduce it.</summary>
      public Rectangle rBack;
   }

   /// <summary>
   /// The state of one paint pass.
   /// </summary>
   public struct PaintInfo
   {
      public IAdornment adornment;
      public IGraphicsEx gx;
      public AdornmentInfo adornmentInfo;
      public PaintBarFlags paintBar;
      public IAdornment adornmentBack;
   }

   public enum AdornmentItem
   {
      None,
      Background,
      Adornment,
      Mask,
      Item,
      Tab,
      Bar,
   }

   [Flags]
   public enum AdornmentFlags
   {
      None = 0,
      Handled = 1,
      RaiseFrameSize = 8,
      LowerClientArea = 16,
      Back = 32,
      AdjustFrameLayout = 64,
      Client = 128,
   }

   /// <summary>
   /// The host's own element ids; the skins name them by number.
   /// </summary>
   public enum AdornmentElement
   {
   }

   public enum ElementColor
   {
      Legend,
      Line,
      Fore,
      Back,
      WhiteBackground,
   }

   /// <summary>
   /// Bit 4 asks for the back of a client-docked border, bit 256 for offscreen frame runs.
   /// </summary>
   [Flags]
   public enum PaintBarFlags
   {
      AbsoluteCoords = 1,
      InnerRect = 2,
      HighRes = 8,
      Chart = 16,
   }

   [Flags]
   public enum SmoothFlags
   {
      Lines = 1,
   }

   [Flags]
   public enum ObjFlags
   {
      Collection = 1,
      NoTypeName = 2,
   }

   /// <summary>
   /// Outer and Inner select the layers; each style value carries its layer bit.
   /// </summary>
   [Flags]
   public enum BorderCoreType
   {
      Outer = 1,
      Inner = 2,
      RaisedOuter = Outer | 4,
      SunkenOuter = Outer | 8,
      RaisedInner = Inner | 16,
      SunkenInner = Inner | 32,
      DarkOuter = Outer | 64,
      LightOuter = Outer | 128,
      Flat = 256,
   }

   [Flags]
   public enum BorderCoreFlag
   {
      Left = 1,
      Top = 2,
      Right = 4,
      Bottom = 8,
      Rect = Left | Top | Right | Bottom,
      Middle = 16,
      Adjust = 32,
      Swap = 64,
   }
}
