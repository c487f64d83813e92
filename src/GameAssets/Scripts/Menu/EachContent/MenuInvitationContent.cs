/*
 * Friend invitation list with a check box per friend and an "all" toggle. The check state lives in
 * each FriendInfo and is mirrored onto its InvitationItem, so a rebuilt item shows the same state.
 */
using UnityEngine;

public class MenuInvitationContent : MenuConveyorContentBase<MenuInvitationContent.FriendInfo,InvitationItem>
{
    [SerializeField]
    private UISprite m_SpriteAllCheck;
    
    [SerializeField]
	private GameObject m_ParentObject;

    private bool is_allchecked;

    public class FriendInfo
    {
        public string FriendName;
        public bool IsChecked;
    }

	public void Setup(FriendInfo[] _items)
	{
        if (Utility.GetArrayLength(_items)  <= 0) { return; }

        //友達一覧
        Init(_items);

        // Setup clears the all-check indicator but leaves the IsChecked flags already present in
        // the passed infos.
        is_allchecked = false;
        m_SpriteAllCheck.gameObject.SetActive(is_allchecked);
	}

    void OnClickButtonSend(CommonButton.ClickArg _arg)
    {
        MenuUtil.ShowMenu(new MenuUtil.CommonWindowSetting
                          {
                              text_body = "招待を送りました",
                              is_immediate = true,
                          });
    }

    void OnClickButtonAllCheck(CommonButton.ClickArg _arg)
    {
        is_allchecked = !is_allchecked;
        m_SpriteAllCheck.gameObject.SetActive(is_allchecked);
        // Without the includeInactive argument, only active items under m_ParentObject are
        // updated.
        InvitationItem[] items = m_ParentObject.GetComponentsInChildren<InvitationItem>();
        int len = Utility.GetArrayLength(items);
        for (int i = 0; i < len; ++i)
        {
            InvitationItem item = items[i];
            FriendInfo info = GetInfo(item);
            info.IsChecked = is_allchecked;
            item.Check(info.IsChecked);
        }
    }
    
	void OnClickButtonCheck(CommonButton.ClickArg _arg)
	{
        InvitationItem item = _arg.Button.GetComponentInParent<InvitationItem>();
        FriendInfo info = GetInfo(item);
        info.IsChecked = !info.IsChecked;
        item.Check(info.IsChecked);
        // Unchecking one friend clears the all-check indicator, but checking every friend by hand
        // does not set it.
        if (!info.IsChecked)
        {
            is_allchecked = false;
            m_SpriteAllCheck.gameObject.SetActive(is_allchecked);
        }
	}

    protected override void OnSelectItem(FriendInfo _info,InvitationItem _item)
    {
        //なにもしない
    }
}
