using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Adornments
{
	/// <summary>
	/// Marks an adornment that a host places as a border.
	/// </summary>
	public interface IBorderAdornment
	{
	}

	/// <summary>
	/// Marks an adornment that a host places as a background.
	/// </summary>
	public interface IBackgroundAdornment
	{
	}

	public enum SimpleBorderType
	{
		Raised,
		RaisedOuter,
		RaisedInner,
		Sunken,
		SunkenInner,
		SunkenOuter,
		Etched,
		Bump,
		Dark,
		Light,
		Color,
	}

	public enum GradientType
	{
		Horizontal,
		Vertical,
		ForwardDiagonal,
		BackwardDiagonal,
		Angled,
		Radial,
	}

	/// <summary>
	/// The built-in skins. Values stay contiguous from zero: ImageBorder indexes its skin cache by
	/// them, and the Arch, Solid and Rounded variants load from those types' folders.
	/// </summary>
	public enum ImageBorderType
	{
		Plain,
		Shadow,
		Arch,
		ArchShadow,
		ArchLine,
		ArchTab,
		Solid,
		SolidThin,
		SolidThick,
		SolidShadow,
		SolidLine,
		SolidTab,
		SolidFrame,
		SolidPanel,
		Rounded,
		RoundedShadow,
		Square,
		RoundedThin,
		RoundedTab,
		RoundedPanel,
	}

	internal static class AdornmentHelper
	{
		internal static bool IsVertical(DockArea edge)
		{
			return edge == DockArea.Left || edge == DockArea.Right;
		}

		/// <summary>
		/// Draws the back adornment into r, or fills r with the colour when there is none.
		/// </summary>
		internal static void PaintRectangle(ref PaintInfo pi, ref Rectangle r, IAdornment back, Color color)
		{
			if (back == null)
			{
				Brush brush = new SolidBrush(color);
				pi.gx.FillRectangle(brush, r);
				brush.Dispose();
				return;
			}
			AdornmentInfo info = new AdornmentInfo();
			info.clrBack = info.clrExternal = color;
			info.host = back.Host;
			back.Draw(AdornmentItem.Background, pi.gx, ref r, ref info, ref pi);
		}

		/// <summary>
		/// A skin whose border.txt names another skin file reads from that file.
		/// </summary>
		internal static AdornmentSource OpenSkinFile(AdornmentSource source, string path)
		{
			return new EmbeddedResources(null, path);
		}
	}

	internal static class ResourceLocator
	{
		internal static Assembly ResourceAssembly
		{
			get { return typeof(ResourceLocator).Assembly; }
		}
	}

	/// <summary>
	/// A description keyed by name; the key itself is the text until a table supplies one.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class EldevexDescriptionAttribute : DescriptionAttribute
	{
		public EldevexDescriptionAttribute(string name) : base(name)
		{
		}
	}
}
