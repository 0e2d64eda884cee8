/*
 * Drives the game end to end through its command loop. Each fact starts from the fresh install
 * that the base class makes, types commands such as click, call, wait, finish, pause and answer,
 * and then checks active objects, labels, saved PlayerPrefs keys and the printed log. Paid
 * completes a purchase by firing the billing callback directly. Saved simulates an earlier session
 * by writing a key and restarting. Facts run one at a time because the assembly disables
 * parallelization and they all share static game state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One short test for each thing the game does, through the example's start.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Both constants are matched with Contains, so a line with an ad unit after it still matches.
    /// They differ right after "[ads] ", so neither can match the other's line.
    /// </summary>
    const string Interstitial = "[ads] interstitial shown";
    const string VideoInterstitial = "[ads] video interstitial shown";

    /// <summary>
    /// Saved restarts after writing the key, so 1500 is read at launch and shown with a group
    /// separator as $1,500. The banner and menu music come from launch itself, which is why
    /// Printed, not Run, is searched for them.
    /// </summary>
    [Fact]
    public void LaunchShowsTheMainMenuWithSavedCashMusicBannerAndIAP()
    {
        Saved("_cash", 1500);
        Assert.True(Active("MainMenu"));
        Assert.False(new[] { "HeroMenu", "LevelsMenu", "PausedMenu", "LevelClearMenu", "GameOverMenu", "GamePlayMenu", "LoadingPanel", "Restore" }.Any(Active));
        Assert.Equal("Cash : $1,500", Label("Cash"));
        Assert.True(IAPController.SharedInstance.IsIAPInitialized);
        Assert.Contains("[audio] music menu_music", Printed);
        Assert.Contains("[ads] banner shown at Bottom", Printed);
        // ShowAds prints an interstitial line ending with the ad unit in parentheses, and only
        // this call's output is searched.
        Assert.Contains(Interstitial + " (ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX)", Run("call AdsManager.ShowAds"));
    }

    [Fact]
    public void PlayOpensTheHeroMenuWithAVideoInterstitial()
    {
        // Play is the menu step that shows the video interstitial, and the hero menu replaces the
        // main menu rather than opening over it.
        Assert.Contains(VideoInterstitial, Run("click Play"));
        Assert.True(Active("HeroMenu"));
        Assert.False(Active("MainMenu"));
    }

    [Fact]
    public void MoreGamesAndLikeUsOpenTheDeveloperPage()
    {
        Assert.Contains("[url] opened market://dev?id=Example+Games+Studio", Run("click MoreGames"));
        Assert.Contains("[url] opened market://dev?id=Example+Games+Studio", Run("click LikeUs"));
    }

    [Fact]
    public void EarnCashAddsTheRewardedVideosReward()
    {
        // Cash starts at 0 on a fresh install, so after one rewarded video both the saved _cash
        // and the label equal exactly RewardAmount.
        Assert.Contains("rewarded video shown", Run("click EarnCash"));
        Assert.Equal(AdmobPlugin.RewardAmount, PlayerPrefs.GetInt("_cash"));
        Assert.Equal("Cash : $" + AdmobPlugin.RewardAmount, Label("Cash"));
    }

    [Fact]
    public void RateUsSavesRatedOrDeclinedButNotRemind()
    {
        Assert.Contains("[rate dialog] Like this game?", Run("click RateUs"));
        // REMIND leaves isRated at 0 so the dialog can come again. DECLINED saves 1, and from then
        // on ShowRateUs prints a thanks line instead of the dialog.
        Run("answer REMIND");
        Assert.Equal(0, PlayerPrefs.GetInt("isRated"));
        Run("click RateUs", "answer DECLINED");
        Assert.Equal(1, PlayerPrefs.GetInt("isRated"));
        Assert.Contains("Thanks for Support!", Run("call RateUs.ShowRateUs"));
    }

    [Fact]
    public void NoAdsOnTheUnpaidStoreKeepsTheAds()
    {
        // A fresh install has no working billing, so the no-ads purchase fails, noads stays 0 and
        // interstitials still show.
        Assert.Contains("InApp Purchase Failed. Reason = Billing unavailable", Run("click NoAds"));
        Assert.Equal(0, PlayerPrefs.GetInt("noads"));
        Assert.Contains(Interstitial, Run("call AdsManager.ShowInterstitialAds"));
    }

    [Fact]
    public void NoAdsPaidRemovesBannerAndInterstitials()
    {
        // Skus[0] is the no-ads product, and paying for it sets noads to 1. Rewarded videos still
        // play on request, while the banner, ShowAds and Play's video interstitial print no ad
        // line.
        Run("click NoAds");
        Paid(Scenes.Skus[0]);
        Assert.Equal(1, PlayerPrefs.GetInt("noads"));
        Assert.Contains("[ads] rewarded video shown", Run("click EarnCash"));
        Assert.DoesNotContain("[ads]", Run("call AdsManager.ShowBanner", "call AdsManager.ShowAds", "click Play"));
        // noads is read back from PlayerPrefs after the restart, so the block on ads outlives the
        // session.
        Restart();
        Assert.DoesNotContain("[ads]", Run("show"));
    }

    [Fact]
    public void RestoreAwardsRestoredItemsAndNothingOnTheUnpaidStore()
    {
        // Restore on the unpaid store finds 0 purchases. A Restored transaction delivered straight
        // to the payment manager's callback then counts like a purchase and sets noads.
        Assert.Contains("[storekit] restoring 0 purchases", Run("call UIManager.OnRestoreClicked"));
        Assert.Equal(0, PlayerPrefs.GetInt("noads"));
        SA.IOSNative.StoreKit.PaymentManager.OnTransactionComplete(new SA.IOSNative.StoreKit.PurchaseResult {
            ProductIdentifier = Scenes.Skus[0], State = SA.IOSNative.StoreKit.PurchaseState.Restored });
        Assert.Equal(1, PlayerPrefs.GetInt("noads"));
    }

    [Fact]
    public void CarouselWrapsAndLocksSelectOnLockedHeroes()
    {
        // PreviousHero from the first hero wraps to Hero4, the last of four. Object names count
        // from 1 while _selectedUserHero counts from 0, so 0 means Hero1 is still saved. Browsing
        // to a locked hero neither saves it nor enables Select.
        Run("click Play", "click PreviousHero");
        Assert.True(Active("Hero4") && !Active("Hero1"));
        Assert.False(Interactable("Select"));
        Assert.True(Active("Unlock"));
        Assert.Equal(0, PlayerPrefs.GetInt("_selectedUserHero"));
        // NextHero wraps from Hero4 back to the unlocked Hero1, so Unlock hides and Select is
        // enabled again.
        Run("click NextHero");
        Assert.True(Active("Hero1") && !Active("Hero4") && !Active("Unlock"));
        Assert.True(Interactable("Select"));
    }

    [Fact]
    public void UnlockByCashTakesThePriceAndSavesTheUnlock()
    {
        // Hero index 1 (Hero2) costs 500 here: 800 - 500 leaves 300. Unlocking also saves
        // _isHeroUnlocked1 and makes that hero the selected one.
        Saved("_cash", 800);
        Run("click Play", "click NextHero", "click Unlock");
        Assert.Equal(300, PlayerPrefs.GetInt("_cash"));
        Assert.Equal(1, PlayerPrefs.GetInt("_isHeroUnlocked1"));
        Assert.True(Interactable("Select"));
        Assert.Equal(1, PlayerPrefs.GetInt("_selectedUserHero"));
    }

    [Fact]
    public void OutOfCashPopupCancelsOrPlaysAVideo()
    {
        // With 0 cash the same unlock opens an instantiated popup titled Out of Cash!, and Cancel
        // closes it with nothing changed.
        Run("click Play", "click NextHero", "click Unlock");
        Assert.Equal("Out of Cash!", Label("Title"));
        Run("click Cancel");
        Assert.False(Active("Popup(Clone)"));
        // Unlock reopens the popup. Watch Video plays a rewarded video, closes the popup and
        // credits RewardAmount rather than the hero's price.
        Assert.Contains("rewarded video shown", Run("click Unlock", "click Watch Video"));
        Assert.False(Active("Popup(Clone)"));
        Assert.Equal(AdmobPlugin.RewardAmount, PlayerPrefs.GetInt("_cash"));
    }

    [Fact]
    public void HeroMenuToLevelsAndBackWithInterstitials()
    {
        // Each Back steps one menu back and shows a plain interstitial.
        Run("click Play", "click Select");
        Assert.True(Active("LevelsMenu") && !Active("HeroMenu"));
        Assert.Contains(Interstitial, Run("click Back"));
        Assert.True(Active("HeroMenu") && !Active("LevelsMenu"));
        Assert.Contains(Interstitial, Run("click Back"));
        Assert.True(Active("MainMenu"));
    }

    [Fact]
    public void LevelsMenuOpensOnlyUnlockedLevels()
    {
        // With _lvlUnlocked at 2, the buttons named 1 to 10 show two-digit labels 01 to 10 on
        // their first child. Only levels up to 2 are interactable, and clicking 3 just prints that
        // it is locked.
        Saved("_lvlUnlocked", 2);
        Run("click Play", "click Select");
        Assert.Equal(Enumerable.Range(1, 10).Select(i => i.ToString("D2")), Enumerable.Range(1, 10).Select(i => Find(i.ToString()).transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text));
        Assert.True(Interactable("2") && !Interactable("3"));
        Assert.Contains("Button 3 is locked.", Run("click 3"));
        // Opening an unlocked level shows an interstitial and records the level. It ends with the
        // gameplay controller and menu up and the loading panel hidden.
        Assert.Contains(Interstitial, Run("click 2"));
        Assert.Equal(2, UIManager.SharedInstance.CurrentSelectedLevel);
        Assert.True(Active("GamePlayController") && Active("GamePlayMenu") && !Active("LoadingPanel"));
    }

    [Fact]
    public void PlayingPutsTheSelectedCarAtTheSpawnAndTheArrowOnTheFinish()
    {
        // _isHeroUnlocked1 is written without a restart, so the restart inside Saved picks it up
        // along with _selectedUserHero. Hero index 1 therefore spawns as Car2(Clone).
        PlayerPrefs.SetInt("_isHeroUnlocked1", 1);
        Saved("_selectedUserHero", 1);
        Assert.Contains("[audio] music gameplay_music", StartLevel(1));
        Transform car = Find("Car2(Clone)").transform;
        Transform finish = Find("FinishLine(Clone)").transform;
        // Level 1 puts the car at x 100 and the finish 350 ahead on z. The car's first child turns
        // to face the finish, and the camera follows this car.
        Assert.Equal(new Vector3(100, 0, 0), car.position);
        Assert.Equal(new Vector3(100, 0, 350), finish.position);
        Assert.Equal(Quaternion.LookRotation(finish.position - car.position), car.GetChild(0).rotation);
        Assert.Same(car.gameObject, Object.FindObjectOfType<RCC_Camera>().playerCar);
        // Level 1 gives 60 seconds, shown as minutes and seconds, and wait 5 leaves 55.
        Assert.Equal("Time Left : 01:00", Label("TimerLabel"));
        Run("wait 5");
        Assert.Equal("Time Left : 00:55", Label("TimerLabel"));
    }

    [Fact]
    public void WinningPaysForTimeLeftAndUnlocksTheNextLevel()
    {
        // wait 7 leaves 53 of 60 seconds, so the expected cash uses integer division: 500 * 53 =
        // 26500, 26500 / 7 = 3785, and 1000 + 3785 = 4785. The win also unlocks level 2, plays the
        // complete sound, shows an interstitial and holds the brake.
        StartLevel(1);
        string win = Run("wait 7", "finish");
        Assert.Equal(1000 + 500 * 53 / 7, PlayerPrefs.GetInt("_cash"));
        Assert.Equal(2, UIManager.SharedInstance.UnlockedLevelNumber);
        Assert.True(Active("LevelClearMenu"));
        Assert.Contains("[audio] sound game_complete", win);
        Assert.Contains(Interstitial, win);
        Assert.True(Find("Brake").GetComponent<RCC_UIController>().pressing);
    }

    [Fact]
    public void LosingWhenTimeRunsOut()
    {
        StartLevel(1);
        // The gas is held so the test can check that losing releases it. After 59 seconds 1 is
        // left and there is no game over; the next second reaches zero.
        Find("Gas").GetComponent<RCC_UIController>().pressing = true;
        Assert.DoesNotContain("game_over", Run("wait 59"));
        string lose = Run("wait 1");
        Assert.Contains("[audio] sound game_over", lose);
        Assert.Contains(Interstitial, lose);
        Assert.True(Active("GameOverMenu"));
        Assert.False(Find("Gas").GetComponent<RCC_UIController>().pressing);
    }

    [Fact]
    public void ExtraTimeGivesHalfTheLevelTimeAndTheFinishWorksAgain()
    {
        // Half of level 1's 60 seconds gives 30. The finish is sent while the game-over menu is
        // up, before ExtraTime. After ExtraTime the brake is released, the timer runs again and a
        // later finish opens the clear menu.
        StartLevel(1);
        Run("wait 60", "finish", "click ExtraTime");
        Assert.False(Active("GameOverMenu"));
        Assert.Equal("Time Left : 00:30", Label("TimerLabel"));
        Assert.False(Find("Brake").GetComponent<RCC_UIController>().pressing);
        Run("wait 2");
        Assert.Equal("Time Left : 00:28", Label("TimerLabel"));
        Run("finish");
        Assert.True(Active("LevelClearMenu"));
    }

    [Fact]
    public void PauseFreezesTimeAndResumeSetsItGoing()
    {
        // Pause shows an interstitial and stops time, so wait 5 leaves the timer at 01:00. After
        // Resume, seconds count again.
        StartLevel(1);
        Assert.Contains(Interstitial, Run("click Pause"));
        Assert.True(Active("PausedMenu"));
        Run("wait 5");
        Assert.Equal("Time Left : 01:00", Label("TimerLabel"));
        Run("click Resume", "wait 2");
        Assert.False(Active("PausedMenu"));
        Assert.Equal("Time Left : 00:58", Label("TimerLabel"));
    }

    [Fact]
    public void RestartLoadsTheLevelWithAFullTimer()
    {
        StartLevel(1);
        // Restart from the pause menu reloads the level with a full timer, and timeScale is back
        // at 1 even though the level was left paused.
        Run("wait 5", "click Pause", "click Restart");
        Assert.Equal("Time Left : 01:00", Label("TimerLabel"));
        Assert.Equal(1f, Time.timeScale);
        // Loading scene 1 again resets the timer and leaves exactly one car, so the earlier
        // scene's car does not linger.
        Run("wait 5", "call UIManager.LoadSceneAsync 1");
        Assert.Equal("Time Left : 01:00", Label("TimerLabel"));
        Assert.Single(Engine.SceneObjects(), go => go.name == "Car1(Clone)");
    }

    [Fact]
    public void MainMenuFromALevelAndTheCarouselOnTheNewScene()
    {
        StartLevel(1);
        // MainMenu from a level shows the video interstitial and switches back to the menu music,
        // and the gameplay objects are gone.
        string back = Run("click Pause", "click MainMenu");
        Assert.Contains(VideoInterstitial, back);
        Assert.Contains("[audio] music menu_music", back);
        Assert.True(Active("MainMenu") && !Active("GamePlayMenu") && !Active("GamePlayController"));
        // The carousel still works on the new scene: it starts at Hero1 and NextHero moves to
        // Hero2.
        Run("click Play", "click NextHero");
        Assert.True(Active("Hero2") && !Active("Hero1"));
    }

    [Fact]
    public void PlayNextLoadsTheNextLevel()
    {
        StartLevel(1);
        // PlayNext after clearing level 1 loads level 2, which spawns at x 200 and gives 70
        // seconds, shown as 01:10.
        Run("finish", "click PlayNext");
        Assert.Equal(2, UIManager.SharedInstance.CurrentSelectedLevel);
        Assert.Equal(new Vector3(200, 0, 0), Find("Car1(Clone)").transform.position);
        Assert.Equal("Time Left : 01:10", Label("TimerLabel"));
    }

    [Fact]
    public void NotificationsAreScheduledInTheBackgroundAndCancelledBack()
    {
        // Going to the background schedules two notifications, one in an hour (3600 s) and one in
        // a day (86400 s), each with its own icon, sound and vibration. Coming back cancels every
        // scheduled one.
        string pause = Run("pause");
        Assert.Contains("'Your car is waiting' 'Come back and race!' in 3600 s (icon default, sound default, vibration off, picture notification_picture)", pause);
        Assert.Contains("'Free cash' 'Watch a video for free cash' in 86400 s (icon ic_car, sound engine, vibration on, picture notification_picture)", pause);
        Run("resume");
        Assert.Empty(AndroidNotificationManager.Instance.Scheduled);
        // The quotes keep the space inside one argument, which holds title, body and delay in
        // seconds split by commas. Added to the two built-in ones, the next pause schedules three.
        Run("call LocalNotificationManager.AddLocalNotificationToScheduler \"Hi,Race again,60\"");
        Assert.Contains("'Hi' 'Race again' in 60 s", Run("pause"));
        Assert.Equal(3, AndroidNotificationManager.Instance.Scheduled.Count);
    }

    [Fact]
    public void ShareWithAndWithoutAnImage()
    {
        // Quotes keep spaces within one argument, and a third argument adds an image to the share.
        Assert.Contains("[share] 'My score' 'I won'", Run("call SocialSharingManager.ShowNativeShareDialog \"My score\" \"I won\""));
        Assert.Contains("[share] 'Score' 'Won' with image shot.png", Run("call SocialSharingManager.ShowNativeShareDialog Score Won shot.png"));
    }

    [Fact]
    public void IAPCallsReadProductsAndConsumePaidConsumables()
    {
        // Products can be read by index or by SKU. An unknown SKU gives details whose productId is
        // null rather than failing.
        Assert.Contains("= True", Run("call IAPController.IsIAPInitialized"));
        Assert.Contains("productId = " + Scenes.Skus[0], Run("call IAPController.GetProductDetails 0"));
        Assert.Contains("productId = " + Scenes.Skus[1], Run("call IAPController.GetProductDetails " + Scenes.Skus[1]));
        Assert.Null(IAPController.SharedInstance.GetProductDetails("unknown").productId);
        // A non-consumable purchase fails while billing is unavailable. A consumable whose payment
        // arrives through Paid is consumed at once, and the log shows it.
        Assert.Contains("Billing unavailable", Run("call IAPController.PurchaseNonConsumableProduct 1"));
        Run("call IAPController.PurchaseConsumableProduct 0");
        Paid(Scenes.Skus[0]);
        Assert.Contains("OnAndroidProductConsumed " + Scenes.Skus[0], Printed);
    }

    [Fact]
    public void MusicCalls()
    {
        // Pause and stop report on the menu music started at launch. The play calls take a volume
        // argument, which is printed with the track.
        Assert.Contains("[audio] music menu_music paused", Run("call AudioManager.PauseBGMusic"));
        Assert.Contains("[audio] music menu_music stopped", Run("call AudioManager.StopBGMusic"));
        Assert.Contains("[audio] music menu_music (volume 0.5", Run("call AudioManager.PlayMenuBGSound 0.5"));
        Assert.Contains("[audio] music gameplay_music (volume 0.25", Run("call AudioManager.PlayGamePlayBGSound 0.25"));
    }

    [Fact]
    public void ProgressSurvivesARestart()
    {
        // Starting from 600 cash, the run clears level 1, rates the game, unlocks hero index 1 by
        // cash and buys no-ads. The cash is read rather than computed, so only its survival across
        // the restart is checked.
        Saved("_cash", 600);
        StartLevel(1);
        Run("finish", "click MainMenu", "click RateUs", "answer RATED", "click Play", "click NextHero", "click Unlock");
        Paid(Scenes.Skus[0]);
        int cash = PlayerPrefs.GetInt("_cash");
        Restart();
        Assert.Equal(1, UIManager.SharedInstance.CurrentSelectedHero);
        // C0 in en-US formats with a dollar sign, group separators and no decimals, for example
        // 1500 as $1,500, which matches the label.
        Assert.Equal(string.Format(new System.Globalization.CultureInfo("en-US"), "Cash : {0:C0}", cash), Label("Cash"));
        Assert.True(UserHeroController.SharedInstance.IsUserHeroUnlocked(1));
        Assert.Equal(2, UIManager.SharedInstance.UnlockedLevelNumber);
        Assert.Contains("Thanks for Support!", Run("call RateUs.ShowRateUs"));
        // noads survives the restart, so ShowAds prints nothing.
        Assert.DoesNotContain("[ads]", Run("call AdsManager.ShowAds"));
    }
}
