/*
 * Answers lookup queries against one ExcelGameData asset assigned in the inspector, covering
 * message rows, target (drawn-character) message rows, miss messages and stage info. The lookup
 * methods scan the matching list of data from the start, so results follow list order and cost
 * grows with list length. Single-row lookups return the first match or null, and list lookups
 * return a fresh list that is empty when nothing matches. data must be assigned before any query,
 * because every method reads its lists directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExcelDataController : MonoBehaviour {

    /// <summary>
    /// メッセージデータ
    /// </summary>
    public ExcelGameData data;

    void Start()
    {
        if (data == null)
        {
            return;
        }
    }

    /// <summary>
    /// 入力した stageId に該当するメッセージデータを返却する
    /// </summary>
    /// <returns></returns>
    public List<ExcelGameData.MsgParam> GetMessageByStageId(int stageId)
    {
        // A new list is built on each call, so callers can add to it or remove from it without
        // changing data.msgList, but the MsgParam objects inside are the same ones the asset
        // holds.
        List<ExcelGameData.MsgParam> ret = new List<ExcelGameData.MsgParam>();
        foreach (ExcelGameData.MsgParam msg in data.msgList)
        {
            if (msg.stageId == stageId)
            {
                ret.Add(msg);
            }
        }

        return ret;
    }

    /// <summary>
    /// 入力した stageId 及び orderId に該当するメッセージデータを返却する
    /// </summary>
    /// <returns></returns>
    public ExcelGameData.MsgParam GetMessageByStageIdAndOrderId(int stageId, int orderId)
    {
        // Returns the first row where both stageId and orderId match, so later duplicates are
        // never reached; for example, rows (1,1),(1,2),(1,2) queried with stageId 1 and orderId 2
        // yield the second row.
        foreach (ExcelGameData.MsgParam msg in data.msgList)
        {
            if (msg.stageId == stageId && msg.orderId == orderId)
            {
                return msg;
            }
        }

        return null;
    }

    /// <summary>
    /// 入力した stageId 及び orderId に該当するメッセージ(描き文字)データを返却する
    /// </summary>
    /// <returns></returns>
    public ExcelGameData.MsgParam GetTargetMessageByStageIdAndOrderId(int stageId, int orderId)
    {
        // Same search over msgTargetList instead of msgList, so a message row and a target row
        // with equal ids are looked up independently.
        foreach (ExcelGameData.MsgParam msg in data.msgTargetList)
        {
            if (msg.stageId == stageId && msg.orderId == orderId)
            {
                return msg;
            }
        }

        return null;
    }

    /// <summary>
    /// 入力した stageId に該当するメッセージ(描き文字)リストを返却する
    /// </summary>
    /// <returns></returns>
    public List<ExcelGameData.MsgParam> GetTargetMessageByStageId(int stageId)
    {
        List<ExcelGameData.MsgParam> ret = new List<ExcelGameData.MsgParam>();
        foreach (ExcelGameData.MsgParam msg in data.msgTargetList)
        {
            if (msg.stageId == stageId)
            {
                ret.Add(msg);
            }
        }

        return ret;
    }


    /// <summary>
    /// 入力した stageId に該当するメッセージ(描き文字)でorderId=0でないものの個数を数えて返す。
    /// </summary>
    /// <returns></returns>
    public int GetCountTargetMessage(int stageId)
    {
        int ret = 0;
        foreach (ExcelGameData.MsgParam msg in data.msgTargetList)
        {
            // orderId 0 and negative orderIds are not counted; for example, target rows for stage
            // 3 with orderIds 0, 1 and 2 give 2 here, while GetTargetMessageByStageId(3) returns
            // all three rows.
            if (msg.stageId == stageId && 0 < msg.orderId)
            {
                ret++;
            }
        }
        return ret;
    }


    /// <summary>
    /// 入力した stageId 及び miss_idに該当するメッセージデータを返却する
    /// </summary>
    /// <returns></returns>
    public ExcelGameData.MissMsgInfo GetTargetMissMessageStageIdAndMissId(int stageId, int missId)
    {
        foreach (ExcelGameData.MissMsgInfo msg in data.missList)
        {
            if (msg.stageId == stageId && msg.missId == missId)
            {
                return msg;
            }
        }

        return null;
    }

    /// <summary>
    /// 元ネタのリストを返却
    /// </summary>
    /// <returns></returns>
    public List<ExcelGameData.StageInfo> GetStageList()
    {
        // Hands back the asset's own list rather than a copy, so changes made by the caller change
        // data.stageList.
        return data.stageList;
    }

    /// <summary>
    /// 入力したstageIdに該当するステージ情報を返却
    /// </summary>
    /// <returns></returns>
    public ExcelGameData.StageInfo GetStageInfoByStageId(int stageId)
    {
        // First stage with the given stageId, or null when none matches, so callers must handle
        // null.
        foreach (ExcelGameData.StageInfo s in data.stageList)
        {
            if (s.stageId == stageId)
            {
                return s;
            }
        }

        return null;
    }
}
