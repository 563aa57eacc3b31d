// Stands in for the hub SDK (Intel.Unite.Common): only the members the plug-in calls.
using System;
using System.IO;
using System.Reflection;
using Intel.Unite.Common.Display;

namespace Intel.Unite.Common.Utils
{
	public static class BytesHelper
	{
		/// <summary>
		/// Reads an embedded image resource of the given assembly into a UniteImage.
		/// </summary>
		public static UniteImage SetImageFromResource(Guid id, UniteImageType imageType, string resourceName, Assembly assembly)
		{
			using (var stream = assembly.GetManifestResourceStream(resourceName))
			using (var memoryStream = new MemoryStream())
			{
				stream.CopyTo(memoryStream);
				return new UniteImage { Id = id, Data = memoryStream.ToArray(), DataType = imageType };
			}
		}
	}
}
