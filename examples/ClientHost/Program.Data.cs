// ClientHost commands for the data, catalog and compression libraries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Client.Catalog.SDM;
using IXVEVO.Common.Utilities;
using IXVEVO.Manageability.Compression;
using IXVEVO.ManageabilityData;
using IXVEVO.ManageabilityData.Factory;
using IXVEVO.ManageabilityData.Interfaces;
using Newtonsoft.Json.Linq;

namespace ClientHost
{
    public static partial class Program
    {
        private const string DataUsage =
            "  platforms <source>   the supported platform list (source: the data server's http://127.0.0.1:port/ address, or a data folder)\n" +
            "  advisories <source> <product name> [yyyy-mm-dd] [language]   the product's advisories updated after the date\n" +
            "  refimage <source> <system id> <os id>   the reference image (update catalog) of a platform's OS\n" +
            "  kb <source>   the knowledge base\n" +
            "  zip pack <folder> <zip>, zip unpack <zip> <folder>   pack a folder into a ZIP, unpack an archive\n" +
            "  catalog <url> <catalog file> <file name> <folder>   download a catalog and extract one file from it\n" +
            "  json <json> [root]   JSON round trip (clone) and its XML (quote strings with ', e.g. {'Name':'x'})\n";

        /// <summary>The command's result, or null when the command is none of these.</summary>
        private static string RunData(List<string> words)
        {
            switch (words[0].ToLower())
            {
                case "platforms":
                    return Data(async (dataSource, localPath) =>
                    {
                        ISupportedPlatformListService service = await SupportedPlatformListServiceFactory.CreateAsync(dataSource, true, localPath);
                        IPlatform[] platforms = await service.GetAsync();
                        return "SupportedPlatforms: " + platforms.Length + Error(service) + string.Concat(platforms.Select(p =>
                            "\n  " + p.SystemId + " " + p.SystemFamily + ": " + string.Join(", ", p.ProductNames.Select(n => n.Name)) + " (" + string.Join(", ", p.Oses.Select(o => o.Id)) + ")"));
                    }, words[1]);
                case "advisories":
                    return Data(async (dataSource, localPath) =>
                    {
                        CultureInfo.CurrentCulture = new CultureInfo(words.Count > 4 ? words[4] : "en-US");
                        IAdvisoryService service = await AdvisoryServiceFactory.CreateAsync(dataSource, true, localPath);
                        IAdvisory[] advisories = await service.GetAsync(new[] { words[2] }, words.Count > 3 ? DateTime.Parse(words[3], CultureInfo.InvariantCulture) : DateTime.MinValue);
                        return "Advisories: " + advisories.Length + Error(service) + string.Concat(advisories.Select(a =>
                            "\n  " + a.DocumentId + " " + a.UpdateDate.ToString("yyyy-MM-dd") + " " + a.DocType + ": " + a.FullTitle + " " + a.WebLink()));
                    }, words[1]);
                case "refimage":
                    return Data(async (dataSource, localPath) =>
                    {
                        IPlatform platform = (await (await SupportedPlatformListServiceFactory.CreateAsync(dataSource, true, localPath)).GetAsync()).First(p => p.SystemId == words[2]);
                        IReferenceFileService service = await ReferenceFileServiceFactory.CreateAsync(dataSource, true, localPath);
                        IReferenceImage image = await service.GetAsync(platform, platform.Oses.First(o => o.Id == words[3]));
                        return "ReferenceImage: " + (image.LatestUpdates?.Length ?? 0) + " latest, " + (image.SupersededUpdates?.Length ?? 0) + " superseded" + Error(service)
                            + Updates("BIOS", image.Bios) + Updates("Drivers", image.Drivers) + Updates("Firmware", image.Firmware);
                    }, words[1]);
                case "kb":
                    return Data(async (dataSource, localPath) =>
                    {
                        IKnowledgeBaseService service = await KnowledgeBaseServiceFactory.CreateAsync(dataSource, true, localPath);
                        IKnowledgeBase knowledgeBase = await service.GetAsync();
                        return "KnowledgeBase: " + (knowledgeBase.Items?.Length ?? 0) + " files" + Error(service) + string.Concat((knowledgeBase.Items ?? new IXVEVO.ManageabilityData.KnowledgeBase.KbRoot[0]).Select(root =>
                            string.Concat((root.Kb.Bios ?? new IXVEVO.ManageabilityData.KnowledgeBase.Bios[0]).Select(b => "\n  BIOS " + b.Version + " " + b.Info?[0].Type + ": " + b.Info?[0].Comments))
                            + string.Concat((root.Kb.Softpaqs ?? new IXVEVO.ManageabilityData.KnowledgeBase.Softpaq[0]).Select(s => "\n  Softpaq " + s.Id + " " + s.Name + " " + s.Version))));
                    }, words[1]);
                case "zip":
                    if (words[1].ToLower() == "pack")
                    {
                        using (FileStream zipStream = new FileStream(words[3], FileMode.Create))
                        using (var pack = CompressionStreamZip.Pack(zipStream))
                        {
                            pack.PackFiles(words[2]);
                        }
                        return "PackFiles: " + new FileInfo(words[3]).Length + " bytes";
                    }
                    using (var unpack = CompressionStream.Unpack(words[2]))
                    {
                        if (unpack == null)
                        {
                            return "Unpack: not an archive";
                        }
                        unpack.ExtractFiles(words[3]);
                    }
                    return "ExtractFiles:" + Files(words[3]);
                case "catalog":
                    if (!new DownloadHelper().DownloadFile(words[1], words[2]))
                    {
                        return "DownloadFile: failed";
                    }
                    ArchiveManager archiveManager = new ArchiveManager(words[2]);
                    archiveManager.ExtractFileFromCatalog(words[3], words[4]);
                    archiveManager.CloseCompressedFile();
                    return "ExtractFileFromCatalog:" + Files(words[4]);
                case "json":
                    JToken clone = Json.Deserialize<JToken>(words[1]).Clone<JToken>();
                    return "Clone: " + Json.Serialize(clone) + "\nToXml: " + (words.Count > 2 ? Json.ToXml(words[1], words[2]) : Json.ToXml(words[1]));
            }
            return null;
        }

        /// <summary>Runs a data job on the data server (an http address, set as the client's server) or a data folder.</summary>
        private static string Data(Func<DataSource, string, Task<string>> job, string source)
        {
            bool remote = source.StartsWith("http", StringComparison.OrdinalIgnoreCase);
            if (remote)
            {
                Client.Instance.ServerUrl = source;
            }
            return Task.Run(() => job(remote ? DataSource.Auto : DataSource.Local, remote ? null : Path.GetFullPath(source))).GetAwaiter().GetResult();
        }

        private static string Error(IContentService service)
        {
            return service.LastContentInfo?.HResult == 0 ? string.Empty : " (" + service.LastContentInfo?.ExceptionMessage + ")";
        }

        private static string Updates(string name, IUpdateInfo[] updates)
        {
            return "\n  " + name + ": " + string.Join(", ", (updates ?? new IUpdateInfo[0]).Select(u => u.Id + " " + u.Name + " " + u.Version));
        }

        private static string Files(string folder)
        {
            return string.Concat(Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(f => "\n  " + f.Substring(folder.Length).TrimStart('/', '\\') + " " + new FileInfo(f).Length));
        }
    }
}
