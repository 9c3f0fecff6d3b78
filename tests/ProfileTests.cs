/*
 * Tests of the profile popup on the Map: the player's name, rank and likes shown there, switching
 * the model in role select, and choosing a country. Each test enters the Map from a
 * finished-tutorial save, presses buttons by name and reads Text children with Shown. The role
 * accessors resolve on every read, so they hold the reloaded state after a Restart.
 */
using System.IO;
using System.Linq;
using Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ZenmeNia;

public class ProfileTests
{
    // A save whose intro and tutorial are done, then the Map entered from the cover as the start button does.
    static void EnterMap(TestGame game)
    {
        game.SaveTutorialFinished();
        game.StartTo("Cover");
        TallenorMainController.EnterScene(TallenorSceneID.Map);
        // Waits at most 400 frames without asserting; a Map that never loads shows up in the
        // test's later asserts.
        for (int i = 0; i < 400 && SceneManager.GetActiveScene().name != "Map"; i++)
        {
            StubEngine.Frame();
        }
        StubEngine.Frames(100);
    }

    /// <summary>
    /// By default 100 frames run after each press, enough for popups to open or close.
    /// </summary>
    static void Press(string key, int frames = 100)
    {
        TestGame.Press(key, frames);
    }

    static string Shown(Component popup, string path)
    {
        // Transform.Find takes a path relative to the popup, so a missing child makes this call
        // throw rather than return empty text.
        return popup.transform.Find(path).GetComponent<Text>().text;
    }

    static GameRoleStateModel Roles { get { return TallenorRoot.GetInstance<GameRoleStateModel>(); } }

    static TallenorRoleEntity CurRole { get { return TallenorRoot.GetInstance<TallenorRoleControl>().CurRole; } }

    [Fact]
    public void ProfileShowsThePlayerAndPickingAModelRedressesTheRoleAndRetakesTheAvatars()
    {
        using (var game = new TestGame())
        {
            EnterMap(game);
            string[] avatars = { "characterAvatarImageBig", "characterAvatarImage", "characterAvatarImageSamll" };
            Press("Profile");
            var profile = Object.FindObjectOfType<ProfilePopup>();
            Assert.Equal("Tallenor", Shown(profile, "m_NameText"));
            // A fresh save shows rank 7 and no likes.
            Assert.Equal("7", Shown(profile, "m_RankingText"));
            Assert.Equal("0", Shown(profile, "m_LikeNumText"));

            Press("EnterRoleSelect");
            Assert.NotNull(Object.FindObjectOfType<RoleSelectPopupControl>());
            // The avatar files are deleted first, so finding them again afterwards shows that
            // picking a model captured them anew.
            foreach (string name in avatars)
            {
                File.Delete(new GameGlobalData().GetTexturePersistentDataPath(name));
            }
            Press("character2");

            Assert.Null(Object.FindObjectOfType<RoleSelectPopupControl>());
            // Buttons are numbered from one: character2 selects role index 1.
            Assert.Equal(GameRoleID.Ava, Roles.curGameRoleId);
            Assert.Equal(1, Roles.CurGameRoleIndex);
            // The newly picked model's default dress replaces the old one.
            Assert.True(CurRole.Dress.ItemIsDressed("dress_002_001"));
            Assert.False(CurRole.Dress.ItemIsDressed("dress_001_001"));
            Assert.All(avatars, name => Assert.True(File.Exists(new GameGlobalData().GetTexturePersistentDataPath(name)), name));
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void SwitchedModelAndItsLookAreSavedAndTheMapShowsThemAfterARestart()
    {
        using (var game = new TestGame())
        {
            EnterMap(game);
            Press("Profile");
            Press("EnterRoleSelect");
            // character4 is role index 3, which is checked after the restart.
            Press("character4");

            game.Restart();
            EnterMap(game);
            Assert.Equal(GameRoleID.Rose, Roles.curGameRoleId);
            Assert.Equal(3, Roles.CurGameRoleIndex);
            GameRoleDB look = Roles.selectRoleDB;
            GameRoleDB rose = Roles.roleBaiscDB[3];
            // The saved look must match the basic settings of role 3.
            Assert.Equal(new[] { rose.skincolor, rose.hairColorIndex, rose.eyeball, rose.eyebrow }, new[] { look.skincolor, look.hairColorIndex, look.eyeball, look.eyebrow });
            // The Color32 is cast to Color because the material colour is compared as a Color.
            Assert.Equal((Color)new Color32(169, 143, 135, 255), CurRole.Body.GetRenderer(TallenorRoleRendererID.Head).material.color);
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void PickingTheCurrentModelKeepsTheNameAnotherResetsIt()
    {
        using (var game = new TestGame())
        {
            EnterMap(game);
            var global = TallenorRoot.GetInstance<GameGlobalData>();
            global.curRoleInfos.name = "Nia";
            global.roleMode.IsNameSet = true;
            Press("Profile");
            Press("EnterRoleSelect");

            // Picking the model already in use leaves the popup open and keeps the custom name.
            Press("character1");
            Assert.NotNull(Object.FindObjectOfType<RoleSelectPopupControl>());
            Assert.Equal("Nia", global.curRoleInfos.name);
            Assert.True(global.roleMode.IsNameSet);

            Press("character3");
            Assert.Equal(GameRoleID.Lily, Roles.curGameRoleId);
            // Another model resets the name to the model's own and clears the flag.
            Assert.Equal("Lily", global.curRoleInfos.name);
            Assert.False(global.roleMode.IsNameSet);
            Assert.Empty(game.Exceptions);
        }
    }

    [Fact]
    public void ChosenCountryShowsOnTheProfileWhenItsPopupClosesAndAfterARestart()
    {
        using (var game = new TestGame())
        {
            EnterMap(game);
            Press("Profile");
            Press("changecountry", 30);
            var popup = Object.FindObjectOfType<SelectCountryPopup>();
            CountryItem[] rows = popup.GetComponentsInChildren<CountryItem>();
            // The list shows four countries in upper case; the profile later shows the chosen one
            // in title case.
            Assert.Equal(new[] { "UNITED STATES", "UNITED KINGDOM", "FRANCE", "JAPAN" }, rows.Select(r => r.GetComponentInChildren<Text>().text));

            // A drag that starts on a row goes to the list; the click that ends it on the row chooses nothing.
            StubInput.Drag(rows[2].gameObject, new Vector2(0, 20));
            StubEngine.Frames(30);
            Assert.NotNull(Object.FindObjectOfType<SelectCountryPopup>());
            Assert.Null(Roles.Country);

            StubInput.Tap(rows[2].gameObject);
            StubEngine.Frames(60);
            Assert.Null(Object.FindObjectOfType<SelectCountryPopup>());
            // Tapping row 2 picks France and closes the list.
            Assert.Equal("France", Shown(Object.FindObjectOfType<ProfilePopup>(), "countName"));

            game.Restart();
            EnterMap(game);
            Press("Profile");
            Assert.Equal("France", Shown(Object.FindObjectOfType<ProfilePopup>(), "countName"));
            Assert.Empty(game.Exceptions);
        }
    }
}
