/*
 * Runs attacks on an opponent's house in the offline raid scene. It checks who fights whom, what a
 * lost survivor costs, and catching a zombie through the scope. Raid starts the scene on an edited
 * save, as RaidJobsTests.Start does but without its wait. Attack then waits, enters the first
 * opponent's house and starts the attack with every survivor. Each test fixes Play.Seed so the
 * same map and fight repeat.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

using Object = UnityEngine.Object;

public class RaidTests
{

    static Shell Raid(Action<OnlineJSON.ZFHDJSON> change)
    {
        return BaseTests.StartWith("OfflineRaid", z => { z.isd = false; z.rdtm = 8; change(z); });
    }

    static string House(Func<OnlineRaidHouse, bool> which)
    {
        var houses = Runtime.SceneObjects().SelectMany(g => g.GetComponents<OnlineRaidHouse>()).ToList();
        return "OnlineRaidHouse#" + houses.FindIndex(h => which(h));
    }

    static OnlineRaid Controller { get { return Object.FindObjectOfType<OnlineRaid>(); } }

    static void Attack(Shell shell)
    {
        shell.Wait(0.5f);
        shell.Run("click " + House(h => h.isOnline) + ".InDaHouse");
        shell.Wait(0.5f);
        shell.Run("click OnlineRaid.AttackOpen");
        shell.Run("click OnlineRaid.AttackTakeAll");
        shell.Run("click OnlineRaid.AttackStart");
        shell.Wait(0.5f);
    }

    [Fact]
    public void AttackersShootTheDefendersOfAnOpponentsHouse()
    {
        Play.Seed = 2;
        Shell shell = Raid(z => { z.blts = 400; z.meds = 0; });
        Attack(shell);
        var all = Object.FindObjectsOfType<OnlineSurvRaid>();
        OnlineSurvRaid attacker = all.Single(s => !s.isDefender);
        // The one attacker is tagged Surv on layer 16, and every defender Enemy on layer 12.
        Assert.Equal(("Surv", 16), (attacker.tag, attacker.gameObject.layer));
        Assert.All(all.Where(s => s.isDefender), d => Assert.Equal(("Enemy", 12), (d.tag, d.gameObject.layer)));
        // The first defender's save stands for the owner's, and its medkits are read before the
        // fight.
        OnlineJSON.ZFHDJSON owner = all.First(s => s.isDefender).zfhdjson;
        int meds = owner.meds;
        shell.Wait(60f);
        Assert.True(Controller.GetZFHDJSON().blts < 400);
        // The defenders were hurt: they used kits, or fewer are left than the all.Length - 1 that
        // started.
        Assert.True(owner.meds < meds || Object.FindObjectsOfType<OnlineSurvRaid>().Count(s => s.isDefender) < all.Length - 1);
    }

    [Fact]
    public void AnAttackerWhoDiesIsLostAndWithNobodyLeftTheGameIsOver()
    {
        Play.Seed = 2;
        // With no bullets or kits the one survivor cannot fight back.
        Shell shell = Raid(z => { z.blts = 0; z.meds = 0; });
        string id = Controller.GetZFHDJSON().ppl[0].id;
        Attack(shell);
        // Up to 30 waits of 5 s for the first loss.
        for (int i = 0; i < 30 && Controller.lostPeople.Count == 0; i++) shell.Wait(5f);
        Assert.Equal(id, Assert.Single(Controller.lostPeople).id);
        // Nobody is left: the game is over, counted with the loss, and a new survivor starts.
        Assert.True(Controller.gameoverPanel.activeSelf);
        // The lost count shown reads 1.
        Assert.EndsWith(": 1", Controller.lostSurvs.text);
        Assert.NotEqual(id, Assert.Single(Controller.GetZFHDJSON().ppl).id);
    }

    [Fact]
    public void TheScopeCatchesTheZombieItIsAimedAt()
    {
        Play.Seed = 4;
        Shell shell = Raid(z => z.zgn = 1);
        shell.Wait(0.5f);
        Assert.False(Controller.scope.enabled);
        shell.Run("click " + House(h => h.isCatch) + ".InDaHouse");
        Assert.True(Controller.scope.enabled);
        shell.Wait(0.5f);
        ZombieCatch zombie = Object.FindObjectsOfType<ZombieCatch>().First();
        Vector3 point = Camera.main.WorldToScreenPoint(zombie.transform.position);
        // Invariant formatting keeps a point as the decimal mark in the command, whatever the
        // culture.
        shell.Run(FormattableString.Invariant($"touch Scope down {point.x} {point.y}"));
        Assert.Single(Controller.catchedZombies);
        shell.Run("click OnlineRaid.CloseCatchZombies");
        // Closing moves the caught zombie into the save.
        Assert.Single(Controller.GetZFHDJSON().zmbs);
    }
}
