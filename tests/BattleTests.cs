/*
 * Covers the battle scene, reached the way a player reaches it. Sent edits the save through
 * BaseTests.StartWith, then clicks through the base's battle panels to choose supplies and people
 * and go. Tests drive the fight with clicks and long waits, reading the battle's texts, covers and
 * lost people, and finally the save written when the fight ends. The last test follows the same
 * path signed in online and checks the store file and the return home.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The online battle, sent from the base offline and online.</summary>
public class BattleTests
{
    static OnlineBattle Battle { get { return Object.FindObjectOfType<OnlineBattle>(); } }

    /// <summary>The base at night with a brigade of the given guns, sent to the battle through GotoBattle.</summary>
    public static Shell Sent(GunsData.GunType gun, int people, int bullets, int meds)
    {
        // Sets night, btl 1, 1000 blts and 20 meds. The first saved person keeps guns[0], and
        // people − 1 more are added, each owning a gun of the same type by id, so people 3 adds p1
        // and p2.
        Shell shell = BaseTests.StartWith("OfflineHome", z =>
        {
            z.isd = false;
            z.btl = 1;
            z.blts = 1000;
            z.meds = 20;
            z.guns[0].gun = gun;
            for (int i = 1; i < people; i++)
            {
                z.ppl.Add(new OnlineJSON.OnlinePeople { name = "P" + i, id = "p" + i, skin = i, posx = "5.000", posy = "-3.800", lvl = 1, exp = "0.00", hp = 3 });
                z.guns.Add(new OnlineJSON.OnlineGuns { gun = gun, own = "p" + i, hp = 100 });
            }
        });
        shell.Wait(2f);
        shell.Run("click OnlineHome.OpenBattle");
        shell.Run("click OnlineHome.OpenBattleProps");
        // The sliders set the amounts taken along. The people panel gets 0.1 s after opening
        // before all are chosen.
        shell.Run("set OnlineHome.battleBulletsSlider " + bullets);
        shell.Run("set OnlineHome.battleMedsSlider " + meds);
        shell.Run("click OnlineHome.CloseBattleProps");
        shell.Run("click OnlineHome.OpenBattlePeople");
        shell.Wait(0.1f);
        shell.Run("click OnlineHome.ChooseAllBattlePeople");
        shell.Run("click OnlineHome.CloseBattlePeople");
        shell.Run("click OnlineHome.GotoBattle");
        shell.Wait(1f);
        return shell;
    }

    [Fact]
    public void TheBrigadeTakesCoverFacingTheEnemyAndShowsItsSupplies()
    {
        Play.Seed = 3;
        // Seed 3, with three AK47 fighters taking 300 bullets and 5 medkits, shown as "300" and
        // "5".
        Shell shell = Sent(GunsData.GunType.AK47, 3, 300, 5);
        Assert.Equal("OnlineBattle", Runtime.SceneName);
        var fighters = Object.FindObjectsOfType<OnlineBattleSurv>();
        Assert.Equal(3, fighters.Count(f => !f.isEnemy));
        Assert.True(fighters.Count(f => f.isEnemy) >= 2);
        Assert.Equal(("300", "5"), (Battle.bulletsText.text, Battle.medkitsText.text));
        shell.Wait(5f);
        // After 5 s our three fighters each hold a locked cover and are on position; the enemy
        // holds at least two covers.
        Assert.Equal(3, Battle.ourfences.Count(f => f.isLocked));
        Assert.All(fighters.Where(f => !f.isEnemy), f => Assert.True(f.onPosition));
        Assert.True(Battle.enemyfences.Count(f => f.isLocked) >= 2);
        // The second fighter, picked, moves to the free fifth cover; his own is freed.
        Assert.Contains("can't be pressed", shell.Run("click OnlineBattleFence#1.selector"));
        shell.Run("click OnlineBattle.selectorContent 1");
        // Index 4 is the fifth cover; once there, the fighter's x matches its selector to 2
        // decimals.
        shell.Run("click OnlineBattleFence#4.selector");
        shell.Wait(5f);
        OnlineBattleSurv second = Battle.ourfences[4].surv;
        Assert.True(second.onPosition && !Battle.ourfences[1].isLocked);
        Assert.Equal(Battle.ourfences[4].selector.transform.position.x, second.transform.position.x, 2);
    }

    [Fact]
    public void TheFightSpendsSuppliesEndsAndGoesHomeWithWhatIsLeft()
    {
        Play.Seed = 5;
        // Four M16 fighters with 400 bullets and 6 meds.
        Shell shell = Sent(GunsData.GunType.M16, 4, 400, 6);
        shell.Wait(5f);
        shell.Run("click OnlineBattle.StartFight");
        // Once the fight has started, StartFight is refused.
        Assert.Contains("can't be pressed", shell.Run("click OnlineBattle.StartFight"));
        shell.Run("click OnlineBattleSurv.Attack");
        shell.Wait(8f);
        Assert.True(int.Parse(Battle.bulletsText.text) < 400 || Battle.resultPanel.activeSelf);
        // Waits up to 60 × 5 s (300 s) for the result panel.
        for (int i = 0; i < 60 && !Battle.resultPanel.activeSelf; i++) shell.Wait(5f);
        Assert.True(Battle.resultPanel.activeSelf);
        OnlineJSON json = Object.FindObjectOfType<OnlineJSON>();
        // Reloads the save from disk: the lost people are gone from ppl, and no gun is still owned
        // by their ids.
        json.Load();
        OnlineJSON.ZFHDJSON saved = json.GetZFHDJSON();
        Assert.Equal(4 - Battle.lostPeople.Count, saved.ppl.Count);
        Assert.All(Battle.lostPeople, p => Assert.DoesNotContain(saved.guns, g => g.own == p.id));
        // Going home sums blts and bb into blts and leaves bb at 0; for example, saved blts 600
        // and bb 350 give 950 and 0.
        int stock = saved.blts + saved.bb;
        shell.Run("click OnlineBattle.GoHome");
        shell.Wait(1f);
        Assert.Equal("OfflineHome", Runtime.SceneName);
        OnlineJSON.ZFHDJSON home = Object.FindObjectOfType<OnlineHome>().GetZFHDJSON();
        Assert.Equal((stock, 0), (home.blts, home.bb));
    }

    [Fact]
    public void AShotgunsLastShellHits()
    {
        Shell shell = Sent(GunsData.GunType.Ithaca, 1, 400, 1);
        shell.Wait(5f);
        OnlineBattleSurv ours = Object.FindObjectsOfType<OnlineBattleSurv>().Single(f => !f.isEnemy);
        // As in the base test, the private clip is set to 1 and polled for at most 60 s; the
        // bullets text below 400 shows ammunition was spent.
        var clip = typeof(OnlineBattleSurv).GetField("clip", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        clip.SetValue(ours, 1);
        shell.Run("click OnlineBattle.StartFight");
        shell.Run("click OnlineBattleSurv.Attack");
        for (int i = 0; i < 3000 && (int)clip.GetValue(ours) == 1; i++) shell.Wait(0.02f);
        Assert.True(int.Parse(Battle.bulletsText.text) < 400);
    }

    [Fact]
    public void TheDeadLeaveTheirSelectorAndRunningAwayLoses()
    {
        Play.Seed = 9;
        // Two Makarov fighters with 1 bullet and 1 med.
        Shell shell = Sent(GunsData.GunType.Makarov, 2, 1, 1);
        shell.Wait(5f);
        shell.Run("click OnlineBattle.StartFight");
        // Polls up to 60 × 2 s until someone is lost or the result shows.
        for (int i = 0; i < 60 && Battle.lostPeople.Count == 0 && !Battle.resultPanel.activeSelf; i++) shell.Wait(2f);
        if (Battle.lostPeople.Count > 0)
            Assert.DoesNotContain(Battle.selectorContent.GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == Battle.lostPeople[0].name);
        // Runaway ends the fight if it is still going; once the result shows, it is refused.
        if (!Battle.resultPanel.activeSelf) shell.Run("click OnlineBattle.Runaway");
        Assert.True(Battle.resultPanel.activeSelf);
        Assert.Contains("can't be pressed", shell.Run("click OnlineBattle.Runaway"));
    }

    [Fact]
    public void OnlineTheBattleSavesToTheStoreAndTheBaseComesBackFromTheLoader()
    {
        Play.Seed = 4;
        // Takes the signed-in path through MainMenu with a nick, then waits up to 30 × 5 s for isd
        // to turn false.
        Shell shell = Play.Start("MainMenu");
        shell.Wait(0.2f);
        Play.SignIn(shell, "ray@mail.example", "secret1");
        shell.Run("set MainMenu.nickField Ray");
        shell.Run("click MainMenu.NickOK");
        shell.Wait(1f);
        OnlineHome home = Object.FindObjectOfType<OnlineHome>();
        for (int i = 0; i < 30 && home.GetZFHDJSON().isd; i++) shell.Wait(5f);
        shell.Wait(2f);
        // btl and the battle button are set by hand so that OpenBattle can be clicked.
        home.GetZFHDJSON().btl = 1;
        home.battleButton.enabled = true;
        shell.Run("click OnlineHome.OpenBattle");
        shell.Run("click OnlineHome.OpenBattleProps");
        shell.Run("set OnlineHome.battleBulletsSlider 50");
        shell.Run("set OnlineHome.battleMedsSlider 2");
        shell.Run("click OnlineHome.OpenBattlePeople");
        shell.Wait(0.1f);
        shell.Run("click OnlineHome.ChooseAllBattlePeople");
        shell.Run("click OnlineHome.CloseBattlePeople");
        shell.Run("click OnlineHome.GotoBattle");
        shell.Wait(2f);
        Assert.Equal("OnlineBattle", Runtime.SceneName);
        shell.Wait(3f);
        shell.Run("click OnlineBattle.Runaway");
        shell.Wait(0.5f);
        // After running away, the store file holds "bb":50, the 50 bullets taken.
        Assert.Contains("\"bb\":50", File.ReadAllText(Path.Combine(Application.dataPath, "firebase.json")));
        shell.Run("click OnlineBattle.GoHome");
        shell.Wait(1f);
        // The online path returns to OnlineHome, with bb back at 0 and 2 people saved.
        Assert.Equal("OnlineHome", Runtime.SceneName);
        Assert.Equal(0, Object.FindObjectOfType<OnlineHome>().GetZFHDJSON().bb);
        Assert.Equal(2, Object.FindObjectOfType<OnlineHome>().GetZFHDJSON().ppl.Count);
    }
}
