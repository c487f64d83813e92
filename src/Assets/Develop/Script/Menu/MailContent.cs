/*
 * Runs the mailbox list: it holds each mail header with a per-row check flag and read flag, keeps
 * the list sorted and counted, and drives server calls to open or delete mail. Selecting one row
 * or pressing receive posts the mail IDs to the server. On success, player currencies, items and
 * stamina are overwritten from the response, the affected rows are marked read or removed, and
 * SetMailList rebuilds the conveyor and the unread count. Awake must run before Setup, because it
 * creates the list and caches the mailbox capacity that the labels display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// m_mail_list is the single source of row state; conveyor row indices map directly onto its order
/// after sorting.
/// </summary>
public class MailContent : MenuConveyorContentBase<MailContent.MailInfo, MailItem>
{
	[Serializable]
	private class Objects
	{
		public UILabel LabelMailMinMax;

		public UILabel LabelMailBoxExplain;
	}

	public class MailInfo
	{
		public APIStructures.MailHeader mail_header;

		public bool check;

		public bool view_flag;
	}

	[SerializeField]
	private Objects m_Objects;

	private List<MailInfo> m_mail_list;

	/// <summary>
	/// Mailbox capacity from parameter data, read once in Awake and shown in both count labels.
	/// </summary>
	private int m_mail_receive_max_cache;

	/// <summary>
	/// Tapping a row opens that one mail through the same server call used for a batch receive.
	/// </summary>
	protected override void OnSelectItem(MailInfo _info, MailItem _item)
	{
		if (_info != null)
		{
			PostMailOpen(new int[1]
			{
				_info.mail_header.ID
			});
		}
	}

	/// <summary>
	/// Finds the row's index from the MailItem above the clicked button, then flips that row's
	/// check.
	/// </summary>
	public void OnButtonClickCheckBox(CommonButton.ClickArg _arg)
	{
		MailItem componentInParent = _arg.Button.GetComponentInParent<MailItem>();
		int index = GetIndex(componentInParent);
		SwitchMailSelectState(index);
	}

	/// <summary>
	/// Posts only if at least one checked mail is still unread. For example, with 3 mails checked
	/// and 2 already read, 2 != 3, so all three checked IDs are sent, including the read ones. When
	/// every checked mail is already read, nothing happens.
	/// </summary>
	private void OnClickButtonReceive(CommonButton.ClickArg _arg)
	{
		int[] array = ExtractSelectedMailIDArray();
		int arrayLength = Utility.GetArrayLength(array);
		if (arrayLength <= 0)
		{
			return;
		}
		IEnumerable<MailInfo> enumerable = m_mail_list.Where((MailInfo x) => x.check);
		if (enumerable != null)
		{
			int num = 0;
			foreach (MailInfo item in enumerable)
			{
				if (item.view_flag)
				{
					num++;
				}
			}
			if (num != enumerable.ToArray().Length)
			{
				PostMailOpen(array);
			}
		}
	}

	private void OnClickButtonDelete(CommonButton.ClickArg _arg)
	{
		int[] array = ExtractSelectedMailIDArray();
		int arrayLength = Utility.GetArrayLength(array);
		if (arrayLength > 0)
		{
			PostSelectDeleteMail(array);
		}
	}

	/// <summary>
	/// Toggles all rows as a group: if any row is unchecked, every row becomes checked; if all are
	/// already checked, every row is cleared.
	/// </summary>
	private void OnClickButtonAllSelect(CommonButton.ClickArg _arg)
	{
		bool flag = m_mail_list.Any((MailInfo x) => !x.check);
		int num = m_mail_list.Count;
		for (int i = 0; i < num; i++)
		{
			SetMailSelectState(flag, i);
		}
	}

	private void Awake()
	{
		m_mail_list = new List<MailInfo>();
		m_mail_receive_max_cache = GameDataManager.ParamData.SearchParameterInt("mail_receive_max", 0, 0);
	}

	private void Start()
	{
	}

	/// <summary>
	/// With a null or empty array the list, the conveyor and the count label are left as they were;
	/// only the explanation label is refreshed.
	/// </summary>
	public void Setup(APIStructures.MailHeader[] _items)
	{
		m_Objects.LabelMailBoxExplain.text = string.Format(GameDataManager.SystemText.SearchTextString("win_cnt_Mail", 5), m_mail_receive_max_cache);
		if (_items != null && _items.Length > 0)
		{
			int num = _items.Length;
			MailInfo[] array = new MailInfo[num];
			for (int i = 0; i < num; i++)
			{
				APIStructures.MailHeader mailHeader = _items[i];
				array[i] = new MailInfo
				{
					mail_header = mailHeader,
					view_flag = mailHeader.ViewFlag
				};
			}
			SetMailList(array);
		}
	}

	/// <summary>
	/// Callers pass m_mail_list.ToArray(). That copy is taken before Clear, so the contents survive
	/// the clear. Sorting happens before Init so that conveyor indices match list indices. The
	/// unread count written to player data counts mails whose view_flag is false.
	/// </summary>
	private void SetMailList(MailInfo[] _mail_info_array)
	{
		int arrayLength = Utility.GetArrayLength(_mail_info_array);
		SetMailNum(arrayLength);
		m_mail_list.Clear();
		if (_mail_info_array != null)
		{
			m_mail_list.AddRange(_mail_info_array);
		}
		m_mail_list.Sort(SortMailList);
		Init(m_mail_list.ToArray());
		int num = m_mail_list.Count((MailInfo x) => !x.view_flag);
		PlayData.PlayerData.MailUnreadCount = num;
	}

	/// <summary>
	/// Unread mails come first, because false (0) minus true (1) is negative. Within the same read
	/// state, the newer mail comes first, because the arguments are compared rhs against lhs. For
	/// example, two unread mails sent on day 5 and day 3 sort as day 5 then day 3.
	/// </summary>
	private int SortMailList(MailInfo _lhs, MailInfo _rhs)
	{
		int num = (_lhs.view_flag ? 1 : 0) - (_rhs.view_flag ? 1 : 0);
		if (num == 0)
		{
			num = DateTime.Compare(_rhs.mail_header.SendDateTime, _lhs.mail_header.SendDateTime);
		}
		return num;
	}

	private void SetMailNum(int _possession_num)
	{
		m_Objects.LabelMailMinMax.text = string.Format(GameDataManager.SystemText.SearchTextString("win_cnt_Mail", 4), _possession_num, m_mail_receive_max_cache);
	}

	/// <summary>
	/// Opens the mail text window and, once it is set up, passes the detail, rewards and read flag
	/// to its MenuMailTextContent, if that component is present.
	/// </summary>
	private void OpenMail(APIStructures.MailDetail _mail_detail, RewardData[] _reward_data_array, bool _viewFlag, MenuManager.ePriority _prio)
	{
		MenuUtil.ShowMenu(new MenuUtil.CommonWindowSetting
		{
			cont_id = "win_cnt_MailText",
			priority = _prio,
			on_setup = delegate(MenuManager.MenuInfo x)
			{
				MenuMailTextContent component = x.window_content.GetComponent<MenuMailTextContent>();
				if (!(component == null))
				{
					component.Setup(_mail_detail, _reward_data_array, _viewFlag);
				}
			}
		});
	}

	/// <summary>
	/// IDs are returned in current list order; the array is empty when nothing is checked.
	/// </summary>
	private int[] ExtractSelectedMailIDArray()
	{
		return m_mail_list.Where((MailInfo x) => x.check).Select((MailInfo x) => x.mail_header.ID).ToArray();
	}

	/// <summary>
	/// Out-of-range indices are ignored. The data flag is always updated, but the visual checkbox
	/// changes only if the conveyor returns an item for that index.
	/// </summary>
	private void SetMailSelectState(bool _is_select, int _idx)
	{
		if (_idx >= 0 && _idx < m_mail_list.Count)
		{
			m_mail_list[_idx].check = _is_select;
			MailItem item = GetItem(_idx);
			if (item != null)
			{
				item.Check(_is_select);
			}
		}
	}

	private void SwitchMailSelectState(int _idx)
	{
		if (_idx >= 0 && _idx < m_mail_list.Count)
		{
			MailInfo mailInfo = m_mail_list[_idx];
			bool flag = !mailInfo.check;
			SetMailSelectState(flag, _idx);
		}
	}

	/// <summary>
	/// The post object reports its response to the client, which then calls the success or cancel
	/// handler below. A new client is created for each request.
	/// </summary>
	private void PostMailOpen(int[] _mail_id)
	{
		ConnectionClient webif = new ConnectionClient();
		MailOpenPost mailOpenPost = new MailOpenPost();
		mailOpenPost.OnReceivedResponseEvent = webif.OnReceivedPostResult;
		mailOpenPost.SetUserMailListsIDs(_mail_id);
		webif.OnSuccessEvent = OnSuccessMailOpen;
		webif.OnCancelEvent = OnCancelMailOpen;
		webif.WWWPost(mailOpenPost, mailOpenPost, true, 1f);
	}

	/// <summary>
	/// Responses of another type are ignored. The player state fields are replaced with the
	/// server's values, not added to.
	/// </summary>
	private void OnSuccessMailOpen(WWWReceivedBaseModel _receive)
	{
		MailOpenReceived mailOpenReceived = _receive as MailOpenReceived;
		if (mailOpenReceived == null)
		{
			return;
		}
		PlayData.PurchaseStatus.SetCoin(mailOpenReceived.CoinFree, PurchaseStatus.eObtainType.FREE);
		PlayData.PurchaseStatus.SetSapphire(mailOpenReceived.UserStones);
		PlayData.ItemInventory.SetItemAll(mailOpenReceived.UserPuzzleItemList);
		PlayData.PlayerData.NowStamina = mailOpenReceived.NowHeart;
		PlayData.PlayerData.CrownNum = mailOpenReceived.Crown;
		PlayData.PlayerData.SetAvatarList(mailOpenReceived.UserAvatarList);
		APIStructures.MailDetail[] mailDetailArray = mailOpenReceived.MailDetailArray;
		int arrayLength = Utility.GetArrayLength(mailDetailArray);
		if (arrayLength > 0)
		{
			// For a single opened mail, rewards are looked up from that mail's reward ID. An
			// unread mail first shows a summary dialog of its rewards, then queues the mail window
			// at NEXT priority. A mail that was already read opens immediately. The read flag
			// passed in is the value before the marking below.
			if (arrayLength == 1)
			{
				MailInfo mailInfo = m_mail_list.FirstOrDefault((MailInfo x) => x.mail_header.ID == mailDetailArray[0].ID);
				if (mailInfo != null)
				{
					RewardData[] array = GameDataManager.StageRewardConfig.SearchReward(mailInfo.mail_header.RewardMastersID);
					if (!mailInfo.view_flag)
					{
						// Entry 0 is the dialog's lead text and entry 1 is a format filled with
						// each reward's amount. Puzzle items are named by their item ID; every
						// other reward is named by its reward type.
						string text = GameDataManager.SystemText.SearchTextString("win_cnt_mail_get_pre", 0);
						string format = GameDataManager.SystemText.SearchTextString("win_cnt_mail_get_pre", 1);
						int arrayLength2 = Utility.GetArrayLength(array);
						for (int i = 0; i < arrayLength2; i++)
						{
							if (array[i].RewardType == eRewardType.PUZZLE_ITEM)
							{
								text += GameDataManager.SystemText.SearchTextString("item_name", array[i].PuzzleItemMastersID);
							}
							else
							{
								text += GameDataManager.SystemText.SearchTextString("reward_type", (int)array[i].RewardType);
							}
							text += string.Format(format, array[i].Value);
						}
						MenuUtil.ShowMenu(new MenuUtil.CommonWindowSetting
						{
							priority = MenuManager.ePriority.IMMEDIATE,
							text_body = text,
							win_type = CommonWindow.eWinType.Close
						});
						OpenMail(mailDetailArray[0], array, mailInfo.view_flag, MenuManager.ePriority.NEXT);
					}
					else
					{
						OpenMail(mailDetailArray[0], array, mailInfo.view_flag, MenuManager.ePriority.IMMEDIATE);
					}
				}
			}
			else
			{
				MenuUtil.ShowTextDialog("win_cnt_mail_get_all", MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes, null);
			}
			// Every list entry whose ID appears in the response is marked read, then the list is
			// rebuilt so that sorting and the unread count reflect the change.
			IEnumerable<MailInfo> enumerable = m_mail_list.Where((MailInfo x) => mailDetailArray.Any((APIStructures.MailDetail y) => x.mail_header.ID == y.ID));
			if (enumerable != null && enumerable.Count() > 0)
			{
				foreach (MailInfo item in enumerable)
				{
					item.view_flag = true;
				}
			}
			SetMailList(m_mail_list.ToArray());
		}
	}

	private void OnCancelMailOpen(WWWReceivedBaseModel _receive)
	{
	}

	/// <summary>
	/// Shows a mail built locally from a fixed detail with no rewards and an unread flag, without
	/// contacting the server.
	/// </summary>
	private void OnOfflineMailOpen()
	{
		OpenMail(new APIStructures.MailDetail(1, "オフライン", "オフライン限定テキスト！！"), null, false, MenuManager.ePriority.IMMEDIATE);
	}

	private void PostSelectDeleteMail(int[] _mail_id)
	{
		ConnectionClient webif = new ConnectionClient();
		SelectDeleteMailPost selectDeleteMailPost = new SelectDeleteMailPost();
		selectDeleteMailPost.OnReceivedResponseEvent = webif.OnReceivedPostResult;
		selectDeleteMailPost.SetUserMailListsIDs(_mail_id);
		webif.OnSuccessEvent = OnSuccessSelectDeleteMail;
		webif.OnCancelEvent = OnCancelSelectDeleteMail;
		webif.WWWPost(selectDeleteMailPost, selectDeleteMailPost, true, 1f);
	}

	/// <summary>
	/// Removes every checked row, not only the IDs the server confirmed, then rebuilds the list. If
	/// the list is now empty, the window is closed before the deletion dialog is shown.
	/// </summary>
	private void OnSuccessSelectDeleteMail(WWWReceivedBaseModel _receive)
	{
		SelectDeleteMailReceived selectDeleteMailReceived = _receive as SelectDeleteMailReceived;
		if (selectDeleteMailReceived != null)
		{
			PlayData.PurchaseStatus.SetCoin(selectDeleteMailReceived.CoinFree, PurchaseStatus.eObtainType.FREE);
			PlayData.PurchaseStatus.SetSapphire(selectDeleteMailReceived.UserStones);
			PlayData.ItemInventory.SetItemAll(selectDeleteMailReceived.UserPuzzleItemList);
			PlayData.PlayerData.NowStamina = selectDeleteMailReceived.NowHeart;
			m_mail_list.RemoveAll((MailInfo x) => x.check);
			SetMailList(m_mail_list.ToArray());
			if (m_mail_list.Count <= 0)
			{
				Close(1);
			}
			MenuUtil.ShowTextDialog("win_cnt_mail_del", MenuManager.ePriority.IMMEDIATE, CommonWindow.eWinType.Yes, null);
		}
	}

	private void OnCancelSelectDeleteMail(WWWReceivedBaseModel _receive)
	{
	}

	private void OnOfflineSelectDeleteMail()
	{
	}
}
