/*
 * Fills the option menu's tutorial list and opens a tutorial window when a row or the how-to-play
 * button is tapped. Start takes the tutorials unlocked at the player's clamped current phase,
 * keeps those flagged IsShowableList, and passes the result to the base class's Init. Setup lets
 * other code replace the list.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// オプションメニュー-遊び方コンテント.
/// </summary>
public class MenuOptionHowToContent : MenuConveyorContentBase<TutorialConfig.TutorialData, MenuOptionHowToItem> {
    [SerializeField]
    private Objects m_Objects = null;

    /// <summary>
    /// アイテムがタップされた時の処理.
    /// </summary>
    protected override void OnSelectItem( TutorialConfig.TutorialData _info, MenuOptionHowToItem _item ) {

        if( _info == null ) {
            return;
        }
        
        MenuUtil.ShowTutorialWindow( _info.ID, MenuManager.ePriority.IMMEDIATE, true );
    
    }

	private void OnButtonClickHowTo( CommonButton.ClickArg _arg ) {
        MenuUtil.ShowTutorialWindow( TutorialConfig.TOTORIAL_ID_HOW_TO_PLAY, MenuManager.ePriority.IMMEDIATE, true );
	}

    /// <summary>
    /// 開始処理.
    /// </summary>
    void Start() {
        int cur_phase = PlayData.StageStatus.ClampedCurPhase;
        TutorialConfig.TutorialData[] arr = GameDataManager.TutorialConfig.SearchUnlockedTutorialDataArray( cur_phase );
        // 表示できるかチェック.
        if( Utility.GetArrayLength( arr ) > 0 ) {
            var res = arr.Where( x => x.IsShowableList );
            // When no tutorial is showable, arr becomes null and Start still calls Init with null,
            // whereas Setup returns early on null or empty input.
            arr = ( res != null && res.Count() > 0 )? res.ToArray() : null;
        }
        Init( arr );        
    }

    /// <summary>
    /// コンテンツのデータ更新.
    /// </summary>
	public void Setup( TutorialConfig.TutorialData[] _items ) {
		if( _items == null || _items.Length <= 0 ) {
			return;
		}
		Init( _items );	
	}

    /// <summary>
    /// プロパティ.
    /// </summary>
    [Serializable]
    private class Objects {
    }
}
