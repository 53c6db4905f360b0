using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace DravoTec.WinForms.Adornments
{
	/// <summary>
	/// Reads a skin: text resources value by value, one value a line, and images by name.
	/// </summary>
	internal abstract class AdornmentSource : IDisposable
	{
		TextReader reader;

		/// <summary>
		/// Opens a text resource, or returns null when there is none of that name.
		/// </summary>
		protected abstract TextReader OpenText(string path);

		public abstract Image GetImage(string name);

		/// <summary>
		/// The path of a resource relative to this source; a null folder means the source's own.
		/// </summary>
		public string GetResourcePath(string folder, string name, string extension, Assembly assembly)
		{
			return folder == null ? name + extension : folder + "." + name + extension;
		}

		/// <summary>
		/// Opens the text resource for reading; true when it exists.
		/// </summary>
		public bool HasResource(string path)
		{
			Close();
			reader = OpenText(path);
			return reader != null;
		}

		/// <summary>
		/// The next value as a string; null past the end.
		/// </summary>
		public string ReadString()
		{
			return reader.ReadLine();
		}

		public int ReadInt32()
		{
			return int.Parse(ReadString(), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The next value as a host element id.
		/// </summary>
		public int ReadElement()
		{
			return ReadInt32();
		}

		public void Close()
		{
			if (reader != null)
				reader.Dispose();
			reader = null;
		}

		public virtual void Dispose()
		{
			Close();
		}
	}

	/// <summary>
	/// The manifest resources of ResourceLocator.ResourceAssembly named prefix + folder + "." +
	/// name; with a null prefix, folder is a .resources file holding the same names.
	/// </summary>
	internal sealed class EmbeddedResources : AdornmentSource
	{
		string prefix;
		ResourceSet file;

		public EmbeddedResources(string prefix, string folder)
		{
			if (prefix == null)
				file = new ResourceSet(folder);
			else
				this.prefix = prefix + folder + ".";
		}

		Stream OpenStream(string name)
		{
			return ResourceLocator.ResourceAssembly.GetManifestResourceStream(prefix + name);
		}

		protected override TextReader OpenText(string path)
		{
			if (file != null)
			{
				string text = file.GetString(path);
				return text == null ? null : new StringReader(text);
			}
			Stream stream = OpenStream(path);
			return stream == null ? null : new StreamReader(stream);
		}

		/// <summary>
		/// A copy of the image, so that no stream stays open behind it; null when there is none.
		/// </summary>
		public override Image GetImage(string name)
		{
			if (file != null)
			{
				Image image = file.GetObject(name) as Image;
				return image == null ? null : new Bitmap(image);
			}
			using (Stream stream = OpenStream(name))
			{
				if (stream == null)
					return null;
				using (Image image = Image.FromStream(stream))
					return new Bitmap(image);
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			if (file != null)
				file.Dispose();
		}
	}
}
