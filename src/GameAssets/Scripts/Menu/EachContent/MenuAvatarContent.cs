/// <summary>
/// Lets the player pick an avatar from the owned IDs, laid out as conveyor rows of three. Start
/// chooses the owned list, or the default list when none is owned. Setup groups that list into
/// AvatarInfo rows and records where the current avatar sits. Clicking an icon moves the check mark
/// from the previously selected slot to the new one and keeps the choice only in fields. The choice
/// is written to player data on OK, or when OnSelectInterrupt receives a positive selection.
/// </summary>
public class MenuAvatarContent : MenuConveyorContentBase<MenuAvatarContent.AvatarInfo,AvatarItem>
{
    private int m_selected_avatar_id;
    private int m_selected_item_idx;
    private int m_selected_icon_idx;

    private static readonly int COLUMN_NUM = 3;

	/// <summary>
	/// Holds one row's avatar IDs. GetAvatarID returns -1 for any column past the array, and
	/// AvatarItem hides the slot for that value.
	/// </summary>
	public class AvatarInfo
	{
        private int[] m_avatar_id_array;//index０以上は存在しない可能性あり

        public AvatarInfo(params int[] _avatar_id_array)
        {
            m_avatar_id_array = _avatar_id_array;
        }

        public int[] AvatarIDArray
        {
            get { return m_avatar_id_array; }
        }

        public int GetAvatarID(int _idx)
        {
            int arraycnt = Utility.GetArrayLength(m_avatar_id_array);
            return (_idx < arraycnt) ? m_avatar_id_array[_idx] : -1;
        }
	}

    void Awake()
    {
        m_selected_avatar_id = 0;
        m_selected_item_idx = 0;
        m_selected_icon_idx = 0;
    }

    void Start()
    {
        // A stored avatar number of zero means none has been chosen yet, so a fixed starting
        // avatar is written back before the list is built.
        if (PlayData.PlayerData.AvaterNo == 0)
        {
            PlayData.PlayerData.AvaterNo = 1001;
        }

        int playerAvatarArrayLength = Utility.GetArrayLength(PlayData.PlayerData.PossessAvatarIDArray);
        if (playerAvatarArrayLength <= 0)
        {
            Setup(PlayerStatus.DEFAULT_AVATAR_ARRAY);
        }
        else
        {
            Setup(PlayData.PlayerData.PossessAvatarIDArray);
        }
    }

	private void Setup(int[] _avatar_id_array)
	{
        int avtarIDArrayLength = Utility.GetArrayLength(_avatar_id_array);

        if(avtarIDArrayLength <= 0){return;}
        
        m_selected_avatar_id = PlayData.PlayerData.AvaterNo;//近いところセレクトから始める

        // The row count is rounded up: 7 IDs give 7 / 3 = 2, plus 1 for the remainder of 1, so 3
        // rows. The last row holds one ID and two -1 paddings.
        int itemLength = avtarIDArrayLength / COLUMN_NUM
			+ (((avtarIDArrayLength % COLUMN_NUM) > 0) ? 1 : 0);

        AvatarInfo[] avatar_items = new AvatarInfo[itemLength];

		for(int i = 0; i < itemLength; ++i)
		{
			int idx = i * COLUMN_NUM;
			int item1 = (idx < avtarIDArrayLength) ? _avatar_id_array[idx] : -1;
			++idx;
			int item2 = (idx < avtarIDArrayLength) ? _avatar_id_array[idx] : -1;
			++idx;
			int item3 = (idx < avtarIDArrayLength) ? _avatar_id_array[idx] : -1;

            var infowk = new AvatarInfo(item1, item2, item3);
            avatar_items[i] = infowk;

            int[] avatarIDArray = infowk.AvatarIDArray;
            int avatarIDArrayLen = Utility.GetArrayLength(avatarIDArray);
            // Finds the current avatar's row and column for the later uncheck. If the avatar isn't
            // in the list, the indices stay at the 0,0 set in Awake; with duplicate IDs, the last
            // match wins.
            for(int j = 0; j < avatarIDArrayLen; ++j)
            {
                if(avatarIDArray[j] == m_selected_avatar_id)
                {
                    m_selected_item_idx = i;
                    m_selected_icon_idx = j;
                }
            }
		}

		Init(avatar_items);
	}

    void OnClickAvatarIcon1(CommonButton.ClickArg _arg)
    {
        __OnClickAvatarIcon(_arg, 0);
    }

	void OnClickAvatarIcon2(CommonButton.ClickArg _arg)
	{
        __OnClickAvatarIcon(_arg, 1);
	}

	void OnClickAvatarIcon3(CommonButton.ClickArg _arg)
	{
        __OnClickAvatarIcon(_arg, 2);
	}

    /// <summary>
    /// The column index (0 to 2) comes from which of the three icon handlers fired; the row comes
    /// from the AvatarItem above the clicked button.
    /// </summary>
    void __OnClickAvatarIcon(CommonButton.ClickArg _arg,int _icon_idx)
    {
        AvatarItem avatar_item = _arg.Button.GetComponentInParent<AvatarItem>();
        AvatarInfo info = GetInfo(avatar_item);
        if (info == null) { return; }
        SelectAvatar(avatar_item, info.GetAvatarID(_icon_idx), _icon_idx);
    }

    protected override void OnSelectItem(AvatarInfo _info,AvatarItem _item)
    {
        //なにもしない
    }

	void OnClickButtonOK(CommonButton.ClickArg _arg)
	{
		PlayData.PlayerData.AvaterNo = m_selected_avatar_id;
		Close(1);
	}

	public override bool OnSelectInterrupt(ref bool _sel)
	{
		// ウィンドウのOKでも選んだアバターにする
		if (_sel) { PlayData.PlayerData.AvaterNo = m_selected_avatar_id; }
		return true;
	}

	private void SelectAvatar(AvatarItem _avatar_item, int _avatar_id, int _icon_idx)
	{
		// Ignores padding slots (negative ID) and clicks on the avatar that is already selected.
		if (_avatar_item == null || _avatar_id < 0 || m_selected_avatar_id == _avatar_id){return;}

		AvatarItem prev_avatar_item = GetItem(m_selected_item_idx);
		if (prev_avatar_item != null)
		{
			prev_avatar_item.Check(false,m_selected_icon_idx);
		}

		_avatar_item.Check(true,_icon_idx);

		m_selected_item_idx = GetIndex(_avatar_item);
		m_selected_avatar_id = _avatar_id;
        m_selected_icon_idx = _icon_idx;
	}
}
