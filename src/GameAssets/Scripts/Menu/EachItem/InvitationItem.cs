/*
 * One friend row in the invitation list: shows the friend's name and a check mark driven by
 * FriendInfo.IsChecked, which MenuInvitationContent updates through Check.
 */
using UnityEngine;

public class InvitationItem : ConveyorItemBase<MenuInvitationContent.FriendInfo>
{
    [SerializeField]
    private UILabel m_LabelFriendName;

    [SerializeField]
    private UISprite m_SpriteCheckBox;

    [SerializeField]
    private UISprite m_SpriteFriendIcon;

    public override void SetInfo(MenuInvitationContent.FriendInfo _info)
    {
        m_LabelFriendName.text = _info.FriendName;

        //init
        Check(_info.IsChecked);
    }

    public void Check(bool enable)
    {
        m_SpriteCheckBox.gameObject.SetActive(enable);
    }
}
