using UnityEngine;
using System.Collections;
using App.Utility;
using System.Collections.Generic;
using Network;
using System;

/// <summary>
/// Test harness that opens the login bonus window.
/// </summary>
public class LoginBonusTest : MonoBehaviour {
	/// <summary>
	/// Nine rewards are created, each of type COIN with a per-slot value from 0 to 8.
	/// </summary>
	RewardData[] rwd;

	/// <summary>
	/// The inspector limits this value to 1 through 9, the same count as the reward array.
	/// </summary>
	[SerializeField,Range(1,9)]
	int login_count;
	
	/// <summary>
	/// Waits one frame before filling the rewards and showing the menu.
	/// </summary>
	IEnumerator Start () {
		yield return null;
		rwd = new RewardData[9];
		for(var i=0;i<rwd.Length;++i){
			rwd[i] = new RewardData(eRewardType.COIN,i,1,0);
		}

		MenuUtil.ShowMenu ( 
		                   new MenuUtil.CommonWindowSetting()
		                   {
			cont_id = "win_cnt_LoginBonus",
			on_setup = ( _info ) =>						
			{
				var content =  _info.window_content.GetComponent<MenuLoginBonusContent>();
				// Setup stops here if the window content has no MenuLoginBonusContent component.
				if( content == null )
				{
					return;
				}
			}

}
		);
	}
	
	void Update () {
	}
}
