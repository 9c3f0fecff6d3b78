/*
 * Drives the hair salon screen: category tabs, a scrolling grid of hairstyle, colour and
 * auto-colour buttons, camera and colour-shower tweens, a hand hint and one random suggestion
 * bubble. Show slides the panel in and repaints the saved colour, then, when that tween completes,
 * opens the first tab and builds the bubble through AddButton. A tab click tweens the camera and
 * shower and rebuilds the grid in UpdateList, which reads m_SelectedCategoryButton only after its
 * 0.3 s slide. Hairstyle and colour clicks restyle or repaint through m_PaintColorControl and log
 * IDs in UseItemIDs, and the third entry pulses the complete button. Auto-colour clicks run
 * HairAutoColor, which paints and saves hairColorIndex into gameGlobalData.
 */
using ZenmeNia;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using Game;
using TabTale;

public class HairSalonUIControl : GameView
{
    [SerializeField]
    TallenorScrollControl m_ItemScroll;
    [SerializeField]
    HairSalonRoleControl m_RoleControl;
    [SerializeField]
    HairPaintColorControl m_PaintColorControl;
    [SerializeField]
    HairSalonRotateControl m_RotateControl;
    [SerializeField]
    HairPaintGuide m_PaintGuide;
    [SerializeField]
    GameObject m_GoldProcessBar;
    [SerializeField]
    ParticleSystem m_HairParticle;
    [SerializeField]
    TallenorUITweenScaleButton m_CompleteButton;
    [SerializeField]
    GameObject m_MainCamera;
    [SerializeField]
    GameObject m_MirroCamera, m_ColorShower;
    [SerializeField]
    GameObject m_waterControl;

    /// <summary>
    /// Each of these holds the button currently shown as selected for its kind, so that the next
    /// click can unselect it before selecting the new one.
    /// </summary>
    private HairSalonCategoryButton m_SelectedCategoryButton;
    private HairSalonItemButton m_SelectedItemButton;
    private HairSalonColorButton m_SelectedColorButton;
    private HairSalonColorAutoButton m_SelectedColorAutoButton;
    /// <summary>
    /// Both lists are emptied and refilled by LoadtemList, and DoBubble searches them to swap a
    /// bubble candidate for the live grid button with the same index. Auto-colour buttons are not
    /// stored in either list.
    /// </summary>
    private List<HairSalonItemButton> m_ItemButtonList = new List<HairSalonItemButton>();
    private List<HairSalonColorButton> m_ColorButtonList = new List<HairSalonColorButton>();
    /// <summary>
    /// Last colour picked from the manual colour list. It stays null until the first colour click,
    /// and RecordPaintColorIndex reads it.
    /// </summary>
    private HairPaintingData m_PaintData;
    /// <summary>
    /// Texture index of the current hairstyle. CreateItemButton marks the button with this index as
    /// selected, so item 0 starts out selected.
    /// </summary>
    private int m_HairIndex;
    /// <summary>
    /// Counts non-repeat colour selections; the paint guide plays only while the count is 0 to 3,
    /// that is, for the first four.
    /// </summary>
    private int m_PaintGuideCount = 0;
    /// <summary>
    /// Set to true only when the colour tab opens. After that, opening the hairstyle tab moves the
    /// camera back from the closer colour-tab position.
    /// </summary>
    private bool IsColorState;
    private bool isClickAutoColor = false;

    public CCGuideManager m_GuideManager;
    public Transform pos;
    /// <summary>
    /// Stop flag for the AutoPlayGuide loop. It is set when the hairstyle list loads or any colour
    /// button is clicked.
    /// </summary>
    private bool breakC;
    /// <summary>
    /// Stays true until the first colour click; while true, loading the colour list starts
    /// AutoPlayGuide.
    /// </summary>
    private bool One=true;

    [Inject]
    public HairSalonPlayCompletePSSignal completePsSignal { get; set; }

    [Inject]
    public TallenorDressStateModel dressStateModel { get; set; }

    [Inject]
    public HairSalonSwitchAnimationSignal switchAnimation { get; set; }

    [Inject]
    public TallenorRoleControl roleControl { get; set; }

    [Inject]
    public GameGlobalData gameGlobalData { get; set; }

    [Inject]
    public HairSalonStopGuideSignal m_HairSalonStopGuideSignal { get; set; }

    public HairPaintingData PaintData
    {
        get
        {
            return m_PaintData;
        }
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        // The stop-guide signal is routed to AutoGuideStop; RemoveListeners detaches the same
        // delegate so the signal no longer calls this view.
        m_HairSalonStopGuideSignal.AddListener(AutoGuideStop);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        m_HairSalonStopGuideSignal.RemoveListener(AutoGuideStop);
    }

    protected override void Start()
    {
        base.Start();
        InitCategory();
    }

    public void InitCategory()
    {
        // GetComponentsInChildren without includeInactive returns only active category buttons, so
        // tabs inactive at Start get no click handler.
        HairSalonCategoryButton[] buttons = GetComponentsInChildren<HairSalonCategoryButton>();
        for (int i = 0; i < buttons.Length; ++i)
        {
            // Plain assignment replaces any earlier handler, so calling InitCategory again does
            // not stack duplicate handlers.
            buttons[i].onCategoryClick = OnCategoryClick;
        }
    }

    private void OnCategoryClick(HairSalonCategoryButton button)
    {
        // Steps run in a fixed order: unselect the old tab, select the new one, tween per
        // category, start the list rebuild, then enable painting only on the colour tab.
        if (m_SelectedCategoryButton != null)
        {
            m_SelectedCategoryButton.SetUnSeclected();
        }
        button.SetSelected();
        m_SelectedCategoryButton = button;
        m_GuideManager.HideHandClick();
        if (button.category == HairsalonCategory.HairDress)
        {
            m_PaintGuide.Stop();
            if (IsColorState)
            {
                LeanTween.moveLocal(m_MainCamera, new Vector3(0.08f, 1.219f, -0.995f), 0.4f);
                switchAnimation.Dispatch(HairSalonData.Instance.CA_Salon_Standby01, true);
            }

            // LeanTween.cancel stops every tween on the shower, including a bob from
            // HairAutoColor, so it cannot fight the new Y target. The auto tab parks the shower at
            // 60, and the other tabs send it to 190.
            LeanTween.cancel(m_ColorShower);
            LeanTween.moveLocalY(m_ColorShower, 190, 0.4f);
        }
        else if (button.category == HairsalonCategory.HairColorAuto)
        {
            m_PaintGuide.Stop();
            switchAnimation.Dispatch(HairSalonData.Instance.CA_Salon_Standby01, true);
            LeanTween.moveLocal(m_MainCamera, new Vector3(0.08f, 1.219f, -0.995f), 0.4f);
            LeanTween.cancel(m_ColorShower);
            LeanTween.moveLocalY(m_ColorShower, 60, 0.4f);
            LeanTween.rotateLocal(m_RoleControl.Role.gameObject, new Vector3(0f, 0f, 0f), 0.8f);
        }
        else if (button.category == HairsalonCategory.HairColor)
        {
            // The brush size is reset to 32 each time the colour tab opens.
            m_PaintColorControl.BrushSize = 32f;
            switchAnimation.Dispatch(HairSalonData.Instance.CA_Salon_Standby01, false);
            LeanTween.moveLocal(m_MainCamera, new Vector3(0.08f, 1.17f, -0.9f), 0.4f);
            LeanTween.cancel(m_ColorShower);
            LeanTween.moveLocalY(m_ColorShower, 190, 0.4f);
            LeanTween.rotateLocal(m_RoleControl.Role.gameObject, new Vector3(0f, 0f, 0f), 0.8f);
            IsColorState = true;
        }
        // Runs asynchronously, and LoadtemList reads the selected tab only after about 0.3 s. A
        // quicker second tab click means both rebuilds load the latest tab.
        StartCoroutine(UpdateList());

        m_RotateControl.SetPaintEnable(button.category == HairsalonCategory.HairColor);
    }

    IEnumerator UpdateList()
    {
        // Scrolling is disabled while the grid slides 1675 units down over 0.3 s. The old buttons
        // are then cleared and the new ones loaded, with a frame between each step, before
        // scrolling is re-enabled.
        m_ItemScroll.ScrollRect.enabled = false;
        CCAction.MoveLocalY(m_ItemScroll.GridGroup.gameObject, -1675, 0.3f, LeanTweenType.linear);
        yield return new WaitForSeconds(0.3f);
        m_ItemScroll.Clear();
        yield return new WaitForEndOfFrame();
        LoadtemList();
        yield return new WaitForEndOfFrame();
        m_ItemScroll.ScrollRect.enabled = true;
    }

    private void LoadtemList()
    {
        // Requires m_SelectedCategoryButton to be set, which OnCategoryClick does before starting
        // UpdateList.
        HairsalonCategory currentCategory = m_SelectedCategoryButton.category;
        m_ItemButtonList.Clear();
        m_ColorButtonList.Clear();
        m_ItemScroll.GridGroup.SetInfo(currentCategory.GetGridInfo());
        if (currentCategory == HairsalonCategory.HairDress)
        {
            // Makes any running AutoPlayGuide exit at its next check.
            breakC = true;
            int itemCount = currentCategory.GetItemCount();
            for (int i = 0; i < itemCount; i++)
            {
                HairSalonItemButton itemButton = CreateItemButton(currentCategory, i);
                m_ItemButtonList.Add(itemButton);
            }
        }
        else if (currentCategory == HairsalonCategory.HairColor)
        {
            // Buttons follow sort-array order: color_index is the array value and sort_index is
            // the 1-based position. For example, the array {5, 2} gives buttons (5, 1) and (2, 2).
            int[] sortArray = HairsalonCategory.HairColor.GetSortArray();
            int size = sortArray.Length;
            for (int i = 0; i < size; i++)
            {
                int colorIndex = sortArray[i];
                HairSalonColorButton colorButton = CreateColorButton(colorIndex, i + 1);
                m_ColorButtonList.Add(colorButton);
            }
            // If a saved colour exists, CreateColorButton has already run OnColorButtonClick
            // inside the loop above, which clears One, so the guide does not start.
            if (One)
            {
                StartCoroutine(AutoPlayGuide());
            }
        }
        // 自动染发
        else if (currentCategory == HairsalonCategory.HairColorAuto)
        {
            // The auto tab reuses the manual colour sort order, but its buttons are kept in no
            // list.
            int[] sortArray = HairsalonCategory.HairColor.GetSortArray();
            int size = sortArray.Length;
            for (int i = 0; i < size; i++)
            {
                int colorIndex = sortArray[i];
                HairSalonColorAutoButton colorButton = CreateColorAutoButton(colorIndex, i + 1);
            }
        }
        // The scroll size is recomputed only after every button for the tab has been parented to
        // the grid.
        m_ItemScroll.InitSize();
        m_ItemScroll.SetGridEnable(true);
    }

    IEnumerator AutoPlayGuide()
    {
        // Shows the hand at pos after 1 s for 3 s, then repeats every 8 s (5 s hidden, 3 s shown)
        // until breakC is set. breakC is only ever set to true in this class, so after that, later
        // runs show just the first hint.
        yield return new WaitForSeconds(1);
        m_GuideManager.ShowHandClick(pos.position);
        yield return new WaitForSeconds(3);
        m_GuideManager.HideHandClick();
        while (true)
        {
            if (breakC)
            {
                break;
            }
            yield return new WaitForSeconds(5);
            if (breakC)
            {
                break;
            }
            m_GuideManager.ShowHandClick(pos.position);
            yield return new WaitForSeconds(3);
            m_GuideManager.HideHandClick();
        }
    }

    public void AutoGuideStop()
    { 
        // This leaves breakC untouched, so a running AutoPlayGuide keeps to its own schedule.
        m_GuideManager.Stop();
    }

    /// <summary>
    /// Category of the bubble currently offered, derived in AddButton from the kept button's type.
    /// </summary>
    private HairsalonCategory showCategory;
    /// <summary>
    /// Categories still searched for an unpurchased suggestion; the list starts with the hairstyle
    /// category only. A category with nothing left to buy moves to FreeCategoryList, which
    /// RandomFreeItem draws from.
    /// </summary>
    private List<HairsalonCategory> CurCategoryList = new List<HairsalonCategory> { HairsalonCategory.HairDress };
    private List<HairsalonCategory> FreeCategoryList = new List<HairsalonCategory>();
    private List<GameObject> GOs = new List<GameObject>();
    /// <summary>
    /// The one bubble candidate kept alive and made visible by AddButton.
    /// </summary>
    private GameObject ShowItemData;
    /// <summary>
    /// Set when CurCategoryList is empty, telling AddButton to fall back to RandomFreeItem.
    /// </summary>
    bool UseFree;
    private bool sendShapeGold;
    /// <summary>
    /// ID of every hairstyle or colour selection, repeats of separate selections included. A count
    /// of exactly 3 pulses the complete button, and free colour bubbles skip IDs listed here.
    /// </summary>
    List<string> UseItemIDs = new List<string>();

    private void RemoveCategoryList(GameObject ItemGO)
    {
        if (showCategory == HairsalonCategory.HairDress)
        {
            CurCategoryList = new List<HairsalonCategory> { HairsalonCategory.HairColor, HairsalonCategory.HairColor };
            FreeCategoryList.Clear();
        }
        else
        {
            CurCategoryList.Remove(showCategory);
            FreeCategoryList.Remove(showCategory);
        }
    }

    private void RandomChargeItem()
    {
        // Builds hidden bubble candidates for every unpurchased item in a random category, keeps
        // one at random and destroys the rest. If a category yields none, it moves to the free
        // pool and the search recurses; each step removes one category, so the depth is bounded by
        // the list size.
        if (CurCategoryList.Count == 0)
        {
            UseFree = true;
            return;
        }
        HairsalonCategory category = CurCategoryList[Random.Range(0, CurCategoryList.Count)];
        List<GameObject> ItemGOs = new List<GameObject>();
        if (category == HairsalonCategory.HairDress)
        {
            int itemCount = HairsalonCategory.HairDress.GetItemCount();
            for (int i = 0; i < itemCount; i++)
            {
                // Hairstyle IDs are 0-based and padded to three digits (i = 7 gives
                // "hairsalon_shape_007"), while colour IDs below are 1-based (i = 0 gives
                // "hairsalon_color_001").
                string itemId = string.Format("hairsalon_shape_{0:D3}", i);
                bool dressed = dressStateModel.IsItemPurchased(itemId);
                if (!dressed)
                {
                    // With setSelect false, a candidate matching m_HairIndex looks selected but
                    // does not replace m_SelectedItemButton, which stays the grid's own button.
                    HairSalonItemButton itemButton = CreateItemButton(HairsalonCategory.HairDress, i, false);
                    // Zero scale keeps every candidate invisible until AddButton scales up the
                    // chosen one.
                    itemButton.transform.localScale = Vector3.zero;
                    itemButton.Bubble = true;
                    itemButton.bubbleAction = OnBubbleAction;
                    // Hairstyles labelled Video are dropped from the candidates at once.
                    if (itemButton.m_ButtonStateControl.m_LabelState == TallenorLockableStateControl.LabelState.Video)
                    {
                        Destroy(itemButton.gameObject);
                    }
                    else
                    {
                        ItemGOs.Add(itemButton.gameObject);
                    }
                }
            }
        }

        if (category == HairsalonCategory.HairColor)
        {
            int[] sortArray = HairsalonCategory.HairColor.GetSortArray();
            int size = sortArray.Length;
            for (int i = 0; i < size; i++)
            {
                string itemId = string.Format("hairsalon_color_{0:D3}", i + 1);
                bool dressed = dressStateModel.IsItemPurchased(itemId);

                if (!dressed)
                {
                    int colorIndex = sortArray[i];
                    HairSalonColorButton colorButton = CreateColorButton(colorIndex, i + 1, false);
                    colorButton.transform.localScale = Vector3.zero;
                    colorButton.Bubble = true;
                    colorButton.bubbleAction = OnBubbleAction;
                    ItemGOs.Add(colorButton.gameObject);
                }
            }
        }
        if (ItemGOs.Count > 0)
        {
            // The chosen button is removed from the list before ForEach(Destroy), so it survives
            // while the others are destroyed.
            ShowItemData = ItemGOs[Random.Range(0, ItemGOs.Count)];
            ItemGOs.Remove(ShowItemData);
            ItemGOs.ForEach(Destroy);
        }
        else
        {
            CurCategoryList.Remove(category);
            FreeCategoryList.Add(category);
            RandomChargeItem();
        }
    }

    private void RandomFreeItem()
    {
        UseFree = false;
        // FreeCategoryList must not be empty here, or the indexing throws. AddButton calls this
        // only after RandomChargeItem has drained CurCategoryList, and the charge search moves
        // each drained category here.
        HairsalonCategory category = FreeCategoryList[Random.Range(0, FreeCategoryList.Count)];
        List<GameObject> ItemGOs = new List<GameObject>();

        if (category == HairsalonCategory.HairDress)
        {
            int itemCount = HairsalonCategory.HairDress.GetItemCount();
            for (int i = 0; i < itemCount; i++)
            {
                // Free hairstyles use "girl_hair_" IDs checked against what the current role is
                // wearing. Candidates created already selected (index equal to m_HairIndex) are
                // destroyed.
                string itemId = string.Format("girl_hair_{0:D3}", i);
                bool dressed = roleControl.CurRole.Dress.ItemIsDressed(itemId);
                if (!dressed)
                {
                    HairSalonItemButton itemButton = CreateItemButton(HairsalonCategory.HairDress, i, false);
                    itemButton.transform.localScale = Vector3.zero;
                    itemButton.Bubble = true;
                    itemButton.bubbleAction = OnBubbleAction;
                    if (itemButton.m_Selected.activeSelf)
                    {
                        Destroy(itemButton.gameObject);
                    }
                    else
                    {
                        ItemGOs.Add(itemButton.gameObject);
                    }
                }
            }
        }

        if (category == HairsalonCategory.HairColor)
        {
            int[] sortArray = HairsalonCategory.HairColor.GetSortArray();
            int size = sortArray.Length;
            for (int i = 0; i < size; i++)
            {
                string itemId = string.Format("hairsalon_color_{0:D3}", i + 1);
                // A colour already in UseItemIDs is skipped. If that leaves nothing, the list is
                // cleared so that the retry below finds every colour again.
                bool usered = false;
                foreach (var uid in UseItemIDs)
                {
                    if (uid==itemId)
                    {
                        usered = true;
                    }
                }

                if (!usered)
                {
                    int colorIndex = sortArray[i];
                    HairSalonColorButton colorButton = CreateColorButton(colorIndex, i + 1, false);
                    colorButton.transform.localScale = Vector3.zero;
                    colorButton.Bubble = true;
                    colorButton.bubbleAction = OnBubbleAction;
                    ItemGOs.Add(colorButton.gameObject);
                }
            }
            if (ItemGOs.Count==0)
            {
                UseItemIDs.Clear();
            }
        }
        if (ItemGOs.Count > 0)
        {
            ShowItemData = ItemGOs[Random.Range(0, ItemGOs.Count)];
            ItemGOs.Remove(ShowItemData);
            ItemGOs.ForEach(Destroy);
        }
        else
        {
            // Retries with a fresh random pick from the free pool.
            RandomFreeItem();
        }
    }

    private void AddButton()
    {
        // The purchasable search runs first, and the free pool is used only when it is exhausted.
        // Either path must leave ShowItemData set.
        RandomChargeItem();
        if (UseFree)
        {
            RandomFreeItem();
        }
        // The first TallenorScrollDragButton component decides the category: a HairSalonItemButton
        // means the hairstyle tab, anything else the colour tab.
        showCategory = ShowItemData.GetComponent<TallenorScrollDragButton>() is HairSalonItemButton ? HairsalonCategory.HairDress : HairsalonCategory.HairColor;
        ShowItemData.transform.localScale = Vector3.one;
    }


    private void OnBubbleAction(HairSalonItemButton button)
    {
        HairSalonCategoryButton[] buttons = GetComponentsInChildren<HairSalonCategoryButton>();
        // A bubble from another tab clicks that tab first, which starts UpdateList. The 1.5 s
        // delay exceeds its 0.3 s slide plus two frames, so the rebuilt list exists before
        // matching.
        if (button.Category != m_SelectedCategoryButton.category)
        {
            foreach (var btn in buttons)
            {
                if (button.Category == btn.category)
                {
                    btn.Click();
                    StartCoroutine(DoBubble(button, true));
                }
            }
        }
        else
        {
            StartCoroutine(DoBubble(button));
        }
    }

    private void OnBubbleAction(HairSalonColorButton button)
    {
        HairSalonCategoryButton[] buttons = GetComponentsInChildren<HairSalonCategoryButton>();
        if (button.Category != m_SelectedCategoryButton.category)
        {
            foreach (var btn in buttons)
            {
                if (button.Category == btn.category)
                {
                    btn.Click();
                    // The delay goes on the tab-switch path, as in the hairstyle overload, so the
                    // colour list has time to rebuild before the match.
                    StartCoroutine(DoBubble(button, true));
                }
            }
        }
        else
        {
            StartCoroutine(DoBubble(button));
        }
    }

    private IEnumerator DoBubble(HairSalonItemButton pButton, bool delay = false)
    {
        if (delay)
        {
            yield return new WaitForSeconds(1.5f);
        }
        // Swaps the bubble for the grid button with the same texture_index so that the click lands
        // on the live entry. If none matches, the bubble itself is clicked.
        foreach (var button in m_ItemButtonList)
        {
            if (pButton.texture_index == button.texture_index)
            {
                pButton = button;
            }
        }
        // When the button sits 4 or more world units above or below the scroll, the grid is
        // tweened by that offset over 0.2 s. For example, button y 10 and scroll y 3 give 7, so
        // the grid moves down 7. The click waits 0.3 s, after the tween ends.
        if (Mathf.Abs(pButton.transform.position.y-m_ItemScroll.transform.position.y)>=(4))
        {
            LeanTween.moveY(m_ItemScroll.GridGroup.gameObject, m_ItemScroll.GridGroup.transform.position.y - (pButton.transform.position.y - m_ItemScroll.transform.position.y), 0.2f);
        }
        yield return new WaitForSeconds(0.3f);
        pButton.Click();
    }

    private IEnumerator DoBubble(HairSalonColorButton pButton, bool delay = false)
    {
        if (delay)
        {
            yield return new WaitForSeconds(1.5f);
        }
        // Same as the hairstyle overload, matched by color_index against m_ColorButtonList.
        foreach (var button in m_ColorButtonList)
        {
            if (pButton.color_index == button.color_index)
            {
                pButton = button;
            }
        }
        if (Mathf.Abs(pButton.transform.position.y - m_ItemScroll.transform.position.y) >= (4))
        {
            LeanTween.moveY(m_ItemScroll.GridGroup.gameObject, m_ItemScroll.GridGroup.transform.position.y - (pButton.transform.position.y - m_ItemScroll.transform.position.y), 0.2f);
        }
        yield return new WaitForSeconds(0.3f);
        pButton.Click();
    }

    private HairSalonItemButton CreateItemButton(HairsalonCategory category, int pIconIndex, bool setSelect = true)
    {
        HairSalonItemButton button = HairSalonItemButton.Create(m_ItemScroll.GridGroup.transform);
        button.InitInfo(category, pIconIndex);
        button.SetUnSelected();
        // The name joins category and index, for example "HairDress3".
        button.name = category.ToString() + pIconIndex;
        button.onHairItemClick = OnItemButtonClick;

        if (m_HairIndex == pIconIndex)
        {
            button.SetSelected();
            if (setSelect)
            {
                m_SelectedItemButton = button;
            }
        }

        return button;
    }

    private HairSalonColorButton CreateColorButton(int color_index, int sort_index, bool reapplySaved = true)
    {
        HairSalonColorButton button = HairSalonColorButton.Create(m_ItemScroll.GridGroup.transform);
        button.InitInfo(m_PaintColorControl, color_index, sort_index, HairsalonCategory.HairColor);
        button.SetUnSelected();
        button.onHairColorClick = OnColorButtonClick;
        // Re-creating the list re-applies the saved colour by running the click handler, which
        // also counts as a use and may replay the paint guide; bubble candidates pass false.
        if (reapplySaved && m_PaintData != null && m_PaintData.index == color_index)
        {
            OnColorButtonClick(button);
        }
        return button;
    }

    private HairSalonColorAutoButton CreateColorAutoButton(int color_index, int sort_index)
    {
        // Auto buttons never start selected; OnColorButtonAutoClick tracks their selection.
        HairSalonColorAutoButton button = HairSalonColorAutoButton.Create(m_ItemScroll.GridGroup.transform);
        button.InitInfo(color_index, sort_index);
        button.SetUnSelected();
        button.onHairColorClick = OnColorButtonAutoClick;
        return button;
    }

    private void OnItemButtonClick(HairSalonItemButton button)
    {
        // A repeat click returns here, so it neither restyles nor adds another entry to
        // UseItemIDs.
        if (button == m_SelectedItemButton)
        {
            return;
        }
        if (m_SelectedItemButton != null)
        {
            m_SelectedItemButton.SetUnSelected();
        }
        button.SetSelected();
        m_SelectedItemButton = button;
        m_HairIndex = button.texture_index;
        m_RoleControl.SetHair(button.texture_index);

        // After a hairstyle change, the paint control is re-initialised for the new texture. If a
        // saved hairColorIndex maps to paint data, that colour is stamped again with the same
        // brush swap PaintColor uses, except that SetPaintData runs before Init.
        HairPaintingData paintData = HairColorData.Instance.GetPaintData(gameGlobalData.curRoleInfos.hairColorIndex);
        if (paintData != null)
        {
            m_PaintColorControl.SetPaintData(paintData);
            m_PaintColorControl.Init(m_RoleControl.HairRenderer, button.texture_index);
            tempBrush = m_PaintColorControl.PaintKit.CurrentBrush;
            m_PaintColorControl.PaintKit.CurrentBrush = new TallenorMakeupBrush(Texture2D.whiteTexture, new Vector2(512, 512), Color.gray);
            m_PaintColorControl.PaintKit.Paint(new Vector2(0.5f, 0.5f));
            m_PaintColorControl.PaintKit.PaintEnd();
            m_PaintColorControl.PaintKit.CurrentBrush = null;
            m_PaintColorControl.PaintKit.CurrentBrush = tempBrush;
        }
        else
        {
            m_PaintColorControl.Init(m_RoleControl.HairRenderer, button.texture_index);
        }
        if (!sendShapeGold)
        {
            sendShapeGold = true;
        }
        // About a 30 % chance of playing the mirror animation on each change.
        if (UnityEngine.Random.Range(0f,1f)>0.7f)
        {
            m_RoleControl.Role.Animation.Play("salon_zhaojingzi");
        }
        m_HairParticle.Play();
        TallenorAudio.PlaySound(TallenorAudioID.Open_Coins);
        m_CompleteButton.gameObject.SetActive(true);
        UseItemIDs.Add(button.ItemID);
        // Only the exact third entry pulses the button; later entries do not.
        if (UseItemIDs.Count==3)
        {
            m_CompleteButton.PlayTweenScale();
        }
    }

    private void OnColorButtonClick(HairSalonColorButton button)
    {
        // Both flags are set before the repeat check, so even clicking the already selected colour
        // stops the hand hint.
        breakC = true;
        One = false;
        if (button == m_SelectedColorButton)
        {
            return;
        }
        if (m_SelectedColorButton != null)
        {
            m_SelectedColorButton.SetUnSelected();
        }
        button.SetSelected();
        m_SelectedColorButton = button;
        m_PaintData = button.PaintData;
        m_PaintColorControl.SetPaintData(button.PaintData);
        if (m_PaintGuideCount >= 0 && m_PaintGuideCount < 4)
        {
            m_PaintGuide.PlayGuide();
        }
        // The counter advances only for non-repeat selections, including the one CreateColorButton
        // triggers when re-applying a saved colour.
        m_PaintGuideCount++;
        m_CompleteButton.gameObject.SetActive(true);
        UseItemIDs.Add(button.ItemID);
        if (UseItemIDs.Count == 3)
        {
            m_CompleteButton.PlayTweenScale();
        }
    }

    private void OnColorButtonAutoClick(HairSalonColorAutoButton button)
    {
        if (button == m_SelectedColorAutoButton)
        {
            return;
        }
        if (m_SelectedColorAutoButton != null)
        {
            m_SelectedColorAutoButton.SetUnSelected();
        }
        button.SetSelected();
        m_SelectedColorAutoButton = button;
        // Restarting stops the previous HairAutoColor mid-run, so only the latest button reaches
        // the save step. Tweens it already started keep running.
        if (autoColorCor != null)
        {
            StopCoroutine(autoColorCor);
        }
        autoColorCor = StartCoroutine(HairAutoColor(button));
    }

    /// <summary>
    /// Handle of the running HairAutoColor, kept so that a new click can stop it.
    /// </summary>
    Coroutine autoColorCor;

    IEnumerator HairAutoColor(HairSalonColorAutoButton button)
    {
        Color color = Color.white;
        // ParticleColors is read at texture_index - 1, so button 1 reads element 0.
        ColorUtility.TryParseHtmlString("#" + HairColorData.Instance.ParticleColors[button.texture_index - 1], out color);

        // The shower widens and drops from 60 to 48 in 0.1 s. On completion it plays the paint
        // effect and returns to 60 and normal width.
        LeanTween.scaleX(m_ColorShower, 1.2f, 0.1f);
        LeanTween.moveLocalY(m_ColorShower, 48, 0.1f).setEase(LeanTweenType.easeOutBack).setOnComplete(
        () =>
        {
            m_RoleControl.PlayPaintHairEffect(color);

            LeanTween.moveLocalY(m_ColorShower, 60, 0.1f);
            LeanTween.scaleX(m_ColorShower, 1f, 0.1f);
        });

        // Painting happens at 0.3 s and the save at 0.8 s. The saved texture_index is what Show
        // and OnItemButtonClick later pass to GetPaintData.
        yield return new WaitForSeconds(0.3f);
        PaintColor(button.PaintData);

        m_RoleControl.PlayFinishedEffect();

        yield return new WaitForSeconds(0.5f);
        gameGlobalData.curRoleInfos.hairColorIndex = button.texture_index;
        gameGlobalData.SaveRoleInfos();

        switchAnimation.Dispatch(HairSalonData.Instance.CA_Salon_Mirror01, true);

        if (!isClickAutoColor)
            isClickAutoColor = true;
    }

    public void PaintColor(HairPaintingData pPaintData)
    {
        // Swaps in a temporary 512×512 white brush tinted gray, stamps once at UV (0.5, 0.5), ends
        // the stroke and restores the previous brush held in tempBrush.
        m_PaintColorControl.SetPaintData(pPaintData);
        tempBrush = m_PaintColorControl.PaintKit.CurrentBrush;
        m_PaintColorControl.PaintKit.CurrentBrush = new TallenorMakeupBrush(Texture2D.whiteTexture, new Vector2(512, 512), Color.gray);
        m_PaintColorControl.PaintKit.Paint(new Vector2(0.5f, 0.5f));
        m_PaintColorControl.PaintKit.PaintEnd();
        m_PaintColorControl.PaintKit.CurrentBrush = null;
        m_PaintColorControl.PaintKit.CurrentBrush = tempBrush;
    }
    /// <summary>
    /// Holds the brush in use during the temporary swap in PaintColor and OnItemButtonClick.
    /// </summary>
    ZenmeNia.TallenorMakeupBrush tempBrush;
    public void Show()
    {
        m_ItemScroll.Clear();
        m_SelectedCategoryButton = null;
        if (m_waterControl!=null)
        {
            m_waterControl.SetActive(false);
        }

        HairSalonCategoryButton[] buttons = GetComponentsInChildren<HairSalonCategoryButton>();

        foreach (var button in buttons)
        {
            button.SetUnSeclected();
        }

        // Cancelling first means a tween from an earlier Show does not also slide the panel or run
        // its completion.
        LeanTween.cancel(this.gameObject);
        LeanTween.moveLocalX(this.gameObject, 0f, 0.5f).setOnComplete(() =>
        {
            // The completion callback needs at least one active category button, since it indexes
            // buttons[0].
            HairSalonData.Instance.canDrag = true;

            OnCategoryClick(buttons[0]);
            m_RotateControl.Show();
            AddButton();
        });

        // These lines run at once, before the slide ends. They initialise the paint control with
        // texture 0, repaint any saved colour and switch from posing to rotation.
        m_PaintColorControl.Init(m_RoleControl.HairRenderer, 0);
        HairPaintingData paintData = HairColorData.Instance.GetPaintData(gameGlobalData.curRoleInfos.hairColorIndex);
        if (paintData != null)
        {
            PaintColor(paintData);
        }

        m_RoleControl.SetPoseEnable(false);
        m_RotateControl.SetRotateEnable(true);
    }

    public void RecordPaintColorIndex ()
    {
        
        // Requires a manual colour to have been picked, since m_PaintData is null until then. It
        // writes the same field HairAutoColor saves.
        gameGlobalData.curRoleInfos.hairColorIndex = m_PaintData.index;
        gameGlobalData.SaveRoleInfos();
    }
}
