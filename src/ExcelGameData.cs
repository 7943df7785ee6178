/*
 * Asset holding stage rows and message rows as lists of serializable records; each message row
 * belongs to a stage through stageId and is placed by orderId, and miss rows give a missId per
 * stage.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ステージ・メッセージデータ(ExcelDataControllerが参照する)
/// </summary>
public class ExcelGameData : ScriptableObject
{
    public List<StageInfo> stageList = new List<StageInfo>();
    //選択肢(orderIdが正しい送信順)
    public List<MsgParam> msgList = new List<MsgParam>();
    //相手の発言(orderId 0 が最初の一言)
    public List<MsgParam> msgTargetList = new List<MsgParam>();
    public List<MissMsgInfo> missList = new List<MissMsgInfo>();

    /// <summary>
    /// Serializable so that Unity stores these records inside the asset.
    /// </summary>
    [System.Serializable]
    public class StageInfo
    {
        public int stageId;
        public int stageKind; // 1:phone 2:call 3:town 4:room
        public string charaName;
        public int charaId;
        public int atlasId;
        public int difficulty;
        public string explanation;
    }

    [System.Serializable]
    public class MsgParam
    {
        public int stageId;
        public int orderId;
        public string message;
    }

    [System.Serializable]
    public class MissMsgInfo
    {
        public int stageId;
        public int missId;
    }
}
