/*
 * Task that links an SNS account to the game account in two stages. Begin starts the provider
 * login once and finishes when a login callback moves the phase past LOGGING_IN. Loop then posts
 * the link request once and finishes when its success or cancel handler moves the phase past
 * COMMUNICATING. On success, the login's ID, token and name are stored in the SNS status and
 * saved, and End reports whether the phase reached SUCCESS.
 */
namespace SNSTask
{
    public class LinkSNSTask : TaskBase
    {
        private enum ePhase
        {
            /// <summary>
            /// Begin and Loop compare phases with &gt;, so this order must hold and FAILED must
            /// stay last to end both stages.
            /// </summary>
            PRE_LOGIN = 0,
            LOGGING_IN,
            PRE_COMMUNICATE,
            COMMUNICATING,
            SUCCESS,
            FAILED
        }

        private SNS.eProvider m_provider;
        private System.Action<bool> m_on_end;
        private ePhase m_phase;

        // ログインで得たアカウント情報
        private string m_user_id;
        private string m_token;
        private string m_token_secret;
        private string m_display_name;

        public LinkSNSTask(SNS.eProvider _provider, System.Action<bool> _on_end)
        {
            m_provider = _provider;
            m_on_end = _on_end;
            m_phase = ePhase.PRE_LOGIN;
        }

        public override bool Begin()
        {
            if (m_phase == ePhase.PRE_LOGIN)
            {
                m_phase = ePhase.LOGGING_IN;
                Login();
            }
            // A failed login also ends Begin; Loop then sees FAILED, which is past COMMUNICATING,
            // and finishes without posting.
            return m_phase > ePhase.LOGGING_IN;
        }

        public override bool Loop()
        {
            if (m_phase == ePhase.PRE_COMMUNICATE)
            {
                m_phase = ePhase.COMMUNICATING;
                PostLinkOtherAccount();
            }
            return m_phase > ePhase.COMMUNICATING;
        }

        public override bool End()
        {
            if (m_on_end != null)
            {
                // Only SUCCESS reports true; FAILED or any earlier phase reports false.
                m_on_end(m_phase == ePhase.SUCCESS);
            }
            return true;
        }

        /// <summary>
        /// SNSログイン
        /// </summary>
        private void Login()
        {
            // The state pushed here is popped in both login callbacks.
            UIStateController.PushAndDisable();

            SNS.SNSConnector connector = SNS.SNSConnector.GetInstance();
            // Assigning replaces any earlier handlers on the shared connector instead of adding to
            // them.
            connector.OnLoginSucceeded = (SNS.eProvider _provider, string _user_id, string _token, string _token_secret, string _display_name) =>
            {
                UIStateController.PopState();
                m_user_id = _user_id;
                m_token = _token;
                m_token_secret = _token_secret;
                m_display_name = _display_name;
                m_phase = ePhase.PRE_COMMUNICATE;
            };
            connector.OnLoginFailed = (SNS.eProvider _provider) =>
            {
                UIStateController.PopState();
                m_phase = ePhase.FAILED;
            };
            connector.Login(m_provider);
        }

        /// <summary>
        /// 連携通信
        /// </summary>
        private void PostLinkOtherAccount()
        {
            var client = new ConnectionClient();
            var post = new LinkOtherAccountPost();
            post.OnReceivedResponseEvent = client.OnReceivedPostResult;

            post.SetAccountID(m_user_id);
            // Only the user ID and account type go into the request; the tokens are used only
            // after success.
            post.SetAccountType(SNSStatus.ConvertProviderToAccountType(m_provider));

            client.OnSuccessEvent = this.OnSuccessLinkOtherAccount;
            client.OnCancelEvent = this.OnCancelLinkOtherAccount;
            client.WWWPost(post, post);
        }

        /// <summary>
        /// 連携通信成功：アカウント情報を保存
        /// </summary>
        private void OnSuccessLinkOtherAccount(WWWReceivedBaseModel _receive)
        {
            SNSStatus status = PlayData.SNSStatus;
            // Any provider other than FACEBOOK is stored in the Twitter fields, which also keep
            // the token secret.
            if (m_provider == SNS.eProvider.FACEBOOK)
            {
                status.FacebookID = m_user_id;
                status.FacebookToken = m_token;
                status.FacebookName = m_display_name;
            }
            else
            {
                status.TwitterID = m_user_id;
                status.TwitterToken = m_token;
                status.TwitterTokenSecret = m_token_secret;
                status.TwitterName = m_display_name;
            }
            status.AccountType = SNSStatus.ConvertProviderToAccountType(m_provider);
            SaveData.SaveSNSData();

            m_phase = ePhase.SUCCESS;
        }

        private void OnCancelLinkOtherAccount(WWWReceivedBaseModel _receive)
        {
            // A cancelled request ends Loop as failed and leaves the saved SNS data unchanged.
            m_phase = ePhase.FAILED;
        }
    }
}
