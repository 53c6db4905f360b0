/*
 * Loads a painter's layout settings from a named text resource into public fields, which
 * subclasses then turn into a BorderPainterBase through GetLayout. LoadFromResource reads every
 * value in one fixed order from the shared AdornmentSource, so the field order in the resource
 * must match the read order exactly. Optional blocks are read only when PainterFlags says so.
 * Subclasses can append their own trailing values through ReadExtra, and ReadFlags lets callers
 * look at just the flags without loading the rest.
 */
namespace DravoTec.WinForms.Adornments
{
   using System;
   using System.Drawing;
   using System.Drawing.Drawing2D;

   using Internal;
   internal abstract class AdornmentPainter : IDisposable
   {
      internal Rectangle MarginBounds;
      internal Rectangle BorderBounds;
      internal Rectangle PaddingBounds;
      internal Rectangle ShadowBounds;
      internal Rectangle LabelBounds;
      internal Rectangle ValueBounds;
      internal Rectangle IconBounds;
      internal int CornerRadius;
      internal int Spacing;
      internal string Caption;
      internal string Title;
      internal PainterFlags Flags;
      internal AdornmentElementDrawer[] Items;
      internal BorderMetrics[] Edges;
      internal Rectangle ClientBounds;
      internal Rectangle ScrollBounds;
      internal SimpleBorderType BorderStyle;
      internal BorderMetrics[] Segments;
      internal LinearGradientMode GradientMode;
      internal ElementColor GradientColor;
      internal Color BorderColor;
      internal ElementColor ColorSource;
      public abstract void Dispose();
      public abstract BorderPainterBase GetLayout();
      public AdornmentPainter()
      {
         // Legend stays the colour source unless the resource supplies an element-colour name
         // instead of a comma-separated colour.
         this.ColorSource = ElementColor.Legend;
      }
      /// <summary>
      /// Consumes four integers in x, y, width, height order, so any change here shifts every later
      /// read in LoadFromResource.
      /// </summary>
      internal static Rectangle ReadRectangle(AdornmentSource source)
      {
         int x = source.ReadInt32();
         int y = source.ReadInt32();
         int width = source.ReadInt32();
         int height = source.ReadInt32();
         return new Rectangle(x, y, width, height);
      }
      /// <summary>
      /// Accepts "R,G,B" as opaque or "A,R,G,B" with alpha first; for example "128,255,0,0" gives
      /// half-transparent red. A null or empty string gives Transparent, any other part count gives
      /// Empty, non-numeric parts make int.Parse throw, and values outside 0–255 make
      /// Color.FromArgb throw.
      /// </summary>
      internal static Color ParseColor(string text)
      {
         if (text == null || text.Length == 0)
         {
            return Color.Transparent;
         }
         string[] parts = text.Split(new char[]
         {
            ','
         });
         int alpha;
         int index;
         // Three parts give an opaque colour.
         if (parts.Length == 3)
         {
            index = 0;
            alpha = 255;
         }
         else if (parts.Length == 4)
         {
            index = 1;
            alpha = int.Parse(parts[0]);
         }
         else
         {
            return Color.Empty;
         }
         // index starts at 0 or 1 so the same three reads skip the alpha part when it is present.
         int red = int.Parse(parts[index++]);
         int green = int.Parse(parts[index++]);
         int blue = int.Parse(parts[index++]);
         return Color.FromArgb(alpha, red, green, blue);
      }
      internal static Color ReadColor(AdornmentSource source)
      {
         return AdornmentPainter.ParseColor(source.ReadString());
      }
      /// <summary>
      /// Reads a count, then five integers per entry: kind first, then width, right, height and
      /// bottom. A count of zero yields null, not an empty array.
      /// </summary>
      internal static BorderMetrics[] ReadSegments(AdornmentSource source)
      {
         int count = source.ReadInt32();
         if (count == 0)
         {
            return null;
         }
         BorderMetrics[] array = new BorderMetrics[count];
         for (int index = 0; index < count; index++)
         {
            array[index].flags = (SegmentKind)source.ReadInt32();
            array[index].width = source.ReadInt32();
            array[index].right = source.ReadInt32();
            array[index].height = source.ReadInt32();
            array[index].bottom = source.ReadInt32();
         }
         return array;
      }
      /// <summary>
      /// Parses case-insensitively, and Enum.Parse also accepts comma-separated names, so a flags
      /// value such as "BorderColor, GradientList" combines bits.
      /// </summary>
      private static Enum ReadEnum(AdornmentSource source, Type enumType)
      {
         string text = source.ReadString();
         return (Enum)Enum.Parse(enumType, text, true);
      }
      /// <summary>
      /// When source is null, or the resolved path is not found, the method returns early and every
      /// field keeps its current value.
      /// </summary>
      protected void LoadFromResource(AdornmentSource source, string name, string path)
      {
         if (source == null)
         {
            return;
         }
         if (path == null)
         {
            path = source.GetResourcePath(null, name, ".txt", ResourceLocator.ResourceAssembly);
         }
         if (!source.HasResource(path))
         {
            return;
         }
         this.Flags = (PainterFlags)AdornmentPainter.ReadEnum(source, typeof(PainterFlags));
         if ((this.Flags & PainterFlags.InternalRectObj) != 0)
         {
            this.BorderStyle = (SimpleBorderType)AdornmentPainter.ReadEnum(source, typeof(SimpleBorderType));
         }
         // A value with no comma is taken as an ElementColor name and stored in ColorSource; one
         // with a comma is parsed as a literal colour into BorderColor, so only one of the two
         // changes.
         if ((this.Flags & PainterFlags.BorderColor) != 0)
         {
            string text = source.ReadString();
            if (text.IndexOf(',') == -1)
            {
               this.ColorSource = (ElementColor)Enum.Parse(typeof(ElementColor), text, true);
            }
            else
            {
               this.BorderColor = AdornmentPainter.ParseColor(text);
            }
         }
         this.Title = source.ReadString();
         this.Caption = source.ReadString();
         this.BorderBounds = AdornmentPainter.ReadRectangle(source);
         this.PaddingBounds = AdornmentPainter.ReadRectangle(source);
         this.LabelBounds = AdornmentPainter.ReadRectangle(source);
         this.MarginBounds = AdornmentPainter.ReadRectangle(source);
         this.IconBounds = AdornmentPainter.ReadRectangle(source);
         this.CornerRadius = source.ReadInt32();
         this.ValueBounds = AdornmentPainter.ReadRectangle(source);
         this.Spacing = source.ReadInt32();
         this.ClientBounds = AdornmentPainter.ReadRectangle(source);
         this.ScrollBounds = AdornmentPainter.ReadRectangle(source);
         this.Edges = AdornmentPainter.ReadSegments(source);
         this.ShadowBounds = AdornmentPainter.ReadRectangle(source);
         // A count of zero leaves Items as it was. Otherwise each AdornmentElementDrawer reads its
         // own data from the same source in turn.
         int count = source.ReadInt32();
         if (count != 0)
         {
            this.Items = new AdornmentElementDrawer[count];
            int index = 0;
            while (index < count)
            {
               this.Items[index] = new AdornmentElementDrawer(source);
               index++;
            }
         }
         // The gradient block comes after the items, so its presence depends only on the flags
         // read first.
         if ((this.Flags & PainterFlags.GradientList) != 0)
         {
            this.GradientMode = (LinearGradientMode)AdornmentPainter.ReadEnum(source, typeof(LinearGradientMode));
            this.GradientColor = (ElementColor)AdornmentPainter.ReadEnum(source, typeof(ElementColor));
            this.Segments = AdornmentPainter.ReadSegments(source);
         }
         // Runs before Close so that subclass data at the end of the resource is read from the
         // same open source.
         this.ReadExtra(source);
         // Closes the source opened by HasResource(path); it runs only when the open succeeded.
         source.Close();
      }
      protected virtual void ReadExtra(AdornmentSource source)
      {
      }
      /// <summary>
      /// Reads only the flags, then skips the border-style string when present, and closes the
      /// source. It returns 0 when the resource is missing; resolvedPath is always set to null.
      /// </summary>
      public static PainterFlags ReadFlags(AdornmentSource source, string path, out string resolvedPath)
      {
         PainterFlags painterFlags = 0;
         resolvedPath = null;
         if (source.HasResource(path))
         {
            painterFlags = (PainterFlags)AdornmentPainter.ReadEnum(source, typeof(PainterFlags));
            if ((painterFlags & PainterFlags.InternalRectObj) != 0)
            {
               source.ReadString();
            }
            source.Close();
         }
         return painterFlags;
      }
   }
}
