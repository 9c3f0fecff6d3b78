/*
 * Builds and refreshes the dress-up picker. Init creates one category button per fixed category
 * and dispatches a click on the first one. The category click stores the category ID in
 * DressupData.instance and starts UpdateItemList. That coroutine locks touch, slides the old grid
 * away, clears it and rebuilds the item buttons, either from the role's scene holder or, for
 * "diy", from the customised items. Item clicks play a reaction animation and, on the third click,
 * animate the next button.
 */
using ZenmeNia;
using Game.DIY.Customized;
using Game.GLD;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;

namespace Game
{
	public class TallenorDressupUIControl : GameView
	{
		[Inject] public TallenorDressupData dressupData { get; set; }
		[Inject] public TallenorDressupCategoryBtnClickSignal dressupCategoryBtnClickSignal { get; set; }
		[Inject] public TallenorDressupItemBtnClickSignal itemBtnClickSignal { get; set; }
        [Inject] public GameDressupCategoryBtnLoadFinishSignal dressupCategoryBtnLoadFinishSignal { get; set; }
	    [Inject] public GLDControl GldControl { get; set; }

        [Inject] public TallenorRoleControl roleControl { get; set; }
		
        [Inject] public DIYCustomizedControl diyCustomizedControl { get; set; } 
	    [Inject]
	    public TallenorAssetControl _assetControl { get; set; }

        [SerializeField] protected TallenorScrollControl m_CategoryScroll;
        [SerializeField] protected TallenorScrollControl m_ItemScroll;

		private List<TallenorDressupCategoryButton> CategoryButtons = new List<TallenorDressupCategoryButton>();
		/// <summary>
		/// Maps category ID to the item holders of the current scene. It is filled in
		/// InitCategories from the role's dress scene holder and read in InitCategoryItems.
		/// </summary>
		private Dictionary<string, List<TallenorRoleDressItemHolder>> m_CategoryItemDic;
	    public Dictionary<string, List<TallenorRoleDressItemHolder>> CategoryItemDic { get { return m_CategoryItemDic; } }

		private string m_SceneFlurryKeyPrefix = string.Empty;

		protected override void AddListeners()
		{
			base.AddListeners();
			dressupCategoryBtnClickSignal.AddListener(OnDressupCategoryBtnClick);
            itemBtnClickSignal.AddListener(OnDressupItemBtnClick);
        }

		protected override void RemoveListeners()
		{
			dressupCategoryBtnClickSignal.RemoveListener(OnDressupCategoryBtnClick);
            itemBtnClickSignal.RemoveListener(OnDressupItemBtnClick);
            base.RemoveListeners();
		}
	    public CCAnimationData CA_Dressup_nolike;
		/// <summary>
		/// InitCategories dispatches the default category click, which starts the UpdateItemList
		/// coroutine. The prefix assigned after that call is still in place in time, because the
		/// coroutine reads it only after its first yield.
		/// </summary>
		public void Init(TallenorSceneID sceneID)
		{
			string id = dressupData.GetSceneID(sceneID);
			InitCategories(id);

			m_SceneFlurryKeyPrefix = GameGlobalData.GetFlurrySceneName(sceneID);

            m_NextButton = GetComponentInChildren<TallenorUITweenScaleButton>();
        }

		void InitCategories(string sceneID)
		{
			var sceneHolder = roleControl.CurRole.Dress.GetDressSceneHolder(sceneID);
			m_CategoryItemDic = sceneHolder.CategoryItemHolderDic;

			var categoryList = GetCategoryList(sceneID);
			TallenorDressupCategoryButton defaultButton = null;

			// The first button created becomes the default. With an empty list nothing is
			// dispatched, and the item grid stays empty.
			for (int i = 0; i < categoryList.Length; i++)
			{
				var button = TallenorDressupCategoryButton.Create(categoryList[i], m_CategoryScroll.GridGroup.transform);
				if (defaultButton == null)
				{
					defaultButton = button;
				}

				CategoryButtons.Add(button);
			}
			// Spacing is set after every button has been added, and InitSize then measures the
			// filled grid.
			m_CategoryScroll.GridGroup.spacing = new Vector2(0, 20);
			m_CategoryScroll.InitSize();

			if (defaultButton != null)
			{
				dressupCategoryBtnClickSignal.Dispatch(defaultButton);
			}
		}
	    public List<TallenorDressupCategoryButton> GetCategoryButtons()
	    {
	        return CategoryButtons;
	    }

		string[] GetCategoryList(string sceneID)
		{
			var categoryList = new List<string>() { "diy", "dress", "top", "bottom", "shoes", "accessories"};

			return categoryList.ToArray();
		}

		void OnDressupCategoryBtnClick(TallenorDressupCategoryButton pBtn)
		{
		    DressupData.instance.CateGoryID=pBtn.DressupCategoryData.CategoryID;
            StartCoroutine(UpdateItemList(pBtn.DressupCategoryData));
		}

		/// <summary>
		/// Touch and scrolling stay off for the whole swap. The grid slides to local Y -1536 over
		/// 0.5 s, and the wait matches that duration. The frame waits let the clear finish before
		/// the new buttons are built, and let the build settle before input is restored. The
		/// load-finish signal goes out last.
		/// </summary>
		IEnumerator UpdateItemList(TallenorDressupCategoryData data)
		{
			TallenorMainController.Instance.TouchEnable = false;
			m_ItemScroll.ScrollRect.enabled = false;
			CCAction.MoveLocalY(m_ItemScroll.GridGroup.gameObject, -1536, 0.5f);
			yield return new WaitForSeconds(0.5f);
			m_ItemScroll.Clear();
			yield return new WaitForEndOfFrame();
			InitCategoryItems(data);
			yield return new WaitForEndOfFrame();
			m_ItemScroll.ScrollRect.enabled = true;
			TallenorMainController.Instance.TouchEnable = true;
            dressupCategoryBtnLoadFinishSignal.Dispatch(data);
		}

		void InitCategoryItems(TallenorDressupCategoryData data)
		{
			// For example, scene prefix "S" and category "top" give "S_top". Each button then
			// appends its own "_NNN".
			string sceneFlurryKey = string.Format("{0}_{1}", m_SceneFlurryKeyPrefix, data.CategoryID);

			m_ItemScroll.GridGroup.SetInfo(data.m_ItemGridInfo);

		    if (data.CategoryID == "diy")
		    {
                InitDIYItems(data);
                return;
		    }

			// The dictionary indexer throws if the category ID is not a key, so every non-"diy"
			// category needs an entry.
			var itemList = m_CategoryItemDic[data.CategoryID];
            m_buttonList.Clear();
            if (itemList != null)
			{
				for (int i = 0; i < itemList.Count; i++)
				{
					TallenorRoleDressItemHolder item = itemList[i];
					// Writes lock types onto the shared holders in a repeating pattern. Indices 0
					// to 6 become Non, RV, IAP, Non, RV, IAP, Non, because i % 3 maps 1 to RV, 2
					// to IAP and 0 to Non. Index 0 is handled separately and is always Non.
					if (i > 0)
					{
						switch (i % 3)
						{
							case 0:
								item.lockType = TallenorLockType.Non;
								break;
							case 1:
								item.lockType = TallenorLockType.RV;
								break;

							case 2:
								item.lockType = TallenorLockType.IAP;
								break;
						}
					}
					else
					{
						item.lockType = TallenorLockType.Non;
					}

					// The stored order becomes the button's analytics number: order i gives "_"
					// followed by i + 1 padded to three digits.
					item.order = i;
					TallenorDressupItemButton pBtn = TallenorDressupItemButton.Create(data.m_ItemPrefabsPath, itemList[i], m_ItemScroll.GridGroup.transform, sceneFlurryKey);
                    m_buttonList.Add(pBtn);
				}
			}

			m_ItemScroll.InitSize();
			m_ItemScroll.SetGridEnable(true);
		}

	    private void InitDIYItems(TallenorDressupCategoryData data)
	    {
            string sceneFlurryKey = string.Format("{0}_{1}", m_SceneFlurryKeyPrefix, data.CategoryID);

	        // Each config holder is wrapped in a new role holder that carries only the id and the
	        // link. The lock type and price keep their defaults.
	        var diyDressItemIds = diyCustomizedControl.AllCustomizedDressIds;
            var dressItemHolders = _assetControl.ConfigHolder.GetItemHolders(diyDressItemIds);
	        List<TallenorRoleDressItemHolder> itemHolders = new List<TallenorRoleDressItemHolder>();
	        for (int i = 0; i < dressItemHolders.Count; i++)
	        {
	            TallenorRoleDressItemHolder temp = new TallenorRoleDressItemHolder();
                temp.id = dressItemHolders[i].id;
                temp.LinkedDressItemHolder = dressItemHolders[i];
	            itemHolders.Add(temp);
	        }
            

            m_buttonList.Clear();
            if (diyDressItemIds != null)
            {
                // The loop is bounded by the id count but indexes itemHolders. It therefore relies
                // on GetItemHolders returning one holder per id.
                for (int i = 0; i < diyDressItemIds.Count; i++)
                {
                    TallenorDressupItemButton pBtn = TallenorDressupItemButton.Create(data.m_ItemPrefabsPath, itemHolders[i], m_ItemScroll.GridGroup.transform, sceneFlurryKey);
                    m_buttonList.Add(pBtn);
                }
            }

            m_ItemScroll.InitSize();
            m_ItemScroll.SetGridEnable(true);
        }

        private List<TallenorDressupItemButton> m_buttonList = new List<TallenorDressupItemButton>();
	    public List<TallenorDressupItemButton> ButtonList { get { return m_buttonList; } }
        /// <summary>
        /// About 35% of clicks play the "dress_nolike" animation, unless that animation is already
        /// current. The rest play the category's own animation, unless that same data object is
        /// already current. The category is read from the parent of the linked holder.
        /// </summary>
        private void OnDressupItemBtnClick(TallenorDressupItemButton button)
        {
            string categoryID = button.DressupItemData.LinkedDressItemHolder.ParentHolder.id;
            DressManager = this.GetComponent<GameDressupSceneManage>();
            CA_Dressup_nolike = new CCAnimationData("dress_nolike", GameAudioData.player_dress_nolike);
            CCAnimationData temp_Data = dressupData.GetCategoryData(categoryID).m_Animation;
            if (Random.value < 0.35f)
            {
                if (CA_Dressup_nolike.AnimName != DressManager.CurRole.Animation.CurrAnimData.AnimName)
                {
                    DressManager.CurRole.Animation.Play(CA_Dressup_nolike);
                }
            }
            else
            {
                if(temp_Data != DressManager.CurRole.Animation.CurrAnimData)
                {
                    DressManager.CurRole.Animation.Play(temp_Data);
                }
            }
            m_count++;
            // The check is an equality, so the next button tweens only on the third item click
            // after this view was created.
            if (m_count == 3)
            {
                m_NextButton.PlayTweenScale();
            }
        }
        private int m_count = 0;
        private GameDressupSceneManage DressManager;
        private TallenorUITweenScaleButton m_NextButton;
    }
}
