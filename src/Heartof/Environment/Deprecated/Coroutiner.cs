/*
 * Steps IEnumerator routines by hand: each Update calls MoveNext once on every active routine,
 * without looking at the yielded value. Start and StartImmediate register a routine and return an
 * increasing integer handle, or -1 for a null iterator; StartImmediate also runs its first step at
 * once. A finished routine is marked inactive, its on_end runs, and its handle is queued, so it
 * leaves the list only at the start of the next Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Coroutiner
{

    class RoutineData
    {
        public int handle;
        public bool active;
        public IEnumerator enumerator;
        public System.Action on_end;
    }
    int m_hdl_cnt = 0;
    List<RoutineData> m_routine_list = new List<RoutineData>();

    List<int> m_rsv_remove_list = new List<int>();

    public int Start(IEnumerator _itr, System.Action _on_end = null)
    {
        RoutineData rd = AddRoutine(_itr, _on_end);
        return rd != null ? rd.handle : -1;
    }
    public int StartImmediate(IEnumerator _itr, System.Action _on_end = null)
    {
        RoutineData rd = AddRoutine(_itr, _on_end);
        UpdateRoutine(rd);
        return rd != null ? rd.handle : -1;
    }

    /// <summary>
    /// Matches by handle only, so a routine that finished in the last Update still reports true
    /// until the next Update removes it.
    /// </summary>
    public bool IsActive(int _hdl)
    {
        foreach (RoutineData rd in m_routine_list) {
            if (rd.handle == _hdl) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// コルーチンを追加
    /// </summary>
    /// <param name="_itr">CustomMonobehaviour.GetCoroutine で取得したもの</param>
    /// <param name="_on_end">終了時に呼び出すコールバック</param>
    /// <returns></returns>
    RoutineData AddRoutine(IEnumerator _itr, System.Action _on_end)
    {
        if(_itr == null){
            return null;
        }
        int hdl = GetHandle();

        RoutineData rd = new RoutineData();
        rd.handle = hdl;
        rd.active = true;
        rd.enumerator = _itr;
        rd.on_end = _on_end;
        m_routine_list.Add(rd);

        return rd;
    }
    int GetHandle()
    {
        // Handles count up from 0 and are not reused.
        return m_hdl_cnt++;
    }
    public void Update()
    {
        // Removals queued in the previous pass are applied before stepping, so the list is never
        // changed while it is being iterated.
        int cnt = m_rsv_remove_list.Count;
        if (cnt > 0)
        {
            for (int i = 0; i < cnt; i++)
            {
                RemoveRoutine(m_rsv_remove_list[i]);
            }
            m_rsv_remove_list.Clear();
        }
        // size is fixed before the loop, so routines added by an on_end callback wait until the
        // next Update.
        for (int i = 0, size = m_routine_list.Count; i < size; ++i) {
            UpdateRoutine(m_routine_list[i]);
        }
    }
    void UpdateRoutine(RoutineData _rtn_dat)
    {
        if(_rtn_dat == null || !_rtn_dat.active) {
            return;
        }

        bool is_end = !_rtn_dat.enumerator.MoveNext();
        if (is_end) {
            _rtn_dat.active = false;
            if (_rtn_dat.on_end != null) {
                _rtn_dat.on_end();
            }
            m_rsv_remove_list.Add(_rtn_dat.handle);
        }
    }
    bool RemoveRoutine(int _hdl)
    {
        foreach (RoutineData rd in m_routine_list)
        {
            if (rd.handle == _hdl)
            {
                m_routine_list.Remove(rd);
                return true;
            }
        }
        return false;
    }
}
