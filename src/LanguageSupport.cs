using UnityEngine;
using System;

/// <summary>
/// Works on the UILabel and UILocalize on the same object, and only while the language is JP.
/// </summary>
public class LanguageSupport : MonoBehaviour {

	//日本語のルール
	//改行禁止リスト
	private static readonly char[] m_invalidFormBackChara = ",)]｝、。）〕〉》」』】〙〗〟’”｠»ァィゥェォッャュョヮヵヶっぁぃぅぇぉっゃゅょゎ‐゠–〜ー?!！？‼⁇⁈⁉・:;。.".ToCharArray();
	private static readonly char[] m_invalidFormHeadChara = "(（[｛〔〈《「『【〘〖〝‘“｟«".ToCharArray();
	//英数字半角は改行禁止
	private static readonly char[] m_latinChara = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789<>=/().,".ToCharArray();

	private string m_last_text = "";
	//自動的に改行を挿入する
	public void AutoLinefeed()
	{
		if (Localization.language != "JP") {
			return;
		}

		//現在の文章
		UILabel label = GetComponent<UILabel>();
		string text = label.text;
		
		//前回加工した文章と同じなら何もしない
		if ( m_last_text == text ) {
			return;
		}

		//ローカライズ前のキーのままなら何もしない
		UILocalize l = GetComponent<UILocalize>();
		// The text still equals the key until localization has filled it in. Wrapping the key
		// would store the wrong text in m_last_text.
		if (l.key == text) {
			return;
		}

		//現在の文章の加工を行う
		string processed = ProcessWrapping(label, text);
		label.text = processed;

		m_last_text = processed;
	}
	
	//改行の加工を行う
	private string ProcessWrapping( UILabel label, string text ) {
		Font font = label.trueTypeFont;
		// A bitmap-font label has no dynamic font to measure with, so its text is left as it is.
		if ( font == null ) {
			NGUIDebug.Log("Null");
			return text;
		}

		int w = label.width;

		char c;
		int length = 0;
		string aLine;
		string processed = "";

		//一旦\nで改行
		string[] temp = text.Split( new char[]{ '\n' } );
		for ( int i = 0; i < temp.Length; i ++ ) {
			length = 0;
			string s = "";
			int lineStart = 0;

			for( int j = 0; j < temp[i].Length; j ++ ) {
				c = temp[i][j];
				char next_c;
				if ( j == temp[i].Length - 1 ) {
					next_c = '\0';
				}
				else {
					next_c = temp[i][j+1];
				}
				s += c.ToString();

				CharacterInfo info;
				font.GetCharacterInfo( c, out info, label.fontSize );
				length += info.advance;

				int remainW = w - length;
				// A break is made when less than one font size of width is left. With width 300
				// and fontSize 24, the break comes once the advance passes 276.
				if ( remainW < label.fontSize ) {
					// Step back one character at a time while the break would end a line with an
					// opening bracket, start a line with closing punctuation, or split a run of
					// Latin characters. Characters removed here are added again by the loop
					// because j goes down. The step-back stays within the current line; when it
					// reaches the line's first character, the line breaks where it overflowed.
					int overflow = j;
					while( j > lineStart && ( InvalidBack(c) || InvalidFront(next_c) || ( IsLatin(c) && IsLatin(next_c) ) ) ) {
						s=s.Remove(s.Length-1,1);
						j--;
						c = temp[i][j];
						if ( j == temp[i].Length - 1 ) {
							next_c = '\0';
						}
						else {
							next_c = temp[i][j+1];
						}
					}
					if ( j == lineStart ) {
						s += temp[i].Substring( j + 1, overflow - j );
						j = overflow;
					}

					// The width count restarts at zero for the new line.
					length = 0;
					lineStart = j + 1;
					s += "\n";
				}
			}
			processed += s;
			// Segments are joined with a newline between them, none after the last.
			processed += i == temp.Length - 1 ? string.Empty : "\n";

		}
		return processed;
	}

	//指定文字がlatin系クラスに該当するか
	private bool IsLatin( char c ) {
		return Array.Exists( m_latinChara, ch => ch == c );
	}

	//指定文字が改行禁止文字かどうか( 行末に来てはいけない )
	private bool InvalidBack( char c ) {
		return Array.Exists( m_invalidFormHeadChara, ch => ch == c );
	}
	//指定文字が改行禁止文字かどうか( 行頭に来てはいけない )
	private bool InvalidFront( char c ) {
		return Array.Exists( m_invalidFormBackChara, ch => ch == c );
	}

	public void Update() {
		AutoLinefeed();
	}
}
