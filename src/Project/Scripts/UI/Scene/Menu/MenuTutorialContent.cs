/*
 * Shows a paged tutorial built from separately loaded page prefabs. Setup picks the tutorial and
 * starts Update's phase chain: PRE_LOAD requests every page, LOADING waits for all callbacks and
 * sorts the pages by object name, PRE_SHOW reveals page 1 and its buttons, and SHOWING does
 * nothing further. Pages are numbered from 1, and page n lives at m_page_obj_list[n - 1]. Arrows,
 * flicks and drags call TurnPage, which slides the current page out with iTween while the next one
 * appears. m_tweenMoving stays true until OnCompleteTurnPage, and arrows and presses are ignored
 * in the meantime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// メニューチュートリアルコンテンツ
/// </summary>
public class MenuTutorialContent : MenuContentBase
{
	[SerializeField]
	Objects m_TutorialObjects;

	ePhase m_phase;

	/// <summary>
	/// Number of page loads still awaited. OnLoadEnd counts it down, and LOADING ends when it
	/// reaches zero.
	/// </summary>
	int m_loading_num = 0;

	/// <summary>
	/// The page currently shown, counted from 1.
	/// </summary>
	int m_cur_page = 1;

	bool m_is_enable_skip = false;

	int m_id = 0;

	static readonly float PAGE_DISTANCE = UIUtility.NGUI_SCREEN_WIDTH;

	static readonly string ANIMATION_NAME = "Anim";

	List<TutorialPageObject> m_page_obj_list;

	/// <summary>
	/// Counts only the pages that actually loaded, which can be fewer than the tutorial's
	/// configured page count.
	/// </summary>
	int PageNum{
		get{
			return m_page_obj_list.Count;
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	void Awake()
	{
		m_phase = ePhase.NONE;
		m_loading_num = 0;
		m_cur_page = 1;
		m_is_enable_skip = false;
		m_id = 0;
		m_page_obj_list = new List<TutorialPageObject>();
		m_Anim = GetComponent<Animation>();
	}

	public void Setup(int _tutorial_id, bool _is_enable_skip){
		m_id = _tutorial_id;
		m_phase = ePhase.PRE_LOAD;
		m_is_enable_skip = _is_enable_skip;

		// The buttons stay hidden until PRE_SHOW decides which ones apply to the first page.
		SetActiveDecideButton(false);
		SetActiveLeftArrow(false);
		SetActiveRightArrow(false);
	}

	void OnDestroy()
	{
		// Frees every page asset that LoadPage requested under this group.
		GameResourceManager.UnloadGroup(eResGroup.TutorialPage);
	}

	void OnButtonClickLeftAllow(CommonButton.ClickArg _arg)
	{
		if (m_tweenMoving) {
			return;
		}

		TurnPage(false);
	}

	void OnButtonClickRightAllow(CommonButton.ClickArg _arg)
	{
		if (m_tweenMoving) {
			return;
		}

		TurnPage(true);
	}

	void OnButtonClickOK(CommonButton.ClickArg _arg)
	{
		Close();
	}

	void OnButtonFlickPage(CommonButton.FlickArg _arg)
	{
		// A negative horizontal flick goes back one page and anything else goes forward. TurnPage
		// ignores any move past either end.
		if (_arg.FlickVector.x < 0.0f) {
			TurnPage(false);
		} else {
			TurnPage(true);
		}
	}

	void OnButtonPressPage(CommonButton.PressArg _arg)
	{
		if (_arg == null) {
			return;
		}

		if (m_tweenMoving) {
			return;
		}

		if (_arg.IsPress) {
			// Only a fresh press starts tracking. A press that already triggered a turn stays in
			// RELEASE until OnCompleteTurnPage.
			if (m_holdState == eHold.NONE) {
				m_holdState = eHold.LOCK;
				m_touchPrevPos = _arg.ScreenPosition;
                m_totalMove = Vector2.zero;
			}
		} else {
			if (m_holdState == eHold.LOCK) {
				m_holdState = eHold.NONE;
			}
		}
	}

	void OnButtonDragPage(CommonButton.DragArg _arg)
	{
		if (_arg == null) {
			return;
		}

		if (m_holdState == eHold.LOCK) {
			// Horizontal distance since the previous drag event, positive when the finger moves
			// right.
			float moved = -(m_touchPrevPos.x - _arg.ScreenPosition.x);
			m_totalMove.x += moved;
			// The running total is clamped to plus or minus TurnDistanceLimit.
			if (m_totalMove.x < 0.0f) {
				if (m_totalMove.x < -TurnDistanceLimit) {
					m_totalMove.x = -TurnDistanceLimit;
					moved = 0.0f;
				}
			} else {
				if (m_totalMove.x > TurnDistanceLimit) {
					m_totalMove.x = TurnDistanceLimit;
					moved = 0.0f;
				}
			}

			// With the defaults, drags of -40, -40 and -30 give a total of -110, which reaches 100
			// and turns to the next page. RELEASE then makes the rest of this press's drag events
			// do nothing.
			if (Mathf.Abs(m_totalMove.x) >= TurnDistance) {
				m_holdState = eHold.RELEASE;

				bool toNext = false;
				if (m_totalMove.x < 0.0f) {
					toNext = false;
				} else {
					toNext = true;
				}

				// A rightward total turns back a page and a leftward one turns forward. On page 1
				// a rightward total, and on the last page a leftward total, only clears the hold.
				if ((m_cur_page == 1 && toNext) || m_cur_page == PageNum && !toNext) {
					m_holdState = eHold.NONE;
				} else if (toNext) {
					TurnPage(false);
				} else {
					TurnPage(true);
				}
			}
			m_touchPrevPos = _arg.ScreenPosition;
		}
	}

	/// <summary>
	/// フェーズを変更する
	/// </summary>
	void ChangePhase(ePhase _phase)
	{
		m_phase = _phase;
	}

	/// <summary>
	/// ページを事前インスタンス化しておく.
	/// </summary>
	void LoadPage(TutorialConfig.eType _type, int _id, int _page)
	{
		string path = TutorialConfig.CreateTutotialPageName(_type, _id, _page);
		// The list fills in callback order, so UpdateLoading sorts it by object name before any
		// page is shown.
		GameResourceManager.Load(eResType.TutorialPgae, path, eResGroup.TutorialPage, (x)=>{
			OnLoadEnd(_page, x);
		});
	}

	/// <summary>
	/// ページのロードが終わったら呼ばれる.
	/// </summary>
	/// <param name="_page"></param>
	/// <param name="_obj"></param>
	void OnLoadEnd(int _page, UnityEngine.Object _obj)
	{
		// The count goes down before any check, so a load that fails or has no TutorialPageObject
		// still lets LOADING finish; that page is simply left out.
		m_loading_num--;

		if (_obj == null) {
			return;
		}

		GameObject obj = UnityEngine.Object.Instantiate(_obj) as GameObject;
		if (obj == null) {
			return;
		}

		TutorialPageObject page_obj = obj.GetComponent<TutorialPageObject>();
		if (page_obj == null) {
			return;
		}

		// Pages start hidden, and DispPage and SetActivePage activate them one at a time.
		page_obj.gameObject.SetActive(false);
		Transform tra_page_root = page_obj.transform;
		tra_page_root.Reset(m_TutorialObjects.m_TransPageRoot);

		Animation animation = page_obj.gameObject.AddComponent<Animation>();
		if (animation) {
		    // Each page gets a copy of this object's animation clip under ANIMATION_NAME, which
		    // DispPage plays when the page is shown.
		    animation.AddClip(this.m_Anim.clip, ANIMATION_NAME);
		}

		m_page_obj_list.Add(page_obj);
	}

	/// <summary>
	/// ページをめくる.
	/// </summary>
	/// <param name="_is_next">_is_nextページをめくる.</param>
	void TurnPage(bool _is_next)
	{
		int without_page = m_cur_page;
		int next_page = _is_next ? without_page + 1 : without_page - 1;

		// Example: on page 1 of 3, going back gives 0 and does nothing, while going forward gives
		// 2.
		if (next_page <= 0 || next_page > PageNum) {
			return;
		}

		TurnPageDirect(without_page, next_page);
	}

	/// <summary>
	/// ページを直接指定でめくる.
	/// アニメーション付き
	/// </summary>
	/// <param name="now_page"></param>
	/// <param name="next_page"></param>
	void TurnPageDirect(int now_page, int next_page)
	{
		if (now_page <= 0 || now_page > PageNum) {
			return;
		}
		if (next_page <= 0 || next_page > PageNum) {
			return;
		}

        // The outgoing page slides left when moving forward and right when moving back, while the
        // incoming page is activated and plays its clip.
        PlayTurnPageAnim(now_page, now_page < next_page ? true : false);
		DispPage(next_page);

		ControlButtonOK(next_page);
		ControlButtonArrow(next_page);

		m_cur_page = next_page;
	}

	/// <summary>
	/// 指定ページを表示する
	/// </summary>
	/// <param name="_page"></param>
	void DispPage(int _page)
	{
		if (_page <= 0 || _page > PageNum) {
			return;
		}

		SetActivePage(_page, true);

		TutorialPageObject page_object = m_page_obj_list[_page - 1];
		Transform tra_page_root = page_object.transform;
		tra_page_root.Reset(m_TutorialObjects.m_TransPageRoot);

		Animation animation = page_object.GetComponent<Animation>();
		if (animation) {
			animation.Play(ANIMATION_NAME);
		}
	}

	/// <summary>
	/// ページをアクティブにする
	/// </summary>
	/// <param name="_page"></param>
	void SetActivePage(int _page, bool _actv)
	{
		int index = _page - 1;

		if (index < 0 || index >= PageNum) {
			return;
		}

		m_page_obj_list[index].gameObject.SetActive(_actv);
	}

	/// <summary>
	/// 決定ボタンの表示切替
	/// </summary>
	void SetActiveDecideButton(bool _actv)
	{
		m_TutorialObjects.m_ObjButton.gameObject.SetActive(_actv);
	}

	/// <summary>
	/// 左矢印の表示切替
	/// </summary>
	void SetActiveLeftArrow(bool _actv)
	{
		m_TutorialObjects.m_ArrowLeft.SetActive(_actv);
	}

	/// <summary>
	/// 右矢印の表示切替
	/// </summary>
	/// <param name="_actv"></param>
	void SetActiveRightArrow(bool _actv)
	{
		m_TutorialObjects.m_ArrowRight.SetActive(_actv);
	}

	/// <summary>
	/// ページめくりアニメを再生させる.
	/// </summary>
	void PlayTurnPageAnim(int _move_page, bool toLeft)
	{
		// 0オリジン調整.
		int index = _move_page - 1;

		Vector3 move_value = new Vector3( PAGE_DISTANCE, 0, 0 );
		if (toLeft == true) {
			move_value.x *= -1;
		}

		// PAGE_DISTANCE is the NGUI screen width, so the page moves a full screen in local x. The
		// page number comes back to OnCompleteTurnPage as oncompleteparams.
		iTween.MoveTo(m_page_obj_list[index].gameObject,
			iTween.Hash(
				"islocal", true,
				"position", move_value,
				"time", UIUtility.ANM_TIME_SLOW,
				"oncompletetarget", this.gameObject,
				"oncomplete", "OnCompleteTurnPage",
				"oncompleteparams", _move_page
			));
        m_tweenMoving = true;
	}

	/// <summary>
	/// ページめくり終了時に呼ばれる.
	/// </summary>
	/// <param name="_now_page"></param>
	void OnCompleteTurnPage(object _now_page)
	{
		int page = Convert.ToInt32(_now_page);

		// Hides the page that just slid out and unlocks input for the next turn.
		SetActivePage(page, false);
		m_holdState = eHold.NONE;
		m_tweenMoving = false;
	}

	/// <summary>
	///enum
	/// </summary>
	enum ePhase{
		NONE,
		PRE_LOAD,
		LOADING,
		PRE_SHOW,
		SHOWING,
	}

	/// <summary>
	/// 操作タイプ
	/// </summary>
	enum eHold
	{
		/// <summary>
		/// No press is being tracked.
		/// </summary>
		NONE,
		/// <summary>
		/// Pressed and accumulating drag distance.
		/// </summary>
		LOCK,
		/// <summary>
		/// A turn was already triggered during this press.
		/// </summary>
		RELEASE,
	}

	/// <summary>
	/// 各種有効.
	/// </summary>
	[System.Serializable]
	class Objects{
        public Transform m_TransPageRoot;

        public UISprite m_SpritePagePoint;

        public GameObject m_ObjButton;

        public GameObject m_ArrowLeft;

        public GameObject m_ArrowRight;
    }

    /// <summary>
    /// The total horizontal drag, in screen units, that triggers a page turn. TurnDistanceLimit
    /// caps how far the running total can grow in either direction.
    /// </summary>
    public float    TurnDistance = 100.0f;
    public float    TurnDistanceLimit  = 150.0f;
    private eHold     m_holdState;
    private Vector2 m_touchPrevPos;
    private Vector2 m_totalMove;

    private bool    m_tweenMoving;
    private Animation m_Anim;

	void Update()
	{
		switch (m_phase) {
		case ePhase.PRE_LOAD:
			UpdatePreLoad();
			break;
		case ePhase.LOADING:
			UpdateLoading();
			break;
		case ePhase.PRE_SHOW:
			UpdatePreShow();
			break;
		default:
			break;
		}
	}

	void UpdatePreLoad()
	{
		TutorialConfig.TutorialData data = GameDataManager.TutorialConfig.SearchTutorialData(m_id);
		// Without tutorial data the phase stays PRE_LOAD, and the lookup repeats on the next
		// frame.
		if (data == null) {
			return;
		}

		int pageNum = data.PageNum;
		m_loading_num = pageNum;
		m_page_obj_list.Clear();

		// ページのロードを開始.
		for (int i = 0; i < pageNum; i++) {
			LoadPage(data.Type, m_id, i + 1);
		}

		ChangePhase(ePhase.LOADING);
	}

	void UpdateLoading()
	{
		if (m_loading_num > 0) {
			return;
		}

		// ソートしておく.
		m_page_obj_list.Sort(
			(TutorialPageObject x, TutorialPageObject y)=>
			{
				// Pages are ordered by GameObject name, so page prefab names must sort in page
				// order.
				return x.name.CompareTo(y.name);
			}
		);

		ChangePhase(ePhase.PRE_SHOW);
	}

	void UpdatePreShow()
	{
		SetActivePage(1, true);
		// 再生終了で表示すると最初が見きれてきてしまうので.
		Animation animation = m_page_obj_list[0].gameObject.GetComponent<Animation>();
		if (animation) {
			animation.Stop();
		}

		ControlButtonOK(m_cur_page);

		ControlButtonArrow(m_cur_page);

		ChangePhase(ePhase.SHOWING);
	}

	/// <summary>
	/// 決定ボタンの有効状態を操作する
	/// </summary>
	void ControlButtonOK(int _now_page)
	{
		// Example with 3 pages and no skip: pages 1 and 2 hide the button and page 3 shows it.
		// With skip allowed, the button shows on every page.
		if (m_is_enable_skip || _now_page >= PageNum) {
			SetActiveDecideButton(true);
		} else {
			SetActiveDecideButton(false);
		}
	}

	/// <summary>
	/// 矢印ボタンの有効状態を操作する
	/// </summary>
	void ControlButtonArrow(int _now_page)
	{
		bool is_active_left_arrow = false;
		bool is_active_right_arrow = false;

		// With a single page, both arrows stay hidden.
		if (_now_page > 1) {
			is_active_left_arrow = true;
		}

		if (_now_page < PageNum) {
			is_active_right_arrow = true;
		}

		SetActiveLeftArrow(is_active_left_arrow);

		SetActiveRightArrow(is_active_right_arrow);
	}
}
