/*
 * Tests that adornments survive a save and load through IPersistable.Serialize with an in-memory
 * TestStore, and that their type converters produce InstanceDescriptors. RoundTrip writes one
 * object, switches the store to reading and loads into a differently configured object. It then
 * draws both on 60x50 canvases and requires every pixel to be equal, so a setting that changes
 * drawing but is not stored fails the test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using Xunit;
using static Adornments.Tests.Pixels;

namespace Adornments.Tests
{
	/// <summary>
	/// Plays the chart's store: it keeps values by name, and skips a value equal to its default.
	/// </summary>
	class TestStore : IPersistBase
	{
		/// <summary>
		/// Holds only the names whose value differed from the default when written.
		/// </summary>
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public bool Writing = true;

		/// <summary>
		/// When writing, it stores the value unless it equals the default and returns the value
		/// unchanged. When reading, it returns the stored value, or the default for a name that was
		/// skipped, so a skipped setting puts the loaded object back to its default.
		/// </summary>
		object Value(string name, object value, object defaultValue)
		{
			if (Writing)
			{
				if (!Equals(value, defaultValue))
					values[name] = value;
				return value;
			}
			object stored;
			return values.TryGetValue(name, out stored) ? stored : defaultValue;
		}

		public Enum Serialize(string name, Enum value, Enum defaultValue) { return (Enum) Value(name, value, defaultValue); }
		public object Serialize(string name, object value, object defaultValue, ObjFlags flags) { return Value(name, value, defaultValue); }
		/// <summary>
		/// Colours use Color.Empty as their default, so an empty colour is never stored.
		/// </summary>
		public void Serialize(string name, ref Color value) { value = (Color) Value(name, value, Color.Empty); }
		public void Serialize(string name, ref bool value, bool defaultValue) { value = (bool) Value(name, value, defaultValue); }
		public void Serialize(string name, ref int value, int defaultValue) { value = (int) Value(name, value, defaultValue); }
		public void Serialize(string name, ref float value, float defaultValue) { value = (float) Value(name, value, defaultValue); }
		public void Serialize(string name, ref Image value) { value = (Image) Value(name, value, null); }
	}

	public class PersistenceTests
	{
		static void RoundTrip(IPersistable original, IPersistable loaded, Action<object, Graphics> draw)
		{
			TestStore store = new TestStore();
			// Writing must be switched off between the two Serialize calls; otherwise the load
			// would store the loaded object's values instead of reading the original's.
			original.Serialize(true, store);
			store.Writing = false;
			loaded.Serialize(false, store);
			using (Bitmap a = Canvas(60, 50, Color.White), b = Canvas(60, 50, Color.White))
			{
				using (Graphics g = Graphics.FromImage(a))
					draw(original, g);
				using (Graphics g = Graphics.FromImage(b))
					draw(loaded, g);
				for (int x = 0; x < 60; x++)
					for (int y = 0; y < 50; y++)
						Assert.Equal(At(a, x, y), At(b, x, y));
			}
		}

		static readonly Rectangle Area = new Rectangle(5, 5, 50, 40);

		[Fact]
		public void SimpleBorder_RoundTripsTypeColourAndInternalOpposite()
		{
			SimpleBorder original = new SimpleBorder(SimpleBorderType.Bump, Color.Teal), loaded = new SimpleBorder(SimpleBorderType.Raised);
			original.InternalOpposite = true;
			RoundTrip(original, loaded, (o, g) => ((SimpleBorder) o).Draw(g, Area, Color.Red));
			Assert.True(loaded.InternalOpposite);
			Assert.Equal(SimpleBorderType.Bump, loaded.Type);
		}

		[Fact]
		public void GradientBackground_RoundTripsItsSettingsAndDefaults()
		{
			GradientBackground original = new GradientBackground(GradientType.Angled), loaded = new GradientBackground();
			original.Angle = 30;
			original.Colors.Add(Color.Red);
			original.Colors.Add(Color.Yellow);
			original.Position.Add(0f); original.Position.Add(0.4f); original.Position.Add(1f);
			original.Factor.Add(0f); original.Factor.Add(0.7f); original.Factor.Add(1f);
			// The loaded object starts at 70, and the round trip must bring EffectArea back to 20.
			loaded.EffectArea = 70;
			RoundTrip(original, loaded, (o, g) => ((GradientBackground) o).Draw(g, Area, Color.White));
			Assert.Equal(20, loaded.EffectArea);
		}

		[Fact]
		public void ImageBackground_RoundTripsModeImageAndBackColor()
		{
			// A navy 8x6 image centred on a 50x40 area, so the image, the mode and the orange back
			// colour all show in the compared pixels.
			ImageBackground original = new ImageBackground(Canvas(8, 6, Color.Navy)), loaded = new ImageBackground();
			original.Mode = ImageMode.Center;
			original.BackColor = Color.Orange;
			RoundTrip(original, loaded, (o, g) => ((ImageBackground) o).Draw(g, Area, Color.White));
			Assert.Equal(ImageMode.Center, loaded.Mode);
		}

		[Fact]
		public void ImageBorder_RoundTripsTypeAndColourAndRebuildsTheSkin()
		{
			ImageBorder original = new ImageBorder(ImageBorderType.SolidThick, Color.Purple), loaded = new ImageBorder();
			RoundTrip(original, loaded, (o, g) => ((ImageBorder) o).Draw(g, Area, Color.Gold));
			Assert.Equal(ImageBorderType.SolidThick, loaded.Type);
		}

		[Fact]
		public void Converters_GiveAnInstanceDescriptorThatBuildsAnEqualAdornment()
		{
			object[] adornments = { new SimpleBorder(SimpleBorderType.Etched, Color.Red), new ImageBorder(ImageBorderType.Arch),
				new GradientBackground(), new ImageBackground() };
			foreach (object adornment in adornments)
			{
				// Each converter must be an ExpandableObjectConverter. Its descriptor is
				// incomplete, so the object it builds may still need further properties set.
				TypeConverter converter = TypeDescriptor.GetConverter(adornment);
				Assert.IsAssignableFrom<ExpandableObjectConverter>(converter);
				InstanceDescriptor descriptor = (InstanceDescriptor) converter.ConvertTo(adornment, typeof(InstanceDescriptor));
				Assert.False(descriptor.IsComplete);
				object built = descriptor.Invoke();
				Assert.IsType(adornment.GetType(), built);
				// Where an adornment has a Type property, the built object must report the same
				// value; where it has none, both sides are null. A SimpleBorder must also keep its
				// red colour.
				Assert.Equal(TypeDescriptor.GetProperties(adornment)["Type"]?.GetValue(adornment), TypeDescriptor.GetProperties(built)["Type"]?.GetValue(built));
				if (built is SimpleBorder)
					Assert.Equal(Color.Red, ((SimpleBorder) built).Color);
			}
		}
	}
}
