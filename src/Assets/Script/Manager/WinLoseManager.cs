/*
 * Decides when a game ends and reports the outcome. TimeManager calls CheckGameResult once per
 * period, and the virtual _CheckWin and _CheckLose tests, which scenario subclasses override,
 * choose between _OnWin and _OnLose. Both paths record IsWin, notify the scenario, show the result
 * popup and log an end-game summary. A win also grants achievements from the achievement table and
 * submits the turn count to a leaderboard. An achievement row passes only when its two
 * table-driven triggers both hold, each compared with EQUAL, LESS, MORE or NULL.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Assets.ServiceSocial;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.UI;
using DataTrack;
using UnityEngine;
using Assets.Script.Localization;
using Assets.Script.Utilities;


#endregion

namespace Assets.Script.Manager
{
public class WinLoseManager : MonoBehaviour
{
    public       bool          IsDebugForceWin;
    public       bool          IsDebugForceLose;
    private static WinLoseManager _instance;
    public           bool          IsWin { get; set; }
    
    
    public static  WinLoseManager Instance { get { return _instance; } }

    private void Awake()
    {
        if ( _instance != null )
        {
            // For a duplicate, only this component is destroyed, not its GameObject.
            Destroy( this );
            return;
        }
        _instance = this;
    }

    public virtual int GetDFP()
    {
        // The base value. Scenario5 overrides this to return its dark force win threshold.
        return 1;
    }

    public void CheckGameResult()
    {
        // Win is tested first, so if both conditions hold in the same period the game counts as
        // won.
        if( _CheckWin() )
        {
            _OnWin();
        }
        else if( _CheckLose() )
        {
            _OnLose();
        }
    }

    public virtual string GetWinLoseDescription()
    {
        if ( IsWin )
        {
            // A positive tutorial layout selects the tutorial version of the win text.
            if (WorldManager.Instance.maxTutorialLayout > 0)
                return LocalizationManager.Instance.GetText("LOC_ResultPage_Content_Win_Tutorial");

            return LocalizationManager.Instance.GetText("LOC_ResultPage_Content_Win");
        }

        return LocalizationManager.Instance.GetText("LOC_ResultPage_Content_Lose");
    }
    
    protected virtual bool _CheckLose()
    {
        // The game is lost only when the points exactly equal the maximum.
        return WorldManager.Instance.BioCCSResearchPoints == WorldManager.Instance.MaxBioCCSResearchPoints;
    }

    protected virtual bool _CheckWin()
    {
        // True when every region is destroyed. With no regions the loop never runs, and this
        // returns true.
        var isAllDestroyed = true;
        foreach (var region in WorldManager.Instance.GetRegionDictionary().Values)
        {
            if (!region.GetRegionDestroyed())
            {
                isAllDestroyed = false;
                break;
            }
        }

        return isAllDestroyed;
    }

    private void _OnWin()
    {
        SoundManager.FadeSFX();

        ScenarioManager.Instance.OnGameEnd(true);
        // IsWin is set before _UpdateAchievements, because its GAME_RESULT trigger reads it.
        this.IsWin = true;

        WorldManager.Instance.UpdateDataCollection();
        
        UIManager.Instance.ShowPanel( UIPanelType.InGame_ResultPopup, true );

        // Achievements and the leaderboard are updated only on a win.
        _UpdateAchievements();
        _UpdateLeaderboard();

        DataTrackBase.Instance.GenerateSummaryForEndGame();
    }

    private void _OnLose()
    {
        SoundManager.FadeSFX();

        ScenarioManager.Instance.OnGameEnd(false);
        IsWin = false;

        UIManager.Instance.ShowPanel( UIPanelType.InGame_ResultPopup, true );

        DataTrackBase.Instance.GenerateSummaryForEndGame();
    }
    
      //更新排行榜数据
    private void _UpdateLeaderboard()
    {
        //一个游戏场景有3个排行榜，根据难度选择
        int scenarioIndex = (int) ScenarioManager.Instance.CurrentScenarioType;
        // Three boards per scenario, with scenarios counted from 1: scenario 2 at difficulty 1
        // gives (2-1)*3+1 = 4. The score is the number of turns played.
        int leaderboardType = (scenarioIndex - 1) * 3 + (int)ScenarioManager.Instance.Difficulty;

        SocialManager.Instance.leaderboard.ReportScore(TimeManager.Instance.PassTurns,(ServiceSocial.ELeaderboardType)leaderboardType);
    }

    //更新成就
    private void _UpdateAchievements()
    {
        List<string> curAchievements = new List<string>(); //当前已完成的成就
        List<string> newFinishedAchievements = new List<string>() ;//刚解锁的成就

        //获取已完成的成就
        curAchievements =  SocialManager.Instance.achievement.LoadAchievements();

        bool triggerCheck_1 = false;
        bool triggerCheck_2 = false;
        bool isAchieve = false;
        bool isNeedStore = false;

        int currentScenarioType = (int)ScenarioManager.Instance.CurrentScenarioType;
        int currentDifficultyLevel = (int)ScenarioManager.Instance.Difficulty;

        List<AchievementTableItem> items = Singleton<AchievementTableConfig>.Instance.GetItemList();

        //这个循环判断单个成就是否满足条件，满足条件存放到newFinishedAchievements中
        for (int i = 0; i < items.Count; i++)
        {
			//检查表中的关卡和难度列
            triggerCheck_1 = items[i].Scenario == currentScenarioType;
            triggerCheck_2 = items[i].GameMode == currentDifficultyLevel;
            
            //表中 0 表示任何难度
            if (items[i].GameMode == 0)  
                triggerCheck_2 = true;

            // A row applies when its scenario matches and its GameMode matches the difficulty or
            // is 0. Trigger 2 is checked only after trigger 1 passes.
            if (triggerCheck_1 && triggerCheck_2)
            {
                isAchieve = CheckTrigger1(items[i]);
                if (isAchieve)
                    isNeedStore = CheckTrigger2(items[i]);

                if (isNeedStore && isAchieve)
                {
                    // Progress 100 is reported for every satisfied row, including achievements
                    // that were already completed.
                    SocialManager.Instance.achievement.ReportProgress(items[i].AchievementID, 100);
                    Debug.LogFormat("Achievement {0} Completed!", items[i].AchievementID);

                    newFinishedAchievements.Add(items[i].AchievementID);
                }
            }
        }

        //从newFinishedAchievements中过滤出curAchievements中没有的，新解锁的成就
        List<string> sub = Sub(newFinishedAchievements, curAchievements);

        //统计新的Achievement
        foreach (string item in sub)
        {
            // Only IDs missing from the list loaded at the start are logged to data tracking, one
            // event per new achievement.
            Dictionary<EDataTrackType, object> dataParams = new Dictionary<EDataTrackType, object>();
            dataParams.Add(EDataTrackType.achievements, item);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.Achievement, dataParams);
        }
    }

    //这个trigger判断成就是否达成
    private bool CheckTrigger1(AchievementTableItem item)
    {
        //condition 1
        int trigger = 0; //trigger1
        int value = 0; //value1

        string triggerStr = item.TriggerType1;
        string triggerOp = item.TriggerOperation1;
        value = item.TriggerValue1;

        // Only GAME_RESULT sets a value (1 for a win, 0 for a loss); any other trigger type
        // compares 0. For example, GAME_RESULT EQUAL 1 passes only on a win.
        if (triggerStr == "GAME_RESULT")
        {
            trigger = IsWin ? 1 : 0;
        }

        if (triggerOp == "EQUAL")
        {
            return trigger == value;
        }
        else if (triggerOp == "LESS")
        {
            return trigger < value;
        }
        else if (triggerOp == "MORE")
        {
            return trigger > value;
        }
        else if (triggerOp == "NULL")
        {
            return true;
        }
        // An unknown operation fails the trigger.
        return false;
    }

    private bool CheckTrigger2(AchievementTableItem item)
    {
        //condition 2
        List<int> learntAbilities = AbilityManager.Instance.LearntAbilities;
        Debug.LogFormat("learntAbilities count = {0}",learntAbilities.Count);

        // The always-true predicate loads every ability static record.
        List<AbilityCollectionStatic> staticAbilities =
            Singleton<StaticDataManager>.Instance.Filter<AbilityCollectionStatic>(obj => { return true; });

        int trigger = 0; //trigger2
        int value = 0; // value2

        string triggerStr = item.TriggerType2;
        string triggerOp = item.TriggerOperation2;
        string valueStr = item.TriggerValue2;

        //检查使用时间成就条件
        if (triggerStr == "TOTAL_GAME_TIME")
        {
            // Turns played: TOTAL_GAME_TIME LESS 100 passes when the game ended before turn 100.
            trigger = TimeManager.Instance.PassTurns;
        }
        //检查全球温度成就条件
        else if (triggerStr == "GLOBAL_TEMPERATURE")
        {
            // Compares the temperature rise as a float. With 16.5 against an initial 15 the rise
            // is 1.5, which passes LESS 2. The table value must still parse as an integer.
            float realTrigger = WorldManager.Instance.WorldTemperature - WorldManager.Instance.GlobalTable.InitialTempature;
            float realValue = GetIntFromString(valueStr);

            if (triggerOp == "LESS")
                return realTrigger < realValue;

            else if (triggerOp == "EQUAL")
                return realTrigger == realValue;

            else if (triggerOp == "MORE")
                return realTrigger > realValue;

            else if (triggerOp == "NULL")
                return true;

            else
                return false;
        }
        //检查技能实验成就条件
        else if (triggerStr == "SKILL_INVEST")
        {
            List<int> triggerList = new List<int>();
            triggerList = GetIntListFromString(valueStr);
            Debug.LogFormat("item[{0}], valueList count = {1}",item.ID,triggerList.Count);

            // Only EQUAL is handled here, and every listed ID must have been learnt: "3;7" needs
            // abilities 3 and 7.
            if (triggerOp == "EQUAL")
            {
                for (int i = 0; i < triggerList.Count; i++)
                {
                    if (!learntAbilities.Contains(triggerList[i]))
                        return false;
                }

                return true;
            }
        }
        //检查出口技能领悟数量
        else if (triggerStr == "EXPORTATION_SKILLS")
        {
            int tmp = 0;
            for (int i = 0; i < learntAbilities.Count; i++)
            {
                for (int j = 0; j < staticAbilities.Count; j++)
                {
                    // SkillType 2 counts as an export skill; the next branch counts types above 2
                    // as rumor skills.
                    if (staticAbilities[j].Id == learntAbilities[i]
                        && staticAbilities[j].SkillType == 2)
                    {
                        tmp++;
                    }
                }
            }

            trigger = tmp;
        }
        //检查发布谣言技能数量
        else if (triggerStr == "RUMOR_SKILL_INVEST")
        {
            int tmp = 0;
            for (int i = 0; i < learntAbilities.Count; i++)
            {
                for (int j = 0; j < staticAbilities.Count; j++)
                {
                    if (staticAbilities[j].Id == learntAbilities[i]
                        && staticAbilities[j].SkillType > 2)
                    {
                        tmp++;
                    }
                }
            }

            trigger = tmp;
        }
        //支持杀死Orlando的时间
        else if (triggerStr == "ORLANDO_KILL")
        {
            // This and the next three branches read counters kept by other managers and compare
            // them with the parsed value below.
            trigger = CharacterManager.Instance.LeoKillTime;
        }
        //建造生物实验室时间
        else if (triggerStr == "LAB_BUILD")
        {
            trigger = CharacterManager.Instance.LabBuildTime;
        }
        //COP 全球政治同化时间
        else if (triggerStr == "COP_APPROVE")
        {
            trigger = WorldManager.Instance.CopApproveTime;
        }
        //全球科技研究完成时间
        else if (triggerStr == "RR_COMPLETED")
        {
            trigger = WorldManager.Instance.RRTime;
        }
        //贿赂计划通过时间
        else if (triggerStr == "BRIBE_FOLLOWER")
        {
            // Works only when WorldManager.Instance is a WorldManager_Scenario4. For any other
            // type the as-cast gives null, and reading BribeTimes throws.
            trigger = (WorldManager.Instance as WorldManager_Scenario4).BribeTimes;
        }
        else if(triggerStr == "NULL")
            return true;

        else
            return false;

        // int.Parse throws unless the table value is a plain integer string.
        value = GetIntFromString(valueStr);

        if (triggerOp == "LESS")
            return trigger < value;

        else if (triggerOp == "EQUAL")
            return trigger == value;

        else if (triggerOp == "MORE")
            return trigger > value;

        else if (triggerOp == "NULL")
            return true;

        else
            return false;
    }

    //从字符串转整数值
    private int GetIntFromString(string str)
    {
        return int.Parse(str);
    }

    //从字符串获取整数列表
    private List<int> GetIntListFromString(string str)
    {
        List<int> intList = new List<int>();

        // Every segment must be an integer. An empty string or a trailing ';' leaves an empty
        // segment, which int.Parse rejects.
        string[] strArray = str.Split(';');

        for (int i = 0; i < strArray.Length; i++)
        {
            intList.Add(int.Parse(strArray[i]));
        }

        return intList;
    }

    //差集函数，list1 - list2
    private List<string> Sub(List<string> list1,List<string> list2)
    {
        List<string> subResult = new List<string>();

        // Keeps the order and duplicates of list1, scanning list2 once for each element.
        foreach (var i in list1)
        {
            if (!list2.Contains(i))
            {
                subResult.Add(i);
            }
        }

        return subResult;
    }

}
}
