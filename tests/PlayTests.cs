/*
 * Drives the built game through GameTest's helpers, one fact per feature. Each test gets a freshly
 * reset engine, sends typed commands (click, press, release, slider, wait) and checks panels, game
 * state, score, song time, player state and the names of sounds started. Song time and map
 * position are tied: Find expects level objects at twice their song time along the map's local x,
 * and the map is expected at minus two map units per second of song. Several tests pass a later
 * start time to StartLevel to reach one obstacle without playing the whole level. AutoModeTests
 * builds the game in auto mode and expects it to finish the song alone.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a feature, played as a user would: keys, clicks and waits.
/// </summary>
public class PlayTests : GameTest
{
    static UIManager UI => UIManager.Instance;

    /// <summary>
    /// Keeps the fixed order of the six panels listed here, so a test compares against arrays such
    /// as {"GamingPanel", "PlayPanel"} in that order.
    /// </summary>
    static string[] ActivePanels()
    {
        GameObject[] panels = { UI.StartPanel, UI.SettingPanel, UI.GamingPanel, UI.PausePanel, UI.PlayPanel, UI.EndPanel };
        return panels.Where(panel => panel.activeSelf).Select(panel => panel.name).ToArray();
    }

    [Fact]
    public void StartUp_LoadsBothScenesAndShowsMainMenu()
    {
        Assert.True(SceneManager.GetSceneByName("Persistent").isLoaded);
        Assert.True(SceneManager.GetSceneByName("Level_01").isLoaded);
        Assert.Equal(new[] { "StartPanel" }, ActivePanels());
        Assert.Equal(GameState.MainMenu, State);
        Assert.Equal(StateType.Idle, PlayerState);
        // Just over a second of frames is allowed for the black mask to be switched off after
        // start-up.
        Run("wait 1.1");
        Assert.False(UI.BlackMask.gameObject.activeSelf);
    }

    [Fact]
    public void Settings_SaveAppliesVolumesAndWindowSize_ReturnKeepsThem()
    {
        Run("click SettingButton", "slider BGM 0.5", "slider SFX 0.25",
            "click AdjustWindowSizeButton_Right", "click AdjustWindowSizeButton_Right", "click SaveSettingButton");
        Assert.Equal(new[] { "StartPanel" }, ActivePanels());
        Assert.Equal(0.5f, AudioManager.Instance.BGMAudioSource.volume);
        Assert.Equal(0.25f, AudioManager.Instance.SFXAudioSource.volume);
        Assert.Equal((1600, 900, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
        Assert.Equal(3f, UI.GetComponent<CanvasScaler>().scaleFactor);

        Run("click SettingButton");
        Assert.Equal("1600x900", UI.windowSizeText.text);
        Assert.Equal(0.5f, UI.BGMSlider.value);
        // Return must discard unsaved changes: the slider moved to 0.1 and the size stepped left,
        // yet the volume stays 0.5 and the width 1600.
        Run("slider BGM 0.1", "click AdjustWindowSizeButton_Left", "click ReturnButton");
        Assert.Equal(new[] { "StartPanel" }, ActivePanels());
        Assert.Equal(0.5f, AudioManager.Instance.BGMAudioSource.volume);
        Assert.Equal(1600, Screen.width);
    }

    [Fact]
    public void Start_ReloadsLevelAndMovesMapWithSong()
    {
        PlayerControl menuPlayer = PlayerControl.Instance;
        StartLevel();
        // Start reloads Level_01, so the PlayerControl singleton is expected to be a new object,
        // not the one from the menu.
        Assert.NotSame(menuPlayer, PlayerControl.Instance);
        Assert.Equal(new[] { "GamingPanel", "PlayPanel" }, ActivePanels());
        Assert.Contains("Level_01_Song", sounds);
        Run("wait 2");
        // Two seconds of 1/60 s frames is 120 frames; the 0.1 s margin allows for the frame in
        // which the song starts.
        Assert.InRange(SongTime, 1.9f, 2.1f);
        // The map runs left at two units per song second, so at 2 s its x should be near -4.
        Assert.InRange(MapControl.Instance.transform.position.x, -2 * SongTime - 0.1f, -2 * SongTime + 0.1f);
        Assert.Equal(StateType.Run, PlayerState);
    }

    [Fact]
    public void PlayerControls_SwitchLanesWithAfterimages_JumpAndAttack()
    {
        StartLevel();
        PlayerControl player = PlayerControl.Instance;
        Run("press Up", "wait 0.2", "release Up");
        // Up takes the player from lane 1 (y -0.5) to lane 0 (y 0); lanes step 0.5 downward, the
        // spacing GameTest.Lane divides by.
        Assert.Equal(0f, player.transform.position.y);
        Assert.Equal(GameManager.renderList[0], player.mainBodyRenderer.sortingLayerName);
        Run("click OnButtonDownDown", "wait 0.05", "click OnButtonDownUp", "wait 0.5");
        Assert.Equal(-0.5f, player.transform.position.y);
        // afterimagePool is private and read by reflection; after the two lane switches it is
        // expected to hold objects.
        var pool = (Queue<GameObject>)typeof(PlayerControl).GetField("afterimagePool", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player);
        Assert.NotEmpty(pool);

        // Holding Jump for 0.3 s should lift the body above 0.5; after release, 0.4 s must be
        // enough to land at 0 and run again.
        Run("press Jump", "wait 0.3");
        Assert.Equal(StateType.Jump, PlayerState);
        Assert.True(player.playerTransform.localPosition.y > 0.5f);
        Run("release Jump", "wait 0.4");
        Assert.Equal(0f, player.playerTransform.localPosition.y);
        Assert.Equal(StateType.Run, PlayerState);

        Run("click OnButtonAttackDown", "wait 0.05", "click OnButtonAttackUp");
        Assert.Equal(StateType.Attack, PlayerState);
        Assert.Contains("Attack", sounds);
        Run("wait 0.3");
        Assert.Equal(StateType.Run, PlayerState);
    }

    [Fact]
    public void Enemies_MissHurts_HitOnBeatScores100_InGreatWindow80()
    {
        StartLevel();
        // Nothing is pressed, so the enemy reaching the player at 3 s hurts; with no checkpoint
        // yet, the replay restarts the song near 0 after about a second.
        WaitUntil(3f);
        Run("wait 0.3");
        Assert.Equal(GameState.Replaying, State);
        Assert.Equal(Color.red, PlayerControl.Instance.mainBodyRenderer.color);
        Run("wait 1.1");
        Assert.Equal(GameState.Playing, State);
        Assert.InRange(SongTime, 0f, 0.4f);

        // The enemy is looked up by its 3 s position before it is hit, so its animator can be
        // checked after the tap.
        DaShaChun enemy = Find<DaShaChun>(3);
        Tap("Attack", 3f);
        Assert.Equal(100, Score);
        Assert.Contains("DaShaChun_Hit", sounds);
        Assert.True(enemy.mainBodyAnimator.GetCurrentAnimatorStateInfo(0).IsName("Trigger"));
        // The tap lands 0.08 s after the beat at 6 s; the expected score of 180 means it scores
        // 80, not 100.
        Tap("Attack", 6.08f);
        Assert.Equal(180, Score);
        Assert.Contains("WeiMianShiJie_Hit", sounds);
        Assert.Equal(StateType.Attack, PlayerState);
    }

    [Fact]
    public void CrackStone_HitBreaksItFor100()
    {
        // The song starts at 8 s so the stone at 9 s is reached after one second.
        StartLevel(8);
        Tap("Attack", 9f);
        CrackStone stone = Find<CrackStone>(9);
        Assert.Equal(StateType.Interact2, PlayerState);
        Assert.True(stone.mainAnimator.GetCurrentAnimatorStateInfo(0).IsName("Break"));
        Assert.Equal(100, Score);
        Assert.Contains("CrackStone_Break", sounds);
        Run("wait 0.5");
        // Half a second after the break the stone is expected fully transparent.
        Assert.Equal(0f, stone.mainBodyRenderer.color.a);
    }

    [Fact]
    public void GhostFires_CollectedOneByOneFor100Each()
    {
        // Up at 13.6 s moves to lane 0 before the ghost fires at 15 s; the first gives 100 on the
        // hit and the other three follow within 0.4 s, 400 in all.
        StartLevel(13.5f);
        Tap("Up", 13.6f);
        Tap("Attack", 15f);
        Assert.Equal(StateType.Interact1, PlayerState);
        Assert.Equal(100, Score);
        Run("wait 0.4");
        Assert.Equal(400, Score);
        Assert.Equal(4, sounds.Count(sound => sound == "GhostFire"));
        Assert.All(Find<GhostFireGroup>(15).ghostFires, fire => Assert.True(fire.GetComponent<GhostFire>().isTrigger));
        Assert.Equal(GameState.Playing, State);
    }

    [Fact]
    public void Star_TakenInItsLaneFor100()
    {
        // The star is taken without any attack, only by being in lane 0 when it passes near 12 s.
        StartLevel(10.5f);
        Tap("Up", 11f);
        WaitUntil(12.1f);
        Assert.Equal(100, Score);
        Assert.Contains("StarSound", sounds);
    }

    [Fact]
    public void Hazards_HurtInTheirLane_ClearedByAnotherLaneOrAJump()
    {
        // The spike at 21 s passes in lane 0 while the player stays in lane 1.
        StartLevel(19.5f);
        WaitUntil(21.5f);
        Assert.Equal(GameState.Playing, State);

        // The mine at 24 s in lane 0 is jumped.
        Tap("Up", 22f);
        // The jump starts 0.27 s before the mine at 24 s so the player is in the air as it passes.
        Tap("Jump", 23.73f);
        WaitUntil(24.5f);
        Assert.Equal(GameState.Playing, State);

        // The mine at 36 s in lane 2 is touched.
        Tap("Down", 34f);
        Tap("Down", 34.3f);
        WaitUntil(36f);
        Run("wait 0.3");
        Assert.Equal(GameState.Replaying, State);
        Assert.Equal(Color.black, PlayerControl.Instance.mainBodyRenderer.color);
        Assert.Contains("TuDouDiLei_Bloom", sounds);
    }

    [Fact]
    public void CheckPoint_HurtReplaysFromItWithItsScoreAndLaterObstacles()
    {
        // From 8 s: the stone gives 100, the star near 12 s in lane 0 gives 100 and the four ghost
        // fires 400, making the 600 checked at the checkpoint near 18 s.
        StartLevel(8);
        Tap("Attack", 9f);
        Tap("Up", 10f);
        Tap("Attack", 15f);
        WaitUntil(18.2f);
        float checkPointTime = CheckPointManager.Instance.checkPointTime;
        Assert.InRange(checkPointTime, 17.9f, 18.1f);
        Assert.Equal(600, Score);

        // These taps clear the hazards after the checkpoint and hit the enemy at 27 s for 700;
        // nothing is done about 30 s, so play is hurt there.
        Tap("Jump", 20.73f);
        Tap("Down", 23f);
        Tap("Attack", 27f);
        Assert.Equal(700, Score);
        WaitUntil(30f);
        Run("wait 0.3");
        Assert.Equal(GameState.Replaying, State);

        // The replay restores the checkpoint's 600, puts the enemy at 27 s back (alpha 1), but
        // keeps the stone broken before the checkpoint (alpha 0).
        Run("wait 1.0");
        Assert.Equal(GameState.Playing, State);
        Assert.InRange(SongTime, checkPointTime, checkPointTime + 0.4f);
        Assert.Equal(600, Score);
        Assert.Equal(1, CheckPointManager.Instance.replayCount);
        Assert.Equal(1f, Find<DaShaChun>(27).mainBodyRenderer.color.a);
        Assert.Equal(0f, Find<CrackStone>(9).mainBodyRenderer.color.a);
        // Ghost fires collected before the checkpoint stay collected.
        Assert.All(Find<GhostFireGroup>(15).ghostFires, fire => Assert.True(fire.GetComponent<GhostFire>().isTrigger && fire.transform.localScale.x == 0));
    }

    [Fact]
    public void PauseResume_Restart_BackToMainMenu_Quit()
    {
        StartLevel();
        // Song time and map x are read right after pausing and must stay equal through a further
        // second of frames.
        Run("wait 1", "click PauseGameButton");
        float songTime = SongTime, mapX = MapControl.Instance.transform.position.x;
        Run("wait 1");
        Assert.Equal(new[] { "PausePanel" }, ActivePanels());
        Assert.Equal((songTime, mapX), (SongTime, MapControl.Instance.transform.position.x));
        Assert.Equal(StateType.Idle, PlayerState);

        Run("click UnPauseGameButton", "wait 0.5");
        // After unpausing, half a second of frames should move the song on by about 0.5 s.
        Assert.InRange(SongTime, songTime + 0.4f, songTime + 0.6f);
        Assert.Equal(StateType.Run, PlayerState);

        // ReStart from the pause panel restarts the song near 0 and brings the play panels back.
        Run("click PauseGameButton", "click ReStartButton", "wait 0.3");
        Assert.Equal(GameState.Playing, State);
        Assert.InRange(SongTime, 0f, 0.3f);
        Assert.Equal(new[] { "GamingPanel", "PlayPanel" }, ActivePanels());

        // A restart clicked during play reloads the level without ending the game.
        Run("wait 1", "click ReStartButton", "wait 0.3");
        Assert.Equal(GameState.Playing, State);
        Assert.InRange(SongTime, 0f, 0.3f);
        Assert.Equal(new[] { "GamingPanel", "PlayPanel" }, ActivePanels());

        Run("click PauseGameButton", "click BackToMainMenuButton", "wait 0.3");
        Assert.Equal(new[] { "StartPanel" }, ActivePanels());
        Assert.Equal(GameState.MainMenu, State);
        // Going back to the main menu is expected to stop the song.
        Assert.False(AudioManager.Instance.BGMAudioSource.isPlaying);

        Run("click QuitGame");
        // The stub's Application.Quit only sets this flag.
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void End_PanelShowsScoreAndReplayCount()
    {
        // The checkpoint is passed at once from 39 s; the stone at 40 s is missed, then hit.
        StartLevel(39);
        // Down at 39.1 s leaves the stone's lane wrong, so the stone at 40 s hurts; the replay
        // starts from the checkpoint passed just after 39 s.
        Tap("Down", 39.1f);
        WaitUntil(40f);
        Run("wait 0.3");
        Assert.Equal(GameState.Replaying, State);
        Run("wait 1.1");
        Tap("Attack", 40f);
        // The extra 0.1 s after the song length gives the game time to switch to Ended.
        WaitUntil(Scenes.SongLength);
        Run("wait 0.1");
        Assert.Equal(GameState.Ended, State);
        Assert.Equal(new[] { "EndPanel" }, ActivePanels());
        Assert.Equal("得分:100", UI.FinalScoreText.text);
        Assert.Equal("重奏次数:1", UI.ResetCountText.text);
    }
}

public class AutoModeTests : GameTest
{
    /// <summary>
    /// Passes autoMode through GameTest to Program.Start, so the level plays without input.
    /// </summary>
    public AutoModeTests() : base(autoMode: true)
    {
    }

    [Fact]
    public void AutoMode_PlaysLevelThroughToEndPanelWithNoReplay()
    {
        StartLevel();
        WaitUntil(Scenes.SongLength);
        Run("wait 0.1");
        Assert.Equal(GameState.Ended, State);
        // Auto mode is expected to score 1100 and end without a single replay.
        Assert.Equal("得分:1100", UIManager.Instance.FinalScoreText.text);
        Assert.Equal("重奏次数:0", UIManager.Instance.ResetCountText.text);
    }
}
