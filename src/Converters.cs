using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;

namespace DravoTec.WinForms.Adornments
{
	/// <summary>
	/// An expandable converter that gives the designer an InstanceDescriptor: by default the
	/// parameterless constructor, the rest left to the properties.
	/// </summary>
	public class InstanceDescriptorConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor) && value != null)
				return GetDescriptor(value);
			return base.ConvertTo(context, culture, value, destinationType);
		}

		protected virtual InstanceDescriptor GetDescriptor(object value)
		{
			return new InstanceDescriptor(value.GetType().GetConstructor(Type.EmptyTypes), null, false);
		}
	}

	/// <summary>
	/// Type and Color are hidden from property serialization, so they go through the constructor.
	/// </summary>
	public class SimpleBorderConverter : InstanceDescriptorConverter
	{
		protected override InstanceDescriptor GetDescriptor(object value)
		{
			SimpleBorder border = (SimpleBorder) value;
			return new InstanceDescriptor(typeof(SimpleBorder).GetConstructor(new Type[] { typeof(SimpleBorderType), typeof(Color) }),
				new object[] { border.Type, border.Color }, false);
		}
	}

	/// <summary>
	/// Type is hidden from property serialization, so it goes through the constructor.
	/// </summary>
	public class ImageBorderConverter : InstanceDescriptorConverter
	{
		protected override InstanceDescriptor GetDescriptor(object value)
		{
			return new InstanceDescriptor(typeof(ImageBorder).GetConstructor(new Type[] { typeof(ImageBorderType) }),
				new object[] { ((ImageBorder) value).Type }, false);
		}
	}
}
