// The start: plays Unity's part (the build's scene list, the frame loop, the screen and the finger) and nothing more.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Game;
using Game.DIY;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using ZenmeNia;

public static class Program
{
    public static int Main(string[] args)
    {
        int dataArg = Array.IndexOf(args, "--data");
        StubEngine.PersistentDataPath = Path.GetFullPath(dataArg >= 0 ? args[dataArg + 1] : "player-data");
        Directory.CreateDirectory(StubEngine.PersistentDataPath);
        RegisterScenes();
        SceneManager.LoadScene(0);
        StubEngine.Frame();

        string line;
        while (!StubEngine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Words are split at spaces; a part in double quotes holds its spaces.
            string[] words = Regex.Matches(line, "(?:\"[^\"]*\"|[^\\s\"])+").Cast<Match>().Select(m => m.Value.Replace("\"", "")).ToArray();
            if (words.Length == 0)
            {
                continue;
            }
            try
            {
                if (!Run(words))
                {
                    break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
            }
        }
        Console.WriteLine(StubEngine.Errors.Count + " errors logged");
        return 0;
    }

    // The build's scene list: 0 the start-up object, 1 the game's root, then one scene per scene name the game loads.
    public static void RegisterScenes()
    {
        StubEngine.AddScene("Startup", typeof(GameStartup));
        StubEngine.AddScene("Root", typeof(GameRoot));
        StubEngine.AddScene("Cover", typeof(GameCoverSceneManage));
        // The cover holds its logo and the Start button's group hidden until the age gate is passed, and the button that replays the intro.
        StubEngine.AddSceneData(typeof(GameCoverSceneManage), "{\"m_Logo\":{\"$active\":false},\"m_BtnStart\":{\"m_ButtonKey\":\"btnCoverPageStart\",\"$parent\":{\"$name\":\"Start\",\"$active\":false}},"
            + "\"m_IntroButton\":{\"$type\":\"TallenorUINormalButton\",\"m_ButtonKey\":\"Intro\"}}");
        // The Map's entry button of the sold hair salon, which it greys while locked.
        StubEngine.AddScene(TallenorMainController.GetSceneName(TallenorSceneID.Map), typeof(GameMapSceneModule),
            new object[] { typeof(GameMapSceneManager), new[] { typeof(SceneEnterButton), typeof(UnityEngine.UI.Image) } },
            typeof(Game.DIY.Request.DIYRequestSystem), typeof(Game.DIY.Request.DIYRequestBadge), typeof(GameDummyMapCameraController));
        // Its DIY entries, each the "DIY" button with its own scene type: the free workshop (Top) and the sold dress, greyed while locked; its tutorial focus and
        // hand, hidden until a guide shows them, and its order button, where the order guide points and which it clicks.
        StubEngine.AddSceneData(typeof(GameMapSceneManager), "{\"$children\":[{\"$type\":\"DIYSceneEnterButton\",\"$name\":\"DIY\",\"_sceneId\":\"DIY\"},"
            + "{\"$type\":\"DIYSceneEnterButton\",\"$name\":\"DIYDress\",\"m_ButtonKey\":\"DIY\",\"_sceneId\":\"DIY\",\"_diySceneType\":\"Dress\",\"$children\":[{\"$type\":\"Image\"}]}],"
            + "\"_sceneLockButton\":[null],\"_diySceneLockButton\":[\"DIYDress\"],"
            + "\"focusUIParent\":{\"$active\":false},\"handTipParent\":{\"$active\":false},"
            + "\"orderTrans\":{\"$children\":[{\"$type\":\"TallenorUINormalButton\",\"$name\":\"Map_Btn_Order\",\"m_ButtonID\":\"Map_Btn_Order\",\"m_UseButtonID\":true}]}}");
        StubEngine.AddSceneData(typeof(SceneEnterButton), "{\"_sceneId\":\"Hairsalon\"}");
        StubEngine.AddScene(TallenorMainController.GetSceneName(TallenorSceneID.Intro), typeof(IntroSceneModule), typeof(IntroSceneManager));
        // The intro's idea bubble prefab carries its popup, which grows it in and destroys it.
        StubEngine.AddPrefab("intro_idea", "{\"$type\":\"IntroIdeaPopup\"}");
        StubEngine.AddScene(TallenorMainController.GetSceneName(TallenorSceneID.DIY), typeof(DIYSceneModule),
            new[] { typeof(DIYSceneManager), typeof(DIYStepStyle), typeof(DIYStepCut), typeof(DIYStepPattern), typeof(DIYStepPatternCustom), typeof(DIYStepSticker), typeof(DIYStepPaint), typeof(DIYStepDecoration) },
            typeof(CameraCutscene.CutsceneControl),
            typeof(Game.DIY.Video.DIYVideoRecorder), typeof(Game.DIY.Request.DIYRequestReminder));
        // The DIY scene's dress places (Rough, Final) and camera points (Style .. Decoration) for each scene type it offers.
        string diyPoints = "\"_items\":[{\"_itemType\":0},{\"_itemType\":1}],\"_cameraPointsTrans\":[{\"_point\":0},{\"_point\":1},{\"_point\":2},{\"_point\":3},{\"_point\":4},{\"_point\":5},{\"_point\":6}]";
        // The workshop's scene camera is the scene's main camera; its step buttons, each on its show-or-hide group: Prev, Next and Clean.
        StubEngine.AddSceneData(typeof(DIYSceneManager), "{\"_targetGroup\":{\"_sceneCamera\":{\"$tag\":\"MainCamera\"}},"
            + string.Join(",", new[] { "_prevButton:DIY_StepPrev", "_nextButton:DIY_StepNext", "_cleanButton:DIY_StepCleanContent" }.Select(b => b.Split(':'))
                .Select(b => "\"" + b[0] + "\":{\"$type\":\"TallenorTweenShowOrHide\",\"$with\":{\"$type\":\"TallenorUINormalButton\",\"m_ButtonID\":\"" + b[1] + "\",\"m_UseButtonID\":true}}")) + "}");
        StubEngine.AddSceneData(typeof(DIYSceneTargetGroup), "{\"_sceneSceneTargets\":[{\"_sceneType\":2," + diyPoints + "},{\"_sceneType\":3," + diyPoints + "}]}");
        // Each DIY step's list panel stands at the right of the screen, beside the dress.
        foreach (Type step in new[] { typeof(DIYStepStyle), typeof(DIYStepPatternOwner), typeof(DIYStepPaint), typeof(DIYStepDecoration) })
        {
            StubEngine.AddSceneData(step, "{\"_uiPrefabGo\":{\"$type\":\"DIYStepUIControl\",\"$position\":[700,0]}}");
        }
        // The Custom step's own buttons, which its list shows first: the drawing board, the album and the camera.
        StubEngine.AddSceneData(typeof(DIYStepPatternCustom), "{\"_customizedButtonPrefabs\":[" + Buttons("DIY_PatternDrawing", "DIY_PatternAlbum", "DIY_PatternShoot") + "]}");
        // The guide's mask and hand, and the video panel's hand on its post button, hidden until a guide shows them.
        StubEngine.AddSceneData(typeof(FTUEGuideControl), "{\"m_ftueMask\":{\"$active\":false},\"m_HandClick\":{\"$active\":false}}");
        StubEngine.AddSceneData(typeof(Game.DIY.Video.DIYVideoUIPanel), "{\"m_HandClick_post\":{\"$active\":false}}");
        // A follower's avatar on the order panel switches the panel to that follower's order.
        StubEngine.AddSceneData(typeof(Game.DIY.Request.DIYRequestFollowerAvatar), "{\"m_ButtonID\":\"DIY_Request_Avatar\",\"m_UseButtonID\":true}");
        StubEngine.AddSceneData(typeof(HairPaintGuide), "{\"m_PathTrans\":[null,null,null,null]}");
        // The cut-scene rig of the DIY and DIYVideo scenes: its fade transitions, the ids the video's effects name.
        StubEngine.AddSceneData(typeof(CameraCutscene.CutsceneControl), "{\"_fadeTransitions\":[{\"_id\":\"transition_fade\",\"_duration\":1.0},{\"_id\":\"transition_sparkle\",\"_duration\":1.0}]}");
        StubEngine.AddScene(TallenorMainController.GetSceneName(TallenorSceneID.DressupDesigner), typeof(GameDressUpSceneModule), typeof(GameDressupSceneManage));
        StubEngine.AddScene(TallenorMainController.GetSceneName(TallenorSceneID.Makeup), typeof(GameMakeupSceneFaceModule), typeof(GameMakeupFaceAndEyeSceneManage));
        // Its main camera at the far view (the manager's own far position), facing the role.
        StubEngine.AddSceneData(typeof(GameMakeupFaceAndEyeSceneManage), "{\"$children\":[{\"$type\":\"Camera\",\"$name\":\"Main Camera\",\"$tag\":\"MainCamera\",\"$position\":[-0.06,1.57,0.81],\"$rotation\":[0,180,0]}]}");
        // The guide's five far-view hint targets (eyebrow, eyes, cheek, lips, painting's first).
        StubEngine.AddSceneData(typeof(MakeupGuideControl), "{\"m_FarPos\":[null,null,null,null,null]}");
        // The role's model: its head carries the collider a makeup stroke finds, and the face's areas the eraser touches (cheek, eye,
        // mouth and the whole face, MakeupClearTag's order) just behind its upper, middle and lower parts.
        StubEngine.AddPrefab("role/tallenor", "{\"$children\":[{\"$type\":\"Animator\",\"$name\":\"model\",\"$children\":[{\"$type\":\"SkinnedMeshRenderer\",\"$name\":\"head\",\"$position\":[0,1.57,0],"
            + "\"$with\":{\"$type\":\"MeshCollider\"},\"$children\":[" + string.Join(",", new[] { "Cheek:0:0", "Eye:1:0.25", "Mouth:2:-0.25", "Face:3:0" }.Select(area => area.Split(':'))
                .Select(area => "{\"$type\":\"MakeupClearColliderTag\",\"$name\":\"" + area[0] + "\",\"tag\":" + area[1] + ",\"$position\":[0," + area[2] + ",-0.6],\"$with\":{\"$type\":\"BoxCollider\"}}")) + "]}]}]}");
        // The makeup's lists (categories, items) are the contents of their scroll views; the items' list stands at the right of the screen, beside the face.
        StubEngine.AddSceneData(typeof(TallenorScrollControl), "{\"m_ScrollRect\":{\"$size\":[240,1000],\"m_Content\":{\"$type\":\"GridLayoutGroup\"}},\"m_GridGroup\":\"m_ScrollRect/m_Content\"}");
        StubEngine.AddSceneData(typeof(GameMakeupUIControl), "{\"m_ItemScroll\":{\"$position\":[700,0]}}");
        // The makeup item prefabs, each with its lock below the button and the brush's tip in the image the finger drags.
        StubEngine.AddSceneData(typeof(MakeupItemButton), "{\"m_PaintTrans\":{\"$parent\":\"m_DragTrans\"}}");
        foreach (string item in new[] { "Cheek", "Lipgloss", "Lipstick", "Painting", "EyeShadow", "EyeLine", "EyeLash", "Eyebrow", "EyeColor" })
        {
            StubEngine.AddPrefab("prefabs/Makeup_Item_" + item, "{\"$children\":[{\"$type\":\"GameButtonStateControl\",\"$name\":\"State\"}]}");
        }
        // The salon's role holds the step machine, the styling panel and the turning control, which all point at it as the manager does.
        StubEngine.AddScene(TallenorMainController.GetSceneName(TallenorSceneID.Hairsalon), typeof(HairsalonSceneModule), typeof(HairsalonSceneManager),
            new object[] { typeof(HairSalonRoleControl), typeof(HairSalonAllItemView), typeof(HairSalonUIControl), typeof(HairSalonRotateControl) });
        const string salonRole = "\"HairSalonRoleControl\"", salonUI = "\"HairSalonRoleControl/HairSalonUIControl\"";
        StubEngine.AddSceneData(typeof(HairsalonSceneManager), "{\"m_HairRoleControl\":" + salonRole + "}");
        // The role's lather patches over the hair, which the wash tools look for below the role.
        StubEngine.AddSceneData(typeof(HairSalonRoleControl), "{\"$children\":[{\"$type\":\"HairsalonWaterControl\",\"$name\":\"WaterControl\",\"$children\":["
            + "{\"$type\":\"HairsalonWaterItem\",\"$name\":\"Water1\",\"index\":1,\"$position\":[-60,120]},{\"$type\":\"HairsalonWaterItem\",\"$name\":\"Water2\",\"index\":2,\"$position\":[60,120]}]}]}");
        // The step machine's tool panel per step (hidden until its step), the first tool the scissors with its four cut hints.
        StubEngine.AddSceneData(typeof(HairSalonAllItemView), "{\"m_RoleControl\":" + salonRole + ",\"m_RightUIControl\":" + salonUI + ",\"$children\":["
            + string.Join(",", new[] { "Scissors", "Shampoo", "Shower", "Direr", "Curler" }.Select(step => "{\"$type\":\"HairsalonCategoryTag\",\"$name\":\"" + step
                + "\",\"category\":\"" + step + "\",\"$active\":false,\"$children\":[{\"$type\":\"HairSalon" + step + "View\"}]}")) + "]}");
        StubEngine.AddSceneData(typeof(HairSalonScissorsView), "{\"tips\":[null,null,null,null]}");
        // The wash tools move themselves with the finger, their tip with them, over the role's patches; the curler's three lock colours.
        foreach (Type tool in new[] { typeof(HairSalonShampooView), typeof(HairSalonShowerView), typeof(HairSalonDirerView) })
        {
            StubEngine.AddSceneData(tool, "{\"m_DragTrans\":\"HairSalonRoleControl/HairSalonAllItemView/" + tool.Name.Substring(9, tool.Name.Length - 13) + "/" + tool.Name
                + "\",\"m_WaterControl\":\"HairSalonRoleControl/WaterControl\"}");
        }
        StubEngine.AddSceneData(typeof(HairSalonCurlerView), "{\"mats\":[{},{},{}]}");
        // The dye brush and the turning control look through the scene's main camera.
        const string salonCamera = "\"HairSalonRoleControl/HairSalonUIControl/m_MainCamera/Main Camera\"";
        StubEngine.AddSceneData(typeof(HairPaintColorControl), "{\"m_Camera\":" + salonCamera + "}");
        // The styling panel: the main camera on the rig its tabs move, its three tabs (styles, hand dye and auto dye); it hides the patches when it shows.
        StubEngine.AddSceneData(typeof(HairSalonUIControl), "{\"m_MainCamera\":{\"$position\":[0.08,1.219,-0.995],\"$children\":[{\"$type\":\"Camera\",\"$name\":\"Main Camera\",\"$tag\":\"MainCamera\",\"$position\":[0,0,-2]}]},"
            + "\"m_RoleControl\":" + salonRole + ",\"m_RotateControl\":\"HairSalonRoleControl/HairSalonRotateControl\",\"m_waterControl\":\"HairSalonRoleControl/WaterControl\",\"$children\":["
            + string.Join(",", new[] { "HairDress", "HairColor", "HairColorAuto" }.Select(tab => "{\"$type\":\"HairSalonCategoryButton\",\"$name\":\"" + tab + "\",\"category\":\"" + tab + "\"}")) + "]}");
        StubEngine.AddSceneData(typeof(HairSalonRotateControl), "{\"m_RoleControl\":" + salonRole + ",\"m_UIControl\":" + salonUI
            + ",\"m_PaintControl\":\"HairSalonRoleControl/HairSalonUIControl/m_PaintColorControl\",\"_mainCamera\":" + salonCamera + "}");
        StubEngine.AddScene(TallenorMainController.GetSceneName(TallenorSceneID.Contest), typeof(ContestSceneModule), typeof(ContestSceneManager));
        // The contest's step prefabs: the stage cards (free, normal, VIP, whose reward and vote labels sit on panels of their own); the vote with its
        // five round hearts, its score labels on their panels, its pick and next buttons and its stars (the likes it gives fly to its counter from
        // its temp gold root); the result with its stars, its three countdown sprites, its three places (each with its three rank marks) and the
        // fans target in its rank button.
        StubEngine.AddPrefab("UIPrefabs/Prefab_SelectTheme", "{\"$children\":[{\"$type\":\"ContestStageItemView\",\"$name\":\"StageFree\",\"type\":0},"
            + "{\"$type\":\"ContestStageItemView\",\"$name\":\"StageNormal\",\"type\":1},{\"$type\":\"ContestStageItemView\",\"$name\":\"StageVIP\",\"type\":2,"
            + "\"txtRewardGold\":{\"$parent\":\"RewardPanel\"},\"txtVote\":{\"$parent\":\"VotePanel\"}}]}");
        StubEngine.AddPrefab("UIPrefabs/Prefab_Vote", "{\"$type\":\"ContestVoteView\",\"m_ProgressImages\":[{},{},{},{},{}],"
            + "\"txtLeftScore\":{\"$parent\":\"LeftScore\"},\"txtRightScore\":{\"$parent\":\"RightScore\"},\"btnNext\":{\"$type\":\"TallenorUINormalButton\",\"m_ButtonKey\":\"btnVoteNext\"},"
            + "\"btnLeft\":{\"$type\":\"TallenorUITweenScaleButton\",\"m_ButtonKey\":\"btnVoteLeft\"},\"btnRight\":{\"$type\":\"TallenorUITweenScaleButton\",\"m_ButtonKey\":\"btnVoteRight\"},"
            + "\"$children\":[{\"$type\":\"GoldAddStarControl\"}],\"m_tempGoldRoot\":\"GoldAddStarControl/StarTempRoot\"}");
        StubEngine.AddPrefab("UIPrefabs/Prefab_Result", "{\"$type\":\"ContestResultView\",\"$children\":[{\"$type\":\"GoldAddStarControl\"}],\"_countDown\":[null,null,null],"
            + "\"items\":[" + string.Join(",", Enumerable.Range(0, 3).Select(i => "{\"m_Index\":" + i + ",\"imgRanks\":[null,null,null]}")) + "],"
            + "\"rankControl\":{},\"m_FansTarget\":{\"$parent\":\"rankControl\"}}");
        // The bonus panel's OK is the scene's Ready button, which also closes the panel through its onClick; its buttons to the styling rooms.
        StubEngine.AddSceneData(typeof(ContestBonusPanel), "{\"btnOK\":{\"m_ButtonKey\":\"btnBounsReady\",\"$onClick\":\"OnBtnOKClick\"},\"$children\":[" + Buttons("btnBonusDU", "btnBonusMU", "btnBonusHair") + "]}");
        // The scene's photo factory and its three phone animations (a VIP catwalk's phone poses); the catwalk with its progress bar on a panel of its own, its take-photo button, the three shot
        // thumbnails (photo keys 1 to 3), the three big photos to pick from and the next button shown at the first pick; the filter and sticker
        // step's buttons and the photo's corners for the download.
        StubEngine.AddSceneData(typeof(ContestSceneManager), "{\"m_FactoryPhoto\":{\"$type\":\"ContestPhotoFactoryView\"},\"m_PhoneAnimations\":[{},{},{}]}");
        StubEngine.AddPrefab("UIPrefabs/Prefab_Contest", "{\"$type\":\"ContestCatwalkView\",\"CatwalkProgressImage\":{\"$parent\":\"CatwalkProgress\"},"
            + "\"takePhotoButton\":{\"$type\":\"TallenorUINormalButton\",\"m_ButtonKey\":\"TakePhoto\"},"
            + "\"m_SmallPhotos\":[" + string.Join(",", Enumerable.Range(1, 3).Select(i => "{\"$type\":\"ContestCatwalkPhotoItemView\",\"index\":" + i + "}")) + "],"
            + "\"m_BigPhotos\":[" + string.Join(",", Enumerable.Range(1, 3).Select(i => "{\"$type\":\"TallenorUISelectableButton\",\"m_ButtonKey\":\"btnSelectPhoto" + i
                + "\",\"$children\":[{\"$type\":\"UnityEngine.UI.Image\",\"$name\":\"content\"}]}")) + "],"
            + "\"m_btnNext\":{\"$type\":\"TallenorUINormalButton\",\"m_ButtonKey\":\"btnSelectPhotoNext\",\"$active\":false}}");
        StubEngine.AddPrefab("UIPrefabs/Prefab_FilterSticker", "{\"$type\":\"ContestFilterStickerView\",\"m_btnDownload\":{\"$type\":\"TallenorUINormalButton\",\"m_ButtonKey\":\"btnDownload\"},"
            + "\"m_btnFilterNext\":{\"m_ButtonKey\":\"btnFilterNext\"},\"m_btnStickerNext\":{\"m_ButtonKey\":\"btnStickerNext\"},\"m_EndPos\":{\"$position\":[292,316]}}");
        // The video popup prefab: its close button, and the processor that presses it at the back key.
        StubEngine.AddPrefab("video/diy_video_popup", "{\"$type\":\"DIYVideoUIPopup\",\"_closeButton\":{\"m_ButtonID\":\"DIY_VideoPopupClose\",\"m_UseButtonID\":true},"
            + "\"$with\":{\"$type\":\"DIYBackButtonProcessor\",\"_ownerEntity\":null}}");
        StubEngine.AddScene("DIYVideo", typeof(Game.DIY.Video.DIYVideoPlayer), typeof(CameraCutscene.CutsceneControl));
        // The video avatar's animation models and the clips each holds.
        StubEngine.AddAssets("video/anim/avatar_pose", "avatar_pose_01", "avatar_pose_02");
        StubEngine.AddAssets("video/anim/avatar_walk", "avatar_walk_01");
        // The rank popup prefab's rename and close buttons and its rows, one a leaderboard place (the six rivals and the player), each with its video button and tip.
        StubEngine.AddPrefab("RankPopup", "{\"$type\":\"RankPopupControl\",\"$children\":[" + Buttons("rank_set_name", "popup_close_rank") + "],\"grid\":{\"$children\":["
            + string.Join(",", Enumerable.Range(0, 7).Select(i => "{\"$type\":\"RankItemControl\",\"$name\":\"row" + i + "\",\"$children\":[{\"$type\":\"GameUINormalButton\",\"$name\":\"Video\",\"$children\":[{\"$type\":\"Transform\",\"$name\":\"tip\"}]}]}")) + "]}}");
        // The role picker prefab's selection marks and buttons, one a preset model.
        StubEngine.AddSceneData(typeof(RoleSelectPopupControl), "{\"selectSprites\":[null,null,null,null],\"nameSelectSprites\":[null,null,null,null],"
            + "\"$children\":[" + Buttons("character1", "character2", "character3", "character4") + "]}");
        // The drawing board prefab: its picture to the right of the tools (tiled line, background colour, tiled stamp), brush sizes and
        // its Ok, Clean, Undo and Redo buttons.
        StubEngine.AddSceneData(typeof(DrawingBoard.DrawingManager), "{\"_contentArea\":{\"$position\":[400,0]},"
            + "\"_toolGrid\":{\"$children\":["
            + "{\"$type\":\"DrawingLineTool\",\"$name\":\"Line\",\"DrawerPrefab\":{\"$type\":\"DrawingTileDrawer\",\"_tileDrawerPrefab\":{\"$type\":\"DrawingLineDrawer\"}}},"
            + "{\"$type\":\"DrawingColorTool\",\"$name\":\"Color\",\"DrawerPrefab\":{\"$type\":\"DrawingAreaDrawer\",\"_useThickness\":false}},"
            + "{\"$type\":\"DrawingStampTool\",\"$name\":\"Stamp\",\"StampSpriteAssetPaths\":[\"diy/drawing_board/stamp_0\",\"diy/drawing_board/stamp_1\"],"
            + "\"ContentPrefab\":{\"_indicatorImages\":[{},{},{}]},\"DrawerPrefab\":{\"$type\":\"DrawingTileDrawer\",\"_tileDrawerPrefab\":{\"$type\":\"DrawingStampDrawer\"}}}]},"
            + "\"_sizeParent\":{\"$children\":[{\"$type\":\"DrawingThicknessSize\",\"$name\":\"Size1\",\"Size\":1},{\"$type\":\"DrawingThicknessSize\",\"$name\":\"Size2\",\"Size\":2},{\"$type\":\"DrawingThicknessSize\",\"$name\":\"Size3\",\"Size\":3}]},"
            + "\"_buttonParent\":{\"$children\":[{\"$type\":\"DrawingButton\",\"$name\":\"Ok\",\"_buttonId\":\"Ok\"},{\"$type\":\"DrawingButton\",\"$name\":\"Clean\",\"_buttonId\":\"Clean\"},"
            + "{\"$type\":\"DrawingButton\",\"$name\":\"Undo\",\"_buttonId\":\"Undo\"},{\"$type\":\"DrawingButton\",\"$name\":\"Redo\",\"_buttonId\":\"Redo\"}]}}");
        // Its drawer and line prefabs: the board hands each drawer its content area and tool; a line finds its renderer when it starts.
        StubEngine.AddSceneData(typeof(DrawingBoard.DrawingDrawer), "{\"_contentArea\":null,\"_tool\":null,\"_toolContent\":null,\"_thicknessSize\":null}");
        StubEngine.AddSceneData(typeof(DrawingLine), "{\"lineRenderer\":null}");
        // The other popups' prefabs hold the buttons their code answers.
        StubEngine.AddSceneData(typeof(TallenorStorePopup), "{\"$children\":[" + Buttons("Popup_Close") + "]}");
        StubEngine.AddSceneData(typeof(TallenorMainStorePopup), "{\"$children\":[" + Buttons("Popup_Close") + "]}");
        StubEngine.AddSceneData(typeof(StoreSkipPopup), "{\"$children\":[" + Buttons("Skip", "Popup_Close") + "]}");
        StubEngine.AddSceneData(typeof(SpecialOfferControl), "{\"$children\":[" + Buttons("Popup_Close") + "]}");
        StubEngine.AddSceneData(typeof(GameRateUsPopup), "{\"$children\":[" + Buttons("Later", "RateNow", "AskMe", "Popup_Close") + "]}");
        StubEngine.AddSceneData(typeof(ProfilePopup), "{\"$children\":[" + Buttons("EnterRoleSelect", "changename", "changecountry", "Popup_Close") + "]}");
        StubEngine.AddSceneData(typeof(RoleNameSetPopupView), "{\"$children\":[" + Buttons("Popup_Save", "popup_close_rankname") + "]}");
        StubEngine.AddSceneData(typeof(DIYCameraPopup), "{\"m_ButtonRoot\":{\"$children\":[" + Buttons("camera_shot", "camera_switch") + "]}}");
        // The rename popup's confirm, under its gray copy (Reach).
        StubEngine.AddSceneData(typeof(ShapingNamePopup), "{\"conformButton\":{\"$with\":" + Buttons("Popup_Save") + "}}");
    }

    // A prefab's buttons, each named after its key, by id where the key is a TallenorUIButtonID.
    static string Buttons(params string[] keys)
    {
        TallenorUIButtonID id;
        return string.Join(",", keys.Select(key => "{\"$type\":\"TallenorUINormalButton\",\"$name\":\"" + key + "\""
            + (Enum.TryParse(key, out id) ? ",\"m_ButtonID\":\"" + key + "\",\"m_UseButtonID\":true}" : "}")));
    }

    // A finger's drag on the scene lasts a second.
    const int DragFrames = 30;

    public static bool Run(string[] words)
    {
        switch (words[0])
        {
            case "frames":
                StubEngine.Frames(words.Length > 1 ? int.Parse(words[1]) : 1);
                break;
            case "tree":
                foreach (GameObject root in Roots())
                {
                    Print(root.transform, 0);
                }
                break;
            case "press":
                // The scene's buttons with this id or key, shown or hidden (the open popup's first), and those in the prefabs the scene holds,
                // which are not on the screen; the finger reaches only a shown one.
                TallenorGenericPopupBase popup = OpenPopup();
                TallenorUINormalButton[] buttons = Roots().SelectMany(r => r.GetComponentsInChildren<TallenorUINormalButton>(true)).Concat(PrefabButtons())
                    .Where(b => b.ButtonID.ToString() == words[1] || b.ButtonKey == words[1])
                    .OrderBy(b => popup == null || !b.transform.IsChildOf(popup.transform)).ToArray();
                TallenorUINormalButton button = buttons.FirstOrDefault(Shown);
                if (button == null && buttons.Length > 0)
                {
                    throw new InvalidOperationException(words[1] + " is hidden");
                }
                // A button no popup's prefab holds is the scene's, under the open popup.
                if (button == null && popup != null)
                {
                    throw new InvalidOperationException(words[1] + " is behind the popup " + popup.name);
                }
                bool placed = button == null;
                if (placed)
                {
                    // The scene's own button with this id or key, as the scene would hold it.
                    button = new GameObject(words[1]).AddComponent<TallenorUINormalButton>();
                    TallenorUIButtonID id;
                    if (Enum.TryParse(words[1], out id))
                    {
                        button.ButtonID = id;
                    }
                }
                StubInput.Tap(Reach(button.gameObject, words[1]));
                if (placed)
                {
                    UnityEngine.Object.Destroy(button.gameObject);
                }
                StubEngine.Frame();
                break;
            case "tap":
                StubInput.Tap(Reach(Find(words[1]), words[1]));
                StubEngine.Frame();
                break;
            case "drag":
                // The finger starts on the object at PATH, or at a point X,Y of the screen.
                string[] point = words[1].Split(',');
                GameObject dragged = point.Length == 2 ? null : Reach(Find(words[1]), words[1]);
                Vector2 position = dragged == null ? new Vector2(float.Parse(point[0]), float.Parse(point[1])) : StubInput.ScreenPositionOf(dragged);
                // The finger goes by DX DY, or to where the object at the second path is on the screen.
                Vector2 delta = words.Length > 3 ? new Vector2(float.Parse(words[2]), float.Parse(words[3])) : StubInput.ScreenPositionOf(Find(words[2])) - position;
                StubInput.Drag(dragged, delta);
                // FingerGestures sees the same finger on the screen: the finger down, its one-finger drag recognizers raising the drag, a
                // step a frame, and the finger up, unless the finger drags a UI element, which the touch filter keeps to the UI.
                bool scene = ExecuteEvents.GetEventHandler<IDragHandler>(dragged) == null;
                if (scene)
                {
                    foreach (FingerDownDetector down in UnityEngine.Object.FindObjectsOfType<FingerDownDetector>())
                    {
                        down.RaiseFingerDown(position);
                    }
                }
                DragRecognizer[] recognizers = UnityEngine.Object.FindObjectsOfType<DragRecognizer>()
                    .Where(r => r.RequiredFingerCount == 1 && delta.magnitude > r.MoveTolerance && scene).ToArray();
                for (int step = 0; step <= DragFrames; step++)
                {
                    Vector2 move = step < DragFrames ? delta / DragFrames : Vector2.zero;
                    position += move;
                    foreach (DragRecognizer recognizer in recognizers)
                    {
                        recognizer.RaiseDrag(position, move, step == 0 ? ContinuousGesturePhase.Started : step < DragFrames ? ContinuousGesturePhase.Updated : ContinuousGesturePhase.Ended);
                    }
                    StubEngine.Frame();
                }
                if (scene)
                {
                    foreach (FingerUpDetector up in UnityEngine.Object.FindObjectsOfType<FingerUpDetector>())
                    {
                        up.RaiseFingerUp(position, (DragFrames + 1) * Time.deltaTime);
                    }
                }
                break;
            case "type":
                // A finger on the input field, the keyboard's text, then its Done.
                GameObject field = Reach(Find(words[1]), words[1]);
                StubInput.Tap(field);
                field.GetComponent<UnityEngine.UI.InputField>().text = string.Join(" ", words.Skip(2));
                field.GetComponent<UnityEngine.UI.InputField>().DeactivateInputField();
                StubEngine.Frame();
                break;
            case "back":
                StubInput.Back();
                StubEngine.Frame();
                break;
            case "quit":
                Application.Quit();
                StubEngine.Frame();
                return false;
            default:
                Console.WriteLine("! commands: frames N, tree, press KEY, tap PATH, drag PATH|X,Y DX DY|TOPATH, type PATH TEXT, back, quit");
                break;
        }
        return true;
    }

    static GameObject[] Roots()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToArray();
    }

    // Active and under no canvas group that lets the finger through.
    static bool Shown(Component c)
    {
        for (Transform t = c.transform; t != null; t = t.parent)
        {
            if (t.GetComponents<CanvasGroup>().Any(g => !g.blocksRaycasts))
            {
                return false;
            }
        }
        return c.gameObject.activeInHierarchy;
    }

    // PATH: the names from a root down, split at '/'; "NAME#N" is the Nth shown object of that name among its siblings.
    static TallenorGenericPopupBase OpenPopup()
    {
        return UnityEngine.Object.FindObjectsOfType<TallenorGenericPopupBase>().LastOrDefault(p => p.gameObject.activeInHierarchy);
    }

    // While a popup is open the finger reaches only what it holds; the rename popup's gray confirm, while it shows, is drawn over its
    // confirm and takes the finger.
    static GameObject Reach(GameObject target, string name)
    {
        TallenorGenericPopupBase popup = OpenPopup();
        if (popup != null && !target.transform.IsChildOf(popup.transform))
        {
            throw new InvalidOperationException(name + " is behind the popup " + popup.name);
        }
        ShapingNamePopup rename = popup as ShapingNamePopup;
        Func<string, Component> part = field => (Component)typeof(ShapingNamePopup).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(rename);
        if (rename != null && part("conformButton_gray").gameObject.activeInHierarchy && target.transform.IsChildOf(part("conformButton").transform))
        {
            throw new InvalidOperationException(name + " is covered by conformButton_gray");
        }
        return target;
    }

    // The buttons of the prefabs the scene's objects hold (a list's items, a step's own buttons), which the screen shows only as copies.
    static System.Collections.Generic.IEnumerable<TallenorUINormalButton> PrefabButtons()
    {
        foreach (MonoBehaviour owner in Roots().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)))
        {
            for (Type type = owner.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (System.Reflection.FieldInfo field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(owner);
                    foreach (UnityEngine.Object held in (value as Array ?? new[] { value }).OfType<UnityEngine.Object>().Where(o => o != null))
                    {
                        GameObject prefab = held is Component c ? c.gameObject : held as GameObject;
                        if (prefab != null && !prefab.scene.IsValid())
                        {
                            foreach (TallenorUINormalButton b in prefab.GetComponentsInChildren<TallenorUINormalButton>(true))
                            {
                                yield return b;
                            }
                        }
                    }
                }
            }
        }
    }

    static GameObject Find(string path)
    {
        Transform[] level = Roots().Select(r => r.transform).ToArray();
        Transform target = null;
        foreach (string part in path.Split('/'))
        {
            Match nth = Regex.Match(part, "^(.*)#([0-9]+)$");
            string name = nth.Success ? nth.Groups[1].Value : part;
            target = level.Where(t => t.gameObject.activeSelf && t.name == name).Skip(nth.Success ? int.Parse(nth.Groups[2].Value) - 1 : 0).FirstOrDefault();
            if (target == null)
            {
                throw new ArgumentException("no object at " + path);
            }
            level = target.Cast<Transform>().ToArray();
        }
        return target.gameObject;
    }

    static void Print(Transform t, int depth)
    {
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        string components = string.Join(", ", t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name));
        UnityEngine.UI.Text text = t.GetComponents<UnityEngine.UI.Text>().FirstOrDefault();
        Console.WriteLine(new string(' ', depth * 2) + t.name + (components.Length > 0 ? " [" + components + "]" : "")
            + (text != null && !string.IsNullOrEmpty(text.text) ? " \"" + text.text + "\"" : ""));
        foreach (Transform child in t)
        {
            Print(child, depth + 1);
        }
    }
}
