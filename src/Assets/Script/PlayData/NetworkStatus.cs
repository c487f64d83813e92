/// <summary>
/// Holds the user ID and auth key in a NetworkData save record. Assigning UserID also derives a
/// display ID by rearranging the ID's decimal digits under two parameter seeds, then formats that
/// into a hyphenated string. Both derived values change only through that setter.
/// </summary>
public class NetworkStatus : IPlayData
{
	//========================================
	// メンバ変数
	//========================================
	// 通信データ
	private GameSaveData.NetworkData m_data;

	//========================================
	// プロパティ
	//========================================
	public int UserID
	{
		get { return m_data.UserID; }
		set {
			m_data.UserID = value;
			DisplayUserID = CreateDisplayID(value);
			DisplayUserIDWithHyphen = CreateDisplayIDWithHyphen(DisplayUserID);
		}
	}
	public int DisplayUserID { get; private set; }
	public string DisplayUserIDWithHyphen { get; private set; }
	public string AuthKey {
		get { return m_data.Authkey; }
		set { m_data.Authkey = value; }
	}

	public bool IsEnable { get { return UserID > 0; } }
	
	//========================================
	// パブリック関数
	//========================================
	public void Initialize()
	{
		m_data = new GameSaveData.NetworkData();
	}

	// 表示IDを算出
	// 元のID + 値を入れ替える数値を作り、シャッフルしたような値になる
	// IDが重複しないように、サーバー側でしか作成できないようになっている
	// それぞれの端末ではIDに対する表示IDの値を変える事ができない
	private int CreateDisplayID(int _id)
	{
		int secret0 = GameDataManager.ParamData.SearchParameterInt("display_id_seed", 0, 0);
		int secret1 = GameDataManager.ParamData.SearchParameterInt("display_id_seed", 1, 0);
		
		// The first seed shifts the ID. The second seed supplies one digit per output place, read
		// from its lowest digit upward, and each digit d copies the digit of id at 10^(8-d). For
		// the 10^8 output place, d = 0 copies id's 10^8 digit and d = 8 copies its units digit.
		int id = _id + secret0;
		int base_num = 0;
		int digit = 100000000;
		int digit_offset = 1;
		while(digit > 0) {
			int pow = 8 - (secret1 / digit_offset % 10);
			int num = 1;
			for(int i=0; i<pow; ++i) {
				num *= 10;
			}
			
			base_num += digit * (id / num % 10);
			digit /= 10;
			digit_offset *= 10;
		}
		
		return base_num;
	}

	// ハイフンつき表示ID文字列を作成
	private string CreateDisplayIDWithHyphen(int _display_id)
	{
		// Splits the number into millions, thousands and units groups: 123456789 gives
		// "123-456-789" and 5004007 gives "5-004-007". Only the last two groups are zero-padded.
		int id0 = _display_id / 1000000;
		int id1 = (_display_id / 1000) % 1000;
		int id2 = _display_id % 1000;
		return string.Format("{0}-{1:D3}-{2:D3}", id0, id1, id2);
	}
}
