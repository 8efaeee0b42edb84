// A stand-in for the maker's file storage, which is not to be had here. It serves the folder files
// beside this file over HTTP, as AzureClient reads and writes the storage: GET gives a file, or a
// folder zipped when a zip of its name is asked for; PUT stores a file.
// Usage: Storage [prefix], by default http://localhost:5080/
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Storage
{
    internal static class Program
    {
        private static readonly string _files = FilesFolder();

        /// <summary>
        /// Answers each request on a thread of its own until the process is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://localhost:5080/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine($"Serving {_files} on {prefix}");
            while (true)
            {
                var context = listener.GetContext();
                Task.Run(() => Answer(context));
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            var path = Path.Combine(_files, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/'));
            try
            {
                if (request.HttpMethod == "PUT")
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    using (var file = File.Create(path))
                    {
                        request.InputStream.CopyTo(file);
                    }

                    response.StatusCode = (int)HttpStatusCode.Created;
                }
                else
                {
                    var content = Read(path);
                    if (content == null)
                    {
                        response.StatusCode = (int)HttpStatusCode.NotFound;
                    }
                    else
                    {
                        response.ContentLength64 = content.Length;
                        response.OutputStream.Write(content);
                    }
                }
            }
            catch (Exception ex)
            {
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
                Console.WriteLine(ex.Message);
            }

            Console.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath} {response.StatusCode}");
            response.Close();
        }

        /// <summary>
        /// The file at the path; for a missing X.zip, the folder X beside it zipped; else null.
        /// </summary>
        private static byte[] Read(string path)
        {
            if (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }

            var folder = Path.ChangeExtension(path, null);
            if (Path.GetExtension(path) != ".zip" || !Directory.Exists(folder))
            {
                return null;
            }

            using (var zip = new MemoryStream())
            {
                ZipFile.CreateFromDirectory(folder, zip);
                return zip.ToArray();
            }
        }

        private static string FilesFolder([CallerFilePath] string source = "") =>
            Path.Combine(Path.GetDirectoryName(source), "files");
    }
}
