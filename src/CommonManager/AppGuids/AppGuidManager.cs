/*
 * Builds record IDs from a prefix, a three-digit data type code and a nine-digit counter, with the
 * counters held in RecordIdManager. RecordIdManager loads one RecordId per AppGuidType from
 * Resources/Guids.iwbx under the application base directory into a concurrent dictionary. It hands
 * out values by advancing each counter by its step and flags the state as changed. A System.Timers
 * timer started by LoadDictionary writes all counters back to the same file when something has
 * changed. LoadDictionary must run before any ID is requested, because GetNextRecordId reads the
 * dictionary that LoadDictionary creates.
 */
using Abp.Configuration;
using Abp.Dependency;
using Abp.UI;
using System;
using System.Configuration;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using System.Xml;
using WeOnlineApp.BaseInfo;
using WeOnlineApp.CommonManager.Sqls;
using IwbZero.ToolCommon.LogHelpers;
using IwbZero.ToolCommon.StringModel;

namespace WeOnlineApp.CommonManager.AppGuids
{
    public class AppGuidManager : IAppGuidManager, ISingletonDependency
    {
        public AppGuidManager(ISettingManager settingManager)
        {
            SettingManager = settingManager;
            SqlManager = NullSqlManager.Instance;
        }

        public ISqlManager SqlManager { get; set; }

        private ISettingManager SettingManager { get; }


        /// <summary>
        /// Both the sync and async paths draw from the DataLib counter whatever DataLibType is
        /// passed. The type only changes the three-digit code in the result.
        /// </summary>
        public string GetNextRecordId(DataLibType type)
        {
            var newId = GetGuidFromFile(AppGuidType.DataLib);

            return FormatterRecordId(newId, type);
        }

        public async Task<string> GetNextRecordIdAsync(DataLibType type)
        {
            var newId = await GetGuidFromFileAsync(AppGuidType.DataLib);

            return FormatterRecordId(newId, type);
        }

        /// <summary>
        /// Example: suppose the prefix is JY, the type's integer value is 5, the counter returns
        /// 42, and the numbers are left-padded with zeros to 3 and 9 characters. The result is then
        /// JY005000000042.
        /// </summary>
        private string FormatterRecordId(int id, DataLibType type)
        {
            // A counter value of zero is treated as a failure and reported to the user instead of
            // being turned into an ID.
            if (id == 0)
            {
                throw new UserFriendlyException("获取RecordId失败");
            }
            // 拼接ID
            return GetIdPrefix() + StringHelper.LeftPad(EnumHelper.ToInt(type), 3, "0") + StringHelper.LeftPad(id, 9, "0");
        }

        private string GetIdPrefix()
        {
            // The prefix comes first from the SystemRecordIdPrefix setting. If that is empty, it
            // comes from the WeOnlineApp.RecordId.Prefix app setting, and if that key is absent,
            // the literal JY is used.
            string result = SettingManager.GetSettingValue("SystemRecordIdPrefix");
            if (StringHelper.IsEmpty(result))
            {
                result = ConfigurationManager.AppSettings["WeOnlineApp.RecordId.Prefix"] ?? "JY";
            }

            return result;
        }

        public int GetGuidFromFile(AppGuidType type)
        {
            return RecordIdManager.GetNextRecordId(type);
        }

        public Task<int> GetGuidFromFileAsync(AppGuidType type)
        {
            // Runs the counter step synchronously and returns an already completed task.
            return Task.FromResult(RecordIdManager.GetNextRecordId(type));
        }
    }

    /// <summary>
    /// 记录ID信息
    /// </summary>
    public class RecordId
    {
        /// <summary>
        /// 记录ID类型
        /// </summary>
        public AppGuidType IdType { get; set; }

        /// <summary>
        /// 记录步长
        /// </summary>
        public int Step { get; set; }

        /// <summary>
        /// 最后一次存储的ID
        /// </summary>
        public int LastId { get; set; }

        /// <summary>
        /// 最后一次存储日期
        /// </summary>
        public DateTime LastDate { get; set; }

        /// <summary>
        /// 获取下一个ID
        /// </summary>
        /// <returns></returns>
        public int GetNextId()
        {
            // Locking the RecordId makes the read and the advance of LastId one step, so
            // concurrent callers on the same type never get the same value.
            lock (this)
            {
                // The value handed out is the one stored before the advance. With LastId 100 and
                // Step 1, this returns 100 and leaves LastId at 101.
                int result = LastId;
                LastId += Step;
                LastDate = DateTime.Now;
                return result;
            }
        }
    }

    /// <summary>
    /// 记录ID管理器
    /// </summary>
    public static class RecordIdManager
    {
        /// <summary>
        /// 记录ID的写入间隔（单位：分钟），默认1分钟
        /// </summary>
        private static readonly decimal Interval;

        /// <summary>
        /// ID配置文件路径
        /// </summary>
        private static string FileName => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources/", "Guids.iwbx");

        /// <summary>
        /// 记录ID及记录ID游标
        /// </summary>
        private static System.Collections.Concurrent.ConcurrentDictionary<AppGuidType, RecordId> RecordIddDictionary { get; set; }

        /// <summary>
        /// 获取最后一笔ID
        /// </summary>
        /// <param name="type">记录ID分类</param>
        /// <returns></returns>
        public static int GetNextRecordId(AppGuidType type)
        {
            // A type with no entry in the loaded file gets a user-facing error. No counter is
            // created on demand.
            if (RecordIddDictionary.TryGetValue(type, out var recordId))
            {
                var result = recordId.GetNextId();
                // Issued values live only in memory until the timer's next Save writes them to the
                // file.
                HasChanged = true;
                return result;
            }

            throw new UserFriendlyException("获取下一记录ID失败！");
        }

        /// <summary>
        /// 加载Guids文件并解析
        /// </summary>
        public static void LoadDictionary()
        {
            // 如ID配置文件路径不存在则退出
            if (!File.Exists(FileName))
            {
                // A missing file is a hard failure, and no dictionary or timer is set up.
                throw new Exception("未查询到Guid文件，请检查配置！");
            }

            // The dictionary is replaced before parsing. A parse error part way through therefore
            // leaves only the entries added before it.
            RecordIddDictionary = new System.Collections.Concurrent.ConcurrentDictionary<AppGuidType, RecordId>();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(FileName);
                // The document's last node is taken as the container of the Guid entries, and each
                // of its children becomes one RecordId.
                XmlNode xmlSetting = xmlDoc.LastChild;
                if (xmlSetting != null && xmlSetting.HasChildNodes)
                {
                    foreach (XmlNode xn in xmlSetting.ChildNodes)
                    {
                        RecordId recordId = new RecordId()
                        {
                            IdType = EnumHelper.GetEnumByName<AppGuidType>(xn.Attributes?["type"] != null ? xn.Attributes["type"].Value : ""),
                            Step = (xn.Attributes?["step"] != null ? xn.Attributes["step"].Value : "").ValI(),
                            LastId = (xn.Attributes?["last-id"] != null ? xn.Attributes["last-id"].Value : "").ValI(),
                            LastDate = (xn.Attributes?["last-date"] != null ? xn.Attributes["last-date"].Value : "").StrToDt()
                        };
                        // When two entries share a type, the first one read is kept and later ones
                        // are ignored.
                        if (!RecordIddDictionary.ContainsKey(recordId.IdType))
                        {

                            RecordIddDictionary.TryAdd(recordId.IdType, recordId);
                        }
                    }
                }
                // The timer is started only after a successful parse.
                ExecuteTimer();
            }
            catch (Exception ex)
            {
                // Any parse or conversion error is logged, then rethrown with the original message
                // appended.
                LogHelper.LogError(typeof(RecordIdManager), ex);
                throw new Exception("Guid文件解析失败，请检查配置！（" + ex.Message + "）");

            }
        }

        /// <summary>
        /// 启动计时器。
        /// </summary>
        private static void ExecuteTimer()
        {
            // The previous timer is stopped and closed, so reloading the dictionary never leaves
            // two timers writing the same file.
            if (Timer != null)
            {
                Timer.Stop();
                Timer.Close();
                Timer = null;
            }

            // Interval is in minutes and the timer takes milliseconds. For example, 1 gives 60000
            // ms and 0.5 gives 30000 ms.
            Timer = new Timer(Convert.ToDouble(Interval * 60 * 1000));
            // Hook up the Elapsed event for the timer. 
            Timer.Elapsed += Save;
            Timer.Enabled = true;
            // AutoReset keeps the timer firing every interval rather than once.
            Timer.AutoReset = true;
            Timer.Start();
        }

        /// <summary>
        /// 执行Timer超时事件，将记录ID写入XML
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void Save(Object source, ElapsedEventArgs e)
        {
            // A tick with no change since the last write, or one that comes before any load, does
            // nothing.
            if (!HasChanged)
            {
                return;
            }
            if (RecordIddDictionary == null)
            {
                return;
            }
            // The flag is cleared before building the XML, so IDs issued while the file is being
            // written set it again and are saved on a later tick.
            HasChanged = false;
            string xmlStr = "";
            foreach (var item in RecordIddDictionary)
            {
                var value = item.Value;
                // The attribute names and the Guids root match what LoadDictionary reads, so the
                // saved file can be loaded back.
                xmlStr += $"<Guid type=\"{value.IdType}\" step=\"{value.Step}\" last-id=\"{value.LastId}\" last-date=\"{value.LastDate}\"></Guid>";
            }
            xmlStr = "<Guids>" + xmlStr + "</Guids>";
            try
            {
                new XmlDocument() { InnerXml = xmlStr }.Save(FileName);

            }
            catch (Exception ex)
            {
                LogHelper.LogError(typeof(RecordIdManager), ex);
                // After a failed write the flag is raised again, so the next tick retries.
                HasChanged = true;
            }
        }

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static RecordIdManager()
        {
            // When the TimerInterval app setting is absent, the interval defaults to one minute.
            string val = ConfigurationManager.AppSettings["WeOnlineApp.RecordId.TimerInterval"];
            Interval = val == null ? 1 : val.ValD();
            // Starting with the flag set makes the first timer tick write the file even if no ID
            // has been issued.
            HasChanged = true;
        }

        /// <summary>
        /// 是否更改
        /// </summary>
        private static bool HasChanged;

        /// <summary>
        /// 计时器
        /// </summary>
        private static Timer Timer;
    }
}
