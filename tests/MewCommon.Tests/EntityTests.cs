/*
 * Checks the entity classes without a back end: how files and blocks are compared and turned into
 * signatures, how records and their view objects convert into each other, where a block task is
 * placed in its file, how item sources yield URLs and which JSON names records use. Each test
 * builds its data in memory, from the two helpers or by hand.
 */
using MewCommon.Entity;
using Newtonsoft.Json;
using Xunit;

namespace MewCommon.Tests
{
    public class EntityTests
    {
        /// <summary>
        /// Every value is derived from number and md5, e.g. number 2 and "m2" give id "b2", Sha1
        /// "sham2" and Url "u2".
        /// </summary>
        private static BlockData NewBlock(int number, string md5)
        {
            return new BlockData { EntityId = "b" + number, Size = 1024, Md5 = md5, Sha1 = "sha" + md5, Number = number, Url = "u" + number };
        }

        /// <summary>
        /// One 1024-byte block per hash, numbered from 0, so two hashes give Size 2048; the
        /// whole-file hashes are fixed.
        /// </summary>
        private static FileData NewFile(params string[] md5s)
        {
            var blocks = new BlockData[md5s.Length];
            for (int i = 0; i < md5s.Length; i++)
            {
                blocks[i] = NewBlock(i, md5s[i]);
            }
            return new FileData { EntityId = "f", Size = 1024 * md5s.Length, Md5 = "fm", Sha1 = "fs", Dir = "d", Base = "a.bin", BlockDataArray = blocks };
        }

        [Fact]
        public void FilesCompareBySizeAndBlockHashes()
        {
            // A different whole-file Md5 and a different block id still compare equal, so the
            // comparison skips both.
            var file = NewFile("m0", "m1");
            var other = NewFile("m0", "m1");
            other.Md5 = "another whole-file hash";
            other.BlockDataArray[1].EntityId = "another id";
            Assert.True(FileData.IsSignatureSame(file, other));

            other.BlockDataArray[1].Sha1 = "changed";
            Assert.False(FileData.IsSignatureSame(file, other));

            // The same Size with a third block still differs, so the block count matters too.
            var longer = NewFile("m0", "m1", "m2");
            longer.Size = file.Size;
            Assert.False(FileData.IsSignatureSame(file, longer));
        }

        [Fact]
        public void FileTurnsIntoSignatureAndBack()
        {
            var file = NewFile("m0", "m1");
            // The file size 2048 followed by each block's Md5 and Sha1 in order; block sizes do
            // not appear.
            Assert.Equal("2048m0sham0m1sham1", FileData.ToFileSignatureString(file));

            // Round-trips through JSON so the check also covers FileSignature's serialized form;
            // block ids are not carried, as the null below shows.
            var signature = JsonConvert.DeserializeObject<FileSignature>(JsonConvert.SerializeObject(FileData.ToFileSignature(file)));
            var back = FileSignature.ToFileData(signature);
            Assert.True(FileData.IsSignatureSame(file, back));
            Assert.Null(back.BlockDataArray[0].EntityId);
        }

        [Fact]
        public void RecordsAndViewsConvert()
        {
            var block = new Block { EntityId = "b", Size = 7, Md5 = "m", Sha1 = "s", Url = "u", Status = EntityEnum.UploadStatusEnum.Uploaded };
            // ToBlockData copies the id, size, both hashes and Url from the record.
            var blockData = Block.ToBlockData(block);
            Assert.Equal(new object[] { "b", 7, "m", "s", "u" }, new object[] { blockData.EntityId, blockData.Size, blockData.Md5, blockData.Sha1, blockData.Url });
            // ToBlocks keeps the array order and each block's own values.
            var blocks = BlockData.ToBlocks(new[] { blockData, NewBlock(1, "m1") });
            Assert.Equal(new[] { "b", "b1" }, new[] { blocks[0].EntityId, blocks[1].EntityId });
            Assert.Equal("sham1", blocks[1].Sha1);

            var fileData = NewFile("m0");
            var file = FileData.ToFile(fileData);
            Assert.Equal(new object[] { "f", 1024L, "fm", "fs" }, new object[] { file.EntityId, file.Size, file.Md5, file.Sha1 });
            var copy = new FileData();
            copy.CopyFileData(fileData);
            // CopyFileData takes over the same block array, not a copy of it.
            Assert.Same(fileData.BlockDataArray, copy.BlockDataArray);
            Assert.Equal("a.bin", copy.Base);

            var depot = DepotData.ToDepot(new DepotData { EntityId = "d", Name = "main", Size = 9 });
            Assert.Equal(new[] { "d", "main" }, new[] { depot.EntityId, depot.Name });

            var source = ItemSource.ToItemSourceData(new ItemSource { SourceType = EntityEnum.SourceTypeEnum.Gdl, SourceContent = "{}" });
            Assert.Equal(EntityEnum.SourceTypeEnum.Gdl, source.SourceType);
            Assert.Equal("{}", source.SourceContent);
        }

        [Fact]
        public void BlockTaskIsPlacedInItsFile()
        {
            // Start 3145728 is 3 × 1048576, the index times a 1 MiB block; a new task has no URLs
            // and no tries yet.
            var task = BlockData.ToBlockTask(NewBlock(3, "m3"), 3, "/games/a.bin", 5000000);
            Assert.Equal("b3", task.EntityId);
            Assert.Empty(task.Urls);
            Assert.Equal(0, task.TryCount);
            var belong = Assert.Single(task.BelongToFiles);
            Assert.Equal(3145728, belong.Start);
            Assert.Equal("/games/a.bin", belong.FilePath);
            Assert.Equal(5000000, belong.FileSize);
        }

        [Fact]
        public void ItemSourcesGiveFilepickerAndGdlUrls()
        {
            // The third source has the content "null", and the first source's URL still comes out.
            var sources = new[]
            {
                new ItemSourceData { SourceType = EntityEnum.SourceTypeEnum.Filepicker, SourceContent = "{\"url\":\"http://files/x\"}" },
                new ItemSourceData { SourceType = EntityEnum.SourceTypeEnum.Gdl, SourceContent = "{\"project\":\"demo\"}" },
                new ItemSourceData { SourceType = EntityEnum.SourceTypeEnum.Filepicker, SourceContent = "null" },
            };
            ItemSourceData.ToUrls(sources, "item1", out var filepickerUrl, out var gdlUrl);
            Assert.Equal("http://files/x", filepickerUrl);
            // The GDL URL is built from the project in the content and the item id.
            Assert.Equal("https://demo.gdl.zenvalor.com/item1", gdlUrl);

            // A null source array gives empty strings for both URLs.
            ItemSourceData.ToUrls(null, "item1", out filepickerUrl, out gdlUrl);
            Assert.Equal(new[] { "", "" }, new[] { filepickerUrl, gdlUrl });
        }

        [Fact]
        public void RecordsUseTheirWireNames()
        {
            // Enums go out as upper snake case strings and properties under snake_case names, and
            // read back to the same value.
            var json = JsonConvert.SerializeObject(new Build { EntityId = "b", AppId = "a", Status = EntityEnum.BuildStatusEnum.AllSourceReady });
            Assert.Contains("\"status\":\"ALL_SOURCE_READY\"", json);
            Assert.Contains("\"app_id\":\"a\"", json);
            Assert.Equal(EntityEnum.BuildStatusEnum.AllSourceReady, JsonConvert.DeserializeObject<Build>(json).Status);

            var file = NewFile("m0");
            file.BlockDataArray[0].ItemSourceDataArray = new[] { new ItemSourceData { SourceType = EntityEnum.SourceTypeEnum.Filepicker, SourceContent = "{}" } };
            // A whole nested manifest, down to a block's item sources, survives a JSON round trip.
            var buildData = new BuildData { EntityId = "b", DepotDataArray = new[] { new DepotData { EntityId = "d", Name = "main", FileDataArray = new[] { file } } } };
            var text = JsonConvert.SerializeObject(buildData);
            Assert.Contains("\"source_type\":\"FILEPICKER\"", text);
            var back = JsonConvert.DeserializeObject<BuildData>(text).DepotDataArray[0];
            Assert.Equal("main", back.Name);
            Assert.True(FileData.IsSignatureSame(file, back.FileDataArray[0]));
            Assert.Equal(new[] { "u0", "a.bin" }, new[] { back.FileDataArray[0].BlockDataArray[0].Url, back.FileDataArray[0].Base });
        }
    }
}
