namespace DravoTec.WinForms.Internal
{
   using System;
   using System.Drawing;
   using System.Drawing.Imaging;

   /// <summary>
   /// An adornment (border or background) that a host lays out and draws.
   /// </summary>
   public interface IAdornment : IDisposable
   {
      AdornmentFlags Draw(AdornmentItem item, IGraphicsEx gx, ref Rectangle r, ref AdornmentInfo info, ref PaintInfo pi);
      void RecalcLayout(AdornmentItem item, ref Rectangle rect, ref Rectangle innerRect, int nParam);
      void GetInternalOffset(IAdornment adornment, DockArea edge, out int pos, out int size);
      AdornmentFlags Flags { get; }
      IAdornmentHost Host { get; set; }
      Color Color { get; set; }
   }

   /// <summary>
   /// An object that saves (writing true) or loads its settings through a caller's IPersistBase.
   /// </summary>
   public interface IPersistable
   {
      void Serialize(bool writing, IPersistBase persist);
   }

   /// <summary>
   /// The caller's store. On writing each call stores the value (a store may skip it when it
   /// equals the default); on reading it returns or sets the stored value, or the default when
   /// nothing is stored.
   /// </summary>
   public interface IPersistBase
   {
      Enum Serialize(string name, Enum value, Enum defaultValue);
      object Serialize(string name, object value, object defaultValue, ObjFlags flags);
      void Serialize(string name, ref Color value);
      void Serialize(string name, ref bool value, bool defaultValue);
      void Serialize(string name, ref int value, int defaultValue);
      void Serialize(string name, ref float value, float defaultValue);
      void Serialize(string name, ref Image value);
   }

   /// <summary>
   /// The chart that hosts the adornments.
   /// </summary>
   public interface IAdornmentHost
   {
      IFrameAmbient FrameAmbient { get; }
      void OnAdornmentDirty(bool layout, bool frame);
      void SetElementInfo(AdornmentElement element, ElementColor color);
      void DrawElement(IGraphicsEx gx, AdornmentElement element, ref Rectangle r);
   }

   /// <summary>
   /// The host's ambient settings; the adornments read its colours through IAmbientDisplay.
   /// </summary>
   public interface IFrameAmbient
   {
   }

   public interface IAmbientDisplay
   {
      Color GetElementColor(ElementColor element);
   }

   public interface IGraphicsEx
   {
      Graphics Graphics { get; set; }
      SmoothFlags Smooth { get; set; }
      Region Clip { set; }
      void DrawImage(Image image, int x, int y);
      void DrawImage(Image image, RectangleF dest);
      void DrawImage(Image image, int x, int y, Rectangle source);
      void DrawImage(Image image, Rectangle dest, int x, int y, int width, int height, GraphicsUnit unit, ImageAttributes attributes);
      void FillRectangle(Brush brush, Rectangle r);
      void FillRectangle(Brush brush, int x, int y, int width, int height);
      void FillRectangles(Brush brush, Rectangle[] rects);
   }

   /// <summary>
   /// Draws and measures the pieces of a frame by their alignment.
   /// </summary>
   public interface IBorderPainter
   {
      void DrawCorner(Graphics graphics, Point location, ContentAlignment alignment);
      void DrawMiddle(Graphics graphics, Rectangle bounds, ContentAlignment alignment);
      Size GetSize(ContentAlignment alignment);
   }
}
