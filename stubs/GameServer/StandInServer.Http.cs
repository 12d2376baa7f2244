// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.IO;
using System.Text;
using WebSocketSharp;
using WebSocketSharp.Net;
using WebSocketSharp.Server;

namespace GameServer
{
    /// <summary>
    /// HTTP GETs: /bundles/NAME.zip is a zip made in memory from Data/bundles/NAME/ (entries
    /// under "NAME/", so it unzips to NAME/...); /images/FILE is an image uploaded by the client
    /// (upload-team-logo), else Data/images/FILE, or a 1x1 PNG
    /// when that file does not exist; anything else is 404.
    /// </summary>
    public sealed partial class StandInServer
    {
        private const string cBundlesPrefix = "/bundles/";
        private const string cImagesPrefix = "/images/";
        private const string cZipExtension = ".zip";

        private void OnHttpGet(object sender, HttpRequestEventArgs e)
        {
            HttpListenerResponse response = e.Response;
            string path;
            try
            {
                path = Uri.UnescapeDataString(e.Request.Url.AbsolutePath);
            }
            catch (Exception)
            {
                path = string.Empty;
            }

            try
            {
                byte[] body = null;
                string contentType = null;
                if (path.StartsWith(cBundlesPrefix, StringComparison.Ordinal)
                    && path.EndsWith(cZipExtension, StringComparison.OrdinalIgnoreCase))
                {
                    string name = path.Substring(cBundlesPrefix.Length, path.Length - cBundlesPrefix.Length - cZipExtension.Length);
                    string folder = SafeChild(Path.Combine(_dataFolder, "bundles"), name);
                    if (folder != null && Directory.Exists(folder))
                    {
                        body = BundleZip.Build(folder, name);
                        contentType = "application/zip";
                    }
                }
                else if (path.StartsWith(cImagesPrefix, StringComparison.Ordinal))
                {
                    string fileName = path.Substring(cImagesPrefix.Length);
                    string file = SafeChild(Path.Combine(_dataFolder, "images"), fileName);
                    byte[] uploaded;
                    lock (State.Sync)
                        State.UploadedImages.TryGetValue(fileName, out uploaded);
                    if (uploaded != null)
                    {
                        body = uploaded;
                        contentType = "image/png";
                    }
                    else if (file != null)
                    {
                        if (File.Exists(file))
                        {
                            body = File.ReadAllBytes(file);
                            contentType = ContentTypeOf(file);
                        }
                        else
                        {
                            body = Png.OnePixel();
                            contentType = "image/png";
                        }
                    }
                }

                if (body != null)
                {
                    WriteLog("GET " + path + " 200 (" + body.Length + " bytes)");
                    response.StatusCode = 200;
                    response.ContentType = contentType;
                    response.WriteContent(body);
                }
                else
                {
                    WriteLog("GET " + path + " 404");
                    response.StatusCode = 404;
                    response.ContentType = "text/plain; charset=utf-8";
                    response.WriteContent(Encoding.UTF8.GetBytes("Not found: " + path));
                }
            }
            catch (Exception ex)
            {
                WriteLog("GET " + path + " 500: " + ex.Message);
                try
                {
                    response.StatusCode = 500;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>A single-segment name inside the folder, or null for anything that leaves it.</summary>
        private static string SafeChild(string folder, string name)
        {
            if (string.IsNullOrEmpty(name) || name == "." || name == ".."
                || name.IndexOf('/') >= 0 || name.IndexOf('\\') >= 0 || name.IndexOf('\0') >= 0)
                return null;

            return Path.Combine(folder, name);
        }

        private static string ContentTypeOf(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png":
                    return "image/png";
                case ".jpg":
                case ".jpeg":
                    return "image/jpeg";
                case ".txt":
                    return "text/plain; charset=utf-8";
                case ".json":
                    return "application/json";
                default:
                    return "application/octet-stream";
            }
        }
    }
}
