// Stand-in for Mono.Android: Java.IO (File, FileDescriptor, IOException, FileNotFoundException, ByteArrayOutputStream).
using System.Text;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        private readonly string path;

        public File(string path)
        {
            this.path = path;
        }

        public string Path
        {
            get { return path; }
        }

        public string AbsolutePath
        {
            get { return System.IO.Path.GetFullPath(path); }
        }

        public override string ToString()
        {
            return path;
        }
    }

    // An open file: the stand-ins' descriptors name the file they were opened on.
    public sealed class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string path)
        {
            FilePath = path;
        }

        internal string FilePath { get; }

        internal bool Closed { get; set; }
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }

    public class ByteArrayOutputStream : Java.Lang.Object
    {
        private readonly System.IO.MemoryStream bytes = new System.IO.MemoryStream();

        public void Write(byte[] buffer, int offset, int count)
        {
            bytes.Write(buffer, offset, count);
        }

        public string ToString(string charsetName)
        {
            return Encoding.GetEncoding(charsetName).GetString(bytes.GetBuffer(), 0, (int)bytes.Length);
        }
    }
}
