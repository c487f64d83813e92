/*
 * Draws one row of the tutorial list: a title label plus an icon chosen by tutorial type. Gimmick
 * tutorials take their sprite from the atlas the sprite held at Awake. Puzzle-item tutorials
 * switch to the menu manager's reward atlas, and other types clear the sprite name.
 */
using System;
using UnityEngine;

/// <summary>
/// オプションメニュー-遊び方アイテム.
/// インスペクタにアタッチするのではなく抽象クラスを継承してスクリプトに追加.
/// 要素のポップアップ時に Init メソッドで設定を行う.
/// </summary>
public class MenuOptionHowToItem : ConveyorItemBase<TutorialConfig.TutorialData> {
    [SerializeField]
    private UILabel m_LabelSubject = null;
    [SerializeField]
    private UISprite m_Sprite = null;
    private UIAtlas m_AtlasGimmick = null;

    void Awake() {
        // The starting atlas is kept because the puzzle-item branch overwrites m_Sprite.atlas, and
        // the gimmick branch puts it back so a row that last showed a puzzle item draws gimmicks
        // from the right atlas.
        m_AtlasGimmick = m_Sprite.atlas;
    }

    /// <summary>
    /// 情報をセット.
    /// </summary>
    public override void SetInfo( TutorialConfig.TutorialData _info ) {
        if( _info == null ) {
            return;
        }
        m_LabelSubject.text = _info.SearchTitleText();
        // アイコン変更.
        if( _info.Type == TutorialConfig.eType.GIMMICK ) {
            int gimmick_id = _info.GimmickID;
            m_Sprite.atlas = m_AtlasGimmick;
            // Only gimmick 2020 is turned -90 degrees around Z; every other gimmick resets the
            // rotation to zero, undoing a rotation left from an earlier SetInfo on the same
            // sprite.
            Vector3 vec = ( gimmick_id == 2020 )? new Vector3( 0.0f, 0.0f, -90.0f ) : Vector3.zero;
			m_Sprite.transform.localRotation = Quaternion.Euler( vec );
            string sprite_name = string.Empty;
            if( gimmick_id == 150 ) {
                sprite_name = PuzzleConfig.CreateSpriteName( gimmick_id ) + "_bg_00";
            } else if( gimmick_id == 1040 ) {
                sprite_name = PuzzleConfig.CreateSpriteName( gimmick_id, 1 );
            } else {
                sprite_name = PuzzleConfig.CreateSpriteName( gimmick_id );    
            }
            // スプライト名.
            m_Sprite.spriteName = sprite_name;
        } else if( _info.Type == TutorialConfig.eType.PUZZLE_ITEM ) {
            m_Sprite.atlas = AbstractManager<MenuManager>.GetInstance().RewardAtlas;
            // スプライト名.
            m_Sprite.spriteName = PuzzleItemConfig.CreateSpriteName( _info.PuzzleItemID );
        } else {
            // Only the sprite name is cleared; the atlas stays at whichever one was set last.
            m_Sprite.spriteName = string.Empty;
        }
    }
}
