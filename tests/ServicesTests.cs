/*
 * Exercises FirebaseZFHD: accounts, the user and base records, the rating update, and the enemy
 * and rating queries; JoystickTests then checks the OneStick joystick. A FirebaseZFHD call
 * finishes over later frames, so Call raises isWorking, runs the call and steps frames until the
 * component clears the flag. Results are then read from snapshot, haveErrors and errorMessage.
 * AddUsers fills the store with accounts whose indx and sc follow fixed formulas, and the expected
 * query results are computed from those formulas.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Firebase.Auth;
using Firebase.Database;
using UnityEngine;
using Xunit;

public class FirebaseTests
{
    static FirebaseZFHD Start()
    {
        FirebaseZFHD fb = Play.Component<FirebaseZFHD>();
        Runtime.Run(fb.Initialize);
        return fb;
    }

    /// <summary>Starts a call as the game does and runs frames while it works.</summary>
    static void Call(FirebaseZFHD fb, Action call)
    {
        // The flag is raised before the call so the loop waits for the call to clear it; after at
        // most 100 frames it must be clear.
        fb.isWorking = true;
        Runtime.Run(call);
        for (int i = 0; i < 100 && fb.isWorking; i++) Runtime.Step();
        Assert.False(fb.isWorking);
    }

    static string Uid { get { return FirebaseAuth.DefaultInstance.CurrentUser.UserId; } }

    [Fact]
    public void SignUpThenSignInAndTheLoginErrors()
    {
        FirebaseZFHD fb = Start();
        Call(fb, () => fb.CreateUser("anna@mail.example", "secret1"));
        Assert.False(fb.haveErrors);
        string uid = Uid;
        fb.LogOut();
        Assert.Null(FirebaseAuth.DefaultInstance.CurrentUser);
        // Signing up again with the same e-mail and password signs in to the same account.
        Call(fb, () => fb.CreateUser("anna@mail.example", "secret1"));
        Assert.False(fb.haveErrors);
        Assert.Equal(uid, Uid);
        // The same e-mail with another password is a login error.
        Call(fb, () => fb.CreateUser("anna@mail.example", "other12"));
        Assert.True(fb.haveErrors);
        Assert.Equal(Locale.GetDescription("oerrorlogin"), fb.errorMessage);
        // A three-character password fails with the password message.
        Call(fb, () => fb.CreateUser("bob@mail.example", "abc"));
        Assert.True(fb.haveErrors);
        Assert.Equal(Locale.GetDescription("oerrorpass"), fb.errorMessage);
        Call(fb, () => fb.CreateUser("", "secret1"));
        Assert.True(fb.haveErrors);
        Call(fb, () => fb.LoginUser("nobody@mail.example", "secret1"));
        Assert.True(fb.haveErrors);
    }

    [Fact]
    public void WhatIsWrittenIsReadBackAndOutlivesTheSession()
    {
        FirebaseZFHD fb = Start();
        Call(fb, () => fb.CreateUser("cara@mail.example", "secret1"));
        Call(fb, fb.CheckUserData);
        // Right after sign-up no user record exists yet.
        Assert.False(fb.snapshot.Exists);
        var user = new OnlineJSON.OnlineUser { nick = "Cara", cntr = 3, indx = "0.42", sc = 7 };
        Call(fb, () => fb.CreateUserData(user));
        var zfhd = new OnlineJSON.ZFHDJSON { day = 4, wood = 12, ppl = new List<OnlineJSON.OnlinePeople> { new OnlineJSON.OnlinePeople { name = "Ann", id = "abcdef" } } };
        Call(fb, () => fb.CreateZFHDData(zfhd));
        Call(fb, fb.CheckUserData);
        // Firebase returns whole numbers as long; 3 and 4 match the cntr and day written above.
        Assert.Equal(3L, fb.snapshot.Value);
        Call(fb, fb.CheckZFHDData);
        Assert.Equal(4L, fb.snapshot.Value);
        // A reset scene and a new FirebaseZFHD from the prefab still read the stored base and
        // rating.
        Runtime.Reset();
        Scenes.Register();
        fb = UnityEngine.Object.Instantiate(Scenes.Prefab("Firebase", "Untagged", typeof(FirebaseZFHD))).GetComponent<FirebaseZFHD>();
        Runtime.Run(fb.Initialize);
        Call(fb, fb.GetZFHDData);
        var back = JsonUtility.FromJson<OnlineJSON.ZFHDJSON>(fb.snapshot.GetRawJsonValue());
        Assert.Equal(12, back.wood);
        Assert.Equal("Ann", back.ppl[0].name);
        Call(fb, fb.GetMyRating);
        Assert.Equal("Cara", JsonUtility.FromJson<OnlineJSON.OnlineUser>(fb.snapshot.GetRawJsonValue()).nick);
    }

    [Fact]
    public void SetMyRatingChangesOnlyTheScore()
    {
        FirebaseZFHD fb = Start();
        Call(fb, () => fb.CreateUser("dan@mail.example", "secret1"));
        Call(fb, () => fb.CreateUserData(new OnlineJSON.OnlineUser { nick = "Dan", cntr = 5, indx = "0.10", sc = 1 }));
        // Only sc, 30, is taken from the new record; nick, country and index keep their stored
        // values.
        Call(fb, () => fb.SetMyRating(new OnlineJSON.OnlineUser { nick = "Other", cntr = 9, indx = "0.99", sc = 30 }));
        Call(fb, fb.GetMyRating);
        var me = JsonUtility.FromJson<OnlineJSON.OnlineUser>(fb.snapshot.GetRawJsonValue());
        Assert.Equal(("Dan", 5, "0.10", 30), (me.nick, me.cntr, me.indx, me.sc));
    }

    static void AddUsers(FirebaseZFHD fb, int count)
    {
        for (int i = 0; i < count; i++)
        {
            Call(fb, () => fb.CreateUser("user" + i + "@mail.example", "secret1"));
            // indx is (i·37 mod count)/count to two places and sc is (i·7 mod 25)·10 + i; with
            // count 12, i = 1 gives 0.08 and 71. For 25 users every sc is different.
            var user = new OnlineJSON.OnlineUser { nick = "U" + i, indx = ((i * 37 % count) / (float)count).ToString("F2", CultureInfo.InvariantCulture), sc = i * 7 % 25 * 10 + i };
            Call(fb, () => fb.CreateUserData(user));
        }
    }

    [Fact]
    public void EnemiesComeFromARandomPointInTheIndexOrder()
    {
        FirebaseZFHD fb = Start();
        AddUsers(fb, 12);
        // Seeding twice makes the value drawn here the same one GetEnemies draws as its start.
        UnityEngine.Random.InitState(3);
        string start = UnityEngine.Random.value.ToString("F2", CultureInfo.InvariantCulture);
        UnityEngine.Random.InitState(3);
        Call(fb, () => fb.GetEnemies(4));
        List<string> got = fb.snapshot.Children.Select(c => (string)c.Child("indx").Value).ToList();
        List<string> all = Enumerable.Range(0, 12).Select(i => ((i * 37 % 12) / 12f).ToString("F2", CultureInfo.InvariantCulture)).OrderBy(s => s, StringComparer.Ordinal).ToList();
        // The expected list is every indx in ordinal order, from the first not below the start,
        // four of them.
        Assert.Equal(all.Where(s => string.CompareOrdinal(s, start) >= 0).Take(4), got);
    }

    [Fact]
    public void RatingsAreTheTwentyHighestInAscendingOrder()
    {
        FirebaseZFHD fb = Start();
        AddUsers(fb, 25);
        Call(fb, fb.GetRatings);
        List<int> scores = fb.snapshot.Children.Select(c => JsonUtility.FromJson<OnlineJSON.OnlineUser>(c.GetRawJsonValue()).sc).ToList();
        // The 25 scores sorted, less the lowest five, give the expected top twenty in ascending
        // order.
        List<int> expected = Enumerable.Range(0, 25).Select(i => i * 7 % 25 * 10 + i).OrderBy(s => s).Skip(5).ToList();
        Assert.Equal(expected, scores);
    }
}

public class JoystickTests
{
    [Fact]
    public void OneStickDrivesTheJoystickAxes()
    {
        OneStick stick = Play.Component<OneStick>();
        var shell = new Shell();
        // The knob's resting position is used as the touch point.
        Vector3 start = stick.joy.transform.position;
        shell.Run("touch OneStick down " + start.x + " " + start.y);
        shell.Run("touch OneStick drag " + (start.x + 50) + " " + (start.y - 250));
        // Moving 50 px right reads 0.5, while 250 px down reads only -1, so the axis stops at -1.
        Assert.Equal(0.5f, UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Horizontal"), 3);
        Assert.Equal(-1f, UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Vertical"), 3);
        // Releasing zeroes the axes and returns the knob to where it started.
        shell.Run("touch OneStick up");
        Assert.Equal(0f, UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Horizontal"));
        Assert.Equal(start, stick.joy.transform.position);
    }
}
