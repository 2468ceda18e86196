/*
 * Runs the debug overlay: an FPS and memory readout, a log console, and a hidden menu whose button
 * appears after a held multi-finger touch. Start builds one button per configured prefab name in
 * the menu's scroll list and starts the log recorder. Each frame, Update refreshes the readouts
 * when they are visible and runs the touch checks that toggle the console and show or auto-hide
 * the menu button. Menu, the toggle buttons and the Create methods are called from outside; the
 * Create methods place loaded prefabs under the front or back parent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DebugSystem : SingletonMonoBehaviour<DebugSystem>
{
    /// <summary>
    /// Seconds the menu button stays up while the menu is closed, and the seconds of holding
    /// exactly m_ShowNumberOfTaps touches before it appears; both counters add Time.fixedDeltaTime
    /// once per Update, so they count frames times the fixed step rather than real time.
    /// </summary>
    [SerializeField]float m_CloseDebugMenuButtonIntervalTime   = 5;
    [SerializeField]int m_ShowNumberOfTaps = 3;
    [SerializeField]float m_ShowTapsIntervalTime = 1;
    [SerializeField]Image m_BackplateImage;
    [SerializeField]GameObject m_DebugMenu;
    [SerializeField]GameObject m_DebugMenuButton;
    [SerializeField]GameObject m_DebugLogConsole;
    /// <summary>
    /// Running counters for those two waits; each is reset when its wait completes.
    /// </summary>
    [SerializeField]float m_CloseDebugMenuButtonTimeCount;
    [SerializeField] float m_ShowTapsTimeCount;

    [SerializeField]List<string> m_CreateDebugPrefabNameList = new List<string>();

    private float m_FPS_Time;
    private int m_FrameCount;
    [SerializeField]private Text m_FPS_Text;

    [SerializeField]private Text m_Mem_Text;
    [SerializeField]Transform m_FrontDebugObjectsTransform;
    [SerializeField]Transform m_BackDebugObjectsTransform;
    [SerializeField]Transform m_DebugScrollViewContent;

    /// <summary>
    /// Current console visibility, and whether three or more touches were down last frame so the
    /// toggle fires only on the frame the touch begins.
    /// </summary>
    private bool F_DebugLogConsole;
    private bool m_WasConsoleMultiTouch;

    public bool m_IsShowDebugMenu
    {
        get { return m_DebugMenu.activeSelf; }
    }
 
    protected override void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        for(int i = 0; i < m_CreateDebugPrefabNameList.Count; ++i)
        {
            GameObject instance =  Instantiate( ReplacementResources.XLoad("Prefabs/Debug/DebugCreateButton", true)) as GameObject;
            instance.transform.SetParent(m_DebugScrollViewContent);
            instance.transform.localScale = Vector3.one;
            instance.transform.localPosition = Vector3.zero;

            // Each button keeps the prefab name it will create.
            instance.GetComponent<DebugCreateButton>().PrefabName = m_CreateDebugPrefabNameList[i];
            // Zero offsets make the button fill its parent as far as its anchors allow.
            RectTransform rtf = instance.gameObject.GetComponent<RectTransform>();
            if (rtf != null)
            {
                rtf.offsetMax = Vector2.zero; rtf.offsetMin = Vector2.zero;
            }
        }

        DebugLogRecorder.Init();
        F_DebugLogConsole = false;
        m_DebugLogConsole.SetActive(F_DebugLogConsole);
    }

    private void Update()
    {
        FPS_Update();
        Mem_Update();
        ShowDebugButton();
    }

    /// <summary>
    /// FPS表示
    /// </summary>
    private void FPS_Update()
    {
        // 0.5秒ごとに更新
        if (m_FPS_Text.gameObject.activeSelf == false)
            return;

        m_FrameCount++;
        // Frames are counted only while the text is shown; once 0.5 s or more has passed the
        // average is written, e.g. 31 frames over 0.52 s gives 59.
        float time = Time.realtimeSinceStartup - m_FPS_Time;
        if (time < 0.5f)
            return;

        m_FPS_Text.text = "FPS : " + (int)(m_FrameCount / time);
        m_FrameCount = 0;
        m_FPS_Time = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// メモリ表示
    /// </summary>
    private void Mem_Update()
    {
        if (m_Mem_Text.gameObject.activeSelf == false)
            return;

        uint monoMem1 = UnityEngine.Profiler.GetMonoUsedSize();
        uint monoMem2 = UnityEngine.Profiler.GetMonoHeapSize();
        uint totalmem1 = UnityEngine.Profiler.GetTotalAllocatedMemory();
        uint totalmem2 = UnityEngine.Profiler.GetTotalReservedMemory();

        // Bytes become kB by integer division while the percent uses double math, e.g. 3145728 of
        // 4194304 bytes prints 3072/4096 kb(75.0%); a zero total gives NaN or infinity text rather
        // than an exception.
        string buf = string.Format("mono:{0}/{1} kb({2:f1}%)\ntotal:{3}/{4} kb({5:f1}%)\n",
            monoMem1 / 1024, monoMem2 / 1024, 100.0 * monoMem1 / monoMem2,
            totalmem1 / 1024, totalmem2 / 1024, 100.0 * totalmem1 / totalmem2);

        m_Mem_Text.text = buf;
    }

    private void ShowDebugButton()
    {
        // Three or more fingers going down, or a middle mouse release, flips the console once;
        // a held touch does not toggle it again until the fingers are lifted.
        bool consoleMultiTouch = Input.touchCount >= 3;
        if ((consoleMultiTouch && !m_WasConsoleMultiTouch) || Input.GetMouseButtonUp(2))
        {
            F_DebugLogConsole = !F_DebugLogConsole;
            m_DebugLogConsole.SetActive(F_DebugLogConsole);
        }
        m_WasConsoleMultiTouch = consoleMultiTouch;


        // While the button shows and the menu is closed, the button hides itself after the
        // interval; opening the menu stops this countdown.
        if (m_DebugMenuButton.activeSelf && !m_DebugMenu.activeSelf)
        {
            m_CloseDebugMenuButtonTimeCount += Time.fixedDeltaTime;
            if ( m_CloseDebugMenuButtonIntervalTime > m_CloseDebugMenuButtonTimeCount)
            {
                return;
            }

            m_DebugMenuButton.SetActive(false);
            m_CloseDebugMenuButtonTimeCount = 0;
            return;
        }


        // The touch count must equal m_ShowNumberOfTaps on every frame of the wait; any other
        // frame falls through and resets the counter. With the default of three, the same touch
        // also toggles the console.
        if (Input.touchCount == m_ShowNumberOfTaps && !m_DebugMenuButton.activeSelf)
        {
            m_ShowTapsTimeCount += Time.fixedDeltaTime;
            if (m_ShowTapsIntervalTime > m_ShowTapsTimeCount)
            {
                return;
            }

            m_DebugMenuButton.SetActive(true);
            m_ShowTapsTimeCount = 0;
            return;
        }

        m_ShowTapsTimeCount = 0;
    }

    /// <summary>
    /// デバッグメニュー表示
    /// </summary>
    public void Menu()
    {
        if (!m_DebugMenu.activeSelf)
        {
            // The backplate shows while the menu is open; DebugPause is called on both opening and
            // closing when a battle scene exists.
            m_BackplateImage.enabled = true;
            if (BattleStageScene.BattleStageSceneInstance != null)
                BattleStageScene.BattleStageSceneInstance.DebugPause();
        }
        else
        {
            m_BackplateImage.enabled = false;
            if (BattleStageScene.BattleStageSceneInstance != null)
                BattleStageScene.BattleStageSceneInstance.DebugPause();
        }

        m_DebugMenu.SetActive(!m_DebugMenu.activeSelf);
        // Resetting gives the button the full interval again after the menu closes.
        m_CloseDebugMenuButtonTimeCount = 0;
    }

    public void FPS_Button()
    {
        m_FPS_Text.gameObject.SetActive(!m_FPS_Text.gameObject.activeSelf);
    }

    public void Mem_Button()
    {
        m_Mem_Text.gameObject.SetActive(!m_Mem_Text.gameObject.activeSelf);
    }

    /// <summary>
    /// デバッグメニューの表示部分に表示する閉じ込みもの
    /// </summary>
    /// <param name="fullPath"></param>
    public void CreateDebugFrontPrefab(string fullPath)
    {
        // Placed like the buttons in Start, but under m_FrontDebugObjectsTransform;
        // CreateDebugBackPrefab does the same under m_BackDebugObjectsTransform.
        GameObject instance = Instantiate(ResourceLoader.Load(fullPath)) as GameObject;
        instance.transform.SetParent(m_FrontDebugObjectsTransform);
        instance.transform.localScale = Vector3.one;
        instance.transform.localPosition = Vector3.zero;

        RectTransform rtf = instance.gameObject.GetComponent<RectTransform>();
        if (rtf != null)
        {
            rtf.offsetMax = Vector2.zero; rtf.offsetMin = Vector2.zero;
        }
    }

    /// <summary>
    /// ゲームの表示部分に表示する閉じ込みもの
    /// </summary>
    /// <param name="fullPath"></param>
    public void CreateDebugBackPrefab(string fullPath)
    {
        GameObject instance = Instantiate(ResourceLoader.Load(fullPath)) as GameObject;
        instance.transform.SetParent(m_BackDebugObjectsTransform);
        instance.transform.localScale = Vector3.one;
        instance.transform.localPosition = Vector3.zero;
        RectTransform rtf = instance.gameObject.GetComponent<RectTransform>();
        if (rtf != null)
        {
            rtf.offsetMax = Vector2.zero; rtf.offsetMin = Vector2.zero;
        }
    }
}
