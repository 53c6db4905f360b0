/*
 * Paints a bitmap-skinned border around a rectangle and computes the matching layout, acting as an
 * adornment attached to a host. A skin is either a built-in type, read from embedded resources on
 * first use and cached in a static per-type table, or a .resources file passed to a constructor.
 * Set turns a type into a painter plus a layout element and carries over the previous color and
 * frame ambient. IAdornment.Draw may lock the type's mutex and then dispatches to background,
 * dock-area or inner mask painting. RecalcLayout mirrors those paths by shrinking rectangles by
 * the same skin bounds.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;

using pf = DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments {
	/// <include file='doc_strings/CFX.ImageBorder.xml' path='doc/type[@name="ImageBorder"]/*'/>
	[ System.ComponentModel.TypeConverter( typeof( ImageBorderConverter ) ) ]
	public sealed class ImageBorder : MarshalByRefObject,
		pf.IAdornment,
		pf.IPersistable,
		IBorderAdornment {
		/// <summary>
		/// Bitmap name looked up inside a .resources skin file by the file-name constructor.
		/// </summary>
		internal const string BorderImageName = "border01.bmp";
		internal const string MaskImageName = "mask01.bmp";
		internal const string MaskExtImageName = "maskExt01.bmp";

		/// <summary>
		/// Layout object taken from skin.GetLayout(); it holds the border colors and frame ambient,
		/// and it measures and draws every slot.
		/// </summary>
		BorderPainterBase element;
		AdornmentPainter skin;
		/// <summary>
		/// When false, Dispose also disposes skin; only the file-name constructor leaves it false,
		/// while Set sets it true for the painters it stores in the shared table.
		/// </summary>
		bool bOwnSkin;
		ImageBorderType type;
		pf.IAdornmentHost host;
		/// <summary>
		/// Index into skins for the current type; the file-name constructor sets -1, which makes
		/// IAdornment.Draw skip the mutex lookup.
		/// </summary>
		int id;
		/// <summary>
		/// Shared by all instances, one entry per ImageBorderType, holding the resource folder and
		/// any cached painter.
		/// </summary>
		static BorderTypeInfo[] skins;
		/// <summary>
		/// Set first thing in the static constructor and never cleared in this file; Set caches
		/// painters only while it is true.
		/// </summary>
		static bool initialized;

		/// <summary>
		/// The table is indexed by (int)type, so it relies on the enum values running from 0 to
		/// count-1.
		/// </summary>
		static ImageBorder() {
			initialized = true;
			int count = Enum.GetValues( typeof( ImageBorderType ) ).Length;
			skins = new BorderTypeInfo[ count ];
			for ( int n = 0; n < count; n++ ) {
				// By default each type reads resources from a folder named after itself; the
				// assignments below redirect the shared groups.
				skins[ n ].folder = ( ImageBorderType )n;
			}
			// ArchShadow, ArchLine and ArchTab reuse the Arch resource set; the type's own name still
			// picks the bitmap inside it.
			skins[ ( int )ImageBorderType.ArchShadow ].folder = ImageBorderType.Arch;
			skins[ ( int )ImageBorderType.ArchLine ].folder = ImageBorderType.Arch;
			skins[ ( int )ImageBorderType.ArchTab ].folder = ImageBorderType.Arch;
			//
			skins[ ( int )ImageBorderType.SolidThin ].folder = ImageBorderType.Solid;
			skins[ ( int )ImageBorderType.SolidThick ].folder = ImageBorderType.Solid;
			skins[ ( int )ImageBorderType.SolidShadow ].folder = ImageBorderType.Solid;
			skins[ ( int )ImageBorderType.SolidLine ].folder = ImageBorderType.Solid;
			skins[ ( int )ImageBorderType.SolidTab ].folder = ImageBorderType.Solid;
			skins[ ( int )ImageBorderType.SolidFrame ].folder = ImageBorderType.Solid;
			skins[ ( int )ImageBorderType.SolidPanel ].folder = ImageBorderType.Solid;
			//
			skins[ ( int )ImageBorderType.RoundedThin ].folder = ImageBorderType.Rounded;
			skins[ ( int )ImageBorderType.RoundedTab ].folder = ImageBorderType.Rounded;
			skins[ ( int )ImageBorderType.RoundedPanel ].folder = ImageBorderType.Rounded;
		}
		/// <include file='doc_strings/CFX.ImageBorder.xml' path='doc/type[@name="ImageBorder"]/constructor[@name=".ctor"]/*'/>
		public ImageBorder() : this( ImageBorderType.RoundedShadow ) {
		}
		/// <include file='doc_strings/CFX.ImageBorder.xml' path='doc/type[@name="ImageBorder"]/Methods/method[@name="ToString"]/*'/>
		public override string ToString() {
			return "Image Skin";
		}
		void pf.IPersistable.Serialize( bool bSet, pf.IPersistBase persist ) {
			// Reads or writes the type first; the color goes into the current element, and on load
			// Set then copies that BorderColor into the new element it builds.
			this.type = ( ImageBorderType )persist.Serialize( "Type", this.type, ImageBorderType.RoundedShadow );
			persist.Serialize( "Color", ref element.BorderColor );
			if ( !bSet ) {
				// On load (bSet false), the stored type is applied by rebuilding the painter, with
				// paint true so the old element is released first.
				this.Set( this.type, true );
			}
		}
		/// <include file='doc_strings/CFX.ImageBorder.xml' path='doc/type[@name="ImageBorder"]/constructor[@name=".ctor2"]/*'/>
		public ImageBorder( ImageBorderType type )
			: this( type, Color.Empty ) {
		}
		/// <include file='doc_strings/CFX.ImageBorder.xml' path='doc/type[@name="ImageBorder"]/constructor[@name=".ctor3"]/*'/>
		public ImageBorder( ImageBorderType type, Color color )  {
			// No element exists yet, so paint is false and nothing is disposed.
			this.Set( type, false );
			// An empty color keeps whatever color the skin itself supplies.
			if ( !color.IsEmpty ) {
				this.element.EffectiveColor = color;
			}
		}
		/// <include file='doc_strings/CFX.ImageBorder.xml' path='doc/type[@name="ImageBorder"]/constructor[@name=".ctor4"]/*'/>
		public ImageBorder( string fileName ) {
			// A file-loaded skin has no table entry, so Draw takes no mutex for it.
			this.id = -1;
			AdornmentPainter skin = null;
			string ext = Path.GetExtension( fileName ).ToLower( CultureInfo.CurrentCulture );
			this.bOwnSkin = false;
			if ( ext == ".resources" ) {
				// resource file containing a skin
				EmbeddedResources res = new EmbeddedResources( null, fileName );
				// The layout text is named after the file, for example "blue.resources" reads
				// "blue.txt", and the bitmap is BorderImageName from the same resources.
				skin = new StockBorderAdornment( res,
					null,
					res,
					BorderImageName,
					Path.GetFileNameWithoutExtension( fileName ) + ".txt",
					null
				);
				res.Dispose( );
			}
			// Only ".resources" files with a layout produce a skin; any other file ends in the
			// exception below, leaving the object unusable.
			if ( skin != null && ( ( StockBorderAdornment )skin ).BorderImages != null ) {
				element = skin.GetLayout( );
				this.skin = skin;
				return;
			}
			throw new Exception( );
		}
		void IDisposable.Dispose( ) {
			// Element resources are always released; the painter is disposed only for file-loaded
			// skins, because painters from Set are stored in the shared table.
			element.ReleaseResources( );
			if ( !this.bOwnSkin ) {
				this.skin.Dispose( );
			}
		}
		/// <summary>
		/// Builds or reuses the painter for a type and replaces element with a fresh layout from
		/// it; paint true means an existing element is disposed first.
		/// </summary>
		void Set( ImageBorderType type, bool paint ) {
			int id = ( int )type;
			Color clrExternal = Color.Empty;
			pf.IFrameAmbient frameAmbient = null;
			// The old element's border color and frame ambient are captured before disposal so a
			// type change keeps the user's color and the host ambient.
			if ( element != null ) {
				clrExternal = element.BorderColor;
				frameAmbient = element.FrameAmbient;
			}
			if ( paint ) {
				( ( IDisposable )this ).Dispose( );
			}
			this.type = type;
			this.id = id;
			BorderTypeInfo info = skins[ id ];
			AdornmentPainter skinBase;
			// A painter already cached for this type is reused instead of reading the resources
			// again.
			if ( info.painter != null ) {
				skinBase = info.painter;
			} else {
				// built-in skins
				string defBmp = type.ToString( );
				AdornmentSource source = new EmbeddedResources( "Res.", info.folder.ToString( ) );
				AdornmentSource res = source;
				string defTxt;
				// border.txt may name a separate skin file; if it does, layout data comes from
				// that file while bitmaps still come from res.
				AdornmentPainter.ReadFlags( source, "border.txt", out defTxt );
				if ( !string.IsNullOrEmpty( defTxt ) ) {
					source = AdornmentHelper.OpenSkinFile( source, defTxt );
				}
				skinBase = new StockBorderAdornment( source, null, res, defBmp, null, null );
				if ( initialized ) {
					skins[ id ].SetPainter( skinBase );
				}
				res.Dispose( );
				// source is disposed separately only when it is a different object from res, so no
				// object is disposed twice.
				if ( source != res ) {
					source.Dispose( );
				}
			}
			element = skinBase.GetLayout( );
			this.skin = skinBase;
			// Marks the painter as table-owned so Dispose leaves it alive for other instances of
			// the same type.
			this.bOwnSkin = true;
			if ( !clrExternal.IsEmpty ) {
				element.BorderColor = clrExternal;
			}
			// The ambient is always copied, even if null, so the new element sees the same host
			// ambient as the old one.
			element.FrameAmbient = frameAmbient;
			this.UpdateElementColor( );
		}

		/// <summary>
		/// Paints one horizontal run: a left corner, a stretched center, then a right corner. Slots
		/// carrying the Bottom flag are aligned upward from layout.top, but never above minTop.
		/// </summary>
		void PaintEdge( ref pf.PaintInfo pi, ref Rectangle r, ref LayoutInfo layout, BorderSlot slotLt, BorderSlot slotCtr, BorderSlot slotRt, out int heightLt, out int heightRt ) {
			// Each of the three slots may have its own size; the center takes whatever width the
			// two corners leave.
			Size maskLt = element.MeasureSlot( slotLt ),
				maskCtr = element.MeasureSlot( slotCtr ),
				maskRt = element.MeasureSlot( slotRt );
			bool bBottom = ( slotLt & BorderSlot.Bottom ) != 0;
			int dx = maskLt.Width, dy = maskLt.Height;
			int top = layout.top;
			Rectangle r01 = new Rectangle( r.Left, top, dx, dy );
			int minTop = layout.minTop;
			Bitmap bmp = null;
			pf.IGraphicsEx gxDst = null;
			Point pt = r01.Location;
			// When bit 256 of pi.paintBar is set, the run is drawn into a bitmap as tall as the
			// tallest slot and copied to the target afterwards; top becomes the bitmap height so
			// bottom alignment still works inside it.
			if ( ( ( int )pi.paintBar & 256 ) != 0 ) {
				dy = Math.Max( Math.Max( maskLt.Height, maskCtr.Height ), maskRt.Height );
				bmp = new Bitmap( r.Width, dy );
				gxDst = pi.gx;
				Graphics g = Graphics.FromImage( bmp );
				pi.gx = new pf.GraphicsEx( g );
				r01.X = 0;
				r01.Y = 0;
				top = dy;
				minTop = 0;
			}
			if ( bBottom ) {
				// Example: layout.top 200, left corner height 10, minTop 30 gives Y = 190; if top
				// were 35, Y would be clamped to 30.
				r01.Y = Math.Max( top - maskLt.Height, minTop );
			}
			element.Draw( pi.gx, slotLt, ref r01 );
			r01.Offset( dx, 0 );
			// Example: r.Width 100, left corner 12 wide, right corner 14 wide leaves a center 74
			// wide.
			r01.Width = r.Width - dx - maskRt.Width;
			r01.Height = maskCtr.Height;
			if ( bBottom ) {
				r01.Y = Math.Max( top - maskCtr.Height, minTop );
			}
			// The center is stretched; its margin is MarginBounds.Height on bottom runs and
			// MarginBounds.Top on top runs.
			element.Draw( pi.gx, slotCtr, ref r01, bBottom ? skin.MarginBounds.Height : skin.MarginBounds.Top, true );
			r01.X = r01.Right;
			r01.Size = maskRt;
			if ( bBottom ) {
				r01.Y = Math.Max( top - maskRt.Height, minTop );
			}
			element.Draw( pi.gx, slotRt, ref r01 );
			// heightLt is the left corner height, or the buffered bitmap height when buffering,
			// while heightRt is always the right corner height.
			heightLt = dy;
			heightRt = maskRt.Height;
			// With KeepWidestCorners the widest corners seen so far are kept in widestLeft and
			// widestRight.
			if ( ( layout.options & BorderOptions.KeepWidestCorners ) != 0 ) {
				layout.widestLeft = Math.Max( layout.widestLeft, dx );
				layout.widestRight = Math.Max( layout.widestRight, maskRt.Width );
			}
			if ( gxDst != null ) {
				if ( bBottom ) {
					// A bottom run was drawn upward from layout.top, so the buffered copy moves up by
					// the bitmap height.
					pt.Y -= dy;
				}
				gxDst.DrawImage( bmp, pt.X, pt.Y );
				( (IDisposable)pi.gx ).Dispose( );
				pi.gx = gxDst;
				bmp.Dispose( );
			}
		}

		/// <summary>
		/// Draws one vertical strip and returns its slot height; an empty or negative height skips
		/// drawing but still returns that height.
		/// </summary>
		int PaintSide( ref pf.PaintInfo pi, ref Rectangle r, int DY, BorderSlot slot, ref LayoutInfo layout ) {
			Size mask = element.MeasureSlot( slot );
			if ( r.Height <= 0 ) {
				return mask.Height;
			}
			// Left strips stretch with MarginBounds.Left, every other slot with
			// MarginBounds.Width.
			int margin = slot == BorderSlot.BorderL ? skin.MarginBounds.Left : skin.MarginBounds.Width;
			// Right-hand slots are passed r.X as the outer right edge, so the strip moves
			// left by its own width.
			if ( ( slot & BorderSlot.Right ) != 0 ) {
				r.X -= mask.Width;
			}
			r.Width = mask.Width;
			Bitmap bmp = null;
			pf.IGraphicsEx gxDst = null;
			Point pt = r.Location;
			// Same buffering as PaintEdge: the strip is drawn at the bitmap origin and then copied
			// to its saved position.
			if ( ( ( int )pi.paintBar & 256 ) != 0 ) {
				bmp = new Bitmap( mask.Width, r.Height );
				gxDst = pi.gx;
				Graphics g = Graphics.FromImage( bmp );
				pi.gx = new pf.GraphicsEx( g );
				r.X = 0;
				r.Y = 0;
			}
			element.Draw( pi.gx, slot, ref r, margin, false );
			if ( gxDst != null ) {
				gxDst.DrawImage( bmp, pt.X, pt.Y );
				( (IDisposable)pi.gx ).Dispose( );
				pi.gx = gxDst;
				bmp.Dispose( );
			}
			return mask.Height;
		}

		/// <include file='doc_strings/CFX.ImageBorder.xml' path='doc/type[@name="ImageBorder"]/Properties/property[@name="AssemblyName"]/*'/>
		[ System.ComponentModel.Browsable( false ) ]
		[ System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never ) ]
		public string AssemblyName {
			get {
				// The setter ignores its value and ShouldSerializeAssemblyName returns false, so
				// this property is never persisted.
				return this.GetType( ).Assembly.GetName( ).Name;
			}
			set {
			}
		}

		/// <include file='doc_strings/CFX.ImageBorder.xml' path='doc/type[@name="ImageBorder"]/Properties/property[@name="Color"]/*'/>
		[ EldevexDescription( "ImageBorder.Color" ) ]
		[ System.ComponentModel.NotifyParentProperty( true ) ]
		public Color Color {
			get {
				return element.EffectiveColor;
			}
			set {
				// A color change notifies the host with false for both arguments, while a Type
				// change below passes true for both.
				element.EffectiveColor = value;
				if ( host != null ) {
					host.OnAdornmentDirty( false, false );
				}
			}
		}

		/// <include file='doc_strings/CFX.ImageBorder.xml' path='doc/type[@name="ImageBorder"]/Properties/property[@name="Type"]/*'/>
		[ EldevexDescription( "ImageBorder.Type" ) ]
		[ System.ComponentModel.NotifyParentProperty( true ) ]
		[ System.ComponentModel.DefaultValue( ImageBorderType.RoundedShadow ) ]
		[ System.ComponentModel.DesignerSerializationVisibility( System.ComponentModel.DesignerSerializationVisibility.Hidden ) ]
		public ImageBorderType Type {
			get {
				return this.type;
			}
			set {
				// Setting the same type is a no-op, so the painter is not rebuilt and the host is
				// not notified.
				if ( this.type == value ) {
					return;
				}
				this.Set( value, true );
				if ( host != null ) {
					host.OnAdornmentDirty( true, true );
				}
			}
		}

		[ System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never ) ]
		public pf.IBorderPainter GetPainter( Color colorExternal ) {
			// Refreshes the element's colors from the skin and external color, then hands out the
			// instance's own element rather than a copy.
			element.UpdateColor( skin, colorExternal );
			return element;
		}

		[ System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never ) ]
		public bool ShouldSerializeColor( ) {
			// Serialized only when a border color has been set explicitly, that is, BorderColor is
			// not empty.
			return !element.BorderColor.IsEmpty;
		}

		[ System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never ) ]
		public bool ShouldSerializeAssemblyName( ) {
			return false;
		}

		[ System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never ) ]
		public void ResetColor( ) {
			// Goes through the Color setter, so the host is notified as well.
			Color = Color.Empty;
		}

		/// <include file='doc_strings/CFX.ImageBorder.xml' path='doc/type[@name="ImageBorder"]/Methods/method[@name="Draw"]/*'/>
		public void Draw( Graphics g, Rectangle r, Color clrExternal ) {
			// Wraps the caller's Graphics and draws only the Background item; bNoBack stops
			// DrawBackground from filling the inner area.
			pf.GraphicsEx gx = new pf.GraphicsEx( g );
			pf.AdornmentInfo info = new pf.AdornmentInfo( );
			info.bNoBack = true;
			info.clrExternal = clrExternal;
			pf.PaintInfo pi = new pf.PaintInfo( );
			pi.adornment = this;
			pi.gx = gx;
			pi.adornmentInfo = info;
			( ( pf.IAdornment )this ).Draw( pf.AdornmentItem.Background, gx, ref r, ref info, ref pi );
			// Clears the wrapper's Graphics reference so it keeps no hold on the caller's object.
			gx.Graphics = null;
		}

		pf.AdornmentFlags pf.IAdornment.Draw( pf.AdornmentItem item, pf.IGraphicsEx gx, ref Rectangle r, ref pf.AdornmentInfo info, ref pf.PaintInfo pi ) {
			pf.SmoothFlags smooth = gx.Smooth;
			// Smoothing is turned off while bitmaps are drawn and restored before returning.
			gx.Smooth = 0;
			Mutex m = null;
			// When the type's table entry has a mutex, it is held for the whole dispatch and
			// released in finally even if drawing throws.
			if ( initialized && this.id != -1 ) {
				m = skins[ this.id ].mutex;
				if ( m != null ) {
					m.WaitOne( );
				}
			}
			try {
				switch ( item ) {
					case pf.AdornmentItem.Background:
						this.DrawBackground( ref info, ref pi, ref r, true );
						break;
					case pf.AdornmentItem.Adornment:
						this.DrawAdornment( ref pi, ref r, ( DockArea )info.nParam, ref info );
						break;
					case pf.AdornmentItem.Mask:
						// The inner mask is painted only for skins flagged InternalRect; otherwise
						// the call does nothing but still returns Handled.
						if ( ( skin.Flags & PainterFlags.InternalRect ) != 0 ) {
							this.Mask( ref pi, ref r, ref info );
						}
						break;
				}
			} finally {
				if ( m != null ) {
					m.ReleaseMutex( );
				}
			}
			gx.Smooth = smooth;
			return pf.AdornmentFlags.Handled;
		}

		void pf.IAdornment.RecalcLayout( pf.AdornmentItem item, ref Rectangle rect, ref Rectangle innerRect, int nFlags ) {
			switch ( item ) {
				case pf.AdornmentItem.Background:
					// Each skin item is passed the host before the rectangles are measured.
					if ( host != null && skin.Items != null ) {
						AdornmentElementDrawer[] items = skin.Items;
						for ( int n = 0; n < items.Length; n++ ) {
							AdornmentElementDrawer drawer = items[ n ];
							drawer.Draw( host );
						}
					}
					// Without MaskExternal, innerRect gets the inner rectangle and rect is reduced
					// to content only when nFlags is 0. With MaskExternal, only a nonzero nFlags
					// reduces rect.
					if ( ( skin.Flags & PainterFlags.MaskExternal ) == 0 ) {
						innerRect = element.ComputeInnerRect( ref rect, ref skin.LabelBounds );
						if ( nFlags == 0 ) {
							element.TryGetContentRect( ref rect, true, skin );
						}
					} else if ( nFlags != 0 ) {
						element.TryGetContentRect( ref rect, true, skin );
					}
					break;
				case pf.AdornmentItem.Adornment:
					this.Adornment( ref rect, ref innerRect, ( DockArea )nFlags );
					break;
				case pf.AdornmentItem.Mask:
					if ( ( skin.Flags & PainterFlags.InternalRect ) != 0 ) {
						// Like drawing, the inner-mask layout applies only to InternalRect skins.
						this.FrameUpdate( ref rect );
					}
					break;
			}
		}

		void pf.IAdornment.GetInternalOffset( pf.IAdornment innerElement, DockArea edge, out int pos, out int size ) {
			// Vertical edges read the top and height of IconBounds; horizontal edges read its left
			// and width.
			if ( AdornmentHelper.IsVertical( edge ) ) {
				pos = skin.IconBounds.Top;
				size = skin.IconBounds.Height;
				return;
			}
			pos = skin.IconBounds.Left;
			size = skin.IconBounds.Width;
		}

		pf.AdornmentFlags pf.IAdornment.Flags {
			get {
				// RaiseFrameSize is always reported; raw bit 2 is added for AdvancedDib skins, bit
				// 4 for skins without MaskExternal.
				pf.AdornmentFlags flags = pf.AdornmentFlags.RaiseFrameSize;
				if ( ( skin.Flags & PainterFlags.AdvancedDib ) != 0 ) {
					flags |= ( pf.AdornmentFlags )2;
				}
				if ( ( skin.Flags & PainterFlags.MaskExternal ) == 0 ) {
					flags |= ( pf.AdornmentFlags )4;
				}
				if ( ( skin.Flags & PainterFlags.InternalLine ) != 0 ) {
					flags |= pf.AdornmentFlags.LowerClientArea;
				}
				return flags;
			}
		}

		pf.IAdornmentHost pf.IAdornment.Host {
			get {
				return host;
			}
			set {
				host = value;
				// The new host's ambient is pushed into the element and the element color is
				// reported again, so the host must not be null.
				element.FrameAmbient = value.FrameAmbient;
				this.UpdateElementColor( );
			}
		}

		/// <summary>
		/// The skin's own color source is reported to the host only when BorderColor and
		/// GradientList are both set; otherwise 0 is sent.
		/// </summary>
		void UpdateElementColor( ) {
			// With no host there is nobody to inform; the Host setter calls this again once one is
			// attached.
			if ( host == null ) {
				return;
			}
			pf.ElementColor elementColor = 0;
			if ( ( skin.Flags & ( PainterFlags.BorderColor | PainterFlags.GradientList ) ) == ( PainterFlags.BorderColor | PainterFlags.GradientList ) ) {
				elementColor = skin.ColorSource;
			}
			host.SetElementInfo( ( pf.AdornmentElement )1, elementColor );
		}

		/// <summary>
		/// Paints the top run, both side strips between the corners, then the bottom run, recording
		/// the heights in layout for callers.
		/// </summary>
		void PaintFrame( ref pf.PaintInfo pi, ref Rectangle r, ref LayoutInfo layout ) {
			int heightSide, heightLt, heightRt;
			Rectangle r01 = new Rectangle( 0, 0, 0, 0 );
			element.ShrinkByBorder( ref r, skin );
			this.PaintEdge( ref pi, ref r, ref layout, layout.cornerLT, layout.borderT, layout.cornerRT, out heightLt, out heightRt );
			// minTop keeps the bottom run from rising above the taller top corner when the
			// rectangle is short.
			layout.minTop = Math.Max( heightLt, heightRt );
			r01.X = r.Left;
			r01.Y = r.Top + heightLt;
			// Example: r.Height 100, top-left corner 10 high, bottom-left corner 12 high gives a
			// left strip 78 high starting 10 below r.Top.
			r01.Height = r.Height - ( heightLt + element.MeasureSlot( layout.cornerLB ).Height );
			heightSide = this.PaintSide( ref pi, ref r01, heightLt, layout.borderL, ref layout );
			// PaintSide takes the outer right edge and shifts the strip left by its own width.
			r01.X = r.Right;
			r01.Y = r.Top + heightRt;
			r01.Height = r.Height - ( heightRt + element.MeasureSlot( layout.cornerRB ).Height );
			this.PaintSide( ref pi, ref r01, heightLt, layout.borderR, ref layout );
			// upperHeight becomes the top-left corner height plus the left strip's slot height.
			heightLt += heightSide;
			layout.upperHeight = heightLt;
			// The bottom run is aligned upward from r.Bottom by PaintEdge.
			layout.top = r.Bottom;
			this.PaintEdge( ref pi, ref r, ref layout, layout.cornerLB, layout.borderB, layout.cornerRB, out heightLt, out heightRt );
			layout.bottomHeight = Math.Max( heightLt, heightRt );
		}

		void DrawBackground( ref pf.AdornmentInfo info, ref pf.PaintInfo pi, ref Rectangle r, bool bItems ) {
			Rectangle r1 = r;
			pf.IGraphicsEx gx = pi.gx;
			Rectangle t;
			// Gradient skins fill their segments first, from the border color (or the ambient
			// color source when none is set) to the ambient gradient color.
			if ( ( skin.Flags & PainterFlags.GradientList ) != 0 ) {
				Rectangle[] gradient = element.LayoutSides( skin.Segments, r );
				if ( gradient != null ) {
					Color clrTop, clrBottom;
					if ( element.BorderColor.IsEmpty ) {
						clrTop = ( ( pf.IAmbientDisplay )element.FrameAmbient ).GetElementColor( skin.ColorSource );
					} else {
						clrTop = element.BorderColor;
					}
					clrBottom = ( ( pf.IAmbientDisplay )element.FrameAmbient ).GetElementColor( skin.GradientColor );
					Brush brushGradient = new System.Drawing.Drawing2D.LinearGradientBrush( r1, clrTop, clrBottom, skin.GradientMode );
					pi.gx.FillRectangles( brushGradient, gradient );
					brushGradient.Dispose( );
				}
			}
			element.UpdateColor( skin, info.clrExternal );
			element.ShrinkByBorder( ref r, skin );
			// adjX and adjY are how much ShrinkByBorder removed; for example r1 200 wide and r 190
			// wide gives adjX 10.
			int adjX = r1.Width - r.Width, adjY = r1.Height - r.Height;
			// Transparent external color skips the outer bands and the external corners.
			if ( info.clrExternal != System.Drawing.Color.Transparent ) {
				Brush brush = new SolidBrush( info.clrExternal );
				Rectangle border = skin.BorderBounds;
				if ( border.Top != 0 ) {
					t = new Rectangle( r1.Left, r1.Top, r1.Width, border.Top );
					gx.FillRectangle( brush, t );
				}
				if ( border.Left != 0 ) {
					t = new Rectangle( r1.Left, r1.Top, border.Left, r1.Height );
					gx.FillRectangle( brush, t );
				}
				if ( border.Height != 0 ) {
					// The bottom and right bands are widened by the shrink amount; with
					// border.Width 4 and adjX 10 the right band starts 14 left of r1.Right and is
					// 14 wide.
					t = new Rectangle( r1.Left, r1.Bottom - border.Height - adjY, r1.Width, border.Height + adjY );
					gx.FillRectangle( brush, t );
				}
				if ( border.Width != 0 ) {
					t = new Rectangle( r1.Right - border.Width - adjX, r1.Top, border.Width + adjX, r1.Height );
					gx.FillRectangle( brush, t );
				}
				brush.Dispose( );
				if ( ( skin.Flags & PainterFlags.ExternalCorners ) != 0 ) {
					element.Paint( ref pi, ref r1 );
				}
			}
			// t is the inner area; it is stored in info.rBack, which DrawAdornment later reads and
			// trims per dock edge.
			t = element.ComputeInnerRect( ref r, ref skin.LabelBounds );
			if ( !info.bNoBack ) {
				// Same back adornment: painted once; different ones: the info back is painted when
				// the color is not opaque and the paint back when it is not fully transparent.
				if ( info.adornmentBack == pi.adornmentBack ) {
					AdornmentHelper.PaintRectangle( ref pi, ref t, pi.adornmentBack, info.clrBack );
				} else {
					if ( info.clrBack.A != 255 ) {
						AdornmentHelper.PaintRectangle( ref pi, ref t, info.adornmentBack, info.clrBack );
					}
					if ( info.clrBack.A != 0 ) {
						AdornmentHelper.PaintRectangle( ref pi, ref t, pi.adornmentBack, info.clrBack );
					}
				}
			}
			info.rBack = t;
			LayoutInfo layout = new LayoutInfo( );
			layout.options = 0;
			layout.upperHeight = 0;
			layout.top = r.Top;
			layout.backColor = info.clrBack;
			layout.externalColor = info.clrExternal;
			layout.cornerLT = BorderSlot.CornerLT;
			layout.borderT = BorderSlot.BorderT;
			layout.cornerRT = BorderSlot.CornerRT;
			layout.cornerLB = BorderSlot.CornerLB;
			layout.borderB = BorderSlot.BorderB;
			layout.cornerRB = BorderSlot.CornerRB;
			layout.borderL = BorderSlot.BorderL;
			layout.borderR = BorderSlot.BorderR;
			// The outer frame uses the outer corner and border slots.
			this.PaintFrame( ref pi, ref r, ref layout );
			// Skin items are drawn only when bItems is true, which DrawAdornment passes as false.
			if ( bItems && info.host != null && skin.Items != null ) {
				AdornmentElementDrawer[] infoItems = skin.Items;
				for ( int n = 0; n < infoItems.Length; n++ ) {
					AdornmentElementDrawer drawer = infoItems[ n ];
					drawer.DrawWithOffset( info.host, pi.gx, ref r );
				}
			}
			// On return r is reduced to the content rectangle for the caller.
			element.TryGetContentRect( ref r, false, skin );
		}

		void DrawAdornment( ref pf.PaintInfo pi, ref Rectangle rect, DockArea edge, ref pf.AdornmentInfo ai ) {
			// MaskExternal skins cut a strip from the dock edge (CornerRadius wide for vertical
			// edges, Spacing high for horizontal ones), fill it with the external color and draw a
			// full background in what remains.
			if ( ( skin.Flags & PainterFlags.MaskExternal ) != 0 ) {
				int dim, pos;
				Rectangle strip;
				if ( AdornmentHelper.IsVertical( edge ) ) {
					dim = skin.CornerRadius;
					rect.Width -= dim;
					if ( edge == DockArea.Left ) {
						pos = rect.X;
						rect.X += dim;
					} else {
						pos = rect.Right;
					}
					strip = new Rectangle( pos, rect.Y, dim, rect.Height );
				} else {
					dim = skin.Spacing;
					rect.Height -= dim;
					if ( edge == DockArea.Top ) {
						pos = rect.Y;
						rect.Y += dim;
					} else {
						pos = rect.Bottom;
					}
					strip = new Rectangle( rect.X, pos, rect.Width, dim );
				}
				AdornmentHelper.PaintRectangle( ref pi, ref strip, null, ai.clrExternal );
				this.DrawBackground( ref ai, ref pi, ref rect, false );
				return;
			}
			// Otherwise the part of ai.rBack that belongs to this dock area is computed as ext1,
			// and ai.rBack is reduced by adj so later edges do not repaint it.
			Rectangle ext1 = ai.rBack;
			int adj;
			if ( AdornmentHelper.IsVertical( edge ) ) {
				if ( edge == DockArea.Right ) {
					// Example: rBack right at 300, rect spanning 250 to 290, ClientBounds.Width 5
					// gives ext1 width 300 - 290 + 40 - 5 = 45, starting at 255.
					ext1.Width = ext1.Right - rect.Right + rect.Width - skin.ClientBounds.Width;
					ext1.X = ai.rBack.Right - ext1.Width;
					adj = ext1.Width + skin.ScrollBounds.Width;
				} else {
					// With InternalLine the left part runs from rBack's left edge to rect's right
					// edge and no client or scroll bounds are added.
					if ( ( skin.Flags & PainterFlags.InternalLine ) != 0 ) {
						ext1.Width = rect.Left - ext1.Left + rect.Width;
						adj = ext1.Width;
					} else {
						ext1.Width = ext1.Left - rect.Left + rect.Width;
						ext1.Width += skin.ClientBounds.Left;
						adj = ext1.Width + skin.ScrollBounds.Left;
					}
					// Left and top parts take the front of rBack, so its origin moves by adj as
					// well as its size.
					ai.rBack.X += adj;
				}
				ai.rBack.Width -= adj;
			} else {
				if ( edge == DockArea.Bottom ) {
					ext1.Height = ext1.Bottom - rect.Bottom + rect.Height - skin.ClientBounds.Height;
					ext1.Y = ai.rBack.Bottom - ext1.Height;
					adj = ext1.Height + skin.ScrollBounds.Height;
				} else {
					if ( ( skin.Flags & PainterFlags.InternalLine ) != 0 ) {
						ext1.Height = rect.Top - ext1.Top + rect.Height;
						adj = ext1.Height;
					} else {
						ext1.Height = ext1.Top - rect.Top + rect.Height;
						ext1.Height += skin.ClientBounds.Top;
						adj = ext1.Height + skin.ScrollBounds.Top;
					}
					ai.rBack.Y += adj;
				}
				ai.rBack.Height -= adj;
			}
			if ( !ai.bNoBack ) {
				AdornmentHelper.PaintRectangle( ref pi, ref ext1, pi.adornmentBack, ai.clrBack );
			}
			// Draws the dock frame as two caps and a stretched middle, then removes the icon or
			// value bounds from rect.
			ext1 = rect;
			if ( AdornmentHelper.IsVertical( edge ) ) {
				if ( !ai.bNoAdornment ) {
					Size szTop = element.MeasureSlot( BorderSlot.DockTop ),
						szBottom = element.MeasureSlot( BorderSlot.DockBottom );
					if ( edge == DockArea.Right ) {
						// On the right edge the caps start CornerRadius in from rect's right; on
						// the left they start IconBounds.Left in.
						ext1.X = ext1.Right - skin.CornerRadius;
					} else {
						ext1.X += skin.IconBounds.Left;
					}
					ext1.Y -= skin.IconBounds.Top;
					ext1.Size = szTop;
					element.Draw( pi.gx, BorderSlot.DockTop, ref ext1 );
					ext1.Y += szTop.Height;
					// The middle piece spans rect's height extended by the IconBounds top and
					// height, minus both caps.
					ext1.Height = rect.Height + skin.IconBounds.Top + skin.IconBounds.Height - ( szTop.Height + szBottom.Height );
					Size szMiddle = element.MeasureSlot( BorderSlot.DockVertical );
					ext1.Width = szMiddle.Width;
					element.Draw( pi.gx, BorderSlot.DockVertical, ref ext1, skin.MarginBounds.Left, false );
					ext1.Y = rect.Bottom - szBottom.Height + skin.IconBounds.Height;
					ext1.Size = szBottom;
					element.Draw( pi.gx, BorderSlot.DockBottom, ref ext1 );
				}
				// rect loses IconBounds.Width, and on the left edge its origin moves past the
				// frame too.
				int w = skin.IconBounds.Width;
				if ( edge == DockArea.Left ) {
					rect.X += w;
				}
				rect.Width -= w;
				return;
			}
			if ( !ai.bNoAdornment ) {
				Size szLeft = element.MeasureSlot( BorderSlot.DockLeft ),
					szRight = element.MeasureSlot( BorderSlot.DockRight );
				if ( edge == DockArea.Bottom ) {
					ext1.Y = ext1.Bottom - skin.Spacing;
				} else {
					ext1.Y += skin.ValueBounds.Top;
				}
				ext1.X -= skin.ValueBounds.Left;
				ext1.Size = szLeft;
				element.Draw( pi.gx, BorderSlot.DockLeft, ref ext1 );
				ext1.X += szLeft.Width;
				// The middle piece spans rect's width extended by the ValueBounds left and width,
				// minus both caps.
				ext1.Width = rect.Width + skin.ValueBounds.Left + skin.ValueBounds.Width - ( szLeft.Width + szRight.Width );
				Size szCenter = element.MeasureSlot( BorderSlot.DockHorizontal );
				ext1.Height = szCenter.Height;
				element.Draw( pi.gx, BorderSlot.DockHorizontal, ref ext1, skin.MarginBounds.Left, true );
				ext1.X = rect.Right - szRight.Width + skin.ValueBounds.Width;
				ext1.Size = szRight;
				element.Draw( pi.gx, BorderSlot.DockRight, ref ext1 );
			}
			// rect loses ValueBounds.Height, and on the top edge its origin moves down past the
			// frame.
			int h = skin.ValueBounds.Height;
			if ( edge == DockArea.Top ) {
				rect.Y += h;
			}
			rect.Height -= h;
		}

		void Mask( ref pf.PaintInfo pi, ref Rectangle r, ref pf.AdornmentInfo ai ) {
			// A nested adornment replaces the inner frame: it draws its background with the
			// element color as external color, and ai.clrExternal is restored afterwards.
			pf.IAdornment inner = element.Adornment;
			if ( inner != null ) {
				Color clrTmp = ai.clrExternal;
				ai.clrExternal = element.EffectiveColor;
				inner.Draw( pf.AdornmentItem.Background, pi.gx, ref r, ref ai, ref pi );
				ai.clrExternal = clrTmp;
				return;
			}
			element.ShrinkByBorder( ref r, skin );
			BorderSlot slotTop, slotLeft, slotRight, slotBottom;
			// InternalRectExtra skins have dedicated inner border slots; other skins reuse the
			// dock slots.
			if ( ( skin.Flags & PainterFlags.InternalRectExtra ) != 0 ) {
				slotTop = BorderSlot.InnerBorderT;
				slotLeft = BorderSlot.InnerBorderL;
				slotRight = BorderSlot.InnerBorderR;
				slotBottom = BorderSlot.InnerBorderB;
			} else {
				slotTop = BorderSlot.DockHorizontal;
				slotLeft = BorderSlot.DockVertical;
				slotRight = BorderSlot.DockVertical;
				slotBottom = BorderSlot.DockHorizontal;
			}
			LayoutInfo layout = new LayoutInfo( );
			layout.options = BorderOptions.Mask;
			bool bBg;
			// The inner area is filled only when the back color differs from the external color
			// and is not transparent; then the widest corners are also kept in layout.
			if ( ai.clrBack != ai.clrExternal ) {
				bBg = ai.clrBack != System.Drawing.Color.Transparent;
			} else {
				bBg = false;
			}
			if ( bBg ) {
				layout.options |= BorderOptions.KeepWidestCorners;
			}
			layout.upperHeight = 0;
			layout.top = r.Top;
			layout.backColor = ai.clrBack;
			layout.externalColor = ai.clrExternal;
			layout.cornerLT = BorderSlot.InnerCornerLT;
			layout.borderT = slotTop;
			layout.cornerRT = BorderSlot.InnerCornerRT;
			layout.cornerLB = BorderSlot.InnerCornerLB;
			layout.borderB = slotBottom;
			layout.cornerRB = BorderSlot.InnerCornerRB;
			layout.borderL = slotLeft;
			layout.borderR = slotRight;
			if ( bBg ) {
				Rectangle[] edges = element.LayoutSides( skin.Edges, r );
				if ( edges != null ) {
					Brush brush = new SolidBrush( ai.clrBack );
					pi.gx.FillRectangles( brush, edges );
					brush.Dispose( );
				}
			}
			this.PaintFrame( ref pi, ref r, ref layout );
			// r is finally reduced to the area inside the mask, the same way RecalcLayout does for
			// the Mask item.
			this.FrameUpdate( ref r );
		}

		/// <summary>
		/// Layout counterpart of DrawAdornment: it removes the same dimension from rect and the
		/// scroll bounds from innerRect, so painting and layout agree.
		/// </summary>
		void Adornment( ref Rectangle rect, ref Rectangle innerRect, DockArea edge ) {
			int dim, dimExt;
			bool bMaskExternal = ( skin.Flags & PainterFlags.MaskExternal ) != 0;
			// MaskExternal skins first reduce rect to its content, then cut CornerRadius or
			// Spacing instead of the icon or value bounds.
			if ( bMaskExternal ) {
				element.TryGetContentRect( ref rect, true, skin );
			}
			if ( AdornmentHelper.IsVertical( edge ) ) {
				dim = bMaskExternal ? skin.CornerRadius : skin.IconBounds.Width;
				if ( edge == DockArea.Left ) {
					// innerRect shrinks by the scroll bounds: width or height on left and top
					// edges, left or top on right and bottom edges.
					dimExt = skin.ScrollBounds.Width;
					rect.X += dim;
					innerRect.X += dimExt;
				} else {
					dimExt = skin.ScrollBounds.Left;
				}
				rect.Width -= dim;
				innerRect.Width -= dimExt;
				return;
			}
			dim = bMaskExternal ? skin.Spacing : skin.ValueBounds.Height;
			if ( edge == DockArea.Top ) {
				dimExt = skin.ScrollBounds.Height;
				rect.Y += dim;
				innerRect.Y += dimExt;
			} else {
				dimExt = skin.ScrollBounds.Top;
			}
			rect.Height -= dim;
			innerRect.Height -= dimExt;
		}

		void FrameUpdate( ref Rectangle r ) {
			pf.IAdornment inner = element.Adornment;
			if ( inner != null ) {
				Rectangle ext = r;
				// A nested adornment computes the inner layout itself; ext is only a scratch copy
				// for its innerRect output.
				inner.RecalcLayout( pf.AdornmentItem.Background, ref r, ref ext, 0 );
				return;
			}
			// Without one, r becomes the inner rectangle computed from the skin's shadow bounds.
			r = element.ComputeInnerRect( ref r, ref skin.ShadowBounds );
		}
	}
}
