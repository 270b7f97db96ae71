/*
 * Extension methods on ABP's ICacheManager that read and fill several named caches:
 * "PackageInfoCache" for package data, "WeAppClient" for message clients, and the play, camp and
 * scene caches for training data. Package and client entries come from HTTP POSTs to platform
 * service paths appended to urlPrev, and the rest come from the repositories passed in. Each
 * getter uses the cache's Get or GetAsync with a factory, so the source is queried only when the
 * key is missing, and each setter overwrites the key its getter reads. Some entries are built from
 * other cached entries, so a miss on one can fill others too. LoadPackageInfos warms the package
 * entries once each time its static flag is set.
 */
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Runtime.Caching;
using IwbZero.ToolCommon;
using IwbZero.ToolCommon.StringModel;
using Newtonsoft.Json;
using WeEngine.CommonDto;
using WeEngine.CommonDto.WeInfo;
using WeEngine.Packages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WeEngine.Packages.XmlSetting.Models;
using WeOnlineApp.BaseInfo;
using WeOnlineApp.TrainingCamp;
using WeEngine;
using Microsoft.EntityFrameworkCore;

namespace WeOnlineApp.Configuration.Cache
{
    public static class CacheMangerEx
    {

        #region 事件 最新数据库 包状态

        /// <summary>
        /// Process-wide flag that gates LoadPackageInfos. It starts false, so no warm-up happens
        /// until other code sets it to true.
        /// </summary>
        public static bool HasLoadPackageCache = false;
        /// <summary>
        /// For each package in the uncached list, this awaits five Task.Run calls in turn, which
        /// fill the "PI", "PD", "XML", "XML_NODE" and "XML_DATA___NODE" keys. The returned values
        /// are dropped, so the only effect is the cache entries. Each call finishes before the next
        /// starts, so the "XML" entry is already present when the two node getters need it.
        /// </summary>
        public async static Task LoadPackageInfos(this ICacheManager CacheManager, string urlPrev)
        {
            if (HasLoadPackageCache)
            {
                // The flag is cleared before the first await, so a second call made while this
                // loop is still running sees false and returns at once.
                HasLoadPackageCache = false;
                // GetPackageInfos has no cache entry, so every warm-up requests the full list
                // again.
                var has = CacheManager.GetPackageInfos(urlPrev);
                foreach (var one in has)
                {
                    await Task.Run(() =>
                    {
                        var p1 = CacheManager.GetPackageInfo(one.Id, urlPrev);

                    });
                    await Task.Run(() =>
                    {
                        var p2 = CacheManager.GetPackageDetail(one.Id, urlPrev);

                    });
                    await Task.Run(() =>
                    {
                        // This runs before the two node getters below so that they find the XML
                        // dto in the cache and do not post to the service again.
                        var p3 = CacheManager.GetPackageXmlInfos(one.Id, urlPrev);

                    });

                    await Task.Run(() =>
                    {
                        var p4 = CacheManager.GetPackageNode(one.Id, urlPrev);

                    });
                    await Task.Run(() =>
                   {
                       var p5 = CacheManager.GetPackageDataNode(one.Id, urlPrev);
                   });

                }
            }
        }

        #endregion
        #region 事件 最新数据库 包状态
        /// <summary>
        /// 最新数据库 包状态
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no">包编号</param>
        /// <returns></returns>
        public static WePackageDetailDto GetPackageDetail(this ICacheManager CacheManager, string no, string urlPrev)
        {
            // Looks up key "PD" plus the package number, so "P01" gives "PD" + "P01". On a miss it
            // posts to GetPackageDetail with the number in the query string, deserializes the
            // response into a WePackageDetailDto, and stores the result under that key.
            return CacheManager.GetCache("PackageInfoCache")
                    .Get("PD" + no, () =>
                    {
                        return JsonObjectHelper.Str2Obj<WePackageDetailDto>(HttpHelper.RequestPost($"{urlPrev.Ew("/")}api/services/WePlatform/WePackage/GetPackageDetail?no={no}", ""));
                    });
        }
        /// <summary>
        /// 最新数据库 人力 包
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <returns></returns>
        public async static Task<WePackageDetailDto> GetCampPackageDetail(this ICacheManager CacheManager, string no, string urlPrev, IRepository<WeOnlineApp.TrainingCamp.CampInfo, string> rep)
        {
            // Uses key "CPD" plus a camp id. This is separate from the "PD" entries, which are
            // keyed by package number, so one package can be cached under both kinds of key.
            return await CacheManager.GetCache("PackageInfoCache")
                     .GetAsync("CPD" + no, async () =>
                     {

                         // Here no is matched against the camp record's Id, not against a package
                         // number.
                         var item = await rep.FirstOrDefaultAsync(a => a.Id == no);
                         if (item == null)
                         {
                             // When no camp has this id, the factory returns null and no HTTP
                             // request is made.
                             return null;
                         }
                         // Goes through GetPackageDetail, so a miss here also fills the "PD" entry
                         // for the camp's PackageNo. That call is synchronous and blocks this
                         // async factory during the request.
                         return GetPackageDetail(CacheManager, item.PackageNo, urlPrev);
                     });
        }
        public static WePackageDto GetPackageInfo(this ICacheManager CacheManager, string no, string urlPrev)
        {
            // Key "PI" plus the package number. On a miss it posts to GetPackageInfo and
            // deserializes the response into a WePackageDto.
            return CacheManager.GetCache("PackageInfoCache")
                     .Get<WePackageDto>("PI" + no, () =>
                     {
                         return JsonObjectHelper.Str2Obj<WePackageDto>(HttpHelper.RequestPost($"{urlPrev.Ew("/")}api/services/WePlatform/WePackage/GetPackageInfo?no={no}", ""));
                     });
        }
        public static List<WePackageDto> GetPackageInfos(this ICacheManager CacheManager, string urlPrev)
        {
            // Has no cache, so every call sends a request and deserializes a fresh list.
            return JsonObjectHelper.Str2Obj<List<WePackageDto>>(HttpHelper.RequestPost($"{urlPrev.Ew("/")}api/services/WePlatform/WePackage/GetPackageInfos", ""));
        }
        public static WePackageXmlDto GetPackageXmlInfos(this ICacheManager CacheManager, string no, string urlPrev)
        {
            // The "XML" entry is the source that both GetPackageNode and GetPackageDataNode build
            // from.
            return CacheManager.GetCache("PackageInfoCache")
                     .Get<WePackageXmlDto>("XML" + no, () =>
                     {
                         return JsonObjectHelper.Str2Obj<WePackageXmlDto>(HttpHelper.RequestPost($"{urlPrev.Ew("/")}api/services/WePlatform/WePackage/GetPackageXml?no={no}", ""));
                     });
        }
        public static PackageNode GetPackageNode(this ICacheManager CacheManager, string no, string urlPrev)
        {
            return CacheManager.GetCache("PackageInfoCache")
                     .Get<PackageNode>("XML_NODE" + no, () =>
                     {
                         // Converts the cached XML dto with ToPackage. An HTTP request happens
                         // only when the "XML" entry is also missing.
                         return CacheManager.GetPackageXmlInfos(no,urlPrev).ToPackage();
                     });
        }
        public static PackageDataNode GetPackageDataNode(this ICacheManager CacheManager, string no, string urlPrev)
        {
            return CacheManager.GetCache("PackageInfoCache")
                     .Get<PackageDataNode>("XML_DATA___NODE" + no, () =>
                     {
                         // Uses key "XML_DATA___NODE" with three underscores, which is a different
                         // entry from the "XML_DATA_NODE" keys in GetFullRunPackageDataNode.
                         return CacheManager.GetPackageXmlInfos(no, urlPrev).ToDataNode();
                     });
        }

        public static PackageDataNode GetFullRunPackageDataNode(this ICacheManager CacheManager, PackageDataNode runNode, string urlPrev)
        {
            // Keyed by runNode.Id rather than by package number. Once stored, later calls with the
            // same Id return this first result even if the runNode passed in has changed.
            return CacheManager.GetCache("PackageInfoCache")
                     .Get<PackageDataNode>("XML_DATA_NODE" + runNode.Id, () =>
                     {
                         // Loads the package's PackageNode through the cache, using the PackageNo
                         // on runNode.
                         var xml2 = CacheManager.GetPackageNode(runNode.PackageNo, urlPrev);
                         // ConvertToNode is applied against the package node, and the result is
                         // cast to PackageNode before it is turned back into a data node with
                         // Convert2DataNode(true).
                         return ((PackageNode)runNode.ConvertToNode(xml2)).Convert2DataNode(true);
                     });
        }
        #endregion

        public static WeEngine.CommonDto.MsgClientDto GetMsgClientDto(this ICacheManager CacheManager, string appid,string urlPrev)
        {
            // A null appid is stored under the empty-string key. The URL interpolates null as
            // empty text as well, so null and "" map to the same entry and the same request.
            return CacheManager.GetCache("WeAppClient")
                     .Get<WeEngine.CommonDto.MsgClientDto>(appid ?? "", () =>
                     {

                         return JsonObjectHelper.Str2Obj<WeEngine.CommonDto.MsgClientDto>(HttpHelper.RequestPost($"{urlPrev.Ew("/")}api/services/WePlatform/MessageServer/GetClient?appid={appid}", ""));
                     });
        }

        #region 事件逻辑 培训计划 成绩 状态 暂未估计用
        /// <summary>
        /// 培训计划 成绩 状态 暂未估计用
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <returns></returns>
        public static async Task<CampPlayScoreInfo> GetGroupRoundScoreAsync(this ICacheManager CacheManager, string no, int round, IRepository<CampPlayScoreInfo> rep)
        {
            // Key format is "SCORE-{no}-{round}", so play "G1" at round 2 gives "SCORE-G1-2". The
            // sync getter and both setters use this same key in the same cache, so any of them
            // sees what the others stored.
            return await CacheManager.GetCache("PlayRunningInfoCache")
                     .GetAsync($"SCORE-{no}-{round}", async () =>
                     {
                         // Returns the first row whose PlayNo and RoundIndex both match.
                         return await rep.FirstOrDefaultAsync(a => a.PlayNo == no && a.RoundIndex == round);
                     });
        }
        /// <summary>
        /// 培训计划 成绩 状态 暂未估计用
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <returns></returns>
        public static CampPlayScoreInfo GetGroupRoundScore(this ICacheManager CacheManager, string no, int round, IRepository<CampPlayScoreInfo> rep)
        {
            return CacheManager.GetCache("PlayRunningInfoCache")
                     .Get($"SCORE-{no}-{round}", () =>
                     {
                         return rep.FirstOrDefault(a => a.PlayNo == no && a.RoundIndex == round);
                     });
        }
        public static async Task SetGroupRoundScoreAsync(this ICacheManager CacheManager, string no, int round, CampPlayScoreInfo ps)
        {
            // Writes only to the cache and not to the repository, so getters return ps without
            // reading the database.
            await CacheManager.GetCache("PlayRunningInfoCache")
                    .SetAsync($"SCORE-{no}-{round}", ps);
        }

        public static void SetGroupRoundScore(this ICacheManager CacheManager, string no, int round, CampPlayScoreInfo ps)
        {
            CacheManager.GetCache("PlayRunningInfoCache")
                    .Set($"SCORE-{no}-{round}", ps);
        }
        #endregion

        #region 标签池缓存

        /// <summary>     
        /// 标签池缓存 
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <returns></returns>
        public async static Task<List<string>> GetCampTags(this ICacheManager CacheManager, string no, IRepository<CampInfo, string> rep)
        {
            // Key "TAG" plus the camp id in "CampInfoCache". The factory returns null when the
            // camp is missing or its EvalBehaviorTags is empty.
            return await CacheManager.GetCache("CampInfoCache")
                   .GetAsync("TAG" + no, async () =>
                   {
                       var item = await rep.FirstOrDefaultAsync(a => a.Id == no);
                       if (item == null || StringHelper.IsEmpty(item.EvalBehaviorTags))
                           return null;
                       // Splits on commas and sorts the parts, so "b,a,c" gives ["a","b","c"]. The
                       // parts are not trimmed and empty parts are kept, so "a,,b" also yields an
                       // empty string.
                       return item.EvalBehaviorTags.Split(',').OrderBy(a => a).ToList();
                   });
        }

        #endregion
        #region 训练实时信息（主要来自移动端发送的缓存， 端发送过来的信息不全）
        /// <summary>
        /// 训练实时信息（主要来自移动端发送的缓存， 端发送过来的信息不全）
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <returns></returns>
        public async static Task<PackageDataNode> GetGroupRunningInfoAsync(this ICacheManager CacheManager, string no, IRepository<CampPlayInfo, string> rep)
        {
            // The key is the bare play id with no prefix, in the same cache that holds the
            // "SCORE-" entries.
            return await CacheManager.GetCache("PlayRunningInfoCache")
                    .GetAsync(no, async () =>
                    {
                        // The projection reads only the Name and RunningInfo columns, not the
                        // whole row.
                        var item = await rep.GetAll().Where(a => a.Id == no).Select(a => new { a.Name, a.RunningInfo }).FirstOrDefaultAsync();
                        // The null check covers both a missing row and a row whose RunningInfo
                        // column is null. In both cases the factory returns null.
                        PackageDataNode rr = item?.RunningInfo == null ? null : JsonObjectHelper.Str2Obj<PackageDataNode>(item.RunningInfo);
                        if (rr != null)
                        {
                            // The row's Name overwrites whatever name the deserialized JSON
                            // carried.
                            rr.Name = item.Name;
                        }
                        return rr;
                    });
        }
        public static PackageDataNode GetGroupRunningInfo(this ICacheManager CacheManager, string no, IRepository<CampPlayInfo, string> rep)
        {
            return CacheManager.GetCache("PlayRunningInfoCache")
                     .Get(no, () =>
                     {
                         // This is the synchronous twin of the factory above and uses the same
                         // key, so a value filled by either getter serves both.
                         var item = rep.GetAll().Where(a => a.Id == no).Select(a => new { a.Name, a.RunningInfo }).FirstOrDefault();
                         PackageDataNode rr = item?.RunningInfo == null ? null : JsonObjectHelper.Str2Obj<PackageDataNode>(item.RunningInfo);
                         if (rr != null)
                         {
                             rr.Name = item.Name;
                         }
                         return rr;
                     });
        }
        public async static Task SetGroupRunningInfoAsync(this ICacheManager CacheManager, string no, PackageDataNode runNode)
        {
            // Replaces the cached running info only. The RunningInfo column in the database is not
            // touched, so the cache and the stored JSON can differ.
            await CacheManager.GetCache("PlayRunningInfoCache")
                        .SetAsync(no, runNode);
        }

        public static void SetGroupRunningInfo(this ICacheManager CacheManager, string no, PackageDataNode runNode)
        {
            CacheManager.GetCache("PlayRunningInfoCache")
                        .Set(no, runNode);
        }

        public async static Task SetGroupRunningInfoAsync(this ICacheManager CacheManager, string no, string runInfo)
        {
            // Unlike the getters, this string overload does not copy Name from the database row
            // onto the deserialized node.
            var run = JsonObjectHelper.Str2Obj<PackageDataNode>(runInfo);
            await CacheManager.GetCache("PlayRunningInfoCache")
                        .SetAsync(no, run);
        }
        public static void SetGroupRunningInfo(this ICacheManager CacheManager, string no, string runInfo)
        {
            var run = JsonObjectHelper.Str2Obj<PackageDataNode>(runInfo);
            CacheManager.GetCache("PlayRunningInfoCache")
                        .Set(no, run);
        }
        #endregion
        #region 小组 信息
        /// <summary>   
        /// 小组 信息
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <returns></returns>
        public async static Task<CampPlayInfo> GetPlayInfoAsync(this ICacheManager CacheManager, string no, IRepository<CampPlayInfo, string> rep)
        {
            // Key is the play id in "PlayInfoCache". The CampInfo navigation is loaded together
            // with the play through GetAllIncluding.
            return await CacheManager.GetCache("PlayInfoCache")
                     .GetAsync(no, async () =>
                     {
                         return await rep.GetAllIncluding(a=>a.CampInfo)
                            .FirstOrDefaultAsync(a => a.Id == no);
                     });
        }
        public static CampPlayInfo GetPlayInfo(this ICacheManager CacheManager, string no, IRepository<CampPlayInfo, string> rep)
        {
            return CacheManager.GetCache("PlayInfoCache")
                     .Get(no, () =>
                     {
                         return rep.GetAllIncluding(a => a.CampInfo)
                           .FirstOrDefault(a => a.Id == no);
                     });
        }
        public async static Task SetPlayInfoAsync(this ICacheManager CacheManager, CampPlayInfo entity)
        {

            // Stored under entity.Id as given, so CampInfo is whatever the caller's entity has
            // loaded at this point.
            await CacheManager.GetCache("PlayInfoCache")
                        .SetAsync(entity.Id, entity);
        }
        public static void SetPlayInfo(this ICacheManager CacheManager, CampPlayInfo entity)
        {

            CacheManager.GetCache("PlayInfoCache")
                       .Set(entity.Id, entity);
        }
        #endregion
        #region 当前场景文件类型 计算作废
        /// <summary>   
        /// 当前场景文件类型 计算作废
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <returns></returns>
        public async static Task<List<CampAttachDto>> GetSceneAttaches(this ICacheManager CacheManager, string campNo, string no, IRepository<WeOnlineApp.TrainingCamp.CampSceneMapInfo> rep, IRepository<SysAttachFile> rep2)
        {
            // Key is "A-{campNo}-{no}", so camp "C1" and scene "S3" give "A-C1-S3". The factory
            // returns null when there is no map row, and an empty list when the row has no
            // AttachNos.
            return await CacheManager.GetCache("SceneInfoCache")
                    .GetAsync("A-" + campNo + "-" + no, async () =>
                    {

                        var one = await rep.FirstOrDefaultAsync(a => a.CampNo == campNo && a.SceneNo == no);
                        if (one == null)
                            return null;
                        List<CampAttachDto> attachInfos = new List<CampAttachDto>();
                        var attachNos = one.AttachNos?.Split(',');
                        if (attachNos != null)
                        {
                            foreach (var anno in attachNos)
                            {
                                // Runs one query per attach number, one after another. Numbers
                                // with no matching file are skipped, and the rest keep the order
                                // they have in AttachNos.
                                var modelAttach = await rep2.FirstOrDefaultAsync(a => a.AttachNo == anno);
                                if (modelAttach != null)
                                {
                                    attachInfos.Add(new CampAttachDto()
                                    {
                                        AttachNo = anno,
                                        CampNo = campNo,
                                        FileType = modelAttach.FileType,
                                        FileTitle = modelAttach.FileTitle,
                                        FileName = modelAttach.FileName,
                                        FilePath = modelAttach.FilePath,
                                    });
                                }
                            }
                        }
                        return attachInfos;
                    });
        }
        /// <summary>        
        /// 场景树列表缓存
        /// </summary>
        /// <param name="CacheManager"></param>
        /// <param name="no"></param>
        /// <param name="rep"></param>
        /// <returns></returns>
        public async static Task<ScenePathDto> GetSceneListAsync(this ICacheManager CacheManager, string no, IRepository<CampPlayInfo, string> rep)
        {
            // Key "SceneNos-" plus the play id. The getter walks the running info tree through
            // four levels of children, and at each level keeps only the IsStart nodes, ordered by
            // Id.
            return await CacheManager.GetCache("SceneInfoCache")
                    .GetAsync("SceneNos-" + no, async () =>
                    {
                        List<string> list = new List<string>();
                        // Going through GetGroupRunningInfoAsync means a miss here can also fill
                        // the running info entry for this play.
                        PackageDataNode runNode = await CacheManager.GetGroupRunningInfoAsync(no, rep);
                        var round = runNode?.Children?.Where(a => a.IsStart).OrderBy(a => a.Id).ToList();
                        // If the running info or its children are null, no path is collected and
                        // an empty list is cached.
                        if (round != null)
                        {
                            foreach (var r in round)
                            {
                                var bls = r.Children?.Where(a => a.IsStart).OrderBy(a => a.Id).ToList();
                                if (bls != null)
                                {
                                    foreach (var b in bls)
                                    {
                                        var frs = b.Children?.Where(a => a.IsStart).OrderBy(a => a.Id).ToList();
                                        if (frs != null)
                                        {
                                            foreach (var f in frs)
                                            {
                                                var nodes = f.Children?.Where(a => a.IsStart).OrderBy(a => a.Id).ToList();
                                                if (nodes != null)
                                                {
                                                    foreach (var node in nodes)
                                                    {
                                                        // Each started node at the fourth level adds its own
                                                        // scene paths and those along its chain of started
                                                        // descendants.
                                                        list = GetSceneNoFromNode(list, node);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The computed dto always carries hasChange false.
                        return new ScenePathDto() { hasChange = false, PathList = list };
                    });
        }
        public static ScenePathDto GetScenePathList(this ICacheManager CacheManager, string no, IRepository<CampPlayInfo, string> rep)
        {
            // This is the sync twin of GetSceneListAsync and shares its "SceneNos-" key, so a list
            // computed by either one is returned by both.
            return CacheManager.GetCache("SceneInfoCache")
                    .Get("SceneNos-" + no, () =>
                    {
                        List<string> list = new List<string>();
                        PackageDataNode runNode = CacheManager.GetGroupRunningInfo(no, rep);
                        var round = runNode?.Children?.Where(a => a.IsStart).OrderBy(a => a.Id).ToList();
                        if (round != null)
                        {
                            foreach (var r in round)
                            {
                                var bls = r.Children?.Where(a => a.IsStart).OrderBy(a => a.Id).ToList();
                                if (bls != null)
                                {
                                    foreach (var b in bls)
                                    {
                                        var frs = b.Children?.Where(a => a.IsStart).OrderBy(a => a.Id).ToList();
                                        if (frs != null)
                                        {
                                            foreach (var f in frs)
                                            {
                                                var nodes = f.Children?.Where(a => a.IsStart).OrderBy(a => a.Id).ToList();
                                                if (nodes != null)
                                                {
                                                    foreach (var node in nodes)
                                                    {
                                                        list = GetSceneNoFromNode(list, node);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        return new ScenePathDto() { hasChange = false, PathList = list };
                    });
        }

        /// <summary>
        /// These setters write under "SceneNos-" plus the play number, the key the getters read,
        /// so a stored list is what GetScenePathList and GetSceneListAsync return.
        /// </summary>
        public async static Task SetSceneNosAsync(this ICacheManager CacheManager, string path, ScenePathDto paths)
        {
            // The stored dto replaces any computed list, and nothing recomputes it while this
            // entry stays in the cache.
            await CacheManager.GetCache("SceneInfoCache")
                    .SetAsync("SceneNos-" + path, paths);
        }
        public static void SetScenePathList(this ICacheManager CacheManager, string path, ScenePathDto paths)
        {
            CacheManager.GetCache("SceneInfoCache")
                    .Set("SceneNos-" + path, paths);
        }

        /// <summary>
        /// Recursive helper that adds the Path of every SceneNode on the node, then follows only
        /// the first started child. For a node with scenes [p1,p2] whose first started child has
        /// [p3], the list becomes p1, p2, p3. When a list is passed in, it is extended and
        /// returned.
        /// </summary>
        private static List<string> GetSceneNoFromNode(List<string> list, FlowNodeDataNode node)
        {
            list = list ?? new List<string>();
            if (node.SceneNodes != null)
            {
                var ss = node.SceneNodes.Select(a => a.Path).ToList();
                list.AddRange(ss);
            }
            // Picks the first started child in list order, not ordered by Id as in the callers.
            // The recursion stops at a node that has no started child.
            var oldNode = node.Children?.FirstOrDefault(a => a.IsStart);
            if (oldNode != null)
            {
                list = GetSceneNoFromNode(list, oldNode);
            }
            return list;
        }
        #endregion
    }
}
