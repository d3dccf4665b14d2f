/*
 * Turns four named buttons, Up, Down, Attack and Jump, into press and release times measured on
 * the BGM clock. States come from Unity input buttons, from SetButtonState, or in auto mode from
 * AutoInput.mid. In auto mode Start reads the file, Update converts one note per frame into press
 * and release events, and during play those events are replayed against BGM time. Two static
 * dictionaries hold the current and previous simulated states, and LateUpdate copies one into the
 * other so each edge lasts one frame.
 */
using DG.Tweening;
using Melanchall.DryWetMidi.Interaction;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using static Melanchall.DryWetMidi.Interaction.NotesManagingUtilities;
using static Melanchall.DryWetMidi.Interaction.TempoMapManagingUtilities;
using static Melanchall.DryWetMidi.Interaction.TimeConverter;

/// <summary>
/// 输入管理类
/// </summary>
public class InputManager : MonoBehaviour
{
    // 实例
    public static InputManager Instance
    {
        get; 
        private set;
    }

    /// <summary>
    /// Simulated pressed state per button name, written by auto-mode events and by SetButtonState.
    /// A name that is absent reads as not pressed wherever it is checked.
    /// </summary>
    private static Dictionary<string, bool> _buttonStates = new Dictionary<string, bool>();
    /// <summary>
    /// The current states as copied in LateUpdate, so GetButtonDown and GetButtonUp compare this
    /// frame's state with the last one.
    /// </summary>
    private static Dictionary<string, bool> _prevButtonStates = new Dictionary<string, bool>();
    [Header("自动输入事件列表")]
    public List<NoteEvent> noteEvents = new();
    /// <summary>
    /// 当前解析midi文件事件下标
    /// </summary>
    private int currentIndex = 0;
    /// <summary>
    /// midi乐谱文件名
    /// </summary>
    private string fileName;
    /// <summary>
    /// 解析Midi文件
    /// </summary>
    private Melanchall.DryWetMidi.Core.MidiFile midiFile;
    /// <summary>
    /// 解析自动事件
    /// </summary>
    private Melanchall.DryWetMidi.Interaction.Note[] notes;
    /// <summary>
    /// 解析下标
    /// </summary>
    private int loadIndex;

    // 按键监控信息
    [Header("按键监控时间点")]
    public float inputTime_Up = 0, inputTime_Down = 0, inputTime_Attack = 0, inputTime_Jump = 0;
    /// <summary>
    /// For each button, the inputTime field holds the BGM time of the last press and is -1 after a
    /// release, and the upTime field holds the time of the last release and is -1 while held.
    /// InitialInput starts them at -1 and 0.
    /// </summary>
    public float upTime_Up = 0, upTime_Down = 0, upTime_Attack = 0, upTime_Jump = 0; 

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        InitialInput();

        if(GameManager.Instance.isAutoMode)
        {
            // 初始化索引及读取文件名（输入），如果需要运行自动模式
            fileName = "AutoInput";

            loadIndex = 0;          
            currentIndex = 0;

            // 执行解析
            ReadFromFile();
        }
    }

    private void Update()
    {
        // 自动模式输入检测
        if(GameManager.Instance.isAutoMode)
        {
            // Parsing is spread over frames: each frame turns one note into events and returns, so
            // playback and the button handling below wait until every note is done. On WebGL
            // midiFile stays null until the download callback runs, so this branch waits for it.
            if (midiFile != null && loadIndex < notes.Length)
            {
                LoadData();
                loadIndex++;
                return;
            }

            if (GameManager.Instance.CurrentState == GameState.Playing && currentIndex < noteEvents.Count)
            {
                double currentTime = AudioManager.Instance.BGMAudioSource.time;
                NoteEvent e = noteEvents[currentIndex];

                // Events fire up to 0.01 s early, so one at 2.000 s fires on the first frame where
                // BGM time passes 1.990. Only one event is consumed per frame, so events sharing a
                // time fire on consecutive frames.
                if (currentTime > e.triggerTime - 0.01f)
                {
                    // Events before the test start time are skipped but still advance the index,
                    // so starting mid-song does not replay earlier notes.
                    if (GameManager.Instance.testStartTime <= e.triggerTime)
                    {
                        ProcessEvent(e);
                    }
                    currentIndex++;
                }
            }
        }

        // 游戏进行时按键检测
        if (GameManager.Instance.CurrentState != GameState.Playing) return;
        HandleButtonEvents("Up", ref inputTime_Up, ref upTime_Up);
        HandleButtonEvents("Down", ref inputTime_Down, ref upTime_Down);
        HandleButtonEvents("Attack", ref inputTime_Attack, ref upTime_Attack);
        HandleButtonEvents("Jump", ref inputTime_Jump, ref upTime_Jump);
    }

    public void InitialInput()
    {
        inputTime_Up = inputTime_Down = inputTime_Attack = inputTime_Jump = -1;
        upTime_Up = upTime_Down = upTime_Attack = upTime_Jump = 0;
        if (GameManager.Instance.isAutoMode)
        {
            currentIndex = 0;
        }
    }

    public void ResetIndex()
    {
        currentIndex = 0;
    }

    private void LateUpdate()
    {
        // Runs after every Update, so states set during the frame become next frame's previous
        // states; keys found only in the previous dictionary are left as they are.
        foreach (var button in _buttonStates.Keys.ToList())
        {
            _prevButtonStates[button] = _buttonStates[button];
        }
    }

    private void HandleButtonEvents(string buttonName, ref float inputTime, ref float upTime)
    {
        if (GetButtonDown(buttonName) || Input.GetButtonDown(buttonName))
        {
            inputTime = AudioManager.Instance.BGMAudioSource.time;
            upTime = -1;
        }
        // Press and release clear each other's time, so at most one is valid. Pressing at 3.2
        // gives inputTime 3.2 and upTime -1, and releasing at 3.5 gives upTime 3.5 and inputTime
        // -1. If both edges come in one frame, the release is written last.
        if (GetButtonUp(buttonName) || Input.GetButtonUp(buttonName))
        {
            upTime = AudioManager.Instance.BGMAudioSource.time;
            inputTime = -1;
        }
    }

    #region 自动模式-解析midi文件
    public void ReadFromFile()
    {
        LoadMidiFile();

        if (midiFile != null)
        {
            // On desktop the file has already been read at this point; on WebGL midiFile is still
            // null here and the download callback fills notes instead.
            notes = midiFile.GetNotes().ToArray();
            Debug.Log("MIDI Notes Loaded: " + notes.Length);
        }
    }

    private void LoadMidiFile()
    {
        string path = Path.Combine(Application.streamingAssetsPath, Path.ChangeExtension(fileName, ".mid"));

        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            UnityWebRequest request = UnityWebRequest.Get(path);

            // WebGL downloads only between frames, so the file is read once the request completes
            // rather than waited for on the main thread; the notes are taken there too, as Update
            // reads them once midiFile is set. On failure midiFile stays null and auto mode adds
            // no events.
            request.SendWebRequest().completed += _ =>
            {
                if (request.result == UnityWebRequest.Result.Success)
                {
                    using var stream = new MemoryStream(request.downloadHandler.data);
                    midiFile = Melanchall.DryWetMidi.Core.MidiFile.Read(stream);
                    notes = midiFile.GetNotes().ToArray();
                }
                request.Dispose();
            };
        }
        else
        {
            // 其他平台直接使用文件系统
            if (File.Exists(path))
            {
                using var stream = new MemoryStream(File.ReadAllBytes(path));
                midiFile = Melanchall.DryWetMidi.Core.MidiFile.Read(stream);
            }
        }
    }

    private void LoadData()
    {
        var note = notes[loadIndex];
        double start = note.Time.ConvertTo<MetricTimeSpan>(midiFile.GetTempoMap()).TotalSeconds;
        double end = note.EndTime.ConvertTo<MetricTimeSpan>(midiFile.GetTempoMap()).TotalSeconds;

        // Integer division puts note numbers 60–71 in octave 5, and only those are mapped: C (60)
        // becomes Down, D (62) Up, E (64) Jump and F (65) Attack. Every other note adds no events.
        int octave = note.NoteNumber / 12;
        string name = note.NoteName.ToString(); 
        
        if (octave == 5)
        {
            string buttonName = name switch
            {
                "F" => "Attack",
                "E" => "Jump",
                "D" => "Up",
                "C" => "Down",
                _ => null
            };

            if (buttonName != null)
            {
                noteEvents.Add(new NoteEvent { triggerTime = start, buttonName = buttonName, isPress = true });
                noteEvents.Add(new NoteEvent { triggerTime = end, buttonName = buttonName, isPress = false });
            }
        }

        // The list is sorted once, when the last note is parsed, and before that press and release
        // events sit in note order. With no notes this never runs and noteEvents stays empty.
        if (loadIndex == notes.Length - 1)
        {
            // 正式排序
            noteEvents.Sort((a, b) => a.triggerTime.CompareTo(b.triggerTime));
            Debug.Log(string.Format("自动事件解析完成，事件数量：{0}", noteEvents.Count));
        }
    }
    #endregion 自动模式-解析midi文件

    // 处理按键事件
    /// <summary>
    /// 处理按键事件
    /// </summary>
    /// <param name="e"></param>
    private void ProcessEvent(NoteEvent e)
    {
        _buttonStates[e.buttonName] = e.isPress;
        if (!e.isPress)
        {
            // This runs before HandleButtonEvents in the same Update, so the release edge is seen
            // there. After LateUpdate syncs the states, the coroutine drops both keys at end of
            // frame unless a new press arrived.
            StartCoroutine(ClearButtonStateNextFrame(e.buttonName));
        }
    }

    /// <summary>
    /// 按键事件于下一帧初始化
    /// </summary>
    /// <param name="buttonName"></param>
    /// <returns></returns>
    private System.Collections.IEnumerator ClearButtonStateNextFrame(string buttonName)
    {
        yield return new WaitForEndOfFrame();
        if (!_buttonStates.GetValueOrDefault(buttonName))
        {
            _buttonStates.Remove(buttonName);
            _prevButtonStates.Remove(buttonName);
        }
    }

    /// <summary>
    /// 监听按键按下
    /// </summary>
    /// <param name="buttonName"></param>
    /// <returns></returns>
    public bool GetButtonDown(string buttonName)
    {
        return _buttonStates.TryGetValue(buttonName, out bool isPressed) && isPressed && !_prevButtonStates.GetValueOrDefault(buttonName);
    }

    /// <summary>
    /// 监听按键松起
    /// </summary>
    /// <param name="buttonName"></param>
    /// <returns></returns>
    public bool GetButtonUp(string buttonName)
    {
        return !_buttonStates.GetValueOrDefault(buttonName) && _prevButtonStates.GetValueOrDefault(buttonName);
    }

    public static void SetButtonState(string buttonName, bool isPressed)
    {
        // Saving the old value as previous before writing creates an edge that GetButtonDown or
        // GetButtonUp reports until LateUpdate syncs. Setting the same value twice produces no
        // edge, and released keys stay in both dictionaries as false.
        _prevButtonStates[buttonName] = _buttonStates.GetValueOrDefault(buttonName);
        _buttonStates[buttonName] = isPressed;
    }

    [System.Serializable]
    public class NoteEvent
    {
        public double triggerTime;
        public string buttonName;
        public bool isPress;
    }
}
