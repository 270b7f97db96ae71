/*
 * Connects one shared MQTT client with SignalR browser groups for training plays. Registration
 * sets the client's options and receive handler, then subscribes to the client's own topic, a
 * heartbeat topic and one wildcard topic per public static field of MessageType. Every sent and
 * received payload is also shown to the SignalR group named by the client identifier. Incoming
 * payloads are parsed as WeMessage and sent by type to handlers that load the play by its running
 * identifier, update play, player, log, score and cache data inside a unit of work, and then
 * notify the browsers in the group named by the play's invitation code. Scene, guide, environment
 * and common messages go through a per-play ScenePusher kept in a static dictionary, whose SendMsg
 * callback turns each push into a SignalR call.
 */
using System;
using System.Linq;
using Abp.AutoMapper;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Extensions;
using Abp.Runtime.Caching;
using IwbZero.ToolCommon;
using IwbZero.ToolCommon.LogHelpers;
using IwbZero.ToolCommon.StringModel;
using uPLibrary.Networking.M2Mqtt.Messages;
using Microsoft.AspNet.SignalR;
using WeMessageService;
using WeOnlineApp.Configuration;
using WeOnlineApp.Configuration.Cache;
using WeOnlineApp.Hubs;
using WeOnlineApp.TrainingCamp;
using WeEngine.CommonDto;
using WeEngine.ModelInfo;
using WeEngine.Enum;
using WeEngine.Message;
using WeEngine.Packages;
using System.Collections.Generic;
using System.Reflection;
using System.Configuration;
using Abp.Configuration;

namespace WeOnlineApp.MqttClient
{
    /// <summary>
    /// 消息处理客户端管理
    /// </summary>
    public class WeOnlineAppMsgClientManager : ISingletonDependency
    {
        /// <summary>
        /// The MQTT client is static, so this constructor registers it only when it is not
        /// connected. HasStartPushSender is reset to false on every construction.
        /// </summary>
        public WeOnlineAppMsgClientManager(
            ISettingManager settingManager,
            IUnitOfWorkManager unitOfWorkManager,
            ICacheManager cacheManager,
            IRepository<CampInfo, string> campRepository,
            IRepository<CampPlayInfo, string> playRepository,
            IRepository<CampPlayLogInfo> plRepository,
            IRepository<CampPlayScoreInfo> psRepository,
            IRepository<CampPlayUserInfo> puRepository
        )
        {
            SettingManager = settingManager;
            UnitOfWorkManager = unitOfWorkManager;
            CacheManager = cacheManager;
            CampRepository = campRepository;
            PlayRepository = playRepository;
            PlRepository = plRepository;
            PsRepository = psRepository;
            PuRepository = puRepository;
            // The hub context comes from SignalR's global connection manager, so this server-side
            // class can call browser methods without being a hub.
            IwbHubContext = GlobalHost.ConnectionManager.GetHubContext<IwbHub>();
            // Registration runs here, so the receive handler and subscriptions are in place as
            // soon as the container builds this singleton.
            if (!Client.IsConnected)
            {
                RegisterClient();
            }

            HasStartPushSender = false;
        }

        /// <summary>
        /// 调度中心连接地址
        /// </summary>
        private string _url => SettingManager.GetSettingValue("WEDATACENTERIP");
        /// <summary>
        /// 引擎连接地址
        /// </summary>
        private string _engineUrl => SettingManager.GetSettingValue("WEENGINEIP");

        /// <summary>
        /// 工作单元管理器
        /// </summary>
        private IUnitOfWorkManager UnitOfWorkManager { get; }

        /// <summary>
        /// 系统配置管理器
        /// </summary>
        private ISettingManager SettingManager { get; }

        /// <summary>
        /// 缓存管理器
        /// </summary>
        private ICacheManager CacheManager { get; }
        /// <summary>
        /// 实训营仓储
        /// </summary>
        private IRepository<CampInfo, string> CampRepository { get; }
        /// <summary>
        /// 实训场次仓储
        /// </summary>
        private IRepository<CampPlayInfo, string> PlayRepository { get; }
        /// <summary>
        /// 实训操作评分明细仓储
        /// </summary>
        private IRepository<CampPlayScoreInfo> PsRepository { get; }
        /// <summary>
        /// 实训场次日志仓储
        /// </summary>
        private IRepository<CampPlayLogInfo> PlRepository { get; }
        /// <summary>
        /// 实训人员信息仓储
        /// </summary>
        private IRepository<CampPlayUserInfo> PuRepository { get; }

        /// <summary>
        /// 上下文
        /// </summary>
        protected IHubContext IwbHubContext { get; }

        /// <summary>
        /// 是否开通了进程间数据推送连接
        /// </summary>
        public bool HasStartPushSender { get; set; }

        /// <summary>
        /// 客户端标识
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// 刷新Mqtt客户端
        /// </summary>
        public void RefreshClient()
        {
            // The old connection is dropped and the static field is replaced, so every user of
            // Client gets the new instance. RegisterClient must run after the replacement because
            // options and the receive handler belong to the client object.
            LogHelper.LogInfo(this,$"客户端{ClientId}开始强制刷新！");
            Client.DisConnect();
            Client = new M2MqttMsgClient();        
            RegisterClient();
            // The notice goes out only after re-registration, once to the client's own topic and
            // once to the literal topic "WeEngine".
            SendMessage(ClientId, $"客户端{ClientId}已强制刷新！");
            SendMessage("WeEngine", $"客户端{ClientId}已强制刷新！");
        }

        /// <summary>
        /// 注册Mqtt客户端
        /// </summary>
        public void RegisterClient()
        {
            // ClientId is rewritten on every registration. It is used both as the client's own
            // MQTT topic and as the SignalR group that sees mirrored traffic.
            ClientId = IwbConsts.ClientName;
            LogHelper.LogDebug(this,$"ClientId-{ClientId}");
            MsgClientDto msgClientDto;
            // In debug mode a fixed localhost broker configuration is built in code and no lookup
            // is made.
            if (IwbConsts.IsDebug)
            {
                msgClientDto = new MsgClientDto()
                {
                    AppId = ClientId,
                    Name = "在线分布式智慧演练系统",
                    SecretKey = "YOUR_SECRET_KEY",
                    ServerIp = "localhost",
                    ServerPort = 1885
                };
            }
            else
            {
                // The configuration is looked up by client identifier and dispatch-center address
                // through the cache helper. When nothing is found, the error is logged and the
                // client is left without options, handler or subscriptions.
                msgClientDto = CacheMangerEx.GetMsgClientDto(CacheManager, ClientId,_url);
                if (msgClientDto == null)
                {
                    LogHelper.LogError(this, $"未查询到消息客户端{ClientId}的配置！");
                    return;
                }
               
            }
            LogHelper.LogDebug(this,$"Client-{msgClientDto.Obj2String()}");
            // Options are set before Subscribe, whose CheckClient gate decides whether any topic
            // is subscribed.
            Client.SetOptions(msgClientDto.ServerIp,
                msgClientDto.ServerPort, ClientId, msgClientDto.Name,
                msgClientDto.SecretKey);
            // The handler is attached before subscribing, so messages that arrive on the new
            // subscriptions have somewhere to go.
            Client.SetReceivedHandler(ReceivedHandler);
            Subscribe();
        }

        /// <summary>
        /// 订阅Mqtt主题
        /// </summary>
        private void Subscribe()
        {
            // When CheckClient fails, nothing is subscribed and nothing is logged here.
            if (Client.CheckClient())
            {
                // Only the client's own topic is subscribed with false. In the browser notices,
                // the heartbeat and type topics carry a ClientId prefix, which matches the two
                // topics that ReceivedHandler skips.
                Client.SubscribeTopic(ClientId, false);
                IwbHubContext.Clients.Group(ClientId).getMqttMsg(new { topic = ClientId, msg = "订阅主题" });
                Client.SubscribeTopic("Heartbeat", true);
                IwbHubContext.Clients.Group(ClientId).getMqttMsg(new { topic = ClientId+"/Heartbeat", msg = "订阅主题" });
                // The type names are read by reflection from the public static fields of
                // MessageType, which for an enum are its members. Each name gets the single-level
                // MQTT wildcard "Name/+", so adding a member adds a subscription without other
                // changes.
                Type t=typeof(MessageType);
                FieldInfo[] finfo = t.GetFields(BindingFlags.Static | BindingFlags.Public);
                foreach (FieldInfo f in finfo)
                {
                    string name=f.Name;
                    Client.SubscribeTopic(name+"/+", true);
                    IwbHubContext.Clients.Group(ClientId).getMqttMsg(new { topic = ClientId + "/" + name+"/+", msg = "订阅主题" });
                }
               
            }
        }

        /// <summary>
        /// 推送消息
        /// </summary>
        /// <param name="message">消息内容</param>
        /// <param name="type">消息类型</param>
        /// <param name="clientId">接收目标标识</param>
        public void SendMessage(WeMessage message,MessageType type,string clientId=null)
        {
            // A client that reports NotValidate is re-registered, and the send then proceeds in
            // either case.
            if (Client.NotValidate)
            {
                RegisterClient();
            }
           
            var json = message.Obj2String();
            // The message type name is the topic. A null clientId is passed on to SendMsg
            // unchanged.
            Client.SendMsg(type.ToString(), json, clientId);
            // The browser notice is built here for display only. Its topic always starts with this
            // client's own identifier, not the target's.
            IwbHubContext.Clients.Group(ClientId).getSendMqttMsg(new { topic = $"{ClientId}/{type}/", msg = json });
        }

        /// <summary>
        /// 推送消息
        /// </summary>
        /// <param name="message"></param>
        public void SendMessage(WeMessage message)
        {
            if (Client.NotValidate)
            {
                RegisterClient();
            }

            var json = message.Obj2String();
            // Topic and target come from the message's own Type and TargetClientId instead of from
            // parameters.
            Client.SendMsg(message.Type.ToString(), json, message.TargetClientId);
            // The display topic here starts with the target client identifier, unlike the overload
            // above, which uses ClientId.
            IwbHubContext.Clients.Group(ClientId).getSendMqttMsg(new { topic = $"{message.TargetClientId}/{message.Type}/", msg = json });
        }

        /// <summary>
        /// 推送消息
        /// </summary>
        /// <param name="msg"></param>
        public void SendMessage(string msg)
        {
            if (Client.NotValidate)
            {
                RegisterClient();
            }
          
            // The text goes to this client's own topic.
            Client.SendMessage(ClientId, msg);
            // ClientId is null before the first registration, so the notice shows an empty topic
            // in that case.
            IwbHubContext.Clients.Group(ClientId).getSendMqttMsg(new { topic = ClientId??"", msg = msg });
        }

        /// <summary>
        /// 推送消息
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="msg"></param>
        public void SendMessage(string topic,string msg)
        {
            if (Client.NotValidate)
            {
                RegisterClient();
            }
            // The topic is used as given, with no type prefix. RefreshClient uses this overload
            // for both of its notices.
            Client.SendMessage(topic,msg);
            IwbHubContext.Clients.Group(ClientId).getSendMqttMsg(new { topic = topic, msg = msg });
        }

        /// <summary>
        /// Mqtt收到消息处理
        /// </summary>
        /// <param name="msg"></param>
        private void ReceiveMsgHandler(string msg)
        {
            try
            {
                // A null result means the text did not parse as a WeMessage. The raw text is then
                // logged and nothing else happens.
                var message =  msg.Str2Obj<WeMessage>();
                if (message == null)
                {
                    LogHelper.LogError(typeof(WeOnlineAppMsgClientManager),$"MSG ERROR:{msg}");
                    return;
                }
                // Message types that have no case here are ignored without logging.
                switch (message.Type)
                {
                    case MessageType.StartPlayMessage:
                        ReceiveStart(message);
                        break;
                    case MessageType.EndPlayMessage:
                        ReceiveEnd(message);
                        break;
                    case MessageType.RunningInfoMessage:
                        ReceiveRunningInfo(message);
                        break;
                    case MessageType.RoundScoreMessage:
                        ReceiveRoundScore(message);
                        break;
                    case MessageType.ScenePanoramaMessage:
                        ReceiveScene(message);
                        break;
                    case MessageType.GuideMessage:
                        ReceiveGuide(message);
                        break;
                    case MessageType.EnvironmentMessage:
                        ReceiveEnvironment(message);
                        break;
                    case MessageType.MatchSuccessMessage:
                        ReceiveMatchSuccess(message);
                        break;
                    case MessageType.CommonMessage:
                        ReceiveCommonMsg(message);
                        break;

                }

            }
            catch (Exception ex)
            {
               
                // Exceptions from parsing or from any handler are caught and logged here, so they
                // do not go back into the MQTT client's receive callback.
                LogHelper.LogError(typeof(WeOnlineAppMsgClientManager), ex);
            }
        }

        /// <summary>
        /// Mqtt收到消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReceivedHandler(object sender, MqttMsgPublishEventArgs e)
        {
            // The payload bytes are decoded as UTF-8 before anything else.
            var msg = System.Text.Encoding.UTF8.GetString(e.Message);
            // Every received message is mirrored to the browser group first, including own-topic
            // and heartbeat traffic. The group is IwbConsts.ClientName, the same value that
            // registration puts into ClientId.
            IwbHubContext.Clients.Group(IwbConsts.ClientName).getMqttMsg(new { topic = e.Topic, msg = msg });
            // Only an exact match on the own topic or its heartbeat subtopic stops processing.
            // Every other topic is passed on for parsing.
            if (e.Topic == ClientId || e.Topic == ClientId + "/Heartbeat")
            {
                return;
            }
            ReceiveMsgHandler(msg);
        }

        /// <summary>
        /// 获取目标客户端
        /// </summary>
        /// <returns></returns>
        public static string GetTargetClient()
        {
            var id = IwbConsts.ClientName;
            // A missing app setting becomes an empty string, so it falls through to the bare
            // client name.
            var web = ConfigurationManager.AppSettings["ThirdMessageClientIds"] ?? "";
            if (web.IsNotEmpty())
            {
                // For example, client name "App" with the setting "Web1" gives "App@Web1". Without
                // the setting, the result is just "App".
                id = $"{id}@{web}";
            }
            return id;
        }

        /// <summary>
        /// 处理实训启动标识
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveStart(WeMessage message)
        {
            // RunningId is compared with the play's primary key. A message for an unknown play
            // changes nothing.
            var playNo = message.RunningId;
            var play = PlayRepository.GetAllIncluding(a => a.CampInfo).FirstOrDefault(a => a.Id == playNo);
            if (play != null)
            {
                var time = DateTime.Now;
                // The play is set to state 2 and each player to state 4. ReceiveEnd later sets
                // both to 9.
                play.PlayState = 2;
                play.StartDate = time;
                var users=  PuRepository.GetAllList(a => a.PlayNo == play.Id);
                if (users.Any())
                {
                    foreach (var user in users)
                    {
                        user.PlayerState = 4;
                        PuRepository.Update(user);
                    }
                    // Player rows are saved in their own SaveChanges call, before the play row is
                    // written.
                    UnitOfWorkManager.Current.SaveChanges();
                }
                // The cache gets the new play state before the repository update and save.
                CacheMangerEx.SetPlayInfo(CacheManager, play);
                 PlayRepository.Update(play);
                UnitOfWorkManager.Current.SaveChanges();
                // Browsers are told to reload only after the play row is saved, so a reload reads
                // the new state.
                IwbHubContext.Clients.Group(play.InvitationCode).getReloadPage(new { playNo = play.Id }.Obj2String());
            }
        }

        /// <summary>
        /// 处理实训结束标识
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveEnd(WeMessage message)
        {
            var playNo = message.RunningId;
            var play = PlayRepository.GetAllIncluding(a => a.CampInfo).FirstOrDefault(a => a.Id == playNo);
            if (play != null)
            {
                var time = DateTime.Now;
                play.PlayState = 9;
                play.EndDate = time;
                // Minutes are computed by GetTimeSpanMinute from the stored start to now. A play
                // that never received a start date gets 0.
                play.TrainingMinute = play.StartDate != null
                    ? play.StartDate.GetValueOrDefault().GetTimeSpanMinute(time)
                    : 0;
                var users = PuRepository.GetAllList(a => a.PlayNo == play.Id);
                if (users.Any())
                {
                    foreach (var user in users)
                    {
                        // Unlike ReceiveStart, the player updates have no separate save. The
                        // single SaveChanges below covers players and play together.
                        user.PlayerState = 9;
                        PuRepository.Update(user);
                    }
                }
                // The cache gets the new play state before the repository update and save.
                CacheMangerEx.SetPlayInfo(CacheManager, play);
                PlayRepository.Update(play);
                UnitOfWorkManager.Current.SaveChanges();
                // Browsers are told to reload after the save, and the scene pusher is stopped
                // last. The stop has no effect when no pusher exists for this play.
                IwbHubContext.Clients.Group(play.InvitationCode).getReloadPage(new { playNo = play.Id }.Obj2String());
                //停止推送机
                StopPushScene(playNo);
            }
        }

        /// <summary>
        /// 处理实训运行信息
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveRunningInfo(WeMessage message)
        {
            // The message carries only the play identifier. The running state itself is fetched
            // from the engine over HTTP, and a null reply leaves everything unchanged.
            var playNo = message.RunningId;
            var runningInfo = GetRunningInfo(playNo);
            if (runningInfo != null)
            {
                //更改实训名称
                var play = PlayRepository.FirstOrDefault(a => a.Id == playNo);
                if (play != null)
                {
                    // The engine's node name is replaced with the play's own name before the node
                    // is cached and serialized into the play row.
                    runningInfo.Name = play.Name;
                    CacheManager.GetCache("PlayRunningInfoCache").Set(playNo, runningInfo);
                    play.RunningInfo = runningInfo.Obj2String();
                    play.RoundIndex = runningInfo.CurrentRoundIndex;
                    // Browsers get only the play identifier. They are notified before the cache
                    // write and the save that follow.
                    IwbHubContext.Clients.Group(play.InvitationCode).getRunningChange(new {playNo = playNo}.Obj2String());
                    CacheMangerEx.SetPlayInfo(CacheManager,play);
                    PlayRepository.Update(play);
                    UnitOfWorkManager.Current.SaveChanges();
                }
            }
        }

        /// <summary>
        /// 获取实训场次运行信息
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        private PackageDataNode GetRunningInfo(string no)
        {
            // The engine base address is joined with the query path and the play id, sent through
            // RequestPost, and the reply is parsed as PackageDataNode. A null result is returned
            // without being cached.
            var result= $"{_engineUrl.Ew("/")}api/services/Engine/Run/QueryPackageDataNode?id={no}".RequestPost().Str2Obj<PackageDataNode>();
            if (result != null)
            {
                CacheMangerEx.SetGroupRunningInfo(CacheManager, no, result);
            }
            return result;
        }

        /// <summary>
        /// 处理实训轮次得分
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveRoundScore(WeMessage message)
        {
            // The content must parse as RoundScoreInfo and the play must exist. Otherwise the
            // handler returns without writing anything.
            var playNo = message.RunningId;
            var info = message.Content.Str2Obj<RoundScoreInfo>();
            if (info == null) return;
            var play = PlayRepository.FirstOrDefault(a => a.Id == playNo);
            if (play == null) return;
            // The stored round record is read through the cache helper, which is given the score
            // repository. Null means this round has no record yet.
            var roundScore = CacheMangerEx.GetGroupRoundScore(CacheManager, playNo, info.RoundIndex,PsRepository);
            var newTagScore=new List<TagScoreInfo>();
            // The previous tag scores come from the stored record's JSON and are null when there
            // is no record.
            var oldTagScore= roundScore?.BehaviorTagScoreInfo.Str2Obj<List<TagScoreInfo>>();
            // The camp's tag list is read by blocking on the task's Result.
            var tagList = CacheMangerEx.GetCampTags(CacheManager,play.CampNo,CampRepository).Result;
            // If the message has no tag scores or the camp has no tag list, newTagScore stays
            // empty and the stored tag JSON is overwritten with an empty list.
            if (info.TagScores != null && tagList != null)
            {
                // The output has one entry per camp tag, in the camp's order. Incoming tags that
                // are not in the camp list are dropped. Tag numbers are compared after trimming.
                foreach (var tNo in tagList)
                {
                    var tagScore = info.TagScores.FirstOrDefault(a => a.TagNo.Trim() == tNo.Trim());
                    if (tagScore != null)
                    {
                        var old = oldTagScore?.FirstOrDefault(a => a.TagNo.Trim() == tagScore.TagNo.Trim());
                        if (old != null)
                        {
                            // A correction score of zero stays zero. A non-zero correction grows
                            // by this round's system score, taken before the old one is added
                            // below. For example, old system 5 and correction 3 with an incoming 4
                            // give correction 3+4=7 and system 9.
                            tagScore.CorrectionScore = old.CorrectionScore == 0 ? 0 : old.CorrectionScore + tagScore.SystemScore;
                            tagScore.SystemScore = old.SystemScore + tagScore.SystemScore ;
                            // The summed system score is capped at the incoming entry's
                            // TotalScore. For example, a total of 8 with a sum of 9 keeps 8. An
                            // incoming tag with no stored entry is kept exactly as received.
                            tagScore.SystemScore= tagScore.SystemScore > tagScore.TotalScore ? tagScore.TotalScore : tagScore.SystemScore;
                        }
                    }
                    else
                    {
                        // A camp tag that is missing from this message keeps its previous stored
                        // entry, or gets an all-zero entry if there was none.
                        var old = oldTagScore?.FirstOrDefault(a => a.TagNo.Trim() == tNo.Trim()) ?? new TagScoreInfo
                        {
                            TagNo = tNo,
                            CorrectionScore = 0m,
                            SystemScore = 0m,
                            TotalScore = 0m
                        };
                        tagScore = old;
                    }
                    newTagScore.Add(tagScore);
                }
            }

            //处理轮次得分
            if (info.KeyWords.IsNotEmpty())
            {
                int logId;
                // The first pipe-separated segment of KeyWords is read as a log id. For example,
                // "12|abc" sets log 12 to state 5. A non-numeric first segment skips the log
                // update.
                if (int.TryParse(info.KeyWords.Split('|')[0], out logId))
                {
                    var log = PlRepository.FirstOrDefault(a => a.Id == logId);
                    if (log != null)
                    {
                        log.LogState = 5;
                        PlRepository.Update(log);
                    }
                }
            }
            // The round's SystemScore is replaced by this message's RoundScore rather than added
            // to, unlike the per-tag system scores above.
            if (roundScore==null)
            {
                roundScore = new CampPlayScoreInfo()
                {
                    CampNo = play.CampNo,
                    PlayNo = playNo,
                    RoundIndex = info.RoundIndex,
                    SystemScore = info.RoundScore,
                    BehaviorTagScoreInfo = newTagScore.Obj2StringCamelCase()
                };
                PsRepository.Insert(roundScore);
            }
            else
            {
                // The navigation property is cleared and PlayNo is set directly before the update.
                roundScore.CampPlayInfo = null;
                roundScore.PlayNo = playNo;
                roundScore.SystemScore = info.RoundScore;
                roundScore.BehaviorTagScoreInfo = newTagScore.Obj2StringCamelCase();
                PsRepository.Update(roundScore);
            }

            // This handler makes no explicit SaveChanges call, unlike the start, end and
            // running-info handlers. The cache is updated right after the insert or update.
            CacheMangerEx.SetGroupRoundScore(CacheManager, playNo, info.RoundIndex, roundScore);
            // roundIndex and index carry the same value. totalScore is this message's round score.
            IwbHubContext.Clients.Group(play.InvitationCode).getRoundScore(new { playNo = playNo, roundIndex = info.RoundIndex, index = info.RoundIndex, totalScore = info.RoundScore, tagScore = newTagScore }.Obj2StringCamelCase());
        }

        /// <summary>
        /// 处理场景变化
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveScene(WeMessage message)
        {
            var playNo = message.RunningId;
            // Content that does not parse as SceneDto, or a play that is not found, ends the
            // handler without changes.
            var scene = message.Content.Str2Obj<SceneDto>();
            if (scene != null)
            {
                var play = PlayRepository.FirstOrDefault(a => a.Id == playNo);
                if (play != null)
                {
                    // The cached path list is marked as changed, created if it is missing, and
                    // gets each scene path at most once, so a repeated path is not added again.
                    var paths = CacheMangerEx.GetScenePathList(CacheManager, playNo, PlayRepository);
                    paths.hasChange = true;
                    paths.PathList = paths.PathList ?? new List<string>();
                    if (!paths.PathList.Contains(scene.Path))
                    {
                        paths.PathList.Add(scene.Path);
                    }
                    CacheMangerEx.SetScenePathList(CacheManager,playNo,paths);
                    // The scene is pushed through the play's ScenePusher, which reaches browsers
                    // in the invitation-code group through PushMessage.
                    SendScenePusher(playNo, play.InvitationCode, new ScenePushMessage(playNo, scene.Path));
                }
            }
        }

        /// <summary>
        /// 接收到引导
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveGuide(WeMessage message)
        {
            var playNo = message.RunningId;
            var play = PlayRepository.FirstOrDefault(a => a.Id == playNo);
            if (play == null) return;
            // The raw message content is forwarded without parsing or caching, unlike scene
            // messages.
            SendScenePusher(playNo, play.InvitationCode, new ScenePushMessage(2)
            {
                content = message.Content
            });
        }

        /// <summary>
        /// 处理环境信息变化
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveEnvironment(WeMessage message)
        {
            var playNo = message.RunningId;
            var play = PlayRepository.FirstOrDefault(a => a.Id == playNo);
            if (play == null) return;
            // Environment content is forwarded unchanged through the same pusher route as guide
            // messages.
            SendScenePusher(playNo, play.InvitationCode, new ScenePushMessage(3)
            {
                content = message.Content
            });
        }

        /// <summary>
        /// 匹配流程
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveMatchSuccess(WeMessage message)
        {
            var playNo = message.RunningId;
            var play = PlayRepository.FirstOrDefault(a => a.Id == playNo);
            if (play == null) return;
            // Match results skip the ScenePusher and go straight to the browsers, with the content
            // unchanged.
            IwbHubContext.Clients.Group(play.InvitationCode).getMatchSuccess(message.Content);
        }
        /// <summary>
        /// 处理通用消息处理
        /// </summary>
        /// <param name="message"></param>
        [UnitOfWork]
        protected virtual void ReceiveCommonMsg(WeMessage message)
        {
            var playNo = message.RunningId;
            var play = PlayRepository.FirstOrDefault(a => a.Id == playNo);
            if (play == null) return;
            // Common messages are forwarded unchanged through the play's ScenePusher, like guide
            // and environment messages.
            SendScenePusher(playNo, play.InvitationCode, new ScenePushMessage(4)
            {
                content = message.Content
            });
        }

        /// <summary>
        /// 通知开始实训场景推送
        /// </summary>
        /// <param name="playNo"></param>
        /// <returns></returns>
        public static bool StartPushScene(string playNo)
        {
            // An existing pusher is reused, or a new one is created. It is stored before Start
            // runs so StopPushScene can reach it. A pusher created here has no SendMsg handler
            // until SendScenePusher attaches one when NeedHandel reports it.
            var pusher = _scenePushes.ContainsKey(playNo) ? _scenePushes[playNo] : new ScenePusher();
            _scenePushes[playNo] = pusher;
            return pusher.Start();

        }

        /// <summary>
        /// 通知停止实训场景推送
        /// </summary>
        /// <param name="no"></param>
        public static void StopPushScene(string no)
        {
            // An unknown play id does nothing. A stopped pusher stays in the dictionary, so a
            // later start reuses it.
            if (_scenePushes.ContainsKey(no))
            {
                _scenePushes[no].Stop();
            }

        }
        /// <summary>
        /// 发送场景推送
        /// </summary>
        /// <param name="no"></param>
        /// <param name="code"></param>
        /// <param name="pushMsg"></param>
        private void SendScenePusher(string no, string code,ScenePushMessage pushMsg)
        {
            ScenePusher pusher;
            // An existing pusher gets a new handler only when its NeedHandel property is true. A
            // missing pusher is created with a handler and stored.
            if (_scenePushes.ContainsKey(no))
            {
                pusher = _scenePushes[no];
                if (pusher.NeedHandel)
                {
                    // The handler captures the invitation code from this call, and that code
                    // decides which browser group receives the pushes.
                    pusher.SendMsg += (msg => { PushMessage(msg, code); });
                }            
            }
            else
            {
                pusher = new ScenePusher();
                pusher.SendMsg += (msg => { PushMessage(msg,code); });
                _scenePushes[no] = pusher;
            }
            // Delivery to browsers happens through the pusher's SendMsg event, which ends in
            // PushMessage.
            pusher.Push(pushMsg);

        }

        /// <summary>
        /// 推送消息
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="code"></param>
        private void PushMessage(ScenePushMessage msg,string code)
        {

            // Type 1 sends the whole message object. Types 2 to 4 send only its content, and any
            // other type is dropped.
            switch (msg.type)
            {
                case 1:
                    IwbHubContext.Clients.Group(code).getNewScene(msg);
                    break;
                case 2:
                    IwbHubContext.Clients.Group(code).getGuide(msg.content);
                    break;
                case 3:
                    IwbHubContext.Clients.Group(code).getEnvironment(msg.content);
                    break;
                case 4:
                    IwbHubContext.Clients.Group(code).getCommonMsg(msg.content);
                    break;
            }


        }

        /// <summary>
        /// The dictionary is static and keyed by play identifier, so it is shared by all instances.
        /// The shown code adds entries but never removes them.
        /// </summary>
        private static readonly Dictionary<string, ScenePusher> _scenePushes = new Dictionary<string, ScenePusher>();
        /// <summary>
        /// All instances share this static client, and RefreshClient replaces it with a new
        /// instance.
        /// </summary>
        private static M2MqttMsgClient Client = new M2MqttMsgClient();
    }
}
