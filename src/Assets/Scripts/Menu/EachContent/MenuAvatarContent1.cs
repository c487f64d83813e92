/*
 * Stores the avatar number passed to SetUp and closes the window with Close(2) when OK is clicked.
 */
using UnityEngine;

public class MenuAvatarContent1 : MenuContentBase
{
	[SerializeField]
	private UISprite AvatarSprite;

	private int m_avatar_no;

	public void SetUp (int _no)
	{
        m_avatar_no = _no;
	}
    
    private void OnButtonClickOK(CommonButton.ClickArg _Arg)
    {
        Close(2);
    }
}
