// Stand-in for the data centre and the drill engine (WePlatform): a small HTTP server on 127.0.0.1
// that answers the POST paths the back end calls, from the files of a data folder:
//   clients.json        message clients' broker settings (MsgClientDto list), by AppId
//   packages/{no}.xml   one package each: the Package element's Name and Description attributes
//   runs/{playNo}.json  a play's running package data node, as the engine reports it
// An unknown id answers an empty body. Usage: WePlatform <port> <data folder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using WeEngine.CommonDto;
using WeEngine.CommonDto.WeInfo;

namespace WePlatform
{
    public class PlatformServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _dataPath;

        public PlatformServer(int port, string dataPath)
        {
            _dataPath = dataPath;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                var body = "";
                try
                {
                    body = Answer(context.Request.Url.AbsolutePath.Trim('/'), context.Request.QueryString);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"{context.Request.Url}: {ex.Message}");
                    context.Response.StatusCode = 500;
                }
                var bytes = Encoding.UTF8.GetBytes(body ?? "");
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public string Answer(string path, System.Collections.Specialized.NameValueCollection query)
        {
            switch (path)
            {
                case "api/services/WePlatform/MessageServer/GetClient":
                    return Json(ReadClients().FirstOrDefault(c => c.AppId == query["appid"]));
                case "api/services/WePlatform/WePackage/GetPackageInfos":
                    return Json(PackageFiles().Select(f => ToPackageDto(Path.GetFileNameWithoutExtension(f))).ToList());
                case "api/services/WePlatform/WePackage/GetPackageInfo":
                    return Json(ToPackageDto(query["no"]));
                case "api/services/WePlatform/WePackage/GetPackageDetail":
                    var root = ReadPackage(query["no"]);
                    return Json(root == null ? null : new WePackageDetailDto
                    {
                        Id = query["no"], Name = (string)root.Attribute("Name"), Description = (string)root.Attribute("Description")
                    });
                case "api/services/WePlatform/WePackage/GetPackageXml":
                    var file = PackageFile(query["no"]);
                    return Json(file == null ? null : new WePackageXmlDto { Id = query["no"], Xml = File.ReadAllText(file) });
                case "api/services/Engine/Run/QueryPackageDataNode":
                    var run = SafeFile("runs", query["id"], ".json");
                    return run == null ? "" : File.ReadAllText(run);
                default:
                    return "";
            }
        }

        private static string Json(object value)
        {
            return value == null ? "" : JsonConvert.SerializeObject(value);
        }

        private List<MsgClientDto> ReadClients()
        {
            var file = Path.Combine(_dataPath, "clients.json");
            return File.Exists(file) ? JsonConvert.DeserializeObject<List<MsgClientDto>>(File.ReadAllText(file)) : new List<MsgClientDto>();
        }

        private IEnumerable<string> PackageFiles()
        {
            var folder = Path.Combine(_dataPath, "packages");
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.xml").OrderBy(f => f) : Enumerable.Empty<string>();
        }

        private string PackageFile(string no)
        {
            return SafeFile("packages", no, ".xml");
        }

        private string SafeFile(string folder, string id, string ext)
        {
            if (string.IsNullOrEmpty(id) || id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || id.Contains(".."))
            {
                return null;
            }
            var file = Path.Combine(_dataPath, folder, id + ext);
            return File.Exists(file) ? file : null;
        }

        private XElement ReadPackage(string no)
        {
            var file = PackageFile(no);
            return file == null ? null : XElement.Load(file);
        }

        private WePackageDto ToPackageDto(string no)
        {
            var root = ReadPackage(no);
            return root == null ? null : new WePackageDto { Id = no, Name = (string)root.Attribute("Name") };
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5180;
            var dataPath = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
            using (var server = new PlatformServer(port, dataPath))
            {
                server.Start();
                Console.WriteLine($"WePlatform stand-in on http://127.0.0.1:{port}/ serving {Path.GetFullPath(dataPath)}");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
                stop.Wait();
            }
        }
    }
}
