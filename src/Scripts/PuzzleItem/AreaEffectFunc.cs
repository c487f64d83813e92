/*
 * Holds static handlers for area effects that touch a puzzle object; RunAreaEffectFunc calls them
 * by name. The shock and flame handlers kill an object that is allowed to die, each with its own
 * death type and animation. The gorgon handler toggles petrification on the touched object and
 * disables the gorgon. It then either runs the same-area check or triggers a new fall check.
 * Petrified sets the flag at once and applies the animation later, when the character's animator
 * can be found.
 */
using System.Reflection;

using Puzzle;

public class AreaEffectFunc
{
	public class EventArg
	{
		public PuzzleStageController.EffectObjectData effect_data;
		public PuzzleStageController.PuzzleObjectData pzl_obj_data;
	}

	public static void OnCollidePlayerShock(EventArg _arg, System.Object _generic)
	{
		if (!PuzzleStageController.CanDead(_arg.pzl_obj_data))
		{
			return;
		}

		AbstractManager<PuzzleStageController>.GetInstance().SetDeath(_arg.pzl_obj_data, PuzzleManager.DeathType.DeathElectric, CharaAnimController.eAnimParamVal.Slip, false);
	}

	public static void OnCollidePlayerFlame(EventArg _arg, System.Object _generic)
	{
		if (!PuzzleStageController.CanDead(_arg.pzl_obj_data))
		{
			return;
		}

		AbstractManager<PuzzleStageController>.GetInstance().SetDeath(_arg.pzl_obj_data, PuzzleManager.DeathType.DeathBurn, CharaAnimController.eAnimParamVal.Ball, false);
	}

	public static void OnCollidePlayerGorgon(EventArg _arg, System.Object _generic)
	{
		if (_arg == null || _arg.effect_data == null ||
			_arg.effect_data.PuzzleObject == null ||
			_arg.pzl_obj_data == null)
		{
			return;
		}

		PuzzleStageController.PuzzleObjectData gorgon = _arg.effect_data.PuzzleObject;
		PuzzleStageController.PuzzleObjectData partner = _arg.pzl_obj_data;

		// 石化
		Petrified(partner);

		// 無効化
		GimmickEvent.GimmickClickGorgon event_ = gorgon.PuzzleObject.GetEvent(PuzzleConfig.GimmickEventType.OnClick)
										as GimmickEvent.GimmickClickGorgon;
		if (event_ != null)
		{
			event_.SetEnableGorgon(gorgon, false, false);
		}

		// 落下関連処理
		PuzzleStageController.State state = AbstractManager<PuzzleStageController>.GetInstance().GetState();
		// Because Petrified toggles the flag, a partner that is not petrified here was just
		// released. It only gets the same-area check while no character is moving and nothing is
		// falling.
		if (!partner.IsPetrified &&
			state != PuzzleStageController.State.CharaMoving &&
			state != PuzzleStageController.State.Falling)
		{
			// 動作ステートではない
			AbstractManager<PuzzleStageController>.GetInstance().RunMoveSameAreaWithPlayer(partner.ObjectHandle);
		}

		// 石化したものは落下の再チェック
		if (partner.IsPetrified)
		{
			PuzzleManager.GetInstance().FallPuzzleObject();
		}
	}

	public static void RunAreaEffectFunc(string _func_name, params System.Object[] _params)
	{
		System.Type type = typeof(AreaEffectFunc);
		// GetMethod by name finds public methods only, and an unknown name does nothing. The
		// params array becomes the argument list, so callers must pass an EventArg and then one
		// object.
		MethodInfo method_info = type.GetMethod(_func_name);
		if (method_info != null)
		{
			method_info.Invoke(null, _params);
		}
	}

	/// <summary>
	/// 石化
	/// </summary>
	public static void Petrified(PuzzleStageController.PuzzleObjectData _pod)
	{
		// This inverts the current state rather than forcing it on, so a second call undoes
		// petrification.
		bool is_petrified = !_pod.IsPetrified;
		_pod.IsPetrified = is_petrified;

		// スリップを中断
		CharaController chara_ctrl = _pod.Controller as CharaController;
		if (chara_ctrl != null)
		{
			chara_ctrl.IsReserveAbort = true;
		}

		CharaAnimController anm_ctrl = null;
		// The animator lookup is retried through CondAction because the animator only appears a
		// couple of frames after the object is created. is_petrified is captured, so the later
		// call applies the value set here.
		AbstractManager<PuzzleStageController>.GetInstance()
			.StartCoroutine
			(
				Utility.Enumerator.CondAction
				(
					() =>
					{
						// Obj生成から2フレーム後以降にしか探索できないため
						anm_ctrl = _pod.PuzzleObject.GetComponentInChildren<CharaAnimController>();
						return anm_ctrl != null;
					},
					() =>
					{
						anm_ctrl.SetAnimParam(CharaAnimController.eAnimParamID.IsPetrifaction, is_petrified);
					}
				)
			);
	}
}
