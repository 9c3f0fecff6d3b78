/*
 * Defines the persisted GLD state and the model that wraps it. GLDStateData holds a record
 * version, the set of units that have run their one-time init, last active time, timers, mini-game
 * finish counts, statistics and leaderboard state. GLDStateModel captures the stored version
 * during validation, then stamps the current VERSION and saves. It exposes whether the loaded data
 * was new or older. The other members pass straight through to the data, and only SaveState writes
 * changes.
 */
using System.Collections.Generic;
using ZenmeNia;
using TabTale;

namespace Game.GLD
{
    /// <summary>
    /// GLD State
    /// </summary>
    public class GLDStateData : IStateData
    {
        public int RecordVersion;
        
        public Dictionary<string, bool> UnitInitDic = new Dictionary<string, bool>();
    
        public System.DateTime LastActiveTime = new System.DateTime();

        public Dictionary<string, TallenorTimerData> TimerDic = new Dictionary<string, TallenorTimerData>();

        public Dictionary<string, int> miniGameFinishCountDic = new Dictionary<string, int>();
        
        public GLDStatisticsStateData StatisticsStateData = new GLDStatisticsStateData();

        public GLDLeaderboardStateData LeaderboardStateData = new GLDLeaderboardStateData();
        
        public string GetStateName ()
        {
            // Returned as this state's name, and reused by ToLogString.
            return "gameGLDState";
        }

        public string ToLogString ()
        {
            return string.Format ("{0}", GetStateName ());
        }

        public IStateData Clone() 
        {
            // Round-trips through JSON, so the clone shares no dictionaries or nested objects with
            // the source.
            var json = LitJson.JsonMapper.ToJson(this);
            var cloneData = LitJson.JsonMapper.ToObject<GLDStateData>(json);
            
            return cloneData;
        }
    };
    
    public class GLDStateModel : StateModel<GLDStateData>
    {
        private const int VERSION = 1;
        
        private int _recordedVersion;
        
        protected override bool ValidateInit()
        {
            // The stored version is read before base validation finishes and kept in
            // _recordedVersion, because LoadVersion overwrites it in the data.
            LoadVersion();
            
            return base.ValidateInit();
        }
        
        public bool IsNewInstalled
        {
            // Example: a stored 0 gives IsNewInstalled true and ShouldUpdated false. A stored 1
            // with VERSION 1 gives both false. If VERSION became 2, a stored 1 would give
            // ShouldUpdated true.
            get { return _recordedVersion <= 0; }
        }

        public bool ShouldUpdated
        {
            get { return !IsNewInstalled && _recordedVersion < VERSION; }
        }

        private void LoadVersion()
        {
            _recordedVersion = _data.RecordVersion;

            // From here on the saved version always equals VERSION, so both flags describe only
            // the data loaded at startup.
            _data.RecordVersion = VERSION;
            
            Save();
        }

        public void SaveState()
        {
            Save();
        }

        public bool IsUnitInited(string typeName)
        {
            // Only the key's presence counts; the stored bool is never read.
            return _data.UnitInitDic.ContainsKey(typeName);
        }

        public void SetUnitInited(string typeName)
        {
            // A name already present is ignored, so Add never meets a duplicate key.
            if (IsUnitInited(typeName))
            {
                return;
            }
            
            _data.UnitInitDic.Add(typeName, true);
        }

        public System.DateTime LastActiveTime
        {
            get { return _data.LastActiveTime; }
            set { _data.LastActiveTime = value; }
        }
        
        public Dictionary<string, TallenorTimerData> TimerDic
        {
            get { return _data.TimerDic; }
        }

        public Dictionary<string, int> MiniGameFinishCountDic
        {
            get { return _data.miniGameFinishCountDic; }
        }

        public GLDStatisticsStateData StatisticsStateData
        {
            get { return _data.StatisticsStateData; }
            set { _data.StatisticsStateData = value; }
        }

        public GLDLeaderboardStateData LeaderboardStateData
        {
            get { return _data.LeaderboardStateData; }
            set { _data.LeaderboardStateData = value; }
        }
    }
}
