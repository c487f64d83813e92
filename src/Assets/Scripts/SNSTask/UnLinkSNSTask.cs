/*
 * Runs the SNS unlink flow as a chain of phases. Begin opens a confirmation dialog, and the answer
 * moves the phase on. Loop then sends a request with an empty account ID and type NONE, and the
 * response callbacks set SUCCESS or FAILED. End reports whether the phase reached SUCCESS. Phases
 * are compared with < and >, so their declaration order is part of the logic.
 */
namespace SNSTask
{
    public class UnLinkSNSTask : TaskBase
    {
        private enum ePhase
        {
            PRE_CONFIRM = 0,
            CONFIRMING,
            PRE_COMMUNICATE,
            COMMUNICATING,
            SUCCESS,
            FAILED
        }

        private System.Action<bool> m_on_end;
        private ePhase m_phase;

        public UnLinkSNSTask(System.Action<bool> _on_end)
        {
            m_on_end = _on_end;
            m_phase = ePhase.PRE_CONFIRM;
        }

        public override bool Begin()
        {
            if (m_phase == ePhase.PRE_CONFIRM)
            {
                m_phase = ePhase.CONFIRMING;
                ShowConfirmDialog();
            }
            // Returns false while the dialog is open, and true once the answer sets
            // PRE_COMMUNICATE or FAILED.
            return m_phase > ePhase.CONFIRMING;
        }

        public override bool Loop()
        {
            if (m_phase == ePhase.PRE_COMMUNICATE)
            {
                m_phase = ePhase.COMMUNICATING;
                PostLinkOtherAccount();
            }
            // A declined dialog leaves FAILED, which is already past COMMUNICATING, so Loop
            // finishes at once and sends nothing.
            return m_phase > ePhase.COMMUNICATING;
        }

        public override bool End()
        {
            if (m_on_end != null)
            {
                // Every phase other than SUCCESS is reported as false, including FAILED after a
                // cancel or a declined dialog.
                m_on_end(m_phase == ePhase.SUCCESS);
            }
            return true;
        }

        /// <summary>
        /// 確認ダイアログ表示
        /// </summary>
        private void ShowConfirmDialog()
        {
            MenuUtil.CommonWindowSetting setting = new MenuUtil.CommonWindowSetting();
            setting.priority = MenuManager.ePriority.IMMEDIATE;
            setting.text_id = "win_cnt_unlink_sns";
            setting.on_pre_set_cont_text = (string _src) =>
            {
                // Looks up the provider name in system text by the current account type cast to
                // int, and puts it into the dialog text's format placeholder.
                var provider_name = GameDataManager.SystemText.SearchTextString("provider_name", (int)PlayData.SNSStatus.AccountType);
                return string.Format(_src, provider_name);
            };
            setting.on_sel_closed = (bool _yes) =>
            {
                m_phase = _yes ? ePhase.PRE_COMMUNICATE : ePhase.FAILED;
            };
            MenuUtil.ShowMenu(setting);
        }

        /// <summary>
        /// 連携解除通信
        /// </summary>
        private void PostLinkOtherAccount()
        {
            var client = new ConnectionClient();
            var post = new LinkOtherAccountPost();
            post.OnReceivedResponseEvent = client.OnReceivedPostResult;

            // アカウント情報を空にして解除
            post.SetAccountID(string.Empty);
            post.SetAccountType(SNSStatus.eAccountType.NONE);

            // Only success and cancel handlers are wired here: cancel moves to FAILED, and success
            // clears the local type and saves it.
            client.OnSuccessEvent = this.OnSuccessLinkOtherAccount;
            client.OnCancelEvent = this.OnCancelLinkOtherAccount;
            client.WWWPost(post, post);
        }

        /// <summary>
        /// 連携解除通信成功
        /// </summary>
        /// <param name="_receive"></param>
        private void OnSuccessLinkOtherAccount(WWWReceivedBaseModel _receive)
        {
            // 解除したのでNONEに
            PlayData.SNSStatus.AccountType = SNSStatus.eAccountType.NONE;
            // Writes PlayData.SNSStatus.Data to disk through SaveData.SaveSNSData; the phase
            // becomes SUCCESS only after this call returns.
            SaveData.SaveSNSData();

            m_phase = ePhase.SUCCESS;
        }

        private void OnCancelLinkOtherAccount(WWWReceivedBaseModel _receive)
        {
            m_phase = ePhase.FAILED;
        }

        private void OnOfflineLinkOtherAccount()
        {
            m_phase = ePhase.SUCCESS;
        }
    }
}
