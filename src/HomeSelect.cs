/*
 * Drives the scene where the user picks one of several home straight candidates and sets the road
 * width for it. Awake hides the width window and touch mask and reads the stored width, and Start
 * loads the Home and HomeStraight prefabs, clears the container and asks EditMain to create the
 * candidates. CreateSprite adds one marker and one straight sprite per id. Selected records the
 * chosen id in m_sel and opens the width slider; WidthOK stores the width and hands m_sel to
 * EditMain, while cancel or the back key reset m_sel to -1, and m_init keeps the back key inert
 * before Init and after leaving.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lorvaren;

/*
*
* HomeStraightSelectシーン用 HomeSelectスクリプト
*
*/

public class HomeSelect : MonoBehaviour
{
    private GameObject m_chObj;
    private EditMain m_chScript;
    private GameObject m_chRootContainer;
    private GameObject m_chHomePrefab;
    private GameObject m_chHomeStraightPrefab;
    /// <summary>
    /// Both dictionaries are keyed by the id given to CreateSprite; DestroySprite empties them
    /// together with the container's children.
    /// </summary>
    private Dictionary<int, HomeSprite> m_cpSprites = new Dictionary<int, HomeSprite>();
    private Dictionary<int, HomeStraightSprite> m_chScriptHomeStraight = new Dictionary<int, HomeStraightSprite>();
    /// <summary>
    /// Index of the straight whose width is being chosen, or -1 when none; while it is 0 or more,
    /// further Selected calls are ignored.
    /// </summary>
    private int m_sel = -1;

    //--------------------「コースの道幅選択」画面用
    private GameObject m_widthWindow;
    private GameObject m_touchMask;
    private UILabel m_widthText;
    private UISliderColors m_widthSlider;
    private double m_width;
    //--------------------

    private bool m_init;

    private void Awake()
    {
        InitWindows();
    }

    private void Start()
    {
        Init();
    }

    public void Update()
    {
        AndroidBackButtonPush();
    }

    private void InitWindows()
    {
        // 「コースの道幅選択」画面用
        m_widthWindow = GameObject.Find("HomeSelect/WidthWindow");
        if (m_widthWindow)
        {
            m_widthWindow.SetActive(false);
        }
        m_touchMask = GameObject.Find("HomeSelect/TouchMask");
        if (m_touchMask)
        {
            m_touchMask.SetActive(false);
        }

        // Labelの親のGameObjectを先に取得。
        var label = this.gameObject.transform.FindChild("WidthWindow/Slider/Label").gameObject;
        // Labelを指定して、テキスト取得。
        m_widthText = label.GetComponent<UILabel>();
        // Label and slider are looked up under this object's transform, which also finds them
        // while WidthWindow is inactive.
        var obj = this.gameObject.transform.FindChild("WidthWindow/Slider").gameObject;
        m_widthSlider = obj.GetComponent<UISliderColors>();
        m_width = StaticObj.TrackWidth_AB;
        // Labelにテキストを設定。
        if (m_widthText)
        {
            m_widthText.text = UnitManager.getMeterFt(m_width, 1);
        }
    }

    private void Init()
    {
        m_chRootContainer = GameObject.Find("UI Root HomeStraight Select/RootContainer/Container");
        m_chHomePrefab       = Resources.Load("Prefabs/Home",         typeof(GameObject)) as GameObject;
        // Container and both prefabs must be set before sprites are created, as CreateSprite uses
        // all three.
        m_chHomeStraightPrefab = Resources.Load("Prefabs/HomeStraight", typeof(GameObject)) as GameObject;

        // 初期化
        DestroySprite();

        // EditMain を取得
        m_chObj = GameObject.Find("EditMain");
        if (m_chObj)
        {
            m_chScript = m_chObj.GetComponent("EditMain") as EditMain;
            if (m_chScript)
            {
                // This instance is handed to EditMain before CreateHomeStraight is called.
                m_chScript.SetHomeSelectScript(this);
                m_chScript.CreateHomeStraight();
            }
        }

        // Only from here on does the back key act; WidthOK and Exit set it false again.
        m_init = true;
    }

    // 端末の「戻る」ボタン操作
    public void AndroidBackButtonPush()
    {
        if ((Application.platform == RuntimePlatform.Android) && Input.GetKeyDown(KeyCode.Escape) && m_init)
        {
            StaticObj.m_android_backbutton = false;

            // With the width window open the back key acts like WidthCancel; otherwise it leaves
            // the scene.
            if (m_widthWindow.activeInHierarchy == true)
            {
                m_widthWindow.SetActive(false);
                m_touchMask.SetActive(false);
                m_sel = -1;
            }
            else
            {
                Exit();
            }
        }
    }

    // Segment を Click したら、「道幅選択画面」を開く
    public void Selected(int index)
    {
        // Ignored while EditMain reports an error popup, while another straight is already
        // selected, or for a negative index.
        if (m_chScript.HasErrorHomeStraightSelected())
        {
            return;//エラーポップアップ表示時はぼたん押せない
        }
        if (m_sel >= 0 || index < 0)
        {
            return;
        }

        m_sel = index;

        if (m_widthWindow && m_touchMask)
        {
            m_widthWindow.SetActive(true);
            m_touchMask.SetActive(true);
            if (m_widthSlider != null)
            {
                // Slider position is (width - min) / (max - min); e.g. width 350 between 300 and
                // 500 gives 0.25.
                double value = (m_width - StaticObj.m_rail.railDetail.minWidth) / (StaticObj.m_rail.railDetail.maxWidth - StaticObj.m_rail.railDetail.minWidth);
                m_widthSlider.SetValue((float)value);
            }
        }
    }

    // OnValueChanged
    public void WidthChanged()
    {
        if (UIProgressBar.current != null)
        {
            // スライダー操作
            m_width = (StaticObj.m_rail.railDetail.maxWidth - StaticObj.m_rail.railDetail.minWidth) * UIProgressBar.current.value + StaticObj.m_rail.railDetail.minWidth;
            // Labelを指定して、テキスト取得。
            if (m_widthText)
            {
                m_widthText.text = UnitManager.getMeterFt(m_width, 1);
            }
        }
    }

    // 道幅選択決定ボタン
    public void WidthOK()
    {
        // ウィンドウを消す。
        if (m_widthWindow && m_touchMask)
        {
            m_widthWindow.SetActive(false);
            m_touchMask.SetActive(false);
        }

        // 道幅Out
        StaticObj.TrackWidth_AB = m_width;

        // HomeStraightを編集
        if (m_chScript)
        {
            // m_init is cleared before EditMain edits the selected straight, so the back key stays
            // inert from then on.
            m_init = false; // 再初期化させないよう抑制。
            m_chScript.HomeStraightSelected(m_sel); // HomeStraightを編集。
            m_chScript.UpdateRoadWidthInfo();

            // スクリプトを終了
            this.gameObject.SetActive(false);
        }
    }

    // 道幅選択キャンセルボタン
    public void WidthCancel()
    {
        // ウィンドウを消す。
        if (m_widthWindow && m_touchMask)
        {
            m_widthWindow.SetActive(false);
            m_touchMask.SetActive(false);
            // Cleared only inside the check, like the back-key path, so another straight can be
            // selected next time.
            m_sel = -1;
        }
    }

    //--------------------

    public void DestroySprite()
    {
        //UIの子オブジェクトを削除
        if (m_chRootContainer)
        {
            // DestroyImmediate removes the child at once so childCount drops each pass; Unity's
            // deferred Destroy would leave the count unchanged and the loop would not end.
            while (m_chRootContainer.transform.childCount > 0)
            {
                UnityEngine.Object.DestroyImmediate(m_chRootContainer.transform.GetChild(0).gameObject);
            }
        }
        m_cpSprites.Clear();
        m_chScriptHomeStraight.Clear();
    }

    public void CreateSprite(ref Point pos, double angle, int id, int number)
    {
        // A Home marker is placed in root coordinates and a HomeStraight sprite in map
        // coordinates, both under id; Dictionary.Add throws on an id already present, so
        // DestroySprite must run before ids are reused.
        var obj = NGUITools.AddChild(m_chRootContainer, m_chHomePrefab);
        if (obj)
        {
            var script = obj.GetComponent("HomeSprite") as HomeSprite;
            if (script)
            {
                MapVector2 mv2 = new MapVector2();
                mv2.SetMapPos(pos.x, pos.y);
                script.Init(id, number, mv2.RootX, mv2.RootY, angle, this);
                m_cpSprites.Add(id, script);
            }
        }

        obj = NGUITools.AddChild(m_chRootContainer, m_chHomeStraightPrefab);
        if (obj)
        {
            var script = obj.GetComponent("HomeStraightSprite") as HomeStraightSprite;
            if (script)
            {
                script.Move(pos.x, pos.y, angle);
                m_chScriptHomeStraight.Add(id, script);
            }
        }
    }

    public void UpdatePos()
    {
        // Each sprite recomputes its own position with no arguments, from state it already holds.
        foreach (var cp in m_cpSprites)
        {
            cp.Value.UpdatePos();
        }
        foreach (var hs in m_chScriptHomeStraight)
        {
            hs.Value.Move();
        }
    }

    // Home画面へ(戻る)
    public void Exit()
    {
        if (!StaticObj.tightwinding_add_flag)      // 作成キャンセルフラグ値
        {
            return;//上書き保存せずにシーンを移行した場合。(前のシーンから戻ることをした場合)
        }

        StaticObj.m_undoLayout.SetCallBack(null);
        StaticObj.m_noticeMessage.SetCallBack(null);
        CompanionPlugin.Instance.SetCallBackSignin(null, null, null);
        CompanionPlugin.Instance.SetCallBackUpload(null, null, null);

        // Besides clearing callbacks, this clears the back-key flag and m_init before the scene
        // switch.
        StaticObj.m_android_backbutton = false;
        m_init = false; // 再初期化させないよう抑制。

        // シーン切替
        StaticObj.SceneLoadStart(SceneType.SCENERY_SELECT);
    }
}
