/*
 * Tests that drive the game through the TestGame harness up to and on the Map, then check what the
 * scene shows and what it stores: avatars, rank text, scene buttons, the daily gift timer and its
 * notification, store locks and the camera. Each test first writes a save with Save or TestGame
 * helpers, then enters the Map, then advances the stubbed engine frame by frame before asserting.
 * The static accessors look up TallenorRoot on every read, so they still point at the live
 * instances after a Restart.
 */
using System;
using System.IO;
using System.Linq;
using Game;
using Game.DIY;
using Game.GLD;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;

public class MapTests
{
    // A save whose intro and tutorial are at the given point.
    static void Save(bool ftueFinished, int step)
    {
        var record = new GameRecordStateModel();
        record.IsIntroFinished = step > 0;
        record.GameFlowStep = step;
        record.IsFTUEFinished = ftueFinished;
    }

    /// <summary>
    /// Returns once the active scene is named Map. It does not wait for the scene switch to finish,
    /// which is why the first test also waits on sceneSwitchControl.
    /// </summary>
    static void EnterMap(TestGame game)
    {
        game.StartTo("Cover");
        TallenorMainController.EnterScene(TallenorSceneID.Map);
        TestGame.Until(() => SceneManager.GetActiveScene().name == "Map");
    }

    /// <summary>
    /// Every press here runs 199 frames through TestGame.Press. That is long enough for a scene
    /// change such as Dressup to be active when the next line checks it.
    /// </summary>
    static void Press(string key)
    {
        TestGame.Press(key, 199);
    }

    static GameRecordStateModel Record { get { return TallenorRoot.GetInstance<GameRecordStateModel>(); } }

    static GLDTimerUnit Timers { get { return TallenorRoot.GetInstance<GLDControl>().TimerUnit; } }

    [Fact]
    public void EnteringTheMapSavesAvatarsShowsTheRankAndOpensScenes()
    {
        // A fresh record model is read back at the end, so the registration flag must have been
        // stored and not just held in memory.
        using (var game = new TestGame())
        {
            Save(true, 5);
            EnterMap(game);
            // The scene switch ends; the scene manager was injected with its module's bindings.
            TestGame.Until(() => TallenorMainController.sceneSwitchControl == null, 60);
            var map = UnityEngine.Object.FindObjectOfType<GameMapSceneManager>();
            // Both sides must be the same instance. The control found on the module's object is
            // the one the scene manager received.
            Assert.Same(UnityEngine.Object.FindObjectOfType<GameMapSceneModule>().GetComponent<TallenorTouchPriorityControl>(), map.TouchPriorityControl);
            Assert.Same(map.CurRole, map.roleControl.CurRole);
            // The 200 frames give the avatar captures and the leaderboard text time to be
            // produced.
            StubEngine.Frames(200);

            foreach (string name in new[] { "characterAvatarImageBig", "characterAvatarImage", "characterAvatarImageSamll" })
            {
                Assert.True(File.Exists(new GameGlobalData().GetTexturePersistentDataPath(name)), name);
            }
            GLDLeaderboardUnit board = TallenorRoot.GetInstance<GLDControl>().LeaderboardUnit;
            Text rank = UnityEngine.Object.FindObjectsOfType<Text>().First(t => t.name == "m_rankingText");
            // The rank label is "ranking/total". For example, ranking 7 of 20 players must read
            // "7/20".
            Assert.Equal(board.MainRoleRankData.Ranking + "/" + board.RankRoleTotalCount, rank.text);
            Assert.True(new GameRecordStateModel().IsRegisterNotifications);

            Press("Dressup");
            Assert.Equal("Dressup", SceneManager.GetActiveScene().name);
            StubInput.Back();
            TestGame.Until(() => SceneManager.GetActiveScene().name == "Map");
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void MapButtonsWaitForTheRequestSystemStartup()
    {
        using (var game = new TestGame())
        {
            Save(true, 5);
            EnterMap(game);
            // This tap lands while the request system is still starting. Even after the 199 frames
            // Press runs, no rank popup exists, so the tap was dropped rather than delayed.
            Press("Rank");
            Assert.Null(UnityEngine.Object.FindObjectOfType<RankPopupControl>());

            StubEngine.Frames(200);
            // After 200 more frames the same button opens the popup.
            Press("Rank");
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<RankPopupControl>());
        }
    }

    // The device clock as the game reads it (local time), moved through the device's time zone.
    static void SetClock(string zone)
    {
        // IANA Etc zones invert the sign, so Etc/GMT+12 is UTC−12 and Etc/GMT-12 is UTC+12.
        // Switching from the first to the second moves DateTime.Now forward by 24 hours.
        // ClearCachedData makes TimeZoneInfo.Local re-read the zone.
        Environment.SetEnvironmentVariable("TZ", zone);
        TimeZoneInfo.ClearCachedData();
    }

    [Fact]
    public void DailyGiftTimerIsReachedAfterADayAcrossARestart()
    {
        using (var game = new TestGame())
        try
        {
            SetClock("Etc/GMT+12");
            // start and started bracket the first Map entry, so the timer's target must fall one
            // day after some moment in that window.
            DateTime start = DateTime.Now;
            game.StartToMap();
            DateTime started = DateTime.Now;
            Assert.True(new GLDStateModel().TimerDic[GLDTimerID.DailyGift.ToString()].IsTiming);

            game.Restart();
            game.SaveTutorialFinished();
            // Clearing here keeps only the notifications scheduled by the second run.
            TallenorLocalNotification.Scheduled.Clear();
            game.StartToMap();
            TallenorTimerData timer = TallenorRoot.GetInstance<GLDStateModel>().TimerDic[GLDTimerID.DailyGift.ToString()];
            Assert.True(timer.IsTiming);
            Assert.InRange(timer.TargetTime, start.AddDays(1), started.AddDays(1));
            Assert.False(timer.IsTargetReached);
            var scheduled = Assert.Single(TallenorLocalNotification.Scheduled);
            Assert.Equal(timer.TargetTime, scheduled.Key);
            Assert.Equal(ZenmeNia.Localization.TallenorLocalization.Get("txt_notification_daily_gift"), scheduled.Value);

            // The device clock moves a day on.
            SetClock("Etc/GMT-12");
            // With the clock a day ahead, reaching the cover is enough for the timer to be found
            // reached and logged once.
            game.Restart();
            game.StartTo("Cover");
            Assert.True(Timers.IsTimerTargetReached(GLDTimerID.DailyGift));
            Assert.Single(StubEngine.Errors, e => e.Contains("OnTimerTargetReached: DailyGift"));

            // Sent once per run until the timer starts again, as the next Map visit does.
            int sent = 0;
            TallenorRoot.GetInstance<GLDTimerTargetReachedSignal>().AddListener(id => sent++);
            // The reached signal was already sent during this run, so another tick must not send
            // it again.
            Timers.TimerTick();
            Assert.Equal(0, sent);
            // Finishing the timer lets the next Map visit start it again, which counts one finish
            // and clears the reached state.
            Timers.FinishTimer(GLDTimerID.DailyGift);
            TallenorMainController.EnterScene(TallenorSceneID.Map);
            TestGame.Until(() => SceneManager.GetActiveScene().name == "Map");
            Assert.True(TallenorRoot.GetInstance<GLDStateModel>().TimerDic[GLDTimerID.DailyGift.ToString()].IsTiming);
            Assert.False(Timers.IsTimerTargetReached(GLDTimerID.DailyGift));
            Assert.Equal(1, Timers.GetTimerFinishCount(GLDTimerID.DailyGift));
        }
        finally
        {
            // The try wraps the whole using body, so the zone is reset before the game is
            // disposed, whether the test passes or fails.
            SetClock(null);
        }
    }

    [Fact]
    public void NotificationsAreRegisteredOnceAfterTheTutorialForTheRunningTimers()
    {
        using (var game = new TestGame())
        {
            // Intro done but tutorial not finished: no notification may be registered on this Map
            // visit.
            Save(false, 4);
            game.StartTo("Cover");
            TallenorLocalNotification.Scheduled.Clear();
            TallenorMainController.EnterScene(TallenorSceneID.Map);
            StubEngine.Frames(300);
            Assert.Empty(TallenorLocalNotification.Scheduled);

            // Finishing the tutorial only counts on the next Map entry, so the test leaves through
            // Dressup and comes back.
            Record.IsFTUEFinished = true;
            Press("Dressup");
            StubInput.Back();
            TestGame.Until(() => SceneManager.GetActiveScene().name == "Map");
            StubEngine.Frames(200);
            var scheduled = Assert.Single(TallenorLocalNotification.Scheduled);
            Assert.Equal(Timers.GetTimerData(GLDTimerID.DailyGift).TargetTime, scheduled.Key);
            // Checks the text is not the raw localisation key.
            Assert.NotEqual("txt_notification_daily_gift", scheduled.Value);
            Assert.True(Record.IsRegisterNotifications);

            // Scheduled is not cleared before this visit, so it must still hold one entry
            // afterwards.
            Press("Dressup");
            StubInput.Back();
            TestGame.Until(() => SceneManager.GetActiveScene().name == "Map");
            StubEngine.Frames(200);
            Assert.Single(TallenorLocalNotification.Scheduled);
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void LockedEntriesAreGreyedAndTurnWhiteWhenTheirSceneIsBoughtOnTheMap()
    {
        using (var game = new TestGame())
        {
            Save(true, 5);
            EnterMap(game);
            StubEngine.Frames(200);
            // The salon entry is the first SceneEnterButton that is not a DIYSceneEnterButton.
            Image salon = UnityEngine.Object.FindObjectsOfType<SceneEnterButton>().First(b => !(b is DIYSceneEnterButton)).GetComponentInChildren<Image>();
            Image dress = GameObject.Find("DIYDress").GetComponentInChildren<Image>();
            // Locked entries are tinted with a red channel of 150/255 ≈ 0.588, compared to three
            // decimals.
            Assert.Equal(150f / 255f, salon.color.r, 3);
            Assert.Equal(150f / 255f, dress.color.r, 3);

            // Buying one product while on the Map un-greys only the entry it unlocks.
            var store = TallenorRoot.GetInstance<TallenorStoreControl>();
            store.OnPurchaseSucceeded(TallenorStoreID.HairSalon);
            Assert.Equal(1f, salon.color.r, 3);
            Assert.Equal(150f / 255f, dress.color.r, 3);
            store.OnPurchaseSucceeded(TallenorStoreID.DressDIY);
            Assert.Equal(1f, dress.color.r, 3);

            // Bought entries are no longer greyed on the next visit.
            Press("Dressup");
            StubInput.Back();
            TestGame.Until(() => SceneManager.GetActiveScene().name == "Map");
            // Five frames are enough after returning for the bought entry to appear untinted.
            StubEngine.Frames(5);
            Assert.Equal(1f, GameObject.Find("DIYDress").GetComponentInChildren<Image>().color.r, 3);
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void DraggingOnTheMapTurnsTheCameraWhichEasesBackOnRelease()
    {
        using (var game = new TestGame())
        {
            Save(true, 5);
            EnterMap(game);
            StubEngine.Frames(200);
            Transform pivot = UnityEngine.Object.FindObjectOfType<GameDummyMapCameraController>().GetComponentInChildren<GameDummyMapCameraControl>().transform.Find("m_Pivot");
            Assert.Equal(0f, pivot.localEulerAngles.y, 2);

            // A 300-pixel horizontal drag over the map turns the pivot's yaw to between 5 and 60
            // degrees.
            Program.Run(new[] { "drag", "GameMapSceneManager", "300", "0" });
            Assert.InRange(pivot.localEulerAngles.y, 5f, 60f);
            StubEngine.Frames(300);
            // Euler angles wrap to 0–360, so a yaw eased back to zero may read just under 360.
            // Both ends are accepted.
            Assert.True(pivot.localEulerAngles.y < 0.1f || pivot.localEulerAngles.y > 359.9f, pivot.localEulerAngles.ToString());
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void BuyButtonOfALockPopupReachesTheStoreWhichAnswersUnpaidSoTheLockStays()
    {
        using (var game = new TestGame())
        {
            Save(true, 5);
            EnterMap(game);
            StubEngine.Frames(200);
            Program.Run(new[] { "tap", "GameMapSceneManager/DIYDress" });
            StubEngine.Frames(60);
            Assert.NotNull(GameObject.Find("SceneLock"));

            var log = new System.Collections.Generic.List<string>();
            // The log sink is swapped to capture the purchase reply and restored in finally, so
            // later logs go to the usual sink even if the press throws.
            Action<string> sink = StubEngine.LogSink;
            StubEngine.LogSink = log.Add;
            try
            {
                TestGame.Press("m_BuyButton");
            }
            finally
            {
                StubEngine.LogSink = sink;
            }
            // The reply must name the dress DIY product and say it was not paid.
            Assert.Contains(log, l => l.Contains("com.lanberex.diyfashion.dressdiy") && l.Contains("not paid"));
            Assert.NotNull(GameObject.Find("SceneLock"));

            // The back key closes the lock, which leaves the DIY dress for the Map; it stays locked.
            StubInput.Back();
            TestGame.Until(() => SceneManager.GetActiveScene().name == "Map", 60);
            // The DIY dress scene must still report locked after the popup closes.
            Assert.True(TallenorRoot.GetInstance<GameGlobalData>().IsSceneLock(TallenorSceneID.DIY, DIYSceneType.Dress));
            Assert.Empty(game.Exceptions);
        }
    }
}
