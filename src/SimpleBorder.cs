/*
 * Draws a single-style frame border by turning its SimpleBorderType into a BorderCoreType
 * combination that SimpleBorderCore measures and paints. The host calls RecalcLayout to take the
 * edge thickness out of a layout rectangle and Draw to paint that edge and then, in some cases,
 * the client background. Both paths switch on the adornment item (none or background, tab, item)
 * and on the dock area carried in nParam. The Color type draws no edge in either path. Setting
 * Type or InternalOpposite on an attached host calls OnAdornmentDirty(true, true), while setting
 * Color calls OnAdornmentDirty(false, false).
 */
using DravoTec.WinForms.Internal;
using DravoTec.WinForms;
using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Schema;


namespace DravoTec.WinForms.Adornments
{
	#region SimpleBorder Adornment

	/// <summary>
	/// INTERNAL SCOPE.
	/// Represents a simple, non-extensible border that is part of the layout.
	/// </summary>
	[TypeConverter(typeof(SimpleBorderConverter))]
	public sealed class SimpleBorder : MarshalByRefObject, IAdornment, IPersistable, IBorderAdornment
	{
		#region Fields

		/// <summary>
		/// Bit tested in adornmentPaint.paintBar that lets Draw paint the client background even
		/// when info.bNoBack is set.
		/// </summary>
		private const int PaintBarBack = 4;

		private SimpleBorderType	m_Type;
		/// <summary>
		/// Empty means no explicit color, so the Color getter falls back to the host's ambient line
		/// color and Draw falls back to clrExternal.
		/// </summary>
		private Color				m_clr;
		private bool				m_bInternalOpposite;
		/// <summary>
		/// Assigned through IAdornment.Host; while it is null, property setters notify nobody and
		/// Color returns m_clr as stored.
		/// </summary>
		private IAdornmentHost		m_Host;

		#endregion

		#region Constructor

		/// <summary>
		/// Color type with an empty color, so Draw paints no edge and RecalcLayout leaves the
		/// rectangles unchanged.
		/// </summary>
		public SimpleBorder() : this(SimpleBorderType.Color)
		{
		}

		public SimpleBorder(SimpleBorderType type, Color clr)
		{
			m_Type = type;
			m_clr = clr;
		}

		public SimpleBorder(SimpleBorderType type) : this(type, Color.Empty)
		{
		}

		#endregion

		#region Persistance

		void IPersistable.Serialize(bool bSerialize, IPersistBase persist)
		{
			// Type is stored under "Type" with Color as its default; the value the persist call
			// returns replaces the field.
			m_Type = (SimpleBorderType)persist.Serialize("Type", m_Type, SimpleBorderType.Color);
			persist.Serialize("Color", ref m_clr);
			persist.Serialize("InternalOpposite", ref m_bInternalOpposite, false);
		}

		#endregion

		#region IAdornment Members

		AdornmentFlags IAdornment.Flags
		{
			get
			{
				AdornmentFlags flags = AdornmentFlags.Back;
				// Relies on the enum's numeric order: every SimpleBorderType value up to and
				// including SunkenOuter also requests AdjustFrameLayout.
				if (m_Type <= SimpleBorderType.SunkenOuter)
				{
					flags |= AdornmentFlags.AdjustFrameLayout;
				}
				return flags;
			}
		}

		IAdornmentHost IAdornment.Host
		{
			get { return this.m_Host; }
			set { this.m_Host = value; }
		}

		/// <summary>
		/// Draws the border.
		/// </summary>
		/// <param name="g">Destination graphics.</param>
		/// <param name="r">Destination rectangle.</param>
		/// <param name="clrExternal">External color (used when no border color is set).</param>
		public void Draw(Graphics g, Rectangle r, Color clrExternal)
		{
			GraphicsEx gx = new GraphicsEx(g);
			// bNoBack is set so this public overload paints only the edge; the background is
			// painted only if paintBack holds and pInfo.paintBar has the PaintBarBack bit.
			AdornmentInfo info = new AdornmentInfo();
			info.clrExternal = clrExternal;
			info.bNoBack = true;

			PaintInfo pInfo = new PaintInfo();
			pInfo.adornment = this;
			pInfo.gx        = gx;
			((IAdornment)this).Draw(AdornmentItem.None, gx, ref r, ref info, ref pInfo);

			// Clears the caller's Graphics from the wrapper once drawing is done.
			gx.Graphics = null;
		}

		AdornmentFlags IAdornment.Draw(AdornmentItem adornmentItem, IGraphicsEx gx, 
			ref Rectangle rcClientRect, ref AdornmentInfo info, ref PaintInfo adornmentPaint)
		{
			DockArea		dockArea;
			BorderCoreType	type, typeOpposite;
			BorderCoreFlag	flags;
			Color			clr;
			Rectangle		rectSize, rect;
			bool			adjustOutside;
			bool			paintBack;
			int				edgeWidth, edgeHeight;

			// For the Color type no edge is drawn and control goes straight to the background
			// check.
			if (Type != SimpleBorderType.Color)
			{
				dockArea = (DockArea)info.nParam;

				// Get layout flags
				flags	 = GetFlags(adornmentItem, dockArea);
				type	 = GetBorderType();
				clr		 = this.Color;
				// Colors apply in this order: explicit m_clr, then the host's ambient line color
				// (via the Color getter), then the caller's external color.
				if (clr.IsEmpty)
					clr = info.clrExternal;

				switch (adornmentItem)
				{
					case AdornmentItem.None:
					case AdornmentItem.Background:
						// None and Background draw the edge on every side given by GetFlags, with
						// the client rectangle passed by reference.
						SimpleBorderCore.DrawEdge(gx, ref rcClientRect, type, flags, clr, false);
						break;

					case AdornmentItem.Tab:
					{
						rectSize      = new Rectangle(0, 0, 0, 0);
						rect          = rcClientRect;
						adjustOutside = true;

						// Etched and Bump drop their right and bottom edges and skip the outer
						// offset. Flat types drop the same edges but keep the offset. All other
						// types add Swap.
						if (type == (BorderCoreType.RaisedInner | BorderCoreType.SunkenOuter) ||
							type == (BorderCoreType.SunkenInner | BorderCoreType.RaisedOuter))
						{
							adjustOutside = false;
							flags &= ~(BorderCoreFlag.Right | BorderCoreFlag.Bottom);
						}
						else if ((type & BorderCoreType.Flat) != 0)
						{
							flags &= ~(BorderCoreFlag.Right | BorderCoreFlag.Bottom);
						}
						else
						{
							flags |= BorderCoreFlag.Swap;
						}

						// Measure the edge on an empty rectangle
						SimpleBorderCore.CalcEdge(ref rectSize, type, flags, true);
						// CalcEdge measures the edge by shrinking an empty rectangle, so the
						// thickness comes out negative and is negated: a 2 px edge leaves Width
						// -2, giving edgeWidth 2.
						edgeWidth  = -rectSize.Width;
						edgeHeight = -rectSize.Height;

						if (AdornmentHelper.IsVertical(dockArea))
						{
							// The strip is cut from the rectangle's inner side: with X=0, Width=20
							// and a 2 px edge, a Left dock gives X=18, Width=2, while a Right dock
							// keeps X=0.
							if (dockArea == DockArea.Left) rect.X = rect.Right - edgeWidth;
							rect.Width = edgeWidth;
						}
						else
						{
							if (dockArea == DockArea.Top) rect.Y = rect.Bottom - edgeHeight;
							rect.Height = edgeHeight;
						}

						if (info.adornmentOutside != null && adjustOutside)
						{
							int horzOffset;
							int vertOffset;

							// Lengthens the strip by the outer border's offsets so it reaches that
							// border's corners: Y=10, Height=50 with offsets 1 and 1 becomes Y=9,
							// Height=52.
							info.adornmentOutside.GetInternalOffset(this, dockArea, out horzOffset, out vertOffset);
							if (AdornmentHelper.IsVertical(dockArea))
							{
								rect.Y      -= horzOffset;
								rect.Height += horzOffset + vertOffset;
							}
							else
							{
								rect.X     -= horzOffset;
								rect.Width += horzOffset + vertOffset;
							}
						}

						SimpleBorderCore.DrawEdge(gx, ref rect, type, flags, clr, false);

						// Remove the edge from the client
						if (AdornmentHelper.IsVertical(dockArea))
						{
							// Removes the strip from the client on the same side it was drawn: a
							// Right-docked strip sits at the left, so the client moves right by
							// the thickness.
							if (dockArea == DockArea.Right) rcClientRect.X += edgeWidth;
							rcClientRect.Width -= edgeWidth;
						}
						else
						{
							if (dockArea == DockArea.Bottom) rcClientRect.Y += edgeHeight;
							rcClientRect.Height -= edgeHeight;
						}
						break;
					}

					case AdornmentItem.Item:
						// With InternalOpposite only the opposite type is drawn. Otherwise
						// non-flat types draw the opposite edge first and then the normal one,
						// forming a double border. Flat types draw one edge.
						typeOpposite = GetTypeOpposite();

						// Opposite?
						if (InternalOpposite)
						{
							type = typeOpposite;
						}
						else if ((type & BorderCoreType.Flat) == 0)
						{
							SimpleBorderCore.DrawEdge(gx, ref rcClientRect, typeOpposite, flags, clr, false);
						}

						SimpleBorderCore.DrawEdge(gx, ref rcClientRect, type, flags, clr, false);
						break;
				}
			}

			// The background counts as distinct only for client-docked borders whose back color is
			// neither the external color nor transparent.
			paintBack = info.dockBorder == DockBorder.Client &&
						info.clrBack != info.clrExternal &&
						info.clrBack != Color.Transparent;

			if (!info.bNoBack || (paintBack && ((int)adornmentPaint.paintBar & PaintBarBack) != 0))
			{
				AdornmentHelper.PaintRectangle(ref adornmentPaint, ref rcClientRect, adornmentPaint.adornmentBack, info.clrBack);
			}

			// Every path, including the Color type, reports Client.
			return AdornmentFlags.Client;
		}

		void IAdornment.RecalcLayout(AdornmentItem adornmentItem, ref Rectangle rect, ref Rectangle rcClientRect, int nParam)
		{
			DockArea		dockArea;
			BorderCoreFlag	flags;
			BorderCoreType	type;
			Rectangle		rcRest;

			// The Color type reserves no space, matching Draw, which paints no edge for it.
			if (Type == SimpleBorderType.Color) return;
			
			dockArea = (DockArea)nParam;

			// Get layout flags
			flags = GetFlags(adornmentItem, dockArea);
			type = GetBorderType();
			rcRest = rect;

			if (adornmentItem == AdornmentItem.Tab)
			{
				// Mirrors the edge removal Draw uses for tabs. The Swap flag is not added here.
				if (type == (BorderCoreType.RaisedInner | BorderCoreType.SunkenOuter) ||
					type == (BorderCoreType.SunkenInner | BorderCoreType.RaisedOuter) ||
					(type & BorderCoreType.Flat) != 0)
				{
					flags &= ~(BorderCoreFlag.Right | BorderCoreFlag.Bottom);
				}
			}

			// Shrinks rect by the edge thickness on each side given in flags.
			SimpleBorderCore.CalcEdge(ref rect, type, flags, true);

			if (adornmentItem == AdornmentItem.Tab)
			{
				// Left
				if (dockArea == DockArea.Left)
				{
					// For Left and Top tabs the origin coordinate is put back to its value before
					// CalcEdge, so only the size keeps the reduction.
					rect.X	= rcRest.X;
				}
				// Top
				else if (dockArea == DockArea.Top)
				{
					rect.Y	= rcRest.Y;
				}
				return;
			}

			// Second edge for the double border
			if (adornmentItem == AdornmentItem.Item && !InternalOpposite && (type & BorderCoreType.Flat) == 0)
			{
				// Reserves room for the second edge that Draw paints for items when
				// InternalOpposite is off and the type is not flat; the same type is measured
				// twice.
				SimpleBorderCore.CalcEdge(ref rect, type, flags, true);
			}
		}

		void IAdornment.GetInternalOffset(IAdornment outer, DockArea dockOuter, out int horz, out int vert)
		{
			BorderCoreType	typeOuter;
			int				hOffset;

			// The offset counts one for an Outer component and one more for an Inner component
			// when dockOuter is not all sides: Raised docked on one side gives 2, on all sides 1.
			typeOuter = GetBorderType();
			hOffset   = 0;

			if ((typeOuter & BorderCoreType.Outer) != 0) 
			{
				hOffset++;
			}

			if (DockBorderEx.IsAll(dockOuter) == false && (typeOuter & BorderCoreType.Inner) != 0)
			{
				hOffset++;
			}

			horz = vert = hOffset;
		}

		void IDisposable.Dispose()
		{}

		public override string ToString()
		{
			return "Simple Border";
		}

		#endregion

		#region Public Properties


		/// <summary>
		/// Module name.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public string AssemblyName
		{
			get
			{ 
				// Returns the simple name of this class's assembly; the setter ignores its value.
				return this.GetType().Assembly.GetName().Name; 
			}
			set
			{
			}
		}

		/// <summary>
		/// Gets or sets the border color.
		/// </summary>
		[EldevexDescription("SimpleBorder.Color")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[NotifyParentProperty(true)]
		public Color Color
		{
			get
			{
				// Without an explicit color and with no host, Empty is returned, and Draw then
				// uses the caller's external color.
				if ((m_clr.IsEmpty) && (m_Host != null))
				{
					return ((IAmbientDisplay)m_Host.FrameAmbient).GetElementColor(ElementColor.Line);
				}
				return m_clr;
			}

			set
			{
				m_clr = value;
				// A color change passes false to both dirty flags, unlike Type and
				// InternalOpposite, which pass true.
				if (m_Host != null) m_Host.OnAdornmentDirty(false, false);
			}
		}

		/// <summary>
		/// Gets or sets whether the border is built on the inside of its parent border in particular cases. This
		/// property is useful for multi-borders and prevents odd fills in the corner areas (like boxes in the corner).
		/// </summary>
		[EldevexDescription("SimpleBorder.InternalOpposite")]
		[DefaultValue(false)]
		public bool InternalOpposite
		{
			get
			{
				return m_bInternalOpposite;
			}

			set
			{
				m_bInternalOpposite = value;
				if (m_Host != null) m_Host.OnAdornmentDirty(true, true);
			}
		}

		/// <summary>
		/// Gets or sets the border type.
		/// </summary>
		[EldevexDescription("SimpleBorder.Type"), NotifyParentProperty(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(SimpleBorderType.Color)]
		public SimpleBorderType Type
		{
			get { return m_Type; }
			set
			{
				m_Type = value;
				if (m_Host != null)
				{
					// A type change can alter the border thickness and flags, so the host is told
					// to redo layout, as for InternalOpposite and unlike color changes.
					m_Host.OnAdornmentDirty(true, true);
				}
			}
		}

		/// <summary>
		/// INTERNAL USE ONLY.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeColor()
		{
			// Only an explicitly set color is serialized; a color taken from the host's ambient
			// settings is not.
			return ! m_clr.IsEmpty;
		}

		#endregion

		#region Private Support

		BorderCoreFlag GetFlags(AdornmentItem adornmentItem, DockArea dockArea)
		{
			// Tabs docked left or right get only left and right edges, tabs docked top or bottom
			// only top and bottom. Every other item or dock area gets all four, always with
			// Adjust.
			if (adornmentItem == AdornmentItem.Tab)
			{
				switch (dockArea)
				{
					case DockArea.Left:
					case DockArea.Right:
						return BorderCoreFlag.Left | BorderCoreFlag.Right | BorderCoreFlag.Adjust;

					case DockArea.Top:
					case DockArea.Bottom:
						return BorderCoreFlag.Top | BorderCoreFlag.Bottom | BorderCoreFlag.Adjust;
				}
			}

			return BorderCoreFlag.Top | BorderCoreFlag.Left | BorderCoreFlag.Right | BorderCoreFlag.Bottom | BorderCoreFlag.Adjust;
		}

		BorderCoreType GetBorderType()
		{
			// Values not listed map to 0. The Color mapping is never used by Draw or RecalcLayout,
			// which return first for that type.
			switch (Type)
			{
				case SimpleBorderType.Raised:			return BorderCoreType.RaisedInner | BorderCoreType.RaisedOuter;
				case SimpleBorderType.RaisedOuter:		return BorderCoreType.RaisedOuter;
				case SimpleBorderType.Dark:				return BorderCoreType.DarkOuter;
				case SimpleBorderType.Etched:			return BorderCoreType.RaisedInner | BorderCoreType.SunkenOuter;
				case SimpleBorderType.Color:			return BorderCoreType.Outer | BorderCoreType.Flat;
				case SimpleBorderType.RaisedInner:		return BorderCoreType.RaisedInner;
				case SimpleBorderType.Bump:				return BorderCoreType.SunkenInner | BorderCoreType.RaisedOuter;
				case SimpleBorderType.SunkenOuter:		return BorderCoreType.SunkenOuter;
				case SimpleBorderType.Sunken:			return BorderCoreType.SunkenInner | BorderCoreType.SunkenOuter;
				case SimpleBorderType.SunkenInner:		return BorderCoreType.SunkenInner;
				case SimpleBorderType.Light:			return BorderCoreType.LightOuter;
			}

			return 0;
		}

		BorderCoreType GetTypeOpposite()
		{
			// Swaps raised and sunken parts, for example Sunken to RaisedInner|RaisedOuter. Dark,
			// Etched, Color, Bump and Light map to the same value as in GetBorderType.
			switch (Type)
			{
				case SimpleBorderType.Raised:			return BorderCoreType.SunkenInner | BorderCoreType.SunkenOuter;
				case SimpleBorderType.RaisedOuter:		return BorderCoreType.SunkenOuter;
				case SimpleBorderType.Dark:				return BorderCoreType.DarkOuter;
				case SimpleBorderType.Etched:			return BorderCoreType.RaisedInner | BorderCoreType.SunkenOuter;
				case SimpleBorderType.Color:			return BorderCoreType.Outer | BorderCoreType.Flat;
				case SimpleBorderType.RaisedInner:		return BorderCoreType.SunkenInner;
				case SimpleBorderType.Bump:				return BorderCoreType.SunkenInner | BorderCoreType.RaisedOuter;
				case SimpleBorderType.SunkenOuter:		return BorderCoreType.RaisedOuter;
				case SimpleBorderType.Sunken:			return BorderCoreType.RaisedInner | BorderCoreType.RaisedOuter;
				case SimpleBorderType.SunkenInner:		return BorderCoreType.RaisedInner;
				case SimpleBorderType.Light:			return BorderCoreType.LightOuter;
			}

			return 0;
		}
		
		#endregion

	}

	#endregion



}
