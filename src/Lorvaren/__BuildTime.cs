/*
 * Holds one static build-time string that other code can read.
 */
namespace Lorvaren
{
  public class __BuildTime
  { //自動的に上書きされる。勝手に編集しない
    public static string time = "2015/11/04 19:52";
  };
}
