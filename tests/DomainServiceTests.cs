/*
 * Checks the domain services against the fixture's database and the program folder: attachment
 * uploads, coded-state lookups, the SignalR hub and the email check. Uploaded files are written
 * under AppContext.BaseDirectory. The hub is built by hand with contexts that go through the
 * global connection manager, so what it sends can be seen through HubWatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.UI;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using WeOnlineApp.BaseInfo;
using WeOnlineApp.CommonManager.AttachFiles;
using WeOnlineApp.CommonManager.States;
using WeOnlineApp.Hubs;
using WeOnlineApp.Validation;
using Xunit;

namespace WeOnlineApp.Tests
{
    [Collection("App")]
    public class DomainServiceTests
    {
        private readonly AppFixture _app;

        public DomainServiceTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Upload content travels as Base64 of the text's UTF-8 bytes.
        /// </summary>
        private static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        [Fact]
        public async Task Upload_writes_the_file_and_inserts_then_updates_its_row()
        {
            var manager = _app.Resolve<IAttachFileManager>();
            var key = Guid.NewGuid().ToString("N");
            // The first upload sets AttachNo explicitly. The second reuses the same source key but
            // gives no AttachNo.
            await manager.FileUpload(new AttachFileCreateDto("Camp", "Image", key, Base64("first"), "photo", "png") { AttachNo = key.Substring(0, 8), FileTitle = "t1" });
            await manager.FileUpload(new AttachFileCreateDto("Camp", "Image", key, Base64("second"), "photo", "txt") { FileTitle = "t2" });

            // The shared source key makes the second upload update the first one's row rather than
            // add another. The single row keeps the first AttachNo and takes the second upload's
            // title and extension.
            var row = Assert.Single(await _app.Resolve<IRepository<SysAttachFile>>().GetAllListAsync(a => a.SourceKey == key));
            Assert.Equal(key.Substring(0, 8), row.AttachNo);
            Assert.Equal("t2", row.FileTitle);
            Assert.Equal("txt", row.FileExt);
            // The path is built from the two category arguments and the file name, followed by a
            // suffix after "photo-".
            Assert.StartsWith("/Upload/Camp/Image/photo-", row.FilePath);
            // FilePath starts with "/" and is relative to the program folder, so appending it to
            // the base directory gives the written file.
            Assert.Equal("second", File.ReadAllText(AppContext.BaseDirectory + row.FilePath));
        }

        [Fact]
        public async Task Upload_refuses_a_type_outside_the_allowed_list_and_a_path_outside_the_program()
        {
            var manager = _app.Resolve<IAttachFileManager>();
            // "exe" is not among the allowed jpg, png and txt, so the upload throws.
            var type = await Assert.ThrowsAsync<UserFriendlyException>(() =>
                manager.FileUpload(new AttachFileCreateDto("Camp", "Image", "k", Base64("x"), "tool", "exe")));
            Assert.Equal("文件tool.exe的类型不允许上传，允许的类型：jpg,png,txt", type.Message);
            // A FilePath that climbs out of the program folder through ../ segments is refused.
            await Assert.ThrowsAsync<UserFriendlyException>(() => manager.FileUpload(new AttachFileCreateDto("Camp", "Image", "k", Base64("x"), "doc", "pdf", "pdf") { FilePath = "../../../outside" }));
            // Neither refused upload left a row for source key "k".
            Assert.Empty(await _app.Resolve<IRepository<SysAttachFile>>().GetAllListAsync(a => a.SourceKey == "k"));

            var tool = "tool" + Guid.NewGuid().ToString("N");
            // The plain overload takes the Base64 content, a folder relative to the program, a
            // name and an extension. A refused type leaves no file behind.
            await Assert.ThrowsAsync<UserFriendlyException>(() => manager.FileUpload(Base64("x"), "Upload/Plain", tool, "exe"));
            Assert.False(File.Exists(Path.Combine(AppContext.BaseDirectory, "Upload", "Plain", tool + ".exe")));
            await manager.FileUpload(Base64("plain"), "Upload/Plain", "note", "txt");
            // Only the content is matched, because the stored file name is not known here.
            Assert.Contains(Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Upload", "Plain")), f => File.ReadAllText(f) == "plain");
        }

        [Fact]
        public async Task Coded_states_give_lists_filters_reversals_and_cached_display_values()
        {
            // A random table name keeps these state rows apart from any others.
            var table = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var repository = _app.Resolve<IRepository<SysState>>();
            foreach (var (code, text) in new[] { ("1", "New"), ("2", "Run"), ("9", "End") })
            {
                await repository.InsertAsync(new SysState { TableName = table, ColumnName = "State", CodeValue = code, DisplayValue = text });
            }
            var states = _app.Resolve<IStatesManager>();
            // A query with no code value, used by the overloads that take a query plus code lists.
            var query = new QueryStateDisplayValue(table, "State", null);
            // An empty code array filters nothing, so all three states come back in insertion
            // order.
            Assert.Equal(new[] { "New", "Run", "End" }, states.GetSelectList(table, "State", new string[0]).Select(i => i.Text));
            Assert.Equal(new[] { "2", "9" }, states.GetSelectList(query, "2", "9").Select(i => i.Value));
            // The third argument limits the list to code 2. Each item is rendered as an option
            // element followed by CRLF.
            Assert.Equal("<option value=\"2\" >Run</option>\r\n", states.GetSelectListStr(table, "State", "2"));
            Assert.Equal(new[] { "End" }, states.GetSelectList(table, "State", a => a.CodeValue == "9").Select(i => i.Text));
            Assert.Equal("<option value=\"1\" >New</option>\r\n", states.GetSelectListStr(query, a => a.CodeValue == "1"));
            // Reversal keeps the codes not listed: excluding 2 and 9 leaves only 1.
            Assert.Equal(new[] { "1" }, states.GetSelectListsReversal(query, "2", "9").Select(i => i.Value));
            Assert.Equal("<option value=\"9\" >End</option>\r\n", states.GetSelectListStrsReversal(table, "State", "1", "2"));
            Assert.Equal(new[] { "New", "End" }, states.GetStateListReversal(table, "State", "2").Select(s => s.DisplayValue));
            Assert.Equal(new[] { "Run" }, states.GetStateList(table, "State", a => a.CodeValue == "2").Select(s => s.DisplayValue));

            // A code with no row gives null.
            Assert.Null(await states.GetDisplayValueAsync(table, "State", "7"));
            Assert.Equal("Run", await states.GetDisplayValueAsync(new QueryStateDisplayValue(table, "State", "2")));
            Assert.Equal("End", _app.Resolve<StatesManager>().GetDisplayValue(table, "State", "9"));
            var row = await repository.FirstOrDefaultAsync(s => s.TableName == table && s.CodeValue == "2");
            row.DisplayValue = "Changed";
            await repository.UpdateAsync(row);
            // The row now says "Changed", yet the lookup still returns "Run": display values are
            // served from the cache filled by the earlier reads.
            Assert.Equal("Run", states.GetDisplayValue(table, "State", "2"));
            Assert.Equal("Run", _app.Resolve<StatesManager>().GetDisplayValue(new QueryStateDisplayValue(table, "State", "2")));
        }

        /// <summary>The caller's clients, through the hub context, as SignalR gives a hub during a call.</summary>
        private class CallerClients : IHubCallerConnectionContext<object>
        {
            /// <summary>
            /// Each addressing member forwards to the global IwbHub context. The caller-specific
            /// members return null because these hand-built hubs have no caller connection.
            /// </summary>
            private readonly IHubConnectionContext<dynamic> _clients = GlobalHost.ConnectionManager.GetHubContext<IwbHub>().Clients;
            public object All => _clients.All;
            public object AllExcept(params string[] excludeConnectionIds) => _clients.AllExcept(excludeConnectionIds);
            public object Client(string connectionId) => _clients.Client(connectionId);
            public object Clients(IList<string> connectionIds) => _clients.Clients(connectionIds);
            public object Group(string groupName, params string[] excludeConnectionIds) => _clients.Group(groupName, excludeConnectionIds);
            public object Groups(IList<string> groupNames, params string[] excludeConnectionIds) => _clients.Groups(groupNames, excludeConnectionIds);
            public object User(string userId) => _clients.User(userId);
            public object Users(IList<string> userIds) => _clients.Users(userIds);
            public object Caller => null;
            public object CallerState => null;
            public object Others => null;
            public object OthersInGroup(string groupName) => null;
            public object OthersInGroups(IList<string> groupNames) => null;
        }

        private class RecordingGroups : IGroupManager
        {
            /// <summary>
            /// Records each join as "connection:group" before passing it to the real group manager.
            /// </summary>
            private readonly IGroupManager _groups = GlobalHost.ConnectionManager.GetHubContext<IwbHub>().Groups;
            public List<string> Added { get; } = new List<string>();
            public Task Add(string connectionId, string groupName) { Added.Add(connectionId + ":" + groupName); return _groups.Add(connectionId, groupName); }
            public Task Remove(string connectionId, string groupName) => _groups.Remove(connectionId, groupName);
        }

        /// <summary>
        /// Builds a hub as SignalR would for a call, with the given connection id and no request.
        /// </summary>
        private static IwbHub Hub(string connectionId, RecordingGroups groups = null) =>
            new IwbHub { Context = new HubCallerContext(null, connectionId), Clients = new CallerClients(), Groups = groups ?? new RecordingGroups() };

        [Fact]
        public void Hub_registers_groups_and_clients_and_sends_the_current_scene()
        {
            var groups = new RecordingGroups();
            Hub("conn-1", groups).RegisterGroup("G-hub");
            Assert.Equal(new[] { "conn-1:G-hub" }, groups.Added);

            Hub("conn-1").RegisterClient("user-1");
            Hub("conn-2").RegisterClient("user-1");
            // Registering user-1 again from conn-2 replaces its connection, so the lookup returns
            // the latest one.
            Assert.Equal("conn-2", Hub("conn-3").GetConnectionId("user-1"));
            Assert.Null(Hub("conn-3").GetConnectionId("user-unknown"));
            // Moving the last-seen time two hours back lets Clean drop the entry.
            IwbHub.UserList.Single(u => u.UserNo == "user-1").LastDateTime = DateTime.Now.AddHours(-2);
            Hub("conn-3").Clean();
            Assert.Null(Hub("conn-3").GetConnectionId("user-1"));
            // All 2000 concurrent registrations must be kept, so UserList has to tolerate parallel
            // adds.
            Parallel.For(0, 2000, i => Hub("conn-p" + i).RegisterClient("user-p" + i));
            Assert.Equal(2000, IwbHub.UserList.Count(u => u.UserNo.StartsWith("user-p")));

            Hub("conn-3").SendCurrentScenePath("G-hub", "1-2", "scene two");
            var call = HubWatcher.WaitFor("G-hub", "GetCurrentScenePath");
            // The scene reaches the group as one JSON string carrying SceneNo and SceneName.
            Assert.Equal("{\"SceneNo\":\"1-2\",\"SceneName\":\"scene two\"}", call.Args[0]);
        }

        [Fact]
        public void Email_check_takes_plain_addresses_only()
        {
            // Only the address with a dot in its domain passes; empty and null are rejected
            // without an exception.
            Assert.True(ValidationHelper.IsEmail("trainer@company.example"));
            Assert.False(ValidationHelper.IsEmail("trainer@company"));
            Assert.False(ValidationHelper.IsEmail(""));
            Assert.False(ValidationHelper.IsEmail(null));
        }
    }
}
