/*
 * Draws and measures 3D-style rectangle borders of one or two 1-pixel layers, with all edge
 * colours derived from one base colour. DrawEdge computes shadow and highlight shades, then calls
 * DrawOuterBorder and DrawInnerBorder in the order set by the Swap flag. Each of those picks a
 * top-left and a bottom-right colour, strokes the selected sides through FillBorderSides, and
 * shrinks the working rectangle through CalcEdge by one pixel per selected side. With a null
 * graphics object the helpers only shrink the rectangle, which gives the inner area without
 * drawing.
 */
namespace DravoTec.WinForms.Internal
{
   using System;
   using System.Drawing;

   /// <summary>
   /// Provides extra functions for drawing a fully customizable border around an arbitrary <see cref="Rectangle"/>.
   /// </summary>
   public struct SimpleBorderCore
   {
      /// <summary>
      /// Calculates the size of a given thickness of edges for a given rectangle.
      /// </summary>
      /// <param name="r">The rectangle parameter. It will return the reduced rectangle.</param>
      /// <param name="wEdge">The desired edge selector.</param>
      /// <param name="wFlags">The flags to modify the operation.</param>
      /// <param name="bFlat">When true, the right and bottom edges also move the origin of the rectangle.</param>
      public static void CalcEdge(ref Rectangle r, BorderCoreType wEdge, BorderCoreFlag wFlags, bool bFlat)
      {
         // thickness counts the selected layers, so it is 0, 1 or 2 pixels.
         int thickness = 0;
         if ((wEdge & BorderCoreType.Outer) != 0)
         {
            thickness++;
         }
         if ((wEdge & BorderCoreType.Inner) != 0)
         {
            thickness++;
         }
         // Rect must have all its bits set to take this path, which trims every side; for example
         // (0,0,10,10) with both layers becomes (2,2,6,6).
         if ((wFlags & BorderCoreFlag.Rect) == BorderCoreFlag.Rect)
         {
            r.Inflate(-thickness, -thickness);
            return;
         }
         if ((wFlags & BorderCoreFlag.Left) != 0)
         {
            r.X += thickness;
            r.Width -= thickness;
         }
         if ((wFlags & BorderCoreFlag.Top) != 0)
         {
            r.Y += thickness;
            r.Height -= thickness;
         }
         // A Flat edge trims only the left and top sides, matching FillBorderSides, which skips
         // the right and bottom strokes for Flat.
         if ((wEdge & BorderCoreType.Flat) != 0)
         {
            return;
         }
         if ((wFlags & BorderCoreFlag.Right) != 0)
         {
            // With bFlat, the origin also moves by the right or bottom thickness. For example, x 0
            // and width 10 with one layer on the right become x 1 and width 9.
            if (bFlat)
            {
               r.X += thickness;
            }
            r.Width -= thickness;
         }
         if ((wFlags & BorderCoreFlag.Bottom) != 0)
         {
            if (bFlat)
            {
               r.Y += thickness;
            }
            r.Height -= thickness;
         }
      }
      internal static void DrawOuterBorder(IGraphicsEx gx, ref Rectangle rect, BorderCoreType edge, BorderCoreFlag flags, Color baseColor, Color shadow, Color darkShadow, Color highlight, Color light)
      {
         Color topLeft;
         Color bottomRight;
         // The styles are tested in the order raised, sunken, dark, light, each needing its full
         // mask, so the first full match wins; with no match both sides get the base colour.
         if ((edge & BorderCoreType.RaisedOuter) == BorderCoreType.RaisedOuter)
         {
            topLeft = highlight;
            bottomRight = darkShadow;
         }
         else if ((edge & BorderCoreType.SunkenOuter) == BorderCoreType.SunkenOuter)
         {
            topLeft = shadow;
            bottomRight = highlight;
         }
         else if ((edge & BorderCoreType.DarkOuter) == BorderCoreType.DarkOuter)
         {
            topLeft = shadow;
            bottomRight = topLeft;
         }
         else if ((edge & BorderCoreType.LightOuter) == BorderCoreType.LightOuter)
         {
            topLeft = highlight;
            bottomRight = topLeft;
         }
         else
         {
            topLeft = baseColor;
            bottomRight = topLeft;
         }
         // A null gx skips drawing but still shrinks rect, so callers can measure without a
         // device.
         if (gx != null)
         {
            SimpleBorderCore.FillBorderSides(gx, rect, topLeft, bottomRight, flags, edge);
         }
         SimpleBorderCore.CalcEdge(ref rect, BorderCoreType.Outer, flags, false);
      }
      internal static void DrawInnerBorder(IGraphicsEx gx, ref Rectangle rect, BorderCoreType edge, BorderCoreFlag flags, Color baseColor, Color shadow, Color darkShadow, Color highlight, Color light)
      {
         Color topLeft;
         Color bottomRight;
         if ((edge & BorderCoreType.RaisedInner) == BorderCoreType.RaisedInner)
         {
            // A raised inner layer under a raised outer one uses the softer light tone, so the two
            // top-left lines differ.
            if ((edge & BorderCoreType.RaisedOuter) == BorderCoreType.RaisedOuter)
            {
               topLeft = light;
            }
            else
            {
               topLeft = highlight;
            }
            bottomRight = shadow;
         }
         else
         {
            // Any inner style that is not fully raised is drawn sunken: dark shadow on the
            // top-left, and light instead of highlight when the outer layer is sunken.
            topLeft = darkShadow;
            if ((edge & BorderCoreType.SunkenOuter) == BorderCoreType.SunkenOuter)
            {
               bottomRight = light;
            }
            else
            {
               bottomRight = highlight;
            }
         }
         if (gx != null)
         {
            SimpleBorderCore.FillBorderSides(gx, rect, topLeft, bottomRight, flags, edge);
         }
         SimpleBorderCore.CalcEdge(ref rect, BorderCoreType.Inner, flags, false);
      }
      /// <summary>
      /// Draws the desired edges around a rectangle.
      /// </summary>
      /// <param name="gx">The <see cref="IGraphicsEx"/> device context.</param>
      /// <param name="rSrc">The rectangle, including area for all desired edges; when adjusting, it will return the available inner area.</param>
      /// <param name="wEdge">The desired edge selector.</param>
      /// <param name="wFlags">The flags to modify the operation.</param>
      /// <param name="clr">The base color from which the edge colors are derived.</param>
      /// <param name="bForceSystem">Reserved.</param>
      public static void DrawEdge(IGraphicsEx gx, ref Rectangle rSrc, BorderCoreType wEdge, BorderCoreFlag wFlags, Color clr, bool bForceSystem)
      {
         Color shadow;
         Color darkShadow;
         Color highlight;
         Color light;
         SimpleBorderCore.GetEdgeColors(clr, out shadow, out darkShadow, out highlight, out light);
         // Drawing works on a copy, and rSrc receives the inner area only when Adjust is set.
         Rectangle rectangle = rSrc;
         // Swap draws the inner layer before the outer one. When both layers are present, the
         // rectangle is first pulled in by one pixel on the axis across the drawn side, vertically
         // when Left is set and horizontally otherwise, and then restored before the outer pass.
         // Because DrawInnerBorder has already shrunk it, the outer layer is stroked inside the
         // inner one.
         if ((wFlags & BorderCoreFlag.Swap) != 0)
         {
            if ((wEdge & BorderCoreType.Inner) != 0)
            {
               if ((wEdge & BorderCoreType.Outer) != 0)
               {
                  if ((wFlags & BorderCoreFlag.Left) != 0)
                  {
                     rectangle.Inflate(0, -1);
                  }
                  else
                  {
                     rectangle.Inflate(-1, 0);
                  }
               }
               SimpleBorderCore.DrawInnerBorder(gx, ref rectangle, wEdge, wFlags, clr, shadow, darkShadow, highlight, light);
               if ((wEdge & BorderCoreType.Outer) != 0)
               {
                  if ((wFlags & BorderCoreFlag.Left) != 0)
                  {
                     rectangle.Inflate(0, 1);
                  }
                  else
                  {
                     rectangle.Inflate(1, 0);
                  }
               }
            }
            if ((wEdge & BorderCoreType.Outer) != 0)
            {
               SimpleBorderCore.DrawOuterBorder(gx, ref rectangle, wEdge, wFlags, clr, shadow, darkShadow, highlight, light);
            }
         }
         else
         {
            if ((wEdge & BorderCoreType.Outer) != 0)
            {
               SimpleBorderCore.DrawOuterBorder(gx, ref rectangle, wEdge, wFlags, clr, shadow, darkShadow, highlight, light);
            }
            if ((wEdge & BorderCoreType.Inner) != 0)
            {
               SimpleBorderCore.DrawInnerBorder(gx, ref rectangle, wEdge, wFlags, clr, shadow, darkShadow, highlight, light);
            }
         }
         // Middle fills whatever area remains after the borders with the base colour. This call
         // uses gx directly, so Middle needs a non-null gx.
         if ((wFlags & BorderCoreFlag.Middle) != 0)
         {
            SolidBrush solidBrush = new SolidBrush(clr);
            gx.FillRectangle(solidBrush, rectangle);
            solidBrush.Dispose();
         }
         if ((wFlags & BorderCoreFlag.Adjust) != 0)
         {
            rSrc = rectangle;
         }
      }
      internal static void FillBorderSides(IGraphicsEx gx, Rectangle rect, Color topLeftColor, Color bottomRightColor, BorderCoreFlag flags, BorderCoreType edge)
      {
         SolidBrush topLeftBrush = new SolidBrush(topLeftColor);
         SolidBrush bottomRightBrush = new SolidBrush(bottomRightColor);
         int left = rect.X;
         int top = rect.Y;
         // right and bottom are the last pixel column and row inside rect, not one past them.
         int right = rect.Right - 1;
         int bottom = rect.Bottom - 1;
         int width = rect.Width - 1;
         int height = rect.Height - 1;
         // In full-rectangle mode, the left and top lines are height and width pixels long, and
         // the bottom line gets one extra pixel to reach the corner. For (0,0,10,10), the top
         // covers x 0–8 and the bottom covers x 0–9 at y 9.
         if ((flags & BorderCoreFlag.Rect) == BorderCoreFlag.Rect)
         {
            gx.FillRectangle(topLeftBrush, left, top, 1, height);
            gx.FillRectangle(topLeftBrush, left, top, width, 1);
            gx.FillRectangle(bottomRightBrush, right, top, 1, height);
            gx.FillRectangle(bottomRightBrush, left, bottom, width + 1, 1);
         }
         else
         {
            if ((flags & BorderCoreFlag.Left) != 0)
            {
               // Swap moves the left stroke onto the right column. It also leaves the original
               // left in right, so a later Right stroke lands on the left side; Top and Bottom
               // trade places the same way.
               if ((flags & BorderCoreFlag.Swap) != 0)
               {
                  int swap = left;
                  left = right;
                  right = swap;
               }
               gx.FillRectangle(topLeftBrush, left, top, 1, height);
            }
            if ((flags & BorderCoreFlag.Top) != 0)
            {
               if ((flags & BorderCoreFlag.Swap) != 0)
               {
                  int swap = top;
                  top = bottom;
                  bottom = swap;
               }
               gx.FillRectangle(topLeftBrush, left, top, width, 1);
            }
            // Flat edges draw only the top-left strokes, matching the trim done in CalcEdge.
            if ((edge & BorderCoreType.Flat) == 0)
            {
               if ((flags & BorderCoreFlag.Right) != 0)
               {
                  gx.FillRectangle(bottomRightBrush, right, top, 1, height);
               }
               if ((flags & BorderCoreFlag.Bottom) != 0)
               {
                  gx.FillRectangle(bottomRightBrush, left, bottom, width + 1, 1);
               }
            }
         }
         topLeftBrush.Dispose();
         bottomRightBrush.Dispose();
      }
      private static void GetShadowColors(Color color, out Color shadow, out Color darkShadow)
      {
         // Adding one before scaling lets a channel of 255 map to 192 and 128. For example, 192
         // becomes 193, giving 144 for shadow and 96 for dark shadow. The result is always opaque,
         // whatever the input alpha.
         int red = color.R + 1;
         int green = color.G + 1;
         int blue = color.B + 1;
         shadow = Color.FromArgb(red * 3 / 4, green * 3 / 4, blue * 3 / 4);
         darkShadow = Color.FromArgb(red / 2, green / 2, blue / 2);
      }
      private static void GetHighlightColors(Color color, out Color highlight, out Color light)
      {
         int r = color.R;
         int g = color.G;
         int b = color.B;
         // Each channel grows by a third for highlight and by a seventh for light, capped at 255;
         // for example, 192 gives 255 and 219. A zero channel stays zero, so black yields black
         // highlights.
         highlight = Color.FromArgb(Math.Min(255, r + r / 3), Math.Min(255, g + g / 3), Math.Min(255, b + b / 3));
         light = Color.FromArgb(Math.Min(255, r + r / 7), Math.Min(255, g + g / 7), Math.Min(255, b + b / 7));
      }
      private static void GetEdgeColors(Color color, out Color shadow, out Color darkShadow, out Color highlight, out Color light)
      {
         // Both helpers use only the RGB channels of color, so all four derived shades are opaque.
         SimpleBorderCore.GetShadowColors(color, out shadow, out darkShadow);
         SimpleBorderCore.GetHighlightColors(color, out highlight, out light);
      }
   }
}
