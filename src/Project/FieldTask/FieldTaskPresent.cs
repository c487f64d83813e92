/*
 * Lets the player send a present to an SNS friend, as a phase machine stepped by Begin. With no
 * linked SNS account the constructor starts at END. Otherwise Begin refreshes the access token and
 * fetches the friend list, shows a friend selection menu, and then posts the present to the chosen
 * friend. Asynchronous callbacks (connection success or cancel, menu close, dialog confirm) leave
 * a PRE_ phase that the next Begin call acts on. Begin returns true only at END, and Loop and End
 * do nothing.
 */
using UnityEngine;
using System.Linq;
using SaveDataDefine;
namespace FieldTask
{
	public class FieldTaskPresent : TaskBase
	{
		private enum ePhase
		{
			PRE_COMMUNICATE_GET_FRINEDS = 0,
			COMMUNICATING_GET_FRINEDS,
			PRE_SELECTING_FRIENDS,
			SELECTING_FRIENDS,
			PRE_SEND_PRESENT,
			SENDING_PRESENT,
			END
		}

		private ePhase m_phase;

		private GetFriendListReceived m_get_friend_list_received;

		private int m_send_user_masters_id;

		public FieldTaskPresent()
		{
			// With no linked account the first Begin returns true without sending any request.
			if (PlayData.SNSStatus.AccountType != SNSStatus.eAccountType.NONE)
			{
				m_phase = ePhase.PRE_COMMUNICATE_GET_FRINEDS;
			}
			else
			{
				m_phase = ePhase.END;
			}
			m_send_user_masters_id = 0;
		}

		public override bool Begin()
		{
			if (m_phase == ePhase.PRE_COMMUNICATE_GET_FRINEDS)
			{
				// The phase changes before the asynchronous token refresh, so a Begin call made
				// while it is still waiting matches no branch and returns false.
				m_phase = ePhase.COMMUNICATING_GET_FRINEDS;
				PlayData.SNSStatus.RefreshAccessToken(
					(_token, _token_secret) =>
						{
							PostGetFriendList(_token, _token_secret);
						});
			}
			else if (m_phase == ePhase.PRE_SELECTING_FRIENDS)
			{
				m_phase = ePhase.SELECTING_FRIENDS;
				ShowFriendSelectMenu();
			}
			else if (m_phase == ePhase.PRE_SEND_PRESENT)
			{
				m_phase = ePhase.SENDING_PRESENT;
				// Zero means no friend was picked, because the field starts at 0 and only the
				// menu's callback sets it, so nothing is sent.
				if (m_send_user_masters_id != 0)
				{
					PostSendPresent(m_send_user_masters_id);
				}
				else
				{
					m_phase = ePhase.END;
				}
			}
			return (m_phase == ePhase.END);
		}

		public override bool Loop()
		{
			return true;
		}

		public override bool End()
		{
			return true;
		}

		private void ShowFriendSelectMenu()
		{
			MenuUtil.ShowMenu(
				new MenuUtil.CommonWindowSetting()
				{
					cont_id = "win_cnt_Present",
					on_setup = (_info) =>
					{
						MenuPresentContent menu_present_content = _info.window_content.GetComponent<MenuPresentContent>();
						// The selection callback only stores the id. The present is sent on a
						// later Begin, after the window has closed.
						menu_present_content.Setup(m_get_friend_list_received.FriendList, m_get_friend_list_received.RewardMasters, (id) => { m_send_user_masters_id = id; });
					},
					on_closed = () =>
					{
						// Closing moves on whether or not an id was chosen; Begin then checks for
						// zero.
						m_phase = ePhase.PRE_SEND_PRESENT;
					}
				});
		}

		#region Post

		private void PostGetFriendList
			(
			string _sns_user_token,
			string _sns_user_token_secret
			)
		{
			var connect_client = new ConnectionClient();
			var _post = new GetFriendListPost();

			_post.OnReceivedResponseEvent = connect_client.OnReceivedPostResult;
			_post.SetSNSUserToken(_sns_user_token);
			_post.SetSNSUserTokenSecret(_sns_user_token_secret);

			connect_client.OnSuccessEvent = OnSuccessGetFriendList;
			connect_client.OnCancelEvent = OnCancelGetFriendList;
			connect_client.WWWPost(
				_post
				, _post
				, isJsonParse: true
			);
		}

		private void OnSuccessGetFriendList(WWWReceivedBaseModel _receive)
		{
			m_get_friend_list_received = _receive as GetFriendListReceived;

			if (m_get_friend_list_received == null)
			{
				m_phase = ePhase.END;
				return;
			}

			APIStructures.PresentFriendInfo[] friend_list = m_get_friend_list_received.FriendList;
			// The menu is shown only if some friend has SendFlag set; a list with no flagged
			// friend ends the task.
			bool isExistsSendFriend = (Utility.GetArrayLength(friend_list) > 0) && friend_list.Any((x) => x.SendFlag);
			if (isExistsSendFriend)
			{
				m_phase = ePhase.PRE_SELECTING_FRIENDS;
			}
			else
			{
				m_phase = ePhase.END;
			}
		}

		private void OnCancelGetFriendList
			(
			WWWReceivedBaseModel _receive
			)
		{
			// A cancelled request ends the task with no retry.
			m_phase = ePhase.END;
		}

		private void OnOfflineGetFriendList()
		{
			m_phase = ePhase.END;
		}

		private void PostSendPresent
			(
			int _target_user_maseters_id
			)
		{
			var connect_client = new ConnectionClient();
			var _post = new SendPresentPost();

			_post.OnReceivedResponseEvent = connect_client.OnReceivedPostResult;
			_post.SetTargetUserMastersID(_target_user_maseters_id);

			connect_client.OnSuccessEvent = OnSuccessSendPresent;
			connect_client.OnCancelEvent = OnCancelSendPresent;
			connect_client.WWWPost(
				_post
				, _post
				, isJsonParse: true
			);
		}

		private void OnSuccessSendPresent(WWWReceivedBaseModel _receive)
		{
			// The present is marked as sent before the dialog appears, and END comes only after
			// the player confirms it.
			PlayData.PlayerData.PresentSendType = APIStructures.ePresentSendType.SENT;
			MenuUtil.ShowTextDialog("present_sent_friends", MenuManager.ePriority.LAST, CommonWindow.eWinType.Yes, () =>
			{
				m_phase = ePhase.END;
			});
		}

		private void OnCancelSendPresent
			(
			WWWReceivedBaseModel _receive
			)
		{
			m_phase = ePhase.END;
		}

		private void OnOfflineSendPresent()
		{
			m_phase = ePhase.END;
		}
		#endregion
	}
}
