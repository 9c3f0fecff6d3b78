using System.Collections.Generic;
using TabTale;
using UnityEngine;
using ZenmeNia;
using Game.DIY;

namespace Game
{
    /// <summary>
    /// The look of a role. Saved with the role state and with each recorded DIY video, so the
    /// field names are persisted keys.
    /// </summary>
    public class GameRoleDB
    {
        public string name;
        public int skincolor;
        public int headsize;
        public int hairColorIndex;
        public int eyeball;
        public int eyebrow;
        public int facesize;
        public int eyesize;
        public int nosesie;
        public int mouthsize;

        public GameRoleDB Clone()
        {
            return (GameRoleDB)MemberwiseClone();
        }
    }

    public class GameRoleStateData : IStateData
    {
        public int CurGameRoleIndex;
        public GameRoleID curGameRoleId;
        public bool IsNameSet;
        public string country;
        public GameRoleDB selectRoleDB;

        public string GetStateName()
        {
            return "gameRoleState";
        }
    }

    /// <summary>
    /// The player's chosen preset role and the look of the player's avatar (selectRoleDB, which
    /// GameGlobalData hands out as curRoleInfos).
    /// </summary>
    public class GameRoleStateModel : StateModel<GameRoleStateData>
    {
        /// <summary>
        /// Default look of each preset role, indexed by GameRoleID: Tallenor, Ava, Lily, Rose.
        /// </summary>
        private static readonly GameRoleDB[] s_BasicDB =
        {
            new GameRoleDB { name = "Tallenor", skincolor = 0, headsize = 0, hairColorIndex = 0, eyeball = 1, eyebrow = 1 },
            new GameRoleDB { name = "Ava", skincolor = 1, headsize = 1, hairColorIndex = 3, eyeball = 2, eyebrow = 2 },
            new GameRoleDB { name = "Lily", skincolor = 2, headsize = 2, hairColorIndex = 8, eyeball = 3, eyebrow = 3 },
            new GameRoleDB { name = "Rose", skincolor = 3, headsize = 3, hairColorIndex = 10, eyeball = 4, eyebrow = 4 },
        };

        protected override bool ValidateInit()
        {
            if (_data.selectRoleDB == null)
            {
                _data.selectRoleDB = s_BasicDB[(int)GameRoleID.Tallenor].Clone();
            }
            return base.ValidateInit();
        }

        public int CurGameRoleIndex
        {
            get { return _data.CurGameRoleIndex; }
            set
            {
                _data.CurGameRoleIndex = value;
                Save();
            }
        }

        public GameRoleID curGameRoleId
        {
            get { return _data.curGameRoleId; }
            set
            {
                _data.curGameRoleId = value;
                Save();
            }
        }

        public bool IsNameSet
        {
            get { return _data.IsNameSet; }
            set
            {
                _data.IsNameSet = value;
                Save();
            }
        }

        /// <summary>
        /// The country the player chose in the country popup; the profile shows it.
        /// </summary>
        public string Country
        {
            get { return _data.country; }
            set
            {
                _data.country = value;
                Save();
            }
        }

        public IList<GameRoleDB> roleBaiscDB
        {
            get { return s_BasicDB; }
        }

        public GameRoleDB selectRoleDB
        {
            get { return _data.selectRoleDB; }
        }

        public void SaveRoleState()
        {
            Save();
        }
    }

    /// <summary>
    /// App-wide game data: the current scenes, the roles, scene locks and file paths.
    /// </summary>
    public class GameGlobalData
    {
        private const string MainRoleConfigID = "tallenor";

        [Inject]
        public TallenorStoreControl storeControl { get; set; }

        private GameRoleStateModel m_RoleStateModel;

        private readonly List<Pair<GameRoleID, string>> m_MainRoleNames = new List<Pair<GameRoleID, string>>
        {
            new Pair<GameRoleID, string>(GameRoleID.Tallenor, "tallenor_main"),
        };

        private readonly Dictionary<GameRoleID, IEnumerable<string>> m_SelectRoleDressDic = new Dictionary<GameRoleID, IEnumerable<string>>
        {
            { GameRoleID.Tallenor, new[] { "girl_hair_001", "dress_001_001", "shoes_001" } },
            { GameRoleID.Ava, new[] { "girl_hair_002", "dress_002_001", "shoes_002" } },
            { GameRoleID.Lily, new[] { "girl_hair_003", "top_002", "bottom_002", "shoes_003" } },
            { GameRoleID.Rose, new[] { "girl_hair_004", "dress_003_001", "shoes_001", "necklace_001" } },
        };

        public TallenorSceneID CurSceneID
        {
            get { return TallenorMainController.CurSceneID; }
        }

        public TallenorSceneID FrontSceneID
        {
            get { return TallenorMainController.FrontSceneID; }
        }

        public TallenorSceneID BackToSceneID { get; set; }

        public bool isShowedMapVIPAside { get; set; }

        public AsideControl asideControl { get; set; }

        public List<Pair<GameRoleID, string>> MainRoleNames
        {
            get { return m_MainRoleNames; }
        }

        public List<GameRoleID> LoadedRole { get; private set; }

        public Dictionary<GameRoleID, IEnumerable<string>> SelectRoleDressDic
        {
            get { return m_SelectRoleDressDic; }
        }

        public GameGlobalData()
        {
            LoadedRole = new List<GameRoleID>();
        }

        private GameRoleStateModel RoleStateModel
        {
            get
            {
                if (m_RoleStateModel == null)
                {
                    m_RoleStateModel = TallenorRoot.GetInstance<GameRoleStateModel>();
                }
                return m_RoleStateModel;
            }
        }

        /// <summary>
        /// Holds IsNameSet: whether the player has chosen a name of her own.
        /// </summary>
        public GameRoleStateModel roleMode
        {
            get { return RoleStateModel; }
        }

        /// <summary>
        /// The look of the player's avatar; changes persist through SaveRoleInfos.
        /// </summary>
        public GameRoleDB curRoleInfos
        {
            get { return RoleStateModel.selectRoleDB; }
        }

        /// <summary>
        /// The current look of a role. The player has one avatar, so every id gives curRoleInfos.
        /// </summary>
        public GameRoleDB roleInfos(GameRoleID id)
        {
            return curRoleInfos;
        }

        public GameRoleDB roleBasicInfos(GameRoleID id)
        {
            return RoleStateModel.roleBaiscDB[(int)id];
        }

        public void SaveRoleInfos()
        {
            RoleStateModel.SaveRoleState();
        }

        /// <summary>
        /// Every preset role is built from the one role config; they differ by dress and look.
        /// </summary>
        public string GetRoleConfigID(GameRoleID id)
        {
            return MainRoleConfigID;
        }

        public static string GetFlurrySceneName(TallenorSceneID id)
        {
            return id.ToString();
        }

        /// <summary>
        /// True on screens taller than 2:1, which have a notch or rounded corners to keep clear of.
        /// </summary>
        public static bool IsSafeArea()
        {
            float longSide = Mathf.Max(Screen.width, Screen.height);
            float shortSide = Mathf.Min(Screen.width, Screen.height);
            return shortSide > 0 && longSide / shortSide > 2f;
        }

        /// <summary>
        /// The store product that unlocks a scene: the hair salon and the DIY studio are sold;
        /// every other scene is free.
        /// </summary>
        public TallenorStoreID GetSceneStoreID(TallenorSceneID id)
        {
            switch (id)
            {
                case TallenorSceneID.Hairsalon:
                    return TallenorStoreID.HairSalon;
                case TallenorSceneID.DIY:
                    return TallenorStoreID.DressDIY;
                default:
                    return TallenorStoreID.None;
            }
        }

        public bool IsPurchased(TallenorStoreID id)
        {
            return storeControl != null && storeControl.IsPurchased(id);
        }

        public bool IsFlurrySceneLocked(TallenorSceneID id)
        {
            TallenorStoreID storeId = GetSceneStoreID(id);
            return storeId != TallenorStoreID.None && !IsPurchased(storeId);
        }

        /// <summary>
        /// In the DIY studio only the Dress scene is sold; Top and the rest are free.
        /// </summary>
        public bool IsSceneLock(TallenorSceneID id, DIYSceneType diySceneType)
        {
            if (id == TallenorSceneID.DIY && diySceneType != DIYSceneType.Dress)
            {
                return false;
            }
            return IsFlurrySceneLocked(id);
        }

        public string GetTexturePersistentDataPath(string name)
        {
            return CCShot.GetTexturePersistentDataPath(name);
        }
    }
}
