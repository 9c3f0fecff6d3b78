/*
 * Tests for follower orders (requests) and the DIY videos they lead to. An order appears on the
 * Map, is opened and played through the DIY scene by simulated fingers, and then leaves a saved
 * dress, a video, comments, likes and a leaderboard move. Other tests call the likes, mission and
 * record data units directly to check reward maths, request generation, persistence and the video
 * file limit. DoDIY and the video test learn the DIY's current step from
 * DIYVideoStartStepRecordSignal, so the listener must be added before the first step starts.
 */
using System.IO;
using System.Linq;
using Game;
using Game.DIY;
using Game.DIY.Request;
using Game.DIY.Video;
using Game.GLD;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using ZenmeNia;

public class OrderVideoTests
{
    // A save with the intro and the first-time guide finished.
    static TestGame NewGame()
    {
        var game = new TestGame();
        game.SaveTutorialFinished();
        return game;
    }

    static void Press(string key)
    {
        TestGame.Press(key, 1);
    }

    static void FramesTo(string scene)
    {
        // Runs at most 600 frames and stops early once the scene is active. A scene that never
        // comes fails the next assert with its name instead of hanging. The final 60 frames let
        // the scene settle.
        for (int i = 0; i < 600 && SceneManager.GetActiveScene().name != scene; i++) StubEngine.Frame();
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        StubEngine.Frames(60);
    }

    static void ToMap(TestGame game)
    {
        game.StartTo("Cover");
        // This presses the cover's start button, unlike EnterMap in the other files, which
        // switches scenes directly.
        TestGame.PressStart(1);
        FramesTo("Map");
    }

    static T Get<T>() { return TallenorRoot.GetInstance<T>(); }

    // The DIY from its start: the order's style is picked, each step the order asks for is given its item by the finger (a pattern,
    // sticker or decoration dragged onto the dress, a paint picked and stroked across it), and Next (or the cut) goes through every
    // step back to the Map.
    static void DoDIY(DIYRequestContentData order)
    {
        // The listener rewrites current whenever the DIY announces a new step. It stays added for
        // the rest of the run.
        var current = DIYStepType.Style;
        Get<DIYVideoStartStepRecordSignal>().AddListener(t => current = t);
        // Orders begin with a Style step, so the style item matching the first step's content id
        // is tapped to start.
        StubInput.Tap(UnityEngine.Object.FindObjectsOfType<DIYStyleUIItem>().First(i => i.ItemData.Id == order.StepDatas[0].ContentId).gameObject);
        StubEngine.Frame();
        // Up to 10 Next presses; the loop ends as soon as the DIY scene is left.
        for (int i = 0; i < 10 && SceneManager.GetActiveScene().name == "DIY"; i++)
        {
            var step = order.GetStepData(current);
            // Style was already given by the tap above. A step the order does not ask for returns
            // null and only gets Next; for example, with an order of Style, Pattern and
            // Decoration, the Cut step is passed through untouched.
            if (step != null && current != DIYStepType.Style)
            {
                Give(current, step.ContentId);
            }
            TestGame.NextStep();
        }
        FramesTo("Map");
    }

    static void Give(DIYStepType step, string id)
    {
        switch (step)
        {
            case DIYStepType.Pattern:
            case DIYStepType.Sticker:
                // Patterns and stickers come from the same DIYPatternUIItem list, matched by id.
                TestGame.DropOnDress(UnityEngine.Object.FindObjectsOfType<DIYPatternUIItem>().First(i => i.PatternData.Id == id));
                break;
            case DIYStepType.Decoration:
                TestGame.DropOnDress(UnityEngine.Object.FindObjectsOfType<DIYDecorationUIItem>().First(i => i.Data.Id == id));
                break;
            case DIYStepType.Paint:
                // Paint needs two gestures: choosing the colour, then a 100×30 drag across the
                // skinned mesh under the Final target item.
                StubInput.Tap(UnityEngine.Object.FindObjectsOfType<DIYPaintUIItem>().First(i => i.PaintData.Id == id).gameObject);
                Transform dress = UnityEngine.Object.FindObjectOfType<DIYSceneManager>().GetTargetItemParent(DIYTargetItemType.Final);
                Program.Run(new[] { "drag", TestGame.PathOf(dress.GetComponentInChildren<SkinnedMeshRenderer>().transform), "100", "30" });
                break;
            default:
                // Any other step type fails the test with its name rather than being skipped.
                Assert.Fail("no finger for " + step);
                break;
        }
    }

    [Fact]
    public void OrderComesOnTheMapIsDoneInDIYAndIsResultedOnTheMap()
    {
        using (var game = NewGame())
        {
            ToMap(game);
            // 330 frames on the Map are enough for exactly one order to arrive, be written to
            // diy_request_data.json and show a count of 1 on the badge.
            StubEngine.Frames(11 * 30);
            var order = DIYRequestData.Instance.ContentDatas.Single();
            Assert.True(File.Exists(Path.Combine(game.DataPath, "diy", "diy_request_data.json")));
            Assert.Equal("1", UnityEngine.Object.FindObjectOfType<DIYRequestBadge>().GetComponentsInChildren<UnityEngine.UI.Text>().First().text);

            Press("Map_Btn_Order");
            StubEngine.Frames(60);
            // The panel must hold the very order object, not a copy.
            Assert.Same(order, UnityEngine.Object.FindObjectOfType<DIYRequestContentPanel>().ContentData);
            Press("DIY_Request_Content_Go");
            FramesTo("DIY");
            Assert.Same(order, DIYRequestData.Instance.CurrContentData);
            Assert.Equal(order.SceneType, DIYConfigData.Instance.CurrSceneType);

            DoDIY(order);
            Assert.All(order.StepDatas, s => Assert.True(s.IsFinished));
            // The dress is saved with the decoration the finger put on it.
            Assert.EndsWith(order.GetStepData(DIYStepType.Decoration).ContentId,
                Assert.Single(Game.DIY.Customized.DIYCustomizedData.Instance.DressDatas.Last().DecorationDatas).ItemAssetPath);
            // The order is resolved on the Map over these 300 frames: it is removed, the
            // statistics flag is set and a video with the follower's Excellent comment exists.
            StubEngine.Frames(10 * 30);

            Assert.Empty(DIYRequestData.Instance.ContentDatas);
            Assert.True(Get<GLDControl>().StatisticsUnit.IsFlagCompleted(GLDStatisticsFlagType.CompleteRequest));
            var video = DIYVideoRecordData.Instance.VideoDatas.Single();
            Assert.Contains(video.CommentDatas, c => c.FollowerId == order.FollowerId && c.Level == DIYVideoUICommentLevel.Excellent);
            Assert.Empty(game.Exceptions);
        }
    }

    /// <summary>
    /// True while any DIYVideoPlayer object is alive.
    /// </summary>
    static bool Playing { get { return UnityEngine.Object.FindObjectOfType<DIYVideoPlayer>() != null; } }

    [Fact]
    public void DIYFromTheMapPlaysItsVideoWhichIsReplayedPostedAndClosedToTheRankChange()
    {
        using (var game = NewGame())
        {
            ToMap(game);
            // Likes from earlier work, just short of the sixth place's 60.
            var board = Get<GLDControl>().LeaderboardUnit;
            // 20 likes leave the player below the point where a rank change is shown.
            board.CommitMainRoleLikes(20, true);
            Assert.False(board.ShouldShowRanking);

            // A DIY from its Map button: a style, the cut, a sticker dropped on the dress, and Next through every step.
            TestGame.Press("DIY", 60);
            var current = DIYStepType.Style;
            Get<DIYVideoStartStepRecordSignal>().AddListener(t => current = t);
            StubInput.Tap(UnityEngine.Object.FindObjectsOfType<DIYStyleUIItem>().First().gameObject);
            for (int i = 0; i < 10 && SceneManager.GetActiveScene().name == "DIY"; i++)
            {
                if (current == DIYStepType.Sticker)
                {
                    // Only the Sticker step gets an item; every other step, including Cut, is
                    // passed with Next.
                    TestGame.DropOnDress(UnityEngine.Object.FindObjectsOfType<DIYPatternUIItem>().First(p => p.PatternData.Id == "sticker_001"));
                }
                TestGame.NextStep(0);
                // Gives each step up to 90 frames to run before the next press.
                for (int f = 0; f < 90 && SceneManager.GetActiveScene().name == "DIY"; f++) StubEngine.Frame();
            }
            TestGame.Until(() => SceneManager.GetActiveScene().name == "Map", 1800);

            // The new video's popup opens by itself and plays it through its avatars, effects and step.
            var video = DIYVideoRecordData.Instance.VideoDatas.Single();
            Assert.True(File.Exists(Path.Combine(game.DataPath, "diy", video.CoverAssetPath)));
            var content = DIYVideoRecordData.LoadContentData(video.ContentAssetPath);
            // The style pick is not recorded as a video step, so only Cut and Sticker appear.
            Assert.Equal(new[] { DIYStepType.Cut, DIYStepType.Sticker }, content.StepSequence);
            // The unit list begins with an Avatar, and each recorded step adds Effect, DIYStep,
            // Effect, Avatar. Two steps therefore give 1 + 2 × 4 = 9 units.
            Assert.Equal(new[] { DIYVideoUnitType.Avatar, DIYVideoUnitType.Effect, DIYVideoUnitType.DIYStep, DIYVideoUnitType.Effect, DIYVideoUnitType.Avatar,
                DIYVideoUnitType.Effect, DIYVideoUnitType.DIYStep, DIYVideoUnitType.Effect, DIYVideoUnitType.Avatar }, content.UnitSequence);
            TestGame.Until(() => Playing, 1800);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<DIYVideoUIPopup>());
            // Its likes went to the leaderboard when its status first showed.
            Assert.True(video.IsStatusShowed);
            // The board total is the earlier 20 plus this video's likes.
            Assert.Equal(20 + video.LikeCount, board.MainRoleRankData.Likes);
            TestGame.Until(() => !Playing, 1800);
            StubEngine.Frames(60);

            TestGame.Press("DIY_VideoPlay");
            TestGame.Until(() => Playing, 1800);
            // Exit once the player has started (its scene loads a few frames before), well before the video's end.
            StubEngine.Frames(5);
            TestGame.Press("DIY_VideoExit", 5);
            Assert.False(Playing);

            // Its counters grow to the video's totals.
            StubEngine.Frames(300);
            // The three counters are compared sorted, because FindObjectsOfType gives no fixed
            // order.
            Assert.Equal(new[] { video.DislikeCount, video.LikeCount, video.ViewCount }.OrderBy(v => v),
                UnityEngine.Object.FindObjectsOfType<DIYVideoUIStatusValue>().Select(v => v.Value).OrderBy(v => v));

            // Posting closes the popup.
            TestGame.Press("DIY_VideoPost", 60);
            Assert.Null(UnityEngine.Object.FindObjectOfType<DIYVideoUIPopup>());
            Assert.True(DIYVideoRecordData.Instance.VideoDatas.Single().IsPosted);

            // The video's likes passed the sixth place: the rank popup shows the move.
            Assert.Equal(6, board.MainRoleRankData.Ranking);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<RankPopupControl>());
            StubEngine.Frames(120);
            // The avatar units found the clips the avatar config names.
            Assert.DoesNotContain(StubEngine.Errors, e => e.Contains("NOT found"));
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void RequestRewardGrowsWithFinishedStepsAndAFullOrderEarnsTheBonus()
    {
        using (var game = NewGame())
        {
            ToMap(game);
            var likes = Get<GLDControl>().LikeUnit;
            // Arguments are a base of 200, the order's step count and the finished count; nothing
            // finished earns nothing.
            Assert.Equal(0, likes.GenerateVideoRequestRewardLikes(200, 0, 0));
            int two = likes.GenerateVideoRequestRewardLikes(200, 3, 2);
            int one = likes.GenerateVideoRequestRewardLikes(200, 3, 1);
            int all = likes.GenerateVideoRequestRewardLikes(200, 3, 3);
            // Rewards are linear per finished step: if one step earns 40, two must earn 80.
            Assert.True(one > 0 && two - one == one, "each finished step adds the same share");
            // All three finished must earn more than three single shares (more than 120 in that
            // example), which is the completion bonus.
            Assert.True(all > two + one, "a full order adds the completion bonus");
            Assert.True(likes.GenerateVideoStatusData(3, 3).Likes > likes.GenerateVideoStatusData(0, 0).Likes);
        }
    }

    [Fact]
    public void GeneratedRequestsKeepTheirFollowerStartWithStyleAndStayWithinTheStepLimit()
    {
        using (var game = NewGame())
        {
            ToMap(game);
            var missions = Get<GLDControl>().MissionUnit;
            // Twelve orders for one follower check that the given id and follower are kept on
            // each.
            for (int id = 1; id <= 12; id++)
            {
                var content = missions.GenerateRequestContent(id, "follower_01");
                Assert.Equal(id, content.Id);
                Assert.Equal("follower_01", content.FollowerId);
                Assert.Equal(DIYStepType.Style, content.StepDatas[0].StepType);
                Assert.InRange(content.StepDatas.Count, 1, DIYRequestConfigData.CONTENT_STEP_MAX_COUNT);
                // Every step type occurs at most once in an order.
                Assert.Equal(content.StepDatas.Count, content.StepDatas.Select(s => s.StepType).Distinct().Count());
                Assert.True(content.RewardLikes > 0);
            }
        }
    }

    [Fact]
    public void OpenRequestsAreSavedAndReadBackAndIdsAreNotReused()
    {
        using (var game = NewGame())
        {
            var data = DIYRequestData.Instance;
            var first = new DIYRequestContentData { Id = 1, FollowerId = "follower_01" };
            // No Map is needed; the record is written directly.
            data.AddContentData(first);
            // This second entry reuses Id 1. Because Single later finds only the Id 2 entry after
            // first is removed, AddContentData must have refused the duplicate.
            data.AddContentData(new DIYRequestContentData { Id = 1, FollowerId = "follower_02" });
            data.AddContentData(new DIYRequestContentData { Id = 2, FollowerId = "follower_02" });
            data.NextContentId = 3;
            data.RemoveContentData(first);
            // ProcessingContentId is set before the restart, yet CurrContentData reads null
            // afterwards.
            data.ProcessingContentId = 2;

            // The restart reloads DIYRequestData from the saved file.
            game.Restart();
            var read = DIYRequestData.Instance;
            Assert.Equal("follower_02", read.ContentDatas.Single().FollowerId);
            Assert.Equal(3, read.NextContentId);
            Assert.Null(read.CurrContentData);
        }
    }

    [Fact]
    public void VideoIndexKeepsTheTenNewestAndDeletesTheOldestFiles()
    {
        using (var game = NewGame())
        {
            var data = DIYVideoRecordData.Instance;
            // One save more than the limit. Files are numbered from 000, so the saves run 000 to
            // 010 and the oldest, 000, is the one dropped.
            for (int i = 0; i < DIYVideoConfigData.VIDEO_MAX_COUNT + 1; i++)
            {
                Assert.True(data.SaveVideoData(new DIYVideoContentData(), new Texture2D(4, 4), new Texture2D(2, 2), new GLDLikeStatusData { Likes = i }));
            }
            Assert.Equal(DIYVideoConfigData.VIDEO_MAX_COUNT, data.VideoDatas.Count);
            Assert.Equal("diy_video_001.json", data.VideoDatas[0].ContentAssetPath);
            // The latest save becomes the current video.
            Assert.Same(data.VideoDatas.Last(), data.CurrVideoData);
            string dir = Path.Combine(game.DataPath, "diy");
            // Dropping an entry also deletes its content json and cover image from disk.
            Assert.False(File.Exists(Path.Combine(dir, "diy_video_000.json")));
            Assert.False(File.Exists(Path.Combine(dir, "diy_video_000_cover.png")));
            Assert.True(File.Exists(Path.Combine(dir, "diy_video_010_cover_small.png")));
            Assert.NotNull(DIYVideoRecordData.LoadContentData("diy_video_010.json"));
            Assert.Null(DIYVideoRecordData.LoadContentData("diy_video_000.json"));
        }
    }
}
