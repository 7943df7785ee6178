/// <summary>
/// ゲーム定数
/// </summary>
public class GDConst
{
    /// <summary>
    /// シーン番号(SceneManageControllerのシーンNO)
    /// </summary>
    public static class SCENE_CODE
    {
        public const int MAIN = 1;   // ゲーム
        public const int SELECT = 2; // ステージセレクト
        public const int TITLE = 3;  // タイトル
    }

    /// <summary>
    /// ステージ区分(この番号以降のステージはエキスパート)
    /// </summary>
    public enum STAGE_CODE
    {
        EXPERT = 4
    }
}
