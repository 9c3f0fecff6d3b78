/*
 * Extends the base makeup control with item clicks and drags, applied-item bookkeeping and
 * feedback. A click paints the chosen item at once. A drag sets the item and lets the base paint
 * flow apply it. Applying an item records it in MakeupRoleData, highlights its button, plays the
 * category effect and a coin sound. Each distinct item painted is also added to m_MakeupHistory.
 * CreateExecutor builds the per-layer painters: PaintTexture categories get brush executors, all
 * others get texture-swap executors. Static helpers set eye and eyebrow textures directly on a
 * role.
 */
using System.Collections.Generic;
using ZenmeNia;
using Game;
using UnityEngine;

public class MakeupNewControl : TallenorMakeupControl
{
	[Inject]
	public MakeupItemClickSignal makeupItemClickSignal { get; set; }

    [Inject]
    public MakeupItemDragStartSignal itemDragStartSignal { get; set; }

	[Inject]
	public GoldUpdateSignal goldUpdateSignal { get; set; }

	/// <summary>
	/// Button shown as selected; SetSelectButton unselects the previous one when it changes.
	/// </summary>
	private MakeupItemButton m_SelectedButton;

	/// <summary>
	/// Set at drag start and read when painting starts, so it must be set before PlayPaintEffect.
	/// </summary>
	private MakeupItemButton m_CurDragButton;

	[SerializeField]
	private MakeupEffectControl m_EffectControl;

	[SerializeField]
	private GameMakeupUIControl m_UIControl;

	/// <summary>
	/// Limits the face-effect coin sound to its first occurrence.
	/// </summary>
	public bool one = true;

	protected override void AddListeners()
	{
		base.AddListeners();

		makeupItemClickSignal.AddListener(OnMakeupItemClick);
        itemDragStartSignal.AddListener(OnItemDragStart);
	}

	protected override void RemoveListeners()
	{
		base.RemoveListeners();

		makeupItemClickSignal.RemoveListener(OnMakeupItemClick);
        itemDragStartSignal.RemoveListener(OnItemDragStart);
	}

	public void OnMakeupItemClick(MakeupItemButton button)
	{
		// The item data is set before the checks so the current executor matches this item. An
		// item already recorded in MakeupRoleData is not painted again.
		SetItemData(button.MakeupItemData);
		if (m_CurrControlExecutor == null)
			return;
		if (MakeupRoleData.Instance.ContainsData(button.MakeupItemData))
			return;

		m_CurrControlExecutor.PaintDirectly();
		PlayPaintEndEffect();

		OnItemButtonWork(button);
	}

    private void OnItemDragStart(MakeupItemButton button)
    {
        m_CurDragButton = button;
        SetItemData(button.MakeupItemData);
    }

    public override void PlayPaintEffect()
    {
        base.PlayPaintEffect();
        // Any finger hint stops as soon as painting starts.
        GetComponentInChildren<MakeupGuideControl>().StopFinger();
        if (m_CurrCategoryData.PaintData.paintType == TallenorMakeupPaintType.PaintTexture)
        {
            // For brush categories the dragged item is recorded when painting starts, not on
            // release.
            OnItemButtonWork(m_CurDragButton);
        }
    }

    public override void PlayPaintEndEffect()
    {
        base.PlayPaintEndEffect();
		if(m_CurrCategoryData.PaintData.paintType == TallenorMakeupPaintType.PaintTexture)
		{
			TallenorAudio.PlaySound(Game.TallenorAudioID.Open_Coins, false);
		}
        // Builds a key from category and one-based index; Cheek with index 4 gives "Cheek_005".
        string makeupPrefix = string.Format(m_CurrItemData.Category.ToString() + "_{0:D3}", m_CurrItemData.m_Index + 1);
        if (!m_MakeupHistory.Contains(makeupPrefix))
        {
            m_MakeupHistory.Add(makeupPrefix);
            // Fires only when the third distinct key is added, so the tween plays once.
            if (m_MakeupHistory.Count == 3)
            {
                GetComponentInChildren<TallenorUITweenScaleButton>().PlayTweenScale();
            }
        }
    }

    protected override void  PlayFaceEffect()
    {
        base.PlayFaceEffect();
        if(one)
        {
            one = false;
            TallenorAudio.PlaySound(Game.TallenorAudioID.Open_Coins);
        }
        
    }

	public static void SetRandomEye(TallenorRoleEntity role)
	{
		Material eyeBallMaterial = role.Body.GetRenderer(TallenorRoleRendererID.EyeBall).material;
		// Random.Range with ints excludes 10, so after +1 the suffix runs from 001 to 010.
		string texturePath = string.Format("texture/eye/eyecolor_{0:d3}", Random.Range(0, 10) + 1);
		eyeBallMaterial.mainTexture = Resources.Load<Texture2D>(texturePath);
	}

	public static void SetRandomEyebrow(TallenorRoleEntity role)
	{
		Material eyeBallMaterial = role.Body.GetRenderer(TallenorRoleRendererID.EyeBrow).material;
		string texturePath = string.Format("texture/eyebrow/eyebrow_{0:d3}", Random.Range(0, 10) + 1);
		eyeBallMaterial.mainTexture = Resources.Load<Texture2D>(texturePath);
	}

    public bool IsRoleMakeuped()
    {
        Debug.LogError(m_MakeupHistory.Count);
        // True once at least one distinct item has been painted; the count is also written to the
        // error log.
        return m_MakeupHistory.Count != 0;
    }

    public Dictionary<TallenorMakeupPaintLayer, TallenorMakeupControlExecutorBase> CurControlExecutorDic
    {
        get
        {
            return ControlExecutorDic;
        }
    }

    public void SetCurDragButton(MakeupItemButton button)
    {
        m_CurDragButton = button;
        SetItemData(button.MakeupItemData);
    }

    private void OnItemButtonWork(MakeupItemButton button)
    {
        // This guard keeps repeated applications of the same item from replaying the effect and
        // sound.
        if (MakeupRoleData.Instance.ContainsData(button.MakeupItemData))
            return;

        MakeupRoleData.Instance.SetData(button.MakeupItemData);
        SetSelectButton(button);
        
        m_EffectControl.Play(button.MakeupItemData.Category);
        TallenorAudio.PlaySound(TallenorAudioID.Open_Coins);
    }

    public void SetSelectButton(MakeupItemButton button)
    {
        // The new button is selected first, and reselecting the same button never unselects it.
        button.SetSelected();

        if (m_SelectedButton != null && m_SelectedButton != button)
        {
            m_SelectedButton.SetUnselected();
        }

        m_SelectedButton = button;
    }

	protected override void OnClear(TallenorMakeupCategory _category)
	{
        // Index 0 counts as the cleared state, so clearing an already cleared category does
        // nothing.
        if (MakeupRoleData.Instance.ContainsData(_category, 0)) return;

        base.OnClear(_category);
        MakeupRoleData.Instance.SetData(_category, 0);

        // Reselects whatever button the UI control reports as selected, keeping the highlight
        // consistent after a clear.
        if (m_UIControl.SelectButton != null)
            SetSelectButton(m_UIControl.SelectButton);

        m_EffectControl.Play(_category);
	}

    public static void ChangeMakeupTexture(TallenorRoleEntity pRole, TallenorMakeupCategory category, int pIndx)
    {
        Texture texture;
        Material material;
        if(category == TallenorMakeupCategory.Eyebrow)
        {
            SkinnedMeshRenderer renderer = pRole.Body.GetRenderer(TallenorRoleRendererID.EyeBrow);
            material = renderer.material;
            // The index is used without an offset, so pIndx 1 loads "_001", and the loaded texture
            // is instantiated as a copy. Categories other than Eyebrow all go to the eyeball
            // renderer.
            texture = Instantiate<Texture>(Resources.Load<Texture>(string.Format("texture/eyebrow/eyebrow_{0:d3}", pIndx)));
        }
        else
        {
            SkinnedMeshRenderer renderer = pRole.Body.GetRenderer(TallenorRoleRendererID.EyeBall);
            material = renderer.material;
            texture = Instantiate<Texture>(Resources.Load<Texture>(string.Format("texture/eyecolor/eyecolor_{0:d3}", pIndx)));
        }
        material.mainTexture = texture;
    }

    public void ClearAll()
    {
        // Eye and eyebrow layers are reset to their base texture, and the UI's selected item is
        // written into MakeupRoleData. Every other layer has both canvas layers 0 and 1 cleared.
        foreach (var controlExecutor in ControlExecutorDic)
        {
            if (controlExecutor.Key == TallenorMakeupPaintLayer.Eye ||
                controlExecutor.Key == TallenorMakeupPaintLayer.EyeBrow)
            {
                // The cast assumes Eye and EyeBrow executors are TallenorMakeupControlChange, which
                // CreateExecutor produces whenever their paint type isn't PaintTexture.
                var changeExecutor = (TallenorMakeupControlChange)controlExecutor.Value;
                changeExecutor.ResetTexture();
                if (m_UIControl.SelectButton != null)
                {
                    SetSelectButton(m_UIControl.SelectButton);
                    MakeupRoleData.Instance.SetData(m_UIControl.SelectButton.MakeupItemData.Category, m_UIControl.SelectButton.MakeupItemData.m_Index);
                }
            }
            else
            {
                controlExecutor.Value.PaintKit.SetCurrentCanvasLayer(0);
                controlExecutor.Value.ClearPatting();
                controlExecutor.Value.PaintKit.SetCurrentCanvasLayer(1);
                controlExecutor.Value.ClearPatting();
                // Clearing leaves canvas layer 1 active, so the current brush executor is switched
                // back to its category's paint layer before painting continues.
                if (m_CurrControlExecutor == controlExecutor.Value
                    && m_CurrCategoryData.PaintData is TallenorMakeupCategoryPaintData_PaintTexture)
                {
                    int paintLayerId = ((TallenorMakeupCategoryPaintData_PaintTexture)m_CurrCategoryData.PaintData).paintLayerId;
                    m_CurrControlExecutor.PaintKit.SetCurrentCanvasLayer(paintLayerId);
                }
                    
            }
        }
    }

    protected override TallenorMakeupControlExecutorBase CreateExecutor(TallenorMakeupCategoryData categoryData, TallenorRoleBody body)
	{
		GameObject go = null;
		string paintMaterialPropertyName = string.Empty;

		Texture2D faceTexture = null;
		bool is_faceTexture_editable = false;
		bool needToBeReplaced = true;
		CCPaintMode mixMode = CCPaintMode.MixOrigin;

		// The renderer chosen below and this material property together decide what the executor
		// paints on.
		paintMaterialPropertyName = MakeupData.GetMaterialProperty(categoryData.PaintLayer);

		switch (categoryData.PaintLayer)
		{
			case TallenorMakeupPaintLayer.Eye:
				go = body.GetRenderer(Game.TallenorRoleRendererID.EyeBall).gameObject;
				break;
			case TallenorMakeupPaintLayer.EyeLash:
				go = body.GetRenderer(Game.TallenorRoleRendererID.Eyelash).gameObject;
				// Eyelashes are painted without replacing the texture and without mixing the
				// original.
				needToBeReplaced = false;
				mixMode = CCPaintMode.NonMixOrigin;
				break;
			case TallenorMakeupPaintLayer.Head:
				go = body.GetRenderer(Game.TallenorRoleRendererID.Head).gameObject;
				break;
			case TallenorMakeupPaintLayer.Head_Layer1:
				go = body.GetRenderer(Game.TallenorRoleRendererID.Head).gameObject;
				break;
			case TallenorMakeupPaintLayer.Head_Layer2:
				go = body.GetRenderer(Game.TallenorRoleRendererID.Head).gameObject;
				// Only Head_Layer2 marks the face texture editable. faceTexture stays null for
				// every layer here.
				is_faceTexture_editable = true;
				break;
			default:
				go = body.GetRenderer(Game.TallenorRoleRendererID.Head).gameObject;
				break;
		}

		TallenorMakeupControlExecutorBase controlExecutor = null;
		TallenorMakeupPaintType paintType = categoryData.PaintData.paintType;
		switch (paintType)
		{
			case TallenorMakeupPaintType.PaintTexture:
				TallenorMakeupCategoryPaintData_PaintTexture paintTextureData = (TallenorMakeupCategoryPaintData_PaintTexture)categoryData.PaintData;
				if (paintTextureData.paintBlendColor)
				{
					controlExecutor = new TallenorMakeupControlPaintBlendColor(go, paintMaterialPropertyName, needToBeReplaced, faceTexture, is_faceTexture_editable);
				}
				else
				{
					controlExecutor = new TallenorMakeupControlPaint(go, paintMaterialPropertyName, needToBeReplaced, faceTexture, is_faceTexture_editable);
				}
				controlExecutor.PaintKit.SetMixMode(mixMode);
				break;
			default:
				// Every non-brush paint type becomes a texture-swap executor, which ClearAll
				// relies on for the Eye and EyeBrow layers.
				controlExecutor = new TallenorMakeupControlChange(go, paintMaterialPropertyName, needToBeReplaced);
				break;
		}
		return controlExecutor;
	}
}
