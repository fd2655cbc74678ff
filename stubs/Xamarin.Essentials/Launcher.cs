// Stand-in for Xamarin.Essentials.Launcher: there is no other app to hand the URI to, so it is
// printed and kept in OpenedUris.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        public static Task OpenAsync(Uri uri)
        {
            OpenedUris.Add(uri);
            Console.WriteLine($"[open] {uri}");
            return Task.CompletedTask;
        }
    }
}
