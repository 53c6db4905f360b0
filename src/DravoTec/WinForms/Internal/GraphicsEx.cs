namespace DravoTec.WinForms.Internal
{
   using System;
   using System.Drawing;
   using System.Drawing.Drawing2D;
   using System.Drawing.Imaging;

   /// <summary>
   /// Wraps a Graphics for the adornments; a null image draws nothing. Dispose disposes the
   /// wrapped Graphics, so a caller's Graphics is detached (Graphics = null) first.
   /// </summary>
   public sealed class GraphicsEx : IGraphicsEx, IDisposable
   {
      Graphics graphics;

      public GraphicsEx(Graphics graphics)
      {
         this.graphics = graphics;
      }

      public Graphics Graphics
      {
         get { return graphics; }
         set { graphics = value; }
      }

      public SmoothFlags Smooth
      {
         get { return graphics.SmoothingMode == SmoothingMode.AntiAlias ? SmoothFlags.Lines : 0; }
         set { graphics.SmoothingMode = (value & SmoothFlags.Lines) != 0 ? SmoothingMode.AntiAlias : SmoothingMode.None; }
      }

      /// <summary>
      /// Null removes the clip.
      /// </summary>
      public Region Clip
      {
         set
         {
            if (value == null)
               graphics.ResetClip();
            else
               graphics.Clip = value;
         }
      }

      public void DrawImage(Image image, int x, int y)
      {
         if (image != null)
            graphics.DrawImage(image, new Rectangle(x, y, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
      }

      public void DrawImage(Image image, RectangleF dest)
      {
         if (image != null)
            graphics.DrawImage(image, dest);
      }

      public void DrawImage(Image image, int x, int y, Rectangle source)
      {
         if (image != null)
            graphics.DrawImage(image, new Rectangle(x, y, source.Width, source.Height), source, GraphicsUnit.Pixel);
      }

      /// <summary>
      /// libgdiplus scales a part of an image wrongly, and with a tiling wrap mode paints past
      /// dest: a part to be scaled is scaled here first (nearest pixel), and the draw is clipped.
      /// </summary>
      public void DrawImage(Image image, Rectangle dest, int x, int y, int width, int height, GraphicsUnit unit, ImageAttributes attributes)
      {
         if (image == null || dest.Width <= 0 || dest.Height <= 0)
            return;
         Bitmap source = image as Bitmap, scaled = null;
         if (source != null && (dest.Width != width || dest.Height != height) && width > 0 && height > 0)
         {
            scaled = new Bitmap(dest.Width, dest.Height);
            for (int i = 0; i < dest.Width; i++)
               for (int j = 0; j < dest.Height; j++)
                  scaled.SetPixel(i, j, source.GetPixel(x + i * width / dest.Width, y + j * height / dest.Height));
            image = scaled;
            x = y = 0;
            width = dest.Width;
            height = dest.Height;
         }
         GraphicsState state = graphics.Save();
         graphics.SetClip(dest, CombineMode.Intersect);
         graphics.DrawImage(image, dest, x, y, width, height, unit, attributes);
         graphics.Restore(state);
         if (scaled != null)
            scaled.Dispose();
      }

      public void FillRectangle(Brush brush, Rectangle r)
      {
         graphics.FillRectangle(brush, r);
      }

      public void FillRectangle(Brush brush, int x, int y, int width, int height)
      {
         graphics.FillRectangle(brush, x, y, width, height);
      }

      public void FillRectangles(Brush brush, Rectangle[] rects)
      {
         graphics.FillRectangles(brush, rects);
      }

      public void Dispose()
      {
         if (graphics != null)
            graphics.Dispose();
         graphics = null;
      }
   }
}
