/*
 * Creates a new user on the server from a name and an avatar number. Begin sends a CreateUserPost
 * with those values plus the SNS account type and provider ID. The success callback stores the
 * name, user ID and auth key in PlayData, and the cancel callback marks failure. Loop waits until
 * the phase leaves REQUESTING. End then saves and queues LOGIN on success, or queues NAME_INPUT on
 * failure so the name step runs again.
 */
using UnityEngine;

namespace TitleTask
{
    /// <summary>
    /// 新規登録
    /// </summary>
    public class TitleTask_Register : TaskBase
    {
        private enum ePhase
        {
            PRE_REQUEST,
            REQUESTING,
            SUCCESS,// 成功
            FAILED,// 失敗
        }

        string m_name;
        int m_avatar_no = 0;
        ePhase m_phase;

        public TitleTask_Register(string _name , int _avatar_no)
        {
            m_name = _name;
            m_phase = ePhase.PRE_REQUEST;
            m_avatar_no = _avatar_no;
        }

        /// <summary>
        /// 開始
        /// </summary>
        public override bool Begin()
        {
            // Set before sending, so Loop keeps the task open until a callback replaces it.
            m_phase = ePhase.REQUESTING;

            // 受信（リクエスト）送信処理
            ConnectionClient client = new ConnectionClient();
            CreateUserPost post = new CreateUserPost();
            post.SetUserName(m_name);
            post.SetAvatarNo(m_avatar_no);//暫定アバターセット
            post.AddAccountType(PlayData.SNSStatus.AccountType);
            post.AddAccountID(PlayData.SNSStatus.CurrentProviderID);
            post.OnReceivedResponseEvent = client.OnReceivedPostResult;

            // 通信関数のイベントにセット
            client.OnSuccessEvent = this.OnSuccessCreateUser;
            // Any cancel, whatever its response code, becomes FAILED.
            client.OnCancelEvent = delegate(WWWReceivedBaseModel x)
            {
                m_phase = ePhase.FAILED;
            };

            client.WWWPost(post, post, enableProgress: true);
            return true;
        }

        /// <summary>
        /// ループ
        /// </summary>
        public override bool Loop()
        {
            return (m_phase != ePhase.REQUESTING);
        }

        /// <summary>
        /// 終了
        /// </summary>
        public override bool End()
        {
            TitleManager.eEvent out_put_event = TitleManager.eEvent.NONE;
            if (m_phase == ePhase.SUCCESS)
            {
                // Persists the user ID and auth key set by OnSuccessCreateUser before LOGIN is
                // queued; the login task reads them from PlayData.NetworkStatus.
                SaveData.SaveNetworkData();
                SaveData.Save(true);
                out_put_event = TitleManager.eEvent.LOGIN;
            }
            else if (m_phase == ePhase.FAILED)
            {
                out_put_event = TitleManager.eEvent.NAME_INPUT;
            }
            TitleManager.GetInstance().AddEvent(out_put_event);
            return true;
        }

        /// <summary>
        /// ユーザー作成成功時処理
        /// </summary>
        /// <param name="_receive"></param>
        private void OnSuccessCreateUser(WWWReceivedBaseModel _receive)
        {
            CreateUserReceived receive = _receive as CreateUserReceived;
            if (receive == null)
            {
                return;
            }

            // プレイデータセット
            PlayData.PlayerData.Name = m_name;
            // These become the credentials the login task passes to WWWPostBaseModel.Initialize.
            PlayData.NetworkStatus.UserID = receive.UserMasterID;
            PlayData.NetworkStatus.AuthKey = receive.AuthKey;
            m_phase = ePhase.SUCCESS;
        }

        /// <summary>
        /// オフライン時
        /// </summary>
        private void OnOffline()
        {
            // プレイデータセット
            PlayData.PlayerData.Name = m_name;
            PlayData.NetworkStatus.UserID = 0;
            PlayData.NetworkStatus.AuthKey = "dummy";
            m_phase = ePhase.SUCCESS;
        }

    }
}
