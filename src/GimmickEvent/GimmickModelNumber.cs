/*
 * Displays a numbered gimmick and reacts when a number is taken. Every live instance adds its
 * handler to one static list in Awake and removes it in OnDestroy, so calling
 * ExecuteGetNumberEvent on any instance notifies all of them. Each instance compares the passed
 * number with the one set by SetNumber. The matching one grows with a bounce, then pulses, and
 * turns its barrier animation off; every other one shrinks at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GimmickEvent {
    public class GimmickModelNumber : GimmickModelBase
    {
        [SerializeField]
        private GameObject m_SprNumber = null;
        [SerializeField]
        private Animator m_Animator = null;

        private static readonly int ANM_KEY_BARRIER = Animator.StringToHash("Barrier");
        /// <summary>
        /// Shared by all instances; each entry lives from Awake to OnDestroy.
        /// </summary>
        private static List<System.Action<int>> sm_event_list = new List<System.Action<int>>();

        private int m_number;
        private readonly float EXPAND_SCALE = 1.3f;
        private readonly float CONTRACT_SCALE = 0.8f;

        private ImageEx ImageNumber { get; set; }


        // =======================================
        // system function

        private void Awake()
        {
            ImageNumber = m_SprNumber.GetComponent<ImageEx>();
            sm_event_list.Add(OnGetNumber);
        }

        private void OnDestroy()
        {
            sm_event_list.Remove(OnGetNumber);
        }


        // =======================================
        // public function

        public void ExecuteGetNumberEvent(int _cur_num)
        {
            // The count is read once before the loop, so handlers added during the broadcast are
            // not called.
            for (int ii = 0, max = sm_event_list.Count; ii < max; ++ii)
            {
                sm_event_list[ii](_cur_num);
            }
        }

        // 取得イベント
        private void OnGetNumber(int _cur_num)
        {
            if (m_number == _cur_num)
            {
                AnimExpand();
                m_Animator.SetBool(ANM_KEY_BARRIER, false);
            }
            else
            {
                AnimContract();
            }
        }

        public void SetNumber(int _num)
        {
            // The sprite name ends in a two-digit suffix, so 5 gives the base name plus _05. The
            // number is kept as the match key for OnGetNumber.
            ImageNumber.SpriteName = PuzzleConfig.CreateSpriteName(1040) + "_" + _num.ToString("D2");
            ImageNumber.Image.SetNativeSize();

            m_number = _num;
        }

        // サイズを拡大するアニメーション
        private void AnimExpand()
        {
            TweenScale ts = TweenScale.Begin(m_SprNumber.gameObject, UIUtility.ANM_TIME_SLOW, EXPAND_SCALE * Vector3.one);
            ts.method = UITweener.Method.BounceIn;
            ts.style = UITweener.Style.Once;
            // When the bounce to 1.3x ends, OnEndAnimExpand starts the ping-pong pulse toward
            // normal size.
            ts.AddOnFinished(OnEndAnimExpand);
            ts.PlayForward();
        }

        private void OnEndAnimExpand()
        {
            TweenScale ts = TweenScale.Begin(m_SprNumber.gameObject, UIUtility.ANM_TIME_VERY_SLOW, Vector3.one);
            ts.method = UITweener.Method.EaseInOut;
            ts.style = UITweener.Style.PingPong;
            // Clears the finished callback so this handler is not run again by the same tweener.
            ts.onFinished.Clear();
            ts.PlayForward();
        }

        // サイズを縮小するアニメーション
        private void AnimContract()
        {
            // A zero duration makes the shrink to 0.8x immediate.
            TweenScale ts = TweenScale.Begin(m_SprNumber.gameObject, 0f, CONTRACT_SCALE * Vector3.one);
            ts.method = UITweener.Method.Linear;
            ts.style = UITweener.Style.Once;
            ts.PlayForward();
        }
    }
}
