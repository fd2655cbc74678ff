// Stand-in for Java.IO.File: a path on this machine's disk.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// Directories count as missing here, unlike Java, where exists() is also true for a
        /// directory.
        /// </summary>
        public bool Exists() => System.IO.File.Exists(Path);

        public bool Delete()
        {
            bool existed = Exists();
            System.IO.File.Delete(Path);
            return existed;
        }

        public override string ToString() => Path;
    }
}
