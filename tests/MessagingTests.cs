/*
 * Drives the app's MQTT client end to end. Messages are published on the broker as if an engine
 * sent them, and their effects are checked in the database, in the cache and in the hub calls that
 * HubWatcher records. NewPlay creates fresh camp, play, player and log rows for each test, and the
 * play's invitation code is the hub group that pushes go to. Outgoing traffic is caught with
 * MqttProbe subscriptions. Each wait ends when the expected call shows up; a wait that times out
 * gives null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Runtime.Caching;
using IwbZero.ToolCommon.StringModel;
using WeEngine.Enum;
using WeEngine.Message;
using WeEngine.ModelInfo;
using WeEngine.Packages;
using WeOnlineApp.Authorization.Users;
using WeOnlineApp.Configuration.Cache;
using WeOnlineApp.MqttClient;
using WeOnlineApp.TrainingCamp;
using Xunit;

namespace WeOnlineApp.Tests
{
    [Collection("App")]
    public class MessagingTests
    {
        private readonly AppFixture _app;

        public MessagingTests(AppFixture app)
        {
            _app = app;
        }

        private WeOnlineAppMsgClientManager Client => _app.Resolve<WeOnlineAppMsgClientManager>();

        /// <summary>A camp with tags T1,T2, a play with its invitation code, two players and a log.</summary>
        private async Task<(string Play, string Code, int Log)> NewPlay()
        {
            var id = Guid.NewGuid().ToString("N").Substring(0, 12);
            var logId = 0;
            await _app.InUow(async () =>
            {
                // Both players point at the seeded admin user, so no user has to be created.
                var adminId = (await _app.Resolve<IRepository<User, long>>().FirstOrDefaultAsync(u => u.UserName == "admin")).Id;
                // The tags are stored unsorted as T2,T1; the merged round score lists them as T1,
                // T2.
                await _app.Resolve<IRepository<CampInfo, string>>().InsertAsync(new CampInfo { Id = "C" + id, Name = "camp", EvalBehaviorTags = "T2,T1" });
                // PlayState 1 is the state that the start message moves to 2.
                await _app.Resolve<IRepository<CampPlayInfo, string>>().InsertAsync(new CampPlayInfo { Id = "P" + id, Name = "play " + id, CampNo = "C" + id, InvitationCode = "G" + id, PlayState = 1 });
                for (var i = 0; i < 2; i++)
                {
                    // Two player rows, both at PlayerState 2, so each state change can be checked
                    // on every player.
                    await _app.Resolve<IRepository<CampPlayUserInfo>>().InsertAsync(new CampPlayUserInfo { CampNo = "C" + id, PlayNo = "P" + id, PlayUserId = adminId, PlayerState = 2 });
                }
                var log = await _app.Resolve<IRepository<CampPlayLogInfo>>().InsertAsync(new CampPlayLogInfo { CampNo = "C" + id, PlayNo = "P" + id, LogState = 2 });
                // Saving here gives the log its generated Id before it is read on the next line.
                await _app.Resolve<IUnitOfWorkManager>().Current.SaveChangesAsync();
                logId = log.Id;
            });
            return ("P" + id, "G" + id, logId);
        }

        private static void Publish(MessageType type, string playNo, string content = null)
        {
            using (var engine = new MqttProbe())
            {
                // The topic is client id / message type / sender, with the sender here being
                // "engine".
                engine.Publish($"WeOnlineApp/{type}/engine", new WeMessage { Type = type, RunningId = playNo, Content = content }.Obj2String());
            }
        }

        /// <summary>
        /// Each read runs in its own unit of work, so it sees what the message handler saved.
        /// </summary>
        private Task<CampPlayInfo> Play(string playNo) => _app.InUow(() => _app.Resolve<IRepository<CampPlayInfo, string>>().FirstOrDefaultAsync(playNo));

        private Task<List<CampPlayUserInfo>> Players(string playNo) => _app.InUow(() => _app.Resolve<IRepository<CampPlayUserInfo>>().GetAllListAsync(p => p.PlayNo == playNo));

        [Fact]
        public void Client_registers_at_start_and_announces_again_on_refresh()
        {
            Assert.Equal("WeOnlineApp", Client.ClientId);
            // At start the client subscribes to one topic per MessageType, with a "+" sender
            // wildcard, plus a heartbeat topic. Each subscription is mirrored to the hub as
            // getMqttMsg.
            foreach (var type in Enum.GetNames(typeof(MessageType)).Concat(new[] { "Heartbeat" }))
            {
                var topic = type == "Heartbeat" ? "WeOnlineApp/Heartbeat" : $"WeOnlineApp/{type}/+";
                Assert.NotNull(HubWatcher.WaitFor("WeOnlineApp", "getMqttMsg", c => (string)c.Arg("topic") == topic));
            }
            // The registration notice goes to the WeEngine topic and is mirrored as
            // getSendMqttMsg; only a fixed substring of it is matched.
            Assert.NotNull(HubWatcher.WaitFor("WeOnlineApp", "getSendMqttMsg", c => (string)c.Arg("topic") == "WeEngine" && ((string)c.Arg("msg")).Contains("已注册")));

            // The probe is subscribed before the refresh so neither notice is missed.
            using (var probe = new MqttProbe("WeOnlineApp", "WeEngine"))
            {
                // RefreshClient publishes the same notice text both to the client's own topic and
                // to WeEngine.
                Client.RefreshClient();
                Assert.Equal("客户端WeOnlineApp已强制刷新！", probe.WaitFor("WeOnlineApp")?.Item2);
                Assert.Equal("客户端WeOnlineApp已强制刷新！", probe.WaitFor("WeEngine")?.Item2);
                // An incoming heartbeat is mirrored to the hub with its raw text.
                probe.Publish("WeOnlineApp/Heartbeat", "beat");
                Assert.NotNull(HubWatcher.WaitFor("WeOnlineApp", "getMqttMsg", c => (string)c.Arg("msg") == "beat"));
            }
        }

        [Fact]
        public void Sent_messages_reach_their_topics_and_are_mirrored_to_the_hub()
        {
            using (var probe = new MqttProbe("probeA/#", "probeB/#", "WeOnlineApp"))
            {
                // TargetClientId names two targets joined by "@". The client publishes to each one
                // as target/type/own id.
                var message = new WeMessage { Type = MessageType.MatchSuccessMessage, RunningId = "none", Content = "sent", TargetClientId = "probeA@probeB" };
                Client.SendMessage(message);
                Assert.Equal(message.Obj2String(), probe.WaitFor("probeA/MatchSuccessMessage/WeOnlineApp")?.Item2);
                Assert.NotNull(probe.WaitFor("probeB/MatchSuccessMessage/WeOnlineApp"));
                // With an explicit type and target, only that target receives the message, under
                // the given type.
                Client.SendMessage(message, MessageType.CommonMessage, "probeA");
                Assert.NotNull(probe.WaitFor("probeA/CommonMessage/WeOnlineApp"));
                // A bare string goes to the client's own topic; a topic and text pair, as on the
                // next call, is sent as given.
                Client.SendMessage("to myself");
                Assert.Equal("to myself", probe.WaitFor("WeOnlineApp")?.Item2);
                Client.SendMessage("probeB/raw", "raw text");
                Assert.Equal("raw text", probe.WaitFor("probeB/raw")?.Item2);
            }
            // The mirror logs the unsplit target string followed by the type and an empty sender
            // part.
            Assert.NotNull(HubWatcher.WaitFor("WeOnlineApp", "getSendMqttMsg", c => (string)c.Arg("topic") == "probeA@probeB/MatchSuccessMessage/"));
            // For the typed overload the mirror logs the client's own id as the topic head, not
            // the target probeA.
            Assert.NotNull(HubWatcher.WaitFor("WeOnlineApp", "getSendMqttMsg", c => (string)c.Arg("topic") == "WeOnlineApp/CommonMessage/"));
            Assert.NotNull(HubWatcher.WaitFor("WeOnlineApp", "getSendMqttMsg", c => (string)c.Arg("msg") == "to myself"));
            Assert.NotNull(HubWatcher.WaitFor("WeOnlineApp", "getSendMqttMsg", c => (string)c.Arg("topic") == "probeB/raw"));
        }

        [Fact]
        public async Task Start_message_sets_the_play_and_players_running()
        {
            var (play, code, _) = await NewPlay();
            // Starting moves PlayState from 1 to 2, sets StartDate, moves each player from 2 to 4
            // and tells the group to reload.
            Publish(MessageType.StartPlayMessage, play);
            Assert.NotNull(HubWatcher.WaitFor(code, "getReloadPage"));
            var row = await Play(play);
            Assert.Equal(2, row.PlayState);
            Assert.NotNull(row.StartDate);
            Assert.All(await Players(play), p => Assert.Equal(4, p.PlayerState));
        }

        [Fact]
        public async Task End_message_ends_the_play_and_stops_its_pusher()
        {
            var (play, code, _) = await NewPlay();
            // StartDate 30 minutes back makes the recorded training time come out at 30.
            await _app.InUow(async () => (await _app.Resolve<IRepository<CampPlayInfo, string>>().GetAsync(play)).StartDate = DateTime.Now.AddMinutes(-30));
            // The pusher is running before the end message arrives. Afterwards a guide produces no
            // getGuide within 1.5 s, which shows the end stopped it.
            WeOnlineAppMsgClientManager.StartPushScene(play);
            Publish(MessageType.EndPlayMessage, play);
            Assert.NotNull(HubWatcher.WaitFor(code, "getReloadPage"));
            var row = await Play(play);
            Assert.Equal(9, row.PlayState);
            Assert.NotNull(row.EndDate);
            Assert.Equal(30m, row.TrainingMinute);
            Assert.All(await Players(play), p => Assert.Equal(9, p.PlayerState));

            Publish(MessageType.GuideMessage, play, "after the end");
            Assert.Null(HubWatcher.WaitFor(code, "getGuide", null, 1500));
        }

        [Fact]
        public async Task Running_info_comes_from_the_engine_and_is_saved_and_cached()
        {
            var (play, code, _) = await NewPlay();
            // The platform answers the engine's running-info request from runs/<play>.json.
            File.WriteAllText(Path.Combine(_app.DataPath, "runs", play + ".json"),
                new PackageDataNode { Id = play, Name = "engine name", PackageNo = "PK1", CurrentRoundIndex = 2 }.Obj2String());
            Publish(MessageType.RunningInfoMessage, play);
            Assert.NotNull(HubWatcher.WaitFor(code, "getRunningChange"));
            var row = await Play(play);
            // RoundIndex is copied from the engine's CurrentRoundIndex.
            Assert.Equal(2, row.RoundIndex);
            // The saved info takes the play's own name, "play " plus the id without its "P", in
            // place of the engine's name.
            Assert.Equal("play " + play.Substring(1), row.RunningInfo.Str2Obj<PackageDataNode>().Name);
            Assert.Equal(row.Name, _app.Resolve<ICacheManager>().GetGroupRunningInfo(play, null).Name);
        }

        [Fact]
        public async Task Round_scores_are_inserted_then_merged_over_the_camp_tags()
        {
            var (play, code, log) = await NewPlay();
            // KeyWords starts with the log id before "|". Handling the score moves that log to
            // LogState 5.
            var round = new RoundScoreInfo { RoundIndex = 1, RoundScore = 10, KeyWords = log + "|op", TagScores = new List<TagScoreInfo>
            {
                new TagScoreInfo { TagNo = "T1", SystemScore = 5, CorrectionScore = 3, TotalScore = 20 },
                new TagScoreInfo { TagNo = "X9", SystemScore = 1, TotalScore = 20 }
            } };
            Publish(MessageType.RoundScoreMessage, play, round.Obj2String());
            Assert.NotNull(HubWatcher.WaitFor(code, "getRoundScore"));
            // A second message for the same round updates the same row: RoundScore 12 replaces 10
            // rather than adding to it.
            round.RoundScore = 12;
            // "T1 " with a trailing space still merges into T1.
            round.TagScores = new List<TagScoreInfo> { new TagScoreInfo { TagNo = "T1 ", SystemScore = 4, TotalScore = 20 } };
            Publish(MessageType.RoundScoreMessage, play, round.Obj2String());
            Assert.NotNull(HubWatcher.WaitFor(code, "getRoundScore", c => c.ArgText.Contains("\"totalScore\":12")));

            var score = Assert.Single(await _app.InUow(() => _app.Resolve<IRepository<CampPlayScoreInfo>>().GetAllListAsync(s => s.PlayNo == play)));
            Assert.Equal(12m, score.SystemScore);
            var tags = score.BehaviorTagScoreInfo.Str2Obj<List<TagScoreInfo>>();
            // Only camp tags are kept, in sorted order. X9 is dropped and T2, which no message
            // scored, is added with 0.
            Assert.Equal(new[] { "T1", "T2" }, tags.Select(t => t.TagNo.Trim()));
            // T1 adds up across the two messages: system 5 + 4 gives 9, and correction 3 becomes
            // 7.
            Assert.Equal(9m, tags[0].SystemScore);
            Assert.Equal(7m, tags[0].CorrectionScore);
            Assert.Equal(0m, tags[1].SystemScore);
            Assert.Equal(5, (await _app.InUow(() => _app.Resolve<IRepository<CampPlayLogInfo>>().GetAsync(log))).LogState);
        }

        [Fact]
        public async Task Scene_message_grows_the_path_list_and_pushes_the_new_scene()
        {
            var (play, code, _) = await NewPlay();
            WeOnlineAppMsgClientManager.StartPushScene(play);
            // Each scene message adds its path to the cached list and pushes getNewScene to the
            // group.
            Publish(MessageType.ScenePanoramaMessage, play, new SceneModel { Path = "1-1-1", Name = "first" }.Obj2String());
            Assert.NotNull(HubWatcher.WaitFor(code, "getNewScene", c => (string)c.Arg("path") == "1-1-1"));
            Publish(MessageType.ScenePanoramaMessage, play, new SceneModel { Path = "1-1-2", Name = "second" }.Obj2String());
            Assert.NotNull(HubWatcher.WaitFor(code, "getNewScene", c => (string)c.Arg("path") == "1-1-2"));
            var paths = _app.Resolve<ICacheManager>().GetScenePathList(play, null);
            Assert.Equal(new[] { "1-1-1", "1-1-2" }, paths.PathList);
            Assert.True(paths.hasChange);
        }

        [Fact]
        public async Task Guide_environment_and_common_messages_are_pushed_to_the_play_group()
        {
            var (play, code, _) = await NewPlay();
            Publish(MessageType.GuideMessage, play, "guide text");
            // A guide sent before pushing has started is not delivered within a second. Once
            // StartPushScene runs, the held text reaches the group.
            Assert.Null(HubWatcher.WaitFor(code, "getGuide", null, 1000));
            WeOnlineAppMsgClientManager.StartPushScene(play);
            Assert.Equal("guide text", HubWatcher.WaitFor(code, "getGuide")?.Args[0]);
            Publish(MessageType.EnvironmentMessage, play, "rain");
            Assert.Equal("rain", HubWatcher.WaitFor(code, "getEnvironment")?.Args[0]);
            Publish(MessageType.CommonMessage, play, "notice");
            Assert.Equal("notice", HubWatcher.WaitFor(code, "getCommonMsg")?.Args[0]);
        }

        [Fact]
        public async Task Match_success_goes_to_the_play_group_and_bad_messages_change_nothing()
        {
            var (play, code, _) = await NewPlay();
            using (var engine = new MqttProbe())
            {
                // An unparseable payload and a start for an unknown play must both be ignored.
                engine.Publish("WeOnlineApp/StartPlayMessage/engine", "not a message");
            }
            Publish(MessageType.StartPlayMessage, "unknown-play");
            Publish(MessageType.MatchSuccessMessage, play, "matched");
            Assert.Equal("matched", HubWatcher.WaitFor(code, "getMatchSuccess")?.Args[0]);
            // The play is still in state 1, so neither bad message changed it.
            Assert.Equal(1, (await Play(play)).PlayState);
            Assert.DoesNotContain(HubWatcher.Calls, c => c.Group == "unknown-play" || c.Method == "getReloadPage" && c.ArgText.Contains("unknown-play"));
        }
    }
}
