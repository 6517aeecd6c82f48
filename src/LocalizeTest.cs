/*
 * Public methods meant for UI events print the current Localization.language to the NGUI debug log
 * or assign fixed language names to it, so each switch can be checked on screen.
 */
using UnityEngine;

// デバッグ表示にテキストが出力される
// ローカライズが正しく動いているか調べるシーンで使うもの
public class LocalizeTest : MonoBehaviour {

    // 現在の言語設定を確認する
    public void CheckLanguage()
    {
        NGUIDebug.Log(Localization.language);
    }

    // 日本語に変更
    public void ChangeToJapanese()
    {
        Localization.language = "Japanese";
    }

    // 英語に変更
    public void ChangeToEnglish()
    {
        Localization.language = "English";
    }

    // 存在しない言語にコンテクストを変更
    public void ChangeToUnknown()
    {
        Localization.language = "babababa";
    }
}
