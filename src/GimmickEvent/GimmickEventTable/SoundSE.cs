//=========================================================================
// ギミックの効果音ID(snd_bnkのSND_DATAのID)
//=========================================================================
public static class SoundSE
{
    /// <summary>
    /// The IDs skip numbers such as 1125, 1128 and 1129, so an entry can't be reached from its
    /// neighbour by an offset; each value has to match its own entry in the sound bank.
    /// </summary>
    public const int SE_GMK_FLOWER_MAMKAI   = 1124;    // 花が満開になる
    public const int SE_GMK_COLLECT_JEWEL   = 1126;    // 宝石を取る
    public const int SE_GMK_KEY_GET         = 1127;    // 鍵を取る
    public const int SE_GMK_GOAL_OPEN       = 1130;    // ゴールが開く
    public const int SE_GMK_GORGON_PETRI    = 1131;    // ゴルゴンの石化
    public const int SE_GMK_HAND_CATCH      = 1133;    // 手が掴む
    public const int SE_GMK_PROPELLER       = 1135;    // プロペラが回る
    public const int SE_GMK_SHOCK           = 1136;    // 衝撃
}
