/*
 * Holds the contest mode's shared state in one lazily created instance: a fixed stage table, a
 * filter table linking each filter to a shader and texture assets, sticker helpers, the saved
 * stage choices and many signals. Construction builds the stage and filter tables first. It then
 * restores the persisted ContestSaveData from the game record store, or on first run draws a
 * random Normal and VIP stage and saves them at once. Random helpers produce catwalk positions,
 * sticker layouts and filter picks, and CreateStickers turns sticker records into UI images.
 * ContestSaveData and ContestStickerSaveInfo are stored as LitJson text, with vectors passing
 * through string properties, while GameInstaFilterData builds and caches one material per filter
 * on demand.
 */
using System.Collections.Generic;
using ZenmeNia;
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using UI = UnityEngine.UI;
using LitJson;
using Game.GLD;

namespace Game
{
    public class ContestData
    {
        /// <summary>
        /// Creates the instance on first access with no locking; because the constructor is public,
        /// a direct new ContestData() builds a separate object that repeats Init, including the
        /// save-data load.
        /// </summary>
        public static ContestData Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new ContestData();
                }

                return m_Instance;
            }
        }

        public ContestData()
        {
            Init();
        }

        /// <summary>
        /// Maps a score to a step value by thresholds: 1000 and up gives 4, 500–999 gives 3,
        /// 100–499 gives 2, and anything lower, negatives included, gives 1; for example 750 fails
        /// the first test and returns 3.
        /// </summary>
        public float GetBasicTimeSpan(float score)
        {
            float dif;
            if (score >= 1000)
            {
                dif = 4;
            }
            else if (score >= 500)
            {
                dif = 3;
            }
            else if (score >= 100)
            {
                dif = 2;
            }
            else
            {
                dif = 1;
            }

            return dif;
        }

        /// <summary>
        /// Order matters here: the stage table must exist before getRandomStageInfo runs for a
        /// first-time save, and the filter table is ready before any save data is touched.
        /// </summary>
        private void Init()
        {
            InitStageInfo();
            InitFilterDatas();

            var record = TallenorRoot.GetInstance<GameRecordStateModel>();
            // Existing saved data wins, so the stage picks stay the same across sessions until
            // something overwrites the key.
            if (record.HasKey(KEY_CONTEST_STAGE_SAVE_INFO))
            {
                string data = record.GetString(KEY_CONTEST_STAGE_SAVE_INFO); 
                contestSaveData = JsonMapper.ToObject<ContestSaveData>(data, false);
            }
            else
            {
                // With exactly one Normal stage and one VIP stage in the table, these random picks
                // always resolve to DiyStudio_2 and DiyStudio_3; the new data is written back at
                // once so later launches take the branch above.
                contestSaveData = new ContestSaveData();
                contestSaveData.normalStageID = getRandomStageInfo(ContestStageType.Normal).stageID;
				
                contestSaveData.vipStageID = getRandomStageInfo(ContestStageType.VIP).stageID;
				
				contestSaveData.OnSave();
            }

            stickerFileNames = new List<string>();

            // Builds the 55 names icon_000 through icon_054; D3 pads the index to three digits, so
            // 7 becomes icon_007.
            for (int i = 0; i < 55; i++)
            {
                var name = string.Format("icon_{0:D3}", i);
                stickerFileNames.Add(name);
            }
        }

        /// <summary>
        /// Fills the table with eight stages: six Free, one Normal and one VIP, each scene path
        /// being "Models/content_" plus the model name with no extension. Dictionary.Add throws if
        /// an ID repeats, so each new stage needs its own ContestStageID.
        /// </summary>
        private void InitStageInfo()
        {
            //diy stage
            stageInfos = new Dictionary<ContestStageID, ContestStageInfo>();

            ContestStageInfo stageInfo = new ContestStageInfo();
            var model = "bg1";
            stageInfo.titleName = GameLocalization.Get("txt_contest_04");
            stageInfo.stageID = ContestStageID.DiyAddtionBg1;
            stageInfo.type = ContestStageType.Free;
            stageInfo.sceneModelPath = "Models/content_" + model;
            stageInfos.Add(stageInfo.stageID, stageInfo);

            stageInfo = new ContestStageInfo();
            model = "bg2";
            stageInfo.titleName = GameLocalization.Get("txt_contest_05");
            stageInfo.stageID = ContestStageID.DiyAddtionBg2;
            stageInfo.type = ContestStageType.Free;
            stageInfo.sceneModelPath = "Models/content_" + model;
            stageInfos.Add(stageInfo.stageID, stageInfo);

            stageInfo = new ContestStageInfo();
            model = "bg3";
            stageInfo.titleName = GameLocalization.Get("txt_contest_06");

            stageInfo.stageID = ContestStageID.DiyAddtionBg3;
            stageInfo.type = ContestStageType.Free;
            stageInfo.sceneModelPath = "Models/content_" + model;
            stageInfos.Add(stageInfo.stageID, stageInfo);


            stageInfo = new ContestStageInfo();
            model = "bg4";
            stageInfo.titleName = GameLocalization.Get("txt_contest_07");
            stageInfo.stageID = ContestStageID.DiyAddtionBg4;
            stageInfo.type = ContestStageType.Free;
            stageInfo.sceneModelPath = "Models/content_" + model;
            stageInfos.Add(stageInfo.stageID, stageInfo);

            stageInfo = new ContestStageInfo();
            model = "bg5";
            stageInfo.titleName = GameLocalization.Get("txt_contest_08");
            stageInfo.stageID = ContestStageID.DiyAddtionBg5;
            stageInfo.type = ContestStageType.Free;
            stageInfo.sceneModelPath = "Models/content_" + model;
            stageInfos.Add(stageInfo.stageID, stageInfo);

            stageInfo = new ContestStageInfo();
            model = "diystudio";
            stageInfo.titleName = GameLocalization.Get("txt_contest_10");
            stageInfo.stageID = ContestStageID.DiyStudio;
            stageInfo.type = ContestStageType.Free;
            stageInfo.sceneModelPath = "Models/content_" + model;
            stageInfos.Add(stageInfo.stageID, stageInfo);

            stageInfo = new ContestStageInfo();
            model = "diystudio_002";
            stageInfo.titleName = GameLocalization.Get("txt_contest_11");
            stageInfo.stageID = ContestStageID.DiyStudio_2;
            stageInfo.type = ContestStageType.Normal;
            stageInfo.sceneModelPath = "Models/content_" + model;
            stageInfos.Add(stageInfo.stageID, stageInfo);

            stageInfo = new ContestStageInfo();
            model = "diystudio_003";
            stageInfo.titleName = GameLocalization.Get("txt_contest_12");
            stageInfo.stageID = ContestStageID.DiyStudio_3;
            stageInfo.type = ContestStageType.VIP;
            stageInfo.sceneModelPath = "Models/content_" + model;
            stageInfos.Add(stageInfo.stageID, stageInfo);
        }

        /// <summary>
        /// Copies all stages into a list and picks one uniformly; the int form of Random.Range
        /// excludes its upper bound, so indices run from 0 to Count-1.
        /// </summary>
        public ContestStageInfo GetRandomStageInfo()
        {
            List<ContestStageInfo> list = new List<ContestStageInfo>();
            foreach (var stageInfo in stageInfos.Values)
            {
                list.Add(stageInfo);
            }
            return list[Random.Range(0, list.Count)];
        }

        /// <summary>
        /// Same pick limited to one stage type; with no stage of that type the list is empty,
        /// Random.Range(0, 0) returns 0, and indexing the empty list throws.
        /// </summary>
        public ContestStageInfo getRandomStageInfo(ContestStageType type)
        {
            List<ContestStageInfo> list = new List<ContestStageInfo>();  
            foreach (var stageInfo in stageInfos.Values)
            {
                if (stageInfo.type == type)
                {
                    list.Add(stageInfo);
                }
            }
            return list[Random.Range(0, list.Count)];
        }

        /// <summary>
        /// Returns null rather than throwing when the ID is not in the table.
        /// </summary>
        public ContestStageInfo getStageInfoByID(ContestStageID id)
        {
            if (stageInfos.ContainsKey(id))
            {
                return stageInfos[id];
            }
            return null;
        }

        /// <summary>
        /// Indices of the last two x slots chosen by getCatwalkRandomPostion, oldest first; kept
        /// across calls so consecutive positions spread out.
        /// </summary>
        List<int> lastIndexs = new List<int>();

        /// <summary>
        /// Picks one of four x slots not used in the previous two calls, jitters it by up to 10
        /// units, and draws y from a band chosen by isPhoto: 93 to 213 for a photo, -60 to 160
        /// otherwise.
        /// </summary>
        public Vector3 getCatwalkRandomPostion(bool isPhoto)
        {
            float[] xArr = { -280, -165, 165, 280 };

            float yMin = isPhoto ? 93 : -60;
            float yMax = isPhoto ? 213 : 160;

            int index;


            // At most two of the four slots are excluded, so the retry loop always has two
            // candidates. Example: after picks 0 then 3, only 1 or 2 can follow; adding, say, 2
            // gives three entries and 0 is dropped, leaving [3, 2].
            do
            {
                index = Random.Range(0, xArr.Length);
            } while (lastIndexs.Contains(index));

            lastIndexs.Add(index);

            if (lastIndexs.Count > 2)
            {
                lastIndexs.RemoveAt(0);
            }

            var x = xArr[index];
            x = Random.Range(x - 10, x + 10);

            var y = Random.Range(yMin, yMax);

            return new Vector3(x, y, 0);
        }

        public Vector3 getRandomStickerPostion()
        {
            float x;

            // x falls in one of two bands either side of centre, 65 to 100 or -100 to -65, with
            // even odds, so a sticker never lands in the middle strip; y covers -100 to 100.
            if (Random.value > 0.5f)
            {
                x = Random.Range(65f, 100f);
            }
            else
            {
                x = Random.Range(-100f, -65f);
            }

            var y = Random.Range(-100f, 100f);

            return new Vector3(x, y, 0);
        }

        public List<ContestStickerSaveInfo> getRandomStickerSaveInfos()
        {
            var list = new List<ContestStickerSaveInfo>();
            // Produces one to three stickers, since Random.Range(1, 4) excludes 4; the int ranges
            // below give a side of 50–99 and a z rotation of -45 to 44 degrees.
            int count = Random.Range(1, 4);
            for (int i = 0; i < count; i++)
            {
                ContestStickerSaveInfo info = new ContestStickerSaveInfo();
                info.fileName = stickerFileNames[Random.Range(0, stickerFileNames.Count)];
                info.postion = getRandomStickerPostion();
				info.size = (Vector2.one * Random.Range(50, 100));
                info.rotation = new Vector3(0, 0, Random.Range(-45, 45));
                list.Add(info);
            }

            return list;
        }

        /// <summary>
        /// Passing null makes a fresh random layout; otherwise the given records are rebuilt, each
        /// as an Image under parent whose sprite is loaded from Resources at "Stickers/" plus its
        /// file name.
        /// </summary>
        public void CreateStickers(Transform parent, List<ContestStickerSaveInfo> infos = null)
        {
            if (infos == null)
            {
                infos = getRandomStickerSaveInfos();
            }
            foreach (var info in infos)
            {
				var comp = TallenorLoad.InstantiateOrCreate<UI.Image>(string.Empty, parent);
                comp.sprite = Resources.Load<Sprite>("Stickers/"+info.fileName);
                comp.transform.localPosition = info.postion;
                comp.transform.localEulerAngles = info.rotation;
                comp.GetComponent<RectTransform>().SetSize(info.size);
            }
        }

        /// <summary>
        /// Returns position and euler angles as a two-element array for indices 0 to 2; any other
        /// index yields two zero vectors.
        /// </summary>
        public Vector3[] getCameraPosRotationByPhoneIndex(int idx)
        {
            Vector3 pos = Vector3.zero;
            Vector3 EulerAngles = Vector3.zero;

            if (idx == 0)
            {
                pos = new Vector3(0.026f, 1.701f, 0.604f);
                EulerAngles = new Vector3(21.678f, -175.534f, -1.289f);
            }
            else if (idx == 1)
            {
                pos = new Vector3(0.223f, 1.721f, 0.538f);
                EulerAngles = new Vector3(25.18f, -170.265f, 0.803f);
            }
            else if (idx == 2)
            {
                pos = new Vector3(0.057f, 1.72f, 0.58f);
                EulerAngles = new Vector3(25.1812f, -174f, -0.789f);
            }

            return new Vector3[2] { pos, EulerAngles };
        }

        /// <summary>
        /// In-memory copy of the VIP photo, set by SaveVIPPhoto or filled lazily by
        /// vipPhotoTexture2D.
        /// </summary>
        Texture2D m_vipTexture;

        /// <summary>
        /// Keeps the texture in memory and also writes it through CCShot under the VIP photo key,
        /// so the getter below can read it back after a restart.
        /// </summary>
        public void SaveVIPPhoto(Texture2D texture)
        {
            m_vipTexture = texture;

            CCShot.SaveTextureToPersistentDataPath(texture, KEY_PHOTO_VIP_PATH);
        }

        /// <summary>
        /// Returns the cached texture, else loads the saved file into a new texture and caches it;
        /// when no file exists it returns null without caching, so later calls check the disk
        /// again. The 256x256 size is only a start, as LoadImage resizes the texture to the decoded
        /// image.
        /// </summary>
        public Texture2D vipPhotoTexture2D
        {
            get
            {
                if (m_vipTexture == null)
                {
                    string path = CCShot.GetTexturePersistentDataPath(KEY_PHOTO_VIP_PATH);

                    if (!System.IO.File.Exists(path))
                    {
                        return null;
                    }

                    var bytes = System.IO.File.ReadAllBytes(path);
                    m_vipTexture = new Texture2D(256, 256);
                    m_vipTexture.LoadImage(bytes);
                }
                return m_vipTexture;
            }
        }

        #region INSTA FILTERS

        /// <summary>
        /// Filter type to filter description, filled by InitFilterDatas; each entry builds its own
        /// material only when first asked.
        /// </summary>
        public Dictionary<GameInstaFilterType, GameInstaFilterData> FilterDataDic;

        /// <summary>
        /// Registers 18 filters, each a shader name plus shader-property-to-texture-path pairs;
        /// several filters share a shader and differ only in textures, and Sepia adds none. Add
        /// throws on a repeated filter type.
        /// </summary>
        private void InitFilterDatas()
        {
            FilterDataDic = new Dictionary<GameInstaFilterType, GameInstaFilterData>();
            GameInstaFilterData data = null;

            #region IF_Amaro
            data = new GameInstaFilterData(GameInstaFilterType.IF_Amaro, "Tallenor/UI/Default/Filter - Map");
            data.AddTextureProperty("_BlowoutTex", "filter/blackboard1024");
            data.AddTextureProperty("_OverlayTex", "filter/overlayMap");
            data.AddTextureProperty("_MainMapTex", "filter/amaroMap");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_Rise
            data = new GameInstaFilterData(GameInstaFilterType.IF_Rise, "Tallenor/UI/Default/Filter - Map");
            data.AddTextureProperty("_BlowoutTex", "filter/blackboard1024");
            data.AddTextureProperty("_OverlayTex", "filter/overlayMap");
            data.AddTextureProperty("_MainMapTex", "filter/riseMap");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_Hudson
            data = new GameInstaFilterData(GameInstaFilterType.IF_Hudson, "Tallenor/UI/Default/Filter - Map");
            data.AddTextureProperty("_BlowoutTex", "filter/hudsonBackground");
            data.AddTextureProperty("_OverlayTex", "filter/overlayMap");
            data.AddTextureProperty("_MainMapTex", "filter/hudsonMap");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_Xproii
            data = new GameInstaFilterData(GameInstaFilterType.IF_Xproii, "Tallenor/UI/Default/Filter - Vignette Map");
            data.AddTextureProperty("_MainMapTex", "filter/xproMap");
            data.AddTextureProperty("_VigMapTex", "filter/vignetteMap");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_Sierra
            data = new GameInstaFilterData(GameInstaFilterType.IF_Sierra, "Tallenor/UI/Default/Filter - Map");
            data.AddTextureProperty("_BlowoutTex", "filter/sierraVignette");
            data.AddTextureProperty("_OverlayTex", "filter/overlayMap");
            data.AddTextureProperty("_MainMapTex", "filter/sierraMap");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_Lomofi
            data = new GameInstaFilterData(GameInstaFilterType.IF_Lomofi, "Tallenor/UI/Default/Filter - Lomo Map");
            data.AddTextureProperty("_MainMapTex", "filter/lomoMap");
            data.AddTextureProperty("_LomoMapTex", "filter/vignetteMap");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_Earlybird
            data = new GameInstaFilterData(GameInstaFilterType.IF_Earlybird, "Tallenor/UI/Default/Filter - EarlyBird Map");
            data.AddTextureProperty("_CurvesTex", "filter/earlyBirdCurves");
            data.AddTextureProperty("_OverlayTex", "filter/earlybirdOverlayMap");
            data.AddTextureProperty("_VigMapTex", "filter/vignetteMap");
            data.AddTextureProperty("_BlowoutTex", "filter/earlybirdBlowout");
            data.AddTextureProperty("_MainMapTex", "filter/earlybirdMap");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_Sutro
            data = new GameInstaFilterData(GameInstaFilterType.IF_Sutro, "Tallenor/UI/Default/Filter - Sutro Map");
            data.AddTextureProperty("_MainMapTex", "filter/vignetteMap");
            data.AddTextureProperty("_MetalTex", "filter/sutroMetal");
            data.AddTextureProperty("_SoftLightTex", "filter/softLight");
            data.AddTextureProperty("_EdgeburnTex", "filter/sutroEdgeBurn");
            data.AddTextureProperty("_CurvesTex", "filter/sutroCurves");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_Toaster
            data = new GameInstaFilterData(GameInstaFilterType.IF_Toaster, "Tallenor/UI/Default/Filter - Toaster Map");
            data.AddTextureProperty("_MetalTex", "filter/toasterMetal");
            data.AddTextureProperty("_SoftLightTex", "filter/toasterSoftLight");
            data.AddTextureProperty("_CurvesTex", "filter/toasterCurves");
            data.AddTextureProperty("_OverlayTex", "filter/toasterOverlayMapWarm");
            data.AddTextureProperty("_ColorshiftTex", "filter/toasterColorShift");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_Brannan
            data = new GameInstaFilterData(GameInstaFilterType.IF_Brannan, "Tallenor/UI/Default/Filter - Brannan Map");
            data.AddTextureProperty("_ProcessTex", "filter/brannanProcess");
            data.AddTextureProperty("_BlowoutTex", "filter/brannanBlowout");
            data.AddTextureProperty("_ContrastTex", "filter/brannanContrast");
            data.AddTextureProperty("_LumaTex", "filter/brannanLuma");
            data.AddTextureProperty("_ScreenTex", "filter/brannanScreen");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_Inkwell
            data = new GameInstaFilterData(GameInstaFilterType.IF_Inkwell, "Tallenor/UI/Default/Filter - Inkwell Map");
            data.AddTextureProperty("_MainMapTex", "filter/inkwellMap");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_Walden
            data = new GameInstaFilterData(GameInstaFilterType.IF_Walden, "Tallenor/UI/Default/Filter - Lomo Map");
            data.AddTextureProperty("_MainMapTex", "filter/waldenMap");
            data.AddTextureProperty("_LomoMapTex", "filter/vignetteMap");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_Hefe
            data = new GameInstaFilterData(GameInstaFilterType.IF_Hefe, "Tallenor/UI/Default/Filter - Hefe Map");
            data.AddTextureProperty("_EdgeburnTex", "filter/edgeBurn");
            data.AddTextureProperty("_MainMapTex", "filter/hefeMap");
            data.AddTextureProperty("_GradientTex", "filter/hefeGradientMap");
            data.AddTextureProperty("_SoftLightTex", "filter/hefeSoftLight");
            data.AddTextureProperty("_MetalTex", "filter/hefeMetal");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_Valencia
            data = new GameInstaFilterData(GameInstaFilterType.IF_Valencia, "Tallenor/UI/Default/Filter - Valencia Map");
            data.AddTextureProperty("_MainMapTex", "filter/valenciaMap");
            data.AddTextureProperty("_GradientTex", "filter/valenciaGradientMap");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_Nashville
            data = new GameInstaFilterData(GameInstaFilterType.IF_Nashville, "Tallenor/UI/Default/Filter - Nashville Map");

            data.AddTextureProperty("_MainMapTex", "filter/nashvilleMap");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_1977
            data = new GameInstaFilterData(GameInstaFilterType.IF_1977, "Tallenor/UI/Default/Filter - Nashville Map");
            data.AddTextureProperty("_MainMapTex", "filter/1977map");
            data.AddTextureProperty("_BlowoutTex", "filter/1977blowout");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_Lordkelvin
            data = new GameInstaFilterData(GameInstaFilterType.IF_Lordkelvin, "Tallenor/UI/Default/Filter - Lordkelvin Map");
            data.AddTextureProperty("_MainMapTex", "filter/kelvinMap");
            FilterDataDic.Add(data.FilterType, data);
            #endregion

            #region IF_Sepia
            data = new GameInstaFilterData(GameInstaFilterType.IF_Sepia, "Tallenor/UI/Default/Filter - Sepia Map");
            FilterDataDic.Add(data.FilterType, data);
            #endregion
        }

        public GameInstaFilterType getRandomFilterType()
        {
            // Draws an int from 0 to Count-1, which is 0–17 with 18 filters, and casts it straight
            // to the enum, so the result follows the enum's numbering rather than the dictionary's
            // keys.
            return (GameInstaFilterType)Random.Range(0, FilterDataDic.Keys.Count);
        }

        #endregion

        ///////////////////////////////////////////////////////////////////////////////////////////////////////////
        // SIGNALS
        ///////////////////////////////////////////////////////////////////////////////////////////////////////////

        public Signal<ContestStageInfo> signalSelectStage = new Signal<ContestStageInfo>();
        /// <summary>
        /// 模特走秀 拍照
        /// arg l: photo number
        /// </summary>
        public Signal<int> signalCatwalkShotPhoto = new Signal<int>();

        /// <summary>
        /// 步骤变化信号
        /// arg l: new step
        /// </summary>
        public Signal<ContestStep> signalChangeStep = new Signal<ContestStep>();

		public Signal<ContestCatwalkEffectType> signalCatwalkEffect = new Signal<ContestCatwalkEffectType>();
        public Signal<int, Vector3> signalAddSticker = new Signal<int, Vector3>();
        public Signal<float> signalCreateFactoryPhotoProgress = new Signal<float>();
        public Signal<int> signalChangeFilter = new Signal<int>();

        public Signal<bool, AsideType> signalAisdeChange = new Signal<bool, AsideType>();

        public Signal signalCreatePhotoCatwalkItem = new Signal();
		public Signal signalTakePhoto = new Signal();

		public Signal<int, ContestPhotoFactoryType, string> signalPhotoFactoryCreatePhoto = new Signal<int, ContestPhotoFactoryType, string>();
        /// <summary>
        /// 摄影师游戏 模型播放失败表情
        /// </summary>
        public Signal signalRolePlayLoser = new Signal();

        public Dictionary<int, Texture2D> playerPhotoDict = new Dictionary<int, Texture2D>();

        public List<ContestStickerOperateItemView> Stickers = new List<ContestStickerOperateItemView>();

        public List<Texture2D> votePhotoTextureList = new List<Texture2D>();

        public readonly int[] RESULT_RANGS = new[] { 600, 800, 1000, 1200 };

		public List<ContestStickerSaveInfo> playerStickerSaveInfos = new List<ContestStickerSaveInfo>();
		/// <summary>
		/// Starts at -1, below any value getRandomFilterType can return.
		/// </summary>
		public int playerFilterType = -1;

        #region private data

        /// <summary>
        /// Built once by InitStageInfo and read by the lookup and random-pick methods.
        /// </summary>
        Dictionary<ContestStageID, ContestStageInfo> stageInfos;

        /// <summary>
        /// Public because ContestSaveData.OnSave writes under the same key that Init reads.
        /// </summary>
        public const string KEY_CONTEST_STAGE_SAVE_INFO = "KEY_CONTEST_STAGE_SAVE_INFO";

        /// <summary>
        /// 比赛阶段 产生的照片的保存相对路径 
        /// </summary>
        private const string KEY_PHOTO_VIP_PATH = "contest_vip_photo_texture";

        #endregion

        public ContestStep currentStep;

        public ContestStageInfo currentSelectStageInfo;

        public List<string> stickerFileNames;

        public ContestSaveData contestSaveData;

		public readonly int PHOTO_SHOOT_W = 700;

        public readonly string SceneLightCameraName = "sence_013";
        public readonly Vector3 CameraNearPos = new Vector3(0, 1.57f, 1.29f);
        public readonly Vector3 CameraFarPos = new Vector3(0, 1.44f, 3.05f);

		public GameObject SceneLightCamera;
        public GameObject StepFilterSticker;
        public bool isShowedRateUS = false;
        public int MiniGameMissCount;
        public bool InFirstGuide = false;
        public bool IsSelectCapture = false;
		public static bool InDirectResult = false;
        private static ContestData m_Instance;

		public string roleUsedPoseName = string.Empty;
		public static bool IsFinish = false;

        public static bool InReady = false;

    }

	public class ContestStageInfo
	{
		public ContestStageType type;
		public ContestStageID stageID;
		/// <summary>
		/// 这里只存储相对地址 不包含.prefab 后缀
		/// </summary>
		public string sceneModelPath;
		public string titleName;
		public string titleImgPath;
		public string previewImgPath;

		/// <summary>
		/// Maps each stage type to its matching GLD contest type; any other type value yields
		/// GLDContestType.None.
		/// </summary>
		public GLDContestType gldType
		{
			get
			{
				if (type == ContestStageType.Free)
				{
					return GLDContestType.Contest_Free;
				}
				else if (type == ContestStageType.Normal)
				{
					return GLDContestType.Contest_Normal;
				}
				else if (type == ContestStageType.VIP)
				{
					return GLDContestType.Contest_VIP;
				}
				else
				{
					return GLDContestType.None;
				}
			}
		}
	}

    /// <summary>
    /// Persisted contest state; Init restores it from JSON and OnSave writes the whole object back.
    /// </summary>
    public class ContestSaveData
    {
		public bool isNeedResult = false;

		public ContestStageID normalStageID;
		public ContestStageID vipStageID;

		public List<ContestStickerSaveInfo> VIPStickerInfos = new List<ContestStickerSaveInfo>();

		/// <summary>
		/// Starts at -1, the same default as playerFilterType.
		/// </summary>
		public int VIPFilterType = -1;

        public ContestSaveData()
        {
			
        }

		/// <summary>
		/// Serialises the public fields, the VIP sticker list included, into one JSON string under
		/// KEY_CONTEST_STAGE_SAVE_INFO, replacing any earlier value.
		/// </summary>
		public void OnSave()
		{
			var record = TallenorRoot.GetInstance<GameRecordStateModel>();

			string data = JsonMapper.ToJson(this, false);
			record.SetData(ContestData.KEY_CONTEST_STAGE_SAVE_INFO, data);
		}
    }

	public class ContestPhotoInfo
	{
		public List<ContestStickerSaveInfo> stickerInfos;
		public Texture2D texture;
	}

	/// <summary>
	/// The three vector fields are marked JsonIgnore for LitJson; the matching Str properties carry
	/// them instead, converting through Unity's JsonUtility so each vector survives a save and
	/// load.
	/// </summary>
	public class ContestStickerSaveInfo
	{
		public string fileName;
		[JsonIgnore]
		public Vector3 postion;
		[JsonIgnore]
		public Vector2 size;
		[JsonIgnore]
		public Vector3 rotation;

		/// <summary>
		/// Setting this while loading rewrites postion; a stored {"x":70.0,"y":-20.0,"z":0.0}
		/// restores that vector.
		/// </summary>
		public string postionStr
		{
			get
			{
				return JsonUtility.ToJson(postion);
			}
			set
			{
				postion = JsonUtility.FromJson<Vector3>(value);
			}
		}

		public string sizeStr
		{
			get
			{
				return JsonUtility.ToJson(size);
			}
			set
			{
				size = JsonUtility.FromJson<Vector2>(value);
			}
		}

		public string rotationStr
		{
			get
			{
				return JsonUtility.ToJson(rotation);
			}
			set
			{
				rotation = JsonUtility.FromJson<Vector3>(value);
			}
		}
	}

	#region INTSA FILTERS CLASS
	/// <summary>
	/// Describes one filter as a shader name plus texture assignments, turned into a material on
	/// first request.
	/// </summary>
	public class GameInstaFilterData
	{
		Material m_Material;
		public GameInstaFilterData(GameInstaFilterType fliterType, string shaderName)
		{
			FilterType = fliterType;
			ShaderName = shaderName;
			TexturePropertyDic = new Dictionary<string, string>();
		}

		//	增加图层资源
		public void AddTextureProperty(string propertyName, string textureAsstPath)
		{
			// The first path given for a property name wins; later adds for the same name are
			// ignored.
			if (TexturePropertyDic.ContainsKey(propertyName))
			{
				return;
			}
			TexturePropertyDic.Add(propertyName, textureAsstPath);
		}

		//	图层类型
		public GameInstaFilterType FilterType { get; private set; }
		//	Shader名称
		public string ShaderName { get; private set; }
		//	资源图层
		public Dictionary<string, string> TexturePropertyDic { get; private set; }

		//	生成正片材质
		public Material GenerateFilterMaterial()
		{
			//	如果是已经生成的
			if (m_Material != null)
			{
				return m_Material;
			}

			//	名称空
			if (string.IsNullOrEmpty(ShaderName))
			{
				return null;
			}

			// 生成材质
			Shader shader = Shader.Find(ShaderName);
			// Returns null without caching when the shader is not found, so a later call tries
			// Shader.Find again.
			if (shader == null)
			{
				return null;
			}
			m_Material = new Material(shader);
			TexturePropertyDic.ForEach((property, texturePath) =>
			{
				Texture texture = Resources.Load<Texture>(texturePath);
				// A texture that fails to load is skipped, leaving that property at the shader's
				// default, and the material is still cached and returned.
				if (texture == null)
				{
					return;
				}
				m_Material.SetTexture(property, texture);
			});
			return m_Material;
		}
	}
	#endregion
}
