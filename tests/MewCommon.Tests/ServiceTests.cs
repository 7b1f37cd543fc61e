/*
 * Runs the entity services against the stub started by BackendFixture, which xUnit builds once for
 * the class, so all tests share one in-memory store. Each test creates its own records and checks
 * them through the same service calls, searching by fresh ids or checking containment where other
 * tests' records could also turn up. The last two tests check Service's contract: nothing is sent
 * until an observable is subscribed, and a failed status arrives as an error.
 */
using MewCommon.Entity;
using System;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace MewCommon.Tests
{
    public class ServiceTests : IClassFixture<BackendFixture>
    {
        /// <summary>
        /// The item's FILEPICKER item source gives the URL its bytes or manifest are served at; the
        /// GDL URL is dropped.
        /// </summary>
        private static async Task<string> FilepickerUrl(string itemId)
        {
            var sources = await ItemSourceService.SearchByItemId(new SearchByItemIdQuery { ItemId = itemId });
            ItemSourceData.ToUrls(ItemSource.ToItemSourceDataArray(sources.Items), itemId, out var filepickerUrl, out _);
            return filepickerUrl;
        }

        [Fact]
        public async Task AppsAreCreatedListedUpdatedAndDeleted()
        {
            var first = await AppService.Create(new App { Name = "first" });
            var second = await AppService.Create(new App { Name = "second" });
            // Only containment is checked, since the list holds every app in the shared store.
            var all = (await AppService.GetAll()).Items.Select(app => app.EntityId).ToList();
            Assert.Contains(first.EntityId, all);
            Assert.Contains(second.EntityId, all);

            first.Name = "renamed";
            var updated = await AppService.Update(first);
            // The answer to an update keeps the original CreateTime.
            Assert.Equal(first.CreateTime, updated.CreateTime);
            Assert.Equal("renamed", (await AppService.GetOne(first.EntityId)).Name);

            Assert.Equal("second", (await AppService.Delete(second.EntityId)).Name);
            // A deleted id answers with a non-2xx status, which Service raises as
            // HttpRequestException when awaited.
            await Assert.ThrowsAsync<HttpRequestException>(async () => await AppService.GetOne(second.EntityId));
        }

        [Fact]
        public async Task DepotsAreCreatedReadAndUpdated()
        {
            var depot = await DepotService.Create(new Depot { AppId = "app", Name = "main" });
            depot.Name = "content";
            await DepotService.Update(depot);
            var read = await DepotService.GetOne(depot.EntityId);
            Assert.Equal(new[] { "app", "content" }, new[] { read.AppId, read.Name });
        }

        [Fact]
        public async Task BuildsAreFoundByTheirApp()
        {
            // A fresh app id keeps builds from other tests out of the search.
            var appId = Guid.NewGuid().ToString();
            var kept = await BuildService.Create(new Build { AppId = appId, DepotIds = new[] { "d" } });
            var dropped = await BuildService.Create(new Build { AppId = appId });
            await BuildService.Create(new Build { AppId = Guid.NewGuid().ToString() });
            // The back end sets the status Created on a new build.
            Assert.Equal(EntityEnum.BuildStatusEnum.Created, kept.Status);

            kept.Description = "first";
            await BuildService.Update(kept);
            Assert.Equal("first", (await BuildService.GetOne(kept.EntityId)).Description);

            var found = await BuildService.SearchByAppId(new SearchByAppIdQuery { AppId = appId });
            // Search order is not relied on, so both id lists are sorted before comparing.
            Assert.Equal(new[] { dropped.EntityId, kept.EntityId }.OrderBy(id => id), found.Items.Select(b => b.EntityId).OrderBy(id => id));
            await BuildService.Delete(dropped.EntityId);
            found = await BuildService.SearchByAppId(new SearchByAppIdQuery { AppId = appId });
            Assert.Equal(kept.EntityId, Assert.Single(found.Items).EntityId);
        }

        [Fact]
        public async Task BuildManifestIsUploadedAndReadBack()
        {
            var build = await BuildService.Create(new Build { AppId = "app" });
            var file = new FileData { Base = "a.bin", Size = 3, BlockDataArray = new[] { new BlockData { Size = 3, Md5 = "m", Sha1 = "s" } } };
            var manifest = new BuildData { EntityId = build.EntityId, DepotDataArray = new[] { new DepotData { Name = "main", FileDataArray = new[] { file } } } };
            // Uploading the manifest answers with the build it belongs to.
            Assert.Equal(build.EntityId, (await BuildService.UploadBuildData(build.EntityId, manifest)).EntityId);

            var back = await BuildService.GetBuildData(await FilepickerUrl(build.EntityId));
            Assert.Equal("main", back.DepotDataArray[0].Name);
            Assert.Equal("a.bin", back.DepotDataArray[0].FileDataArray[0].Base);
            Assert.True(FileData.IsSignatureSame(file, back.DepotDataArray[0].FileDataArray[0]));
        }

        [Fact]
        public async Task BlockBytesAreUploadedOnceAndDownloaded()
        {
            var bytes = Encoding.UTF8.GetBytes("the bytes of one block");
            // Created with Size and Md5 only; Sha1 is added by the update below and read back.
            var block = await BlockService.Create(new Block { Size = bytes.Length, Md5 = "m" });
            Assert.Equal(EntityEnum.UploadStatusEnum.Created, block.Status);
            block.Sha1 = "s";
            await BlockService.Update(block);
            Assert.Equal("s", (await BlockService.GetOne(block.EntityId)).Sha1);

            // 1 before the upload and 0 after it, so a block already uploaded is not sent again.
            Assert.Equal(1, await BlockService.ReadyToUpload(block.EntityId));
            Assert.Equal(EntityEnum.UploadStatusEnum.Uploaded, (await BlockService.Upload(block.EntityId, bytes)).Status);
            Assert.Equal(0, await BlockService.ReadyToUpload(block.EntityId));
            // GetBytes takes the full URL from the block's item source, not one relative to
            // BaseUrl.
            Assert.Equal(bytes, await Restful.Service.GetBytes(await FilepickerUrl(block.EntityId)));
        }

        [Fact]
        public async Task FilesAreLinkedToTheirBlocks()
        {
            var file = await FileService.Create(new File { Size = 2, Md5 = "m" });
            file.Sha1 = "s";
            await FileService.Update(file);
            Assert.Equal("s", (await FileService.GetOne(file.EntityId)).Sha1);

            var first = await FileBlockService.Create(new FileBlock { FileId = file.EntityId, BlockId = "b0", Number = 0 });
            await FileBlockService.Create(new FileBlock { FileId = file.EntityId, BlockId = "b1", Number = 1 });
            var query = new SearchByFileIdQuery { FileId = file.EntityId };
            // Both links share the file id, so the search finds exactly two; after the first is
            // deleted, only b1 is left.
            Assert.Equal(2, (await FileBlockService.SearchByFileId(query)).Items.Length);
            Assert.Equal("b0", (await FileBlockService.GetOne(first.EntityId)).BlockId);

            await FileBlockService.Delete(first.EntityId);
            Assert.Equal("b1", Assert.Single((await FileBlockService.SearchByFileId(query)).Items).BlockId);
        }

        [Fact]
        public async Task NothingIsSentBeforeSubscribe()
        {
            var before = (await AppService.GetAll()).Items.Length;
            // Create returns an observable without sending anything, so the count stays the same
            // until it is awaited.
            var create = AppService.Create(new App { Name = "later" });
            Assert.Equal(before, (await AppService.GetAll()).Items.Length);
            await create;
            Assert.Equal(before + 1, (await AppService.GetAll()).Items.Length);
        }

        [Fact]
        public async Task AFailedRequestReachesOnError()
        {
            var result = new TaskCompletionSource<Exception>();
            // onNext would set null and fail the type check; the unknown id's error status must
            // come through onError instead.
            AppService.GetOne("unknown").Subscribe(_ => result.SetResult(null), error => result.SetResult(error));
            Assert.IsType<HttpRequestException>(await result.Task);
        }
    }
}
