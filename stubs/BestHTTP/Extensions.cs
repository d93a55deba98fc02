// Stand-in for Best HTTP (HTTP client library): BestHTTP.Extensions, the stream helper the game borrows to write text files.
using System.IO;
using System.Text;

namespace BestHTTP.Extensions
{
    public static class Extensions
    {
        /// <summary>Writes the line as UTF-8 followed by CR LF.</summary>
        public static void WriteLine(this Stream fs, string line)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(line + "\r\n");
            fs.Write(bytes, 0, bytes.Length);
        }
    }
}
