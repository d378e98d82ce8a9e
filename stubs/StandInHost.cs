// Stand-in for the host program and the controller it talks to, which are not here and are not rebuilt.
// A caller makes a StandInController (its tags, limits and committed data logs) and hands its Handle to the
// sessions; ViewChangeManagerInterop answers them as ../shared/host-protocol.md sets out, computing every
// answer from what it was sent. Type and property names are the ones the library's proxies carry.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Logix5000DataLogInterop
{
    /// <summary>A controller of the stand-in host: its tags, its limits and the data logs committed to it.</summary>
    public sealed class StandInController
    {
        private static readonly Dictionary<IntPtr, StandInController> Controllers = new Dictionary<IntPtr, StandInController>();
        private static int lastHandle;
        private bool isOnline;

        public StandInController(string name, int storageCapacity, int rateLimit)
        {
            this.Name = name;
            this.StorageCapacity = storageCapacity;
            this.RateLimit = rateLimit;
            this.PackageUuid = Guid.NewGuid().ToString("D");
            this.DatabaseUuid = Guid.NewGuid().ToString("D");
            this.Tags = new Dictionary<string, HostTag>(StringComparer.OrdinalIgnoreCase);
            this.Logs = new List<HostLog>();
            this.Interops = new List<ViewChangeManagerInterop>();
            lock (Controllers)
            {
                this.Handle = new IntPtr(++lastHandle);
                Controllers.Add(this.Handle, this);
            }
        }

        public IntPtr Handle { get; private set; }

        public string Name { get; private set; }

        /// <summary>Whether the controller is online; a change reaches every open session.</summary>
        public bool IsOnline
        {
            get
            {
                return this.isOnline;
            }

            set
            {
                if (value != this.isOnline)
                {
                    this.isOnline = value;
                    this.Interops.ToList().ForEach(i => i.Republish());
                }
            }
        }

        /// <summary>Bytes of storage the controller has for all data logs.</summary>
        public int StorageCapacity { get; set; }

        /// <summary>Bytes a second the controller can collect for all data logs.</summary>
        public int RateLimit { get; set; }

        public string PackageUuid { get; private set; }

        public string DatabaseUuid { get; private set; }

        internal Dictionary<string, HostTag> Tags { get; private set; }

        internal List<HostLog> Logs { get; private set; }

        /// <summary>The sessions open on this controller, each told when another one changes it.</summary>
        internal List<ViewChangeManagerInterop> Interops { get; private set; }

        /// <summary>Adds a tag: "Name" is controller scoped, "\Program.Name" program scoped.</summary>
        public void AddTag(string name, string dataType, int size, string description)
        {
            string qualified = "::" + this.Name + (name.StartsWith("\\", StringComparison.Ordinal) ? name : "." + name);
            this.Tags[qualified] = new HostTag { DataType = dataType, Size = size, Description = description };
        }

        internal static StandInController FromHandle(IntPtr handle)
        {
            lock (Controllers)
            {
                StandInController controller;
                if (!Controllers.TryGetValue(handle, out controller))
                {
                    throw new ArgumentException("No stand-in controller has this handle.", "handle");
                }

                return controller;
            }
        }

        internal HostLog FindLog(string name)
        {
            return this.Logs.FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    internal sealed class HostTag
    {
        public string DataType;
        public int Size;
        public string Description;
    }

    /// <summary>One data log: the values of its DataLog, DataLogTrigger and DataLogStorage objects and its tags.</summary>
    internal sealed class HostLog
    {
        public Dictionary<string, object> Log = new Dictionary<string, object>
        {
            { "Name", string.Empty }, { "Description", string.Empty }, { "DataCollectionType", 0 },
            { "CollDataOnlyInRunMode", false }, { "EnableOnDownload", false }, { "SampleEvent", 0 },
            { "SamplePeriod", 1 }, { "SamplePeriodUnit", 4 }
        };

        public Dictionary<string, object> Trigger = new Dictionary<string, object>
        {
            { "StartTriggerCondition", 3 }, { "StartTriggerExpression", string.Empty },
            { "StopTriggerCondition", 3 }, { "StopTriggerExpression", string.Empty },
            { "PreSamplesUnitQuantity", 0 }, { "PreSamplesUnit", 1 },
            { "PostSamplesUnitQuantity", 0 }, { "PostSamplesUnit", 1 }
        };

        public Dictionary<string, object> Storage = new Dictionary<string, object>
        {
            { "CaptureCount", 1 }, { "CaptureQueueManagementType", 0 }, { "CaptureSize", 100 },
            { "CaptureSizeUnit", 1 }, { "CaptureType", 0 }
        };

        public List<string> TagNames = new List<string>();
        public bool Enabled;
        public int UsedStorage;
        public int LatestUsedStorage;

        public string Name
        {
            get { return (string)this.Log["Name"]; }
        }

        public HostLog Clone()
        {
            var copy = (HostLog)this.MemberwiseClone();
            copy.Log = new Dictionary<string, object>(this.Log);
            copy.Trigger = new Dictionary<string, object>(this.Trigger);
            copy.Storage = new Dictionary<string, object>(this.Storage);
            copy.TagNames = new List<string>(this.TagNames);
            return copy;
        }

        public int SampleSetSize(StandInController controller)
        {
            HostTag tag;
            return this.TagNames.Sum(n => controller.Tags.TryGetValue(n, out tag) ? tag.Size : 0);
        }

        /// <summary>Samples in a quantity of the given unit: sampling periods as they are, times through the sample period.</summary>
        public int Samples(int quantity, int unit)
        {
            if (unit == 1)
            {
                return quantity;
            }

            long period = PeriodMicroseconds((int)this.Log["SamplePeriod"], (int)this.Log["SamplePeriodUnit"]);
            return period <= 0 ? 0 : (int)Math.Min(int.MaxValue, PeriodMicroseconds(quantity, unit) / period);
        }

        public int CaptureSizeInSamples()
        {
            return this.Samples((int)this.Storage["CaptureSize"], (int)this.Storage["CaptureSizeUnit"]);
        }

        public int ReservedStorage(StandInController controller)
        {
            long reserved = (long)this.SampleSetSize(controller) * this.CaptureSizeInSamples() * Math.Max(1, (int)this.Storage["CaptureCount"]);
            return (int)Math.Min(int.MaxValue, reserved);
        }

        /// <summary>Bytes a second: one sample set each sample period (none for programmatic sampling).</summary>
        public int CollectionRate(StandInController controller)
        {
            long period = PeriodMicroseconds((int)this.Log["SamplePeriod"], (int)this.Log["SamplePeriodUnit"]);
            if ((int)this.Log["SampleEvent"] != 0 || period <= 0)
            {
                return 0;
            }

            return (int)Math.Min(int.MaxValue, this.SampleSetSize(controller) * 1000000L / period);
        }

        private static long PeriodMicroseconds(int quantity, int unit)
        {
            long[] factors = { 0, 0, 1, 1000, 1000000, 60000000, 3600000000, 86400000000 };
            return unit > 1 && unit < factors.Length ? quantity * factors[unit] : 0;
        }
    }

    /// <summary>
    /// The host's side of one session (configuration or status) on a stand-in controller. Change sets are
    /// raised from inside the call that caused them; the library's ViewChangeManager queues them.
    /// </summary>
    public sealed class ViewChangeManagerInterop : ICommittableChangePublisher
    {
        private const int MaxNameLength = 40;
        private const int NotOnline = unchecked((int)0x80042C00);
        private const int NotCommitted = unchecked((int)0x80042C02);
        private const int MustBeDisabled = unchecked((int)0x80042C08);
        private const int NameInvalid = unchecked((int)0x80043609);
        private const int PeriodInvalid = unchecked((int)0x8004360C);
        private const int TagUnknown = unchecked((int)0x80043610);
        private const int StorageExceeded = unchecked((int)0x80043620);
        private const int RateExceeded = unchecked((int)0x80043622);

        private static readonly string[] LogDirtyable =
        {
            "CollDataOnlyInRunMode", "DataCollectionType", "Description", "EnableOnDownload", "Name",
            "SampleEvent", "SamplePeriod", "SamplePeriodUnit", "Tags"
        };

        private static readonly string[] LogValidatable = { "Description", "Name", "SamplePeriod", "SamplePeriodUnit", "SampleSetSize", "Tags" };

        private static readonly string[] TriggerValidatable =
        {
            "PostSamplesDuration", "PostSamplesUnit", "PostSamplesUnitQuantity", "PreSamplesDuration", "PreSamplesUnit",
            "PreSamplesUnitQuantity", "StartTriggerCondition", "StartTriggerExpression", "StopTriggerCondition", "StopTriggerExpression"
        };

        private static readonly string[] StorageValidatable = { "CaptureCount", "CaptureSize", "CaptureSizeUnit", "ReservedStorage", "CollectionRate" };

        private readonly StandInController controller;
        private readonly bool isConfigSession;
        private readonly List<TagRow> tagRows = new List<TagRow>();
        private readonly Dictionary<string, uint> statusUids = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase);
        private uint lastUid;
        private HostLog working;
        private HostLog saved;
        private string committedName;
        private uint logUid, triggerUid, storageUid, projectUid, localeUid, summaryUid;
        private List<ChangeObj> pending;

        public ViewChangeManagerInterop(IntPtr controller, bool isConfigSession)
        {
            this.controller = StandInController.FromHandle(controller);
            this.isConfigSession = isConfigSession;
            this.controller.Interops.Add(this);
        }

        public event EventHandler<ModelChangedEventArgs> ModelChanged;

        public void Send(ChangeObj co)
        {
            switch (co.ChangeType)
            {
                case ChangeType.ctNew:
                case ChangeType.ctAdd0:
                    if (this.isConfigSession)
                    {
                        this.Open(co.ChangeType == ChangeType.ctNew, Text(co));
                    }
                    else
                    {
                        this.summaryUid = this.summaryUid == 0 ? ++this.lastUid : this.summaryUid;
                        this.Publish(this.AddStatus);
                    }

                    break;
                case ChangeType.Create:
                    this.Publish(() =>
                    {
                        this.AddTagRow(Text(co), null);
                        this.AddConfig();
                    });
                    break;
                case ChangeType.Delete:
                    this.Publish(() => this.RemoveTagRow(co.UID));
                    break;
                case ChangeType.Update:
                    this.Publish(() => this.Store(co));
                    break;
            }
        }

        public int ImmediateCommit(ChangeObj co, out string errorText)
        {
            errorText = string.Empty;
            string logName = this.isConfigSession
                ? this.committedName
                : this.statusUids.Where(p => p.Value == co.UID).Select(p => p.Key).FirstOrDefault();
            HostLog log = logName == null ? null : this.controller.FindLog(logName);
            bool value = co.Value != null && co.Value.Length > 0 && co.Value[0] != 0;
            if (!this.controller.IsOnline)
            {
                return Refuse(NotOnline, "The controller is offline.;Go online with the controller first.", out errorText);
            }

            if (log == null)
            {
                return Refuse(NotCommitted, "The data log is not in the controller.;Commit the data log first.", out errorText);
            }

            switch (co.PropName)
            {
                case "EnabledState":
                case "IsEnabled":
                    log.Enabled = value;
                    log.UsedStorage = value ? Math.Max(log.UsedStorage, log.SampleSetSize(this.controller)) : log.UsedStorage;
                    log.LatestUsedStorage = value ? Math.Max(log.LatestUsedStorage, 1) : log.LatestUsedStorage;
                    break;
                case "Clear":
                    if (log.Enabled)
                    {
                        return Refuse(MustBeDisabled, "The data log is collecting data.;Disable the data log first.", out errorText);
                    }

                    log.UsedStorage = log.LatestUsedStorage = 0;
                    break;
                case "Reset":
                    var defaults = new HostLog();
                    defaults.Log["Name"] = log.Name;
                    defaults.Log["Description"] = log.Log["Description"];
                    defaults.TagNames = log.TagNames;
                    this.controller.Logs[this.controller.Logs.IndexOf(log)] = defaults;
                    this.working = defaults.Clone();
                    this.saved = defaults.Clone();
                    break;
            }

            this.Republish();
            this.RepublishOthers();
            return 0;
        }

        public int Save(out string errorText)
        {
            errorText = string.Empty;
            var error = this.LogErrors().Concat(this.StorageErrors())
                .Concat(this.tagRows.Select(this.TagError)).FirstOrDefault(e => e != null && e.Level == 2);
            if (error != null)
            {
                return Refuse(error.Code, error.Text, out errorText);
            }

            HostLog old = this.committedName == null ? null : this.controller.FindLog(this.committedName);
            HostLog commit = this.working.Clone();
            if (old != null)
            {
                commit.Enabled = old.Enabled;
                commit.UsedStorage = old.UsedStorage;
                commit.LatestUsedStorage = old.LatestUsedStorage;
                this.controller.Logs.Remove(old);
            }

            this.controller.Logs.Add(commit);
            this.committedName = commit.Name;
            this.saved = this.working.Clone();
            this.tagRows.ForEach(r => r.SavedName = r.Name);
            this.Publish(this.AddConfig);
            this.RepublishOthers();
            return 0;
        }

        public void Dispose()
        {
            this.ModelChanged = null;
            this.controller.Interops.Remove(this);
        }

        /// <summary>Sends this session's full set again, once it is started.</summary>
        internal void Republish()
        {
            if (this.isConfigSession ? this.working != null : this.summaryUid != 0)
            {
                this.Publish(this.isConfigSession ? (Action)this.AddConfig : this.AddStatus);
            }
        }

        private static int Refuse(int code, string text, out string errorText)
        {
            errorText = text;
            return code;
        }

        private static string Text(ChangeObj co)
        {
            return co.Value == null ? string.Empty : System.Text.Encoding.Unicode.GetString(co.Value);
        }

        private static object Decode(object current, byte[] bytes)
        {
            if (current is string)
            {
                return System.Text.Encoding.Unicode.GetString(bytes);
            }

            if (current is bool)
            {
                return bytes[0] != 0;
            }

            return BitConverter.ToInt32(bytes, 0);
        }

        private static ChangeObj Entry(ChangeType type, uint uid, string objectType, string propName, object value)
        {
            if (value is bool)
            {
                return new ChangeObj(type, uid, objectType, propName, (bool)value);
            }

            if (value is int)
            {
                return new ChangeObj(type, uid, objectType, propName, (int)value);
            }

            return new ChangeObj(type, uid, objectType, propName, (string)value);
        }

        private void Open(bool createNew, string name)
        {
            HostLog committed = createNew ? null : this.controller.FindLog(name);
            this.working = committed == null ? new HostLog() : committed.Clone();
            if (committed == null)
            {
                this.working.Log["Name"] = name;
            }

            this.committedName = committed == null ? null : committed.Name;
            this.saved = this.working.Clone();
            if (this.logUid == 0)
            {
                this.logUid = ++this.lastUid;
                this.triggerUid = ++this.lastUid;
                this.storageUid = ++this.lastUid;
                this.projectUid = ++this.lastUid;
                this.localeUid = ++this.lastUid;
            }

            this.Publish(() =>
            {
                // A session started again keeps its objects; only its tag rows are made anew.
                this.tagRows.ForEach(r => this.pending.Add(new ChangeObj(ChangeType.Delete, r.Uid, "DataLogTag", string.Empty, string.Empty)));
                this.tagRows.Clear();
                this.pending.Add(Entry(ChangeType.Create, this.logUid, "DataLog", "Name", this.working.Name));
                foreach (string tagName in this.working.TagNames)
                {
                    this.AddTagRow(tagName, tagName);
                }

                this.pending.Add(Entry(ChangeType.Create, this.localeUid, "DescriptionLocale", "Language", "en-US"));
                this.pending.Add(Entry(ChangeType.Update, this.localeUid, "DescriptionLocale", "IsDefault", true));

                this.AddConfig();
            });
        }

        /// <summary>Collects the entries that an action adds, links them and raises them as one change set.</summary>
        private void Publish(Action addEntries)
        {
            this.pending = new List<ChangeObj>();
            addEntries();
            for (int i = 0; i + 1 < this.pending.Count; i++)
            {
                this.pending[i].Nested = this.pending[i + 1];
            }

            EventHandler<ModelChangedEventArgs> handler = this.ModelChanged;
            if (this.pending.Count > 0 && handler != null)
            {
                handler(this, new ModelChangedEventArgs(this.pending[0]));
            }
        }

        /// <summary>Has every other open session of the controller send its full set again.</summary>
        private void RepublishOthers()
        {
            this.controller.Interops.Where(i => i != this).ToList().ForEach(i => i.Republish());
        }

        private void AddValues(uint uid, string type, IEnumerable<KeyValuePair<string, object>> values)
        {
            foreach (var value in values)
            {
                this.pending.Add(Entry(ChangeType.Update, uid, type, value.Key, value.Value));
            }
        }

        private void AddValidation(uint uid, string type, IEnumerable<string> names, IEnumerable<Validation> errors)
        {
            foreach (string name in names)
            {
                Validation error = errors.FirstOrDefault(e => e.Property == name) ?? new Validation(name, 0, 0, string.Empty);
                this.pending.Add(Entry(ChangeType.Update, uid, type + "Validator", "Is" + name + "Valid", error.Level));
                this.pending.Add(Entry(ChangeType.Update, uid, type + "Validator", name + "ValidationText", error.Text));
                this.pending.Add(Entry(ChangeType.Update, uid, type + "Validator", name + "ErrorCode", error.Code));
            }
        }

        /// <summary>Every value, dirty flag and validation of the configuration session's objects.</summary>
        private void AddConfig()
        {
            HostLog log = this.working;
            HostLog live = this.committedName == null ? null : this.controller.FindLog(this.committedName);
            bool committed = live != null;
            live = live ?? log;
            bool online = this.controller.IsOnline;
            this.AddValues(this.logUid, "DataLog", log.Log.Concat(new Dictionary<string, object>
            {
                { "SampleSetSize", log.SampleSetSize(this.controller) },
                { "State", live.Enabled ? 2 : 0 }, { "EnabledState", live.Enabled }, { "CanModify", true },
                { "CanEnable", committed && online }, { "CanClear", committed && online }, { "CanReset", committed && online }
            }));
            foreach (string name in LogDirtyable)
            {
                bool dirty = name == "Tags"
                    ? !log.TagNames.SequenceEqual(this.saved.TagNames, StringComparer.OrdinalIgnoreCase)
                    : !object.Equals(log.Log[name], this.saved.Log[name]);
                this.pending.Add(Entry(ChangeType.Update, this.logUid, "DataLogDirtyState", "Is" + name + "Dirty", dirty));
            }

            this.AddValidation(this.logUid, "DataLog", LogValidatable, this.LogErrors());
            foreach (TagRow row in this.tagRows)
            {
                this.AddTagValues(row);
            }

            this.AddValues(this.localeUid, "DescriptionLocale", new Dictionary<string, object> { { "Text", log.Log["Description"] } });
            int preSamples = log.Samples((int)log.Trigger["PreSamplesUnitQuantity"], (int)log.Trigger["PreSamplesUnit"]);
            int postSamples = log.Samples((int)log.Trigger["PostSamplesUnitQuantity"], (int)log.Trigger["PostSamplesUnit"]);
            this.AddValues(this.triggerUid, "DataLogTrigger", log.Trigger.Concat(new Dictionary<string, object>
            {
                { "PreSamplesTotalSamples", preSamples }, { "PreSamplesDuration", preSamples * (int)log.Log["SamplePeriod"] },
                { "PostSamplesTotalSamples", postSamples }, { "PostSamplesDuration", postSamples * (int)log.Log["SamplePeriod"] },
                { "PreSamplesCoarseUnit", log.Log["SamplePeriodUnit"] }, { "PostSamplesCoarseUnit", log.Log["SamplePeriodUnit"] }
            }));
            this.AddDirty(this.triggerUid, "DataLogTrigger", log.Trigger, this.saved.Trigger);
            this.AddValidation(this.triggerUid, "DataLogTrigger", TriggerValidatable, Enumerable.Empty<Validation>());
            this.AddValues(this.storageUid, "DataLogStorage", log.Storage.Concat(new Dictionary<string, object>
            {
                { "CaptureSizeInSamples", log.CaptureSizeInSamples() }, { "ReservedStorage", log.ReservedStorage(this.controller) },
                { "CollectionRate", log.CollectionRate(this.controller) }, { "TotalStorage", this.controller.StorageCapacity },
                { "ControllerLimitRate", this.controller.RateLimit }, { "TotalUsedStorage", live.UsedStorage },
                { "LatestUsedStorage", live.LatestUsedStorage }
            }));
            this.AddDirty(this.storageUid, "DataLogStorage", log.Storage, this.saved.Storage);
            this.AddValidation(this.storageUid, "DataLogStorage", StorageValidatable, this.StorageErrors());
            this.AddValues(this.projectUid, "Project", new Dictionary<string, object>
            {
                { "ControllerName", this.controller.Name }, { "CurrentLanguage", "en-US" }, { "IsLanguageSwitchingEnabled", true },
                { "PackageUUID", this.controller.PackageUuid }, { "DatabaseUUID", this.controller.DatabaseUuid }, { "IsOnline", online }
            });
        }

        private void AddDirty(uint uid, string type, Dictionary<string, object> values, Dictionary<string, object> savedValues)
        {
            foreach (var value in values)
            {
                this.pending.Add(Entry(ChangeType.Update, uid, type + "DirtyState", "Is" + value.Key + "Dirty", !object.Equals(value.Value, savedValues[value.Key])));
            }
        }

        /// <summary>The summary and one status for each committed log.</summary>
        private void AddStatus()
        {
            int capacity = this.controller.StorageCapacity, limit = this.controller.RateLimit;
            int reserved = this.controller.Logs.Sum(l => l.ReservedStorage(this.controller));
            int rate = this.controller.Logs.Sum(l => l.CollectionRate(this.controller));
            this.AddValues(this.summaryUid, "DataLogSummary", new Dictionary<string, object>
            {
                { "ConfiguredDataLogs", this.controller.Logs.Count }, { "EnabledDataLogs", this.controller.Logs.Count(l => l.Enabled) },
                { "CollectionRate", rate }, { "ControllerLimitRate", limit }, { "AvailableRate", limit - rate },
                { "ReservedStorage", reserved }, { "TotalStorage", capacity }, { "AvailableStorage", capacity - reserved },
                { "UsedStorage", this.controller.Logs.Sum(l => l.UsedStorage) }, { "IsOnline", this.controller.IsOnline }
            });
            this.AddValidation(this.summaryUid, "DataLogSummary", new[] { "AvailableRate", "AvailableStorage", "CollectionRate", "ReservedStorage", "UsedStorage" }, new[]
            {
                reserved > capacity ? new Validation("AvailableStorage", 2, StorageExceeded, "The data logs reserve more storage than the controller has.;Reduce the capture size or count.") : null,
                rate > limit ? new Validation("AvailableRate", 2, RateExceeded, "The data logs collect faster than the controller can.;Lengthen a sample period or remove tags.") : null
            }.Where(e => e != null));
            foreach (string gone in this.statusUids.Keys.Where(n => this.controller.FindLog(n) == null).ToList())
            {
                this.pending.Add(new ChangeObj(ChangeType.Delete, this.statusUids[gone], "DataLogStatus", string.Empty, string.Empty));
                this.statusUids.Remove(gone);
            }

            foreach (HostLog log in this.controller.Logs)
            {
                uint uid;
                if (!this.statusUids.TryGetValue(log.Name, out uid))
                {
                    uid = this.statusUids[log.Name] = ++this.lastUid;
                    this.pending.Add(Entry(ChangeType.Create, uid, "DataLogStatus", "Name", log.Name));
                }

                this.AddValues(uid, "DataLogStatus", new Dictionary<string, object>
                {
                    { "Name", log.Name }, { "IsEnabled", log.Enabled }, { "State", log.Enabled ? 2 : 0 },
                    { "CanEnable", this.controller.IsOnline }, { "CollectionRate", log.CollectionRate(this.controller) },
                    { "ControllerLimitRate", limit }, { "ReservedStorage", log.ReservedStorage(this.controller) }, { "UsedStorage", log.UsedStorage }
                });
            }
        }

        /// <summary>Adds a tag row and its creation entry; AddConfig, later in the same set, sends its values.</summary>
        private void AddTagRow(string name, string savedName)
        {
            var row = new TagRow { Uid = ++this.lastUid, Name = name, SavedName = savedName };
            this.tagRows.Add(row);
            if (savedName == null)
            {
                this.working.TagNames.Add(name);
            }

            this.pending.Add(Entry(ChangeType.COMPLETE, row.Uid, "DataLogTag", "Name", name));
        }

        private void AddTagValues(TagRow row)
        {
            HostTag tag;
            this.controller.Tags.TryGetValue(row.Name, out tag);
            this.AddValues(row.Uid, "DataLogTag", new Dictionary<string, object>
            {
                { "Name", row.Name }, { "DataType", tag == null ? string.Empty : tag.DataType },
                { "Size", tag == null ? 0 : tag.Size }, { "Description", tag == null ? string.Empty : tag.Description }
            });
            this.pending.Add(Entry(ChangeType.Update, row.Uid, "DataLogTagDirtyState", "IsNameDirty", row.Name != row.SavedName));
            this.AddValidation(row.Uid, "DataLogTag", new[] { "Name" }, new[] { this.TagError(row) }.Where(e => e != null));
        }

        private void RemoveTagRow(uint uid)
        {
            TagRow row = this.tagRows.FirstOrDefault(r => r.Uid == uid);
            if (row != null)
            {
                this.tagRows.Remove(row);
                this.working.TagNames.RemoveAt(this.working.TagNames.FindIndex(n => string.Equals(n, row.Name, StringComparison.OrdinalIgnoreCase)));
                this.pending.Add(new ChangeObj(ChangeType.Delete, uid, "DataLogTag", string.Empty, string.Empty));
                this.AddConfig();
            }
        }

        /// <summary>Stores a value a user changed, then answers with everything that follows from it.</summary>
        private void Store(ChangeObj co)
        {
            TagRow row = this.tagRows.FirstOrDefault(r => r.Uid == co.UID);
            if (row != null)
            {
                int index = this.working.TagNames.FindIndex(n => string.Equals(n, row.Name, StringComparison.OrdinalIgnoreCase));
                row.Name = this.working.TagNames[index] = Text(co);
            }
            else
            {
                Dictionary<string, object> values = co.UID == this.logUid ? this.working.Log
                    : co.UID == this.triggerUid ? this.working.Trigger
                    : co.UID == this.storageUid ? this.working.Storage : null;
                if (values == null || !values.ContainsKey(co.PropName))
                {
                    return;
                }

                values[co.PropName] = Decode(values[co.PropName], co.Value);
            }

            this.AddConfig();
        }

        private IEnumerable<Validation> LogErrors()
        {
            string name = this.working.Name;
            if (name.Length == 0 || name.Length > MaxNameLength)
            {
                yield return new Validation("Name", 2, NameInvalid, "The data log name must have 1 to 40 characters.;Enter another name.");
            }
            else if (this.controller.Logs.Any(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase)
                                                   && !string.Equals(l.Name, this.committedName, StringComparison.OrdinalIgnoreCase)))
            {
                yield return new Validation("Name", 2, NameInvalid, "A data log with this name already exists.;Enter another name.");
            }

            if ((int)this.working.Log["SamplePeriod"] <= 0)
            {
                yield return new Validation("SamplePeriod", 2, PeriodInvalid, "The sample period must be greater than 0.;Enter a longer sample period.");
            }
        }

        /// <summary>The controller's limits, less what the other committed logs take.</summary>
        private IEnumerable<Validation> StorageErrors()
        {
            var others = this.controller.Logs.Where(l => !string.Equals(l.Name, this.committedName, StringComparison.OrdinalIgnoreCase)).ToList();
            if (this.working.ReservedStorage(this.controller) > this.controller.StorageCapacity - others.Sum(l => l.ReservedStorage(this.controller)))
            {
                yield return new Validation("ReservedStorage", 2, StorageExceeded, "The data log reserves more storage than the controller has left.;Reduce the capture size or count.");
            }

            if (this.working.CollectionRate(this.controller) > this.controller.RateLimit - others.Sum(l => l.CollectionRate(this.controller)))
            {
                yield return new Validation("CollectionRate", 2, RateExceeded, "The data log collects faster than the controller can.;Lengthen the sample period or remove tags.");
            }
        }

        private Validation TagError(TagRow row)
        {
            return this.controller.Tags.ContainsKey(row.Name) ? null
                : new Validation("Name", 2, TagUnknown, "The controller has no tag " + row.Name + ".;Enter the name of a tag of the controller.");
        }

        private sealed class TagRow
        {
            public uint Uid;
            public string Name;
            public string SavedName;
        }

        private sealed class Validation
        {
            public Validation(string property, int level, int code, string text)
            {
                this.Property = property;
                this.Level = level;
                this.Code = code;
                this.Text = text;
            }

            public string Property { get; private set; }

            public int Level { get; private set; }

            public int Code { get; private set; }

            public string Text { get; private set; }
        }
    }
}
