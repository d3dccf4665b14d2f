/*
 * Rule tests for scoring, lanes and auto input, driven through the shared test base. Each test
 * starts or sets up game state through the singletons, advances time with the base helpers, then
 * asserts on the resulting score, position or note events. The auto-input test builds its own MIDI
 * file with the Midi helper and loads it into InputManager before reading the note events back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that play rests on.
/// </summary>
public class RuleTests : GameTest
{
    [Theory]
    [InlineData(-0.049f, 100)]
    [InlineData(0.051f, 80)]
    [InlineData(0.101f, 0)]
    public void HitWindow_EdgesOfPerfectAndGreat(float bias, int expectedScore)
    {
        StartLevel(2.5f);
        WaitUntil(2.8f);
        // The attack time is set relative to 3 s. Per the cases, 0.049 s early scores 100, 0.051 s
        // late drops to 80, and 0.101 s late scores 0.
        InputManager.Instance.inputTime_Attack = 3f + bias;
        Run("wait 0.05");
        Assert.Equal(expectedScore, Score);
    }

    [Fact]
    public void Score_NeverBelowZero()
    {
        UIManager.Instance.SetScore(30);
        // 30 − 50 would be −20, so both the change and a direct negative set are expected to land
        // on 0.
        UIManager.Instance.ScoreChange(-50);
        Assert.Equal(0, Score);
        UIManager.Instance.SetScore(-5);
        Assert.Equal(0, Score);
    }

    [Fact]
    public void LaneSwitch_StaysWithinTheThreeLanes()
    {
        StartLevel();
        Tap("Up", 0.3f);
        Tap("Up", 0.6f);
        // Two presses up leave y at 0, the upper bound. Three presses down then stop at −1 rather
        // than going further.
        Assert.Equal(0f, PlayerControl.Instance.transform.position.y);
        Tap("Down", 0.9f);
        Tap("Down", 1.2f);
        Tap("Down", 1.5f);
        Assert.Equal(-1f, PlayerControl.Instance.transform.position.y);
        Assert.Equal(GameManager.renderList[2], PlayerControl.Instance.mainBodyRenderer.sortingLayerName);
    }

    [Fact]
    public void OnePress_HitsOneEnemy()
    {
        StartLevel(2);
        DaShaChun enemy = Find<DaShaChun>(3);
        // The clone sits at the same position under the same parent, so one attack at 3 s reaches
        // two enemies but must score only once.
        DaShaChun twin = UnityEngine.Object.Instantiate(enemy, enemy.transform.position, Quaternion.identity, enemy.transform.parent);
        twin.InitializeMelody();
        Tap("Attack", 3f);
        Assert.Equal(100, Score);
    }

    [Fact]
    public void AutoMode_MapsOnlyOctave5FEDC_AndCountsTempoChange()
    {
        // 480 ticks a quarter note: 0.5 s each, then 1 s each from tick 960 (1 s), so tick 1440 is 2 s.
        string path = Path.Combine(Path.GetTempPath(), "AutoInputTempoTest");
        File.WriteAllBytes(path + ".mid", Midi(
            (0, new byte[] { 0xFF, 0x51, 3, 0x07, 0xA1, 0x20 }),
            (480, new byte[] { 0x90, 65, 100 }), (480, new byte[] { 0x90, 67, 100 }), (480, new byte[] { 0x90, 53, 100 }),
            (600, new byte[] { 0x80, 65, 0 }), (600, new byte[] { 0x80, 67, 0 }), (600, new byte[] { 0x80, 53, 0 }),
            (960, new byte[] { 0xFF, 0x51, 3, 0x0F, 0x42, 0x40 }),
            (1440, new byte[] { 0x90, 64, 100 }), (1920, new byte[] { 0x90, 64, 0 }),
            (1920, new byte[] { 0x90, 62, 100 }), (2040, new byte[] { 0x90, 62, 0 }),
            (2400, new byte[] { 0x90, 60, 100 }), (2400, new byte[] { 0x90, 77, 100 }),
            (2520, new byte[] { 0x90, 60, 0 }), (2520, new byte[] { 0x90, 77, 0 })));
        InputManager input = InputManager.Instance;
        // fileName is private, so it is set by reflection. It holds the path without extension,
        // while the file on disk has ".mid" added.
        typeof(InputManager).GetField("fileName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(input, path);
        input.ReadFromFile();
        GameManager.Instance.isAutoMode = true;
        Run("wait 0.5");

        // Note 65 maps to Attack, 64 to Jump, 62 to Up and 60 to Down, while 67, 53 and 77 yield
        // nothing. Note 60 starts at tick 2400, which is 1 s plus 1440 ticks at 1 s per 480, so 4
        // s. Sorting the strings puts "Jump release" before "Up press" at 3.000.
        var events = input.noteEvents.Select(e => $"{e.triggerTime:0.000} {e.buttonName} {(e.isPress ? "press" : "release")}").OrderBy(e => e);
        Assert.Equal(new[]
        {
            "0.500 Attack press", "0.625 Attack release", "2.000 Jump press", "3.000 Jump release",
            "3.000 Up press", "3.250 Up release", "4.000 Down press", "4.250 Down release",
        }, events);
    }

    /// <summary>
    /// A format-0 Standard MIDI File from events at absolute ticks, 480 ticks a quarter note.
    /// </summary>
    static byte[] Midi(params (int tick, byte[] data)[] events)
    {
        var track = new List<byte>();
        int last = 0;
        // An end-of-track meta event is appended at tick 2520. Ticks must not decrease, or the
        // delta turns negative.
        foreach (var (tick, data) in events.Append((2520, new byte[] { 0xFF, 0x2F, 0 })))
        {
            int delta = tick - last;
            last = tick;
            var quantity = new List<byte> { (byte)(delta & 0x7F) };
            // This writes a variable-length quantity, 7 bits a byte, with the high bit on all but
            // the last byte. For example, 480 becomes 0x83 0x60.
            for (delta >>= 7; delta > 0; delta >>= 7)
            {
                quantity.Insert(0, (byte)(0x80 | (delta & 0x7F)));
            }
            track.AddRange(quantity);
            track.AddRange(data);
        }
        // The header has a length of 6, format 0, one track and a division of 0x01E0, which is
        // 480.
        byte[] header = { (byte)'M', (byte)'T', (byte)'h', (byte)'d', 0, 0, 0, 6, 0, 0, 0, 1, 0x01, 0xE0, (byte)'M', (byte)'T', (byte)'r', (byte)'k' };
        // The track length is reversed into the big-endian order that the chunk length uses.
        byte[] length = BitConverter.GetBytes(track.Count).Reverse().ToArray();
        return header.Concat(length).Concat(track).ToArray();
    }
}
