/*
 * Keeps global static settings for displaying lengths: unit labels, miles mode, and the thousands
 * separator and decimal point. setLanguage stores a code and sets separators and label overrides
 * for it. setLengthUnit reads the LengthUnit preference and resets the km and m labels, using the
 * stored code. The get helpers scale a meter value, round it and format it through
 * convertDecimalTousands and getNumberString, which also read that code. For this reason
 * setLanguage should run before the other calls.
 */
using UnityEngine;

/// <summary> 
/// 単位管理クラス
///   ・mile/km表示の切替管理
///   ・単位テキストのローカライズ管理
/// </summary>
public class UnitManager
{
  // 単位表示の言語別、マイル/km別の切り替えは基本的にここで対応する
  static private string milesText = "miles";
  static private string feetText = "ft";
  static private string language = string.Empty;

  /// <summary>
  /// uf, ug, uh and ࡶ read and write mmUnit, cmUnit, kmUnit and mUnit. The int and char properties
  /// below wrap their fields the same way, with no checks.
  /// </summary>
  static public string uf
  {
    get { return mmUnit; }
    set { mmUnit = value; }
  }
  static public string ug
  {
    get { return cmUnit; }
    set { cmUnit = value; }
  }
  static public string uh
  {
    get { return kmUnit; }
    set { kmUnit = value; }
  }
  static public string ࡶ
  {
    get { return mUnit; }
    set { mUnit = value; }
  }
  static public int ࠉ
  {
    get { return unitOptionA; }
    set { unitOptionA = value; }
  }
  static public int ui
  {
    get { return unitOptionB; }
    set { unitOptionB = value; }
  }
  static public int uj
  {
    get { return feetInchMode; }
    set { feetInchMode = value; }
  }
  /// <summary>
  /// ࣂ is the number of decimals used by getKMeterMiles.
  /// </summary>
  static public int ࣂ
  {
    get { return kmDecimals; }
    set { kmDecimals = value; }
  }
  static public int ࠔ
  {
    get { return fractionMode; }
    set { fractionMode = value; }
  }
  static public int uk
  {
    get { return mileOnlyMode; }
    set { mileOnlyMode = value; }
  }
  /// <summary>
  /// ul is the thousands separator. A value of '-' turns grouping off in convertDecimalTousands.
  /// </summary>
  static public char ul
  {
    get { return thousandsSeparator; }
    set { thousandsSeparator = value; }
  }
  /// <summary>
  /// um is the character getNumberString splits on to separate the integer part from the fractional
  /// part.
  /// </summary>
  static public char um
  {
    get { return decimalPoint; }
    set { decimalPoint = value; }
  }

  /// <summary>
  /// A value of 1 means miles mode; any other value means km and m.
  /// </summary>
  static private int lengthUnit;
  private const string KM = "km";
  private const string M = "m";
  static private string mmUnit = "mm";
  static private string cmUnit = "cm";
  static private string kmUnit = "km";
  static private string mUnit = "m";
  static private int unitOptionA = 1;
  static private int unitOptionB = 1;
  static private int feetInchMode;
  static private int kmDecimals = 2;
  static private int fractionMode;
  static private int mileOnlyMode;
  static private char thousandsSeparator = ',';
  static private char decimalPoint = '.';
  const string KM_RU = "км";
  const string M_RU = "м";
  const string MILES_RU = "Мили";
  const string FT_RU = "фт";

  /// <summary>
  /// 使用する言語を設定する。
  /// </summary>
  static public void setLanguage(string languageCode)
  {
    lock (language)
    {
      // Each branch assigns only some settings. Anything a branch leaves out keeps its value from
      // initialization or from an earlier call.
      language = languageCode;
      // Both labels are fetched again on each call, so they follow the current localization.
      milesText = Localization.Get("UNIT_MILES");
      //""(AssetsBundle)からUNIT_MILES取得
      feetText = Localization.Get("UNIT_FT");
      //""(AssetsBundle)からUNIT_FT取得
      if ((language.Equals("JP")) || (language.Equals("KR")) || (language.Equals("TW")))
      {
        //日本
        ul = ',';
        um = '.';

      }
      else if (language.Equals("GB"))
      {
        //イギリス
        uh = milesText;
        //Mile
        uj = 1;
        //フィート・インチ単位を使用する
        ࠔ = 1;
        //ふた桁以下の端数を表示する
        ul = ',';
        um = '.';
      }
      else if (language.Equals("US"))
      {
        //アメリカ
        uh = milesText;
        //Mile
        ࡶ = feetText;
        //Ft
        ug = "inches";
        //cm
        uf = "inches";
        //mm
        ࠔ = 1;
        //ふた桁以下の端数を表示する
        ul = ',';
        um = '.';
      }
      else if (language.Equals("FR"))
      {
        //フランス...フランスのみ千桁の区切りにスペースを入れる type=2
        ul = ' ';
        um = ',';
        // FR sets ࣂ to 2, which equals its initial value.
        ࣂ = 2;
        //ふた桁以下の小数を表示する
        ࠔ = 1;
        //m以下に小数点以下の表示をする
      }
      else if (language.Equals("DE"))
      {
        //ドイツ
        ul = '.';
        um = ',';
        uk = 1;
        //Mile単位のみの表示に切り替える
      }
      else if (language.Equals("IT"))
      {
        //イタリア
        ul = '.';
        um = ',';
      }
      else if (language.Equals("PT"))
      {
        //ポルトガル
        ul = '-';
        um = ',';
      }
      else if (language.Equals("ES"))
      {
        //スペイン
        ul = '-';
        um = ',';
      }
      else if (language.Equals("RU"))
      {
        //ロシア
        uf = "мм";
        ࡶ = "м";
        uh = KM_RU;
        ul = '-';
        um = ',';
      }
      else if (language.Equals("PL"))
      {
        //ポーランド
        ul = '-';
        um = ',';
      }
      else if (language.Equals("NL"))
      {
        //オランダ(テキストにオランダ表記がないため、現在は英語表記)
        ul = '.';
        um = ',';
        ࠔ = 1;
        uk = 1;
      }
      else if (language.Equals("TR"))
      {
        //トルコ
        ul = '.';
        um = ',';
      }
      else if (language.Equals("EL"))
      {
        //ギリシャ
        ul = '.';
        um = ',';
      }
      else if (language.Equals("CZ"))
      {
        //チェコ
        ul = '-';
        um = ',';
      }
      else if (language.Equals("HU"))
      {
        //ハンガリー
        ul = '-';
        um = ',';
        uj = 1;
        //フィート・インチ単位を使用する
        ࠔ = 1;
        //ふた桁以下の端数を表示する
        uk = 1;
      }         //メジャーなカントリーコードではなかったので一応記述
      else if (language.Equals("BP"))
      {
        //ポルトガル(ブラジル)
        ul = '.';
        um = ',';
        ࠔ = 1;
      }
      else
      {
        // MS is checked inside the final else. Any other code changes only language and the two
        // labels.
        if (language.Equals("MS"))
        {
          //マレーシア
          ul = '-';
          um = ',';
          ࠔ = 1;
        }
      }
    }
  }

  static public void setLengthUnit()
  {
    // PlayerPrefs.GetInt returns 0 when the key is missing, so a missing preference means km and
    // m.
    lengthUnit = PlayerPrefs.GetInt("LengthUnit");
    if (lengthUnit == 1)
    {
      milesText = Localization.Get("UNIT_MILES"); //""(AssetsBundle)からUNIT_MILES取得
      feetText = Localization.Get("UNIT_FT"); //""(AssetsBundle)からUNIT_FT取得
      // In miles mode, uh and ࡶ take the labels just fetched. This overrides whatever setLanguage
      // put there.
      uh = milesText;
      ࡶ = feetText;
    }
    else
    {
      // Outside miles mode, the labels are reset by language, with RU taking the Cyrillic
      // constants.
      if (language.Equals("RU")) //ロシア
      {
        uh = KM_RU;
      }
      else
      {
        uh = KM;
      }

      if (language.Equals("RU"))  //ロシア
      {
        ࡶ = M_RU;
      }
      else
      {
        ࡶ = M;
      }
    }
  }

  static public bool isMiles()
  {
    return lengthUnit == 1;
  }

  static public string getKMeterMiles(double meter)
  {
    decimal value = new decimal(getKMeterMilesNum(meter));
    // Rounds to ࣂ decimals with midpoints going away from zero. Example in km mode: 1500 gives
    // about 1.50000007, which rounds to 1.50. With an empty language code this is formatted as
    // "1.50", followed by a space and uh.
    string rounded = System.Math.Round(value, ࣂ, System.MidpointRounding.AwayFromZero).ToString();
    string result = convertDecimalTousands(rounded) + " " + uh;
    return result;
  }

  static public double getKMeterMilesNum(double meter)
  {
    double result = meter;
    if (isMiles())
    {
      result = meter * 0.000621390005107969;
    }
    else
    {
      result = meter * 0.0010000000474974513;
    }
    return result;
  }

  static public string getMeterFt(double meter, int decimals = 0)
  {
    decimal value = new decimal(getMeterFtNum(meter));
    // The default midpoint rule of Math.Round rounds to even, so 2.5 becomes 2, unlike the
    // away-from-zero rule in getKMeterMiles.
    string rounded = System.Math.Round(value, decimals).ToString();
    string result = convertDecimalTousands(rounded) + " " + ࡶ;
    return result;
  }

  static public double getMeterFtNum(double meter)
  {
    double result = meter;
    if (isMiles())
    {
      // Scaling happens only in miles mode; otherwise the meter value comes back unchanged.
      result = meter * 3.2808001041412354;
    }
    return result;
  }

  /// <summary>
  /// 　四捨五入した整数値を単位付きで返す
  /// </summary>
  static public string getMeterIntFt(double meter)
  {
    return convertDecimalTousands(getMeterFtIntNum(meter).ToString()) + " " + ࡶ;
  }

  /// <summary>
  /// Adding 0.5 and then truncating rounds halves up for non-negative values: 12.5 gives 13. A
  /// negative value truncates toward zero: -2.7 gives (int)(-2.2), which is -2.
  /// </summary>
  static public int getMeterFtIntNum(double meter)
  {
    //四捨五入してからintにキャストする
    int result = (int)(meter + 0.5);
    if (isMiles())
    {
      result = (int)(meter * 3.2808001041412354 + 0.5);
    }
    return result;
  }

  static public float getCm(float cm)
  {
    if (isMiles())
    {
      // In miles mode the value is divided by 2.54: 5.08 gives 2. getMm below divides by 25.4 in
      // the same way.
      return cm / 2.54f;
    }
    return cm;
  }

  static public float getMm(float mm)
  {
    if (isMiles())
    {
      return mm / 25.4f;
    }
    return mm;
  }

  /// <summary>
  /// 数値を千桁の区切りにカンマの入った文字列に変換し表示する。
  /// 国ごとの表示の違いに対応
  /// </summary>
  static public string convertDecimalTousands(string text)
  {

    string result = string.Empty;

    ///////国ごとの表示の違いを対応///////
    text = text.Replace(',', '.');         //国ごとの表示の違いを対応デフォルト(英語)小数点表記に置換
    //欧州系の数は小数点表記がカンマのため置換する
    if (language.Equals("FR") || language.Equals("IT") || language.Equals("ES") || language.Equals("NL") || language.Equals("PT") || language.Equals("RU")
      || language.Equals("PL") || language.Equals("TR") || language.Equals("DE") || language.Equals("EL")
      || language.Equals("CZ") || language.Equals("HU") || language.Equals("BP") || language.Equals("MS"))
    {
      // For the listed codes the point becomes decimalPoint, so for FR "1234.5" turns into
      // "1234,5" before grouping.
      text = text.Replace('.', decimalPoint);
    }

    // With '-' the text is returned without any grouping.
    if (thousandsSeparator != '-') // thousandsSeparator は 千の区切りを入れる文字
    {
      //数値が+999以上の場合は3けた毎にカンマを挿入(欧州はドットに指定の条件で切り替え)
      text = getNumberString(text);
    }
    result = text;

    return result;
  }


  /// <summary> 
  /// 英語では999以上では (1,000)のように3桁毎に千の区切りにカンマを入れるが、
  /// 国によっては(1•000),(1’000),(1-000),(1#000),(1,000)のように違いがあるため、動的に反映させる
  /// </summary>
  static public string getNumberString(string number)
  {
    // Empty or one-character strings come back unchanged.
    if (number.Length <= 1)
    {
      return number;
    }

    //小数点の位置を取得
    int pointIndex = number.IndexOf(um);
    //文字列定義
    string integerPart = string.Empty;
    string fractionPart = string.Empty;

    // A point at index 0, or no point at all, makes the whole string the integer part.
    if (pointIndex > 0)
    {
      //整数部の文字列取得
      integerPart = number.Substring(0, pointIndex);

      //小数点以下の文字列取得
      fractionPart = number.Substring(pointIndex, number.Length - pointIndex);
    }
    else
    {
      integerPart = number;
    }

    //カンマ・小数点・スペース抜き
    integerPart = integerPart.Replace(",", string.Empty).Replace(".", string.Empty).Replace(" ", string.Empty);

    //区切りのカンマを差し替え
    string result = string.Format("{0:#,0}", (int.Parse(integerPart))).Replace(',', ul) + fractionPart;

    return result;
  }
};
