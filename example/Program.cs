// Publishes FILE as a build on the back end at BASE_URL, then reads it back and checks each block.
// Run the stand-in back end first (see README.md).
using MewCommon.Entity;
using MewCommon.Restful;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

if (args.Length < 2 || !System.IO.File.Exists(args[1]))
{
    Console.WriteLine("usage: dotnet run --project example -- BASE_URL FILE");
    return 1;
}
Service.BaseUrl = args[0];
var content = System.IO.File.ReadAllBytes(args[1]);

// Awaiting a service's observable subscribes to it, which sends the request and gives back the
// record the back end answers with; its EntityId then ties the depot and build to this app.
var app = await AppService.Create(new App { Name = Path.GetFileName(args[1]) });
var depot = await DepotService.Create(new Depot { AppId = app.EntityId, Name = "main" });
var build = await BuildService.Create(new Build { AppId = app.EntityId, DepotIds = new[] { depot.EntityId } });

// Blocks of 1 MiB, the size that BlockData.ToBlockTask places them by.
const int blockSize = 1024 * 1024;
var blocks = new List<BlockData>();
// With 2.5 MiB of content the blocks start at 0, 1048576 and 2097152, and Math.Min cuts the last
// one to 524288 bytes; an empty file gives no blocks at all.
for (int start = 0; start < content.Length; start += blockSize)
{
    var bytes = content[start..Math.Min(start + blockSize, content.Length)];
    var block = await BlockService.Create(BlockData.ToBlock(Signature(bytes)));
    // Bytes are sent only when the back end answers 1; otherwise block keeps the record that
    // Create returned.
    if (await BlockService.ReadyToUpload(block.EntityId) == 1)
    {
        block = await BlockService.Upload(block.EntityId, bytes);
    }
    var blockData = Block.ToBlockData(block);
    // Number is the block's index in the file, so block k starts at k × blockSize.
    blockData.Number = blocks.Count;
    blocks.Add(blockData);
}

var whole = Signature(content);
var fileData = new FileData { Size = content.Length, Md5 = whole.Md5, Sha1 = whole.Sha1, Dir = "", Base = Path.GetFileName(args[1]), BlockDataArray = blocks.ToArray() };
fileData.EntityId = (await FileService.Create(FileData.ToFile(fileData))).EntityId;
foreach (var blockData in blocks)
{
    await FileBlockService.Create(new FileBlock { FileId = fileData.EntityId, BlockId = blockData.EntityId, Number = (uint)blockData.Number });
}
var depotData = new DepotData { EntityId = depot.EntityId, Name = depot.Name, Size = content.Length, FileDataArray = new[] { fileData } };
await BuildService.UploadBuildData(build.EntityId, new BuildData { EntityId = build.EntityId, DepotDataArray = new[] { depotData } });

// The manifest is read back through the FILEPICKER URL registered for the build, and its first
// depot's first file is compared with fileData below.
var fileBack = (await BuildService.GetBuildData(await FilepickerUrl(build.EntityId))).DepotDataArray[0].FileDataArray[0];
foreach (var blockData in fileBack.BlockDataArray)
{
    var bytes = await Service.GetBytes(await FilepickerUrl(blockData.EntityId));
    Console.WriteLine($"block {blockData.Number}: {bytes.Length} bytes, hashes match: {BlockData.IsSignatureSame(Signature(bytes), blockData)}");
}
Console.WriteLine($"file read back has the same signature: {FileData.IsSignatureSame(fileData, fileBack)}");
var builds = await BuildService.SearchByAppId(new SearchByAppIdQuery { AppId = app.EntityId });
Console.WriteLine($"builds of the app: {builds.Items.Length}");
return 0;

// Gives only Size and lowercase hex hashes; the whole-file signature uses just its Md5 and Sha1.
static BlockData Signature(byte[] bytes)
{
    return new BlockData { Size = bytes.Length, Md5 = Convert.ToHexStringLower(MD5.HashData(bytes)), Sha1 = Convert.ToHexStringLower(SHA1.HashData(bytes)) };
}

// Looks up the item sources of a build or block id and keeps only the FILEPICKER URL; the GDL URL
// is dropped.
static async Task<string> FilepickerUrl(string itemId)
{
    var sources = await ItemSourceService.SearchByItemId(new SearchByItemIdQuery { ItemId = itemId });
    ItemSourceData.ToUrls(ItemSource.ToItemSourceDataArray(sources.Items), itemId, out var filepickerUrl, out _);
    return filepickerUrl;
}
