/*
 * Paints an image as the background of a rectangle in one of five modes: stretched, tiled, cropped
 * from an offset, centered, or centered and faded. A host lays the adornment out through
 * RecalcLayout, and the rectangle it stores there is later preferred over the target rectangle as
 * the image area. The public Draw wraps a plain Graphics and forwards to the interface Draw, which
 * does all the painting. The image's pixel format is cached whenever the image is set or loaded,
 * and it decides whether a fill is needed behind images with alpha. Property setters notify the
 * host, when one is attached, that the adornment changed.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
    /// <summary>
    /// Specifies how to draw the image.
    /// </summary>
    public enum ImageMode
    {
        /// <summary>
        /// Does not scale the image.
        /// </summary>
        Center = 2,
        /// <summary>
        /// Crops the image.
        /// </summary>
        Clipped = 3,
        /// <summary>
        /// Stretches the image to fill the area.
        /// </summary>
        Stretch = 0,
        /// <summary>
        /// Tiles the image.
        /// </summary>
        Tile = 1,
        /// <summary>
        /// Watermark the image.
        /// </summary>
        Watermark = 4,
    }

    /// <summary>
    /// Defines a class that represents a drawing item that can be used as a background of a chart or a chart element.
    /// </summary>
    [TypeConverter(typeof(InstanceDescriptorConverter))]
    public class ImageBackground : MarshalByRefObject, IAdornment, IPersistable, IBackgroundAdornment
    {
        #region Fields

        /// <summary>
        /// Defaults to Stretch (enum value 0), which matches the DefaultValue on Mode and the
        /// default given to serialization.
        /// </summary>
        private ImageMode imageMode;
        private Image image;
        /// <summary>
        /// Kept in step with image by the Image setter and by Serialize on read. Stretch and Tile
        /// test its alpha flags to decide whether to fill behind the image.
        /// </summary>
        private PixelFormat pixelFormat;
        /// <summary>
        /// Last rectangle passed to RecalcLayout. While it is empty, Draw positions the image
        /// against the target rectangle instead.
        /// </summary>
        private Rectangle rectAdorn;
        /// <summary>
        /// Null until assigned through IAdornment.Host, so the setters check it before notifying.
        /// </summary>
        private IAdornmentHost host;

        /// <summary>
        /// Empty means no own color, so FillRectangle falls back to the color it is given, and
        /// ShouldSerializeBackColor skips saving it.
        /// </summary>
        private Color backColor = Color.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ImageBackground class.
        /// </summary>
        public ImageBackground()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ImageBackground class with a specified path to the image file.
        /// </summary>
        /// <param name="path"></param>
        public ImageBackground(string path)
        {
            // Image.FromFile throws when the file is missing or is not a valid image, and the file
            // stays locked while the image is alive. Assigning through the property also caches
            // the pixel format.
            this.Image = Image.FromFile(path);
        }

        /// <summary>
        /// Initializes a new instance of the ImageBackground class with a specified source image.
        /// </summary>
        /// <param name="image"></param>
        public ImageBackground(Image image)
        {
            // The setter stores the caller's instance as is, so Dispose later disposes that same
            // image.
            this.Image = image;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Retrieves a string representation of the object.
        /// </summary>
        public override String ToString()
        {
            return "Image";
        }

        /// <summary>
        /// One method handles both directions, and isWriting tells which one is running.
        /// </summary>
        void IPersistable.Serialize(bool isWriting, IPersistBase manager)
        {
            imageMode = (ImageMode)manager.Serialize("Mode", imageMode, ImageMode.Stretch);
            manager.Serialize("Image", ref image);
            manager.Serialize("BackColor", ref backColor);

            // The pixel format is not persisted, so after a read it is rebuilt from the loaded
            // image.
            if (!isWriting) pixelFormat = (image != null) ? image.PixelFormat : PixelFormat.Undefined;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Disposes the held image, even one handed in by a caller.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (image != null) image.Dispose();
        }

        /// <summary>
        /// Computes the image area to copy in Clipped mode. It starts at location inside the image,
        /// runs to the image's right and bottom edges, and is then trimmed so that, drawn at
        /// (nLocationX, nLocationY), it stops at rectClip's right and bottom. Example: image
        /// 100x80, location (30,10), clip (0,0,50,200), drawn at (0,0) gives (30,10,70,70), and the
        /// width is cut to 50.
        /// </summary>
        Rectangle RecalcDrawing(Size dimImage, Point location, Rectangle rectClip, int nLocationX, int nLocationY)
        {
            Rectangle r = new Rectangle(location.X, location.Y, dimImage.Width - location.X, dimImage.Height - location.Y);

            if (r.Width > 0)
            {
                if (r.Width + nLocationX > rectClip.Right)
                    r.Width = rectClip.Right - nLocationX;
            }
            else
            {
                // A location at or past the image's right edge leaves nothing to copy.
                return Rectangle.Empty;
            }

            if (r.Height + nLocationY > rectClip.Bottom)
                r.Height = rectClip.Bottom - nLocationY;

            return r;
        }

        /// <summary>
        /// Paints the specified area of the image background.
        /// </summary>
        /// <param name="g">Graphics object where the drawing is performed</param>
        /// <param name="r">The rectangle to be drawn into</param>
        /// <param name="clrExternal">Color used to mix with <b>BackColor</b> if it is transparent</param>
        public void Draw(Graphics g, Rectangle r, Color clrExternal)
        {
            GraphicsEx igx = new GraphicsEx(g);
            AdornmentInfo ai = new AdornmentInfo();
            ai.clrExternal = clrExternal;
            // The external color is also the back color. If it is Empty, the interface Draw asks
            // the host's ambient for a color, so a host must be attached in that case.
            ai.clrBack = clrExternal;
            ai.host = host;
            PaintInfo pi = new PaintInfo();
            pi.adornment = this;
            pi.gx = igx;
            ((IAdornment)this).Draw(AdornmentItem.Adornment, igx, ref r, ref ai, ref pi);
            igx.Graphics = null;
        }

        /// <summary>
        /// Only the adornment rectangle is kept; the frame and thickness are ignored.
        /// </summary>
        void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle rectFrame, ref Rectangle rectAdorn, int thickness)
        {
            this.rectAdorn = rectAdorn;
        }

        AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx gx, ref Rectangle r, ref AdornmentInfo ai, ref PaintInfo pi)
        {
            // Color precedence: BackColor first (inside FillRectangle), then this color, then the
            // host's ambient white background.
            Color clrBack = ai.clrBack;
            if (clrBack.IsEmpty)
                clrBack = ((IAmbientDisplay)ai.host.FrameAmbient).GetElementColor(ElementColor.WhiteBackground);

            if (image == null)
            {
                this.FillRectangle(gx, r, clrBack);
                return AdornmentFlags.Handled;
            }

            // Without HighRes, the image area is shifted back by the offset, so its placement
            // follows the offset origin rather than r. With HighRes but not Chart, r is used as
            // is, ignoring both rectAdorn and the offset.
            Rectangle rectImage = rectAdorn.IsEmpty ? r : rectAdorn;
            Point ptOffset = ai.ptOffset;
            if ((pi.paintBar & PaintBarFlags.HighRes) == 0)
                rectImage.Offset(-ptOffset.X, -ptOffset.Y);
            else if ((pi.paintBar & PaintBarFlags.Chart) == 0)
                rectImage = r;

            Size dimImage = image.Size;
            Rectangle bk = Rectangle.Empty;
            int bx, by;

            ImageMode mode = imageMode;
            // The watermark path applies its color matrix to bitmaps only
            // (ColorAdjustType.Bitmap), so a metafile is stretched instead.
            if (mode == ImageMode.Watermark && image is Metafile)
                mode = ImageMode.Stretch;

            switch (mode)
            {
                case ImageMode.Stretch:
                {
                    // An image without an alpha channel is drawn without a fill behind it.
                    if ((pixelFormat & (PixelFormat.Alpha | PixelFormat.PAlpha)) != 0)
                        this.FillRectangle(gx, r, clrBack);

                    // The stretched area can be larger than r, so drawing is clipped to r. The
                    // clip is cleared afterwards and the region disposed.
                    Region clip = new Region(r);
                    gx.Clip = clip;
                    gx.DrawImage(image, rectImage);
                    clip.Dispose();
                    gx.Clip = null;
                    break;
                }
                case ImageMode.Clipped:
                {
                    this.FillRectangle(gx, r, clrBack);
                    bk = RecalcDrawing(dimImage, ptOffset, r, r.X, r.Y);
                    // For Chart painting without HighRes, the offset is dropped and r's own
                    // location is used as the image position.
                    if ((pi.paintBar & PaintBarFlags.Chart) != 0 && (pi.paintBar & PaintBarFlags.HighRes) == 0)
                        bk.Location = r.Location;
                    gx.DrawImage(image, r.X, r.Y, bk);
                    break;
                }
                case ImageMode.Tile:
                {
                    if ((pixelFormat & (PixelFormat.Alpha | PixelFormat.PAlpha)) != 0)
                        this.FillRectangle(gx, r, clrBack);

                    // ptCaret is this area's position in an endless tile grid, and the modulo
                    // finds where inside the image the first tile starts, so tiles line up across
                    // separate calls. Example: image width 64 and caret X 150 give a start of 22,
                    // so the first tile is 42 wide and the next ones are full.
                    Point ptCaret = r.Location;
                    if ((pi.paintBar & PaintBarFlags.HighRes) == 0)
                        ptCaret.Offset(ptOffset);

                    bk.Y = ptCaret.Y % dimImage.Height;
                    by = r.Top;
                    while (by < r.Bottom)
                    {
                        bk.X = ptCaret.X % dimImage.Width;
                        // Row height is what remains of the image below bk.Y, cut off at r.Bottom.
                        bk.Height = dimImage.Height - bk.Y;
                        if (by + bk.Height > r.Bottom)
                            bk.Height = r.Bottom - by;

                        bx = r.Left;
                        while (bx < r.Right)
                        {
                            bk.Width = dimImage.Width - bk.X;
                            if (bx + bk.Width > r.Right)
                                bk.Width = r.Right - bx;
                            gx.DrawImage(image, bx, by, bk);
                            // Only the first tile of a row and the first row start partway into
                            // the image; later ones start at its edge.
                            bk.X = 0;
                            bx += bk.Width;
                        }
                        bk.Y = 0;
                        by += bk.Height;
                    }
                    break;
                }
                case ImageMode.Center:
                case ImageMode.Watermark:
                {
                    this.FillRectangle(gx, r, clrBack);

                    // Integer halves center the image in the image area. Example: area
                    // (0,0,200,100) and image 50x40 give (75,30). An image larger than the area
                    // starts before it.
                    bx = rectImage.X + (rectImage.Width - dimImage.Width) / 2;
                    by = rectImage.Y + (rectImage.Height - dimImage.Height) / 2;
                    bk = new Rectangle(0, 0, dimImage.Width, dimImage.Height);

                    // The image is first trimmed at r's right and bottom, then at its left and
                    // top. Example: r.X 10 and bx -20 skip 30 image columns, so bk.X becomes 30,
                    // the width drops by 30, and bx becomes 10.
                    if (bx + bk.Width > r.Right)
                        bk.Width = r.Right - bx;

                    if (by + bk.Height > r.Bottom)
                        bk.Height = r.Bottom - by;

                    if (bx < r.X)
                    {
                        bk.Width -= r.X - bx;
                        bk.X = r.X - bx;
                        bx = r.X;
                    }

                    if (by < r.Y)
                    {
                        bk.Height -= r.Y - by;
                        bk.Y = r.Y - by;
                        by = r.Y;
                    }

                    if (mode == ImageMode.Center)
                    {
                        gx.DrawImage(image, bx, by, bk);
                    }
                    else
                    {
                        this.FillRectangle(gx, r, clrBack);
                        ImageAttributes imageAttributes = new ImageAttributes();
                        ColorMatrix colorMatrix = new ColorMatrix();

                        // A new ColorMatrix is the identity, so scaling only the alpha entry draws
                        // the image at 40% opacity.
                        colorMatrix.Matrix33 = 0.4f;
                        imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                        // The visible part is mapped pixel for pixel from the source rectangle
                        // into the same-size destination.
                        gx.DrawImage(image, new Rectangle(bx, by, bk.Width, bk.Height), bk.X, bk.Y, bk.Width, bk.Height, GraphicsUnit.Pixel, imageAttributes);
                    }
                    break;
                }
            }
            return AdornmentFlags.Handled;
        }

        /// <summary>
        /// The adornment's own BackColor overrides the passed color. The brush is disposed right
        /// after the fill.
        /// </summary>
        private void FillRectangle(IGraphicsEx gx, Rectangle r, Color clrExternal)
        {
            Color clr = backColor.IsEmpty ? clrExternal : backColor;
            Brush brhBack = new SolidBrush(clr);
            gx.FillRectangle(brhBack, r);
            brhBack.Dispose();
        }

        /// <summary>
        /// This adornment adds no internal offset for other adornments.
        /// </summary>
        void IAdornment.GetInternalOffset(IAdornment adornment, DockArea area, out int dx, out int dy)
        {
            dx = dy = 0;
        }

        AdornmentFlags IAdornment.Flags
        {
            get
            {
                return AdornmentFlags.None;
            }
        }
        #endregion

        #region Public Properties

        [DefaultValue(ImageMode.Stretch)]
        [NotifyParentProperty(true)]
        [EldevexDescription("ImageBackground.Mode")]
        public ImageMode Mode
        {
            get
            {
                return imageMode;
            }
            set
            {
                imageMode = value;
                // The host is told to refresh only when one is attached; the same holds in the
                // other setters.
                if (host != null)
                    host.OnAdornmentDirty(false, false);
            }
        }

        [DefaultValue(null)]
        [NotifyParentProperty(true)]
        [EldevexDescription("ImageBackground.Image")]
        public Image Image
        {
            get
            {
                return image;
            }
            set
            {
                // The previous image is not disposed here.
                image = value;
                this.pixelFormat = (image != null) ? image.PixelFormat : PixelFormat.Undefined;
                if (host != null)
                    host.OnAdornmentDirty(false, false);
            }
        }

        [EldevexDescription("ImageBackground.BackColor")]
        [NotifyParentProperty(true)]
        public Color BackColor
        {
            get
            {
                return this.backColor;
            }
            set
            {
                this.backColor = value;
                if (host != null)
                    host.OnAdornmentDirty(false, false);
            }
        }

        /// <summary>
        /// Always reports Transparent and ignores assignments, so the fill color is set only
        /// through BackColor.
        /// </summary>
        Color IAdornment.Color
        {
            get
            {
                return Color.Transparent;
            }
            set
            {
            }
        }

        IAdornmentHost IAdornment.Host
        {
            get
            {
                return host;
            }
            set
            {
                // Assigning a host sends no notification.
                host = value;
            }
        }

        /// <summary>
        /// Reports the name of the assembly that holds the runtime type, and ignores assignments.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public string AssemblyName
        {
            get
            {
                return GetType().Assembly.GetName().Name;
            }
            set
            {
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// These methods follow the component model's ShouldSerialize and Reset naming pattern.
        /// BackColor is saved only when not empty, and resetting goes through the property, so the
        /// host is notified.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBackColor()
        {
            return !this.backColor.IsEmpty;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetBackColor()
        {
            this.BackColor = Color.Empty;
        }
        /// <summary>
        /// AssemblyName is never serialized.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeAssemblyName()
        {
            return false;
        }
        #endregion
    }
}
