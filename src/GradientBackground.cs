/*
 * Paints a gradient as a background adornment. The host first calls RecalcLayout, which stores the
 * inner rectangle. Draw then builds a GDI+ gradient brush laid out over that rectangle, or over
 * the drawing rectangle, and fills the drawing rectangle with it. Colours live in a
 * ColorCollection: three or more become a multi-stop ColorBlend, while two or fewer give a
 * start/end pair that optional positions and factors, or EffectArea defaults, shape into a Blend.
 * Empty end colours fall back to the host's ambient fore and back colours. Every public setter
 * tells the host through OnAdornmentDirty.
 */
namespace DravoTec.WinForms.Adornments {
   using System;
   using System.Collections;
   using System.ComponentModel;
   using System.Drawing;
   using System.Drawing.Drawing2D;
   using DravoTec.WinForms.Internal;

   /// <summary>
   /// Gradient adornment whose colours, stops, type, angle and effect area are persisted through
   /// IPersistable and read on each Draw call.
   /// </summary>
   [TypeConverter(typeof(InstanceDescriptorConverter))]
   public class GradientBackground             : MarshalByRefObject, IAdornment, IPersistable, IBackgroundAdornment {
      /// <summary>
      /// Default percentage of the gradient length over which the start colour reaches the end
      /// colour when no factors are stored.
      /// </summary>
      const int                              DEFAULT_EFFECT_AREA = 20;
      /// <summary>
      /// Default angle in degrees, used only by GradientType.Angled.
      /// </summary>
      const float                            DEFAULT_ANGLE = 45.0f;

      /// <summary>
      /// Ordered colours; index 0 is the start colour and the last index is the end colour once
      /// there are at least two.
      /// </summary>
      ColorCollection                        colors;
      /// <summary>
      /// Optional stop positions, created lazily by the Position getter; null means Draw derives
      /// them.
      /// </summary>
      FloatCollection                        positions;
      /// <summary>
      /// Optional blend factors paired with positions, created lazily by the Factor getter.
      /// </summary>
      FloatCollection                        factor;
      /// <summary>
      /// Inner rectangle saved by RecalcLayout; when empty, Draw lays the gradient out over the
      /// drawing rectangle instead.
      /// </summary>
      Rectangle                              innerRect;
      IAdornmentHost                         host;
      GradientType                           type;
      float                                  angle;
      int                                    effectArea;

      public GradientBackground() : this(GradientType.Vertical) {}

      public GradientBackground(GradientType type) {
         colors                              = new ColorCollection();
         this.type                           = type;
         angle                               = DEFAULT_ANGLE;
         effectArea                          = DEFAULT_EFFECT_AREA;
      }

      public override string ToString() {
         return "Gradient";
      }

      #region IPersistable Members

      /// <summary>
      /// The writing flag is not read here; each field is handed to ps under a name with its
      /// default, and the non-ref calls replace the field with what ps returns.
      /// </summary>
      void IPersistable.Serialize           (bool writing, IPersistBase ps) {
         type                                = (GradientType)ps.Serialize( "Type", type, GradientType.Vertical);
         ps.Serialize                        ("Angle",       ref angle,          DEFAULT_ANGLE);
         ps.Serialize                        ("EffectArea",  ref effectArea,     DEFAULT_EFFECT_AREA);
         colors                              = (ColorCollection)ps.Serialize( "Colors",   colors,   null, ObjFlags.Collection | ObjFlags.NoTypeName);
         positions                           = (FloatCollection)ps.Serialize( "Position", positions,  null, ObjFlags.Collection | ObjFlags.NoTypeName);
         factor                              = (FloatCollection)ps.Serialize( "Factor",   factor,     null, ObjFlags.Collection | ObjFlags.NoTypeName);
      }

      #endregion

      #region IAdornment Implementation

      void IAdornment.RecalcLayout          (AdornmentItem item, ref Rectangle rect, ref Rectangle innerRect, int side) {
         // Only the inner rectangle is kept; Draw needs it later to place the gradient, and rect
         // is left unchanged.
         this.innerRect = innerRect;
      }

      /// <summary>
      /// Public entry for painting outside the adornment pipeline: wraps g, treats the call as a
      /// Bar item with default paint flags and forwards to the explicit Draw.
      /// </summary>
      public void Draw                      (Graphics g, Rectangle r, Color clrExternal) {
         GraphicsEx gx = new GraphicsEx(g);
         AdornmentInfo info = new AdornmentInfo();

         info.clrExternal                    = clrExternal;

         PaintInfo paints = new PaintInfo();
         paints.adornment                    = this;
         paints.gx                           = gx;

         ((IAdornment)this).Draw             (AdornmentItem.Bar, gx, ref r,  ref info, ref paints);
         // Detaches the caller's Graphics from the wrapper once painting is done.
         gx.Graphics                         = null;
      }

      AdornmentFlags IAdornment.Draw        (AdornmentItem item, IGraphicsEx g, ref Rectangle r, ref AdornmentInfo info, ref PaintInfo paints) {
         Rectangle area;
         Blend blend = null;
         float[] positions;
         Color[] colors;
         float inc;
         int i;
         ColorBlend cb = null;

         // Picks the rectangle the gradient is laid out over. Without the AbsoluteCoords flag the
         // inner rectangle is made relative to r and the offset; for example innerRect.X 50, r.X
         // 10 and ptOffset.X 5 give area.X 35. With AbsoluteCoords but no InnerRect flag, r itself
         // is used.
         if (!innerRect.IsEmpty) {
            area = innerRect;
            if ((paints.paintBar & PaintBarFlags.AbsoluteCoords) == 0) {
               area.X = innerRect.X - (r.X + info.ptOffset.X);
               area.Y = innerRect.Y - (r.Y + info.ptOffset.Y);
            }
            else if ((paints.paintBar & PaintBarFlags.InnerRect) == 0) {
               area = r;
            }
         }
         else {
            area = r;
         }

         // A zero width or height would give a degenerate gradient rectangle, so nothing is
         // painted and the call still reports Handled.
         if (area.Width   == 0 ||
             area.Height  == 0) {
            return AdornmentFlags.Handled;
         }

         // Three or more colours need a ColorBlend; one or two colours go through the Blend path
         // instead, and the two paths never both produce a result.
         if (this.colors.Count > 2) {
            colors = new Color[this.colors.Count];
            this.colors.CopyTo(colors, 0);

            // Stored positions are used only when there is exactly one per colour; otherwise the
            // stops are spread evenly.
            if (this.positions != null && this.positions.Count == colors.Length) {
               positions = new float[this.positions.Count];
               this.positions.CopyTo(positions, 0);
            }
            else {
               positions = new float[colors.Length];
               // For 4 colours inc is 1/3, giving 0, 0.333 and 0.667 before the last stop.
               inc = 1.0f  / (positions.Length - 1);
               for(i = 0; i < positions.Length; i++) {
                  positions[i] = i * inc;
               }
               // GDI+ requires the last ColorBlend position to be exactly 1.0, so the final stop
               // is forced there in case i * inc rounds below it.
               positions[positions.Length - 1] = 1.0f;
            }

            cb = new ColorBlend(colors.Length);
            cb.Colors = colors;
            cb.Positions = positions;
         }
         else {
            float[] factor;
            float[] pos;

            // Once the Position getter has been read, positions is non-null even when empty, so
            // the stored list wins over the EffectArea defaults from then on.
            if (this.positions != null) {
               pos = new float[this.positions.Count];
               this.positions.CopyTo(pos, 0);
            }
            else if (this.EffectArea != 100) {
               // With EffectArea 20 this gives positions 0, 0.2 and 1; paired with factors 0, 1, 1
               // below, the colour moves from start to end over the first 20% and then stays at
               // the end colour.
               pos = new float[] { 0f, this.EffectArea/100f, 1f };
            }
            else {
               pos = null;
            }

            if (this.factor != null) {
               factor = new float[this.factor.Count];
               this.factor.CopyTo(factor, 0);
            }
            else if (this.EffectArea != 100) {
               // Blend factors give the share of the end colour at each position, so 0 is pure
               // start colour and 1 is pure end colour.
               factor = new float[] { 0f, 1f, 1f };
            }
            else {
               factor = null;
            }

            // A Blend is applied only when both arrays exist and match in length; with EffectArea
            // 100 and nothing stored, the brush keeps its plain linear falloff.
            if (factor != null && pos != null && pos.Length == factor.Length) {
               blend = new Blend(pos.Length);
               blend.Factors = factor;
               blend.Positions = pos;
            }
         }

         bool   pathGradient = false;
         Brush  br = null;

         // Read through the properties so that empty colours take the host's ambient fore and back
         // colours.
         Color fromColor = ColorFrom;
         Color toColor = ColorTo;

         LinearGradientMode lgm;
         LinearGradientBrush lb;
         PathGradientBrush pb;

         // The mode only matters for the four linear types; Angled and Radial build their brushes
         // without it.
         switch(this.type) {
         case GradientType.Horizontal:
            lgm = LinearGradientMode.Horizontal;
            break;

         case GradientType.Vertical:
            lgm = LinearGradientMode.Vertical;
            break;

         case GradientType.BackwardDiagonal:
            lgm = LinearGradientMode.BackwardDiagonal;
            break;

         case GradientType.ForwardDiagonal:
            lgm = LinearGradientMode.ForwardDiagonal;
            break;

         default:
            lgm = LinearGradientMode.Horizontal;
            break;
         }

         switch(this.type) {
         case GradientType.ForwardDiagonal:
         case GradientType.BackwardDiagonal:
         case GradientType.Horizontal:
         case GradientType.Vertical:
            br = lb = new LinearGradientBrush(area, fromColor, toColor, lgm);
            if (blend != null) {
               lb.Blend = blend;
            }
            else if (cb != null) {
               lb.InterpolationColors = cb;
            }
            break;

         case GradientType.Angled:
            // The final true lets the angle be scaled with the rectangle's aspect ratio, as the
            // LinearGradientBrush constructor defines.
            br = lb = new LinearGradientBrush(area, fromColor, toColor, angle, true);
            if (blend != null) {
               lb.Blend = blend;
            }
            else if (cb != null) {
               lb.InterpolationColors = cb;
            }
            break;

         case GradientType.Radial:
            // The ellipse is inscribed in area, so a radial gradient is centred on that rectangle
            // with toColor at the centre and fromColor at the rim.
            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(area);
            br = pb = new PathGradientBrush(path);
            if (blend != null) {
               pb.Blend = blend;
            }
            else if (cb != null) {
               pb.InterpolationColors = cb;
            }
            pb.SurroundColors = new Color[] { fromColor };
            pb.CenterColor = toColor;
            // The brush keeps its own geometry after construction, so the path can be released
            // here.
            path.Dispose();
            pathGradient = true;
            break;

         default:
            break;
         }

         // A type with no brush case paints nothing but still reports the item as handled.
         if (br == null) {
            return AdornmentFlags.Handled;
         }

         // A path gradient paints only inside its ellipse, so the corners of r are first filled
         // with the rim colour to blend with the ellipse edge.
         if (pathGradient) {
            SolidBrush solid = new SolidBrush(fromColor);
            g.FillRectangle(solid, r);
            solid.Dispose();
         }

         // The brush was laid out over area but fills all of r; when the two differ, the part of r
         // outside area is coloured by the brush's wrap behaviour.
         g.FillRectangle(br, r);
         br.Dispose();

         return AdornmentFlags.Handled;
      }

      void IAdornment.GetInternalOffset      (IAdornment ad, DockArea dockArea, out int w, out int h) {
         // The gradient sits behind content and takes no space, so it reserves no width or height.
         w = h = 0;
      }

      AdornmentFlags IAdornment.Flags       { get { return AdornmentFlags.None; } }

      IAdornmentHost IAdornment.Host {
         get { return host; }
         set {
            host = value;
            // The colour collection gets the same host reference.
            this.colors.adornmentHost = value;
         }
      }

      /// <summary>
      /// The getter returns the raw first colour without the ambient fallback, while the setter
      /// writes the last colour.
      /// </summary>
      Color IAdornment.Color                { get { return colors.ColorFrom; } set { colors.ColorTo = value; } }
      #endregion

      #region Public Data Members, Methods and Properties

      [ Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never),]
      public string AssemblyName {
         get {
            // Always reports the name of the assembly that defines the runtime type; assignments
            // are ignored, and ShouldSerializeAssemblyName keeps it out of designer output.
            return GetType().Assembly.GetName().Name;
         }
         set {}
      }

      [ EldevexDescription("GradientBackground.ColorFrom"),
        NotifyParentProperty(true),]
      public Color ColorFrom {
         get {
            Color color = colors.ColorFrom;
            // An empty start colour is resolved on each read from the host's ambient foreground,
            // so nothing is stored and later ambient changes show through.
            if (color.IsEmpty   &&
               host != null) {
               if (host.FrameAmbient != null) {
                  color = ((IAmbientDisplay)host.FrameAmbient).GetElementColor(ElementColor.Fore);
               }
            }
            return color;
         }
         set {
            colors.ColorFrom                    = value;
            if (host != null) {
               // Both flags false; the host is only told that the adornment needs repainting.
               host.OnAdornmentDirty            (false, false);
            }
         }
      }

      [ EldevexDescription("GradientBackground.ColorTo"),
        NotifyParentProperty(true) ]
      public Color ColorTo {
         get {
            // Same fallback as ColorFrom, using the ambient background colour.
            Color color = colors.ColorTo;
            if (color.IsEmpty  &&
               host != null) {
               if (host.FrameAmbient != null) {
                  color = ((IAmbientDisplay)host.FrameAmbient).GetElementColor(ElementColor.Back);
               }
            }
            return color;
         }
         set {
            colors.ColorTo                      = value;
            if (host != null) {
               host.OnAdornmentDirty            (false, false);
            }
         }
      }

      [ Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
      public ColorCollection Colors {
         get { return colors; }
      }

      [ Browsable(false), 
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden) ]
      public FloatCollection Position {
         // Lazily created so callers can add stops directly; see Draw for how an empty list then
         // replaces the EffectArea defaults.
         get {
            if (positions == null) {
               positions = new FloatCollection();
            }
            return positions; 
         }
      }

      [ Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ]
      public FloatCollection Factor {
         get {
            if (factor == null) {
               factor = new FloatCollection();
            }
            return factor; 
         }
      }

      [ DefaultValue(DEFAULT_ANGLE), 
        EldevexDescription("GradientBackground.Angle"),
        NotifyParentProperty(true), ]
      public float Angle {
         get { return angle; }
         set {
            angle = value;
            if (host != null) host.OnAdornmentDirty(false, false);
         }
      }

      [ DefaultValue(GradientType.Vertical),
        EldevexDescription("GradientBackground.Type"),
        NotifyParentProperty(true), ]
      public GradientType Type {
         get { return type; }
         set {
            type = value;
            if (host != null) host.OnAdornmentDirty(false, false);
         }
      }

      [ DefaultValue(DEFAULT_EFFECT_AREA),
        EldevexDescription("GradientBackground.Type"),
        NotifyParentProperty(true), ]
      public int EffectArea {
         get { return effectArea; }
         set {
            // Clamped to 0..100, so 150 becomes 100 and -5 becomes 0; 100 turns off the default
            // blend in Draw.
            effectArea = Math.Min(value, 100);
            effectArea = Math.Max(effectArea, 0);
            if (host != null) host.OnAdornmentDirty(false, false);
         }
      }

      [
      EditorBrowsable(EditorBrowsableState.Never),
      ]
      public bool ShouldSerializeColorFrom() {
         // Serialized only when a non-empty start colour is stored, so an ambient fallback colour
         // is never written out.
         if (colors.Count == 0) {
            return false;
         }
         return !colors[0].IsEmpty;
      }

      [
      EditorBrowsable(EditorBrowsableState.Never),
      ]
      public void ResetColorFrom() {
         if (colors.Count != 0) {
            // Resetting blanks the entry rather than removing it, so the count, and with it which
            // entry counts as the end colour, stays the same.
            colors[0] = Color.Empty;
         }
      }

      [
      EditorBrowsable(EditorBrowsableState.Never),
      ]
      public bool ShouldSerializeColorTo() {
         int count = colors.Count;
         // A single entry is the start colour only, so there is no end colour to serialize until a
         // second entry exists.
         if (count <= 1) {
            return false;
         }
         return !colors[count - 1].IsEmpty;
      }

      [
      EditorBrowsable(EditorBrowsableState.Never),
      ]
      public void ResetColorTo() {
         int count = colors.Count;
         if (count > 1) {
            colors[count - 1] = Color.Empty;
         }
      }

      [
      EditorBrowsable(EditorBrowsableState.Never),
      ]
      public bool ShouldSerializeAssemblyName() { 
         return false;
      }
      #endregion

      #region IDisposable Implementation

      /// <summary>
      /// Nothing to release: Draw disposes every brush and path it creates before returning.
      /// </summary>
      void IDisposable.Dispose() {
      }

      #endregion

      public class ColorCollection         : ICollection {
         internal IAdornmentHost adornmentHost;
         internal ArrayList            colorList;

         public ColorCollection() {
            colorList = new ArrayList();
         }

         public Color this[int n] {
            get {
               // Reading past the end gives Color.Empty rather than throwing, matching how empty
               // colours fall back to ambient colours.
               if (n < colorList.Count) {
                  return (Color)colorList[n];
               }
               return Color.Empty;
            }
            set {
               // Writing past the end pads with empty colours; setting index 2 on an empty list
               // gives Empty, Empty and the value.
               while (colorList.Count <= n) {
                  colorList.Add(Color.Empty);
               }
               colorList[n] = value;
            }
         }

         internal Color ColorFrom {
            get {
               if (colorList.Count > 0) {
                  return (Color)colorList[0];
               }
               return Color.Empty;
            }
            set {
               // On an empty list the start colour is appended and becomes index 0.
               if (colorList.Count > 0) {
                  colorList[0] = value;
               }
               else {
                  colorList.Add(value);
               }
            }
         }

         internal Color ColorTo {
            get {
               // With fewer than two entries there is no end colour, because a single entry is
               // treated as the start colour.
               if (colorList.Count > 1) {
                  return (Color)colorList[colorList.Count - 1];
               }
               return Color.Empty;
            }
            set {
               if (colorList.Count > 1) {
                  colorList[colorList.Count - 1] = value;
               }
               else {
                  // On an empty list an empty start colour is added first, so the new value lands
                  // at index 1 and never doubles as the start colour.
                  if(colorList.Count == 0) {
                     colorList.Add(Color.Empty);
                  }
                  colorList.Add(value);
               }
            }
         }

         internal Color[] Array {
            get {
               // Returns a new typed array holding the current colours.
               return (Color[]) colorList.ToArray(typeof(Color));
            }
         }

         public void Clear() {
            colorList.Clear();
         }

         public  void Add                (Color color) {
            colorList.Add                   (color);
         }

         void ICollection.CopyTo(System.Array array, int index) {
            colorList.CopyTo(array, index);
         }

         public int Count {
            get { return colorList.Count; }
         }

         bool ICollection.IsSynchronized {
            get { return colorList.IsSynchronized; }
         }

         object ICollection.SyncRoot {
            get { return colorList.SyncRoot; }
         }

         IEnumerator IEnumerable.GetEnumerator() {
            return colorList.GetEnumerator();
         }

         public void CopyTo(Color[] array, int index) {
            colorList.CopyTo(array, index);
         }
      }

      public class FloatCollection : ICollection {
         internal ArrayList valueList;

         public FloatCollection() {
            valueList = new ArrayList();
         }

         public float this[int n] {
            get {
               // Reading past the end gives 0 rather than throwing.
               if (n < valueList.Count) {
                  return (float)valueList[n];
               }
               return 0;
            }
            set {
               while (valueList.Count <= n) {
                  // The padding must be boxed as float; an int 0 would make the float cast in the
                  // getter fail when unboxing.
                  valueList.Add(0f);
               }
               valueList[n] = value;
            }
         }

         public void Clear() {
            valueList.Clear();
         }

         public  void Add                (float f) {
            valueList.Add                   (f);
         }

         void ICollection.CopyTo(Array array, int index) {
            valueList.CopyTo(array, index);
         }

         public int Count {
            get { return valueList.Count; }
         }

         bool ICollection.IsSynchronized {
            get { return valueList.IsSynchronized; }
         }

         object ICollection.SyncRoot {
            get { return valueList.SyncRoot; }
         }

         IEnumerator IEnumerable.GetEnumerator() {
            return valueList.GetEnumerator();
         }

         public void CopyTo(float[] array, int index) {
            valueList.CopyTo(array, index);
         }
      }
   }
}
