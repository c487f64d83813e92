/*===========================================================================*/
/**
 * @file    SoundManager.cs
 * @brief   サウンド管理(バンクの読み込み、BGM/SEの再生、バス音量)
 */
//===========================================================================*/
using System;
using System.Collections.Generic;
using UnityEngine;

/*===========================================================================*/
/**
 * @brief サウンド管理クラス.
*/
public class SoundManager : AbstractManager<SoundManager> {

	//------------------------------------
	// 定義
	//------------------------------------
	/// SE名(値はサウンドID)
	public enum eSEName {
		SEDecideIn = 101,	// 決定
	}

	/// 読み込んだバンク情報
	private class BankInfo {
		public SoundConfig.Bank		bank;
		/// <summary>
		/// Counts Load calls not yet matched by Unload; the bank is dropped when this reaches zero.
		/// </summary>
		public int					ref_cnt;		// 参照数
		/// <summary>
		/// Counts down as each resource callback arrives; callers waiting on the bank are answered
		/// when it reaches zero.
		/// </summary>
		public int					loading_num;	// 読み込み中のリソース数
		public bool					is_success;		// 全リソースの読み込みに成功したか
		public List<Action<bool>>	on_end_list = new List<Action<bool>>();
	}

	/// 再生情報
	private class PlayInfo {
		public SoundObject	obj;
		public float		fade_sec;	// フェード経過時間
		public float		fade_from;	// フェードアウト開始時のボリューム
		public float		play_sec;	// 再生経過時間
		public int			play_cnt;	// 再生回数
		public bool			IsBGM { get { return obj.SoundData.Category == SoundConfig.eCategory.BGM; } }
	}

	//------------------------------------
	// メンバ
	//------------------------------------
	private Dictionary<int, SoundBus>		m_bus_dict		= new Dictionary<int, SoundBus>();
	/// <summary>
	/// Volume per category, indexed by (int)eCategory, so only categories 0 to 2 fit. The values
	/// are kept so buses created later start at the current volume.
	/// </summary>
	private float[]							m_ctgr_volume	= new float[] { 1.0f, 1.0f, 1.0f };
	private Dictionary<string, BankInfo>	m_bank_dict		= new Dictionary<string, BankInfo>();
	private Dictionary<int, AudioClip>		m_clip_dict		= new Dictionary<int, AudioClip>();
	private List<PlayInfo>					m_play_list		= new List<PlayInfo>();
	/// <summary>
	/// Sound objects whose playback has stopped; they are reused before new ones are created.
	/// </summary>
	private List<SoundObject>				m_free_list		= new List<SoundObject>();


	/*=========================================================================*/
	// ■ バス
	/*=========================================================================*/
	/*-------------------------------------------------------------------------*/
	/*! バスの登録
	 */
	public void RegisterSubBus(SoundConfig.Bus[] _buses) {
		if (_buses == null) {
			return;
		}
		foreach (SoundConfig.Bus bus in _buses) {
			if (bus == null) {
				continue;
			}
			SoundBus snd_bus = new SoundBus(bus.ID, bus.IsStatic, bus.Category, bus.DuckingData);
			// New buses start at the stored category volume; registering the same ID again
			// replaces the earlier bus.
			snd_bus.Volume = m_ctgr_volume[(int)bus.Category];
			m_bus_dict[bus.ID] = snd_bus;
		}
	}

	/*-------------------------------------------------------------------------*/
	/*! カテゴリのバス音量設定
	 */
	public void SetBusVolume(SoundConfig.eCategory _ctgr, float _volume) {
		// Stores the volume for buses created later and updates every existing bus of the
		// category. Every playing object then recomputes its parameters, so the change is heard at
		// once.
		m_ctgr_volume[(int)_ctgr] = _volume;
		foreach (SoundBus bus in m_bus_dict.Values) {
			if (bus.Category == _ctgr) {
				bus.Volume = _volume;
			}
		}
		foreach (PlayInfo info in m_play_list) {
			info.obj.UpdateParameter();
		}
	}


	/*=========================================================================*/
	// ■ バンク
	/*=========================================================================*/
	/*-------------------------------------------------------------------------*/
	/*! バンクの読み込み(終了時は失敗でも必ずコールバックする)
	 */
	public void Load(string _bank_name, Action<bool> _on_end = null) {
		BankInfo info;
		// A bank that is already known gains a reference. If it is still loading, the callback
		// waits in on_end_list; otherwise it is answered at once with the stored result.
		if (m_bank_dict.TryGetValue(_bank_name, out info)) {
			info.ref_cnt++;
			if (info.loading_num > 0) {
				info.on_end_list.Add(_on_end);
			}
			else if (_on_end != null) {
				_on_end(info.is_success);
			}
			return;
		}

		SoundConfig config = GameDataManager.SoundConfig;
		SoundConfig.Bank bank = (config != null) ? config.SearchBank(_bank_name) : null;
		// An unknown bank answers false immediately and adds no entry, so a later Unload of that
		// name does nothing.
		if (bank == null) {
			Debug.LogError("sound bank not found : " + _bank_name);
			if (_on_end != null) {
				_on_end(false);
			}
			return;
		}

		info = new BankInfo() { bank = bank, ref_cnt = 1, is_success = true };
		// The entry is added before any load starts, so Load calls arriving meanwhile find it and
		// queue behind it. A null callback is queued too but is skipped by FinishLoadBank.
		info.on_end_list.Add(_on_end);
		m_bank_dict.Add(_bank_name, info);

		SoundConfig.Bank.ReferenceInfo[] refs = bank.ReferenceInfoArray;
		info.loading_num = Utility.GetArrayLength(refs);
		// A bank with no resources finishes at once with success.
		if (info.loading_num <= 0) {
			FinishLoadBank(info);
			return;
		}
		foreach (SoundConfig.Bank.ReferenceInfo ref_info in refs) {
			// Copied into a local so each lambda captures its own reference.
			SoundConfig.Bank.ReferenceInfo cur_ref = ref_info;
			GameResourceManager.Load(eResType.Sound, cur_ref.ResourcePath, eResGroup.None,
				(UnityEngine.Object x) => OnLoadedResource(info, cur_ref, x));
		}
	}

	/*-------------------------------------------------------------------------*/
	/*! バンクの破棄
	 */
	public void Unload(string _bank_name) {
		BankInfo info;
		if (!m_bank_dict.TryGetValue(_bank_name, out info)) {
			return;
		}
		// Only the Unload that brings the count to zero releases the bank.
		if (--info.ref_cnt > 0) {
			return;
		}
		// The entry is removed before the loop, so SearchLoadedBank sees only other banks. A sound
		// also listed in another loaded bank keeps its clip and keeps playing.
		m_bank_dict.Remove(_bank_name);

		SoundConfig.Bank.ReferenceInfo[] refs = info.bank.ReferenceInfoArray;
		int num = Utility.GetArrayLength(refs);
		for (int i = 0; i < num; ++i) {
			GameResourceManager.Unload(eResType.Sound, refs[i].ResourcePath);
			foreach (int snd_id in refs[i].SoundIDArray) {
				if (SearchLoadedBank(snd_id) != null) {
					continue;
				}
				m_clip_dict.Remove(snd_id);
				StopSound(snd_id, false);
			}
		}
	}

	/*-------------------------------------------------------------------------*/
	/*! リソース読み込み終了
	 */
	private void OnLoadedResource(BankInfo _info, SoundConfig.Bank.ReferenceInfo _ref, UnityEngine.Object _res) {
		if (_res == null) {
			// One failed resource marks the whole bank as failed, but the count still drops so
			// callers are answered.
			_info.is_success = false;
		}
		else if (_info.ref_cnt > 0) {
			// Reached only while the bank still has references; if it was unloaded during loading,
			// the clip is not registered.
			AudioClip clip = _res as AudioClip;
			foreach (int snd_id in _ref.SoundIDArray) {
				m_clip_dict[snd_id] = clip;
			}
		}

		if (--_info.loading_num <= 0) {
			FinishLoadBank(_info);
		}
	}

	/*-------------------------------------------------------------------------*/
	/*! バンク読み込み終了のコールバック
	 */
	private void FinishLoadBank(BankInfo _info) {
		// The callbacks are taken out and the list emptied before any runs, so each queued
		// callback is called once.
		Action<bool>[] on_ends = _info.on_end_list.ToArray();
		_info.on_end_list.Clear();
		foreach (Action<bool> on_end in on_ends) {
			if (on_end != null) {
				on_end(_info.is_success);
			}
		}
	}

	/*-------------------------------------------------------------------------*/
	/*! サウンドを含む読み込み済み(読み込み中含む)バンクの検索
	 */
	private BankInfo SearchLoadedBank(int _snd_id) {
		foreach (BankInfo info in m_bank_dict.Values) {
			// Banks that are still loading are included, since entries are added before their
			// resources arrive.
			if (info.bank.SearchSoundData(_snd_id) != null) {
				return info;
			}
		}
		return null;
	}


	/*=========================================================================*/
	// ■ 再生
	/*=========================================================================*/
	/*-------------------------------------------------------------------------*/
	/*! BGM再生(再生中のBGMはフェードアウトさせる)
	 */
	public void PlayBGM(int _id, float _fade_sec, float _delay_sec = 0.0f) {
		foreach (PlayInfo info in m_play_list) {
			// The same BGM that is still active and not fading out is left alone. If it is fading
			// out, it is replaced by a fresh start.
			if (info.IsBGM && info.obj.SoundID == _id && IsActiveState(info.obj.State) && info.obj.State < SoundObject.eState.PRE_STOP) {
				// 同じBGMが再生中
				return;
			}
		}
		// Every other BGM fades out over the same time the new one fades in.
		StopBGM(_fade_sec);
		PlaySound(_id, _delay_sec, _fade_sec);
	}

	/*-------------------------------------------------------------------------*/
	/*! BGM停止
	 */
	public void StopBGM(float _fade_sec) {
		foreach (PlayInfo info in m_play_list) {
			if (info.IsBGM) {
				Stop(info.obj, _fade_sec);
			}
		}
	}

	/*-------------------------------------------------------------------------*/
	/*! BGM再生中か(フェードアウト中を含む)
	 */
	public bool IsPlayingBGM {
		get {
			foreach (PlayInfo info in m_play_list) {
				// Counts any BGM that is not fully stopped, including one that is fading out or
				// paused.
				if (info.IsBGM && info.obj.State != SoundObject.eState.POST_STOP) {
					return true;
				}
			}
			return false;
		}
	}

	/*-------------------------------------------------------------------------*/
	/*! SE再生
	 */
	public SoundObject PlaySE(int _id, float _delay_sec = 0.0f) {
		// SEs start at full volume with no fade-in.
		return PlaySound(_id, _delay_sec, 0.0f);
	}

	/*-------------------------------------------------------------------------*/
	/*! SE停止
	 */
	public void StopSE(int _id) {
		StopSound(_id, true);
	}

	/*-------------------------------------------------------------------------*/
	/*! SE再生中か
	 */
	public bool IsPlayingSE(int _id) {
		foreach (PlayInfo info in m_play_list) {
			if (!info.IsBGM && info.obj.SoundID == _id && info.obj.State != SoundObject.eState.POST_STOP) {
				return true;
			}
		}
		return false;
	}

	/*-------------------------------------------------------------------------*/
	/*! 全サウンドの一時停止
	 */
	public void PauseAll() {
		foreach (PlayInfo info in m_play_list) {
			SoundObject obj = info.obj;
			// Objects that are already paused or fully stopped are skipped.
			if (IsActiveState(obj.State) && obj.State != SoundObject.eState.POST_STOP) {
				obj.AudioSource.Pause();
				obj.State = SoundObject.eState.PAUSING;
			}
		}
	}

	/*-------------------------------------------------------------------------*/
	/*! 全サウンドの再開
	 */
	public void ResumeAll() {
		foreach (PlayInfo info in m_play_list) {
			SoundObject obj = info.obj;
			if (obj.State == SoundObject.eState.PAUSING) {
				obj.State = obj.PrePauseState;
				// An object paused before it began playing returns to PRE_PLAY and is started
				// later by UpdatePlay instead of being unpaused.
				if (obj.State != SoundObject.eState.PRE_PLAY) {
					obj.AudioSource.UnPause();
				}
			}
		}
	}

	/*-------------------------------------------------------------------------*/
	/*! サウンド再生
	 */
	private SoundObject PlaySound(int _id, float _delay_sec, float _fadein_sec) {
		SoundConfig config = GameDataManager.SoundConfig;
		SoundConfig.SoundData data = (config != null) ? config.SearchSoundData(_id) : null;
		if (data == null) {
			Debug.LogError("sound not found : " + _id);
			return null;
		}

		// 同時再生数の制限
		if (data.SimultaneousStreams > 0) {
			// Counts instances of this ID that are not yet stopping; the first one found is the
			// oldest, since new plays are appended. Example: with a limit of 2 and two playing,
			// EARLY refuses a third and returns null; otherwise the oldest stops at once and the
			// new one plays.
			PlayInfo oldest = null;
			int cnt = 0;
			foreach (PlayInfo info in m_play_list) {
				if (info.obj.SoundID == _id && info.obj.State < SoundObject.eState.PRE_STOP) {
					if (oldest == null) {
						oldest = info;
					}
					cnt++;
				}
			}
			if (cnt >= data.SimultaneousStreams) {
				if (data.PritType == SoundConfig.ePrio.EARLY) {
					// 先に鳴っている音を優先
					return null;
				}
				Stop(oldest.obj, 0.0f);
			}
		}

		SoundObject obj = CreateSoundObject();
		obj.SoundData = data;
		// A bus that isn't registered is created from the sound's category.
		obj.Bus = GetBus(data);
		obj.IsStatic = obj.Bus.IsStatic;
		obj.LoopNum = data.LoopNum;
		obj.DelaySec = _delay_sec;
		obj.FadeinSec = _fadein_sec;
		// With a fade-in, the sound starts silent and UpdatePlay raises it to 1.
		obj.Volume = (_fadein_sec > 0.0f) ? 0.0f : 1.0f;
		obj.State = SoundObject.eState.PRE_PLAY;

		AudioClip clip;
		// If the bank hasn't delivered the clip yet, UpdatePlay looks it up again before starting.
		if (m_clip_dict.TryGetValue(_id, out clip)) {
			obj.AudioClip = clip;
		}
		m_play_list.Add(new PlayInfo() { obj = obj });
		return obj;
	}

	/*-------------------------------------------------------------------------*/
	/*! 指定IDのサウンド停止
	 */
	private void StopSound(int _id, bool _is_se_only) {
		foreach (PlayInfo info in m_play_list) {
			// With _is_se_only, a BGM with this ID is left playing; Unload passes false to stop
			// both kinds.
			if (info.obj.SoundID == _id && !(_is_se_only && info.IsBGM)) {
				Stop(info.obj, 0.0f);
			}
		}
	}

	/*-------------------------------------------------------------------------*/
	/*! 停止要求(予約は破棄)
	 */
	private void Stop(SoundObject _obj, float _fadeout_sec) {
		if (_obj.State == SoundObject.eState.POST_STOP) {
			return;
		}
		// Any queued follow-up sound is discarded.
		_obj.Reserve = null;
		// The sound stops at once when no fade is asked for, when it is paused, or when it never
		// started.
		if (_fadeout_sec <= 0.0f || !IsActiveState(_obj.State) || _obj.State == SoundObject.eState.PRE_PLAY) {
			_obj.AudioSource.Stop();
			_obj.State = SoundObject.eState.POST_STOP;
			return;
		}
		// A sound that is already fading out keeps its original fade time.
		if (_obj.State < SoundObject.eState.PRE_STOP) {
			_obj.FadeoutSec = _fadeout_sec;
			_obj.State = SoundObject.eState.PRE_STOP;
		}
	}


	/*=========================================================================*/
	// ■ 更新
	/*=========================================================================*/
	private void Update() {
		float dt = TimeManager.DeltaRealTime;

		for (int i = 0; i < m_play_list.Count; ++i) {
			UpdatePlay(m_play_list[i], dt);
		}

		// 停止したものを回収し、予約があれば再生
		for (int i = m_play_list.Count - 1; i >= 0; --i) {
			// Walks backward so RemoveAt doesn't skip entries. Sounds started from reservations
			// are appended beyond index i and aren't touched this frame.
			SoundObject obj = m_play_list[i].obj;
			if (obj.State != SoundObject.eState.POST_STOP) {
				continue;
			}
			m_play_list.RemoveAt(i);

			// The reservation is read before the object is reset and pooled, because PlaySound
			// below takes the last free object, which is this one.
			SoundObject.ReserveInfo rsv = obj.Reserve;
			obj.Reset();
			m_free_list.Add(obj);

			if (rsv != null) {
				if (rsv.Category == SoundConfig.eCategory.BGM) {
					PlayBGM(rsv.SoundID, rsv.FadeinSec);
				}
				else {
					PlaySound(rsv.SoundID, 0.0f, rsv.FadeinSec);
				}
			}
		}
	}

	/*-------------------------------------------------------------------------*/
	/*! 再生状態の更新
	 */
	private void UpdatePlay(PlayInfo _info, float _dt) {
		SoundObject obj = _info.obj;
		switch (obj.State) {
		case SoundObject.eState.PRE_PLAY:
			// The delay counts down with unscaled time before playback starts.
			if (obj.DelaySec > 0.0f) {
				obj.DelaySec -= _dt;
				break;
			}
			if (obj.AudioClip == null) {
				AudioClip clip;
				// If the clip is still missing and its bank is loading, the start waits for the
				// bank.
				if (m_clip_dict.TryGetValue(obj.SoundID, out clip)) {
					obj.AudioClip = clip;
				}
				else if (IsLoadingSound(obj.SoundID)) {
					// バンク読み込み待ち
					break;
				}
			}
			obj.UpdateParameter();
			obj.AudioSource.Play();
			obj.State = SoundObject.eState.PLAYING;
			_info.fade_sec = 0.0f;
			_info.play_sec = 0.0f;
			_info.play_cnt = 1;
			break;

		case SoundObject.eState.PLAYING:
			// フェードイン
			if (obj.Volume < 1.0f) {
				_info.fade_sec += _dt;
				// The fade-in is linear: with FadeinSec 2, volume is 0.25 after 0.5 s, capped at
				// 1.
				obj.Volume = (obj.FadeinSec > 0.0f) ? Mathf.Min(_info.fade_sec / obj.FadeinSec, 1.0f) : 1.0f;
				obj.UpdateParameter();
			}
			// 再生終了(ループ回数が負なら無限ループ)
			if (obj.LoopNum >= 0) {
				_info.play_sec += _dt;
				if (_info.play_sec >= obj.Length) {
					// play_cnt counts plays, so LoopNum 0 plays once and LoopNum 2 plays three
					// times.
					if (_info.play_cnt <= obj.LoopNum) {
						_info.play_cnt++;
						_info.play_sec = 0.0f;
						obj.AudioSource.Play();
					}
					else {
						obj.AudioSource.Stop();
						obj.State = SoundObject.eState.POST_STOP;
					}
				}
			}
			break;

		case SoundObject.eState.PRE_STOP:
			_info.fade_sec = 0.0f;
			// The current volume is kept, so the fade-out starts from wherever any fade-in had
			// reached.
			_info.fade_from = obj.Volume;
			obj.State = SoundObject.eState.STOPPING;
			// Falls through so the first fade step happens in this same frame.
			goto case SoundObject.eState.STOPPING;

		case SoundObject.eState.STOPPING:
			_info.fade_sec += _dt;
			if (obj.FadeoutSec <= 0.0f || _info.fade_sec >= obj.FadeoutSec) {
				obj.AudioSource.Stop();
				obj.State = SoundObject.eState.POST_STOP;
			}
			else {
				// Linear fade to zero: starting from 0.8 with FadeoutSec 2, volume is 0.6 after
				// 0.5 s.
				obj.Volume = _info.fade_from * (1.0f - _info.fade_sec / obj.FadeoutSec);
				obj.UpdateParameter();
			}
			break;
		}
	}


	/*=========================================================================*/
	// ■ 内部処理
	/*=========================================================================*/
	/*-------------------------------------------------------------------------*/
	/*! 一時停止中以外か
	 */
	private static bool IsActiveState(SoundObject.eState _state) {
		// States from PRE_PAUSE through RESUME count as paused, so the enum order matters here and
		// in the < PRE_STOP checks.
		return (_state < SoundObject.eState.PRE_PAUSE) || (SoundObject.eState.RESUME < _state);
	}

	/*-------------------------------------------------------------------------*/
	/*! サウンドのバンクが読み込み中か
	 */
	private bool IsLoadingSound(int _snd_id) {
		foreach (BankInfo info in m_bank_dict.Values) {
			if (info.loading_num > 0 && info.bank.SearchSoundData(_snd_id) != null) {
				return true;
			}
		}
		return false;
	}

	/*-------------------------------------------------------------------------*/
	/*! サウンドデータのバス取得(未登録ならカテゴリから作る)
	 */
	private SoundBus GetBus(SoundConfig.SoundData _data) {
		SoundBus bus;
		if (!m_bus_dict.TryGetValue(_data.BusID, out bus)) {
			// Created buses are non-static with default ducking and are cached for later sounds.
			bus = new SoundBus(_data.BusID, false, _data.Category, new SoundConfig.DuckingData());
			bus.Volume = m_ctgr_volume[(int)_data.Category];
			m_bus_dict.Add(_data.BusID, bus);
		}
		return bus;
	}

	/*-------------------------------------------------------------------------*/
	/*! サウンドオブジェクトの取得(空きが無ければ作る)
	 */
	private SoundObject CreateSoundObject() {
		int cnt = m_free_list.Count;
		if (cnt > 0) {
			// The last free object is reused first.
			SoundObject obj = m_free_list[cnt - 1];
			m_free_list.RemoveAt(cnt - 1);
			return obj;
		}
		// New objects are children of the manager's transform.
		GameObject go = Utility.CreateGameObject("SoundObject", this.transform);
		return go.AddComponent<SoundObject>();
	}
}
