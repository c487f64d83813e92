/*
 * Lists the ranking event reward masters. Setup ignores a null or empty array and otherwise passes
 * it to the base Init, and tapping a row does nothing.
 */
using UnityEngine;
using APIStructures;

/// <summary>
/// ランキング報酬確認メニュー-コンテント.
/// </summary>
public class MenuRankingRewardContent : MenuConveyorContentBase<RankingEventRewardMasters, RankingRewardItem> {

    /// <summary>
    /// コールバック-アイテムがタップされた時の処理.
    /// </summary>
    protected override void OnSelectItem( RankingEventRewardMasters _info, RankingRewardItem _item ) {

    }

    /// <summary>
    /// 順位表設定.
    /// </summary>
    public void Setup( RankingEventRewardMasters[] _ranking_event_reward_masters ) {
        if( _ranking_event_reward_masters == null || _ranking_event_reward_masters.Length <= 0 ) {
            return;
        }
        Init( _ranking_event_reward_masters );
    }
}
