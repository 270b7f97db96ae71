/*
 * Checks the cache-manager extensions against the fixture's platform and database. Package data is
 * fetched over HTTP from files written into the platform folder, while camp and play data are read
 * through repositories, and the Set methods write values that later reads return. Each test builds
 * its ids from fresh GUIDs, so rows and cache keys never collide in the shared fixture. The
 * package and run shapes list round 2 before round 1, which lets the tests check both kept order
 * and sorted order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Runtime.Caching;
using IwbZero.ToolCommon.StringModel;
using WeEngine.CommonDto.WeInfo;
using WeEngine.Packages;
using WeEngine.Packages.XmlSetting.Models;
using WeOnlineApp.BaseInfo;
using WeOnlineApp.Configuration.Cache;
using WeOnlineApp.TrainingCamp;
using Xunit;

namespace WeOnlineApp.Tests
{
    [Collection("App")]
    public class CacheTests
    {
        /// <summary>
        /// Round 2 comes first in the XML. Round 1's flow node 1 nests flow node 2, so the scene
        /// paths are 2-1, 1-1 and 1-2.
        /// </summary>
        private const string PackageXml =
            "<Package Name=\"Fire drill\" Description=\"A drill\">" +
            "<Round Id=\"2\"><Block Id=\"1\"><Flow Id=\"1\"><FlowNode Id=\"1\"><Scene Id=\"1\" Path=\"2-1\"/></FlowNode></Flow></Block></Round>" +
            "<Round Id=\"1\"><Block Id=\"1\"><Flow Id=\"1\"><FlowNode Id=\"1\"><Scene Id=\"1\" Path=\"1-1\"/>" +
            "<FlowNode Id=\"2\"><Scene Id=\"1\" Path=\"1-2\"/></FlowNode></FlowNode></Flow></Block></Round></Package>";

        private readonly AppFixture _app;

        public CacheTests(AppFixture app)
        {
            _app = app;
        }

        private ICacheManager Cache => _app.Resolve<ICacheManager>();
        private static string Url => $"http://127.0.0.1:{AppFixture.PlatformPort}/";

        /// <summary>
        /// Writes a copy of the XML under a fresh "PK" number, with the package name swapped in,
        /// and returns that number as the package id.
        /// </summary>
        private string NewPackage(string name)
        {
            var no = "PK" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
            File.WriteAllText(Path.Combine(_app.DataPath, "packages", no + ".xml"), PackageXml.Replace("Fire drill", name));
            return no;
        }

        /// <summary>A run in which rounds 2 and 1, and in round 1 flow node 1 and its child, have started.</summary>
        private static PackageDataNode Run(string id, string packageNo) => new PackageDataNode
        {
            Id = id, Name = "engine", PackageNo = packageNo, Children = new List<RoundDataNode>
            {
                Round(2, new FlowNodeDataNode { Id = 1, IsStart = true, SceneNodes = new List<SceneDataNode> { new SceneDataNode { Id = 1, Path = "2-1" } } }),
                Round(1, new FlowNodeDataNode
                {
                    Id = 1, IsStart = true, SceneNodes = new List<SceneDataNode> { new SceneDataNode { Id = 1, Path = "1-1" } },
                    Children = new List<FlowNodeDataNode> { new FlowNodeDataNode { Id = 2, IsStart = true, SceneNodes = new List<SceneDataNode> { new SceneDataNode { Id = 1, Path = "1-2" } } } }
                })
            }
        };

        /// <summary>
        /// Wraps one flow node in a started round with a single started block and flow, each with
        /// id 1, mirroring the XML's nesting.
        /// </summary>
        private static RoundDataNode Round(int id, FlowNodeDataNode node) => new RoundDataNode
        {
            Id = id, IsStart = true, Children = new List<BlockDataNode> { new BlockDataNode { Id = 1, IsStart = true, Children = new List<FlowDataNode>
            {
                new FlowDataNode { Id = 1, IsStart = true, Children = new List<FlowNodeDataNode> { node } }
            } } }
        };

        [Fact]
        public async Task Package_load_fills_every_entry_of_each_listed_package_once_per_flag()
        {
            var no = NewPackage("Loaded");
            // The flag is set before loading. After one pass it reads false, so the second
            // LoadPackageInfos loads nothing and the package added later stays out of the cache.
            CacheMangerEx.HasLoadPackageCache = true;
            await Cache.LoadPackageInfos(Url);
            // Every entry is keyed by a prefix plus the package number: PI for the info, PD for
            // the detail, XML for the raw text, XML_NODE for the parsed tree and XML_DATA___NODE
            // for the data tree.
            var cache = Cache.GetCache("PackageInfoCache");
            Assert.Equal("Loaded", ((WePackageDto)cache.GetOrDefault("PI" + no)).Name);
            Assert.Equal("A drill", ((WePackageDetailDto)cache.GetOrDefault("PD" + no)).Description);
            Assert.Contains("Round", ((WePackageXmlDto)cache.GetOrDefault("XML" + no)).Xml);
            Assert.Equal(2, ((PackageNode)cache.GetOrDefault("XML_NODE" + no)).Children.Count);
            // A data tree built from the XML alone has no started rounds; started flags come only
            // from a run.
            Assert.False(((PackageDataNode)cache.GetOrDefault("XML_DATA___NODE" + no)).Children.Any(r => r.IsStart));

            var later = NewPackage("Later");
            await Cache.LoadPackageInfos(Url);
            Assert.False(CacheMangerEx.HasLoadPackageCache);
            Assert.Null(cache.GetOrDefault("PI" + later));
        }

        [Fact]
        public async Task Package_lookups_read_the_data_centre()
        {
            var no = NewPackage("Lookup");
            // These lookups ask the platform directly, so a package written a moment ago is found
            // without any load pass.
            Assert.Contains(Cache.GetPackageInfos(Url), p => p.Id == no && p.Name == "Lookup");
            Assert.Equal("Lookup", Cache.GetPackageInfo(no, Url).Name);
            Assert.Equal("A drill", Cache.GetPackageDetail(no, Url).Description);
            // An unknown number yields null rather than an exception.
            Assert.Null(Cache.GetPackageInfo("unknown", Url));
            var node = Cache.GetPackageNode(no, Url);
            // Rounds keep the XML's order, 2 then 1, rather than being sorted by id.
            Assert.Equal(new[] { 2, 1 }, node.Children.Select(r => r.Id));
            var data = Cache.GetPackageDataNode(no, Url);
            // Children[1] is round 1. The path runs through block, flow and flow node 1, whose own
            // scene is 1-1; the nested node's 1-2 is not part of this list.
            Assert.Equal(new[] { "1-1" }, data.Children[1].Children[0].Children[0].Children[0].SceneNodes.Select(s => s.Path));

            // Merges the package's data tree with the run's started flags. The result keeps the
            // run id and marks every round as started.
            var full = Cache.GetFullRunPackageDataNode(Run("RUN-" + no, no), Url);
            Assert.Equal("RUN-" + no, full.Id);
            Assert.True(full.Children.All(r => r.IsStart));
            // Round 1 → block → flow → flow node 1 → its nested flow node 2, which the run marks
            // as started.
            Assert.True(full.Children[1].Children[0].Children[0].Children[0].Children[0].IsStart);

            var client = Cache.GetMsgClientDto("WeOnlineApp", Url);
            Assert.Equal(1883, client.ServerPort);

            var campNo = "CP" + no;
            // The camp row is saved in its own unit of work first, so GetCampPackageDetail can
            // find it, take its PackageNo and return that package's detail.
            await _app.InUow(() => _app.Resolve<IRepository<CampInfo, string>>().InsertAsync(new CampInfo { Id = campNo, Name = "c", PackageNo = no }));
            var detail = await _app.InUow(() => Cache.GetCampPackageDetail(campNo, Url, _app.Resolve<IRepository<CampInfo, string>>()));
            Assert.Equal(no, detail.Id);
        }

        [Fact]
        public async Task Play_caches_read_the_play_rows_and_keep_what_is_set()
        {
            var id = System.Guid.NewGuid().ToString("N").Substring(0, 10);
            var plays = _app.Resolve<IRepository<CampPlayInfo, string>>();
            var camps = _app.Resolve<IRepository<CampInfo, string>>();
            await _app.InUow(async () =>
            {
                // Tags are stored as "b,a,c"; GetCampTags returns them sorted.
                await camps.InsertAsync(new CampInfo { Id = "C" + id, Name = "camp", EvalBehaviorTags = "b,a,c" });
                // A camp with no tags gives null, not an empty list.
                await camps.InsertAsync(new CampInfo { Id = "N" + id, Name = "no tags" });
                // RunningInfo holds a serialized PackageDataNode, which is what the running-info
                // and scene-path readers parse.
                await plays.InsertAsync(new CampPlayInfo { Id = "P" + id, Name = "play name", CampNo = "C" + id, RunningInfo = Run("P" + id, "PK").Obj2String() });
                await plays.InsertAsync(new CampPlayInfo { Id = "Q" + id, Name = "async play", CampNo = "C" + id, RunningInfo = Run("Q" + id, "PK").Obj2String() });
                await _app.Resolve<IRepository<CampPlayScoreInfo>>().InsertAsync(new CampPlayScoreInfo { CampNo = "C" + id, PlayNo = "P" + id, RoundIndex = 3, SystemScore = 7 });
            });

            await _app.InUow(async () =>
            {
                Assert.Equal(new[] { "a", "b", "c" }, await Cache.GetCampTags("C" + id, camps));
                Assert.Null(await Cache.GetCampTags("N" + id, camps));
                // The list is stored under "TAG" plus the camp number: for camp "C" + id the key
                // is "TAGC" + id.
                Assert.IsType<List<string>>(Cache.GetCache("CampInfoCache").GetOrDefault("TAGC" + id));
                Assert.Equal("play name", Cache.GetGroupRunningInfo("P" + id, plays).Name);
                Assert.Equal("async play", (await Cache.GetGroupRunningInfoAsync("Q" + id, plays)).Name);
                // The sync form exposes the camp through CampInfo; the async form flattens it into
                // CampName.
                Assert.Equal("camp", Cache.GetPlayInfo("P" + id, plays).CampInfo.Name);
                Assert.Equal("camp", (await Cache.GetPlayInfoAsync("Q" + id, plays)).CampName);
                Assert.Equal(7m, Cache.GetGroupRoundScore("P" + id, 3, _app.Resolve<IRepository<CampPlayScoreInfo>>()).SystemScore);
                // Round 4 has no score row, so the lookup yields null.
                Assert.Null(await Cache.GetGroupRoundScoreAsync("P" + id, 4, _app.Resolve<IRepository<CampPlayScoreInfo>>()));
                // Paths come from every scene in the run, nested flow nodes included, and are
                // returned in ascending order even though round 2 is listed first.
                Assert.Equal(new[] { "1-1", "1-2", "2-1" }, Cache.GetScenePathList("P" + id, plays).PathList);
                Assert.Equal(new[] { "1-1", "1-2", "2-1" }, (await Cache.GetSceneListAsync("Q" + id, plays)).PathList);
            });

            // The reads after each Set pass null repositories, so their values can only come from
            // what the Set put in the cache.
            await Cache.SetGroupRoundScoreAsync("P" + id, 4, new CampPlayScoreInfo { SystemScore = 8 });
            Assert.Equal(8m, (await Cache.GetGroupRoundScoreAsync("P" + id, 4, null)).SystemScore);
            await Cache.SetGroupRunningInfoAsync("P" + id, new PackageDataNode { Name = "set" }.Obj2String());
            Assert.Equal("set", Cache.GetGroupRunningInfo("P" + id, null).Name);
            // Replaces the three paths cached by the earlier read with a single one.
            await Cache.SetSceneNosAsync("P" + id, new ScenePathDto { PathList = new List<string> { "9-9" } });
            Assert.Equal(new[] { "9-9" }, (await Cache.GetSceneListAsync("P" + id, null)).PathList);
        }

        [Fact]
        public async Task Scene_attaches_follow_the_mapping_order_and_carry_the_camp_number()
        {
            var campNo = "SA" + System.Guid.NewGuid().ToString("N").Substring(0, 10);
            await _app.InUow(async () =>
            {
                await _app.Resolve<IRepository<CampInfo, string>>().InsertAsync(new CampInfo { Id = campNo, Name = "c" });
                // AttachNos gives attachment numbers in display order, with a "missing" number
                // that has no file row.
                await _app.Resolve<IRepository<CampSceneMapInfo>>().InsertAsync(new CampSceneMapInfo { CampNo = campNo, SceneNo = "S1", AttachNos = campNo + "-2,missing," + campNo + "-1" });
                var files = _app.Resolve<IRepository<SysAttachFile>>();
                await files.InsertAsync(new SysAttachFile { AttachNo = campNo + "-1", FileName = "one" });
                await files.InsertAsync(new SysAttachFile { AttachNo = campNo + "-2", FileName = "two" });
            });
            var attaches = await _app.InUow(() => Cache.GetSceneAttaches(campNo, "S1", _app.Resolve<IRepository<CampSceneMapInfo>>(), _app.Resolve<IRepository<SysAttachFile>>()));
            // The result follows AttachNos order, two before one, and drops the number with no
            // file.
            Assert.Equal(new[] { "two", "one" }, attaches.Select(a => a.FileName));
            Assert.All(attaches, a => Assert.Equal(campNo, a.CampNo));
            // The list is cached under "A-" + camp number + "-" + scene number in SceneInfoCache.
            Assert.IsType<List<CampAttachDto>>(Cache.GetCache("SceneInfoCache").GetOrDefault("A-" + campNo + "-S1"));
            // A scene with no mapping row gives null.
            Assert.Null(await _app.InUow(() => Cache.GetSceneAttaches(campNo, "S2", _app.Resolve<IRepository<CampSceneMapInfo>>(), _app.Resolve<IRepository<SysAttachFile>>())));
        }
    }
}
