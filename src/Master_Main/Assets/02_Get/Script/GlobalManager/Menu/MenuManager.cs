/*
 * Queues, loads, stacks and closes UI menus, and tracks which input layer is active. Public create
 * calls only add a request to a reserve list; Update drains that list each frame into CreateMenu,
 * which either loads an IMMEDIATE request at once or files it in a wait list, and CheckRemainMenu
 * starts the next one only when no menu is current or loading. Each created menu gets a layer on a
 * stack, and its CommonButtons are stamped with that layer's id so IsEnableLayer can decide
 * whether they take input. Opening a menu over another hides the old one onto a pause stack, and
 * CloseMenu closes menus, pops their layers, then revives or creates the next one by priority. A
 * dimming overlay fades in on creation and otherwise follows whether anything is reserved, waiting
 * or paused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

//=========================================================================================
//  ÉÅÉjÉÖÅ[ÇÃä«óùÉNÉâÉXÅB
//=========================================================================================
public class MenuManager : AbstractManager<MenuManager>
{
	//=========================================================================================
	public enum eMenuState
	{
		/// <summary>
		/// A request that has been queued but not loaded yet; PopMenu removes a menu from the wait
		/// list only while it is in this state, and OpenMenu creates it.
		/// </summary>
		RESERVED,   //  ê∂ê¨ó\íË
		/// <summary>
		/// Set by CreateMenu just before the asynchronous asset load starts.
		/// </summary>
		LOADING,    //  ê∂ê¨íÜ
		/// <summary>
		/// Set after instantiation and again when a paused menu is revived, until the open or
		/// revive callback reports completion.
		/// </summary>
		PRE_SHOW,   //  ï\é¶èÄîı
		/// <summary>
		/// Set by the Open and Revive callbacks; IsCreatable treats this and PRE_SHOW as states
		/// that allow a new IMMEDIATE menu on top.
		/// </summary>
		SHOWING,    //  Ç»Çøçœ
		/// <summary>
		/// Set when the menu is paused and its Hide has started; OpenMenu revives menus in this
		/// state as well as HIDING.
		/// </summary>
		PRE_HIDE,   //  îÒï\é¶èÄîı
		/// <summary>
		/// Set when the Hide callback fires; a paused current menu in this state makes
		/// IsTouchableCurrentMenu return false.
		/// </summary>
		HIDING,     //  ï\é¶Ç±Ç§ÇøÇÂÇ§
		/// <summary>
		/// Once set, SetMenuState ignores later callbacks for the menu and PopLayer no longer calls
		/// Close on it, so it is not closed twice.
		/// </summary>
		CLOSING,    //  Ç´Ç∂0[è¡ñ≈íÜ
	};
    //-------------------------------------------------------------------------------------
    public enum eMenuType
    {
        /// <summary>
        /// Has no case in the CreateMenu switch, so nothing is loaded for it.
        /// </summary>
        NONE,
        /// <summary>
        /// Loads the fixed text window prefab with no separate content.
        /// </summary>
        COMMON_TEXT,
        /// <summary>
        /// Loads the content prefab named by id first, then places it inside the content window
        /// prefab.
        /// </summary>
        COMMON_CONTENT,
        /// <summary>
        /// Loads the prefab named by id and uses its own MenuBase directly.
        /// </summary>
        ORIGINAL,
    };
    //-------------------------------------------------------------------------------------
    public enum ePriority
    {
        /// <summary>
        /// Created at once when IsCreatable allows, otherwise put at the front of the wait list;
        /// PopMenu serves these first.
        /// </summary>
        IMMEDIATE,
        /// <summary>
        /// Served after IMMEDIATE requests but before any paused menu is revived.
        /// </summary>
        NEXT,
        /// <summary>
        /// Served only when no IMMEDIATE or NEXT request is waiting and the pause stack is empty.
        /// </summary>
        LAST,
    };
    //-------------------------------------------------------------------------------------
    public class MenuInfo
    {
        /// <summary>
        /// Selects which loader CreateMenu uses.
        /// </summary>
        public eMenuType type = eMenuType.NONE;
        /// <summary>
        /// Advanced by the manager and the menu callbacks; see eMenuState.
        /// </summary>
        public eMenuState state = eMenuState.RESERVED;
        /// <summary>
        /// Resource name passed to GameResourceManager.Load for COMMON_CONTENT and ORIGINAL menus.
        /// </summary>
        public string id = string.Empty;
        /// <summary>
        /// Null until PostCreateSequence assigns the instantiated component.
        /// </summary>
        public MenuBase menu = null;
        /// <summary>
        /// The instantiated content object placed in a common window, or null.
        /// </summary>
        public GameObject window_content = null;
        public ePriority priority = ePriority.LAST;
        /// <summary>
        /// Invoked once from PostCreateSequence after the menu is stored, before it is opened, so
        /// callers can fill in the menu.
        /// </summary>
        public Action<MenuInfo> on_create = null;
        /// <summary>
        /// Passed to the window's SetSortOrder; not used for ORIGINAL menus.
        /// </summary>
        public int sort_order = 0;
        /// <summary>
        /// Passed to the window's SetTouchInFading; not used for ORIGINAL menus.
        /// </summary>
        public bool enable_touch_in_fade = false;
    };
    //-------------------------------------------------------------------------------------
    private class LayerInfo
    {
        /// <summary>
        /// When true, buttons stamped with layer id 0 stay enabled while this layer is on top;
        /// layers pushed by CreateMenu use false.
        /// </summary>
        public bool is_enable_indie;
        /// <summary>
        /// The menu owned by this layer; PopLayer closes it unless it is already CLOSING.
        /// </summary>
        public MenuInfo info;
        //---------------------------------------------------------------------------------
        public LayerInfo( bool _is_enable_indie )
        {
            is_enable_indie = _is_enable_indie;
        }
    };
    //-------------------------------------------------------------------------------------
    [Serializable]
    public class Resources
    {
        /// <summary>
        /// Atlas that SetRewardSprite assigns to every reward sprite.
        /// </summary>
        public UIAtlas AtlasReward;
        public Texture LoadingTexture;
    };
    //=========================================================================================
    [SerializeField]    private Transform m_TransMenuRoot = null;
    /// <summary>
    /// Exposed through TransGrobalUIBottomLeft for callers that parent UI under it.
    /// </summary>
    [SerializeField]    private UIPanel m_PanelGrobalBottomLeft = null;
    [SerializeField]    private UIPanel m_PanelGrobalTop = null;
    [SerializeField]    private UIPanel m_PanelGrobalCenter = null;
    /// <summary>
    /// Full-screen dimming overlay behind menus; its alpha is driven by the TweenAlpha cached in
    /// Awake.
    /// </summary>
    [SerializeField]    private UITexture m_SpriteHalfBlack = null;
    /// <summary>
    /// Serialized holder for the reward atlas and loading texture exposed by properties below.
    /// </summary>
    [SerializeField]    private Resources m_Resources = null;
    //-------------------------------------------------------------------------------------
    [SerializeField]    private int m_HalfBlackDepth = -1;
    //-------------------------------------------------------------------------------------
    private int m_layer_id = 0;
    /// <summary>
    /// Depth of the layer stack, mirrored by m_layer_id; starts as an indie-enabled base layer and
    /// is rebuilt as one whenever the stack empties.
    /// </summary>
    private LayerInfo m_cur_layer = new LayerInfo(true);
    /// <summary>
    /// One entry per menu created by CreateMenu plus any pushed directly through PushLayer.
    /// </summary>
    private Stack<LayerInfo> m_layer_stack = new Stack<LayerInfo>();
    //-------------------------------------------------------------------------------------
    private MenuInfo m_cur_menu = null;
    /// <summary>
    /// Non-null while an asset load is in flight; it blocks IsCreatable and CheckRemainMenu so only
    /// one menu loads at a time.
    /// </summary>
    private MenuInfo m_next_create_menu = null;
    /// <summary>
    /// Filled by the public create calls and drained on the next Update.
    /// </summary>
    private List<MenuInfo> m_rsv_menu_list = new List<MenuInfo>();
    /// <summary>
    /// Requests that could not be created yet; PopMenu picks from it by priority rather than by
    /// position.
    /// </summary>
    private List<MenuInfo> m_wait_menu_list = new List<MenuInfo>();
    /// <summary>
    /// Menus hidden because another opened over them; the last one paused is revived first.
    /// </summary>
    private Stack<MenuInfo> m_pause_menu_stack = new Stack<MenuInfo>();
    //-------------------------------------------------------------------------------------
    private TweenAlpha m_twn_alp_falf_black = null;
    //=========================================================================================
    //  ÉRÅ[ÉãÉoÉbÉNÅ[èàóùÂj
    //=========================================================================================
    //-----------------------------------------------------------------------------------------
    protected override void Awake()
    {
		// The overlay uses the plain white texture; its visibility comes from the tween.
		base.Awake();
		m_SpriteHalfBlack.mainTexture = Texture2D.whiteTexture;
		m_twn_alp_falf_black = m_SpriteHalfBlack.GetComponent<TweenAlpha>();
	}
	//-----------------------------------------------------------------------------------------
	private void Start() {
        // Runs in Start, after every object's Awake, to apply the serialized depth to the
        // overlay's panel.
        m_SpriteHalfBlack.panel.depth = m_HalfBlackDepth;
    }
    //=========================================================================================
    //  ÉvÉçÉpÉeÉBÅ[èàóù(get, set)
    //=========================================================================================
    //-----------------------------------------------------------------------------------------
    public Transform TransGrobalUIBottomLeft
    {
        // Panel transforms for UI that lives outside the menu layer system.
        get { return m_PanelGrobalBottomLeft.transform; }
    }
    //-----------------------------------------------------------------------------------------
    public Transform TransGrobalUITop
    {
        get { return m_PanelGrobalTop.transform; }
    }
    //-----------------------------------------------------------------------------------------
    public Transform TransGrobalUICenter
    {
        get { return m_PanelGrobalCenter.transform; }
    }
    //-----------------------------------------------------------------------------------------
    private MenuInfo SearchInfo( MenuBase _menu )
    {
        // Scans the layer stack from the top down and returns the first layer whose menu matches,
        // or null when the menu has no layer.
        MenuInfo res = null;
        foreach( var pair in m_layer_stack )
        {
            if( pair == null || pair.info == null || pair.info.menu != _menu ) { continue; }
            res = pair.info;
            break;
        }
        return res;
    }
    //-----------------------------------------------------------------------------------------
    public int HalfBlackDepth
    {
        // Serialized panel depth of the overlay; defaults to -1.
        get{ return m_HalfBlackDepth; }
    }
    //-----------------------------------------------------------------------------------------
    public UIAtlas RewardAtlas
    {
        // Shortcuts to the serialized resources; they throw if m_Resources is unset.
        get{ return m_Resources.AtlasReward; }
    }
    //-----------------------------------------------------------------------------------------
    public Texture LoadingTexture
    {
        get{ return m_Resources.LoadingTexture; }
    }
    //=========================================================================================
    //  ÉpÉuÉäÉbÉNä÷êî
    //=========================================================================================
    //-----------------------------------------------------------------------
    //! <summary>
    //! ëSÉåÉCÉÑÅ[è¡ãé
    //! </summary>
    //-----------------------------------------------------------------------
    public void ClearLayer()
    {
        // Count is taken first because each PopLayer shrinks the stack; every popped layer's menu
        // that is not already CLOSING is closed.
        int iMax = m_layer_stack.Count;
        for( int i=0; i<iMax; i++)
        {
            PopLayer();
        }
        // Paused menus are dropped without any Close here; those still on a layer were closed by
        // the PopLayer loop above.
        iMax = m_pause_menu_stack.Count;
        for( int i=0; i<iMax; i++)
        {
            m_pause_menu_stack.Pop();
        }
        // Queued and waiting requests are discarded without being created.
        m_rsv_menu_list.RemoveAll(x => true);
        m_wait_menu_list.RemoveAll(x => true);
        m_cur_menu = null;
        // With every list and stack empty, this fades the overlay out.
        UpdateHalfBlack();
    }
    //-----------------------------------------------------------------------
    //! <summary>
    //! ÉåÉCÉÑÅ[í«â¡
    //! </summary>
    //-----------------------------------------------------------------------
    public void PushLayer( bool _is_enable_indie )
    {
        // The new layer becomes current, and IsEnableLayer compares against the incremented id.
        m_cur_layer = new LayerInfo(_is_enable_indie);
        m_layer_stack.Push(m_cur_layer);
        // Layer ids run from 1 for the first pushed layer upward; 0 means the base layer.
        m_layer_id++;
    }
    //-----------------------------------------------------------------------
    //! <summary>
    //! ÉåÉCÉÑÅ[çÌèú
    //! </summary>
    //-----------------------------------------------------------------------
    public void PopLayer()
    {
        // Popping an empty stack does nothing, so m_layer_id never goes below 0.
        if(m_layer_stack.Count <= 0){ return; }
        m_layer_id--;
        LayerInfo info = m_layer_stack.Pop();
        // When the last layer is removed, a fresh base layer with is_enable_indie true is used, so
        // id 0 buttons work again.
        m_cur_layer = m_layer_stack.Count > 0 ? m_layer_stack.Peek() : new LayerInfo(true);
        if( info != null && info.info != null ) {
            MenuInfo menuinfo = info.info;
            // CloseMenu marks menus CLOSING before popping their layers, so only menus being torn
            // down some other way are closed here.
            if( menuinfo.state != eMenuState.CLOSING && info.info.menu != null )
            {
                MenuBase menu = info.info.menu;
                // Set before Close so the menu is flagged for automatic deletion on this path.
                menu.IsAutoDelete = true;
                menu.Close(null, true);
            }
        }
        // The overlay follows the queues, not the current menu, so popping the last layer with
        // nothing queued fades it out.
        UpdateHalfBlack();
    }
    //-----------------------------------------------------------------------
    //! <summary>
    //! ÇªÇÃÉåÉCÉÑÅ[ÇÃìÆì‰ê›íË
    //! </summary>
    //-----------------------------------------------------------------------
    private void SetLayerMenu( MenuInfo _menu_info )
    {
        // A menu that failed to instantiate is neither stamped nor recorded on the layer.
        if( _menu_info == null || _menu_info.menu == null ) { return; }
        SetLayerMenu(_menu_info.menu.gameObject);
        // Recording the info lets SearchInfo map later callbacks back to this menu.
        m_cur_layer.info = _menu_info;
    }
    //-----------------------------------------------------------------------
    //! <summary>
    //! ÇªÇÃÉåÉCÉÑÅ[ÇÃìÆì‰ê›íË
    //! </summary>
    //-----------------------------------------------------------------------
    public void SetLayerMenu( GameObject _menu_obj )
    {
        // Also callable from outside to put extra objects on the current layer.
        if( _menu_obj == null ) { return; }

        // The true argument includes inactive children, so buttons shown later are stamped too.
        var com_btn_list = _menu_obj.GetComponentsInChildren<CommonButton>(true);
        if( com_btn_list != null ) {
            foreach( CommonButton com_btn in com_btn_list )
            {
                if( com_btn == null ) { continue; }
                // Each button gets the current depth; for a first menu over the base this is 1.
                com_btn.MenuLayerID = m_layer_id;
            }
        }
    }
    //-----------------------------------------------------------------------
    //! <summary>
    //! ÉåÉCÉÑÅ[IDÇ©ÇÁÉÅÉjÉÖÅ[ÇÃì‡óeÇ™óLå¯ÇÃÇ©Ç«Ç§Ç©
    //! </summary>
    //-----------------------------------------------------------------------
    public bool IsEnableLayer( int _layer_id )
    {
        // Example with two menus open (m_layer_id 2): a button stamped 2 is enabled, one stamped 1
        // is not, and one stamped 0 is enabled only if the top layer was pushed with
        // is_enable_indie true.
        return _layer_id >= m_layer_id || ( m_cur_layer.is_enable_indie && _layer_id == 0 );
    }
    //-----------------------------------------------------------------------
    //! <summary>
    //! É~ÉMÉïÉhï‚èïÉEÉBÉìÉhÉEï\é¶
    //! </summary>
    //-----------------------------------------------------------------------
    public void CreateMenuOnWindow( Action<MenuInfo> _on_create, ePriority _priority, int _sort_order = 0, bool _enable_touch_in_fade = false )
    {
        // Text-only common window; it shows nothing until the next Update processes the
        // reservation.
        MenuInfo info = new MenuInfo();
        info.type = eMenuType.COMMON_TEXT;
        info.on_create = _on_create;
        info.sort_order = _sort_order;
        info.enable_touch_in_fade = _enable_touch_in_fade;

        ReserveMenu(info, _priority);
    }
    //-----------------------------------------------------------------------
    //! <summary>
    //! ÉRÉÇÉìÉEÉBÉìÉhÉEï\é¶
    //! </summary>
    //-----------------------------------------------------------------------
    public void CreateMenuOnWindow( string _cont_id, Action<MenuInfo> _on_create, ePriority _priority, int _sort_order = 0, bool _enable_touch_in_fade = false )
    {
        // Common window whose inner content is loaded from _cont_id.
        MenuInfo info = new MenuInfo();
        info.type = eMenuType.COMMON_CONTENT;
        info.id = _cont_id;
        info.on_create = _on_create;
        info.sort_order = _sort_order;
        info.enable_touch_in_fade = _enable_touch_in_fade;

        ReserveMenu(info, _priority);
    }

	//-----------------------------------------------------------------------
	//! <summary>
	//! É^ÉCÉgÉãâÊñ ï\é¶
	//! </summary>
	//-----------------------------------------------------------------------
	public void CreateOriginalMenu( string _menu_id, Action<MenuInfo> _on_create, ePriority _priority )
    {
        // Menu loaded from its own prefab, using the default sort order and touch setting.
        MenuInfo info = new MenuInfo();
        info.type = eMenuType.ORIGINAL;
        info.id = _menu_id;
        info.on_create = _on_create;

        ReserveMenu(info, _priority);
    }
    //-----------------------------------------------------------------------
    private void ReserveMenu(MenuInfo _info, ePriority _priority)
    {
        // The priority is kept on the info so PopMenu and NEXT insertion can read it later.
        _info.priority = _priority;
        m_rsv_menu_list.Add(_info);
    }
    //-----------------------------------------------------------------------
    private void CreateMenu(MenuInfo _info, ePriority _priority)
    {
        // An IMMEDIATE request may stack over a showing menu, which OpenNewMenu then pauses.
        if( _priority == ePriority.IMMEDIATE )
        {
            if( IsCreatable() )
            {
                CreateMenu(_info);
            }
            else
            {
                // Goes to the front, so PopMenu's search for IMMEDIATE requests finds it first.
                m_wait_menu_list.Insert(0, _info);
            }
        }
        else
        {
            if( _priority == ePriority.NEXT )
            {
                // FindIndex gives -1 when no waiting entry has another priority, and Max turns
                // that into the front.
                int index = m_wait_menu_list.FindIndex(x => x.priority != ePriority.IMMEDIATE);
                index = Math.Max(index, 0);
                m_wait_menu_list.Insert(index, _info);
            }
            else { m_wait_menu_list.Add(_info); }
            // NEXT and LAST requests start only if nothing is current or loading; otherwise they
            // wait for CloseMenu or a failed load.
            CheckRemainMenu();
        }
    }
    //-----------------------------------------------------------------------
    private bool CreateMenu(MenuInfo _info)
    {
        // The layer is pushed before loading so the new menu's buttons get the new, higher id when
        // stamped.
        if( _info == null ) { return false; }

        //  åªç›ÇÃÉåÉCÉÑÅ[ÇåªÇÃç≈Ç‡è„ÇÃÉåÉCÉÑÅ[Ç…
        PushLayer(false);

        _info.state = eMenuState.LOADING;
        switch( _info.type )
        {
            case eMenuType.COMMON_TEXT:     { CreateCommonWindow(_info, null, "cmn_tex_win");         break; }
            case eMenuType.COMMON_CONTENT:  { CreateContentOnCommonWindow(_info);  break; }
            case eMenuType.ORIGINAL:        { CreateOriginalMenu(_info);           break; }
        }

        // Fades the overlay in for every created menu, whatever the queues hold.
        ShowHalfBlack(true);

        return true;
    }
    //-----------------------------------------------------------------------
    private void CreateCommonWindow(MenuInfo _info, GameObject _res_menu_cont, string _menu_name)
    {
        // Marked as loading so no other menu starts until this one opens or fails.
        m_next_create_menu = _info;
        int hdl = 0;
        // hdl is captured by the callback and assigned when Load returns, so the callback can
        // release the handle it belongs to.
        hdl = GameResourceManager.Load(eResType.Menu, _menu_name, eResGroup.None, (_menu_res) =>
        {
            GameObject menu_obj = UnityEngine.Object.Instantiate(_menu_res) as GameObject;
            CommonWindow menu = menu_obj.GetComponent<CommonWindow>();
            if( menu != null )
            {
                // Reparents the window under the menu root before configuring it.
                menu.transform.Reset(m_TransMenuRoot);
                menu.SetSortOrder(_info.sort_order);
                menu.SetTouchInFading(_info.enable_touch_in_fade);

                GameObject content = null;
                // For COMMON_CONTENT the loaded prefab is cloned into the window; a null content
                // prefab just leaves the window empty.
                if( _res_menu_cont != null )
                {
                    content = GameObject.Instantiate(_res_menu_cont) as GameObject;
                    menu.SetContent(content);
                }

                // The window is set up and registered before it opens, so on_create sees a ready
                // menu.
                PostCreateSequence(_info, menu, content);
                OpenNewMenu(_info);
            }
            else
            {
                // A prefab without CommonWindow is treated like a failed load.
                OnLoadFailed();
            }

            // The resource is released after instantiation; the instances stay.
            GameResourceManager.Unload(hdl);
        });
    }
    //-----------------------------------------------------------------------
    private void CreateContentOnCommonWindow(MenuInfo _info)
    {
        // Set here as well so the loading state covers the first of the two loads.
        m_next_create_menu = _info;
        int hdl = 0;
        hdl = GameResourceManager.Load(eResType.Menu, _info.id, eResGroup.None, (_cont) =>
        {
            //  èàóùÇè„ê‹ÇÍÇÈÇ◊Ç´ÇÔÇ¡Ç©Ç¢Ç¡Ç†Ç§Ç™Ç»
            CreateCommonWindow(_info, _cont as GameObject, "cmn_cnt_win");

            // Released after CreateCommonWindow has started its own load of the window prefab.
            GameResourceManager.Unload(hdl);
        });
    }
    //-----------------------------------------------------------------------
    private void CreateOriginalMenu(MenuInfo _info)
    {
        // The same loading guard as the common window path.
        m_next_create_menu = _info;
        int hdl = 0;
        hdl = GameResourceManager.Load(eResType.Menu, _info.id, eResGroup.None, (_menu_res) =>
        {
            // A null result undoes the layer that CreateMenu pushed.
            if(_menu_res != null)
            {
                GameObject menu_obj = UnityEngine.Object.Instantiate(_menu_res) as GameObject;
                menu_obj.transform.Reset(m_TransMenuRoot);
                MenuBase menu = menu_obj.GetComponent<MenuBase>();

                PostCreateSequence(_info, menu, null);
                OpenNewMenu(_info);
            }
            else
            {
                OnLoadFailed();
            }
            GameResourceManager.Unload(hdl);
        });
    }
    //-----------------------------------------------------------------------
    private void PostCreateSequence(MenuInfo _info, MenuBase _menu, GameObject _content)
    {
        // Gives the menu a reference back to this manager.
        _menu.Manager = this;
         
        _info.state = eMenuState.PRE_SHOW;
        _info.menu = _menu;
        _info.window_content = _content;

        // Stamps the menu's buttons and records it on the current layer.
        SetLayerMenu(_info);

        if(_info.on_create != null) { _info.on_create(_info); }
    }
    //-----------------------------------------------------------------------
    private void OnLoadFailed()
    {
        // Removes the layer that CreateMenu pushed for the failed menu.
        PopLayer();
        m_next_create_menu = null;
        
        // Without this the queue would stall, because nothing else would start the next request.
        CheckRemainMenu();
    }
    //-----------------------------------------------------------------------
    private void OpenNewMenu(MenuInfo _info)
    {
        if( _info == null || _info.menu == null ) { return; }

        MenuBase menu = _info.menu;

        // The previous menu is paused onto the pause stack; the check avoids pausing a menu over
        // itself.
        if(m_cur_menu != _info)
        {
            PauseMenu(m_cur_menu, true);
        }
        // Clearing the loading marker here lets IsCreatable and CheckRemainMenu accept new
        // requests.
        m_next_create_menu = null;
        m_cur_menu = _info;
        // OnPostOpened moves the state to SHOWING when the open finishes.
        menu.Open(OnPostOpened);
    }
    //-----------------------------------------------------------------------
    private void OpenMenu(MenuInfo _info)
    {
        if( _info == null ) { return; }

        // Paused menus are revived; reserved requests are created with IMMEDIATE, which succeeds
        // once nothing is current or loading. Other states are ignored.
        if( _info.state == eMenuState.HIDING || _info.state == eMenuState.PRE_HIDE ) { PauseMenu(_info, false); }
        else if( _info.state == eMenuState.RESERVED ) { CreateMenu(_info, ePriority.IMMEDIATE); }
    }
    //-----------------------------------------------------------------------
    private void OnPostOpened(MenuBase _menu)
    {
        // Open callback; SetMenuState ignores menus without a layer and menus already CLOSING.
        SetMenuState(eMenuState.SHOWING, _menu);
    }
    //-----------------------------------------------------------------------
    private bool PauseMenu( MenuInfo _info, bool _is_pause )
    {
        // Returns false, with no change, when there is no menu to act on.
        if(_info == null || _info.menu == null) { return false; }

        MenuBase menu = _info.menu;
        if(_is_pause)
        {
            _info.state = eMenuState.PRE_HIDE;
            menu.Hide(OnPostHided);
            // Pushed so CloseMenu or PopMenu can later bring it back, last paused first.
            m_pause_menu_stack.Push(_info);
        }
        else
        {
            _info.state = eMenuState.PRE_SHOW;
            menu.Revive(OnPostRevived);
            // Reviving makes this menu current again.
            m_cur_menu = _info;
        }
        return true;
    }
    //-----------------------------------------------------------------------
    private void OnPostHided(MenuBase _menu)
    {
        // Hide callback; a CLOSING menu keeps its state.
        SetMenuState(eMenuState.HIDING, _menu);
    }
    //-----------------------------------------------------------------------
    private void OnPostRevived(MenuBase _menu)
    {
        // Revive callback; same guard as the other callbacks.
        SetMenuState(eMenuState.SHOWING, _menu);
    }
    //-----------------------------------------------------------------------
    public void CloseMenu(int _num=1)
    {
        // Nothing happens when no menu is current.
        if( m_cur_menu == null ) { return; }

        // Holds the current menu plus up to _num-1 paused menus to close together.
        MenuInfo[] close_info_ary = new MenuInfo[_num];
        MenuInfo close_info;

        close_info = m_cur_menu;
        // Marking CLOSING first keeps PopLayer and the state callbacks from acting on it during
        // the close.
        close_info.state = eMenuState.CLOSING;
        close_info_ary[0] = close_info;

        // Example: _num 3 with one paused menu takes the current one and that paused one, then
        // PopMenu returns null at i 2 and _num becomes 2.
        for(int i=1; i<_num; ++i)
        {
            // Takes only from the pause stack, so queued requests are never closed here.
            close_info = PopMenu(true);
            if (close_info == null) { _num = i; break; }   //  停止中のメニューが指定数より少ない
            close_info.state = eMenuState.CLOSING;
            close_info_ary[i] = close_info;
        }
        // The callback captures _num, so it sees the trimmed count set by the loop.
        close_info_ary[0].menu.Close( (_menu) => {
            // Pops the top layer, which belongs to the closing current menu; it is CLOSING, so
            // PopLayer does not close it again.
            PopLayer();     //  CloseMenu() ÇÃétÇËèàóùÇ™èIÇÌÇ¡ÇΩÇÁÉåÉCÉÑÅ[Çè¡Ç∑
            // Each paused menu is closed with the same flag PopLayer uses, then its layer is
            // popped.
            for(int i=1; i<_num; ++i)
            {
                close_info_ary[i].menu.Close( null, true );
                PopLayer(); //  ã‚ë‰ÉÅÉjÉÖÅ[ÇÕçƒç\ízÇ…ì¸Ç¡ÇΩÇÁÉåÉCÉÑÅ[Çè¡Ç∑
            }
            // Clears the current menu so PopMenu's choice can be opened or created next.
            m_cur_menu = null;
            MenuInfo menu_info = PopMenu();
            OpenMenu(menu_info);
        }, false);
        // Runs right away, not after the close finishes, so the overlay fades as soon as nothing
        // is queued or paused.
        UpdateHalfBlack();
    }
    //-----------------------------------------------------------------------
    private void CheckRemainMenu()
    {
        // Only one menu may be current or loading, so waiting requests start only when both are
        // empty.
        if( m_cur_menu != null || m_next_create_menu != null ) { return; }

        MenuInfo info = PopMenu();
        OpenMenu(info);
    }
    //-----------------------------------------------------------------------
    private MenuInfo PopMenu(bool _is_only_opened=false)
    {
        // With _is_only_opened true only the pause stack is read; otherwise the order is waiting
        // IMMEDIATE, waiting NEXT, last paused menu, then waiting LAST.
        MenuInfo menu_info = null;
        if(_is_only_opened)
        {
            menu_info = m_pause_menu_stack.Count > 0 ? m_pause_menu_stack.Pop() : null;
        }
        else
        {
            // Find returns the first match in list order, so among equal priorities the earliest
            // entry wins.
            menu_info = m_wait_menu_list.Find(x => x.priority == ePriority.IMMEDIATE);
            if( menu_info == null ) {

                menu_info = m_wait_menu_list.Find(x => x.priority == ePriority.NEXT);
                if( menu_info == null ) {
                    if( m_pause_menu_stack.Count > 0 ) {
                        menu_info = m_pause_menu_stack.Pop();
                    }
                    else {
                        menu_info = m_wait_menu_list.Find(x => x.priority == ePriority.LAST);
                    }
                }
            }
            // Paused menus are not in the wait list; a chosen reserved request is removed so it is
            // created only once.
            if( menu_info != null && menu_info.state == eMenuState.RESERVED ) { m_wait_menu_list.Remove(menu_info); }
        }
        return menu_info;
    }
    //-----------------------------------------------------------------------
    private void SetMenuState(eMenuState _state, MenuBase _menu)
    {
        // Callbacks identify menus by MenuBase, so the info is looked up through the layer stack.
        MenuInfo info = SearchInfo(_menu);
        if(info == null || info.state == eMenuState.CLOSING) { return; }

        info.state = _state;
    }
    //-----------------------------------------------------------------------
    private void ShowHalfBlack( bool _is_show )
    {
        // Forward plays the fade in; reverse plays it back out from the tween's current point.
        if( _is_show ) {
            m_twn_alp_falf_black.PlayForward();
        }else{
            m_twn_alp_falf_black.PlayReverse();
        }
    }
    //-----------------------------------------------------------------------
    public bool IsTouchableCurrentMenu()
    {
        // False only while the current menu is hidden or closing; PRE_HIDE and no menu at all both
        // count as touchable.
        if( m_cur_menu != null ) {
            if( m_cur_menu.state == eMenuState.HIDING || m_cur_menu.state == eMenuState.CLOSING ) { return false; }
        }
        return true;
    }
    //-----------------------------------------------------------------------
    public bool CloseCallFromAndroidBackKey()
    {
		// True when a current menu existed to receive the back key, so the caller can tell whether
		// the key was handled.
		bool result = m_cur_menu != null && m_cur_menu.menu != null;
		if(result){
			m_cur_menu.menu.CloseCallFromAndroidBackKey();
        }
		return result;
    }
    //-----------------------------------------------------------------------
    private void Update()
    {
		// The count is read once, then the list is cleared after the loop.
		for(int i = 0, MAX = m_rsv_menu_list.Count; i < MAX; ++i )
        {
            var info = m_rsv_menu_list[i];
            // Each reservation uses the priority stored by ReserveMenu.
            CreateMenu(info, info.priority);
        }
        m_rsv_menu_list.Clear();
	}
    //-----------------------------------------------------------------------
    private bool IsCreatable()
    {
        // A new menu may start only when no load is pending and the current menu, if any, is
        // opening or showing, not hiding or closing.
        return m_next_create_menu == null && ( m_cur_menu == null || m_cur_menu.state == eMenuState.PRE_SHOW || m_cur_menu.state == eMenuState.SHOWING );
    }
    //-----------------------------------------------------------------------
    private void UpdateHalfBlack()
    {
        // The current menu itself is not counted, so one lone open menu with nothing else queued
        // or paused hides the overlay here.
        bool is_show_halfblack = m_rsv_menu_list.Count > 0 || m_wait_menu_list.Count > 0 || m_pause_menu_stack.Count > 0;
        ShowHalfBlack(is_show_halfblack);
    }
    //-----------------------------------------------------------------------
    public void SetRewardSprite(RewardData _data, UISprite _sprite)
    {
        // A null sprite is left untouched; _data is read without a null check.
        if(_sprite == null) { return; }

        // Every reward uses the same atlas; only the sprite name varies.
        _sprite.atlas = m_Resources.AtlasReward;

        // Reward types not listed below keep whatever sprite name the sprite already had.
        if(_data.RewardType == eRewardType.COIN)
        {
            _sprite.spriteName = "Coin";
        }
        else if(_data.RewardType == eRewardType.HEART)
        {
            _sprite.spriteName = "Heart_01";
        }
        else if(_data.RewardType == eRewardType.SAPPHIRE)
        {
            _sprite.spriteName = "Cristal_01";
        }
        else if(_data.RewardType == eRewardType.PUZZLE_ITEM)
        {
            // Puzzle items get a sprite name built from the item's master id.
            _sprite.spriteName = PuzzleItemConfig.CreateSpriteName( _data.PuzzleItemMastersID );
        }
        else if(_data.RewardType == eRewardType.CROWN)
        {
            _sprite.spriteName = "crown2";
        }
        else if(_data.RewardType == eRewardType.AVATOR)
        {
            _sprite.spriteName = "avator";
        }

        //  É A ÉCÉRÉìÇÉTÉCÉYì¸ÇÍë÷Ç¶
        int max_size = Mathf.Max(_sprite.width, _sprite.height);
        // Free aspect lets width and height be set independently.
        _sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        // The sprite is made square at its larger side, so an 80x60 sprite becomes 80x80.
        _sprite.width = max_size;
        _sprite.height = max_size;
    }
    //-----------------------------------------------------------------------
    public static void SetReward( RewardData _data, RewardObject _obj )
    {
        // Static entry point; it does nothing without a manager instance or a target object.
        MenuManager menu = MenuManager.GetInstance();
        if(menu == null || _obj == null) { return; }

        // SetRewardSprite returns early when the object has no sprite, and the label is still
        // filled.
        menu.SetRewardSprite(_data, _obj.SpriteReward);

        if(_obj.LabelNum != null)
        {
            // The reward value is formatted with the shared number format from GameUtility.
            string num_text_format = GameUtility.GetNumberTextFormat();
            _obj.LabelNum.text = string.Format(num_text_format, _data.Value);
        }
    }
}
