/*
 * Loads resources as text or bytes: manifest resources embedded in the executing assembly by name,
 * and WPF application resources by URI. Each method catches any exception and returns an empty
 * string or empty array instead, so callers cannot tell a missing resource from an empty one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Resources;

// This class contains various helper methods used throughout this module.
namespace AppLauncherHubModule
{
    public static class Utils
    {

        // Reads a text-based embedded resource.
        public static string ReadTextResource(string name)
        {
            // Defaults to UTF-8; the overload below takes any other encoding.
            return ReadTextResource(name, Encoding.UTF8);
        }

        // Reads a text-based embedded resource.  
        public static string ReadTextResource(string name, Encoding encoding)
        {
            try
            {
                // An unknown name yields a null stream, which makes the StreamReader constructor
                // throw and falls to the catch. Disposing the reader also closes the resource
                // stream.
                using (var reader = new StreamReader(Assembly.GetExecutingAssembly()
                                                           .GetManifestResourceStream(name),
                                                           encoding))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (System.Exception)
            {
                return string.Empty;
            }
        }

        // Reads a binary image resource.
        public static byte[] ReadImageResource(string name)
        {
            byte[] imageData;

            try
            {
                Stream stream = Assembly.GetExecutingAssembly()
                                                .GetManifestResourceStream(name);
                var memoryStream = new MemoryStream();
                // A null stream from an unknown name throws here, so the result becomes an empty
                // array.
                stream.CopyTo(memoryStream);
                imageData = memoryStream.ToArray();
            }
            catch (System.Exception)
            {
                imageData = new byte[0];
            }

            return imageData;
        }

        // Helper function to convert a system resource to a byte array.
        public static byte[] ResourceToBytes(Uri resource)
        {
            byte[] imageData = new byte[0];

            try
            {
                // If no stream comes back, the next line throws and the catch returns an empty
                // array.
                StreamResourceInfo sri = Application.GetResourceStream(resource);
                var memoryStream = new MemoryStream();
                sri.Stream.CopyTo(memoryStream);
                imageData = memoryStream.ToArray();
            }
            catch (System.Exception ex)
            {
                imageData = new byte[0];
                // Only this reader reports its failure, and it writes to the console rather than a
                // log.
                System.Console.WriteLine("Error is: " + ex);
            }

            return imageData;
        }

    }
}
