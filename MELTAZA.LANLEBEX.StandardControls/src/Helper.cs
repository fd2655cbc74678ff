/*
 * Loads embedded resources from the assembly that defines a given type and turns them into raw
 * bytes, Xamarin.Forms image sources or UTF-8 text; it also picks a value per platform. The
 * FromAssembly loaders build the resource name from the type's namespace, a dot and the given
 * name, then read the resource through ReadFully. Each loader returns null on any exception.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls
{
    public class Helper
    {
        /// <summary>
        /// For example, filename "a.bin" with a type in namespace N.Sub looks up "N.Sub.a.bin". A
        /// missing resource gives a null stream, ReadFully then throws on it, and the catch returns
        /// null.
        /// </summary>
        public static byte[] GetFileFromAssembly(string filename, Type type)
        {
            try
            {
                Assembly assembly = type.GetTypeInfo().Assembly;
                Stream stream = assembly.GetManifestResourceStream($"{type.GetTypeInfo().Namespace}.{filename}");
                return ReadFully(stream);
            }
            catch
            {
                return null;
            }
        }

        public static ImageSource GetImageSourceFromAssembly(string image, Type type)
        {
            ImageSource imageSource;
            try
            {
                Assembly assembly = type.GetTypeInfo().Assembly;
                var magicString = type.GetTypeInfo().Namespace;
                Stream stream = assembly.GetManifestResourceStream(magicString + "." + image);
                byte[] bytes = ReadFully(stream);
                // The bytes are read once here. Each time the factory is invoked, it gets a fresh
                // MemoryStream over the same array rather than a stream that has already been read
                // to its end.
                imageSource = ImageSource.FromStream(() => new MemoryStream(bytes));
            }
            catch
            {
                imageSource = null;
            }

            return imageSource;
        }

        /// <summary>
        /// Resolves the type's assembly and defers to the Assembly overload. Here imagePath must be
        /// the complete manifest resource name, because no namespace prefix is added.
        /// </summary>
        internal static object GetImageSourceFromFullPath(string imagePath, Type type)
        {
            try
            {
                Assembly assembly = type.GetTypeInfo().Assembly;
                return GetImageSourceFromFullPath(imagePath, assembly);
            }
            catch
            {
                return null;
            }
        }

        internal static object GetImageSourceFromFullPath(string imagePath, Assembly assembly)
        {
            object imageSource;
            try
            {
                Stream stream = assembly.GetManifestResourceStream(imagePath);
                byte[] bytes = ReadFully(stream);
                imageSource = ImageSource.FromStream(() => new MemoryStream(bytes));
            }
            catch
            {
                imageSource = null;
            }

            return imageSource;
        }

        public static string GetXamlFromAssembly(string xamlPath, Type type)
        {
            try
            {
                Assembly assembly = type.GetTypeInfo().Assembly;
                var magicString = type.GetTypeInfo().Namespace + "." + xamlPath;
                Stream stream = assembly.GetManifestResourceStream(magicString);
                byte[] bytes = ReadFully(stream);

                // A UTF-8 byte-order mark in the resource is decoded as a leading U+FEFF
                // character, not removed.
                return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Copies the stream from its current position to its end in 16 KB chunks and returns the
        /// collected bytes. A Read result of 0 marks the end, so a 40 KB stream might arrive as
        /// chunks of 16, 16 and 8 KB. The input stream is left open.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Any platform other than iOS or UWP, including Android, falls back to onAndroid.
        /// </summary>
        public static T OnPlatform<T>(T onIos, T onAndroid, T onUwp)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return onIos;
                case Device.UWP:
                    return onUwp;
                default:
                    return onAndroid;
            }
        }
    }
}
