/*
 * Toggles the player's SNS link. Tapping the account that is already linked queues an unlink task,
 * and tapping another account queues a link task for that provider. Tasks go into a TaskManager
 * created in Awake and advanced in Update, so nothing runs until the next frame after the click.
 * Both tasks get a null callback, so this screen does not react to their result.
 */
using UnityEngine;

public class MenuLinkSNSContent : MenuContentBase
{
	private TaskManager m_task_mngr;

	public MenuLinkSNSContent()
	{
	}

    /// <summary>
    /// Priority passed with every SNS task queued here.
    /// </summary>
    private static readonly int LINK_SNS = 0;

	private void Awake()
	{
		m_task_mngr = new TaskManager();
	}

	// Twitter切り替えボタン.
	private void OnClickButtonTwitter(CommonButton.ClickArg _arg)
	{
		SwitchOtherSNSAccount(SNSStatus.eAccountType.TWITTER);
	}

    // Facebook切り替えボタン.
    private void OnClickButtonFacebook(CommonButton.ClickArg _arg)
    {
        SwitchOtherSNSAccount(SNSStatus.eAccountType.FACE_BOOK);
    }

    private void SwitchOtherSNSAccount(SNSStatus.eAccountType _account_type)
    {
        if (PlayData.SNSStatus.AccountType != _account_type)
        {
            LinkOtherAccount(_account_type);
        }
        else
        {
            AddTask(new SNSTask.UnLinkSNSTask(null), LINK_SNS);
        }
    }

    private void LinkOtherAccount(SNSStatus.eAccountType _account_type)
    {
        SNS.eProvider target_provider = SNSStatus.ConvertAccountTypeToProvider(_account_type);
        SNS.SNSConnector connector = AbstractManager<SNS.SNSConnector>.GetInstance();
        AddTask( new SNSTask.LinkSNSTask(target_provider, null), LINK_SNS );
    }

	private void AddTask(TaskBase _task, int _prio)
	{
		m_task_mngr.AddTask(_task, _prio);
	}

	private void Update()
	{
		m_task_mngr.Update();
	}
}
