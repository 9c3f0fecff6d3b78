/*
 * Applies appearance to a role entity, namely dress items, skin colour, head size blend shapes,
 * hair colour and eye and brow makeup. Values come from GameGlobalData, either a role's basic info
 * or stored player info. Several setters also write the value into curRoleInfos and save it,
 * controlled by their isCurrentRole flag. The three-argument SetRoleData passes its isBaiscInfo
 * flag as that flag, so the basic path saves and the other path does not. The two-argument
 * overload only applies visuals.
 */
using UnityEngine;
using ZenmeNia;
using Game;

public class ShapingRoleData
{
    #region

    [Inject]
    public GameGlobalData gameGlobalData { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    #endregion

    #region  方法
    /// <summary>
    /// Skin colour table indexed by the skin colour value; indexes outside 0 to 3 throw an
    /// IndexOutOfRangeException in SetSkinColor and SetPartSkinColor.
    /// </summary>
    private Color32[] mSkinColor = new Color32[]{
                                                    new Color32(161,152,152,255),
                                                    new Color32(163,153,143,255),
                                                    new Color32(118,82,74,255),
                                                    new Color32(169,143,135,255),
                                                        };
    /// <summary>
    /// 设置人物数据
    /// </summary>
    public void SetRoleData(TallenorRoleEntity tRoleEntity, GameRoleID pRoleID,bool isBaiscInfo = false)
    {
        // With isBaiscInfo the chosen role's basic info is used; otherwise the stored info for
        // Tallenor is used whatever pRoleID is.
        GameRoleDB tCurRoleDB;
        // 基础数据使用基础数据
        if (isBaiscInfo)
        {
            tCurRoleDB = gameGlobalData.roleBasicInfos(pRoleID);
        }
        // 否则使用当前数据
        else
        {
            tCurRoleDB = gameGlobalData.roleInfos(GameRoleID.Tallenor);
        }

        // isBaiscInfo is passed as isCurrentRole, so only the basic path saves skin and hair into
        // curRoleInfos.
        SetSkinColor(tRoleEntity, tCurRoleDB.skincolor, isBaiscInfo);
        SetHeadSize(tRoleEntity, tCurRoleDB.headsize, isBaiscInfo);
        SetHairColor(tRoleEntity, tCurRoleDB.hairColorIndex, isBaiscInfo);

        //这儿开始分开，如果是基本信息，就使用基本信息来设置原始数据
        if (isBaiscInfo)
        {
            //先把原始数据存储下来，避免传参
            MakeupRoleData.Instance.SetData(TallenorMakeupCategory.Eyebrow, gameGlobalData.roleBasicInfos(pRoleID).eyebrow);
            // MakeupRoleData receives the eyebrow and eye colour indexes before
            // ChangeMakeupTexture runs with the same values.
            MakeupRoleData.Instance.SetData(TallenorMakeupCategory.Eyecolor, gameGlobalData.roleBasicInfos(pRoleID).eyeball);

            //再用它来初始化
            MakeupNewControl.ChangeMakeupTexture(tRoleEntity, TallenorMakeupCategory.Eyecolor, gameGlobalData.roleBasicInfos(pRoleID).eyeball);
            MakeupNewControl.ChangeMakeupTexture(tRoleEntity, TallenorMakeupCategory.Eyebrow, gameGlobalData.roleBasicInfos(pRoleID).eyebrow);

            // These two only store and save the indexes in curRoleInfos; the textures were already
            // changed by ChangeMakeupTexture above.
            SetEyeBall(tRoleEntity, gameGlobalData.roleBasicInfos(pRoleID).eyeball);
            SetEyeBrow(tRoleEntity, gameGlobalData.roleBasicInfos(pRoleID).eyebrow);
        }
        else
        {
            //先把原始数据存储下来，避免传参
            MakeupRoleData.Instance.SetData(TallenorMakeupCategory.Eyebrow, gameGlobalData.curRoleInfos.eyebrow);
            // Here MakeupRoleData is filled from curRoleInfos, while the textures below use
            // tCurRoleDB, which is roleInfos(Tallenor).
            MakeupRoleData.Instance.SetData(TallenorMakeupCategory.Eyecolor, gameGlobalData.curRoleInfos.eyeball);

            //再用它来初始化
            MakeupNewControl.ChangeMakeupTexture(tRoleEntity, TallenorMakeupCategory.Eyecolor, tCurRoleDB.eyeball);
            MakeupNewControl.ChangeMakeupTexture(tRoleEntity, TallenorMakeupCategory.Eyebrow, tCurRoleDB.eyebrow);
        }
    }

    /// <summary>
    /// 设置人物数据
    /// </summary>
    /// <param name="tRoleEntity"></param>
    /// <param name="tCurRoleDB"></param>
    public void SetRoleData(TallenorRoleEntity tRoleEntity, GameRoleDB tCurRoleDB)
    {
        // Every setter gets false, so nothing is saved; initCharacter uses this for the previews.
        SetSkinColor(tRoleEntity, tCurRoleDB.skincolor, false);
        SetHeadSize(tRoleEntity, tCurRoleDB.headsize, false);
        SetHairColor(tRoleEntity, tCurRoleDB.hairColorIndex, false);
        MakeupNewControl.ChangeMakeupTexture(tRoleEntity, TallenorMakeupCategory.Eyecolor, tCurRoleDB.eyeball);
        MakeupNewControl.ChangeMakeupTexture(tRoleEntity, TallenorMakeupCategory.Eyebrow, tCurRoleDB.eyebrow);
    }

    /// <summary>
    /// 分配人物换装信息
    /// </summary>
    public void DistributeDress(TallenorRoleEntity tRoleEntity,GameRoleID _ID)
    {
        // Six accessory categories are cleared before the role's list from SelectRoleDressDic is
        // added, so accessories from an earlier dress do not stay on.
        tRoleEntity.Dress.RemoveDressItemByCategory("helmet");
        tRoleEntity.Dress.RemoveDressItemByCategory("hat");
        tRoleEntity.Dress.RemoveDressItemByCategory("accessories");
        tRoleEntity.Dress.RemoveDressItemByCategory("scarfs");
        tRoleEntity.Dress.RemoveDressItemByCategory("gloves");
        tRoleEntity.Dress.RemoveDressItemByCategory("goggles");
        foreach (string item in gameGlobalData.SelectRoleDressDic[_ID])
        {
            tRoleEntity.Dress.AddDressItem(item);
        }
    }
    /// <summary>
    /// 设置皮肤颜色
    /// </summary>
    /// <param name="pRole"></param>
    /// <param name="pIndx"></param>
    public void SetSkinColor(TallenorRoleEntity pRole, int pIndx, bool isCurrentRole = true)
    {
        // Saves the index first, so an out-of-range index is already stored before the colour
        // lookup fails.
        if (isCurrentRole)
        {
            gameGlobalData.curRoleInfos.skincolor = pIndx;
            gameGlobalData.SaveRoleInfos();
        }

        SkinnedMeshRenderer mesh1 = pRole.Body.GetRenderer(TallenorRoleRendererID.Body);
        SkinnedMeshRenderer mesh2 = pRole.Body.GetRenderer(TallenorRoleRendererID.Head);
        Color32 skinColor = mSkinColor[pIndx];
        // The head renderer must exist, while the body renderer is optional and is skipped when
        // null.
        mesh2.material.color = skinColor;
        if (mesh1 != null) mesh1.material.color = skinColor;
    }

    /// <summary>
    /// 设置头大小
    /// </summary>
    /// <param name="pRole"></param>
    /// <param name="pIndx"></param>
    public void SetHeadSize(TallenorRoleEntity pRole, int pIndx, bool isCurrentRole = true)
    {
        SkinnedMeshRenderer headMeshRenderer = pRole.Body.GetRenderer(TallenorRoleRendererID.Head);
        SkinnedMeshRenderer eyelashMeshRenderer = pRole.Body.GetRenderer(TallenorRoleRendererID.Eyelash);
        // Drives head blend shapes 25 to 27 and eyelash shapes 10 to 12. An index of 0 clears all
        // of them. For index 2, head shape 26 and eyelash shape 11 go to 100 and the others go to
        // 0. An index above 3 matches no i, so it also clears all of them.
        if (pIndx == 0)
        {
            for (int i = 1; i <= 3; i++)
            {
                headMeshRenderer.SetBlendShapeWeight((24 + i), 0);
                eyelashMeshRenderer.SetBlendShapeWeight((9 + i), 0);
            }
        }
        else
        {
            for (int i = 1; i <= 3; i++)
            {
                if (pIndx == i)
                {
                    headMeshRenderer.SetBlendShapeWeight((24 + i), 100);
                    eyelashMeshRenderer.SetBlendShapeWeight((9 + i), 100);
                }
                else
                {
                    headMeshRenderer.SetBlendShapeWeight((24 + i), 0);
                    eyelashMeshRenderer.SetBlendShapeWeight((9 + i), 0);
                }
            }
        }
    }

    /// <summary>
    /// 重置头部贴图颜色
    /// </summary>
    public void ResetHeadTexture(TallenorRoleEntity pRole, Color32 pColor)
    {
        GameObject _targetGO = pRole.Body.GetRenderer(TallenorRoleRendererID.Head).gameObject;
        Color32 _defaultColor = new Color32(198, 135, 124, 255);
        // Multiplies the default skin colour by pColor channel by channel with alpha 0. A white
        // pColor gives about (0.776, 0.529, 0.486), and a mid-grey of 128 gives about (0.390,
        // 0.266, 0.244).
        Color _resetColor = new Color(_defaultColor.r / 255.0f * (pColor.r / 255.0f), _defaultColor.g / 255.0f * (pColor.g / 255.0f), _defaultColor.b / 255.0f * (pColor.b / 255.0f), 0f);

        Texture2D _new = TallenorTexture.CreateColorTexture(512, 512, true, TextureFormat.ARGB32, _resetColor);

        SkinnedMeshRenderer _targetSkinnedMeshRenderer = _targetGO.GetComponentInChildren<SkinnedMeshRenderer>();
        // Whatever texture sits in _LayerTex2 is destroyed before the new 512 by 512 texture takes
        // its place.
        if (_targetSkinnedMeshRenderer.material.GetTexture("_LayerTex2") != null)
        {
            GameObject.Destroy(_targetSkinnedMeshRenderer.material.GetTexture("_LayerTex2"));
        }

        _targetSkinnedMeshRenderer.material.SetTexture("_LayerTex2", _new);
    }

    /// <summary>
    /// 設置角色装备
    /// </summary>
    /// <param name="pRole"></param>
    /// <param name="pIndex"></param>
    void SetDress(TallenorRoleEntity pRole, int pIndex)
    {

    }


    /// <summary>
    /// 设置皮肤颜色
    /// </summary>
    /// <param name="render"></param>
    /// <param name="index"></param>
    public void SetPartSkinColor(SkinnedMeshRenderer render, int index)
    {
        // Every material slot on the renderer gets the same table colour, so an index outside 0 to
        // 3 throws before any slot changes.
        Color32 tSkinColor = mSkinColor[index];
        Material[] materials = render.materials;
        for (int i = 0; i < materials.Length; i++)
        {
            materials[i].color = tSkinColor;
        }
    }


    /// <summary>
    /// 设置头发颜色
    /// </summary>
    /// <param name="pRole"></param>
    /// <param name="pIndex"></param>
    public void SetHairColor(TallenorRoleEntity pRole, int pIndex, bool isCurrentRole = true)
    {
        // The hair material is applied before the index is saved, the reverse of SetSkinColor's
        // order.
        HairColorData.Instance.SetHairMaterial(pRole, pIndex);

        if (isCurrentRole)
        {
            gameGlobalData.curRoleInfos.hairColorIndex = pIndex;
            gameGlobalData.SaveRoleInfos();
        }
    }


    /// <summary>
    /// Only records the index in curRoleInfos and saves it; the role's visuals are not changed
    /// here.
    /// </summary>
    public void SetEyeBall(TallenorRoleEntity pRole, int pIndex)
    {
        gameGlobalData.curRoleInfos.eyeball = pIndex;
        gameGlobalData.SaveRoleInfos();
    }

    public void SetEyeBrow(TallenorRoleEntity pRole, int pIndex)
    {
        gameGlobalData.curRoleInfos.eyebrow = pIndex;
        gameGlobalData.SaveRoleInfos();
    }

    #endregion

}
