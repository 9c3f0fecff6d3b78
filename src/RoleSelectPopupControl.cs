/*
 * Shows a popup where the player picks one of four preview characters and then restyles the
 * player's current role to match. Start hides the popup by scaling it to zero and creates a render
 * texture shared by the preview camera and a RawImage. It then starts a coroutine that spawns the
 * four previews over several frames, and only afterwards shows the popup and highlights the stored
 * choice. The first accepted button click records the chosen role in the role state model and
 * global data. A second coroutine then dresses and reshapes roleControl.CurRole, signals an avatar
 * image update, resets face makeup textures and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using Game;
    
    /// <summary>
    /// Picks one of four preview characters and copies that character's look onto the player's
    /// avatar. Index order 0 to 3 is Tallenor, Ava, Lily, Rose, in the characters list, the select
    /// sprite arrays and CurGameRoleIndex alike.
    /// </summary>
    public class RoleSelectPopupControl : TallenorGenericPopupBase
    {
        /// <summary>
        /// Fetched from TallenorRoot in Start rather than injected, so it is only usable from Start
        /// onward; ShowCurSelect and every click handler depend on it.
        /// </summary>
        private GameRoleStateModel roleStateModel;
        [SerializeField]
        GameObject[] selectSprites;
        [SerializeField]
        GameObject[] nameSelectSprites;
        [SerializeField]
        GameObject m_loadingCircle;
        [SerializeField]
        Camera m_RoleCamera;
        [SerializeField]
        RawImage m_RoleRawImage;
        /// <summary>
        /// Kept so OnDestroy can release the texture that InitCameraTexture created.
        /// </summary>
        RenderTexture m_RoleRenderTexture;

        /// <summary>
        /// Previews are added in creation order, so a list index equals the role index used by
        /// selectIndex.
        /// </summary>
        List<TallenorRoleEntity> characters;
        [SerializeField]
        Transform m_RoleParent;

        /// <summary>
        /// Stays -1 until one of the four button cases sets it, and it must be set before it
        /// indexes the arrays and list.
        /// </summary>
        int selectIndex = -1;
        /// <summary>
        /// Guards CleanMakeup so the makeup reset runs at most once per popup instance.
        /// </summary>
        bool JustOne = true;

        [Inject]
        public TallenorRoleControl roleControl { get; set; }

        [Inject]
        public GameGlobalData gameGlobalData { get; set; }

        [Inject]
        public ShapingRoleData shapingRoleData { get; set; }

        [Inject]
        public GameUpdateAvatarImageSignal m_GameUpdateAvatarImageSignal { get; set; }

        /// <summary>
        /// Role index highlighted when the popup opened; clicks on that role's button are ignored,
        /// and its highlight is cleared on a new pick.
        /// </summary>
        int m_curSelect;
        /// <summary>
        /// Set on the first accepted pick and never cleared, so each popup instance accepts only
        /// one pick.
        /// </summary>
        bool isSelect;
        string NewName;

        protected override void Start()
        {
            Init();
            
            //先改变缩放为0，等待生成好角色的时候打开
            this.m_ScaleParent.transform.localScale = Vector3.zero;

            // Must run before initCharacter finishes, because ShowCurSelect reads CurGameRoleIndex
            // from this model.
            roleStateModel = TallenorRoot.GetInstance<GameRoleStateModel>();
            Debug.LogError("当前人物名字是：" + roleStateModel.curGameRoleId);
            
            // The camera needs its target texture before the previews are spawned, so they render
            // into the RawImage.
            InitCameraTexture();

            StartCoroutine(initCharacter());
        }

        /// <summary>
        /// A RenderTexture created in code is a separate asset and is not freed along with this
        /// object, so it is destroyed explicitly here.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_RoleRenderTexture != null)
            {
                GameObject.Destroy(m_RoleRenderTexture);
            }
        }
        /// <summary>
        /// 初始化摄像机贴图
        /// </summary>
        void InitCameraTexture()
        {
           
            // 1800 by 900 is a 2:1 target with a 24-bit depth buffer and ARGB32 colour.
            RenderTexture tRenderTexture = new RenderTexture(1800, 900,24,RenderTextureFormat.ARGB32);
            m_RoleRawImage.texture = tRenderTexture;
            m_RoleCamera.targetTexture = tRenderTexture;

            m_RoleRenderTexture = tRenderTexture;
        }
        /// <summary>
        /// Builds the four previews with the same steps: create, position, dress, wait a frame,
        /// apply the role's basic look, then set up animation and shadow. Their x positions step
        /// from 1.483 down to -1.28, about 0.92 apart.
        /// </summary>
        IEnumerator initCharacter()
        {
            // The loading circle stays visible for the whole multi-frame build and is hidden just
            // before the popup is shown.
            m_loadingCircle.SetActive(true);

            characters = new List<TallenorRoleEntity>();

            string roleName = gameGlobalData.GetRoleConfigID(GameRoleID.Tallenor);
            Debug.LogError(roleName);
            TallenorRoleEntity tempcharacter = roleControl.CreateTempRole("tallenor", roleName, m_RoleParent);
            tempcharacter.transform.localPosition = new Vector3(1.483f, -0.65f, 0);

            shapingRoleData.DistributeDress(tempcharacter, GameRoleID.Tallenor);

            yield return new WaitForEndOfFrame();

            // This overload applies skin, head size, hair and eye makeup without writing anything
            // back to curRoleInfos, so the previews leave the saved player data untouched.
            shapingRoleData.SetRoleData(tempcharacter, gameGlobalData.roleBasicInfos(GameRoleID.Tallenor));

            tempcharacter.Animation.SetAnimatorController("dress_player_animator");
            tempcharacter.Animation.Play("standby_roleselect");
            tempcharacter.Animation.SetCrossEnable(false);
            // Each shadow is frozen at local height 0, widened to 9 on x and z, and tinted black
            // at 31% alpha.
            tempcharacter.Shadow.EnableFollowFreezeY(0.0f);
            tempcharacter.Shadow.transform.localScale = new Vector3(9.0f, 1.0f, 9.0f);
            tempcharacter.Shadow.GetComponent<MeshRenderer>().material.color = new Color(0.0f, 0.0f, 0.0f, 0.31f);
            
            characters.Add(tempcharacter);

            yield return new WaitForEndOfFrame();

            roleName = gameGlobalData.GetRoleConfigID(GameRoleID.Ava);
            tempcharacter = roleControl.CreateTempRole("tallenor", roleName, m_RoleParent);
            tempcharacter.transform.localPosition = new Vector3(0.56f, -0.65f, 0);

            shapingRoleData.DistributeDress(tempcharacter, GameRoleID.Ava);

            yield return new WaitForEndOfFrame();

            shapingRoleData.SetRoleData(tempcharacter, gameGlobalData.roleBasicInfos(GameRoleID.Ava));

            tempcharacter.Animation.SetAnimatorController("dress_player_animator");
            tempcharacter.Animation.SetCrossEnable(false);
            tempcharacter.Animation.Play("standby_roleselect");

            tempcharacter.Shadow.EnableFollowFreezeY(0.0f);
            tempcharacter.Shadow.transform.localScale = new Vector3(9.0f, 1.0f, 9.0f);
            tempcharacter.Shadow.GetComponent<MeshRenderer>().material.color = new Color(0.0f, 0.0f, 0.0f, 0.31f);
            
            characters.Add(tempcharacter);

            yield return new WaitForEndOfFrame();

            roleName = gameGlobalData.GetRoleConfigID(GameRoleID.Lily);
            tempcharacter = roleControl.CreateTempRole("tallenor", roleName, m_RoleParent);
            tempcharacter.transform.localPosition = new Vector3(-0.37f, -0.65f, 0);

            shapingRoleData.DistributeDress(tempcharacter, GameRoleID.Lily);

            yield return new WaitForEndOfFrame();

            shapingRoleData.SetRoleData(tempcharacter, gameGlobalData.roleBasicInfos(GameRoleID.Lily));

            tempcharacter.Animation.SetAnimatorController("dress_player_animator");
            tempcharacter.Animation.Play("standby_roleselect");
            tempcharacter.Animation.SetCrossEnable(false);
            tempcharacter.Shadow.EnableFollowFreezeY(0.0f);
            tempcharacter.Shadow.transform.localScale = new Vector3(9.0f, 1.0f, 9.0f);
            tempcharacter.Shadow.GetComponent<MeshRenderer>().material.color = new Color(0.0f, 0.0f, 0.0f, 0.31f);
            
            characters.Add(tempcharacter);

            yield return new WaitForEndOfFrame();

            roleName = gameGlobalData.GetRoleConfigID(GameRoleID.Rose);
            tempcharacter = roleControl.CreateTempRole("tallenor", roleName, m_RoleParent);
            tempcharacter.transform.localPosition = new Vector3(-1.28f, -0.65f, 0);

            shapingRoleData.DistributeDress(tempcharacter, GameRoleID.Rose);

            yield return new WaitForEndOfFrame();

            shapingRoleData.SetRoleData(tempcharacter, gameGlobalData.roleBasicInfos(GameRoleID.Rose));

            tempcharacter.Animation.SetAnimatorController("dress_player_animator");
            tempcharacter.Animation.Play("standby_roleselect");
            tempcharacter.Animation.SetCrossEnable(false);
            tempcharacter.Shadow.EnableFollowFreezeY(0f);
            tempcharacter.Shadow.transform.localScale = new Vector3(9.0f, 1.0f, 9.0f);
            tempcharacter.Shadow.GetComponent<MeshRenderer>().material.color = new Color(0.0f, 0.0f, 0.0f, 0.31f);
            characters.Add(tempcharacter);
            // The popup becomes visible only after all four previews exist.
            m_loadingCircle.SetActive(false);
            ShowPopup();
            ShowCurSelect();
        }
        /// <summary>
        /// Holds the player's current role in a still standby pose with auto switching off while
        /// the popup is open; CloseBtnClick restores both.
        /// </summary>
        protected override void OnShowFinished()
        {
            base.OnShowFinished();

            roleControl.CurRole.Animation.Play("standby_motionless");
            roleControl.CurRole.Animation.SetAutoSwithEnable(false);
        }

        /// <summary>
        /// CurGameRoleIndex must be 0 to 3 because it indexes roleBaiscDB and both highlight
        /// arrays; the stored role's hair colour index is also copied into curRoleInfos and saved.
        /// </summary>
        void ShowCurSelect()
        {
            //根据database来显示选中的model
            m_curSelect = roleStateModel.CurGameRoleIndex;

            gameGlobalData.curRoleInfos.hairColorIndex = roleStateModel.roleBaiscDB[m_curSelect].hairColorIndex;
            gameGlobalData.SaveRoleInfos();

            selectSprites[m_curSelect].SetActive(true);
            nameSelectSprites[m_curSelect].SetActive(true);

        }
        protected override void OnButtonClickWithButtonName(string buttonName)
        {
            // This is a substring test, so any button whose name contains the digit m_curSelect+1
            // is ignored. For example, with m_curSelect 1, "character2" returns here before base
            // handling.
            if (buttonName.Contains((m_curSelect + 1).ToString()))
            {
                return;
            }
            // Base handling runs before the isSelect check, so the base class still reacts to
            // clicks after a pick has been made.
            base.OnButtonClickWithButtonName(buttonName);
            if (isSelect)
            {
                return;
            }
            isSelect = true;
            selectSprites[m_curSelect].SetActive(false);
            nameSelectSprites[m_curSelect].SetActive(false);
            // Stays Tallenor if the button name matches no case below.
            GameRoleID roleID = GameRoleID.Tallenor;
            switch (buttonName)
            {
                case "character1":
                    selectIndex = 0;
                    roleStateModel.CurGameRoleIndex = 0;
                    roleStateModel.curGameRoleId = GameRoleID.Tallenor;
                    gameGlobalData.curRoleInfos.name = GameRoleID.Tallenor.ToString();
                    gameGlobalData.roleMode.IsNameSet = false;
                    roleID = GameRoleID.Tallenor;
                    NewName = "Tallenor";
                    break;
                case "character2":
                    selectIndex = 1;
                    roleStateModel.CurGameRoleIndex = 1;
                    roleStateModel.curGameRoleId = GameRoleID.Ava;
                    gameGlobalData.curRoleInfos.name = GameRoleID.Ava.ToString();
                    gameGlobalData.roleMode.IsNameSet = false;
                    roleID = GameRoleID.Ava;
                    NewName = "Ava";
                    break;
                case "character3":
                    selectIndex = 2;
                    roleStateModel.CurGameRoleIndex = 2;
                    roleStateModel.curGameRoleId = GameRoleID.Lily;
                    gameGlobalData.curRoleInfos.name = GameRoleID.Lily.ToString();
                    gameGlobalData.roleMode.IsNameSet = false;
                    roleID = GameRoleID.Lily;
                    NewName = "Bella";
                    break;
                case "character4":
                    selectIndex = 3;
                    roleStateModel.CurGameRoleIndex = 3;
                    roleStateModel.curGameRoleId = GameRoleID.Rose;
                    gameGlobalData.curRoleInfos.name = GameRoleID.Rose.ToString();
                    gameGlobalData.roleMode.IsNameSet = false;
                    roleID = GameRoleID.Rose;
                    NewName = "Rose";
                    break;
             
            }

            // DelayClose begins its one-second wait in this frame, but SelectRole begins its own
            // one-second wait two end-of-frame yields later, so its CloseBtnClick runs after
            // isDelayClose has gone false.
            StartCoroutine(DelayClose());
            // Copies the chosen role's basic face values into selectRoleDB before the avatar is
            // restyled.
            SetRoleState(roleID);

            selectSprites[selectIndex].SetActive(true);
            nameSelectSprites[selectIndex].SetActive(true);
            // The chosen preview plays a pose as feedback while the avatar is being restyled.
            characters[selectIndex].Animation.Play("colorful_pose01");
            TallenorAudio.PlaySound("voice/player@du_top");

            StartCoroutine(SelectRole());
        }

        /// <summary>
        /// Copies seven face fields from the role's basic info; hair colour and head size are not
        /// copied into selectRoleDB.
        /// </summary>
        void SetRoleState(GameRoleID pRoleID)
        {
            //記錄選的角色資訊
            roleStateModel.selectRoleDB.eyeball = gameGlobalData.roleBasicInfos(pRoleID).eyeball;
            roleStateModel.selectRoleDB.eyebrow = gameGlobalData.roleBasicInfos(pRoleID).eyebrow;
            roleStateModel.selectRoleDB.skincolor = gameGlobalData.roleBasicInfos(pRoleID).skincolor;
            roleStateModel.selectRoleDB.facesize = gameGlobalData.roleBasicInfos(pRoleID).facesize;
            roleStateModel.selectRoleDB.eyesize = gameGlobalData.roleBasicInfos(pRoleID).eyesize;
            roleStateModel.selectRoleDB.nosesie = gameGlobalData.roleBasicInfos(pRoleID).nosesie;
            roleStateModel.selectRoleDB.mouthsize = gameGlobalData.roleBasicInfos(pRoleID).mouthsize;
        }
        /// <summary>
        /// Restyles roleControl.CurRole through the basic-info path of SetRoleData. That path also
        /// writes skin, hair, eyeball and eyebrow into curRoleInfos and saves them.
        /// </summary>
        IEnumerator SelectRole()
        {
            shapingRoleData.DistributeDress(roleControl.CurRole, roleStateModel.curGameRoleId);

            yield return new WaitForEndOfFrame();

            shapingRoleData.SetRoleData(roleControl.CurRole, roleStateModel.curGameRoleId, true);
                    
            yield return new WaitForEndOfFrame();
            // Dispatched only after both frame waits, so listeners see the avatar with its new
            // dress and look.
            m_GameUpdateAvatarImageSignal.Dispatch();
            CleanMakeup();
            yield return new WaitForSeconds(1);
            CloseBtnClick();
            yield return new WaitForSeconds(0.4f);
            // Hides the parent of m_RoleParent 0.4 s after closing, which takes the preview roles
            // out of view.
            this.m_RoleParent.parent.gameObject.SetActive(false);
        }
        bool isDelayClose;
        IEnumerator DelayClose()
        {
            isDelayClose = true;
            yield return new WaitForSeconds(1);
            isDelayClose = false;
        }
        /// <summary>
        /// While isDelayClose is true, every close request is ignored, including the user's, for
        /// one second after a pick.
        /// </summary>
        protected override void CloseBtnClick()
        {
            if (isDelayClose)
            {
                return;
            }
            base.CloseBtnClick();
            roleControl.CurRole.Animation.Play("standby");
            roleControl.CurRole.Animation.SetAutoSwithEnable(true);
        }

        #region Avatar

        // 角色面部化妆
        [Header("角色面部化妆清理")]
        [SerializeField]
        protected Texture2D m_HeadTexture;
        /// <summary>
        /// Each of these textures is optional; ResetTexture leaves a material unchanged when the
        /// texture is left unassigned.
        /// </summary>
        [SerializeField]
        protected Texture2D m_HeadDetailLayer;
        [SerializeField]
        protected Texture2D m_HeadUV2;
        [SerializeField]
        protected Texture2D m_EyelashTexture;

        // 恢复角色面部默认化妆的贴图
        public void CleanMakeup()
        {
            if(!JustOne )
            {
                return;
            }
            JustOne = false;
            // The head renderer's object is passed on, and ResetTexture then looks up the
            // SkinnedMeshRenderer on it or its children.
            GameObject _targetGO = roleControl.CurRole.Body.GetRenderer(TallenorRoleRendererID.Head).gameObject;
            ResetTexture(this.m_HeadTexture, _targetGO, "_MainTex");
            ResetTexture(this.m_HeadDetailLayer, _targetGO, "_LayerTex1");
            ResetTexture(this.m_HeadUV2, _targetGO, "_LayerTex2");

            GameObject _eyelashGO = roleControl.CurRole.Body.GetRenderer(TallenorRoleRendererID.Eyelash).gameObject;
            // No property name is given for the eyelash, so its main texture is replaced.
            ResetTexture(this.m_EyelashTexture, _eyelashGO);
        }
        /// <summary>
        /// A null layer name or an empty one sets mainTexture; otherwise the named shader property
        /// is set. Reading .material gives the renderer its own material instance, so only this
        /// role changes.
        /// </summary>
        private void ResetTexture(Texture2D _DefaultTexture, GameObject _targetGO, string layer = null)
        {
            if (_DefaultTexture == null)
            {
                return;
            }

            SkinnedMeshRenderer _targetSkinnedMeshRenderer = _targetGO.GetComponentInChildren<SkinnedMeshRenderer>();
            if (string.IsNullOrEmpty(layer))
            {
                _targetSkinnedMeshRenderer.material.mainTexture = _DefaultTexture;
                return;
            }
            _targetSkinnedMeshRenderer.material.SetTexture(layer, _DefaultTexture);
        }
        
        #endregion
    }
