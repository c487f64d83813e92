/*
 * Asks for the player's age bracket before opening the sapphire shop. The two under-20 buttons
 * fetch the amount already paid this month from the server and pass it on. The 20-and-over button
 * skips that request and uses zero. Either way, CheckPaymentsSequence stores the age and the
 * monthly payment in play data, opens the "win_cnt_Crystal" content and then closes this window.
 */
using UnityEngine;

public class MenuAgeAuthContent : MenuContentBase
{
    private PlayerStatus.eAge m_age_type;

    /// <summary>
    /// Passed to the opened shop window as its on_closed callback, so the caller can react when the
    /// shop closes rather than when this window does.
    /// </summary>
    public System.Action OnShopClosed { get; set; }

	private void Awake()
	{
        m_age_type = PlayerStatus.eAge.LESS_THAN_16;
	}
    
    private void OnClickButtonLessThan16(CommonButton.ClickArg _arg)
    {
        m_age_type = PlayerStatus.eAge.LESS_THAN_16;
        PostGetMonthlyPaid();
    }

    private void OnClickButtonLessThan20(CommonButton.ClickArg _arg)
    {
        m_age_type = PlayerStatus.eAge.LESS_THAN_20;
        PostGetMonthlyPaid();
    }
    
    private void OnClickButtonGreaterEqual20(CommonButton.ClickArg _arg)
    {
        m_age_type = PlayerStatus.eAge.GREATER_EQUAL_20;
        CheckPaymentsSequence(m_age_type, 0);
    }
    
    private void CheckPaymentsSequence(PlayerStatus.eAge _age, int _payments)
    {
        PlayData.PlayerData.AgeType = _age;
        PlayData.PurchaseStatus.MonthlyPayments = _payments;
        
        MenuUtil.ShowMenu(
              new MenuUtil.CommonWindowSetting
              {
                  cont_id = "win_cnt_Crystal",
                  priority = MenuManager.ePriority.NEXT,
                  on_closed = OnShopClosed,
              });
              
        Close(1);
    }

	private void PostGetMonthlyPaid()
	{
		ConnectionClient connection = new ConnectionClient();
		GetMonthlyPaidPost post = new GetMonthlyPaidPost();
		post.OnReceivedResponseEvent = connection.OnReceivedPostResult;

		connection.OnSuccessEvent	= OnSuccessGetMonthlyPaid;
		connection.OnCancelEvent	= OnCancelGetMonthlyPaid;
		
		connection.WWWPost(post, post, true, 1f);
	}

    private void OnSuccessGetMonthlyPaid(WWWReceivedBaseModel _receive)
    {
        // A response of any other type returns without opening the shop and leaves this window
        // open. A cancel, handled by the empty handler below, does the same.
        GetMonthlyPaidReceived receive = _receive as GetMonthlyPaidReceived;

        if (receive == null) { return; }

        CheckPaymentsSequence(m_age_type, receive.Payments);
    }

    private void OnCancelGetMonthlyPaid(WWWReceivedBaseModel _receive)
    {
    }

    private void OnOfflineGetMonthlyPaid()
    {
        CheckPaymentsSequence(m_age_type, 0);
    }
}
