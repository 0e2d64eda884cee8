/*
 * Checks the rules behind hero unlocking, level clears, the ad and rate prompts, failed rewarded
 * videos and the singletons that persist across scenes. It uses the same fresh-install base and
 * command loop as the job tests. Some facts call controllers directly or edit their state in place
 * to reach mixed cases.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules and error paths that the game rests on.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Asserts which criterion UnlockUserHero reports through its out parameter and returns whether
    /// the unlock happened, so each call checks both.
    /// </summary>
    static bool Unlock(int hero, HeroUnlockCriteria expectedFailure)
    {
        HeroUnlockCriteria failed;
        bool unlocked = UserHeroController.SharedInstance.UnlockUserHero(hero, out failed);
        Assert.Equal(expectedFailure, failed);
        return unlocked;
    }

    [Fact]
    public void UnlockCriteriaAndTheirFailures()
    {
        // Hero 3 is level-based. With 2 levels unlocked it fails, and raising UnlockedLevelNumber
        // to 3 in memory lets it unlock.
        Saved("_lvlUnlocked", 2);
        Assert.False(Unlock(3, HeroUnlockCriteria.LevelBased));
        UIManager.SharedInstance.UnlockedLevelNumber = 3;
        Assert.True(Unlock(3, HeroUnlockCriteria.LevelBased));
        Assert.False(Unlock(3, HeroUnlockCriteria.Both));
        Assert.False(Unlock(4, HeroUnlockCriteria.Both));

        // Hero 1 costs cash and a fresh install has none, so the unlock fails and the hero stays
        // locked.
        Assert.False(Unlock(1, HeroUnlockCriteria.VirtualCurrency));
        Assert.False(UserHeroController.SharedInstance.IsUserHeroUnlocked(1));

        // Two NextHero steps reach hero index 2, whose Unlock starts a purchase of Skus[1]. Only
        // the paid callback unlocks it and hides Unlock.
        Assert.Contains("purchase of " + Scenes.Skus[1], Run("click Play", "click NextHero", "click NextHero", "click Unlock"));
        Assert.False(UserHeroController.SharedInstance.IsUserHeroUnlocked(2));
        Paid(Scenes.Skus[1]);
        Assert.True(UserHeroController.SharedInstance.IsUserHeroUnlocked(2));
        Assert.False(Active("Unlock"));

        // The test edits hero 1's returned metadata to Both with no secondary value and expects
        // the change to take effect. Unlock then starts the Skus[0] purchase with no out-of-cash
        // popup, and a direct unlock with 500 cash succeeds and spends all of it.
        UserHeroMetadata both = UserHeroController.SharedInstance.GetUserUnlockMeta(1);
        both.unlockCriteria = HeroUnlockCriteria.Both;
        both.secondaryUnlockValue = 0;
        Assert.Contains("purchase of " + Scenes.Skus[0], Run("click PreviousHero", "click Unlock"));
        Assert.False(Active("Popup(Clone)"));
        UIManager.SharedInstance.PlayerCash = 500;
        Assert.True(Unlock(1, HeroUnlockCriteria.Both));
        Assert.Equal(0, UIManager.SharedInstance.PlayerCash);
    }

    [Fact]
    public void OnlyTheCarClearsALevelOnceAndOnlyTheNewestUnlocksTheNext()
    {
        Saved("_lvlUnlocked", 3);
        StartLevel(1);
        // A collider on the camera entering the finish does not clear the level. Two finishes pay
        // only once: 60 seconds left gives 1000 + 30000 / 7 = 1000 + 4285 = 5285. Clearing level 1
        // leaves the unlocked count at 3.
        Engine.SendMessage(Find("FinishLine(Clone)"), "OnTriggerEnter", Find("Main Camera").AddComponent<Collider>());
        Assert.False(Active("LevelClearMenu"));
        Run("finish", "finish");
        Assert.Equal(1000 + 500 * 60 / 7, PlayerPrefs.GetInt("_cash"));
        Assert.Equal(3, UIManager.SharedInstance.UnlockedLevelNumber);
    }

    [Fact]
    public void TheLastLevelReplays()
    {
        // Level 10 is the last level, so PlayNext loads it again, spawning at x 1000.
        Saved("_lvlUnlocked", 10);
        StartLevel(10);
        Run("finish", "click PlayNext");
        Assert.Equal(10, UIManager.SharedInstance.CurrentSelectedLevel);
        Assert.Equal(new Vector3(1000, 0, 0), Find("Car1(Clone)").transform.position);
    }

    [Fact]
    public void TheRateDialogComesInsteadOfAnAdAtTheSecondClearOnlyUntilRated()
    {
        // The second clear in a session brings the rate dialog in place of the interstitial. Once
        // RATED is saved, a new session's second clear shows the ad again.
        StartLevel(1);
        Assert.Contains("[ads] interstitial shown", Run("finish"));
        Run("click Restart");
        string second = Run("finish");
        Assert.Contains("[rate dialog]", second);
        Assert.DoesNotContain("[ads]", second);
        Run("answer RATED");

        Restart();
        StartLevel(1);
        Run("finish", "click Restart");
        Assert.Contains("[ads] interstitial shown", Run("finish"));
    }

    [Fact]
    public void WithNoVideoReadyThePopupStaysOpenAndNoCashIsGiven()
    {
        // The fill variable is read at launch, hence the restart. With it at 0 no rewarded video
        // plays, the popup stays open and cash stays 0.
        Environment.SetEnvironmentVariable("ADMOB_REWARDED_FILL", "0");
        Restart();
        Run("click EarnCash", "click Play", "click NextHero", "click Unlock", "click Watch Video");
        Assert.True(Active("Popup(Clone)"));
        Assert.Equal(0, PlayerPrefs.GetInt("_cash"));
    }

    [Fact]
    public void SingletonsStayOneAfterSceneReloads()
    {
        // Going back to the menu twice keeps the same UIManager and one root object for each
        // manager name, and EarnCash still updates the label.
        UIManager ui = UIManager.SharedInstance;
        StartLevel(1);
        Run("click Pause", "click MainMenu", "click Play", "click Select", "click 1", "click Pause", "click MainMenu");
        Assert.Same(ui, UIManager.SharedInstance);
        foreach (string name in new[] { "Canvas", "AudioManager", "IAPController", "AdsManager", "RateUs", "UserHeroController", "LocalNotificationManager" })
        {
            Assert.Single(Engine.SceneObjects(), go => go.name == name && go.transform.parent == null);
        }
        Assert.Contains("[ads] rewarded video shown", Run("click EarnCash"));
        Assert.Equal("Cash : $" + AdmobPlugin.RewardAmount, Label("Cash"));
    }
}
